/*
 * Wraps a native inline-asset granular object as a managed GranularObject, adding only a typed
 * pointer accessor and the usual dispose chain.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpGranularInlineAsset")]
    public class GranularInlineAsset : GranularObject
    {
        /// <summary>
        /// Casts the base's native pointer to the inline-asset type; GC.KeepAlive keeps this
        /// wrapper alive until the pointer has been read.
        /// </summary>
        internal unsafe AcPpGranularInlineAsset* GetImpObj()
        {
            AcPpGranularInlineAsset* result = (AcPpGranularInlineAsset*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        internal GranularInlineAsset(nint unmanagedPointer, bool autoDelete)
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
                // The finally block makes base.Dispose(true) run even if OnDispose throws.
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
