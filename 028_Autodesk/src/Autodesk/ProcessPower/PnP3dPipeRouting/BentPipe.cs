/*
 * Managed wrapper around a native bent pipe, which is a kind of cutback elbow. Each member gets
 * the native pointer through GetImpObj and passes it to the matching NativeMethods call. It then
 * calls GC.KeepAlive(this), so the wrapper and any native object it owns cannot be finalized while
 * the native call still uses the pointer. Append builds an elbow wrapper first and appends that.
 * ClearSizeParamCache needs no instance and acts on native state rather than on one pipe.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    [Wrapper("AcPp3dBentPipe")]
    public class BentPipe : CutbackElbow
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CopyParamsFrom(ParametricPart paramPart)
        {
            // paramPart must not be null, because reading UnmanagedObject on null throws
            // NullReferenceException before any native call. Its pointer is reinterpreted as the
            // native parametric part, and the native result tells whether the copy succeeded.
            IntPtr intPtr = paramPart.UnmanagedObject;
            IntPtr unmanagedPointer = intPtr;
            AcPp3dParametricPart* paramPart2 = (AcPp3dParametricPart*)(void*)unmanagedPointer;
            bool result = NativeMethods.BentPipeCopyParamsFrom(GetImpObj(), paramPart2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Overrides the ElbowWrapper setter, which always throws, so on a bent pipe the radius can
        /// be set. The value goes straight to the native object.
        /// </summary>
        override public unsafe double Radius
        {
            get
            {
                double result = NativeMethods.BentPipeGetRadius(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                NativeMethods.BentPipeSetRadius(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe double L1
        {
            get
            {
                double result = NativeMethods.BentPipeGetL1(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                NativeMethods.BentPipeSetL1(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe double L2
        {
            get
            {
                double result = NativeMethods.BentPipeGetL2(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                NativeMethods.BentPipeSetL2(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe string PartSizeLongDesc
        {
            get
            {
                // Copies the native null-terminated text into a new managed string on every read.
                string result = new string(NativeMethods.BentPipeGetPartSizeLongDesc(GetImpObj()));
                GC.KeepAlive(this);
                return result;
            }
        }

        virtual public unsafe double ND
        {
            get
            {
                double result = NativeMethods.BentPipeGetND(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
        }

        public unsafe bool CheckMaxAngle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = NativeMethods.BentPipeGetCheckMaxAngle(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                NativeMethods.BentPipeSetCheckMaxAngle(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        override public ObjectId Append(int lineGroupId)
        {
            // CreateElbow comes from the base class. A null result means no elbow could be built,
            // and that is reported as UnableToAppendException rather than a null dereference.
            ElbowWrapper result = CreateElbow();
            if (null == result)
            {
                throw new UnableToAppendException();
            }
            ObjectId result2 = result.Append(lineGroupId);
            GC.KeepAlive(this);
            return result2;
        }

        public static void ClearSizeParamCache()
        {
            // Static, so it needs no instance and clears the cache on the native side.
            NativeMethods.BentPipeClearSizeParamCache();
        }

        protected internal BentPipe(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
        : base(unmanagedPointer, autoDelete)
        {
        }

        internal unsafe AcPp3dBentPipe* GetImpObj()
        {
            // There is no null check here: a zero UnmanagedObject yields a null typed pointer, and
            // the native calls receive it as is.
            IntPtr intPtr = base.UnmanagedObject;
            void* ptr = intPtr.ToPointer();
            GC.KeepAlive(this);
            return (AcPp3dBentPipe*)ptr;
        }
    }
}
