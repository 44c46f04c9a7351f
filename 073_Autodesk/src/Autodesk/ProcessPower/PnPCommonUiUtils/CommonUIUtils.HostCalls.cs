using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    /// <summary>
    /// The rest of the common UI helpers: opening a project drawing and point transforms.
    /// </summary>
    public partial class CommonUIUtils
    {
        /// <summary>
        /// Activates the project drawing with the guid when it is open (bExist set), else opens it;
        /// with bCheckout, a drawing under document control is checked out first. Null when the
        /// project has no drawing with that guid.
        /// </summary>
        public static Document acppOpenOrActivateDrawing(string strGuid, Project oProject, bool bCheckout, ref bool bExist)
        {
            bExist = false;
            if (oProject == null || string.IsNullOrEmpty(strGuid))
                return null;
            PnPProjectDrawing dwg = oProject.GetPnPDrawingFiles().FirstOrDefault(d => string.Equals(d.Guid, strGuid, System.StringComparison.OrdinalIgnoreCase));
            if (dwg == null)
                return null;
            string file = System.IO.Path.GetFullPath(oProject.GetLocalResolvedFilePath(dwg));
            foreach (Document doc in Application.DocumentManager)
            {
                if (string.Equals(doc.Name, file, System.StringComparison.OrdinalIgnoreCase))
                {
                    bExist = true;
                    Application.DocumentManager.MdiActiveDocument = doc;
                    return doc;
                }
            }
            DocumentServer ds = oProject.OwnerPlantProject == null ? null : oProject.OwnerPlantProject.DocumentService;
            if (bCheckout && ds != null && ds.IsUnderDocumentControl(dwg) && !ds.CheckedOutByMe(dwg))
            {
                PnPSyncConflicts conflicts;
                ds.CheckOut(dwg, string.Empty, true, null, out conflicts);
            }
            return Application.DocumentManager.Open(file, false);
        }

        /// <summary>
        /// Transforms a point between coordinate systems (0 world, 1 user, 2 display, 3 paper space
        /// display). The stand-in host's views look straight down the world Z axis, so display
        /// coordinates are world coordinates.
        /// </summary>
        static bool TransformPoint(int from, int to, Point3d ptIn, ref Point3d ptOut)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null || from < 0 || from > 3 || to < 0 || to > 3)
                return false;
            Matrix3d ucs = doc.Editor.CurrentUserCoordinateSystem;
            Point3d world = from == 1 ? ptIn.TransformBy(ucs) : ptIn;
            ptOut = to == 1 ? world.TransformBy(ucs.Inverse()) : world;
            return true;
        }

        private const int RTNORM = 5100;
        private const int RTERROR = -5001;

        /// <summary>The host's environment settings (names without case) as this session holds them.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> s_env = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>Sets a host environment setting; RTNORM, or RTERROR for an empty name.</summary>
        public static int acedSetEnv(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                return RTERROR;
            s_env[name] = value ?? string.Empty;
            return RTNORM;
        }

        /// <summary>Reads a host environment setting into value; RTNORM when set, else RTERROR.</summary>
        public static int acedGetEnv(string name, System.Text.StringBuilder value)
        {
            string found;
            if (string.IsNullOrEmpty(name) || !s_env.TryGetValue(name, out found))
                return RTERROR;
            value.Clear().Append(found);
            return RTNORM;
        }
    }
}
