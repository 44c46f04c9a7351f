/*
 * Wraps a native off-page connector as an Asset; the public constructor creates a fresh native
 * object through NewNative and hands it to the pointer constructor with autoDelete true, so
 * disposing the wrapper deletes it unless ownership passes elsewhere.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpOffPage")]
  public class OffPage : Asset {
    internal unsafe AcPpOffPage* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpOffPage*)obj;
    }

    /// <summary>A new connector, not yet in a drawing (its type unassigned until set).</summary>
    public unsafe OffPage() : this((System.IntPtr)NewNative<AcPpOffPage>("AcPpOffPage"), true) {
    }

    /// <summary>
    /// Wraps a native object that already exists; ownership follows autoDelete.
    /// </summary>
    internal
    OffPage(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
