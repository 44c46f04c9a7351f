/*
 * Connects managed code to a native constraint solver and to native geometry routines. It declares
 * the native entry points and supplies the DCM_* callbacks the solver invokes; each callback casts
 * the solver's opaque pointer to a Frustum node type and forwards to a helper routine. Managed
 * objects are wrapped in GCHandles whose IntPtr values sit in the first 8 bytes of native
 * structures, and these slots follow an init, then set/get, then free order, with each free
 * zeroing its slot. The remaining methods run module load and unload: initializeLanguageSupport
 * records a stage message, counts the module in, and on failure runs exit callbacks before
 * rethrowing. onDomainUnload runs the same teardown, and domain reference counting guards the
 * allocation of the at-exit lists.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using c;
using std;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 by the first onDomainUnload call that wins its Interlocked.Exchange, so later
    /// unload events skip teardown; resetUninitializeStarted puts it back to 0.
    /// FixedAddressValueType keeps each of these statics at one fixed address, so native code can
    /// hold pointers to them.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializeStarted;

    /// <summary>
    /// In this file the four Progress fields are only ever cleared to 0, each by its own reset
    /// method.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress vtablesProgress;

    [FixedAddressValueType]
    internal static b.Progress nativeProgress;

    /// <summary>
    /// Read by onDomainUnload: while it is 0, an unload event does nothing at all.
    /// resetDomainInitialized clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int isDomainInitialized;

    [FixedAddressValueType]
    internal static bool isNativeInitialized;

    [FixedAddressValueType]
    internal static b.Progress perProcessProgress;

    [FixedAddressValueType]
    internal static b.Progress perAppDomainProgress;

    /// <summary>
    /// End of the app-domain at-exit list; _initatexit_app_domain sets it equal to the begin
    /// pointer, which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Holds a GCHandle as a raw pointer; getDomainHandle treats null as no handle, and
    /// setDomainHandle clears it before calling wu.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* domainHandle;

    /// <summary>
    /// Number of addDomainReference calls not yet matched by releaseDomainReference; it restarts
    /// from 0 whenever a new domain handle object is created.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainRefCount;

    /// <summary>
    /// Capacity of the list in entries, 32 after _initatexit_app_domain, which matches its 256-byte
    /// block at 8 bytes per slot.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the list, stored in the form EncodePointer returned, so it has to pass through
    /// DecodePointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// The Win32 DecodePointer and EncodePointer pair: a pointer encoded by one is only usable
    /// after it is decoded by the other. The _initatexit_* methods store their list pointers
    /// encoded.
    /// </summary>
    [DllImport("KERNEL32.dll", PreserveSig = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, SetLastError = false)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public unsafe static extern void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", PreserveSig = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, SetLastError = false), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* EncodePointer(void* _Ptr);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void delete(void* p0, ulong p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void throwLengthError(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void* @new(ulong p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void _invoke_watson(char* p0, char* p1, char* p2, uint p3, ulong p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void deleteSized(void* p0, ulong p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern dimension_system* createDimensionSystem(dimension_system* p0, void* p1, DCM_MEMORY_FUNCTIONS* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void destroyDimensionSystem(dimension_system* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void getVersionInfo(dimension_system* p0, DCM_version_info* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern DCM_evaluation_type evaluate(dimension_system* p0, int p1, g_node** p2, DCM_solving_mode p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void undo(dimension_system* p0, DCM_undo_mode p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __CxxDetectRethrow(void* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double segmentLength(AcGeLineSeg3d* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeVector3d* transformVector(AcGeVector3d* p0, AcGeMatrix3d* p1, AcGeVector3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix3d* constructMatrix(AcGeMatrix3d* p0, AcGeMatrix3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix3d* assignMatrix(AcGeMatrix3d* p0, AcGeMatrix3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void* memmove(void* p0, void* p1, ulong p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void setOption(dimension_system* p0, DCM_option p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern int addFrustumFunctions(dimension_system* p0, DCM_frustum_functions* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void removeFrustumFunctions(dimension_system* p0, DCM_frustum_functions* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGePoint3d* segmentEndPoint(AcGeLineSeg3d* p0, AcGePoint3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeVector3d* lineDirection(AcGeLinearEnt3d* p0, AcGeVector3d* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern d_node* addDimension(dimension_system* p0, void* p1, g_node* p2, g_node* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void erase(dimension_system* p0, e_node* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void erase(dimension_system* p0, v_node* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void erase(dimension_system* p0, d_node* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern v_node* addVariable(dimension_system* p0, void* p1, d_node* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern e_node* addEquation(dimension_system* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern int addEquationTerm(dimension_system* p0, void* p1, e_node* p2, v_node* p3);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void throwOutOfRange(sbyte* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix2d* constructMatrix2d(AcGeMatrix2d* p0, AcGeMatrix2d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix2d* assignMatrix2d(AcGeMatrix2d* p0, AcGeMatrix2d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double matrix2dDeterminant(AcGeMatrix2d* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern g_node* addGeometry(dimension_system* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void fixGeometry(dimension_system* p0, g_node* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern int relateGeometry(dimension_system* p0, g_node* p1, g_node* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void erase(dimension_system* p0, g_node* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double curveDistance(AcGeCurve3d* p0, AcGeCurve3d* p1, AcGeTol* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGePoint3d* closestPointTo(AcGeCurve3d* p0, AcGePoint3d* p1, AcGePoint3d* p2, AcGeTol* p3);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeLineSeg3d* constructSegment(AcGeLineSeg3d* p0, AcGePoint3d* p1, AcGePoint3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGePoint3d* segmentStartPoint(AcGeLineSeg3d* p0, AcGePoint3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeLineSeg3d* setSegment(AcGeLineSeg3d* p0, AcGePoint3d* p1, AcGePoint3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGePoint3d* transformPoint(AcGePoint3d* p0, AcGeMatrix3d* p1, AcGePoint3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double pointDistance(AcGePoint3d* p0, AcGePoint3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool pointsEqual(AcGePoint3d* p0, AcGePoint3d* p1, AcGeTol* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeVector2d* transformVector2d(AcGeVector2d* p0, AcGeMatrix2d* p1, AcGeVector2d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool vectors2dEqual(AcGeVector2d* p0, AcGeVector2d* p1, AcGeTol* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double angleTo(AcGeVector3d* p0, AcGeVector3d* p1, AcGeVector3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern double vectorLength(AcGeVector3d* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeVector3d* crossProduct(AcGeVector3d* p0, AcGeVector3d* p1, AcGeVector3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix3d* constructMatrix(AcGeMatrix3d* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix3d* multiplyMatrices(AcGeMatrix3d* p0, AcGeMatrix3d* p1, AcGeMatrix3d* p2);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeMatrix3d* translationMatrix(AcGeMatrix3d* p0, AcGeVector3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool intersectLines(AcGeLinearEnt3d* p0, AcGeLinearEnt3d* p1, AcGePoint3d* p2, AcGeTol* p3);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void destroyEntity(AcGeEntity3d* p0);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern AcGeEntity3d* transformEntity(AcGeEntity3d* p0, AcGeMatrix3d* p1);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void _cexit();

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void Sleep(uint dwMilliseconds);

    [DllImport("", EntryPoint = "", PreserveSig = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void __security_init_cookie();

    internal static unsafe void* allocateBytes(ulong _Bytes)
    {
        if (_Bytes == 0L)
        {
            return null;
        }
        else if (_Bytes >= 4096L)
        {
            return (void*)mm(_Bytes);
        }
        return @new(_Bytes);
    }

    internal unsafe static void delete(void* A_0, void* A_1, __clr_placement_new_t A_2)
    {
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void freeManagerHandle(af* d)
    {
        // The first 8 bytes of d hold the IntPtr value of a GCHandle; the handle is rebuilt from
        // it, freed, and the slot is then zeroed so it reads as empty.
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)d = 0L;
    }

    internal unsafe static void destroyNodeVector(std.ah* d)
    {
        mt(d);
    }

    internal unsafe static void destroyComponentVector(std.ai* d)
    {
        mu(d);
    }

    internal unsafe static void destroyRange(FrustumGeometry** _First, FrustumGeometry** _Last, std.ak* _Al)
    {
    }

    internal unsafe static void constructComponentPointer(FrustumComponent** _Obj, FrustumComponent** d)
    {
        *(long*)_Obj = (long)(*d);
    }

    /// <summary>
    /// Returns a fixed constant without reading d, so every instance reports the same limit; the
    /// other maxSize overloads work the same way.
    /// </summary>
    internal unsafe static ulong maxSize(std.ag* d)
    {
        return 2305843009213693951L;
    }

    /// <summary>
    /// Every message and details string passed to this callback is dropped.
    /// </summary>
    internal unsafe static void DCM_debug_message(DCM_debug_message_type __unnamed000, sbyte* message, sbyte* details)
    {
    }

    /// <summary>
    /// The solver hands back the application pointer that was registered with the node. It is cast
    /// to FrustumNode, and ut's int result is converted to the requested enum; DCM_dimension_type
    /// and DCM_equation_type use the same ut call.
    /// </summary>
    internal unsafe static DCM_g_type DCM_g_identify(void* g)
    {
        return (DCM_g_type)ut((FrustumNode*)g);
    }

    internal unsafe static DCM_d_type DCM_dimension_type(void* d)
    {
        return (DCM_d_type)ut((FrustumNode*)d);
    }

    /// <summary>
    /// The dimension's value is whatever ur returns for the node.
    /// </summary>
    internal unsafe static double DCM_dimension_value(void* d)
    {
        return ur((FrustumNode*)d);
    }

    internal unsafe static DCM_e_type DCM_equation_type(void* e)
    {
        return (DCM_e_type)ut((FrustumNode*)e);
    }

    /// <summary>
    /// *min is written from od only when ob returns 1; any other return leaves *min untouched, so
    /// callers must check the returned value first. Example: ob gives 1 and od gives 2.5, so *min
    /// becomes 2.5 and 1 is returned; ob gives 0, so 0 is returned and *min keeps its old value.
    /// </summary>
    internal unsafe static int DCM_inequality_minimum(double* min, void* e)
    {
        int num = ob((FrustumInequality*)e);
        if (1 == num)
        {
            *min = od((FrustumInequality*)e);
        }
        return num;
    }

    /// <summary>
    /// Mirror of DCM_inequality_minimum for the upper bound: oc decides, and oe supplies the value
    /// written to *max only when oc returns 1.
    /// </summary>
    internal unsafe static int DCM_inequality_maximum(double* max, void* e)
    {
        int num = oc((FrustumInequality*)e);
        if (1 == num)
        {
            *max = oe((FrustumInequality*)e);
        }
        return num;
    }

    /// <summary>
    /// The callback receives the value first and the node second, but us takes the node first and
    /// then the value.
    /// </summary>
    internal unsafe static void DCM_variable_new_value(double val, void* v)
    {
        us((FrustumNode*)v, val);
    }

    /// <summary>
    /// The old status os is ignored; only the new status, converted to int, reaches uo. The g, d
    /// and e status callbacks below follow the same pattern.
    /// </summary>
    internal unsafe static void DCM_v_status(g_node_status os, g_node_status ns, void* v)
    {
        uo((FrustumNode*)v, (int)ns);
    }

    internal unsafe static void DCM_g_status(g_node_status os, g_node_status ns, void* g)
    {
        uo((FrustumNode*)g, (int)ns);
    }

    internal unsafe static void DCM_d_status(d_node_status os, d_node_status ns, void* d)
    {
        uo((FrustumNode*)d, (int)ns);
    }

    internal unsafe static void DCM_e_status(d_node_status os, d_node_status ns, void* e)
    {
        uo((FrustumNode*)e, (int)ns);
    }

    /// <summary>
    /// The node type and the solver's own node_ptr are ignored; only the application pointer is
    /// passed to up, together with 0.
    /// </summary>
    internal unsafe static void DCM_erased_node(DCM_node_type type, void* node_ptr, void* app_ptr)
    {
        up((FrustumNode*)app_ptr, 0L);
    }

    internal unsafe static void destroy(FrustumInequality* d)
    {
    }

    internal unsafe static void destroy(FrustumVariable* d)
    {
    }

    internal unsafe static void destroy(FrustumConstraint* d)
    {
    }

    /// <summary>
    /// Copies the 8-byte pointer value from *d into *_Obj; the pointed-to node itself is not
    /// copied. The other construct and copy pointer helpers here do the same for their types.
    /// </summary>
    internal unsafe static void constructNodePointer(FrustumNode** _Obj, FrustumNode** d)
    {
        *(long*)_Obj = (long)(*d);
    }

    internal unsafe static void copyNodePointer(FrustumNode** _Obj, FrustumNode** d)
    {
        *(long*)_Obj = (long)(*d);
    }

    internal unsafe static ulong maxSize(std.ai* d)
    {
        return 2305843009213693951L;
    }

    internal unsafe static void destroy(FrustumPoint* d)
    {
    }

    internal unsafe static void destroy(FrustumSegment* d)
    {
    }

    internal unsafe static void destroy(FrustumComponent* d)
    {
    }

    /// <summary>
    /// Fills a 16-entry array with x, y and z at indices 0, 5 and 10, translation terms at 3, 7 and
    /// 11, 1 at 15, and zeros elsewhere, so scalePt maps to itself. Example on X: with scalePt.X =
    /// 2 and x = 3, array[3] = 2*(1-3) = -4, and 3*2 - 4 = 2, so X coordinate 2 stays fixed.
    /// </summary>
    internal static Autodesk.AutoCAD.Geometry.Matrix3d makeScaleMatrix(Autodesk.AutoCAD.Geometry.Point3d scalePt, double x, double y, double z)
    {
        double[] array = new double[16];
        array[0] = 0.0;
        array[0] = x;
        array[5] = y;
        array[10] = z;
        array[3] = scalePt.X * (1.0 - x);
        array[7] = scalePt.Y * (1.0 - y);
        array[11] = scalePt.Z * (1.0 - z);
        array[15] = 1.0;
        return new(array);
    }

    /// <summary>
    /// A null comp throws an ArgumentNullException that carries no parameter name.
    /// </summary>
    internal static Autodesk.AutoCAD.Geometry.Matrix3d makeWCSMatrix(Autodesk.AutoCAD.Geometry.Matrix3d matrix, Autodesk.ProcessPower.Iso.Data.Component comp)
    {
        if (null == (object)comp)
        {
            throw new System.ArgumentNullException();
        }
        // Note what the locals hold: xAxis is comp.XAxis, normalVector starts as comp.YAxis, and
        // yAxis holds comp.NormalVector.
        Autodesk.AutoCAD.Geometry.Vector3d xAxis = comp.XAxis;
        Autodesk.AutoCAD.Geometry.Vector3d yAxis;
        Autodesk.AutoCAD.Geometry.Vector3d normalVector = comp.YAxis;
        yAxis = comp.NormalVector;
        // When both X and comp.YAxis are zero-length, X becomes some vector perpendicular to the
        // normal.
        if (xAxis.IsZeroLength() && normalVector.IsZeroLength())
        {
            xAxis = yAxis.GetPerpendicularVector();
        }
        else if (xAxis.IsZeroLength() && !normalVector.IsZeroLength())
        {
            // When only X is zero-length, it is rebuilt as comp.YAxis crossed with the normal.
            xAxis = normalVector.CrossProduct(yAxis);
        }
        // The second frame axis is recomputed as normal × X rather than taken from comp.YAxis, so
        // the frame's second axis is perpendicular to both X and the normal.
        normalVector = yAxis.CrossProduct(xAxis);
        // Maps the world frame (origin, X, Y, Z) onto the component's frame placed at CenterPoint,
        // with axes X, normal × X, and the normal.
        var matrix3d2 = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(Autodesk.AutoCAD.Geometry.Point3d.Origin, Autodesk.AutoCAD.Geometry.Vector3d.XAxis, Autodesk.AutoCAD.Geometry.Vector3d.YAxis, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, comp.CenterPoint, xAxis, normalVector, yAxis);
        // The result is M2 * matrix * M2⁻¹: a point is first taken into the component frame's
        // local coordinates, then matrix is applied, then the point is placed back. Matrix
        // therefore acts relative to the component's centre and axes.
        var inverse = matrix3d2.Inverse();
        var matrix3d3 = matrix * inverse;
        return matrix3d2 * matrix3d3;
    }

    internal unsafe static Autodesk.ProcessPower.Iso.Core.IConstraintsManager constraintsManager()
    {
        // DCM_application_pointer is read as an af slot, and the Target of the GCHandle stored
        // there is returned as the constraints manager.
        return getConstraintsManager((af*)DCM_application_pointer);
    }

    internal unsafe static void destroyPointVector(std.ax* d)
    {
        sd((std.bb*)d);
    }

    /// <summary>
    /// Line segments are destroyed through the entity-level destroyEntity call.
    /// </summary>
    internal unsafe static void destroyLineSegment(AcGeLineSeg3d* d)
    {
        destroyEntity((AcGeEntity3d*)d);
    }

    [SecuritySafeCritical]
    internal unsafe static Autodesk.ProcessPower.Iso.Data.EndPointType getEndPointType(az* d)
    {
        // Each getter below rebuilds the GCHandle from the slot's first 8 bytes and casts its
        // Target; the handle stays allocated.
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Autodesk.ProcessPower.Iso.Data.EndPointType)gCHandle.Target;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void freeEndPointTypeHandle(az* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)d = 0L;
    }

    internal unsafe static az* initEndPointTypeHandle(az* d, Autodesk.ProcessPower.Iso.Data.EndPointType t)
    {
        // Allocates a new handle to t and writes its pointer into the first 8 bytes of d,
        // overwriting whatever was there.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
        *(long*)d = (long)intPtr.ToPointer();
        return d;
    }

    [SecuritySafeCritical]
    internal unsafe static Autodesk.ProcessPower.Iso.Core.IConstraintsManager getConstraintsManager(af* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Autodesk.ProcessPower.Iso.Core.IConstraintsManager)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static Autodesk.ProcessPower.Iso.Data.Component getComponent(ba* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Autodesk.ProcessPower.Iso.Data.Component)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static Autodesk.ProcessPower.Iso.Data.Component getComponentConst(ba* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (Autodesk.ProcessPower.Iso.Data.Component)gCHandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [SecurityCritical]
    internal unsafe static ba* setComponent(ba* d, Autodesk.ProcessPower.Iso.Data.Component t)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        // Replaces the Target of the existing handle in place; the slot and the handle are
        // unchanged, so no new handle is allocated.
        gCHandle.Target = t;
        return d;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void freeComponentHandle(ba* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)d = 0L;
    }

    [SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static ba* initComponentHandle(ba* d)
    {
        // The handle starts with a null Target, so setComponent can fill it later without
        // allocating again.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)d = (long)intPtr.ToPointer();
        return d;
    }

    [SecuritySafeCritical]
    internal unsafe static List<Autodesk.ProcessPower.Iso.Data.EndPointType> getEndPointTypes(ay* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (List<Autodesk.ProcessPower.Iso.Data.EndPointType>)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static List<Autodesk.ProcessPower.Iso.Data.EndPointType> getEndPointTypesConst(ay* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (List<Autodesk.ProcessPower.Iso.Data.EndPointType>)gCHandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [SecurityCritical]
    internal unsafe static void freeEndPointTypesHandle(ay* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)d = 0L;
    }

    [SpecialName]
    internal unsafe static ay* assignEndPointTypes(ay* d, ay* r)
    {
        IntPtr intPtr = new(*(long*)r);
        // d receives a new handle that points at the same list object r's handle references. The
        // list is not copied, so both slots share one list instance.
        IntPtr intPtr2 = (IntPtr)GCHandle.Alloc(((GCHandle)intPtr).Target);
        *(long*)d = (long)intPtr2.ToPointer();
        return d;
    }

    [SecuritySafeCritical]
    internal unsafe static string getMessage(bc* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        // Returns whichever string the last setMessage on this slot stored.
        return (string)gCHandle.Target;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static bc* setMessage(bc* d, string t)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return d;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [SecurityCritical]
    internal unsafe static void freeMessageHandle(bc* d)
    {
        IntPtr intPtr = new(*(long*)d);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)d = 0L;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [SecuritySafeCritical]
    internal unsafe static bc* initMessageHandle(bc* d)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)d = (long)intPtr.ToPointer();
        return d;
    }

    internal unsafe static void destroyPointerVector(std.aw* d)
    {
        su(d);
    }

    internal unsafe static FrustumGeometry** moveGeometryPointers(FrustumGeometry** _First, FrustumGeometry** _Last, FrustumGeometry** _Dest)
    {
        // Forwards the range and destination to tq and returns its result pointer unchanged.
        return tq(_First, _Last, _Dest);
    }

    internal unsafe static void deallocateProxy(std.bd* _Al, std._Container_proxy* _Ptr)
    {
        // Passes the proxy pointer to mk with a fixed byte count of 16; _Al is not used.
        mk((void*)_Ptr, 16uL);
    }

    internal unsafe static void releaseNodeStorage(std.bf* d)
    {
        // The first 8 bytes are read as an address, and a zero value means nothing is stored, so
        // mt is skipped. releaseComponentStorage applies the same test before calling mu.
        ulong num = (ulong)(*(long*)d);
        if (num != 0L)
        {
            mt(num);
        }
    }

    internal unsafe static ulong maxSize(std.ah* d)
    {
        return 2305843009213693951L;
    }

    internal unsafe static void releaseComponentStorage(std.bg* d)
    {
        ulong num = (ulong)(*(long*)d);
        if (num != 0L)
        {
            mu(num);
        }
    }

    internal unsafe static void constructConstraintPointer(FrustumConstraint** _Obj, FrustumConstraint** d)
    {
        *(long*)_Obj = (long)(*d);
    }

    internal unsafe static void constructGeometryPointer(FrustumGeometry** _Obj, FrustumGeometry** d)
    {
        *(long*)_Obj = (long)(*d);
    }

    internal unsafe static ulong maxSize(std.aw* d)
    {
        return 2305843009213693951L;
    }

    /// <summary>
    /// Both copy helpers end in uj and return its result unchanged.
    /// </summary>
    internal unsafe static AcGePoint3d** copyPointPointers(AcGePoint3d** _First, AcGePoint3d** _Last, AcGePoint3d** _Dest)
    {
        return copyPointPointersUnchecked(_First, _Last, _Dest);
    }

    internal unsafe static ulong maxSize(std.bb* d)
    {
        return 768614336404564650L;
    }

    internal unsafe static AcGePoint3d** copyPointPointersUnchecked(AcGePoint3d** _First, AcGePoint3d** _Last, AcGePoint3d** _Dest)
    {
        return uj(_First, _Last, _Dest);
    }

    internal static void throwNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        // Keeps both the exception that stopped the load and the one raised during cleanup.
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void throwModuleLoadException(string errorMessage)
    {
        throw new b.ModuleLoadException(errorMessage);
    }

    internal static void throwModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    internal static void registerUnloadHandler(EventHandler handler)
    {
        // initializeUninitializer uses this to register onDomainUnload.
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // In the Win32 DllMain convention, reason 0 is process detach and 1 is process attach.
        // Both return false here, and every other reason value returns true.
        uint num = __scrt_native_dllmain_reason;
        switch (num)
        {
            case 0u:
            case 1u:
                return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal unsafe static int keepAliveCallback(void* cookie)
    {
        // Always returns 0, whatever cookie is passed.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool isInitializationNeeded()
    {
        int num;
        // True either when vr() holds and la is false, or when vs() holds, lg is false and the
        // native startup state is still uninitialized.
        if ((vr() && !la) || (vs() && !lg && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return (byte)num != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool readInitializedFlag()
    {
        // Returns ky as it stands.
        return ky;
    }

    internal static void resetDomainInitialized()
    {
        isDomainInitialized = 0;
    }

    internal static void resetUninitializeStarted()
    {
        uninitializeStarted = 0;
    }

    internal static void resetNativeInitialized()
    {
        isNativeInitialized = false;
    }

    internal static void resetPerProcessProgress()
    {
        perProcessProgress = (b.Progress)0;
    }

    internal static void resetVtablesProgress()
    {
        vtablesProgress = (b.Progress)0;
    }

    internal static void resetPerAppDomainProgress()
    {
        perAppDomainProgress = (b.Progress)0;
    }

    internal static void resetNativeProgress()
    {
        nativeProgress = (b.Progress)0;
    }

    [SecuritySafeCritical]
    internal unsafe static void initializeDefaultDomain(b.LanguageSupport* d)
    {
        // The message is set before vv runs, so if vv throws, initializeLanguageSupport reports
        // this default-domain text.
        setMessage((bc*)d, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        vv();
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void initializeUninitializer(b.LanguageSupport* d)
    {
        // The stage text is set first, so a failure while registering the handler is reported with
        // this message.
        setMessage((bc*)d, "The C++ module failed to load during registration for the unload events.\n");
        registerUnloadHandler(new EventHandler(onDomainUnload));
    }

    [SecurityCritical]
    internal static void runAppExitCallbacks()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal unsafe static int exitCallback(void* cookie)
    {
        // _exit_callback runs first, then la is cleared. Only when ld is set do _cexit and the
        // startup-state reset run, and the reset comes after _cexit. lg is cleared on every path,
        // and the method returns 0.
        _exit_callback();
        la = false;
        if (ld)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            ld = false;
        }
        lg = false;
        return 0;
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void onDomainUnload(object A_0, EventArgs A_1)
    {
        // The && short-circuits, so while the domain is not initialised, uninitializeStarted stays
        // unchanged. Exchange returns the previous value, so only the first caller sees 0 and runs
        // the teardown.
        if (isDomainInitialized != 0 && Interlocked.Exchange(ref uninitializeStarted, 1) == 0)
        {
            // The decrement happens before the exit callbacks, so the final unloader is known up
            // front; wm runs only when lb reaches 0, and only after the app exit callbacks.
            bool flag = Interlocked.Decrement(ref lb) == 0;
            runAppExitCallbacks();
            if (flag)
            {
                wm();
            }
        }
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void cleanupAfterFailure(b.LanguageSupport* d, Exception innerException)
    {
        // Runs the same sequence as onDomainUnload, without its once-guard. Any exception raised
        // here replaces the original with a nested module-load exception that carries both.
        try
        {
            bool flag = Interlocked.Decrement(ref lb) == 0;
            runAppExitCallbacks();
            if (flag)
            {
                wm();
            }
        }
        catch (Exception ex)
        {
            throwNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            // Catches thrown objects that are not Exception; since no second exception object is
            // available, null is passed in its place.
            throwNestedModuleLoadException(innerException, null);
        }
    }

    [SecurityCritical]
    internal unsafe static b.LanguageSupport* constructLanguageSupport(b.LanguageSupport* d)
    {
        initMessageHandle((bc*)d);
        return d;
    }

    [SecurityCritical]
    internal unsafe static void destroyLanguageSupport(b.LanguageSupport* d)
    {
        freeMessageHandle((bc*)d);
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void initializeLanguageSupport(b.LanguageSupport* d)
    {
        // Records whether lb was incremented, so cleanupAfterFailure only undoes a count that was
        // actually taken.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            setMessage((bc*)d, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region, so a
            // thread abort cannot land between the increment and setting flag.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref lb);
                flag = true;
            }
            // wj runs with the generic message in place; any later setMessage on d changes the
            // text reported if a step fails.
            wj(d);
        }
        catch (Exception innerException)
        {
            // Cleanup runs before the module load exception is thrown; if cleanup itself throws,
            // its nested exception propagates instead.
            if (flag)
            {
                cleanupAfterFailure(d, innerException);
            }
            // getMessage reads whichever stage text was stored most recently.
            throwModuleLoadException(getMessage((bc*)d), innerException);
        }
        catch
        {
            if (flag)
            {
                cleanupAfterFailure(d, null);
            }
            throwModuleLoadException(getMessage((bc*)d), null);
        }
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static ValueType getDomainHandle()
    {
        // A null domainHandle means no handle; otherwise the pointer is turned back into a
        // GCHandle and returned boxed.
        if (domainHandle != null)
        {
            IntPtr intPtr = new(domainHandle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static void setDomainHandle(object value)
    {
        // The field is cleared before wu receives the new object.
        domainHandle = null;
        wu(value);
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hasDomainHandle()
    {
        int num;
        // The result depends only on whether wv() returns null.
        if (wv() == null)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return (byte)num != 0;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void addDomainReference()
    {
        // The first reference creates a new object handle and resets the count, and then the count
        // is incremented. The first call leaves 1, the second 2.
        if (!hasDomainHandle())
        {
            setDomainHandle(new object());
            domainRefCount = 0;
        }
        domainRefCount = domainRefCount + 1;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void releaseDomainReference()
    {
        // The count is decremented, and ww is called only when it lands exactly on 0. Example: two
        // adds and one release leave 1, with no ww call.
        domainRefCount = domainRefCount + -1;
        if (domainRefCount == 0)
        {
            ww();
        }
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool acquireDomain()
    {
        // After adding a reference, reports whether a handle exists, so a caller can tell when
        // setting the handle did not produce one.
        addDomainReference();
        return hasDomainHandle();
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void releaseDomain()
    {
        releaseDomainReference();
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static int _initatexit_m()
    {
        bool flag = true;
        int num = 0;
        // Comparing with flag, which is true, is the same as testing acquireDomain's result
        // directly.
        if (acquireDomain() == flag)
        {
            // 256 bytes give 32 slots of 8 bytes. The begin and end pointers start equal, meaning
            // the list is empty.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            ls = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            lw = ls;
            lt = 32uL;
            // Returns 1 only when the domain was acquired.
            num = 1;
        }
        return num;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static int _initatexit_app_domain()
    {
        bool flag = true;
        if (acquireDomain() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        // Returns 1 even when acquireDomain is false, leaving the list fields unchanged.
        return 1;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal static ModuleHandle getModuleHandle()
    {
        // Handle of the module that defines b.ThisModule, which resolveFunctionPointer uses for
        // token lookup.
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal unsafe static delegate*<void*> resolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The pointer value is taken as a metadata method token, narrowed to int, and resolved to
        // a method handle in this module; that method's native entry address is returned.
        IntPtr functionPointer = getModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
