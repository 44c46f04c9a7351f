/*
 * Wraps a native reducer part as a PipeInlineAsset. It reads the reducer's start and end types and
 * whether it is reversed or concentric. Each property gets the native pointer through GetImpObj
 * and keeps the wrapper alive across the call. The two end types are copied into new managed
 * strings.
 */
using System;
using Autodesk.ProcessPower.PnP3dObjects;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;

#pragma warning disable 1591

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
[AcRx.Wrapper("AcPp3dReducerPart")]
public partial class ReducerWrapper : PipeInlineAsset
{
	/// <summary>
	/// The cast assumes the wrapped native object is a reducer part.
	/// </summary>
	internal unsafe AcPp3dReducerPart* GetImpObj() { AcPp3dReducerPart* ret = (AcPp3dReducerPart*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

	protected internal ReducerWrapper(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

	public virtual string         StartEndType   { get { unsafe { string __ret = new string(AcPp3dReducerPart_getStartEndType(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
	public virtual string         EndEndType     { get { unsafe { string __ret = new string(AcPp3dReducerPart_getEndEndType(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
	public virtual bool           Reversed       { get { unsafe { bool __ret = AcPp3dReducerPart_getReversed(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
	public virtual bool           Concentric     { get { unsafe { bool __ret = AcPp3dReducerPart_getConcentric(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
}
} 
