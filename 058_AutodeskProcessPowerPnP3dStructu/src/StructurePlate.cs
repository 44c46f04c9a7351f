/*
 * Wraps a native plate and exposes its thickness as a property whose getter and setter call
 * Module1 with the plate pointer. GetImpObj hides the Structure version with a plate-typed cast of
 * the same native object.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// StructurePlate represents a structure plate 
    /// using a planar outline in DWG space and a thickness
    /// </summary>
    public class StructurePlate : Structure
    {
        internal unsafe AcPpDb3dStructurePlate* GetImpObj()
        {
            try
            {
                return (AcPpDb3dStructurePlate*)UnmanagedObject;
            }
            finally { GC.KeepAlive(this); }
        }

        protected internal StructurePlate(IntPtr unmanagedPointer, bool autoDelete):
            base(unmanagedPointer, autoDelete)
        {
        }

        public unsafe double Thickness
        {
            get
            {
                try
                {
                    // The finally keeps the wrapper alive until the native getter has returned its
                    // value.
                    return Module1.GetPlateThickness(GetImpObj());
                }
                finally { GC.KeepAlive(this); }
            }
            set
            {
                // Values of 0.001 or less, negatives and NaN are dropped with no error: setting
                // 0.0005 leaves the thickness as it was, while 0.002 is written.
                if (value > 0.001)
                    Module1.SetPlateThickness(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

    }
}
