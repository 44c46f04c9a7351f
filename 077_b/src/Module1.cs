/*
 * Connects native piping-model code with managed .NET objects through static helpers that native
 * callers reach by raw pointer. Many helpers read the first 8-byte slot of a small holder struct
 * or index a native array by a fixed element size. Others keep a managed object, such as a
 * fastener dictionary, string collection, match-condition list or error message, behind a GCHandle
 * value in that slot, which must be allocated, set, read and then freed in that order. Managed
 * lookups against end-condition utilities, the Piping connection manager and the P3dLineGroup
 * table turn exceptions into false or -1. Module start and shutdown run through Initialize,
 * Cleanup and DomainUnload, which increment and decrement oa, share a reference-counted lock
 * object and set up 256-byte blocks whose pointers are stored encoded.
 */
#pragma warning disable 809
namespace b
{
    internal partial class Module1 {
        /// <summary>
        /// End pointer of the app-domain exit list. _initatexit_app_domain sets it equal to the
        /// begin pointer, so the list starts with no entries. FixedAddressValueType keeps this
        /// static at one address for the life of the domain, so native code can hold a pointer to
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static unsafe delegate*<void>* __onexitend_app_domain;

        /// <summary>
        /// Raw GCHandle value read by GetLockHandle; null means there is no handle to rebuild.
        /// SetLockObject clears it to null before passing the new object to we.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static unsafe void* lockHandle;

        /// <summary>
        /// Number of outstanding lock references: AddLockReference raises it and
        /// ReleaseLockReference lowers it, calling wg when it reaches zero. It is changed with
        /// plain arithmetic, unlike oa and exitStarted, which go through Interlocked.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static int lockRefCount;

        /// <summary>
        /// Capacity of the app-domain exit list in entries. It is set to 32 for a 256-byte block,
        /// which holds 32 entries of 8 bytes each.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static ulong __exit_list_size_app_domain;

        /// <summary>
        /// Start of the app-domain exit list as returned by EncodePointer. It has to go through
        /// DecodePointer before it can be used as an address.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static unsafe delegate*<void>* __onexitbegin_app_domain;

        /// <summary>
        /// Stays 0 until DomainUnload's Interlocked.Exchange sets it to 1. Because the exchange
        /// returns the old value, only the first unload that sees 0 runs the exit callbacks.
        /// ResetExitStarted puts it back to 0.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static int exitStarted;

        /// <summary>
        /// firstProgress, secondProgress, thirdProgress and fourthProgress are each cleared to
        /// default(Progress) by their own Reset method further down.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static Progress firstProgress;

        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static Progress secondProgress;

        /// <summary>
        /// DomainUnload does nothing while this is 0. ResetDomainInitialized sets it back to 0.
        /// </summary>
        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static int domainInitialized;

        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static bool nativeStartupFlag;

        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static Progress thirdProgress;

        [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute] internal static Progress fourthProgress;

        /// <summary>
        /// AssignTagProperties writes a tag field back to the data model only when the field's
        /// meSource equals this value. Fields from any other source are skipped.
        /// </summary>
        private const Autodesk.ProcessPower.PnPCommonDbx.FormatSource PropertyFormatSource = (Autodesk.ProcessPower.PnPCommonDbx.FormatSource)3;

        /// <summary>
        /// Reverses EncodePointer within the same process. The block pointers kept by the exit-list
        /// initializers are stored encoded, so they must be decoded here before use.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        [System.Security.SecurityCriticalAttribute]
        [System.Security.SuppressUnmanagedCodeSecurityAttribute]
        public static extern unsafe void* DecodePointer(void* _Ptr);

        /// <summary>
        /// Encodes a pointer with a per-process secret, so the stored value cannot be used as an
        /// address until DecodePointer reverses it. Both _initatexit_m and _initatexit_app_domain
        /// store their new block through this.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
        [System.Security.SuppressUnmanagedCodeSecurityAttribute]
        [System.Security.SecurityCriticalAttribute]
        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        public static extern unsafe void* EncodePointer(void* _Ptr);

        /// <summary>
        /// Win32 call that sets up a critical section from a spin count and flags. It returns
        /// nonzero on success.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void TermAtlComModule(ATL.CAtlComModule* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void AssignText(ah* p0, char* p1);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern char* ValueToString(AcPpValue* p0, char* p1, int p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass1();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe extern bool GetNominalDiameter(AcPp3dPartSizeProperties* p0, AcPp3dNominalDiameter.EUnit p1, double* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void free(void* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass2();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern char* GetModuleLoaderString(AcPpDbxModuleLoader* p0, AcString* p1, uint p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass3();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* acHeapAlloc(void* p0, ulong p1);

        /// <summary>
        /// LayerTableGetAt reaches this after casting the layer table to its symbol-table base. The
        /// found id is written through p2, and p3 is passed straight through from getErasedRecord.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus SymbolTableGetAt(AcDbSymbolTable* p0, char* p1, AcDbObjectId* p2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p3);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* GetPnPDatabaseHandle(AcPpDataLinksManager* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern _EPpDataLinksStatus DataLinksQuery(AcPpDataLinksManager* p0, char* p1, char* p2, char* p3, char* p4, int p5);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void acHeapFree(void* p0, void* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcPpCommonRelationship* ConstructCommonRelationship(AcPpCommonRelationship* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void CopyCommonRelationship(AcPpCommonRelationship* p0, AcPpCommonRelationship* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe extern bool IsDerivedFrom(AcRxClass* p0, AcRxClass* p1);

