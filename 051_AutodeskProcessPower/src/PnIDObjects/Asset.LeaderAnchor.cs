using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class Asset {
    /// <summary>
    /// Where lines may attach to the asset, in the drawing: its attachment points (kept relative to the
    /// insertion point) turned by the asset's rotation and moved to its position.
    /// </summary>
    public unsafe Point3dCollection AttachmentPoints
    {
      get
      {
        AcPpAsset* impObj = GetImpObj();
        Matrix3d place = Matrix3d.Displacement(impObj->Position.GetAsVector())
          * Matrix3d.Rotation(impObj->XAxisAngle, Vector3d.ZAxis, Point3d.Origin);
        var points = new Point3dCollection();
        for (int i = 0; i < impObj->AttachmentPoints.Count; i++)
          points.Add(impObj->AttachmentPoints.Items[i].TransformBy(place));
        System.GC.KeepAlive(this);
        return points;
      }
    }

    /// <summary>
    /// Where the leader line of the asset's annotation meets the asset: its insertion point.
    /// </summary>
    public Point3d GetLeaderLineAnchorPoint()
    {
      return Position;
    }

    /// <summary>
    /// The class (table) of the project row linked to the asset; empty when none is.
    /// </summary>
    public string ClassName
    {
      get { return Utils.LinkedClassName(this); }
    }

    /// <summary>
    /// The tag of the project row linked to the asset; empty when none is.
    /// </summary>
    public string TagValue
    {
      get { return Utils.LinkedTagValue(this); }
    }
  }
}
