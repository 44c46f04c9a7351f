// The product's namespace Autodesk.ProcessPower.PnPCommonDB; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonDB { internal static class NamespaceMarker { } }
