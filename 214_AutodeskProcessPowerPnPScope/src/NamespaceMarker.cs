// The product's namespace Autodesk.ProcessPower.PnPScope; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPScope { internal static class NamespaceMarker { } }
