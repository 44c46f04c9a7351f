/*
 * Wraps a native joint as a Connector. The tolerance members and the last-port override members
 * reinterpret the joint pointer as a route-path pointer and call the route-path functions. Spec,
 * Connected and JointName read joint data directly. HasConnection is static: it takes the raw
 * native pointers out of two part-size wrappers and two port wrappers and asks the native side
 * whether they connect. FirstCreatedPort and LastCreatedPort return fields that the constructor
 * sets to null.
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
	[AcRx.Wrapper("AcPp3dJoint")]
	public partial class ConnectorWrapper : Connector
	{
		private Pair m_FirstPort;
		private Pair m_LastPort;

		internal unsafe AcPp3dJoint* GetImpObj() { AcPp3dJoint* ret = (AcPp3dJoint*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

		protected internal ConnectorWrapper(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete)
		{
			m_FirstPort = null;
			m_LastPort = null;
		}

		/// <summary>
		/// The cast to AcPp3dRoutePath* assumes the native joint can be used as a route path at the
		/// same address. All four overrides in this group use the same cast.
		/// </summary>
		public override double SlopeTolerance { get { unsafe { double __ret = AcPp3dRoutePath_getSlopeTolerance((AcPp3dRoutePath*)GetImpObj()); GC.KeepAlive(this); return __ret; } } set { unsafe { AcPp3dRoutePath_setSlopeTolerance((AcPp3dRoutePath*)GetImpObj(), value); GC.KeepAlive(this); } } }
		public override double OffsetTolerance { get { unsafe { double __ret = AcPp3dRoutePath_getOffsetTolerance((AcPp3dRoutePath*)GetImpObj()); GC.KeepAlive(this); return __ret; } } set { unsafe { AcPp3dRoutePath_setOffsetTolerance((AcPp3dRoutePath*)GetImpObj(), value); GC.KeepAlive(this); } } }
		public override bool GetOverrideLastPort()  
		   { unsafe { bool __ret = AcPp3dRoutePath_getOverrideLastPort((AcPp3dRoutePath*)GetImpObj()); GC.KeepAlive(this); return __ret; } }
		public override void ClearOverrideLastPort()  
		   { unsafe { AcPp3dRoutePath_clearOverrideLastPort((AcPp3dRoutePath*)GetImpObj()); GC.KeepAlive(this); } }

		/// <summary>
		/// Each string is copied from the native character pointer into a new managed string, so
		/// the result does not follow later native changes.
		/// </summary>
		public virtual string         Spec        { get { unsafe { string __ret = new string(AcPp3dJoint_getSpec(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
		public virtual bool           Connected   { get { unsafe { bool __ret = AcPp3dJoint_getConnected(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
		public virtual string         JointName   { get { unsafe { string __ret = new string(AcPp3dJoint_getJointName(GetImpObj())); GC.KeepAlive(this); return __ret; } }}
		/// <summary>
		/// All four arguments must be non-null. Each one is cast to DisposableWrapper and its
		/// UnmanagedObject is read without a null check.
		/// </summary>
		public static bool HasConnection( PartSizeProperties part1, Port port1, PartSizeProperties part2, Port port2) { unsafe { IntPtr t = ((AcRx.DisposableWrapper)part1).UnmanagedObject; AcPp3dPartSizeProperties* v = (AcPp3dPartSizeProperties*)t.ToPointer(); IntPtr s = ((AcRx.DisposableWrapper)part2).UnmanagedObject; AcPp3dPartSizeProperties* o = (AcPp3dPartSizeProperties*)s.ToPointer(); IntPtr r = ((AcRx.DisposableWrapper)port1).UnmanagedObject; AcPp3dPort* l = (AcPp3dPort*)r.ToPointer(); IntPtr p = ((AcRx.DisposableWrapper)port2).UnmanagedObject; AcPp3dPort* e = (AcPp3dPort*)p.ToPointer(); bool __result0 = AcPp3dJoint_HasConnection(v, l, o, e); return __result0; } }

		public Pair  FirstCreatedPort { get { 
			return m_FirstPort;
		}}

		public Pair LastCreatedPort  { get {
			return m_LastPort;
		}}

	}
} 
