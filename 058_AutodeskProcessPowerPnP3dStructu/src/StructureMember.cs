/*
 * Wraps a native structural member and adds Miter, which hands this member and a second one to
 * Module1.MiterMembers together with a miter kind and a gap.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// StructureMember represents a structural profile 
    /// using a line and a structural material
    /// </summary>
    public class StructureMember: StructureElement
    {
        internal unsafe AcPpDb3dStructureMember* GetImpObj()
        {
            try
            {
                return (AcPpDb3dStructureMember*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        protected internal StructureMember(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }

        /// <summary>
        /// The values are fixed at 1 and 2 because Miter sends the integer itself to native code;
        /// renumbering changes what it receives.
        /// </summary>
        public enum MiterType : int
        {
            Aligned = 1,
            Bisector = 2
        }

        public unsafe void Miter(StructureMember second, StructureMember.MiterType type, double gap)
        {
            // Both pointers are upcast to the element type; choosing Bisector sends 2, and gap is
            // passed on unchanged.
            Module1.MiterMembers((AcPpDb3dStructureElement*)GetImpObj(), (AcPpDb3dStructureElement*)second.GetImpObj(), (int)type, gap);
            // Keeps this wrapper alive until the native call has returned.
            GC.KeepAlive(this);
        }
    }
}
