// The product's namespace Autodesk.ProcessPower.PnPHelpHookup; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.PnPHelpHookup { internal static class NamespaceMarker { } }
