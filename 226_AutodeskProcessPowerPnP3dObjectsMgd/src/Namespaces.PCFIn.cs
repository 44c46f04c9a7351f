// Namespaces of the managed 3D objects that 075 names in usings (UI model, services, parts panel, data links, commands);
// their classes come with their callers.
namespace Autodesk.ProcessPower.PnP3dObjects.UIModel.PartsSelector { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjects.Services { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjects.PartsPanel { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjects.DataLinks { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjects.Commands { internal static class NamespaceMarker { } }
