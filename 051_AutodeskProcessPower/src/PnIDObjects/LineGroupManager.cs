/*
 * Managed wrapper around the native line group manager. It is built from a raw pointer and hands
 * the typed native pointer back to internal callers through GetImpObj.
 */
using System;
using System.Security.Permissions;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Exceptions;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpLineGroupManager")]
    public partial class LineGroupManager : RXObject
    {
        internal unsafe AcPpLineGroupManager* GetImpObj()
        {
            IntPtr pointer = this.UnmanagedObject;
            AcPpLineGroupManager* ret = (AcPpLineGroupManager*)pointer.ToPointer();
            // Keeps this wrapper reachable until the pointer has been read, so it cannot be
            // finalized mid-call.
            System.GC.KeepAlive(this);
            return ret;
        }

        internal LineGroupManager(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }
    }
}
