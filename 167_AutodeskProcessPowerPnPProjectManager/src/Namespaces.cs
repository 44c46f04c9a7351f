// The product's Autodesk.ProcessPower.PnPProjectManager namespace; its members come with their callers.
namespace Autodesk.ProcessPower.PnPProjectManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPProjectManager.Events { internal static class NamespaceMarker { } }
