// The product's namespace Autodesk.ProcessPower.CatalogLookupBase; 017 names it in a using and calls none of its classes, which come with their callers.
namespace Autodesk.ProcessPower.CatalogLookupBase { internal static class NamespaceMarker { } }
