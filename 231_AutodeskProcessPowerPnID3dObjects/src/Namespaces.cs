// The product's Autodesk.ProcessPower.PnID3dObjects namespaces; its members come with their callers.
namespace Autodesk.ProcessPower.PnID3dObjects { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnID3dObjects.Routing { internal static class NamespaceMarker { } }
