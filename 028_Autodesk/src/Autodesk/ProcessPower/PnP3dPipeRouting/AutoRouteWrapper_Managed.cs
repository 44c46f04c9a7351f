/*
 * Wraps a native auto-route object so managed code can count its candidate paths, select one by
 * index, and start or end a preview. Each property and method gets the native pointer through
 * GetImpObj and keeps the wrapper alive until the native call returns.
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
	[AcRx.Wrapper("AcPp3dAutoRoute")]
	public partial class AutoRoute : AcRx.DisposableWrapper
	{
		/// <summary>
		/// GC.KeepAlive stops the wrapper, and so its native object, from being finalized while the
		/// raw pointer is still in use.
		/// </summary>
		internal unsafe AcPp3dAutoRoute* GetImpObj() { AcPp3dAutoRoute* ret = (AcPp3dAutoRoute*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

		protected internal AutoRoute(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {}

		public int PathCount { get { unsafe { int __ret = AcPp3dAutoRoute_getPathCount(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public int CurrentPath { get { unsafe { int __ret = AcPp3dAutoRoute_getCurrentPath(GetImpObj()); GC.KeepAlive(this); return __ret; } } set { unsafe { AcPp3dAutoRoute_setCurrentPath(GetImpObj(), value); GC.KeepAlive(this); } } }
		
		public void Preview()  
		   { unsafe { AcPp3dAutoRoute_Preview(GetImpObj()); GC.KeepAlive(this); } }
		public void EndPreview()  
		   { unsafe { AcPp3dAutoRoute_EndPreview(GetImpObj()); GC.KeepAlive(this); } }
	}
}
