/*
 * Wraps a native off-page connector style as a specialised AssetStyle, adding a public constructor
 * that allocates a new native style through Module1.New and an Assign overload for its own type.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Styles {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpOffPageConnectorStyle")]
  public class OffPageConnectorStyle : AssetStyle {
    /// <summary>
    /// Hides AssetStyle.GetImpObj, so Assign here hands Module1.ayc the connector-style pointer
    /// rather than the asset-style one.
    /// </summary>
    internal unsafe global::AcPpOffPageConnectorStyle* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (global::AcPpOffPageConnectorStyle*)obj;
    }

    /// <summary>A new off-page connector style, not yet in a drawing.</summary>
    public unsafe OffPageConnectorStyle() : this((System.IntPtr)global::Module1.New<global::AcPpOffPageConnectorStyle>("AcPpOffPageConnectorStyle"), true) {
    }

    internal
    OffPageConnectorStyle(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    /// An overload, not an override: an argument typed as OffPageConnectorStyle picks this one,
    /// while a value typed as AssetStyle still reaches AssetStyle.Assign and Module1.aym.
    /// </summary>
    public unsafe void Assign(OffPageConnectorStyle offpageconnectorstyle)
{
var impObj = GetImpObj();
global::AcPpOffPageConnectorStyle* offpageconnectorstyle2 = offpageconnectorstyle.GetImpObj();
global::Module1.ayc(impObj, offpageconnectorstyle2);
System.GC.KeepAlive(offpageconnectorstyle);
System.GC.KeepAlive(this);
}
  }
}
