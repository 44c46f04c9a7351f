/*
 * Zooms a document's active viewport to the window two corner points span, locking the document
 * and writing the viewport record in one transaction.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    public partial class CommonUIUtils
    {
        /// <summary>Zooms the document's active viewport to the window between the two points (as ZOOM Window does).</summary>
        public static void sendToZoom(Point3d minPt, Point3d maxPt, Document doc)
        {
            if (doc == null)
                return;
            // The document is locked so the viewport record can be written even when no command
            // holds it.
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                SymbolTable vpTable = (SymbolTable)tr.GetObject(doc.Database.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord vp = (ViewportTableRecord)tr.GetObject(vpTable[SymbolUtilityServices.ViewportActiveName], OpenMode.ForWrite);
                vp.CenterPoint = new Point2d((minPt.X + maxPt.X) / 2, (minPt.Y + maxPt.Y) / 2);
                // Abs lets the corners come in either order, and the 1.0 floor keeps equal corners
                // from giving a zero size; for example, (10,4) and (0,0) give centre (5,2), width
                // 10 and height 4.
                vp.Width = Math.Max(Math.Abs(maxPt.X - minPt.X), 1.0);
                vp.Height = Math.Max(Math.Abs(maxPt.Y - minPt.Y), 1.0);
                tr.Commit();
            }
        }
    }
}
