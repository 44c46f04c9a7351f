/*
 * Wraps a native pipe specification. It gives read-only access to the outer diameter, start and
 * end offsets, port names, length limits, and the bend and asymmetry flags. It also provides
 * factories for straight and bent pipes. Both factories pass autoDelete true, so the returned
 * wrapper owns the new native object.
 */
using System;
using Autodesk.ProcessPower.PnP3dObjects;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

#pragma warning disable 1591

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{ 
	[AcRx.Wrapper("AcPp3dPipeSpec")]
	public partial class PipePart : AcRx.DisposableWrapper
	{
		internal unsafe AcPp3dPipeSpec* GetImpObj() { AcPp3dPipeSpec* ret = (AcPp3dPipeSpec*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

		protected internal PipePart(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {}


		public double OuterDiameter { get { unsafe { double __ret = AcPp3dPipeSpec_getOuterDiameter(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public double StartOffset { get { unsafe { double __ret = AcPp3dPipeSpec_getStartOffset(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public double EndOffset { get { unsafe { double __ret = AcPp3dPipeSpec_getEndOffset(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		/// <summary>
		/// Port names are copied from native character data into new managed strings.
		/// </summary>
		public string StartPortName { get { unsafe { string __ret = new string(AcPp3dPipeSpec_getStartPortName(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
		public string EndPortName { get { unsafe { string __ret = new string(AcPp3dPipeSpec_getEndPortName(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
		public bool Asymmetric { get { unsafe { bool __ret = AcPp3dPipeSpec_getAsymmetric(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public double MaxLength { get { unsafe { double __ret = AcPp3dPipeSpec_getMaxLength(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public double MinLength { get { unsafe { double __ret = AcPp3dPipeSpec_getMinLength(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public bool CanBend { get { unsafe { bool __ret = AcPp3dPipeSpec_getCanBend(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		/// <summary>
		/// Unlike ElbowPart.CreateElbow, the result gets no PartSizeProperties here.
		/// </summary>
		public PipeWrapper CreatePipe()  
		   { unsafe { IntPtr val = new IntPtr(AcPp3dPipeSpec_createPipe(GetImpObj())); PipeWrapper __ret = new PipeWrapper(val, true); GC.KeepAlive(this); return __ret; } }
		/// <summary>
		/// The angle is passed straight to the native bend factory, with no range check on the
		/// managed side.
		/// </summary>
		public BentPipe CreateBend(double angle)  
		   { unsafe { IntPtr val = new IntPtr(AcPp3dPipeSpec_createBend(GetImpObj(), angle)); BentPipe __ret = new BentPipe(val, true); GC.KeepAlive(this); return __ret; } }
	}
} 
