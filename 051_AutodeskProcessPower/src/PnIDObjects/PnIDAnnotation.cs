/*
 * Adapts the common Annotation wrapper to the P&ID annotation type: it adds only the typed pointer
 * accessor and the dispose chain, so all annotation behavior comes from the PnPCommonDbx base
 * class.
 */
using Autodesk.ProcessPower.PnPCommonDbx;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpPnIDAnnotation")]
  public partial class PnIDAnnotation : global::Autodesk.ProcessPower.PnPCommonDbx.Annotation {
    /// <summary>
    /// Reachable only internally; it wraps an existing native annotation and passes autoDelete
    /// unchanged to the base.
    /// </summary>
    internal PnIDAnnotation(global::System.IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }

    internal unsafe AcPpPnIDAnnotation* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpPnIDAnnotation*)obj;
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
