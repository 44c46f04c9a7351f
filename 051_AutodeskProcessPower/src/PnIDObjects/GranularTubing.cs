/*
 * Wraps a native tubing granular object as a GranularObject; the sequence number and object
 * storage come from the base classes.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpGranularTubing")]
    public class GranularTubing : GranularObject
    {
        internal unsafe AcPpGranularTubing* GetImpObj()
        {
            AcPpGranularTubing* result = (AcPpGranularTubing*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Both arguments pass unchanged to the base, which holds the native pointer and the
        /// auto-delete choice.
        /// </summary>
        internal GranularTubing(nint unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        private void OnDispose()
        {
        }

        /// <summary>
        /// When called with false, as on the finalizer path, OnDispose is not run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    OnDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
