// Stand-in for the host's automatic zoom (Autodesk.AutoCAD.Internal.Utils.ZoomAuto): the active drawing's view is
// zoomed to its model space extents, kept as the view's centre and height (VIEWCTR, VIEWSIZE).
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        public static void ZoomAuto(int mode, int flag1, int flag2, int flag3, int flag4)
        {
            Database db = Application.DocumentManager.MdiActiveDocument?.Database;
            if (db == null || db.Extmin.X > db.Extmax.X)
                return;
            Point3d min = db.Extmin, max = db.Extmax;
            Application.SetSystemVariable("VIEWCTR", min + (max - min) / 2.0);
            Application.SetSystemVariable("VIEWSIZE", max.Y - min.Y);
        }
    }
}
