// The product's namespace Autodesk.ProcessPower.DataServices; 080 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.DataServices { internal static class NamespaceMarker { } }
