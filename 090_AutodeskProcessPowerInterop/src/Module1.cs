/*
 * Bridges managed code and a native plant-design SDK by declaring native entry points (data-links
 * managers, spec managers, string arrays, nominal diameters, reactors, heap and C runtime helpers)
 * and supplying the managed side of reactor and listener callbacks, most of which take no action.
 * Small helpers do bounded copies, case-insensitive character comparison, size labels and
 * class-name collection, and forward P&ID-to-3D data copies to the managed mapping. The rest
 * manages module lifetime: LanguageSupportConstruct allocates a GCHandle that holds the current
 * failure message, Initialize increments the counter hn, and Cleanup or DomainUnload decrements it
 * and runs extra teardown once it reaches zero. A reference-counted lock object guards creation of
 * the exit-callback lists, which live in unmanaged memory and are stored as encoded pointers.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Validation;
using CrtImplementationDetails;

internal partial class Module1 {
    
    // --- Global Variables ---
    [FixedAddressValueType] internal static int domainUninitialized;
    /// <summary>
    /// Progress fields track initialization phases, and the Reset methods below return each one to
    /// Progress.NotStarted. FixedAddressValueType keeps each static at a single address within the
    /// app domain, so native code can hold pointers to these fields.
    /// </summary>
    [FixedAddressValueType] internal static Progress initializedVtables;
    [FixedAddressValueType] internal static Progress initializedNative;
    /// <summary>
    /// DomainUnload does no teardown unless this is nonzero; ResetDomainInitialized sets it back to
    /// 0.
    /// </summary>
    [FixedAddressValueType] internal static int domainInitialized;
    [FixedAddressValueType] internal static bool isDefaultDomain;
    [FixedAddressValueType] internal static Progress initializedPerProcess;
    [FixedAddressValueType] internal static Progress initializedPerAppDomain;
    /// <summary>
    /// End of the app-domain exit list. _initatexit_app_domain sets it equal to
    /// __onexitbegin_app_domain, and equal begin and end pointers mean the list is empty.
    /// </summary>
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value for the shared lock object, or null before one is set; GetLockHandle
    /// rebuilds a GCHandle from it.
    /// </summary>
    [FixedAddressValueType] internal static unsafe void* lockHandle;
    /// <summary>
    /// Counts outstanding AddLockRef calls; RemoveLockRef calls pd when the count falls back to 0.
    /// </summary>
    [FixedAddressValueType] internal static int lockRefCount;
    /// <summary>
    /// Capacity of the app-domain exit list in entries, not bytes: the 256 bytes allocated for it
    /// hold 32 eight-byte function pointers.
    /// </summary>
    [FixedAddressValueType] internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored in EncodePointer form, so it has to pass through
    /// DecodePointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    // --- Imports ---
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Both atexit initializers encode the freshly allocated list pointer with this before storing
    /// it, so the stored and raw forms are not interchangeable.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// MemMoveChecked and MemMoveCheckedAlt call this right after setting errno and before they
    /// return the error code.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// memmove allows the source and destination to overlap, which is why the same-buffer path of
    /// CopyElements ends here.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool DataLinksManagerCheck(AcPpDataLinksManager* p0, char* p1, char* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe _EPpDataLinksStatus DataLinksManagerFindRow(AcPpDataLinksManager* p0, int* p1, char* p2, int p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int* _errno();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* @new(ulong p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void delete(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// Entries marked MethodImplOptions.Unmanaged carry no DllImport name; each is bound directly
    /// to a native function body.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void DeleteArray(void* p0, ulong p1);

    /// <summary>
    /// The sized delete takes the object's byte count, which must match its allocation: the
    /// scalar-delete helpers below pass 24 for a string array and 48 for an AcString.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void delete(void* p0, ulong p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void ProjectReactorConstruct(AcPpProjectReactor* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void ProjectReactorDestruct(AcPpProjectReactor* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpFormatField* FormatFieldConstruct(AcPpFormatField* p0, AcPpFormatField* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpFormatField* FormatFieldAssign(AcPpFormatField* p0, AcPpFormatField* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void CommonRelationshipAssign(AcPpCommonRelationship* p0, AcPpCommonRelationship* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void NominalDiameterAssign(AcPp3dNominalDiameter* p0, AcPp3dNominalDiameter* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpFormatField* FormatFieldConstruct(AcPpFormatField* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpCommonRelationship* CommonRelationshipConstruct(AcPpCommonRelationship* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool PortCheckName(AcPp3dPort* p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void PortDestruct(AcPp3dPort* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPp3dPort* PortConstruct(AcPp3dPort* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcDbObjectId* StyleGetObjectId(AcPpStyle* p0, AcDbObjectId* p1);

    /// <summary>
    /// Failures come back as an ErrorStatus rather than an exception, so the caller has to check
    /// the result.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe Acad.ErrorStatus DbObjectClose(AcDbObject* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe Acad.ErrorStatus DictionaryGetAt(AcDbDictionary* p0, char* p1, AcDbObjectId* p2);

    /// <summary>
    /// The dictionary is written through the second pointer, and the outcome is reported as an
    /// ErrorStatus.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe Acad.ErrorStatus GetNamedObjectsDictionary(AcDbDatabase** p0, AcDbDictionary** p1, AcDb.OpenMode p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPnIDServices* GetPnIDServices();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcString* AcStringConstruct(AcString* p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcString* DataLinksManagerGetString(AcString* p0, AcPpDataLinksManager* p1, char* p2, AcDbDatabase* p3);

    /// <summary>
    /// The manager is returned through the double pointer, and the return value carries only the
    /// _EPpDataLinksStatus.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe _EPpDataLinksStatus GetDataLinksManager(char* p0, AcPpDataLinksManager** p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool TestName1(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool TestName2(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool TestName3(char* p0);

    /// <summary>
    /// CompareCharsIgnoreCase calls this only for values above 127; ASCII letters are folded inline
    /// without a native call.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern ushort towlower(ushort p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void FormatFieldDestruct(AcPpFormatField* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe Acad.ErrorStatus AssignName(al* p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpStringArray* SpecManagerQueryPrimary(AcPp3dSpecManager* p0, char* p1, char* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpStringArray* SpecManagerQuerySecondary(AcPp3dSpecManager* p0, char* p1, char* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool AcPpInsertPIDPipeToModel();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void acedPostCommandPrompt();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AcPpInsertPIDFittingToModel(char* p0, char* p1, char* p2, char* p3, char* p4, char* p5, char* p6, char* p7, AcPpStringArray* p8, AcPpStringArray* p9);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool InsertPipeGuidToModel(char* p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool RoutingStateCheck1();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AcPpInsertPartWithGuidWhileRouting(char* p0, char* p1, char* p2, int p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AcPpInsertPipeWithGuidWhileRouting(char* p0, char* p1, char* p2, int p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool AcPpInsertPIDFittingWhileRouting(char* p0, char* p1, char* p2, char* p3, char* p4, char* p5, int p6, char* p7, AcPpStringArray* p8, AcPpStringArray* p9);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool RoutingStateCheck2();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe char* NominalDiameterFormat(AcPp3dNominalDiameter* p0, char* p1, int p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void NominalDiameterSetUnits(AcPp3dNominalDiameter* p0, char* p1);

    /// <summary>
    /// The C runtime returns 0.0 when no leading number can be parsed from the wide string.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe double _wtof(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void NominalDiameterSetValue(AcPp3dNominalDiameter* p0, double p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void NominalDiameterDestruct(AcPp3dNominalDiameter* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPp3dNominalDiameter* NominalDiameterConstruct(AcPp3dNominalDiameter* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int CommonRelationshipGetId1(AcPpCommonRelationship* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe char* CommonRelationshipGetValue(AcPpCommonRelationship* p0, char* p1, AcString* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int CommonRelationshipGetId2(AcPpCommonRelationship* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void CommonRelationshipDestruct(AcPpCommonRelationship* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPpCommonRelationship* CommonRelationshipConstruct(AcPpCommonRelationship* p0, AcPpCommonRelationship* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void ResourceInstanceDestruct(AcRxResourceInstance* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcRxResourceInstance* ResourceInstanceConstruct(AcRxResourceInstance* p0, void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool LoadResourceString(AcString* p0, AcRxResourceInstance* p1, uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void DataLinksAddListener(AcPpDataLinksManager* p0, AcPpDataLinkOperationListener* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void DataLinksRemoveListener(AcPpDataLinksManager* p0, AcPpDataLinkOperationListener* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcDbObjectId* DbObjectGetId(AcDbObject* p0, AcDbObjectId* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPp3dAppServices* AcPp3dGetAppServices();

    /// <summary>
    /// AcStringScalarDelete releases through acHeapFree with a null heap argument when bit 4 of its
    /// flags is clear.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* acHeapAlloc(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void StringArrayDestruct(AcPpStringArray* p0);

    /// <summary>
    /// Constructs a string array in memory supplied by the caller; StringArrayScalarDelete treats
    /// such an object as 24 bytes long.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe AcPpStringArray* StringArrayConstruct(AcPpStringArray* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe AcPpStringArray* StringArraySetAt(AcPpStringArray* p0, int p1, char* p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool StringArrayFind(AcPpStringArray* p0, char* p1, int* p2, int p3, [MarshalAs(UnmanagedType.U1)] bool p4);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcApDocManager* acDocManagerPtr();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void acHeapFree(void* p0, void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void NativeVoidCall1();

    /// <summary>
    /// Takes the address of the pointer rather than the pointer itself; acutDelString adapts char
    /// buffers to this form.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void acutDelBuffer(void** p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe Acad.ErrorStatus GetPropertyText(char* p0, char** p1, int p2, AcPpDataLinksManager* p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcString* AcStringConstruct(AcString* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcString* DataLinksManagerGetString(AcString* p0, AcPpDataLinksManager* p1, int p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void NativeVoidCall2();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcRxClass* acrxFindAcRxClass(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPp3dPartSizeProperties* GetPartSizeProperties(AcPp3dDataLinksManager* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe AcPp3dDataLinksManager* Get3dDataLinksManager(AcPpDataLinksManager* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int _wtol(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe char* CommonRelationshipGetName(AcPpCommonRelationship* p0, AcString* p1);

    /// <summary>
    /// Case-insensitive wide-string comparison that returns a negative, zero or positive value.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int _wcsicmp(char* p0, char* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe int InitCriticalSection(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void AtlComModuleTerm(CAtlComModule* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void free(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _cexit();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void Sleep(uint p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void __security_init_cookie();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void _Init_thread_wait_v2();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern void _Init_thread_lock();

    // --- Methods ---

    internal static unsafe void ListenerOnObjectAction(AcPpDataLinkOperationListener* e, _EPpDataLinksAction a, AcPpObjectId* oid, int* rowId) { }

    /// <summary>
    /// The listener callbacks from here through ListenerOnObjectRow ignore all of their arguments.
    /// Only ListenerOnAuditionEvent returns a value, and it returns true without inspecting
    /// anything.
    /// </summary>
    internal static unsafe void ListenerOnRelationshipAction(AcPpDataLinkOperationListener* e, _EPpDataLinksAction a, AcPpCommonRelationship* rel) { }

    internal static unsafe void ListenerOnTagRegistryAction(AcPpDataLinkOperationListener* e, _EPpTagRegistryAction a, char* registyrname, char* tablename, char* columnname, int* rowid, char* tagvalue, char** candidatevalue, bool* bCancel, bool* bHandled) { }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ListenerOnAuditionEvent(AcPpDataLinkOperationListener* e, _EPpAuditionEvent a, int* rowId, char* tag) { return true; }

    internal static unsafe void ListenerOnDrawingEvent(AcPpDataLinkOperationListener* e, _EPpDrawingEvent a, int dwgId, k* rowIds) { }

    internal static unsafe void ListenerOnMerge(AcPpDataLinkOperationListener* a, void* mergeData) { }

    internal static unsafe void ListenerOnOperationDone(AcPpDataLinkOperationListener* a) { }

    internal static unsafe void ListenerOnError(AcPpDataLinkOperationListener* a, int errorCode, AcString* msg, void* exceptionData) { }

    internal static unsafe void ListenerOnObjectRow(AcPpDataLinkOperationListener* a, AcPpObjectId* oid, int* rowId) { }

    /// <summary>
    /// Relationship actions that reach the interop data-links reactor are accepted and ignored.
    /// </summary>
    internal static unsafe void DLReactorOnRelationshipAction(PnP3dInteropDLReactor* e, _EPpDataLinksAction a, AcPpCommonRelationship* rel) { }

    /// <summary>
    /// Copies nCount ints into a buffer of nBufLen ints, converting both counts to bytes at four
    /// bytes per int. For example, nBufLen 10 and nCount 3 give a 40-byte destination and a 12-byte
    /// copy. A count of zero or less copies nothing, so a negative count never reaches the byte
    /// conversion. When bSameBuffer is true the checked move is used, which tolerates overlap;
    /// otherwise js receives the same four arguments.
    /// </summary>
    internal static unsafe void CopyElements(int* pDest, int nBufLen, int* pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer) {
        if (nCount > 0) {
            if (bSameBuffer) {
                MemMoveChecked(pDest, (ulong)nBufLen * 4, pSource, (ulong)nCount * 4);
            } else {
                js(pDest, (ulong)nBufLen * 4, pSource, (ulong)nCount * 4);
            }
        }
    }

    /// <summary>
    /// Performs a bounded memmove. It returns 0 on success and when there is nothing to copy; on
    /// failure it sets errno, reports an invalid parameter and returns that same code. The
    /// zero-size check comes first, so null pointers are accepted when _SourceSize is 0. For
    /// example, a destination size of 8 with a source size of 12 fails the size check and returns
    /// 34 without touching either buffer.
    /// </summary>
    internal static unsafe int MemMoveChecked(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        if (_SourceSize == 0) {
            return 0;
        } else if (_Destination == null) {
            *_errno() = 22;
            // 22 is the C runtime's EINVAL, so a null pointer with a nonzero size counts as an
            // argument error.
            _invalid_parameter_noinfo();
            return 22;
        } else if (_Source == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        } else if (_DestinationSize < _SourceSize) {
            *_errno() = 34;
            // 34 is the C runtime's ERANGE: the copy would run past the destination, so nothing is
            // moved.
            _invalid_parameter_noinfo();
            return 34;
        } else {
            // Both pointers and the size have already been validated, so all _SourceSize bytes are
            // moved, and memmove handles any overlap.
            memmove(_Destination, _Source, _SourceSize);
            return 0;
        }
    }

    /// <summary>
    /// The project reactor callbacks from here take no action. The two property hooks return false
    /// and never write through their value pointers.
    /// </summary>
    internal static unsafe void ProjectReactorOnBegin(AcPpProjectReactor* a) { }

    internal static unsafe void ProjectReactorOnEnd(AcPpProjectReactor* a) { }

    internal static unsafe void ProjectReactorOnProjectOpening(AcPpProjectReactor* a, char* guid, char* projtype) { }

    internal static unsafe void ProjectReactorOnProjectOpened(AcPpProjectReactor* a, char* guid, char* projtype) { }

    internal static unsafe void ProjectReactorOnProjectClosing(AcPpProjectReactor* a, char* guid, char* projtype) { }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ProjectReactorOnSetPropertyValue(AcPpProjectReactor* a, char* dlmanagername, int rowid, char* category, char* propname, char* value) { return false; }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ProjectReactorOnGetPropertyValue(AcPpProjectReactor* a, char* dlmanagername, int rowid, char* category, char* propname, char** value) { return false; }

    /// <summary>
    /// Discards the current interop mapping through the managed mapping class; the reactor pointer
    /// itself is not read.
    /// </summary>
    internal static unsafe void InteropReactorUnloadMapping(PnP3dInteropProjectReactor* a) {
        Autodesk.ProcessPower.Interop.PnP3dInteropMapping.UnloadCurrentMapping();
    }

    internal static unsafe void InteropReactorNotify(PnP3dInteropProjectReactor* a) { }

    /// <summary>
    /// Destruction and construction both cast to the base project reactor, which requires
    /// PnP3dInteropProjectReactor to begin with an AcPpProjectReactor layout.
    /// </summary>
    internal static unsafe void InteropReactorDestruct(PnP3dInteropProjectReactor* a) {
        ProjectReactorDestruct((AcPpProjectReactor*)a);
    }

    internal static unsafe void InteropReactorConstruct(PnP3dInteropProjectReactor* a) {
        ProjectReactorConstruct((AcPpProjectReactor*)a);
    }

    /// <summary>
    /// A null reference throws NullReferenceException here at the check, instead of failing at a
    /// later dereference.
    /// </summary>
    internal static void ThrowIfNull(object ptr) {
        if (ptr == null) throw new NullReferenceException();
    }

    /// <summary>
    /// This command body forwards straight to the managed InternalPlaceItem routine.
    /// </summary>
    internal static void InteropPlaceItemCommand() {
        Autodesk.ProcessPower.Interop.PnP3dInterop.InternalPlaceItem();
    }

    /// <summary>
    /// Builds a size label from one entry or from two adjacent entries. For example, ["6","4"] with
    /// idx 0 gives "6x4", the same list with idx 1 gives "4", and ["6",""] gives "6". An index past
    /// the end, or an empty first entry, yields an empty string even if the following entry is set.
    /// </summary>
    internal static string MakeSize(StringCollection vals, int idx) {
        var result = string.Empty;
        if (vals.Count > idx && !string.IsNullOrEmpty(vals[idx])) {
            result = vals[idx];
            if (vals.Count > idx + 1 && !string.IsNullOrEmpty(vals[idx + 1])) {
                result += "x" + vals[idx + 1];
            }
        }
        return result;
    }

    /// <summary>
    /// Walks the tables depth-first and adds each table's name before those of its derived tables,
    /// so the starting table always comes first. A table reachable through two parents is added
    /// once per path, so the collection can contain duplicates. The ref parameter is never
    /// reassigned, so every level adds to the same collection.
    /// </summary>
    internal static void CollectClassNames(ref StringCollection classNames, PnPTable pTable, PnPDatabase pDb) {
        classNames.Add(pTable.Name);
        foreach (string currTableName in pTable.DerivedTables) {
            PnPTable currTable = pDb.Tables[currTableName];
            CollectClassNames(ref classNames, currTable, pDb);
        }
    }

    /// <summary>
    /// Deleting destructor. Bit 1 of flags decides whether the 24-byte block is freed after
    /// destruction; without it only the destructor runs. The pointer is returned either way.
    /// </summary>
    internal static unsafe void* StringArrayScalarDelete(AcPpStringArray* a, uint flags) {
        StringArrayDestruct(a);
        if ((flags & 1) != 0) {
            delete(a, 24);
        }
        return a;
    }

    /// <summary>
    /// Reads the first 8 bytes of the object as a pointer-sized value and calls lh only when that
    /// value is nonzero, so an empty holder is left alone.
    /// </summary>
    internal static unsafe void ReleaseIfSet1(am* a) {
        if (*(long*)a != 0) {
            lh((ao*)a);
        }
    }

    /// <summary>
    /// Uses the same zero test as ReleaseIfSet1 but calls li.
    /// </summary>
    internal static unsafe void ReleaseIfSet2(an* a) {
        if (*(long*)a != 0) {
            li((ap*)a);
        }
    }

    /// <summary>
    /// Runs md first, then frees memory only when bit 1 of flags is set. Bit 4 chooses how: when it
    /// is clear, acHeapFree is called with a null heap; when it is set, a sized delete of 48 bytes
    /// is used. For example, flags 1 frees through acHeapFree, flags 5 frees through delete, and
    /// flags 4 or 0 only run md. The pointer is returned in every case.
    /// </summary>
    internal static unsafe void* AcStringScalarDelete(AcString* a, uint flags) {
        md(a);
        if ((flags & 1) != 0) {
            if ((flags & 4) == 0) {
                // This null check applies only to the acHeapFree path.
                if (a != null) {
                    acHeapFree(null, a);
                }
            } else {
                delete(a, 48);
            }
        }
        return a;
    }

    /// <summary>
    /// Uses the same byte conversion and count guard as CopyElements, but routes the copy to
    /// MemMoveCheckedAlt or lp.
    /// </summary>
    internal static unsafe void CopyElementsAlt(int* pDest, int nBufLen, int* pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer) {
        if (nCount > 0) {
            if (bSameBuffer) {
                MemMoveCheckedAlt(pDest, (ulong)nBufLen * 4, pSource, (ulong)nCount * 4);
            } else {
                lp(pDest, (ulong)nBufLen * 4, pSource, (ulong)nCount * 4);
            }
        }
    }

    /// <summary>
    /// Validates in the same order and returns the same error codes as MemMoveChecked.
    /// </summary>
    internal static unsafe int MemMoveCheckedAlt(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        if (_SourceSize == 0) {
            return 0;
        } else if (_Destination == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        } else if (_Source == null) {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        } else if (_DestinationSize < _SourceSize) {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        } else {
            memmove(_Destination, _Source, _SourceSize);
            return 0;
        }
    }

    /// <summary>
    /// Returns the difference of the two folded characters, so the sign orders them the way a
    /// strcmp-style comparer does. The unsigned subtraction folds the range test into one
    /// comparison: 'A' (65) through 'Z' (90) give 0 to 25, while any value below 65 wraps to a huge
    /// number and fails the test. For example, 'A' becomes 97, so comparing 'A' with 'b' (98)
    /// returns -1.
    /// </summary>
    internal static int CompareCharsIgnoreCase(uint left, uint right) {
        var leftChar = left;
        if (left - 65 <= 25) {
            leftChar = left + 32;
        } else if (left > 127) {
            leftChar = (uint)towlower((ushort)left);
        }
        var rightChar = right;
        if (right - 65 <= 25) {
            rightChar = right + 32;
        } else if (right > 127) {
            rightChar = (uint)towlower((ushort)right);
        }
        // Every folded value fits in 16 bits, so casting the unsigned difference to int gives the
        // correct signed result.
        return (int)(leftChar - rightChar);
    }

    /// <summary>
    /// new string(char*) reads up to the first null character, and a null pointer yields an empty
    /// string.
    /// </summary>
    internal static unsafe string WcharToString(char* value) {
        return new string(value);
    }

    /// <summary>
    /// Calls md only and frees nothing; AcStringScalarDelete adds the release step on top of this.
    /// </summary>
    internal static unsafe void AcStringDestruct(AcString* a) {
        md(a);
    }

    internal static void ThrowIfNull2(object ptr) {
        if (ptr == null) throw new NullReferenceException();
    }

    [SecuritySafeCritical]
    internal static unsafe string GetHandleString(at* a) {
        // The first 8 bytes of the holder store the GCHandle as a raw integer, and the cast
        // rebuilds the handle from it. The target is cast to string, so a non-string target throws
        // InvalidCastException, while a null target returns null.
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeHandle(at* a) {
        // Frees the handle and then zeroes the stored value. After this, GetHandleString and
        // SetHandleString must not be called on the same holder.
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(long*)a = 0;
    }

    internal static unsafe void acutDelString(char** pString) {
        acutDelBuffer((void**)pString);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CopyPidDataTo3d(AcPp3dInteropServicesImp* a, int pidRowId, int modelRowId) {
        // Returns false without copying when no mapping is loaded. The routing notification runs
        // only after a successful copy while pipe routing is active, and it receives modelRowId,
        // not pidRowId.
        var mapping = Autodesk.ProcessPower.Interop.PnP3dInteropMapping.GetInteropMapping();
        if (mapping == null) return false;
        var result = mapping.CopyPIDDataTo3d(pidRowId, modelRowId, false);
        if (result && Autodesk.ProcessPower.Interop.PnP3dInterop.IsPipeRoutingActive()) {
            Autodesk.ProcessPower.Interop.PnP3dInterop.PartPlacedWhileRouting(modelRowId);
        }
        return result;
    }

    internal static void ThrowIfNull3(object ptr) {
        if (ptr == null) throw new NullReferenceException();
    }

    internal static void ThrowIfNull4(object ptr) {
        if (ptr == null) throw new NullReferenceException();
    }

    internal static void ThrowIfNull5(object ptr) {
        if (ptr == null) throw new NullReferenceException();
    }

    internal static unsafe void RegisterExitHandler() {
        _atexit_m(&nm);
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException) {
        // Keeps both the original load failure and the exception raised while cleaning up after
        // it, so neither is lost.
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// InitializeUninitializer registers DomainUnload through this method.
    /// </summary>
    internal static void AddUnloadHandler(EventHandler handler) {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        // Reasons 0 and 1 are DLL_PROCESS_DETACH and DLL_PROCESS_ATTACH. During either one the
        // method returns false, and every other reason returns true.
        var state = __scrt_native_dllmain_reason;
        switch (state) {
            case 0:
            case 1:
                return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static unsafe int DoNothing(void* cookie) {
        // Ignores cookie and always returns 0.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeInitialization() {
        // && binds more tightly than ||, so this reads as (nu() and not hm) or (nv() and not hs
        // and native startup still uninitialized).
        return nu() && !hm || nv() && !hs && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized() {
        return hk;
    }

    /// <summary>
    /// Each Reset method returns a single field to its starting value: zero, false or NotStarted.
    /// </summary>
    internal static void ResetDomainInitialized() {
        domainInitialized = 0;
    }

    internal static void ResetDomainUninitialized() {
        domainUninitialized = 0;
    }

    internal static void ResetIsDefaultDomain() {
        isDefaultDomain = false;
    }

    internal static void ResetInitializedPerProcess() {
        initializedPerProcess = Progress.NotStarted;
    }

    internal static void ResetInitializedVtables() {
        initializedVtables = Progress.NotStarted;
    }

    internal static void ResetInitializedPerAppDomain() {
        initializedPerAppDomain = Progress.NotStarted;
    }

    internal static void ResetInitializedNative() {
        initializedNative = Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* a) {
        // The stored text replaces the previous message, so a ModuleLoadException built later from
        // GetHandleString names this phase.
        SetHandleString((at*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ny();
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(LanguageSupport* a) {
        // Replaces the stored failure text first, then registers DomainUnload for the unload
        // events.
        SetHandleString((at*)a, "The C++ module failed to load during registration for the unload events.\n");
        AddUnloadHandler(new EventHandler(DomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallbacks() {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int UninitializeDefaultDomain(void* cookie) {
        // Runs the exit callbacks, then clears hm. Native teardown through _cexit happens only
        // when hp was set; it also returns the startup state to uninitialized, so the native
        // clause of NeedsNativeInitialization can hold again once hs is cleared below.
        _exit_callback();
        hm = false;
        if (hp)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            hp = false;
        }
        hs = false;
        return 0;
    }

    [PrePrepareMethod, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SecurityCritical]
    internal static void DomainUnload(object source, EventArgs arguments) {
        // Teardown happens only when domainInitialized is nonzero, and Interlocked.Exchange lets
        // just the first unload caller through even if the event fires more than once. The
        // decrement undoes the increment made in Initialize; when the counter reaches 0, oq runs
        // after the app-exit callbacks.
        if (domainInitialized != 0 && Interlocked.Exchange(ref domainUninitialized, 1) == 0) {
            bool isFinalCleanup = Interlocked.Decrement(ref hn) == 0;
            RunAppExitCallbacks();
            if (isFinalCleanup) {
                oq();
            }
        }
    }

    [SecurityCritical, DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Cleanup(LanguageSupport* a, Exception innerException) {
        try {
            // Follows the unload path: drop the count taken in Initialize, run the app-exit
            // callbacks, and run oq if the count reached zero.
            bool isFinalCleanup = Interlocked.Decrement(ref hn) == 0;
            RunAppExitCallbacks();
            if (isFinalCleanup) {
                oq();
            }
        } catch (Exception ex) {
            // Any failure during cleanup is rethrown with the original load exception attached.
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    [SecurityCritical]
    internal static unsafe LanguageSupport* LanguageSupportConstruct(LanguageSupport* a) {
        // Allocates the handle that holds the failure text. This must happen before any
        // SetHandleString or GetHandleString call on the same object.
        AllocHandle((at*)a);
        return a;
    }

    [SecurityCritical]
    internal static unsafe void LanguageSupportDestruct(LanguageSupport* a) {
        // Frees the message handle, after which the object can no longer carry a message.
        FreeHandle((at*)a);
    }

    [SecurityCritical, DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Initialize(LanguageSupport* a) {
        // Records whether the counter was incremented, so Cleanup decrements only what was
        // actually added.
        bool registered = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetHandleString((at*)a, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with a finally, inside a constrained region, makes the increment and
            // the flag update run together without being split by a thread abort.
            try {
            } finally {
                Interlocked.Increment(ref hn);
                registered = true;
            }
            // Any exception from om reaches the catch below with the counter already incremented
            // and registered set.
            om(a);
        } catch (Exception ex) {
            if (registered) {
                Cleanup(a, ex);
            }
            // The message is whichever text was stored last, so a step that replaced it reports
            // its own phase.
            ThrowModuleLoadException(GetHandleString((at*)a), ex);
        }
    }

    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe at* SetHandleString(at* a, string t) {
        // Reuses the handle created in AllocHandle and only changes its target, so no new handle
        // is allocated for each message.
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return a;
    }

    [SecuritySafeCritical, DebuggerStepThrough]
    internal static unsafe at* AllocHandle(at* a) {
        // Allocates a normal GCHandle with a null target now, to be filled later, and writes its
        // integer value into the first 8 bytes of the holder.
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)(void*)intPtr;
        return a;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle() {
        // Returns the boxed GCHandle, or null when no lock handle has been stored.
        if (lockHandle != null) {
            IntPtr intPtr = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void SetLockHandle(object value) {
        lockHandle = (void*)0;
        pb(value);
    }

    [SecurityCritical, DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockHandleSet() {
        // A lock exists when pc returns a non-null object, and EnterLock and ExitLock use that
        // same object as the monitor.
        return pc() != null;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static void AddLockRef() {
        // The first reference creates the lock object and resets the count, so after that call
        // lockRefCount is 1. For example, three AddLockRef calls followed by three RemoveLockRef
        // calls bring the count back to 0 and run pd.
        if (!IsLockHandleSet()) {
            SetLockHandle(new object());
            lockRefCount = 0;
        }
        lockRefCount = lockRefCount + 1;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static void RemoveLockRef() {
        lockRefCount = lockRefCount + -1;
        if (lockRefCount == 0) {
            pd();
        }
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static void EnterLock() {
        // Monitor needs each Enter to be matched by an Exit on the same thread, so EnterLock and
        // ExitLock have to be paired there.
        Monitor.Enter(pc());
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static void ExitLock() {
        Monitor.Exit(pc());
    }

    [SecurityCritical, DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        // Enters only when a lock object exists. The return value tells the caller whether a
        // matching TryExitLock is needed.
        if (IsLockHandleSet()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [SecurityCritical, DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockHandleSet()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    [SecurityCritical, DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AcquireLockRef() {
        // Returns whether a lock object exists after the reference is added; both atexit
        // initializers go ahead only when this is true.
        AddLockRef();
        return IsLockHandleSet();
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static void ReleaseLockRef() {
        RemoveLockRef();
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        bool flag = true;
        int initialized = 0;
        if (AcquireLockRef() == flag) {
            // The 256 bytes of unmanaged memory hold 32 eight-byte function pointers, which is the
            // capacity stored in ih. The list pointer is kept in encoded form, and ik starts equal
            // to ig, so the list begins empty. Returns 1 only when a lock reference was obtained;
            // otherwise nothing is allocated and 0 is returned.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            ig = (delegate*<void>*)(void*)EncodePointer((void*)intPtr);
            ik = ig;
            ih = 32;
            initialized = 1;
        }
        return initialized;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        bool e = true;
        if (AcquireLockRef() == e) {
            // Uses the same layout as _initatexit_m: 256 bytes, capacity 32, and begin equal to
            // end. The return value is 1 on both paths.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)(void*)EncodePointer((void*)intPtr);
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() {
        // typeof(ThisModule) ties the lookup to the module that contains this code, not to the
        // assembly that calls it.
        return typeof(ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        // The incoming value is treated as a metadata token. Its low 32 bits are resolved against
        // this module, and the native entry point of the resolved method is returned as a function
        // pointer.
        IntPtr value = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)(void*)value;
    }
}
