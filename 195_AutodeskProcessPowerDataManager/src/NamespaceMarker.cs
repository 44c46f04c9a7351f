// The product's namespace Autodesk.ProcessPower.DataManager; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.DataManager { internal static class NamespaceMarker { } }
