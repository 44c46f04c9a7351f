// The product's namespace Autodesk.ProcessPower.PnPPaths; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPPaths { internal static class NamespaceMarker { } }
