using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;

namespace MisaVia.PnP3dWorkspace
{
    public partial class OrthoCubeTextBoxData
    {
        /// <summary>
        /// Turns the reference models in the ortho cube drawing to the rotation typed on the ribbon: the models were
        /// placed turned about the origin and moved by the offset, so the change of rotation turns them about the
        /// offset point. The cube stays as it is.
        /// </summary>
        private void UpdateXrefRotations()
        {
            m_bRotationChanged = false;
            PlantOrthoView view = Commands.OrthoView;
            if (view == null || view.OrthoDwgDatabase == null)
                return;
            double change = OffsetRotation - view.Rotation;
            if (change == 0)
                return;
            ObjectId boxId = view.OrthoCube == null ? ObjectId.Null : view.OrthoCube.BoxId;
            Matrix3d turn = Matrix3d.Rotation(change, Vector3d.ZAxis, Point3d.Origin + view.Offset);
            Database db = view.OrthoDwgDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                    if (id != boxId)
                        ((Entity)tr.GetObject(id, OpenMode.ForWrite)).TransformBy(turn);
                tr.Commit();
            }
            view.Rotation = OffsetRotation;
        }
    }
}
