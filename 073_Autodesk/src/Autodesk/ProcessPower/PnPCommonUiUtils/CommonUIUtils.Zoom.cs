using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUiUtils
{
    public partial class CommonUIUtils
    {
        /// <summary>Document locks of the modeless operations begun from palettes, innermost last.</summary>
        static readonly Stack<DocumentLock> m_modelessLocks = new Stack<DocumentLock>();

        /// <summary>Begins an operation a palette runs outside any command: locks the active document for it.</summary>
        public static void startModelessOperation(string globalName, string localName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                m_modelessLocks.Push(doc.LockDocument(DocumentLockMode.Write, globalName, localName, false));
        }

        /// <summary>Ends the last modeless operation begun: unlocks its document.</summary>
        public static void endModelessOperation(string globalName, string localName)
        {
            if (m_modelessLocks.Count > 0)
                m_modelessLocks.Pop().Dispose();
        }

        /// <summary>
        /// Zooms the active viewport of the drawing that holds the objects (opened or activated through the part)
        /// to their extents. Objects of other drawings and objects that are gone are left out. 0 when it zoomed.
        /// </summary>
        public static int acppZoomToEntities(PpObjectIdArray ids, Project oProject)
        {
            if (ids == null || ids.Count == 0 || oProject == null)
                return 1;
            DataLinksManager dlm = oProject.DataLinksManager;
            int dwgId = ids.First.Value.DwgId;
            Document doc = acppOpenOrActivateDrawing(dlm.GetDrawingGuid(dwgId), oProject);
            if (doc == null)
                return 1;
            Extents3d? extents = null;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (PpObjectId id in ids)
                {
                    if (id.DwgId != dwgId)
                        continue;
                    ObjectId oid = dlm.MakeAcDbObjectId(id);
                    if (oid.IsNull || oid.IsErased)
                        continue;
                    Entity ent = tr.GetObject(oid, OpenMode.ForRead) as Entity;
                    if (ent == null)
                        continue;
                    Extents3d e = ent.GeometricExtents;
                    if (extents.HasValue)
                        e.AddExtents(extents.Value);
                    extents = e;
                }
                if (extents.HasValue)
                {
                    SymbolTable vpTable = (SymbolTable)tr.GetObject(doc.Database.ViewportTableId, OpenMode.ForRead);
                    ViewportTableRecord vp = (ViewportTableRecord)tr.GetObject(vpTable[SymbolUtilityServices.ViewportActiveName], OpenMode.ForWrite);
                    Point3d min = extents.Value.MinPoint, max = extents.Value.MaxPoint;
                    vp.CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
                    vp.Width = Math.Max(max.X - min.X, 1.0);
                    vp.Height = Math.Max(max.Y - min.Y, 1.0);
                }
                tr.Commit();
            }
            return extents.HasValue ? 0 : 1;
        }
    }
}
