// The product's namespace Autodesk.ProcessPower.PnPObjectColor; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPObjectColor { internal static class NamespaceMarker { } }
