/*
 * Managed wrapper around the native offpage connection manager, created from a raw pointer.
 * GetImpObj returns that pointer typed for internal callers.
 */
using System;
using System.Security.Permissions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpOffpageConnectionManager")]
    public partial class OffpageConnectionManager : RXObject
    {
        internal unsafe AcPpOffpageConnectionManager* GetImpObj()
        {
            IntPtr pointer = this.UnmanagedObject;
            AcPpOffpageConnectionManager* ret = (AcPpOffpageConnectionManager*)pointer.ToPointer();
            // Keeps the wrapper alive until the pointer is read, so finalization cannot run before
            // the conversion finishes.
            System.GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// autoDelete goes to RXObject, which decides whether the native object is deleted along
        /// with the wrapper.
        /// </summary>
        internal OffpageConnectionManager(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }
    }
}
