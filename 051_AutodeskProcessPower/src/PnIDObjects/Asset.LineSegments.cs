/*
 * Reads and edits an asset's native object: the line segments attached to it in each context, its
 * insertion point and its style id. Each member takes the native pointer from GetImpObj, converts
 * ids through Module1, and keeps the wrapper alive until its last native access; writers call
 * AssertWriteEnabled first.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class Asset {
    /// <summary>
    /// The line segments attached to the asset in one context; ContextAll gives those of every context.
    /// </summary>
    public unsafe ObjectIdCollection GetLineSegmentIds(AssetContext context)
    {
      AcPpAsset* impObj = GetImpObj();
      var ids = new ObjectIdCollection();
      // ContextAll expands to unassigned, inline, start and end in that order, so ids come grouped
      // by context and a segment attached in two contexts appears twice.
      foreach (AssetContext each in context == AssetContext.ContextAll
          ? new[] { AssetContext.ContextUnAssigned, AssetContext.ContextInline, AssetContext.ContextStart, AssetContext.ContextEnd }
          : new[] { context })
      {
        AcDbObjectIdArray* lines = Module1.LinesOf(impObj, (int)each);
        // A context with no native list throws InvalidInput instead of giving an empty collection.
        if (lines == null)
          throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        for (int i = 0; i < lines->Count; i++)
          ids.Add(Module1.ToObjectId(lines->Items[i]));
      }
      // Keeps this wrapper reachable until here, so it is not finalized while impObj and lines are
      // still being read.
      System.GC.KeepAlive(this);
      return ids;
    }

    /// <summary>
    /// Attaches a line segment in one context (once; a second add of the same segment is ignored).
    /// </summary>
    public unsafe void AddLineSegmentId(ObjectId id, AssetContext context)
    {
      AssertWriteEnabled();
      AcDbObjectIdArray* lines = Module1.LinesOf(GetImpObj(), (int)context);
      if (lines == null)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      AcDbObjectId nativeId = Module1.ToNativeId(id);
      // The Contains check means a segment added twice in the same context is stored only once.
      if (!Module1.Contains(lines, nativeId))
        Module1.Append(lines, nativeId);
      System.GC.KeepAlive(this);
    }

    public unsafe void RemoveLineSegmentId(ObjectId id, AssetContext context)
    {
      AssertWriteEnabled();
      AcDbObjectIdArray* lines = Module1.LinesOf(GetImpObj(), (int)context);
      if (lines == null)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      Module1.Remove(lines, Module1.ToNativeId(id));
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// The asset's insertion point.
    /// </summary>
    public unsafe Point3d Position
    {
      get
      {
        Point3d result = GetImpObj()->Position;
        System.GC.KeepAlive(this);
        return result;
      }
      set
      {
        // The asset must be open for write before its native position changes.
        AssertWriteEnabled();
        GetImpObj()->Position = value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// The style the asset draws with.
    /// </summary>
    public unsafe ObjectId StyleId
    {
      get
      {
        // The style id is read through the AcPpImpEntity view of the native object, not the
        // AcPpAsset one.
        ObjectId result = Module1.ToObjectId(((AcPpImpEntity*)GetImpObj())->StyleId);
        System.GC.KeepAlive(this);
        return result;
      }
      set
      {
        AssertWriteEnabled();
        ((AcPpImpEntity*)GetImpObj())->StyleId = Module1.ToNativeId(value);
        System.GC.KeepAlive(this);
      }
    }
  }
}
