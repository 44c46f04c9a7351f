// The product's namespace Autodesk.ProcessPower.PnPCommonDbxMgd; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonDbxMgd { internal static class NamespaceMarker { } }
