/*
 * Wraps a native inline intersection under InlineObject; it adds no members of its own beyond the
 * typed pointer accessor and the dispose chain, so its behavior is whatever InlineObject and
 * LineObject provide.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpInlineIntersection")]
  public class InlineIntersection : InlineObject {
    internal unsafe AcPpInlineIntersection* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpInlineIntersection*)obj;
    }

    internal
    InlineIntersection(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    private void DisposeManagedObjects() {
    }

        /// <summary>
        /// The finalizer path skips managed cleanup because other managed objects may already have
        /// been finalized.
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
  }
}
