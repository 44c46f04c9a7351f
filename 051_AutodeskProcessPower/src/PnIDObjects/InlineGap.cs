/*
 * Wraps a native inline gap under InlineObject and exposes one switch, CreateGapSymbols, whose
 * getter and setter each cross to the native object, with the setter's status checked by
 * Interop.Check.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpInlineGap")]
  public partial class InlineGap : InlineObject {
    internal unsafe AcPpInlineGap* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpInlineGap*)obj;
    }

    internal
    InlineGap(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    /// The flag lives only on the native object and the wrapper keeps no copy, so every read
    /// reflects the current native state.
    /// </summary>
    public unsafe bool CreateGapSymbols
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.aur(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
// U1 passes the value as one byte to match the native bool.
[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
set {
Interop.Check(Module1.auq(GetImpObj(), value));
System.GC.KeepAlive(this);
}
}
  }
}
