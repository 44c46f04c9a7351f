/*
 * Wraps a native granular-info object and offers one operation, Save, which calls Module1.asz and
 * turns a failing status into an exception through Interop.Check.
 */
using Autodesk.AutoCAD.Runtime;
using System;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpGranularInfo")]
  public  class GranularInfo : RXObject {
    internal unsafe AcPpGranularInfo* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpGranularInfo*)obj;
    }

    internal
    GranularInfo(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    public unsafe void Save()
{
AcPpGranularInfo* impObj = GetImpObj();
Interop.Check(Module1.asz(impObj));
System.GC.KeepAlive(this);
}
  }
}
