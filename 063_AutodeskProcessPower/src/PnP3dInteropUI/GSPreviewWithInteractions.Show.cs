/*
 * Shows a drawing's model space in a graphics-system preview: each call clears the view, adds
 * every model space entity, and merges the entities' extents into one box kept in Extmin and
 * Extmax. The two graphics models are made on the first call that needs them and reused after, so
 * repeated previews share them. The saved view, when given, then sets the camera; otherwise
 * ZoomExtents frames the box.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnIDServices;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    public partial class GSPreviewWithInteractions
    {
        /// <summary>
        /// Shows the drawing's model space: its entities go into the view, their extents become the zoom extents,
        /// and the view is the saved one when given, else zoomed to the extents. False before Init made a view.
        /// </summary>
        public bool ShowPreview(Database db, ViewInfo viewInfo)
        {
            // Nothing in the view changes when this returns false.
            if (m_View == null || db == null)
                return false;
            // Without this, entities from the previous drawing would stay in the view alongside
            // the new ones.
            m_View.EraseAll();
            m_Database = db;
            // Made on the first call and kept, so later previews reuse the same models.
            if (m_Model == null)
                m_Model = GsUtil.acppCreateGsModel(m_Manager, m_bGS1);
            if (m_HighlightModel == null)
                m_HighlightModel = GsUtil.acppCreateGsModel(m_Manager, m_bGS1);

            bool bHasExtents = false;
            Point3d min = Point3d.Origin, max = Point3d.Origin;
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    Entity entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    // Model space can hold objects that are not entities; they are skipped.
                    if (entity == null)
                        continue;
                    m_View.Add(entity, m_Model);
                    Extents3d extents;
                    // The entity is already in the view, so an entity whose extents throw is still
                    // drawn but does not widen the box.
                    try
                    {
                        extents = entity.GeometricExtents;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        continue;
                    }
                    // The first entity with extents sets the box; each later one widens it axis by
                    // axis, e.g. (0,0,0)-(1,1,0) then (-2,0,0)-(0,3,0) gives (-2,0,0)-(1,3,0).
                    min = bHasExtents ? new Point3d(System.Math.Min(min.X, extents.MinPoint.X), System.Math.Min(min.Y, extents.MinPoint.Y), System.Math.Min(min.Z, extents.MinPoint.Z)) : extents.MinPoint;
                    max = bHasExtents ? new Point3d(System.Math.Max(max.X, extents.MaxPoint.X), System.Math.Max(max.Y, extents.MaxPoint.Y), System.Math.Max(max.Z, extents.MaxPoint.Z)) : extents.MaxPoint;
                    bHasExtents = true;
                }
                tr.Commit();
            }
            // If no entity had extents, both corners stay at the origin.
            Extmin = min;
            Extmax = max;

            if (viewInfo != null)
            {
                m_View.SetView(viewInfo.Position, viewInfo.Target, viewInfo.UpVector, viewInfo.FieldWidth, viewInfo.FieldHeight);
                m_View.Invalidate();
                m_View.Update();
            }
            else
                ZoomExtents();
            return true;
        }
    }
}
