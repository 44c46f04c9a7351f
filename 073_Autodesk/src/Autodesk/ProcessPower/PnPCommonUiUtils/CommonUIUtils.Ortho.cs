using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    public partial class CommonUIUtils
    {
        /// <summary>Whether the window is the drawing pane of an open document: the host stand-in shows no windows.</summary>
        public static bool IsDrawingPane(int hwnd)
        {
            return false;
        }

        /// <summary>Queues a command for the active document, as typed at the command line.</summary>
        public static void acedPostCommand(string command)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.SendStringToExecute(command + "\n", false, false, false);
        }

        /// <summary>Highlights the objects of the active drawing (those the part's links resolve there).</summary>
        public static void acppHighlightEntities(PpObjectIdArray ids, Project oProject)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (ids == null || oProject == null || doc == null)
                return;
            DataLinksManager dlm = oProject.DataLinksManager;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (PpObjectId id in ids)
                {
                    ObjectId oid = dlm.MakeAcDbObjectId(id);
                    if (!oid.IsNull && !oid.IsErased && oid.Database == doc.Database && tr.GetObject(oid, OpenMode.ForRead) is Entity ent)
                        ent.Highlight();
                }
                tr.Commit();
            }
        }

        /// <summary>Turns the active viewport to look along the view direction with the given up direction.</summary>
        public static void acppSetViewDir(Vector3d viewDir, Vector3d upVector)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                SymbolTable vpTable = (SymbolTable)tr.GetObject(doc.Database.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord vp = (ViewportTableRecord)tr.GetObject(vpTable[SymbolUtilityServices.ViewportActiveName], OpenMode.ForWrite);
                vp.ViewDirection = viewDir;
                Vector3d xAxis = upVector.CrossProduct(viewDir);
                if (!xAxis.IsZeroLength())
                    vp.SetUcs(Point3d.Origin, xAxis.GetNormal(), upVector.GetNormal());
                tr.Commit();
            }
        }

        /// <summary>Zooms the active viewport to the extents (seen from the top).</summary>
        public static void acppZoomExtents(Extents3d extents)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                SymbolTable vpTable = (SymbolTable)tr.GetObject(doc.Database.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord vp = (ViewportTableRecord)tr.GetObject(vpTable[SymbolUtilityServices.ViewportActiveName], OpenMode.ForWrite);
                Point3d min = extents.MinPoint, max = extents.MaxPoint;
                vp.CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
                vp.Width = System.Math.Max(max.X - min.X, 1.0);
                vp.Height = System.Math.Max(max.Y - min.Y, 1.0);
                tr.Commit();
            }
        }
    }
}
