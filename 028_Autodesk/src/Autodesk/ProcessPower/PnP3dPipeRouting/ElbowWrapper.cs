/*
 * Managed wrapper for a native elbow. It keeps part size properties on the managed side only and
 * forwards Asymmetric and Reverse to native code, calling GC.KeepAlive after each call so the
 * wrapper outlives the native call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;


namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    [Wrapper("AcPp3dElbowWrapper")]
    public class ElbowWrapper : PipeInlineAsset
    {

        /// <summary>
        /// Only stores the reference in m_Props. Nothing is passed to the native elbow, and the
        /// getter returns null until a value is set.
        /// </summary>
        override public PartSizeProperties PartSizeProperties
        {
            get
            {
                return m_Props;
            }
            set
            {
                m_Props = value;
            }
        }

        /// <summary>
        /// Angle and Radius are write-only here, and their setters always throw System.Exception.
        /// Setting them works only on a derived class that overrides them, as BentPipe does for
        /// Radius.
        /// </summary>
        virtual public double Angle
        {
            set
            {
                throw new System.Exception();
            }
        }

        virtual public double Radius
        {
            set
            {
                throw new System.Exception();
            }
        }

        virtual public unsafe bool Asymmetric
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = NativeMethods.ElbowWrapperGetAsymmetric(GetImpObj());
                GC.KeepAlive(this);
                return result;
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                NativeMethods.ElbowWrapperSetAsymmetric(GetImpObj(), value);
                GC.KeepAlive(this);
            }
        }

        public unsafe void Reverse()
        {
            NativeMethods.ElbowWrapperReverse(GetImpObj());
            GC.KeepAlive(this);
        }

        protected internal ElbowWrapper(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
        : base(unmanagedPointer, autoDelete)
        {
            m_Props = null;
        }

        internal unsafe AcPp3dElbowWrapper* GetImpObj()
        {
            IntPtr intPtr = base.UnmanagedObject;
            void* ptr = intPtr.ToPointer();
            GC.KeepAlive(this);
            return (AcPp3dElbowWrapper*)ptr;
        }

        protected PartSizeProperties m_Props;

    }
}
