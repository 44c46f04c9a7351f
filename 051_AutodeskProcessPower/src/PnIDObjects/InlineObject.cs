/*
 * Abstract middle layer between LineObject and the inline kinds (entity, gap, intersection): it is
 * built only through the internal pointer constructor and narrows the shared native pointer to the
 * inline-object type.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpInlineObject")]
  public abstract  class InlineObject : LineObject {
    internal unsafe AcPpInlineObject* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpInlineObject*)obj;
    }

    internal
    InlineObject(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }
  }
}
