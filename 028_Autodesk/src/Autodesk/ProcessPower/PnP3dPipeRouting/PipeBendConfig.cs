/*
 * Gives managed access to one native pipe bend configuration, fetched through
 * PipeBendConfigInstance on every call, so all PipeBendConfig objects share the same native state.
 * The expected order is: construct, which loads after an optional clear; call SetValues for each
 * size; then call Save. Each step throws System.Exception when the native call reports failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    [Wrapper("AcPp3dPipeBendConfig")]
    public class PipeBendConfig
    {
        /// <summary>
        /// Immutable radius, L1 and L2 values for one size. default(BendValues) holds zeros.
        /// </summary>
        public struct BendValues
        {
            internal double m_R;
            internal double m_L1;
            internal double m_L2;
            public BendValues(double r, double l1, double l2)
            {
                m_R = r;
                m_L1 = l1;
                m_L2 = l2;
            }
            public double Radius => m_R;
            public double L1 => m_L1;
            public double L2 => m_L2;
        }

        public unsafe PipeBendConfig([MarshalAs(UnmanagedType.U1)] bool bReload)
        {
            if (bReload)
            {
                NativeMethods.PipeBendConfigClear(NativeMethods.PipeBendConfigInstance());
            }
            if (!NativeMethods.PipeBendConfigLoad(NativeMethods.PipeBendConfigInstance()))
            {
                throw new System.Exception();
            }
        }

        public unsafe void SetValues(double size, BendValues val)
        {
            AcPp3dPipeBendConfig* ptr = NativeMethods.PipeBendConfigInstance();
            double l1 = val.m_L2;
            double r1 = val.m_L1;
            double r = val.m_R;
            // The arguments go to native code as radius, L1, L2 for the given size.
            if (!NativeMethods.PipeBendConfigSetValues(ptr, size, r, r1, l1))
            {
                throw new System.Exception();
            }
        }

        public unsafe void Save()
        {
            if (!NativeMethods.PipeBendConfigSave(NativeMethods.PipeBendConfigInstance()))
            {
                throw new System.Exception();
            }
        }
    }
}
