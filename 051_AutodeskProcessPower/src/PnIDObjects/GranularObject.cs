/*
 * Base wrapper for native granular objects, exposing a sequence number read and written straight
 * through the native pointer; the tee, tubing and inline-asset wrappers derive from it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpGranularObject")]
    public class GranularObject : DBObject
    {
        internal unsafe AcPpGranularObject* GetImpObj()
        {
            AcPpGranularObject* result = (AcPpGranularObject*)UnmanagedObject.ToPointer();
            GC.KeepAlive(this);
            return result;
        }

        internal GranularObject(nint unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
        }

        private void OnDispose()
        {
        }

        public unsafe int SequenceNumber
        {
            get
            {
                // The native value is unsigned, so in an unchecked context values above
                // int.MaxValue come back negative.
                uint result = Module1.atm(GetImpObj());
                GC.KeepAlive(this);
                return (int)result;
            }
            set
            {
                // A negative value wraps on this cast, so -1 is stored as 4294967295.
                Module1.atl(GetImpObj(), (uint)value);
                GC.KeepAlive(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On the finalizer path (disposing false), OnDispose is skipped and only base cleanup
            // runs.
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
