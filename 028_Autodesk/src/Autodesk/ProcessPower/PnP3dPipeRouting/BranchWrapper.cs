/*
 * Exposes a native branch part as a database entity. It reports the part's type, port and outer
 * diameter, and it holds a list of branches with one of them current. For the current branch it
 * reads the type, end port and dynamic port. Native enum values become members of the nested
 * managed enums, and an unmatched value throws. Each port getter builds a native port in newly
 * allocated memory and hands it to a Port wrapper that owns it. LastCreatedId returns a field that
 * the shown code sets only to ObjectId.Null.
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
[AcRx.Wrapper("AcPp3dBranchPart")]
public partial class BranchWrapper : AcDb.Entity
{
	/// <summary>
	/// Backing field for LastCreatedId. The constructor sets it to ObjectId.Null.
	/// </summary>
	private AcDb.ObjectId m_LastId;

	internal unsafe AcPp3dBranchPart* GetImpObj() { AcPp3dBranchPart* ret = (AcPp3dBranchPart*)this.UnmanagedObject.ToPointer(); GC.KeepAlive(this); return ret; }

	protected internal BranchWrapper(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { AcDb.ObjectId l = AcDb.ObjectId.Null; m_LastId = l;}


	/// <summary>
	/// Each native part type maps to the EPartType member of the same name. A value with no
	/// matching case leaves the switch and reaches the throw.
	/// </summary>
	public EPartType PartType { get { unsafe { switch (AcPp3dBranchPart_getPartType(GetImpObj())){ 
			case AcPp3dBranchPart.EPartType.ePartPipe : return EPartType.ePartPipe;
			case AcPp3dBranchPart.EPartType.ePartElbow : return EPartType.ePartElbow;
			case AcPp3dBranchPart.EPartType.ePartElbowStraightSide : return EPartType.ePartElbowStraightSide;
			case AcPp3dBranchPart.EPartType.ePartTee : return EPartType.ePartTee;
			case AcPp3dBranchPart.EPartType.ePartEccReducer : return EPartType.ePartEccReducer;
			case AcPp3dBranchPart.EPartType.ePartBlindFlange : return EPartType.ePartBlindFlange;
			case AcPp3dBranchPart.EPartType.ePartAsset : return EPartType.ePartAsset;
			}
			throw new Exception(); } }}
	/// <summary>
	/// Allocates 8 bytes of native memory and constructs a port there from the part's port. If
	/// construction throws, done is still false, so the finally block frees the memory. If the
	/// allocation returns null, val0 stays null and the Port wrapper is created around a null
	/// pointer. The wrapper is created with autoDelete true, so it owns the new native port.
	/// </summary>
	public Port PartPort { get { unsafe { AcPp3dPort* mem = (AcPp3dPort*)operator_new(8UL); AcPp3dPort* val0 = null; bool done = false; try { if (mem != null) { val0 = AcPp3dPort_Ctor(mem, AcPp3dBranchPart_getPartPort(GetImpObj())); } done = true; } finally { if (!done) { operator_delete(mem, 8UL); } } IntPtr val = new IntPtr(val0); Port __ret = (Port)Create(typeof(Port), val, true); GC.KeepAlive(this); return __ret; } }}
	public double PartOuterDiameter { get { unsafe { double __ret = AcPp3dBranchPart_getPartOuterDiameter(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
	public int BranchCount { get { unsafe { int __ret = AcPp3dBranchPart_getBranchCount(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
	/// <summary>
	/// The setter passes the index to the native part and throws a plain Exception if the native
	/// call returns false.
	/// </summary>
	public int CurrentBranch { get { unsafe { int __ret = AcPp3dBranchPart_getCurrentBranch(GetImpObj()); GC.KeepAlive(this); return __ret; } } set { unsafe { if (!AcPp3dBranchPart_setCurrentBranch(GetImpObj(), value)) { throw new Exception(); } GC.KeepAlive(this); } } }
	/// <summary>
	/// The managed names add a Branch prefix, so eOlet becomes eBranchOlet. Values that match no
	/// case throw.
	/// </summary>
	public EBranchType BranchType { get { unsafe { switch (AcPp3dBranchPart_getBranchType(GetImpObj())){ 
			case AcPp3dBranchItem.EBranchType.eAsset : return EBranchType.eBranchAsset;
			case AcPp3dBranchItem.EBranchType.eOlet : return EBranchType.eBranchOlet;
			case AcPp3dBranchItem.EBranchType.eStubin : return EBranchType.eBranchStubin;
			case AcPp3dBranchItem.EBranchType.eAssetOlet : return EBranchType.eBranchAssetOlet;
			case AcPp3dBranchItem.EBranchType.eBranchNone : return EBranchType.eBranchNone;
			};
			throw new Exception(); } }}
	/// <summary>
	/// Built the same way as PartPort, starting from the branch end port.
	/// </summary>
	public Port BranchEndPort { get { unsafe { AcPp3dPort* mem = (AcPp3dPort*)operator_new(8UL); AcPp3dPort* val0 = null; bool done = false; try { if (mem != null) { val0 = AcPp3dPort_Ctor(mem, AcPp3dBranchPart_getBranchEndPort(GetImpObj())); } done = true; } finally { if (!done) { operator_delete(mem, 8UL); } } IntPtr val = new IntPtr(val0); Port __ret = (Port)Create(typeof(Port), val, true); GC.KeepAlive(this); return __ret; } }}
	public Port BranchDynamicPort { get { unsafe { AcPp3dPort* mem = (AcPp3dPort*)operator_new(8UL); AcPp3dPort* val0 = null; bool done = false; try { if (mem != null) { val0 = AcPp3dPort_Ctor(mem, AcPp3dBranchPart_getBranchDynamicPort(GetImpObj())); } done = true; } finally { if (!done) { operator_delete(mem, 8UL); } } IntPtr val = new IntPtr(val0); Port __ret = (Port)Create(typeof(Port), val, true); GC.KeepAlive(this); return __ret; } }}
	public bool CanRotate { get { unsafe { bool __ret = AcPp3dBranchPart_canRotate(GetImpObj()); GC.KeepAlive(this); return __ret; } }}
	public enum EBranchType {
		eBranchAsset,
		eBranchOlet,
		eBranchStubin,
		eBranchAssetOlet,
		eBranchNone
	}
	public enum EPartType {
		ePartPipe,
		ePartElbow,
		ePartElbowStraightSide,
		ePartTee,
		ePartEccReducer,
		ePartBlindFlange,
		ePartAsset
	}
	
	public AcDb.ObjectId LastCreatedId { get { return m_LastId; } }

}
} 
