// The product's namespace Autodesk.ProcessPower.ExtendedUtilities; 080 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.ExtendedUtilities { internal static class NamespaceMarker { } }
