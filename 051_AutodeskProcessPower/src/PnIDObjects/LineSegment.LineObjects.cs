using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class LineSegment {
    /// <summary>
    /// The segment's line objects that the filter accepts, in their order along the segment.
    /// </summary>
    public unsafe LineObjectCollection GetLineObjectCollection(LineObjectFilter filter)
    {
      AcPpLineSegment* impObj = GetImpObj();
      var collection = new LineObjectCollection();
      for (int i = 0; i < impObj->LineObjectCount; i++)
      {
        AcPpLineObject* native = &impObj->LineObjects[i];
        System.IntPtr ptr = (System.IntPtr)native;
        LineObject lineObject;
        switch (native->Kind)
        {
          case AcPpLineObject.ObjectKind.Endline: lineObject = new EndlineObject(ptr, false); break;
          case AcPpLineObject.ObjectKind.InlineEntity: lineObject = new InlineEntity(ptr, false); break;
          case AcPpLineObject.ObjectKind.InlineGap: lineObject = new InlineGap(ptr, false); break;
          default: lineObject = new InlineIntersection(ptr, false); break;
        }
        if (filter == null || filter.filter(lineObject))
          collection.Add(lineObject);
      }
      System.GC.KeepAlive(this);
      return collection;
    }

    /// <summary>
    /// Highlights the segment's line (not the objects placed along it).
    /// </summary>
    public void HighlightOnlySline()
    {
      Highlight();
    }

    public void UnhighlightOnlySline()
    {
      Unhighlight();
    }

    /// <summary>
    /// The segment's vertices, from its start to its end.
    /// </summary>
    public unsafe Point3dCollection Vertices
    {
      get
      {
        AcPpLineSegment* impObj = GetImpObj();
        var points = new Point3dCollection();
        for (int i = 0; i < impObj->Vertices.Count; i++)
          points.Add(impObj->Vertices.Items[i]);
        System.GC.KeepAlive(this);
        return points;
      }
    }

    /// <summary>
    /// The class (table) of the project row linked to the segment; empty when none is.
    /// </summary>
    public string ClassName
    {
      get { return Utils.LinkedClassName(this); }
    }

    /// <summary>
    /// The tag of the project row linked to the segment; empty when none is.
    /// </summary>
    public string TagValue
    {
      get { return Utils.LinkedTagValue(this); }
    }
  }
}
