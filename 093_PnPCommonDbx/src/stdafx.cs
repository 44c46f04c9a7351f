using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

namespace PnP.CommonDbx
{
    #region structs

    /// <summary>
    /// Equivalent to an AcDbNavisworksModelDef* instance in Unmanaged C++ code.
    /// </summary>
    /// <remarks>
    /// Marked as a native class so that the compiler enables marshalling on copying.
    /// </remarks>
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    struct AcDbNavisworksModelDef
    {
        /// <summary>
        /// The field takes only the first 8 bytes; StructLayout Size = 32 fixes the total at 32, so
        /// the rest is padding. Changing Size changes the bytes copied when the struct is passed by
        /// value.
        /// </summary>
        private Int64 pb;
    } // end struct

    /// <summary>
    /// Equivalent to an AcDbObject* instance in Unamanged C++ code.
    /// </summary>
    /// <remarks>
    /// Marked as a native class so that the compiler enables marshalling on copying.
    /// </remarks>
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
    struct WritableAcDbObject
    {
        /// <summary>
        /// Same layout as above with Size = 24: one 8-byte field padded to 24 bytes.
        /// </summary>
        private Int64 ot;
    } // end struct

    #endregion
} // end namespace
