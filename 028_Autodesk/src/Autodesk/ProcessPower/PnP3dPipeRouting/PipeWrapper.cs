/*
 * Managed wrapper for a native pipe. Most members are thin setters or getters that pass GetImpObj
 * to NativeMethods and then call GC.KeepAlive(this), so the wrapper and any native object it owns
 * stay alive until the native call returns. Several properties are write-only, so values such as
 * the start and end lengths can be set here but not read back. The created ports and created ids
 * are held in managed fields rather than read from native code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    [Wrapper("AcPp3dPipeWrapper")]
    public class PipeWrapper : Pipe
    {
        override public unsafe PartSizeProperties PartSizeProperties
        {
            set
            {
                // Unlike ElbowWrapper, this setter hands the properties to the native pipe instead
                // of keeping them in a field. A null value throws NullReferenceException when
                // UnmanagedObject is read.
                IntPtr unmanagedPointer = value.UnmanagedObject;
                AcPp3dPartSizeProperties* props = (AcPp3dPartSizeProperties*)(void*)unmanagedPointer;
                NativeMethods.PipeWrapperSetPartSizeProperties(GetImpObj(), props);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe bool Asymmetric
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = NativeMethods.PipeWrapperGetAsymmetric(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                NativeMethods.PipeWrapperSetAsymmetric(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe double MaxLength
        {
            get
            {
                double result = NativeMethods.PipeWrapperGetMaxLength(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
        }

        virtual public unsafe double MinLength
        {
            get
            {
                double result = NativeMethods.PipeWrapperGetMinLength(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// StartLength pairs with UseStartLength, and EndLength with UseEndLength. Each value and
        /// each flag is set by a separate native call, and none of the four can be read back
        /// through this class.
        /// </summary>
        virtual public unsafe double StartLength
        {
            set
            {
                NativeMethods.PipeWrapperSetStartLength(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe bool UseStartLength
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                NativeMethods.PipeWrapperSetUseStartLength(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe double EndLength
        {
            set
            {
                NativeMethods.PipeWrapperSetEndLength(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe bool UseEndLength
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                NativeMethods.PipeWrapperSetUseEndLength(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        virtual public unsafe bool KeepExactLength
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = NativeMethods.PipeWrapperGetKeepExactLength(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                NativeMethods.PipeWrapperSetKeepExactLength(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Clears points held by the native pipe. No managed field changes.
        /// </summary>
        public unsafe void ClearPoints()
        {
            NativeMethods.PipeWrapperClearPoints(GetImpObj());
            GC.KeepAlive(this);
        }

        public unsafe void Reverse()
        {
            NativeMethods.PipeWrapperReverse(GetImpObj());
            GC.KeepAlive(this);
        }

        protected internal PipeWrapper(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
        : base(unmanagedPointer, autoDelete)
        {
            // The three result fields start null, and this class never assigns them. They are
            // protected, so derived classes can set them; until then the properties below return
            // null.
            m_FirstPort = null;
            m_LastPort = null;
            m_CreatedIds = null;
        }

        internal unsafe AcPp3dPipeWrapper* GetImpObj()
        {
            IntPtr intPtr = base.UnmanagedObject;
            void* ptr = intPtr.ToPointer();
            GC.KeepAlive(this);
            return (AcPp3dPipeWrapper*)ptr;
        }

        public Pair FirstCreatedPort => m_FirstPort;

        public Pair LastCreatedPort => m_LastPort;

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to its elements show up in
        /// later reads.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.ObjectId[] CreatedIds => m_CreatedIds;

        protected Pair m_FirstPort;
        protected Pair m_LastPort;
        protected Autodesk.AutoCAD.DatabaseServices.ObjectId[] m_CreatedIds;
    }
}
