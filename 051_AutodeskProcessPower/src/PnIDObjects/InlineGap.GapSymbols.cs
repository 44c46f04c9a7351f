using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class InlineGap {
    /// <summary>
    /// The gap symbol drawn at the gap's first side; null when the gap draws none.
    /// </summary>
    public unsafe ObjectId GapSymbol1Id
    {
      get
      {
        ObjectId result = Module1.ToObjectId(((AcPpLineObject*)GetImpObj())->GapSymbol1Id);
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// The gap symbol drawn at the gap's second side; null when the gap draws none.
    /// </summary>
    public unsafe ObjectId GapSymbol2Id
    {
      get
      {
        ObjectId result = Module1.ToObjectId(((AcPpLineObject*)GetImpObj())->GapSymbol2Id);
        System.GC.KeepAlive(this);
        return result;
      }
    }
  }
}
