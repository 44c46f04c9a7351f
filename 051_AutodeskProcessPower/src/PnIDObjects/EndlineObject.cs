/*
 * Wraps a native end-of-line object as a LineObject and answers, through two native queries,
 * whether that end belongs to an asset or to a line segment. Each query reads the typed pointer,
 * calls Module1 and keeps the wrapper alive across the call.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpEndlineObject")]
  public class EndlineObject : LineObject {
    /// <summary>
    /// Casts the shared UnmanagedObject pointer to the endline type; LineObject's own GetImpObj is
    /// hidden here, not overridden.
    /// </summary>
    internal unsafe AcPpEndlineObject* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpEndlineObject*)obj;
    }

    internal
    EndlineObject(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    /// Both flags are read fresh from the native object on each access; nothing is cached in the
    /// wrapper.
    /// </summary>
    public unsafe bool IsAsset
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.avg(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
    public unsafe bool IsLineSegment
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.avf(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
  }
}
