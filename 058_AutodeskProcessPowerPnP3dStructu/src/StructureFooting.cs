using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// StructureFooting represents a column footing 
    /// using a base point, height and material
    /// </summary>
    public class StructureFooting : Structure
    {
        /// <summary>
        /// The footing wraps a native anchorage object rather than a footing-named type. Any cast
        /// here must match that native class.
        /// </summary>
        internal unsafe AcPpDb3dStructureAnchorage* GetImpObj()
        {
            try
            {
                return (AcPpDb3dStructureAnchorage*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        /// <summary>
        /// The base class owns the pointer, and autoDelete controls whether disposal deletes it.
        /// </summary>
        protected internal StructureFooting(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }
    }
}
