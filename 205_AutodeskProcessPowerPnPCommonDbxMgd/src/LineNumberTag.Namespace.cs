// The product's namespace Autodesk.ProcessPower.PnPCommonDbxMgd.LineNumberTag; 075 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonDbxMgd.LineNumberTag { internal static class NamespaceMarker { } }
