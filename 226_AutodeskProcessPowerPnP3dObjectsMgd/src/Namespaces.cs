// The managed 3D objects' namespace as 062/011 name it in `using`s (Autodesk.ProcessPower.PnP3dObjectsMgd); the
// objects themselves are in Autodesk.ProcessPower.PnP3dObjects.
namespace Autodesk.ProcessPower.PnP3dObjectsMgd { internal static class NamespaceMarker { } }
