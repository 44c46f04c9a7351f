// The product's namespace Autodesk.ProcessPower.PnPProjectDataAPI; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPProjectDataAPI { internal static class NamespaceMarker { } }
