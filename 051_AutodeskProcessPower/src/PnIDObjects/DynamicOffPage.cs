/*
 * Wraps a native dynamic off-page connector under DynamicAsset and can allocate a new one: the
 * public constructor has NewNative create the native object and passes it on with autoDelete true,
 * so the wrapper owns it from the start.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpDynamicOffPage")]
  public class DynamicOffPage : DynamicAsset {
    internal unsafe AcPpDynamicOffPage* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpDynamicOffPage*)obj;
    }

    /// <summary>A new connector, not yet in a drawing (its type unassigned until set).</summary>
    public unsafe DynamicOffPage() : this((System.IntPtr)NewNative<AcPpDynamicOffPage>("AcPpDynamicOffPage"), true) {
    }

    /// <summary>
    /// Used for native objects that already exist; the caller decides ownership through autoDelete.
    /// </summary>
    internal
    DynamicOffPage(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
  }
}
