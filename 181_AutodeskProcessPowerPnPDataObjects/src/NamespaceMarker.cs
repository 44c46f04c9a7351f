// The product's namespace Autodesk.ProcessPower.PnPDataObjects; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PnPDataObjects { internal static class NamespaceMarker { } }
