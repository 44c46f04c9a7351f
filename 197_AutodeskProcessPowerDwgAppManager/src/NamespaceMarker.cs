// The product's namespace Autodesk.ProcessPower.DwgAppManager; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.DwgAppManager { internal static class NamespaceMarker { } }