        /// <summary>
        /// Sized delete. Callers here pass a byte count that matches what is released: 8 for the
        /// fastener holder, 1 for the match-conditions wrapper and 48 for an AcString.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void delete(void* p0, ulong p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void delete(void* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcGePoint3d* TransformPoint(AcGePoint3d* p0, AcGeMatrix3d* p1, AcGePoint3d* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus GetLayerTable(AcDbDatabase* p0, AcDbLayerTable** p1, AcDb.OpenMode p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

        /// <summary>
        /// Bounded wide-string copy. CopyName passes a destination size of 256 characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int wcscpy_s(char* p0, ulong p1, char* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern double VectorLength(AcGeVector3d* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dPort* ConstructPort(AcPp3dPort* p0, AcPp3dPort* p1);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dPort* ConstructPort(AcPp3dPort* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dPort* AssignPort(AcPp3dPort* p0, AcPp3dPort* p1);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyPort(AcPp3dPort* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPpStringArray* StringArrayInsertAt(AcPpStringArray* p0, int p1, char* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void FreeAnsiBuffer(sbyte* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dAppServices* AcPp3dGetAppServices();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dConnection* ConstructConnection(AcPp3dConnection* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyConnection(AcPp3dConnection* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPp3dConnection* AssignConnection(AcPp3dConnection* p0, AcPp3dConnection* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void DestroyDrawable(AcGiDrawable* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroySubPart(AcPpDb3dSubPart* p0);

        /// <summary>
        /// AllocateBytes uses this for requests of 1 to 4095 bytes. Larger requests go through ta.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* @new(ulong p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int _wcsicmp(char* p0, char* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void _invoke_watson(char* p0, char* p1, char* p2, uint p3, ulong p4);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass4();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass5();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* memmove(void* p0, void* p1, ulong p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void FreeSized(void* p0, ulong p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void __std_exception_destroy(__std_exception_data* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcDbObjectId* GetObjectId(AcDbObject* p0, AcDbObjectId* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus CloseObject(AcDbObject* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass6();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass7();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyFadedColorForLockedPart(AcPp3dObjectsUtils.FadedColorForLockedPart* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyFadedColorOverride(AcPp3dObjectsUtils.FadedColorOverride* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroySuppressInsulation(AcPp3dObjectsUtils.SuppressInsulation* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcDbSymbolUtilities.Services* GetSymbolUtilServices();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcCmColor* ConstructColor(AcCmColor* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcCmColor* AssignColor(AcCmColor* p0, AcCmColor* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void DestroyColor(AcCmColor* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus GetColorRgbIndex(AcCmColor* p0, void* p1, int* p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass8();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcCmTransparency* AssignTransparency(AcCmTransparency* p0, AcCmTransparency* p1);

        /// <summary>
        /// Wrapped by acutDelString, which casts its char** to void** before the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void acutDelBuffer(void** p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus SymbolTableAdd(AcDbSymbolTable* p0, AcDbObjectId* p1, AcDbSymbolTableRecord* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcDbLayerTableRecord* ConstructLayerTableRecord(AcDbLayerTableRecord* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* AllocateMemory(ulong p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void FreeMemory(void* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass9();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus acutNewString(char* p0, char** p1);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass10();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus DictionaryGetAt(AcDbDictionary* p0, char* p1, AcDbObjectId* p2);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcPpObjectId* ConstructPpObjectId(AcPpObjectId* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void DestroyPpObjectId(AcPpObjectId* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void CopyPpObjectId(AcPpObjectId* p0, AcPpObjectId* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus acdbOpenObject(AcDbEntity** p0, AcDbObjectId p1, AcDb.OpenMode p2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p3);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern Acad.ErrorStatus acdbOpenObject(AcDbObject** p0, AcDbObjectId p1, AcDb.OpenMode p2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p3, AcRxClass* p4);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern AcDbHostApplicationServices** GetHostAppServices();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetRxClass11();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe extern bool IsValidName(char* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern char* GetTagClassName();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetBlockSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyBlockSubPart(AcPpDb3dBlockSubPart* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetJointMarkerSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyJointMarkerSubPart(AcPpDb3dJointMarkerSubPart* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static extern int __CxxQueryExceptionSize();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int __CxxDetectRethrow(void* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetNozzleSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyNozzleSubPart(AcPpDb3dNozzleSubPart* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern char* GetDataLinksName(AcPpDataLinksManager* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern _EPpDataLinksStatus DataLinksLookup(AcPpDataLinksManager* p0, int* p1, char* p2, int p3);

        /// <summary>
        /// Runtime type cast from the C++ runtime. It returns null when the object is not of the
        /// requested type.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxObject* CreateRegistryObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p0, bool* p1, bool* p2, char* p3, char* p4);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPpStringArray* ConstructStringArray(AcPpStringArray* p0, int p1, int p2);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyStringArray(AcPpStringArray* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPpStringArray* InitStringArray(AcPpStringArray* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcPpStringArray* ClearStringArray(AcPpStringArray* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetWeldSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyWeldSubPart(AcPpDb3dWeldSubPart* p0);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern AcRxClass* GetBoltSetSubPartClass();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void DestroyBoltSetSubPart(AcPpDb3dBoltSetSubPart* p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static unsafe extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

