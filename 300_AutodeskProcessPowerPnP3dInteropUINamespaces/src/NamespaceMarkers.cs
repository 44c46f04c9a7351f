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
    public static partial class Utils
    {
        /// <summary>The drawing's DBMOD bits: 1 while it has unsaved changes, else 0.</summary>
        public static int GetDbMod(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            return db != null && db.IsModified ? 1 : 0;
        }

        /// <summary>Sets the current drawing's DBMOD bits: 1 marks it as having unsaved changes, 0 as saved.</summary>
        public static void SetDbMod(int value)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                Autodesk.AutoCAD.Internal.Utils.SetDbmod(value, doc.Database);
        }
    }
}

namespace Autodesk.ProcessPower.PnPCommonArxUtils
{
    /// <summary>Host folder helpers the project setup's end connection page (015) reads.</summary>
    public static class CommonArxUtils
    {
        /// <summary>The host's roamable root folder of the user (where its Support folder lies).</summary>
        public static string GetRoamingRootFolderPath()
        {
            return Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.RoamableRootFolder;
        }
    }
}
