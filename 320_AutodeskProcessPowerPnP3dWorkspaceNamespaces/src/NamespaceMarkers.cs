// Namespaces 029 names in usings only; their classes come with their callers.
namespace Autodesk.ProcessPower.H3d.UI { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPUIBase { internal static class NamespaceMarker { } }
namespace Autodesk.ProjectDataManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dUtils { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dUtils.Commands { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dPreferenceManagement { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjectsUI { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Ortho.GeomBuilder { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPSettings { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dUI.Commands { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Plant.DataLinks { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PipeRouting { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dPipeRouting.UCS { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dPipeRouting.GridEdit { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Errors { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dObjects.OrthoDrawings.Dialog { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dOrthoUtil { internal static class NamespaceMarker { } }
namespace PnPCommonUI { internal static class NamespaceMarker { } }
namespace DotRun2DSketch { internal static class NamespaceMarker { } }
// named by 022's frmLoadViewDetails, which is built in 029's project (see 029's csproj)
namespace Autodesk.ProcessPower.Dataabstract { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.IO { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.Objects { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PlantUtilities { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPIDGUIUtilMgd { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.CIP { internal static class NamespaceMarker { } }
