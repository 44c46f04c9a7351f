/*
 * Builds a PortCollection straight from a port array by passing the array to the base constructor.
 * Item is marked as the default member.
 */
using Autodesk.ProcessPower.PnP3dObjects;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

#pragma warning disable 1591

[System.Reflection.DefaultMember("Item")]
class PortCollectionOverride : Autodesk.ProcessPower.PnP3dObjects.PortCollection
{
	public PortCollectionOverride(Port[] arrPorts) : base(arrPorts) {}
}
