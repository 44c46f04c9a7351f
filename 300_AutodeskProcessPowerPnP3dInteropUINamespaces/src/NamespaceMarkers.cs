// The product's namespaces 063 (PnP3dInteropUI) names in usings without using a class of them; their classes come with their callers.
namespace Autodesk.ProcessPower.PnPCommonDatabase { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.ProjectManager.ProjectData { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPIDDataManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnIDInterop { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Interop.Plant.Code { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPInternalUtils { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPCommonUIFaces { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnIDGUI { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPCommonArxUtils { internal static class NamespaceMarker { } }

namespace Autodesk.ProcessPower.PnPInternalUtils
{
    /// <summary>Drawing state helpers the P&amp;ID line list (063) reads.</summary>
    public static class Utils
    {
        /// <summary>The drawing's DBMOD bits: 1 while it has unsaved changes, else 0.</summary>
        public static int GetDbMod(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            return db != null && db.IsModified ? 1 : 0;
        }
    }
}
