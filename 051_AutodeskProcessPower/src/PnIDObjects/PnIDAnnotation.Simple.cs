using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

// The simple annotation that 056 (Data Manager drop) and 047 (AutoPLANT import) place: one format string of their own,
// no style.
namespace Autodesk.ProcessPower.PnIDObjects
{
  public partial class PnIDAnnotation
  {
    /// <summary>
    /// Places the annotation showing the format string at the point, turned by the angle, for the target object (in the
    /// target's space, else the current one), and records it on the target asset.
    /// </summary>
    public unsafe void CreateSimple(Point3d position, double rotation, string formatString, ObjectId targetId)
    {
      AcPpPnIDAnnotation* annotation = GetImpObj();
      annotation->Position = position;
      annotation->Rotation = rotation;
      annotation->TargetId = Module1.ToNativeId(targetId);
      annotation->FreeStanding = targetId.IsNull ? (byte)1 : (byte)0;
      Module1.SetString(ref annotation->FormatStrings, formatString ?? string.Empty);
      Database db = targetId.IsNull ? HostApplicationServices.WorkingDatabase : targetId.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        ObjectId spaceId = targetId.IsNull ? db.CurrentSpaceId : ((Entity)tr.GetObject(targetId, OpenMode.ForRead)).BlockId;
        ((BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForWrite)).AppendEntity(this);
        tr.AddNewlyCreatedDBObject(this, true);
        if (!targetId.IsNull && tr.GetObject(targetId, OpenMode.ForWrite) is Asset asset)
          ((AcPpAsset*)asset.GetImpObj())->AnnotationId = Module1.ToNativeId(ObjectId);
        ShownValues = Evaluate();
        tr.Commit();
      }
      GC.KeepAlive(this);
    }
  }
}
