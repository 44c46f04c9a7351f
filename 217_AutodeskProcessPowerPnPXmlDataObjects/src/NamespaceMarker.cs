// The product's namespace Autodesk.ProcessPower.PnPXmlDataObjects; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPXmlDataObjects { internal static class NamespaceMarker { } }
