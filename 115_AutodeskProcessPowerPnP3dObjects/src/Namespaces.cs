// The 3D plant objects' namespace (Autodesk.ProcessPower.PnP3dObjects); its members come with their callers.
namespace Autodesk.ProcessPower.PnP3dObjects { internal static class NamespaceMarker { } }
