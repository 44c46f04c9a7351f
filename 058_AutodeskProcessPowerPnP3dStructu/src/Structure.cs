/*
 * Abstract base for structure entities built on AutoCAD's Curve, which hands subclasses in this
 * assembly a typed pointer to the native object behind the wrapper.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// Structure is the base class for
    /// StructurePlate, StructureMember and StructureFooting
    /// </summary>
    public abstract class Structure : Curve
    {
        internal unsafe AcPpDb3dStructure* GetImpObj()
        {
            // The finally calls GC.KeepAlive so this wrapper stays reachable until the pointer has
            // been read and cannot be finalized mid-call.
            try
            {
                return (AcPpDb3dStructure*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        /// <summary>
        /// Both arguments go unchanged to Curve, which owns the native pointer.
        /// </summary>
        protected internal Structure(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }
    }
}
