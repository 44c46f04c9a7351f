/*
 * Exposes a native P&ID asset entity to managed code: each member fetches the wrapped native
 * pointer through GetImpObj, calls a Module1 function on it and keeps the wrapper alive until that
 * call returns. The three line-segment members route through the overloads that take an
 * AssetContext, always passing AssetContext.ContextUnAssigned. Dispose releases managed state
 * first and then leaves the native side to the Entity base.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDObjects {
  [global::Autodesk.AutoCAD.Runtime.WrapperAttribute("AcPpAsset")]
  public partial class Asset : Entity {
    /// <summary>
    /// Reinterprets the same UnmanagedObject pointer as the native asset type; the KeepAlive here
    /// only covers reading the pointer, so each caller keeps the wrapper alive again after its own
    /// native call.
    /// </summary>
    internal unsafe AcPpAsset* GetImpObj() {
      System.IntPtr ptr = UnmanagedObject;
      void* obj = ptr.ToPointer();
      System.GC.KeepAlive(this);
      return (AcPpAsset*)obj;
    }

    /// <summary>
    /// Wraps a native object that already exists; autoDelete tells the base wrapper whether
    /// disposing this wrapper also deletes the native object.
    /// </summary>
    internal
    Asset(System.IntPtr unmanagedPointer, bool autoDelete) : base (unmanagedPointer, autoDelete) {
    }

    private void DisposeManagedObjects() {
    }

    public unsafe double XAxisAngle
{
get {
double result = Module1.apu(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
    public ObjectIdCollection LineSegmentIds
{
get {
return GetLineSegmentIds(AssetContext.ContextUnAssigned);
}
}
    public void RemoveLineSegmentId(ObjectId id)
{
RemoveLineSegmentId(id, AssetContext.ContextUnAssigned);
}
    public void AddLineSegmentId(ObjectId id)
{
AddLineSegmentId(id, AssetContext.ContextUnAssigned);
}
    public unsafe bool IsWithSline
{
// U1 marshals the flag as a single byte, matching the native one-byte bool.
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.apn(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
set {
// The native status goes through Interop.Check so a failed write raises an exception instead of
// passing silently.
Interop.Check(Module1.apm(GetImpObj(), value));
System.GC.KeepAlive(this);
}
}
    public unsafe int CacheId
{
get {
int result = Module1.apk(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
}
    public unsafe AssetType Type
{
get {
// The native enum is cast straight to AssetType, so the two enums must share numeric values; the
// setter converts through NativeType instead.
AcPpAsset.AssetType result = Module1.apc(GetImpObj());
System.GC.KeepAlive(this);
return (AssetType)result;
}
set {
Module1.apb(GetImpObj(), NativeType(value));
System.GC.KeepAlive(this);
}
}
    public unsafe bool IsFlipped
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
bool result = Module1.apa(GetImpObj());
System.GC.KeepAlive(this);
return result;
}
[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
set {
Module1.aoz(GetImpObj(), value);
System.GC.KeepAlive(this);
}
}
    public unsafe void HighlightOnlyAsset()
{
Module1.aom(GetImpObj());
System.GC.KeepAlive(this);
}
    public unsafe void UnhighlightOnlyAsset()
{
Module1.aol(GetImpObj());
System.GC.KeepAlive(this);
}
    public unsafe bool HasLeaderLine
{
[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
get {
// Two native calls are chained: what Module1.aoj returns for this asset is what Module1.aoi tests.
bool result = Module1.aoi(Module1.aoj(GetImpObj()));
System.GC.KeepAlive(this);
return result;
}
}
        /// <summary>
        /// With disposing true, the finally makes base.Dispose(true) run even if managed cleanup
        /// throws; on the finalizer path only the base is told to release, since other managed
        /// objects may already be gone.
        /// </summary>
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
