/*
 * Wraps a native tee granular object as a GranularObject, adding a tee-typed pointer accessor and
 * the same dispose chain as its sibling classes.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpGranularTee")]
    public class GranularTee : GranularObject
    {
        /// <summary>
        /// Hides the base GetImpObj with a version that casts the same pointer to the tee type and
        /// keeps the wrapper alive until the pointer is read.
        /// </summary>
        internal unsafe AcPpGranularTee* GetImpObj()
        {
            AcPpGranularTee* result = (AcPpGranularTee*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        internal GranularTee(nint unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        private void OnDispose()
        {
        }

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
