/*
 * Wraps a native gap record that derives from DisposableWrapper rather than a database object, so
 * this class frees the native memory itself in DeleteUnmanagedObject. Its three properties read
 * and write native values directly, and every write goes through Interop.Check so a rejected value
 * raises an exception.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpGap")]
  public  class Gap : DisposableWrapper {
    internal unsafe AcPpGap* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpGap*)obj;
    }

    internal
    Gap(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    /// <summary>
    /// Runs when the wrapper owns the native object; the null check skips cleanup when no native
    /// object is attached, and Module1.azp is called on the object before Module1.delete frees it.
    /// </summary>
    protected override unsafe void DeleteUnmanagedObject()
{
AcPpGap* impObj = GetImpObj();
if (impObj != null)
{
Module1.azp(impObj);
Module1.delete(impObj, 184ul);
}
System.GC.KeepAlive(this);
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
    public unsafe int GapType
{
get {
int result = Module1.asw(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
Interop.Check(Module1.asv(GetImpObj(), value));
System.GC.KeepAlive(this);
}
}
    public unsafe int Index
{
get {
int result = Module1.aso(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
Interop.Check(Module1.asn(GetImpObj(), value));
System.GC.KeepAlive(this);
}
}
    public unsafe double Tolerance
{
get {
double result = Module1.ase(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
Interop.Check(Module1.asd(GetImpObj(), value));
System.GC.KeepAlive(this);
}
}
  }
}
