/*
 * Abstract root of EndlineObject and InlineObject, derived from RXObject; it supplies
 * SegmentIndex, read from the native object through Module1.avp, and the AcPpLineObject pointer
 * that LineSegment passes to native code.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpLineObject")]
  public abstract partial class LineObject : RXObject {
    internal unsafe AcPpLineObject* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpLineObject*)obj;
    }

    internal
    LineObject(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    public unsafe int SegmentIndex
{
get {
int result = Module1.avp(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
  }
}
