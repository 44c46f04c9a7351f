/*
 * Managed wrapper for a native parametric part. DisposableWrapper holds the native pointer, and
 * GetImpObj reinterprets that pointer as the typed native part, the same pointer
 * BentPipe.CopyParamsFrom reads through UnmanagedObject.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    [Wrapper("AcPp3dParametricPart")]
    public class ParametricPart : DisposableWrapper
    {
        protected internal ParametricPart(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
        : base(unmanagedPointer, autoDelete)
        {
        }

        internal unsafe AcPp3dParametricPart* GetImpObj()
        {
            IntPtr intPtr = base.UnmanagedObject;
            void* ptr = intPtr.ToPointer();
            GC.KeepAlive(this);
            return (AcPp3dParametricPart*)ptr;
        }
    }
}
