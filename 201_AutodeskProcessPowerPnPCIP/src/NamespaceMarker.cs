// The product's namespace Autodesk.ProcessPower.PnPCIP; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPCIP { internal static class NamespaceMarker { } }
