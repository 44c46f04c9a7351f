// The product's namespace Autodesk.ProcessPower.WinUtil; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.WinUtil { internal static class NamespaceMarker { } }
