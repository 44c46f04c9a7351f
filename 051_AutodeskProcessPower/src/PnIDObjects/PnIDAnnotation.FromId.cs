using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class PnIDAnnotation {
    /// <summary>
    /// The annotation entity with the id (read through its native object).
    /// </summary>
    public PnIDAnnotation(ObjectId id) : this(id.GetObject(OpenMode.ForRead).UnmanagedObject, false) {
    }

    /// <summary>
    /// True when the annotation stands alone, annotating no object.
    /// </summary>
    public unsafe bool FreeStanding
    {
      get
      {
        bool result = GetImpObj()->FreeStanding != 0;
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// The object the annotation annotates; null when it stands alone.
    /// </summary>
    public unsafe ObjectId TargetId
    {
      get
      {
        ObjectId result = Module1.ToObjectId(GetImpObj()->TargetId);
        System.GC.KeepAlive(this);
        return result;
      }
    }
  }

  /// <summary>
  /// Which entities are P&amp;ID annotations.
  /// </summary>
  public static partial class AnnotationUtil {
    public static bool isPnIDAnnotationType(Entity ent) {
      return ent is PnIDAnnotation;
    }
  }
}
