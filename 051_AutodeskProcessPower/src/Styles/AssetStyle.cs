/*
 * Exposes a native asset style so callers can read and change how assets are joined, scaled,
 * rotated and mirrored on insert. Getters go through Module1 functions, while setters write native
 * fields directly after AssertWriteEnabled, the only check on them since no status comes back.
 * Assign hands both native styles to Module1.aym.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.Styles {
  /// <summary>
  /// Asset style wrapper.
  /// </summary>
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpAssetStyle")]
  public partial class AssetStyle : Style {
    internal unsafe global::AcPpAssetStyle* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (global::AcPpAssetStyle*)obj;
    }

    /// <summary>A new asset style, not yet in a drawing (PnIDStyleUtils.AddStyle files it).</summary>
    public unsafe AssetStyle() : this((System.IntPtr)global::Module1.New<global::AcPpAssetStyle>("AcPpAssetStyle"), true) {
    }

    internal
    AssetStyle(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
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
    /// Both wrappers are kept alive because only raw pointers reach Module1.aym; assetstyle must
    /// not be null, since its GetImpObj is called before any native code runs.
    /// </summary>
    public unsafe void Assign(AssetStyle assetstyle)
{
var impObj = GetImpObj();
global::AcPpAssetStyle* assetstyle2 = assetstyle.GetImpObj();
global::Module1.aym(impObj, assetstyle2);
System.GC.KeepAlive(assetstyle);
System.GC.KeepAlive(this);
}
    public unsafe JoinType JoinType
{
get {
global::AcPpAssetStyle.JoinType result = global::Module1.arq(GetImpObj());
System.GC.KeepAlive(this);
// A direct cast, so the managed JoinType values must match the native enum numerically; the setter
// converts through NativeJoin instead.
return (JoinType)result;
}
set {
// Setters write straight into the native struct, so AssertWriteEnabled is the guard that the
// object was opened for write; it throws otherwise.
AssertWriteEnabled();
GetImpObj()->Join = NativeJoin(value);
System.GC.KeepAlive(this);
}
}
    public unsafe ScaleMode ScaleMode
{
get {
global::AcPpStyle.ScaleMode result = global::Module1.ayl(GetImpObj());
System.GC.KeepAlive(this);
return (ScaleMode)result;
}
set {
AssertWriteEnabled();
// ScaleMode lives in the base style part of the native struct, reached through the Style member,
// and is cast numerically both ways.
GetImpObj()->Style.Scale = (global::AcPpStyle.ScaleMode)value;
System.GC.KeepAlive(this);
}
}
    public unsafe bool RotateOnInsert
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = global::Module1.ayk(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
// The native field is a byte, so true is stored as 1 and false as 0; the getter reads it back as a
// one-byte bool.
GetImpObj()->RotateOnInsert = value ? (byte)1 : (byte)0;
System.GC.KeepAlive(this);
}
}
    public unsafe bool ScaleOnInsert
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = global::Module1.ayj(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
GetImpObj()->ScaleOnInsert = value ? (byte)1 : (byte)0;
System.GC.KeepAlive(this);
}
}
    public unsafe bool MirrorOnInsert
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = global::Module1.ayi(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
GetImpObj()->MirrorOnInsert = value ? (byte)1 : (byte)0;
System.GC.KeepAlive(this);
}
}
    public unsafe double ScaleFactor
{
get {
double result = global::Module1.ayh(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
set {
AssertWriteEnabled();
GetImpObj()->ScaleFactor = value;
System.GC.KeepAlive(this);
}
}
    public unsafe bool AutoNozzle
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = global::Module1.ayg(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
  }
}
