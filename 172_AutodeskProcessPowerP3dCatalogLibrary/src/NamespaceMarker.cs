// The product's namespace Autodesk.ProcessPower.P3dCatalogLibrary; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.P3dCatalogLibrary { internal static class NamespaceMarker { } }
