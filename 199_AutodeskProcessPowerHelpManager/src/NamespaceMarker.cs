// The product's namespace Autodesk.ProcessPower.HelpManager; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.HelpManager { internal static class NamespaceMarker { } }
