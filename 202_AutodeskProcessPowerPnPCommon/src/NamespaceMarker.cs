// The product's namespaces Autodesk.ProcessPower.PnPCommon and .PnPCommon.PnPDictionary; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommon { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPCommon.PnPDictionary { internal static class NamespaceMarker { } }
