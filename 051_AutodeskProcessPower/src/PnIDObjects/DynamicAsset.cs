/*
 * Wraps the native dynamic asset as a kind of Asset, adding only a typed pointer accessor and the
 * usual dispose chain; all asset behavior comes from the Asset base.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpDynamicAsset")]
  public partial class DynamicAsset : Asset {
    /// <summary>
    /// Hides Asset.GetImpObj, so code in this class sees the pointer as a dynamic asset while Asset
    /// members still see it as a plain asset.
    /// </summary>
    internal unsafe AcPpDynamicAsset* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpDynamicAsset*)obj;
    }

    internal
    DynamicAsset(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
