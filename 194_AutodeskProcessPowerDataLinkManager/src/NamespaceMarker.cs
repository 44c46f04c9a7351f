// The product's namespace Autodesk.ProcessPower.DataLinkManager; 053 names it in a using; its classes come with their callers.
namespace Autodesk.ProcessPower.DataLinkManager { internal static class NamespaceMarker { } }
