// The product's namespace Autodesk.ProcessPower.ModelSourceManagerPart; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.ModelSourceManagerPart { internal static class NamespaceMarker { } }
