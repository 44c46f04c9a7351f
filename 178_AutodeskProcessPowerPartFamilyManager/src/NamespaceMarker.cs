// The product's namespace Autodesk.ProcessPower.PartFamilyManager; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.PartFamilyManager { internal static class NamespaceMarker { } }
