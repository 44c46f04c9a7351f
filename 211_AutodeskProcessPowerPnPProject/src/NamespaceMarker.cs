// The product's namespace Autodesk.ProcessPower.PnPProject; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPProject { internal static class NamespaceMarker { } }
