/*
 * Exposes a native line style's gap priority and flow-direction display. As in AssetStyle, reads
 * go through Module1 functions while writes set native fields directly once AssertWriteEnabled
 * confirms the style is open for write, and Assign passes another line style's native pointer to
 * Module1.ays.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.Styles {
  /// <summary>
  /// Line style wrapper.
  /// </summary>
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpLineStyle")]
  public partial class LineStyle : Style {
    internal unsafe global::AcPpLineStyle* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (global::AcPpLineStyle*)obj;
    }

    /// <summary>A new line style, not yet in a drawing (PnIDStyleUtils.AddStyle files it).</summary>
    public unsafe LineStyle() : this((System.IntPtr)global::Module1.New<global::AcPpLineStyle>("AcPpLineStyle"), true) {
    }

    internal
    LineStyle(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    private void DisposeManagedObjects() {
    }

        protected  override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
          if (disposing) {
            try {
              DisposeManagedObjects();
            }
            finally {
              base.Dispose(true);
            }
          }
          else {
            base.Dispose(false);
          }
        }
    /// <summary>
    /// linestyle must be non-null because its GetImpObj runs first, and it is kept alive because
    /// only its raw pointer reaches native code.
    /// </summary>
    public unsafe void Assign(LineStyle linestyle)
{
var impObj = GetImpObj();
global::AcPpLineStyle* linestyle2 = linestyle.GetImpObj();
global::Module1.ays(impObj, linestyle2);
System.GC.KeepAlive(linestyle);
System.GC.KeepAlive(this);
}
    public unsafe int GapPriority
{
get {
int result = global::Module1.ayr(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
// The int is stored as given; no range is enforced on this side.
GetImpObj()->GapPriority = value;
System.GC.KeepAlive(this);
}
}
    public unsafe bool ShowFlowDirection
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = global::Module1.ayq(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
// Stored as byte 1 or 0 to match the native one-byte flag.
GetImpObj()->ShowFlowDirection = value ? (byte)1 : (byte)0;
System.GC.KeepAlive(this);
}
}
  }
}
