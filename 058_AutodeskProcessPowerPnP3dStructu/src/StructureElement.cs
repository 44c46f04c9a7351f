/*
 * Abstract layer between Structure and member types that gives the same native object a more
 * specific pointer type.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// StructureElement is the base class for StructureMember
    /// </summary>
    public abstract class StructureElement : Structure
    {
        /// <summary>
        /// Hides Structure.GetImpObj; which cast runs depends on the static type of the reference
        /// the caller uses.
        /// </summary>
        internal unsafe AcPpDb3dStructureElement* GetImpObj()
        {
            try
            {
                return (AcPpDb3dStructureElement*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        protected internal StructureElement(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }
    }
}
