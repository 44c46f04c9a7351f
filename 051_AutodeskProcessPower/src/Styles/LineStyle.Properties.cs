/*
 * Exposes a line style's flag and sline kinds and the ids of its flow-arrow and multiline styles,
 * read straight from the native line style. Each access keeps the wrapper alive until the native
 * read or write ends, so finalization cannot free the native object mid-access.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Styles {
  public partial class LineStyle {
    public unsafe FlagType FlagType
    {
      get {
        global::AcPpLineStyle.FlagType result = GetImpObj()->Flag;
        System.GC.KeepAlive(this);
        return (FlagType)result;
      }
      set {
        AssertWriteEnabled();
        // flowArrow is stored as the native NoFlag; every other value is stored by its number.
        GetImpObj()->Flag = value == FlagType.flowArrow ? global::AcPpLineStyle.FlagType.NoFlag : (global::AcPpLineStyle.FlagType)value;
        System.GC.KeepAlive(this);
      }
    }

    public unsafe SlineType SlineType
    {
      get {
        global::AcPpLineStyle.SlineType result = GetImpObj()->Sline;
        System.GC.KeepAlive(this);
        return (SlineType)result;
      }
      set {
        AssertWriteEnabled();
        // linearWithLabel is stored as the native PolylineType; every other value is stored by its
        // number.
        GetImpObj()->Sline = value == SlineType.linearWithLabel ? global::AcPpLineStyle.SlineType.PolylineType : (global::AcPpLineStyle.SlineType)value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// The style of the line's flow arrows (null when none).
    /// </summary>
    public unsafe ObjectId FlowArrowStyleId
    {
      get {
        ObjectId result = global::Module1.ToObjectId(GetImpObj()->FlowArrowStyleId);
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// The multiline style a multiline sline draws with (null when none).
    /// </summary>
    public unsafe ObjectId MlineStyleId
    {
      get {
        ObjectId result = global::Module1.ToObjectId(GetImpObj()->MlineStyleId);
        System.GC.KeepAlive(this);
        return result;
      }
    }
  }
}
