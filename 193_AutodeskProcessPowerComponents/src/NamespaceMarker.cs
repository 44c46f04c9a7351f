// The product's namespace Autodesk.ProcessPower.Components; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.Components { internal static class NamespaceMarker { } }
