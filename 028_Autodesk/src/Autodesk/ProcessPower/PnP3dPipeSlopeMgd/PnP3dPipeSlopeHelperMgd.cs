/*
 * Wraps a native slope helper in a disposable managed class so managed code can ask it to slope
 * pipe. GetImpObj casts the wrapper's unmanaged pointer to the native type, and both doSlope and
 * the delete override go through it. GC.KeepAlive after each native use stops the wrapper from
 * being finalized while the raw pointer is still in use.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
namespace Autodesk.ProcessPower.PnP3dPipeSlopeMgd
{
    [Autodesk.AutoCAD.Runtime.Wrapper("PnP3dPipeSlopeHelper")]
    public class PnP3dPipeSlopeHelperMgd : Autodesk.AutoCAD.Runtime.DisposableWrapper
    {
        internal unsafe AcPp3dPipingUIUtils.PnP3dPipeSlopeHelper* GetImpObj()
        {
            unsafe
            {
                IntPtr p = this.UnmanagedObject;
                void* ptr = p.ToPointer();
                GC.KeepAlive(this);
                return (AcPp3dPipingUIUtils.PnP3dPipeSlopeHelper*)ptr;
            }
        }

        internal PnP3dPipeSlopeHelperMgd(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete) { }

        protected override unsafe void DeleteUnmanagedObject()
        {
            unsafe
            {
                AcPp3dPipingUIUtils.PnP3dPipeSlopeHelper* pThis = GetImpObj();
                if (pThis != null)
                {
                    pThis->Dispose();
                }
                GC.KeepAlive(this);
            }
        }

        public bool doSlope(double dSlopeAngle, SlopeMode mode, double dElevation)
        {
            unsafe
            {
                AcPp3dPipingUIUtils.PnP3dPipeSlopeHelper* pThis = GetImpObj();
                ErrorStatus retVal = pThis->doSlope(dSlopeAngle, (AcPp3dPipingUIUtils.PnP3dPipeSlopeHelper.SlopeMode)mode, dElevation);
                GC.KeepAlive(this);
                // Only a status of zero counts as success; any other status gives false and its
                // specific code is dropped.
                return (retVal == 0);
            }
        }
    }
}
