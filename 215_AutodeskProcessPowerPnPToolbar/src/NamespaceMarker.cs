// The product's namespace Autodesk.ProcessPower.PnPToolbar; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPToolbar { internal static class NamespaceMarker { } }
