using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  public abstract partial class LineObject {
    /// <summary>
    /// The object the line object joins or stands for (an asset or another segment).
    /// </summary>
    public unsafe ObjectId ObjectId
    {
      get
      {
        ObjectId result = Module1.ToObjectId(GetImpObj()->ObjectId);
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// Where the line object sits on its segment.
    /// </summary>
    public unsafe Autodesk.AutoCAD.Geometry.Point3d Position
    {
      get
      {
        Autodesk.AutoCAD.Geometry.Point3d result = GetImpObj()->Position;
        System.GC.KeepAlive(this);
        return result;
      }
    }
  }
}
