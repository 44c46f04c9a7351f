/*
 * Wraps a native line segment curve and lets callers edit its vertices and the line objects it
 * carries. The add, edit and remove calls each pass both native pointers, this segment's and the
 * line object's, to a Module1 function, check the status with Interop.Check and keep both wrappers
 * alive until the call returns.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpLineSegment")]
  public partial class LineSegment : Curve {
    internal unsafe AcPpLineSegment* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpLineSegment*)obj;
    }

    internal
    LineSegment(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    public unsafe void RemoveVertexAt(int index)
{
Interop.Check(Module1.awn(GetImpObj(), index));
System.GC.KeepAlive(this);
}
    /// <summary>
    /// Fixes the third argument of the longer overload at 0.0001, so callers needing another value
    /// must call that overload directly.
    /// </summary>
    public int GetIndexAtPoint([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsVertex, Point3d pt)
{
return GetIndexAtPoint(bIsVertex, pt, 0.0001);
}
    public unsafe void AddLineObject(LineObject lineObject)
{
var impObj = GetImpObj();
// Resolves statically to LineObject.GetImpObj, so any subclass such as InlineGap is passed as its
// AcPpLineObject view.
AcPpLineObject* lineObject2 = lineObject.GetImpObj();
Interop.Check(Module1.awa(impObj, lineObject2));
// Without this, lineObject could be collected during the native call and its native object freed
// under the pointer.
System.GC.KeepAlive(lineObject);
System.GC.KeepAlive(this);
}
    public unsafe void EditLineObject(LineObject lineObject)
{
var impObj = GetImpObj();
AcPpLineObject* lineObject2 = lineObject.GetImpObj();
Interop.Check(Module1.avz(impObj, lineObject2));
System.GC.KeepAlive(lineObject);
System.GC.KeepAlive(this);
}
    public unsafe void RemoveLineObject(LineObject lineObject)
{
var impObj = GetImpObj();
AcPpLineObject* lineObject2 = lineObject.GetImpObj();
Interop.Check(Module1.avy(impObj, lineObject2));
System.GC.KeepAlive(lineObject);
System.GC.KeepAlive(this);
}
    public unsafe int CacheId
{
get {
int result = Module1.avw(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
  }
}
