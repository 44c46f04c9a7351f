/*
 * Wraps a native tag format database object holding a class name, a format string, a description
 * and a flag value. String getters copy the native text into new managed strings, string setters
 * check write access and store through Module1.SetString, and the flag setter reports failure
 * through Interop.Check.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.TagFormats {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpTagFormat")]
  public partial class TagFormat : DBObject {
    internal unsafe AcPpTagFormat* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpTagFormat*)obj;
    }

    internal
    TagFormat(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    public unsafe string ClassName
{
get {
// new string copies the native characters up to the terminating null, so the returned string does
// not change if the native field is later rewritten.
string result = new string(Module1.azh(GetImpObj()));
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
Module1.SetString(ref GetImpObj()->ClassName, value);
System.GC.KeepAlive(this);
}
}
    public unsafe string FormatString
{
get {
string result = new string(Module1.azf(GetImpObj()));
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
Module1.SetString(ref GetImpObj()->FormatString, value);
System.GC.KeepAlive(this);
}
}
    public unsafe string Description
{
get {
string result = new string(Module1.azd(GetImpObj()));
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
Module1.SetString(ref GetImpObj()->Description, value);
System.GC.KeepAlive(this);
}
}
    public unsafe int FlagValue
{
get {
uint result = Module1.azb(GetImpObj());
System.GC.KeepAlive(this);
// The native value is unsigned; in the default unchecked context 4294967295 reads back as -1 and
// 2147483648 as -2147483648, and setting -1 writes 4294967295.
return (int)result;
}
set {
Interop.Check(Module1.aza(GetImpObj(), (uint)value));
System.GC.KeepAlive(this);
}
}
  }
}
