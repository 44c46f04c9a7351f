using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// StructureGrating represents an structure grating 
    /// using a planar outline in DWG space and a thickness
    /// </summary>
    public class StructureGrating : StructurePlate
    {
        /// <summary>
        /// A grating inherits Thickness from StructurePlate, which uses the plate accessor. This
        /// grating-typed pointer is only for internal callers.
        /// </summary>
        internal unsafe AcPpDb3dStructureGrating* GetImpObj()
        {
            try
            {
                return (AcPpDb3dStructureGrating*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        /// <summary>
        /// Construction only forwards the pointer and ownership flag to the plate base and adds no
        /// checks.
        /// </summary>
        protected internal StructureGrating(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }
    }
}
