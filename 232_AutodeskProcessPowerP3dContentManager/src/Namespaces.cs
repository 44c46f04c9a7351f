// The product's Autodesk.ProcessPower.P3dContentManager namespaces; its members come with their callers.
namespace Autodesk.ProcessPower.P3dContentManager { internal static class NamespaceMarker { } }
