// The product's namespace Autodesk.ProcessPower.PnPProjectManagerMgd; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPProjectManagerMgd { internal static class NamespaceMarker { } }
