// The product's namespace Autodesk.ProcessPower.ExceptionServices; 080 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.ExceptionServices { internal static class NamespaceMarker { } }