        /// <summary>
        /// The _Init_thread_* helpers belong to the C++ runtime. They coordinate one-time
        /// initialization of function-local statics across threads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static extern void _Init_thread_wait_v2();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static extern void _Init_thread_notify();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static extern void _Init_thread_unlock();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static extern void _Init_thread_lock();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static unsafe extern void* _getFiberPtrId();

        /// <summary>
        /// Runs the C runtime's exit-time cleanup without ending the process. ExitCallback calls it
        /// only while oc is set.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static extern void _cexit();

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static extern void Sleep(uint p0);

        [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
        internal static extern void abort();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        internal static extern void __security_init_cookie();

        internal static unsafe void RegisterAtExit()
        {
            _atexit_m(&pg);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsNullId(AcDbObjectId* p)
        {
            return *(long*)p == 0L;
        }

        /// <summary>
        /// Copies the 8-byte stub pointer, so both ids then refer to the same stub. It returns p so
        /// that calls can be chained.
        /// </summary>
        internal static unsafe AcDbObjectId* AssignId(AcDbObjectId* p, AcDbObjectId* other)
        {
            *(long*)p = *(long*)other;
            return p;
        }

        internal static unsafe void DestroyString(AcString* p)
        {
            pq(p);
        }

        internal static unsafe char* GetStringChars(AcString* p)
        {
            return pt(p);
        }

        /// <summary>
        /// Constructs the string in place at p from pwsz through po and returns p, following the
        /// in-place constructor pattern used throughout this class.
        /// </summary>
        internal static unsafe AcString* ConstructString(AcString* p, char* pwsz)
        {
            po(p, pwsz);
            return p;
        }

        /// <summary>
        /// A layer table is a symbol table, so the lookup casts to the base type and searches by
        /// entryName. The found id is written to recordId, and the status is returned unchanged.
        /// </summary>
        internal static unsafe Acad.ErrorStatus LayerTableGetAt(AcDbLayerTable* p, char* entryName, AcDbObjectId* recordId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool getErasedRecord)
        {
            return SymbolTableGetAt((AcDbSymbolTable*)p, entryName, recordId, getErasedRecord);
        }

        /// <summary>
        /// There is nothing to construct, so this just returns p. DestroyConnectionUtils is empty
        /// for the same reason.
        /// </summary>
        internal static unsafe AcPp3dConnectionUtils* ConstructConnectionUtils(AcPp3dConnectionUtils* p)
        {
            return p;
        }

        internal static unsafe void DestroyConnectionUtils(AcPp3dConnectionUtils* p)
        {
        }

        /// <summary>
        /// Releases the global fastener dictionary in two steps. First the GCHandle inside the
        /// native holder is freed, then the 8-byte holder itself is deleted. The order matters
        /// because FreeFastenersHandle reads the holder. gpFasteners is set to null even when it
        /// already was, so the next IsNonspecFastener call goes back through qg to load it again.
        /// </summary>
        internal static unsafe void FreeFasteners()
        {
            ag* fasteners = gpFasteners;
            if (gpFasteners != null)
            {
                FreeFastenersHandle(gpFasteners);
                delete((void*)fasteners, 8ul);
            }
            gpFasteners = null;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool ContainsEndCondition(string strEndCondition, System.Collections.ArrayList pEndConditions)
        {
            foreach (object endCondition in pEndConditions)
            {
                if (string.Compare(endCondition.ToString(), strEndCondition, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the joint collection from the Piping project part's connection manager
        /// configuration. It returns null when there is no such project, when ConnectionManager is
        /// not of the expected type or when its Config is null, so callers must check for null.
        /// </summary>
        internal static Autodesk.ProcessPower.P3dConnectionManager.P3dJointCollection GetJoints()
        {
            Autodesk.ProcessPower.ProjectManager.Project project = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping");
            if (project != null)
            {
                // The as cast gives null for any other manager type, and that case falls through
                // to the null return below.
                Autodesk.ProcessPower.P3dConnectionManager.ConnectionManager manager = project.ConnectionManager as Autodesk.ProcessPower.P3dConnectionManager.ConnectionManager;
                if (manager != null && manager.Config != null)
                {
                    return manager.Config.Joints;
                }
            }
            return null;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsNonspecFastener(AcString* strType)
        {
            if (gpFasteners == null)
            {
                qg();
                if (gpFasteners == null)
                {
                    return false;
                }
            }
            // The native characters are copied into a managed string. The key lookup uses the
            // dictionary's own comparer; only the value comparison below ignores case.
            string type = new string(pt(strType));
            System.Collections.Generic.Dictionary<string, string> fasteners = GetFastenersConst(gpFasteners);
            string value = null;
            if (fasteners.TryGetValue(type, out value))
            {
                return string.Compare(value, "Nonspec", true) == 0;
            }
            return false;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsCutbackAllowed(char* pszEndCondition)
        {
            bool result = false;
            try
            {
                result = Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsCutbackAllowed(new string(pszEndCondition));
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsFlangeLike(char* pszEndCondition)
        {
            bool result = false;
            try
            {
                result = Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsFlangeLike(new string(pszEndCondition));
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsWaferLike(char* pszEndCondition)
        {
            bool result = false;
            try
            {
                result = Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsWaferLike(new string(pszEndCondition));
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IsLapLike(char* pszEndCondition)
        {
            bool result = false;
            try
            {
                result = Autodesk.ProcessPower.PartsRepository.P3dEndConditionsUtils.IsLAPLike(new string(pszEndCondition));
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Stores the raw wrapper pointer in the holder's first slot. GetMatchConditions reads it
        /// back, and DeleteMatchConditions releases it.
        /// </summary>
        internal static unsafe std.ai* InitMatchConditionsPtr(std.ai* p, AcPp3dConnectionUtils.MatchConditionsWrapper* _Ptr)
        {
            *(void**)p = _Ptr;
            return p;
        }

        /// <summary>
        /// Copies into a destination of 256 wide characters. wcscpy_s returns 0 on success and an
        /// error code when the source is null or does not fit.
        /// </summary>
        internal static unsafe int CopyName(a.ao* _Destination, char* _Source)
        {
            return wcscpy_s((char*)_Destination, 256ul, _Source);
        }

        /// <summary>
        /// Stores the part-size pointer in the holder's first slot, where GetPartSize and
        /// GetPartSizeConst read it back.
        /// </summary>
        internal static unsafe std.an* InitPartSizePtr(std.an* p, AcPp3dPartSizeProperties* _Ptr)
        {
            *(void**)p = _Ptr;
            return p;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool ContainsText(ah* p, AcString* value, int start)
        {
            return sf(p, value, start) != -1;
        }

        /// <summary>
        /// The array's base pointer sits in its first slot, and elements are 16 bytes apart. For
        /// example, index 3 gives base + 48. The index is not range-checked, so it must already be
        /// valid.
        /// </summary>
        internal static unsafe AcPpCommonRelationship* GetRelationshipAt(al* p, int index)
        {
            return (AcPpCommonRelationship*)(*(byte**)p + index * 16L);
        }

        /// <summary>
        /// Uses an 8-byte stride from the base pointer in the first slot, so index 2 gives base +
        /// 16. The index is not checked.
        /// </summary>
        internal static unsafe AcPp3dPort* GetPortAt(ap* p, int index)
        {
            return (AcPp3dPort*)(*(byte**)p + index * 8L);
        }

        /// <summary>
        /// Same 8-byte stride as GetPortAt, so index 5 gives base + 40.
        /// </summary>
        internal static unsafe AcPp3dConnection* GetConnectionAt(aq* p, int index)
        {
            return (AcPp3dConnection*)(*(byte**)p + index * 8L);
        }

        /// <summary>
        /// Calls sh only when the held pointer is non-zero, so an empty holder is left alone.
        /// </summary>
        internal static unsafe void ReleaseLayerTable(ar* p)
        {
            if (*(long*)p != 0L)
            {
                sh(p);
            }
        }

        /// <summary>
        /// This and the following pointer accessors return the first 8-byte slot of their holder as
        /// a typed pointer and leave ownership unchanged.
        /// </summary>
        internal static unsafe AcDbLayerTable* GetLayerTablePtr(ar* p)
        {
            return *(AcDbLayerTable**)p;
        }

        internal static unsafe AcPpDb3dPart* GetPartPtr(at* p)
        {
            return *(AcPpDb3dPart**)p;
        }

        internal static unsafe AcPpDb3dConnector* GetConnectorPtr(au* p)
        {
            return *(AcPpDb3dConnector**)p;
        }

        internal static unsafe AcPp3dPartSizeProperties* GetPartSize(std.an* p)
        {
            return *(AcPp3dPartSizeProperties**)p;
        }

        internal static unsafe AcPp3dPartSizeProperties* GetPartSizeConst(std.an* p)
        {
            return *(AcPp3dPartSizeProperties**)p;
        }

        internal static unsafe AcPp3dConnectionUtils.MatchConditionsWrapper* GetMatchConditions(std.ai* p)
        {
            return *(AcPp3dConnectionUtils.MatchConditionsWrapper**)p;
        }

        /// <summary>
        /// Deletes the wrapper with a size of 1 when the slot is non-null. The slot keeps its value
        /// afterwards.
        /// </summary>
        internal static unsafe void DeleteMatchConditions(std.ai* p)
        {
            void* wrapper = *(void**)p;
            if (wrapper != null)
            {
                delete(wrapper, 1ul);
            }
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe Autodesk.ProcessPower.P3dConnectionManagerUI.MatchConditionList GetMatchConditionList(av* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (Autodesk.ProcessPower.P3dConnectionManagerUI.MatchConditionList)handle.Target;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe System.Collections.Generic.Dictionary<string, string> GetFasteners(ag* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (System.Collections.Generic.Dictionary<string, string>)handle.Target;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe System.Collections.Generic.Dictionary<string, string> GetFastenersConst(ag* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (System.Collections.Generic.Dictionary<string, string>)handle.Target;
        }

        [System.Diagnostics.DebuggerStepThroughAttribute]
        [System.Security.SecurityCriticalAttribute]
        internal static unsafe ag* SetFasteners(ag* p, System.Collections.Generic.Dictionary<string, string> fasteners)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Target = fasteners;
            return p;
        }

        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThroughAttribute]
        internal static unsafe void FreeFastenersHandle(ag* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Free();
            *(long*)p = 0L;
        }

        [System.Diagnostics.DebuggerStepThroughAttribute]
        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe ag* AllocFastenersHandle(ag* p)
        {
            System.IntPtr handle = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(null));
            *(void**)p = handle.ToPointer();
            return p;
        }

        internal static unsafe char* GetStdStringChars(std.af* p)
        {
            return sj((std.ax*)p);
        }

        internal static unsafe void DestroyAllocator(std.aw* p)
        {
        }

        internal static unsafe void DestroyStringBuffer(std.ax._Bxty* p)
        {
        }

        /// <summary>
        /// Reserves room for one more character than the requested capacity, allocates two bytes
        /// per character and then restores the capacity the caller sees. Example: a capacity of 15
        /// becomes 16 characters, AllocateBytes receives 32 bytes and *_Capacity is back to 15 on
        /// return.
        /// </summary>
        internal static unsafe char* AllocateStringBuffer(std.ay* _Al, ulong* _Capacity)
        {
            *_Capacity = *_Capacity + 1ul;
            ulong capacity = *_Capacity;
            // Requests above the largest signed 64-bit value go to pc before any allocation is
            // tried.
            if (capacity > 9223372036854775807ul)
            {
                pc();
            }
            void* buffer = AllocateBytes(capacity * 2ul);
            *_Capacity = *_Capacity - 1ul;
            return (char*)buffer;
        }

        internal static unsafe void CopyCharPtr(char** _Obj, char** p)
        {
            *_Obj = *p;
        }

        /// <summary>
        /// Returns a fixed limit, one below the largest signed 64-bit value, whatever p holds.
        /// </summary>
        internal static unsafe ulong MaxStringSize(std.af* p)
        {
            return 9223372036854775806ul;
        }

        /// <summary>
        /// Always destroys the string contents through pq. Memory is released only when bit 1 of
        /// flags is set, and bit 4 then selects sized delete instead of the heap. Example: flags 0
        /// only destroys, flags 1 calls acHeapFree, and flags 5 calls delete with 48 bytes. p is
        /// returned in every case.
        /// </summary>
        internal static unsafe void* DeleteString(AcString* p, uint flags)
        {
            pq(p);
            if ((flags & 1u) != 0u)
            {
                if ((flags & 4u) == 0u)
                {
                    if (p != null)
                    {
                        acHeapFree(null, p);
                    }
                }
                else
                {
                    delete(p, 48ul);
                }
            }
            return p;
        }

        internal static unsafe void* AllocateBytes(ulong _Bytes)
        {
            if (_Bytes == 0ul)
            {
                return null;
            }
            if (_Bytes >= 4096ul)
            {
                return ta(_Bytes);
            }
            return @new(_Bytes);
        }

        /// <summary>
        /// The stub pointer is the id's whole 8-byte value, which is the same word that IsNullId
        /// tests.
        /// </summary>
        internal static unsafe AcDbStub* GetStub(AcDbObjectId* p)
        {
            return *(AcDbStub**)p;
        }

        internal static unsafe char* GetConstStringChars(AcString* p)
        {
            return pt(p);
        }

        /// <summary>
        /// This overload opens the entry through tj in the given mode and returns its object. The
        /// extern overload with the same name returns only the id.
        /// </summary>
        internal static unsafe Acad.ErrorStatus DictionaryGetAt(AcDbDictionary* p, char* entryName, AcDbObject** entryObj, AcDb.OpenMode mode)
        {
            return tj(p, entryName, entryObj, mode);
        }

        /// <summary>
        /// Casts both pointers to their symbol-table base types. The id of the added record is
        /// written to recordId.
        /// </summary>
        internal static unsafe Acad.ErrorStatus LayerTableAdd(AcDbLayerTable* p, AcDbObjectId* recordId, AcDbLayerTableRecord* pRecord)
        {
            return SymbolTableAdd((AcDbSymbolTable*)p, recordId, (AcDbSymbolTableRecord*)pRecord);
        }

        internal static unsafe void acutDelString(char** pString)
        {
            acutDelBuffer((void**)pString);
        }

        internal static unsafe AcDbSymbolUtilities.Services* acdbSymUtil()
        {
            return GetSymbolUtilServices();
        }

        /// <summary>
        /// Uses a 32-byte stride from the base pointer in the first slot, so index 1 gives base +
        /// 32 and index 4 gives base + 128.
        /// </summary>
        internal static unsafe AcPpObjectId* GetPpObjectIdAt(cb* p, int index)
        {
            return (AcPpObjectId*)(*(byte**)p + index * 32L);
        }

        internal static unsafe AcDbEntity* GetEntityPtr(cf* p)
        {
            return *(AcDbEntity**)p;
        }

        internal static unsafe AcDbLayerTableRecord* GetLayerRecord(cg* p)
        {
            return *(AcDbLayerTableRecord**)p;
        }

        internal static unsafe AcDbLayerTableRecord* GetLayerRecordConst(cg* p)
        {
            return *(AcDbLayerTableRecord**)p;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool IteratorEquals(std.cd* p, std.cd* _Right)
        {
            return *(long*)p == *(long*)_Right;
        }

        /// <summary>
        /// The node's stored value starts 32 bytes past the node pointer.
        /// </summary>
        internal static unsafe std.ch* GetIteratorValue(std.cd* p)
        {
            return (std.ch*)(*(byte**)p + 32L);
        }

        /// <summary>
        /// Stores ub's result in result's first slot and returns result, so the caller reads the
        /// found node from there.
        /// </summary>
        internal static unsafe std.cj* FindKey(std.ci* p, std.cj* result, AcString* _Keyval)
        {
            *(void**)result = ub(p, _Keyval);
            return result;
        }

        /// <summary>
        /// Copies the tree's first word, which is the pointer InitTree stored, into the iterator.
        /// </summary>
        internal static unsafe std.cj* GetHeadIterator(std.ci* p, std.cj* result)
        {
            *(long*)result = *(long*)p;
            return result;
        }

        internal static unsafe void DestroyTree(std.ci* p)
        {
            ud((std.cl*)p, (std.cm*)p);
        }

        /// <summary>
        /// Stores up's result in the tree's first slot. GetHeadIterator and DestroyTree later read
        /// it from there.
        /// </summary>
        internal static unsafe void InitTree(std.ci* p)
        {
            *(void**)p = up((std.cm*)p);
        }

        internal static unsafe void AssignNode(std.ck** _Obj, std.ck** p)
        {
            *_Obj = *p;
        }

        internal static unsafe ulong MaxTreeSize(std.ci* p)
        {
            return 92233720368547758ul;
        }

        internal static unsafe void AssignNodeRef(std.ck** _Obj, std.ck** p)
        {
            *_Obj = *p;
        }

        /// <summary>
        /// Gets a GCHandle value from the data-links manager, reads the PnPDatabase it targets and
        /// then frees the handle. The returned reference stays valid after the free, but each
        /// handle value can be used only once. A non-database target throws InvalidCastException.
        /// </summary>
        internal static unsafe Autodesk.ProcessPower.DataObjects.PnPDatabase GetPnPDatabase(AcPpDataLinksManager* pDLM)
        {
            void* handlePointer = GetPnPDatabaseHandle(pDLM);
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(handlePointer));
            Autodesk.ProcessPower.DataObjects.PnPDatabase database = (Autodesk.ProcessPower.DataObjects.PnPDatabase)handle.Target;
            handle.Free();
            return database;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool IsTagIncomplete(string tag)
        {
            if (!string.IsNullOrEmpty(tag) && !tag.Contains("?"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the tag against the format string for the tag class, then writes each
        /// property-sourced field's value back to the row identified by rowId. Fields that are
        /// empty or still hold a question mark are skipped.
        /// </summary>
        internal static unsafe void AssignTagProperties(char* tag, int rowId)
        {
            Autodesk.ProcessPower.DataLinks.DataLinksManager dataLinksManager = Autodesk.ProcessPower.AcPp3dObjectsUtils.TagFormatHelper.GetDataLinksManager();
            string formatString = Autodesk.ProcessPower.AcPp3dObjectsUtils.TagFormatHelper.GetTagFormatString(new string(GetTagClassName()));
            Autodesk.ProcessPower.PnPCommonDbx.FormatToolsUtil formatTools = new Autodesk.ProcessPower.PnPCommonDbx.FormatToolsUtil();
            // The tokenizer receives the format string, the tag text, true, the row id and the
            // data-links manager. Each returned field carries its source, value, property name and
            // class or category.
            Autodesk.ProcessPower.PnPCommonDbx.FormatField[] fields = formatTools.TokenizeValueAgainstFormatString(formatString, new string(tag), true, rowId, dataLinksManager);
            for (int i = 0; i < fields.Length; i++)
            {
                Autodesk.ProcessPower.PnPCommonDbx.FormatField field = fields[i];
                if (field.meSource == PropertyFormatSource)
                {
                    string value = field.msValue;
                    if (!IsTagIncomplete(value) && !string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            string propertyName = field.msPropertyName;
                            // The property is qualified with its class or category, so class "C"
                            // and property "P" give "C.P".
                            string qualifiedName = field.msClassOrCategory + "." + propertyName;
                            // An exception here is swallowed per field, so one failed assignment
                            // does not stop the remaining fields.
                            formatTools.AssignProperty(value, qualifiedName, rowId, dataLinksManager);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the row id of the P3dLineGroup row whose Tag equals the given text. It returns -1
        /// when there is no database, no table or no match, or when any step throws. If several
        /// rows match, the first one returned wins.
        /// </summary>
        internal static unsafe int FindLineGroupRowId(AcPpDataLinksManager* pDLM, char* tag)
        {
            int rowId = -1;
            try
            {
                Autodesk.ProcessPower.DataObjects.PnPDatabase database = GetPnPDatabase(pDLM);
                if (database == null)
                {
                    return -1;
                }
                Autodesk.ProcessPower.DataObjects.PnPTable table = database.Tables["P3dLineGroup"];
                if (table == null)
                {
                    return -1;
                }
                // Single quotes are doubled so the tag stays inside the filter's quoted literal.
                // Example: A'B becomes the filter Tag='A''B'.
                string tagValue = new string(tag).Replace("'", "''");
                Autodesk.ProcessPower.DataObjects.PnPRow[] rows = table.Select("Tag='" + tagValue + "'");
                if (rows != null && rows.Length > 0)
                {
                    rowId = rows[0].RowId;
                }
                return rowId;
            }
            catch (System.Exception)
            {
                return rowId;
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool SetLineGroupProperty(AcPpDataLinksManager* pDLM, int* groupId, string propName, object value)
        {
            try
            {
                Autodesk.ProcessPower.DataObjects.PnPDatabase database = GetPnPDatabase(pDLM);
                if (database == null)
                {
                    return false;
                }
                Autodesk.ProcessPower.DataObjects.PnPTable table = database.Tables["P3dLineGroup"];
                if (table == null)
                {
                    return false;
                }
                // Rows.Find searches by primary key, which here is the value groupId points to.
                // groupId must therefore be a valid pointer.
                Autodesk.ProcessPower.DataObjects.PnPRow row = table.Rows.Find(*groupId);
                if (row == null)
                {
                    return false;
                }
                // BeginEdit and EndEdit bracket the change. If the assignment throws, EndEdit is
                // skipped and the catch returns false.
                row.BeginEdit();
                row[propName] = value;
                row.EndEdit();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static unsafe bool SetLineGroupProperty(AcPpDataLinksManager* pDLM, int* groupId, char* propName, char* value)
        {
            string valueText = new string(value);
            string propertyName = new string(propName);
            return SetLineGroupProperty(pDLM, groupId, propertyName, valueText);
        }

        internal static unsafe void DestroyValue(cv* p)
        {
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe System.Collections.Specialized.StringCollection GetStringCollection(cw* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (System.Collections.Specialized.StringCollection)handle.Target;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe System.Collections.Specialized.StringCollection GetStringCollectionConst(cw* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (System.Collections.Specialized.StringCollection)handle.Target;
        }

        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThroughAttribute]
        internal static unsafe cw* SetStringCollection(cw* p, System.Collections.Specialized.StringCollection collection)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Target = collection;
            return p;
        }

        [System.Diagnostics.DebuggerStepThroughAttribute]
        [System.Security.SecurityCriticalAttribute]
        internal static unsafe void FreeStringCollectionHandle(cw* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Free();
            *(long*)p = 0L;
        }

        [System.Diagnostics.DebuggerStepThroughAttribute]
        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe cw* AllocStringCollectionHandle(cw* p)
        {
            System.IntPtr handle = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(null));
            *(void**)p = handle.ToPointer();
            return p;
        }

        /// <summary>
        /// Returns at once when p and _Right are the same object. Without that check, sk would run
        /// on the source too before sl copies from it.
        /// </summary>
        internal static unsafe std.af* AssignStdString(std.af* p, std.af* _Right)
        {
            if (p == _Right)
            {
                return p;
            }
            sk(p);
            sl(p, _Right);
            return p;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe System.ValueType GetLockHandle()
        {
            if (lockHandle != null)
            {
                return System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(lockHandle));
            }
            return null;
        }

        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThroughAttribute]
        internal static unsafe void SetLockObject(object value)
        {
            lockHandle = null;
            we(value);
        }

        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThroughAttribute]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool HasLockObject()
        {
            return wf() != null;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void AddLockReference()
        {
            if (!HasLockObject())
            {
                SetLockObject(new object());
                lockRefCount = 0;
            }
            lockRefCount = lockRefCount + 1;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void ReleaseLockReference()
        {
            lockRefCount = lockRefCount - 1;
            if (lockRefCount == 0)
            {
                wg();
            }
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void EnterLock()
        {
            System.Threading.Monitor.Enter(wf());
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void ExitLock()
        {
            System.Threading.Monitor.Exit(wf());
        }

        [System.Security.SecurityCriticalAttribute]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool TryEnterLock()
        {
            bool entered = false;
            if (HasLockObject())
            {
                EnterLock();
                entered = true;
            }
            return entered;
        }

        [System.Security.SecurityCriticalAttribute]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool TryExitLock()
        {
            bool exited = false;
            if (HasLockObject())
            {
                ExitLock();
                exited = true;
            }
            return exited;
        }

        [System.Security.SecurityCriticalAttribute]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool InitializeLock()
        {
            AddLockReference();
            return HasLockObject();
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void ReleaseLock()
        {
            ReleaseLockReference();
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe int _initatexit_m()
        {
            bool t = true;
            int s = 0;
            if (Module1.InitializeLock() == t)
            {
                System.IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
                Module1.nn = (delegate*<void>*)EncodePointer(p.ToPointer());
                Module1.nr = Module1.nn;
                Module1.no = 32ul;
                s = 1;
            }
            return s;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe int _initatexit_app_domain()
        {
            bool s = true;
            if (Module1.InitializeLock() == s)
            {
                System.IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
                Module1.__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(p.ToPointer());
                Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
                Module1.__exit_list_size_app_domain = 32ul;
            }
            return 1;
        }

        internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
        {
            throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
        }

        internal static void ThrowModuleLoadException(string errorMessage)
        {
            throw new ModuleLoadException(errorMessage);
        }

        internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
        {
            throw new ModuleLoadException(errorMessage, innerException);
        }

        internal static void RegisterModuleUninitializer(System.EventHandler handler)
        {
            ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool __scrt_is_safe_for_managed_code()
        {
            switch (__scrt_native_dllmain_reason)
            {
                case 0:
                case 1:
                    return false;
            }
            return true;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe int KeepAliveCookie(void* cookie)
        {
            System.GC.KeepAlive(int.MaxValue);
            return 0;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool NeedsNativeStartup()
        {
            return (Module1.wx() && !Module1.nz) || (Module1.wy() && !Module1.of && Module1.__scrt_current_native_startup_state == default(__scrt_native_startup_state));
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        internal static bool IsInitialized()
        {
            return Module1.nx;
        }

        /// <summary>
        /// These Reset methods each put one state field back to its default. For example,
        /// domainInitialized returns to 0 so that DomainUnload skips its work.
        /// </summary>
        internal static void ResetDomainInitialized()
        {
            Module1.domainInitialized = 0;
        }

        internal static void ResetExitStarted()
        {
            Module1.exitStarted = 0;
        }

        internal static void ResetNativeStartupFlag()
        {
            Module1.nativeStartupFlag = false;
        }

        internal static void ResetThirdProgress()
        {
            Module1.thirdProgress = default(Progress);
        }

        internal static void ResetFirstProgress()
        {
            Module1.firstProgress = default(Progress);
        }

        internal static void ResetFourthProgress()
        {
            Module1.fourthProgress = default(Progress);
        }

        internal static void ResetSecondProgress()
        {
            Module1.secondProgress = default(Progress);
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe void InitializeDefaultDomain(LanguageSupport* p)
        {
            Module1.SetErrorMessage((da*)p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
            Module1.xb();
        }

        [System.Security.SecurityCriticalAttribute]
        internal static void AppExitCallback()
        {
            _app_exit_callback();
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe int ExitCallback(void* cookie)
        {
            _exit_callback();
            Module1.nz = false;
            if (Module1.oc)
            {
                _cexit();
                Module1.__scrt_current_native_startup_state = default(__scrt_native_startup_state);
                Module1.oc = false;
            }
            Module1.of = false;
            return 0;
        }

        [System.Runtime.ConstrainedExecution.PrePrepareMethodAttribute]
        [System.Security.SecurityCriticalAttribute]
        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        internal static void DomainUnload(object A_0, System.EventArgs A_1)
        {
            if (Module1.domainInitialized != 0)
            {
                if (System.Threading.Interlocked.Exchange(ref Module1.exitStarted, 1) == 0)
                {
                    // The decrement result is captured before the callbacks, so xs runs after them
                    // and only for the domain whose decrement reached zero.
                    bool p = System.Threading.Interlocked.Decrement(ref Module1.oa) == 0;
                    Module1.AppExitCallback();
                    if (p)
                    {
                        Module1.xs();
                    }
                }
            }
        }

        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void Cleanup(LanguageSupport* p, System.Exception innerException)
        {
            try
            {
                bool t = System.Threading.Interlocked.Decrement(ref Module1.oa) == 0;
                Module1.AppExitCallback();
                if (t)
                {
                    Module1.xs();
                }
            }
            catch (System.Exception s)
            {
                Module1.ThrowNestedModuleLoadException(innerException, s);
            }
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* p)
        {
            Module1.AllocMessageHandle((da*)p);
            return p;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe void DestroyLanguageSupport(LanguageSupport* p)
        {
            Module1.FreeMessageHandle((da*)p);
        }

        [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        [System.Diagnostics.DebuggerStepThrough]
        [System.Security.SecurityCriticalAttribute]
        internal static unsafe void Initialize(LanguageSupport* p)
        {
            bool s = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Module1.SetErrorMessage((da*)p, "The C++ module failed to load.\n");
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // The empty try and its finally make the increment and the flag set run together,
                // because a finally block is not cut short by a thread abort. The flag then tells
                // the catch whether Cleanup has an increment to undo.
                try { }
                finally
                {
                    System.Threading.Interlocked.Increment(ref Module1.oa);
                    s = true;
                }
                Module1.xp(p);
            }
            catch (System.Exception t)
            {
                if (s)
                {
                    Module1.Cleanup(p, t);
                }
                // Reports the message p holds at this point: the generic one, unless a later
                // SetErrorMessage replaced it.
                Module1.ThrowModuleLoadException(Module1.GetErrorMessage((da*)p), t);
            }
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe string GetErrorMessage(da* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            return (string)handle.Target;
        }

        [System.Diagnostics.DebuggerStepThroughAttribute]
        [System.Security.SecurityCriticalAttribute]
        internal static unsafe da* SetErrorMessage(da* p, string message)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Target = message;
            return p;
        }

        [System.Security.SecurityCriticalAttribute]
        [System.Diagnostics.DebuggerStepThroughAttribute]
        internal static unsafe void FreeMessageHandle(da* p)
        {
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)p));
            handle.Free();
            *(long*)p = 0L;
        }

        [System.Diagnostics.DebuggerStepThrough]
        [System.Security.SecuritySafeCriticalAttribute]
        internal static unsafe da* AllocMessageHandle(da* p)
        {
            System.IntPtr s = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(null));
            *(void**)p = s.ToPointer();
            return p;
        }

        [System.Diagnostics.DebuggerStepThrough]
        internal static System.ModuleHandle GetThisModuleHandle()
        {
            return typeof(ThisModule).Module.ModuleHandle;
        }

        [System.Security.SecurityCriticalAttribute]
        internal static unsafe delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
        {
            System.IntPtr p;
            System.ModuleHandle s = Module1.GetThisModuleHandle();
            System.RuntimeMethodHandle t = s.ResolveMethodHandle((int)(nint)methodToken);
            p = t.GetFunctionPointer();
            return (delegate*<void*>)p.ToPointer();
        }
    }
}
#pragma warning restore 809
