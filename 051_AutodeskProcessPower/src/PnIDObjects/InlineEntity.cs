/*
 * Wraps a native inline entity under InlineObject and, like EndlineObject, answers whether it is
 * an asset or a line segment by querying the native object on each read.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpInlineEntity")]
  public class InlineEntity : InlineObject {
    /// <summary>
    /// Hides InlineObject.GetImpObj; the cast is only a reinterpretation, so it holds only when the
    /// wrapped native object really is an inline entity.
    /// </summary>
    internal unsafe AcPpInlineEntity* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpInlineEntity*)obj;
    }

    internal
    InlineEntity(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    private void DisposeManagedObjects() {
    }

        /// <summary>
        /// Managed cleanup runs first, and the finally guarantees the base still releases the
        /// native side if that cleanup throws.
        /// </summary>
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
    public unsafe bool IsAsset
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.auz(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
    public unsafe bool IsLineSegment
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.auy(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
  }
}
