/*
 * Wraps a native elbow specification. It reads the elbow's angle, outer diameter, radius, start
 * and end ports, and its cutback and asymmetry flags, and it builds elbow parts. CreateElbow
 * returns null when the native factory returns nothing. Otherwise it gives a new ElbowWrapper
 * ownership of the native elbow and copies this spec's PartSizeProperties onto it.
 * CreateCutbackElbow wraps the native cutback for the given angle, also with ownership, but does
 * not assign PartSizeProperties.
 */
using System;
using Autodesk.ProcessPower.PnP3dObjects;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

#pragma warning disable 1591

namespace Autodesk.ProcessPower.PnP3dPipeRouting { 
	[AcRx.Wrapper("AcPp3dElbowSpec")]
	public partial class ElbowPart : AcRx.DisposableWrapper
	{
		internal unsafe AcPp3dElbowSpec* GetImpObj() { AcPp3dElbowSpec* ret = (AcPp3dElbowSpec*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

		protected internal ElbowPart(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {}


		public double Angle { get { unsafe { double __ret = AcPp3dElbowSpec_getAngle(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public double OuterDiameter { get { unsafe { double __ret = AcPp3dElbowSpec_getOuterDiameter(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		/// <summary>
		/// The port is constructed in 8 bytes of native memory, which are freed only if
		/// construction throws. The returned Port wrapper then owns that memory.
		/// </summary>
		public Port StartPort { get { unsafe { AcPp3dPort* mem = (AcPp3dPort*)operator_new(8UL); AcPp3dPort* val0 = null; bool done = false; try { if (mem != null) { val0 = AcPp3dPort_Ctor(mem, AcPp3dElbowSpec_getStartPort(GetImpObj())); } done = true; } finally { if (!done) { operator_delete(mem, 8UL); } } IntPtr val = new IntPtr(val0); Port __ret = (Port)Create(typeof(Port), val, true); GC.KeepAlive(this); return __ret; } }}
		public Port EndPort { get { unsafe { AcPp3dPort* mem = (AcPp3dPort*)operator_new(8UL); AcPp3dPort* val0 = null; bool done = false; try { if (mem != null) { val0 = AcPp3dPort_Ctor(mem, AcPp3dElbowSpec_getEndPort(GetImpObj())); } done = true; } finally { if (!done) { operator_delete(mem, 8UL); } } IntPtr val = new IntPtr(val0); Port __ret = (Port)Create(typeof(Port), val, true); GC.KeepAlive(this); return __ret; } }}
		public double Radius { get { unsafe { double __ret = AcPp3dElbowSpec_getRadius(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public virtual bool CanCutback { get { unsafe { bool __ret = AcPp3dElbowSpec_getCanCutback(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public bool Asymmetric { get { unsafe { bool __ret = AcPp3dElbowSpec_getAsymmetric(GetImpObj()); GC.KeepAlive(this); return __ret; } }}

		/// <summary>
		/// The null check comes before any wrapper is built. PartSizeProperties is assigned after
		/// construction so the new elbow carries the same size data as this spec.
		/// </summary>
		public ElbowWrapper CreateElbow()  
		   { unsafe { var p = AcPp3dElbowSpec_createElbow(GetImpObj()); if (p == null) { GC.KeepAlive(this); return null; } IntPtr val = new IntPtr(p); ElbowWrapper __ret = new ElbowWrapper(val, true); __ret.PartSizeProperties = PartSizeProperties; GC.KeepAlive(this); return __ret; } }
		public CutbackElbow CreateCutbackElbow(double angle)  
		   { unsafe { IntPtr val = new IntPtr(AcPp3dElbowSpec_createCutback(GetImpObj(), angle)); CutbackElbow __ret = new CutbackElbow(val, true); GC.KeepAlive(this); return __ret; } }
	}
}
