// The product's namespace Autodesk.ProcessPower.PnPObjectConnection; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPObjectConnection { internal static class NamespaceMarker { } }
