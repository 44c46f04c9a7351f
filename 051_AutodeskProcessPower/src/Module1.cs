/*
 * Emulates a native heap in managed code. New allocates zeroed unmanaged memory for a struct and
 * records its AcRxClass in s_classOf. GetClass creates each class once, taking its parent from the
 * base type of the wrapper type whose WrapperAttribute names it, which is the chain IsDerivedFrom
 * walks. Object ids cross over as a GCHandle to the Database plus a handle value, and the id and
 * point arrays grow by doubling. The short-named functions read or set fields of the native
 * structs, returning ErrorStatus codes for rejected input. Each dictionary is guarded by a lock on
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;

/// <summary>
/// The native functions behind the P&amp;ID object wrappers, each over the object's own native memory, and the native
/// heap: objects are allocated zeroed and remember their native class, as a native object knows its class.
/// </summary>
internal static unsafe class Module1
{
    /// <summary>
    /// Maps each object made by New or CloneStyle to its class pointer. delete removes the entry,
    /// and ClassOf returns null for any pointer not found here.
    /// </summary>
    private static readonly Dictionary<IntPtr, IntPtr> s_classOf = new Dictionary<IntPtr, IntPtr>();
    /// <summary>
    /// One class per name, created on first use by GetClass and never freed, so class pointers stay
    /// valid for the life of the process.
    /// </summary>
    private static readonly Dictionary<string, IntPtr> s_classes = new Dictionary<string, IntPtr>();
    /// <summary>
    /// One GCHandle per Database, allocated on first conversion in ToNativeId and never released,
    /// which also keeps each such Database reachable.
    /// </summary>
    private static readonly Dictionary<Database, IntPtr> s_databases = new Dictionary<Database, IntPtr>();

    // ---- native heap and classes

    /// <summary>A new zeroed native object of the named native class.</summary>
    internal static T* New<T>(string className) where T : unmanaged
    {
        // The byte size of T sets both the allocation and the size recorded on the class below.
        IntPtr memory = Marshal.AllocHGlobal(sizeof(T));
        // AllocHGlobal does not clear memory, so every byte is zeroed here to give each field its
        // default value.
        for (int i = 0; i < sizeof(T); i++)
            ((byte*)memory)[i] = 0;
        AcRxClass* pClass = GetClass(className);
        // Each New overwrites the size stored on the shared class, and CloneStyle copies exactly
        // that many bytes. A class name therefore has to be used with one struct type only.
        pClass->Size = sizeof(T);
        lock (s_classOf)
            s_classOf[memory] = (IntPtr)pClass;
        return (T*)memory;
    }

    /// <summary>A copy of a style (any style class), with its own copies of the style's strings.</summary>
    internal static AcPpStyle* CloneStyle(AcPpStyle* source)
    {
        // The source must have come from New or CloneStyle, because its class entry supplies the
        // number of bytes to copy.
        AcRxClass* pClass = ClassOf(source);
        IntPtr memory = Marshal.AllocHGlobal(pClass->Size);
        Buffer.MemoryCopy(source, (void*)memory, pClass->Size, pClass->Size);
        // The clone gets its own class entry, so ClassOf and IsKindOf treat it like any object
        // made by New.
        lock (s_classOf)
            s_classOf[memory] = (IntPtr)pClass;
        var style = (AcPpStyle*)memory;
        // After the byte copy, the string pointers still refer to the source's strings. Each is
        // replaced with a fresh native copy so the two styles never share string memory. new
        // string(char*) turns a null pointer into an empty string, so a null field in the source
        // becomes an empty string in the clone.
        style->Name = NewString(new string(source->Name));
        style->ClassName = NewString(new string(source->ClassName));
        style->Description = NewString(new string(source->Description));
        style->SymbolName = NewString(new string(source->SymbolName));
        style->SymbolPath = NewString(new string(source->SymbolPath));
        return style;
    }

    /// <summary>
    /// Frees only the object's own block and forgets its class, without touching the strings or
    /// arrays it points to. The size argument is not used.
    /// </summary>
    internal static void delete(void* obj, ulong size)
    {
        lock (s_classOf)
            s_classOf.Remove((IntPtr)obj);
        Marshal.FreeHGlobal((IntPtr)obj);
    }

    /// <summary>The native class of a name; its parent is the class its wrapper's base class wraps.</summary>
    internal static AcRxClass* GetClass(string name)
    {
        lock (s_classes)
        {
            // The new entry is stored before the parent is resolved, and the recursive GetClass
            // for the parent re-enters the same lock, since Monitor locks are re-entrant.
            if (!s_classes.TryGetValue(name, out IntPtr pClass))
            {
                pClass = Marshal.AllocHGlobal(sizeof(AcRxClass));
                s_classes[name] = pClass;
                Type wrapper = WrapperOf(name);
                // Only an attribute declared on the base type itself counts (inherit false). With
                // no wrapper, no base type, or a base type without the attribute, the class has no
                // parent and is a root.
                string parentName = wrapper?.BaseType?.GetCustomAttribute<WrapperAttribute>(false)?.Name;
                ((AcRxClass*)pClass)->Size = 0;
                ((AcRxClass*)pClass)->Name = Marshal.StringToHGlobalUni(name);
                ((AcRxClass*)pClass)->Parent = parentName == null ? null : GetClass(parentName);
            }
            return (AcRxClass*)pClass;
        }
    }

    /// <summary>
    /// Scans every type in this assembly on each call and returns the first one whose own
    /// WrapperAttribute carries this name, or null when none does.
    /// </summary>
    internal static Type WrapperOf(string className)
    {
        foreach (Type type in typeof(Module1).Assembly.GetTypes())
            if (type.GetCustomAttribute<WrapperAttribute>(false)?.Name == className)
                return type;
        return null;
    }

    /// <summary>The native class of a native object (null for memory the native side did not make).</summary>
    internal static AcRxClass* ClassOf(void* obj)
    {
        lock (s_classOf)
            return s_classOf.TryGetValue((IntPtr)obj, out IntPtr pClass) ? (AcRxClass*)pClass : null;
    }

    /// <summary>
    /// Walks the Parent links upward from pClass. It returns true when pBase is pClass itself or
    /// any ancestor, and false when pClass is null.
    /// </summary>
    internal static bool IsDerivedFrom(AcRxClass* pClass, AcRxClass* pBase)
    {
        for (; pClass != null; pClass = pClass->Parent)
            if (pClass == pBase)
                return true;
        return false;
    }

    /// <summary>
    /// A null id is never of any kind. Other objects are checked by their native pointer against
    /// the class table.
    /// </summary>
    internal static bool IsKindOf(ObjectId id, AcRxClass* pClass)
    {
        if (id.IsNull)
            return false;
        using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
        {
            // The third argument opens the object even when it is erased. A pointer unknown to
            // s_classOf gives a null class, so IsDerivedFrom returns false.
            DBObject obj = tr.GetObject(id, OpenMode.ForRead, true);
            return IsDerivedFrom(ClassOf(obj.UnmanagedObject.ToPointer()), pClass);
        }
    }

    // ---- managers over a project's data links

    /// <summary>A new manager holding (a handle of) the data links manager, or none.</summary>
    internal static T* NewManager<T>(string className, Autodesk.ProcessPower.DataLinks.DataLinksManager dataLinksManager) where T : unmanaged
    {
        // The handle is written into the first pointer-sized slot of T, so T must begin with an
        // IntPtr field. The normal GCHandle keeps the manager alive until FreeHandle releases it.
        T* manager = New<T>(className);
        *(IntPtr*)manager = dataLinksManager == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(dataLinksManager));
        return manager;
    }

    /// <summary>
    /// Reverses NewManager's slot: zero gives null, and any other value must be a handle that is
    /// still allocated.
    /// </summary>
    internal static Autodesk.ProcessPower.DataLinks.DataLinksManager DataLinksManagerOf(IntPtr handle) =>
        handle == IntPtr.Zero ? null : (Autodesk.ProcessPower.DataLinks.DataLinksManager)GCHandle.FromIntPtr(handle).Target;

    /// <summary>
    /// A zero handle is skipped. Freeing the same handle twice is not guarded.
    /// </summary>
    internal static void FreeHandle(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
            GCHandle.FromIntPtr(handle).Free();
    }

    // ---- ids and arrays

    internal static AcDbObjectId ToNativeId(ObjectId id)
    {
        // A null id maps to the default struct, so no Database handle is created for it.
        if (id.IsNull)
            return default;
        lock (s_databases)
        {
            if (!s_databases.TryGetValue(id.Database, out IntPtr database))
                s_databases[id.Database] = database = GCHandle.ToIntPtr(GCHandle.Alloc(id.Database));
            // Each Database always gets the same handle pointer, which lets Contains and Remove
            // test identity by comparing the pointer and the handle value.
            return new AcDbObjectId { Database = database, Handle = id.Handle.Value };
        }
    }

    internal static ObjectId ToObjectId(AcDbObjectId id)
    {
        if (id.isNull())
            return ObjectId.Null;
        var database = (Database)GCHandle.FromIntPtr(id.Database).Target;
        // Returns ObjectId.Null when the handle no longer resolves in that database.
        return database.TryGetObjectId(new Handle(id.Handle), out ObjectId objectId) ? objectId : ObjectId.Null;
    }

    internal static bool Contains(AcDbObjectIdArray* array, AcDbObjectId id)
    {
        // A linear search that matches on both the database pointer and the handle.
        for (int i = 0; i < array->Count; i++)
            if (array->Items[i].Database == id.Database && array->Items[i].Handle == id.Handle)
                return true;
        return false;
    }

    internal static void Append(AcDbObjectIdArray* array, AcDbObjectId id)
    {
        // When full, capacity doubles with a minimum of 4 (0, 4, 8, 16 and so on), so a run of
        // appends costs amortized constant time per element.
        if (array->Count == array->Capacity)
        {
            array->Capacity = Math.Max(4, array->Capacity * 2);
            array->Items = (AcDbObjectId*)Realloc(array->Items, array->Capacity * sizeof(AcDbObjectId));
        }
        array->Items[array->Count++] = id;
    }

    internal static bool Remove(AcDbObjectIdArray* array, AcDbObjectId id)
    {
        for (int i = 0; i < array->Count; i++)
        {
            if (array->Items[i].Database == id.Database && array->Items[i].Handle == id.Handle)
            {
                // Shifts the later items down one place to keep their order. Only the first match
                // is removed, and the memory is not shrunk.
                for (int j = i + 1; j < array->Count; j++)
                    array->Items[j - 1] = array->Items[j];
                array->Count--;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same growth rule as the id array, sized by Point3d.
    /// </summary>
    internal static void Append(AcGePoint3dArray* array, Autodesk.AutoCAD.Geometry.Point3d point)
    {
        if (array->Count == array->Capacity)
        {
            array->Capacity = Math.Max(4, array->Capacity * 2);
            array->Items = (Autodesk.AutoCAD.Geometry.Point3d*)Realloc(array->Items, array->Capacity * sizeof(Autodesk.AutoCAD.Geometry.Point3d));
        }
        array->Items[array->Count++] = point;
    }

    /// <summary>Grows (or first allocates) a native block.</summary>
    private static void* Realloc(void* block, int size) =>
        (block == null ? Marshal.AllocHGlobal(size) : Marshal.ReAllocHGlobal((IntPtr)block, (IntPtr)size)).ToPointer();

    /// <summary>A native copy of a string (null stays null).</summary>
    internal static char* NewString(string text) => text == null ? null : (char*)Marshal.StringToHGlobalUni(text);

    /// <summary>
    /// Frees the previous string before storing a new copy, so the field must hold null or memory
    /// from NewString.
    /// </summary>
    internal static void SetString(ref char* field, string text)
    {
        if (field != null)
            Marshal.FreeHGlobal((IntPtr)field);
        field = NewString(text);
    }

    // ---- assets

    internal static double apu(AcPpAsset* asset) => asset->XAxisAngle;

    /// <summary>
    /// The flags are stored as bytes. Setters write 0 or 1, and readers treat any nonzero byte as
    /// true.
    /// </summary>
    internal static bool apn(AcPpAsset* asset) => asset->IsWithSline != 0;

    internal static Acad.ErrorStatus apm(AcPpAsset* asset, bool withSline)
    {
        asset->IsWithSline = withSline ? (byte)1 : (byte)0;
        return Acad.ErrorStatus.OK;
    }

    internal static int apk(AcPpAsset* asset) => asset->Entity.CacheId;

    internal static AcPpAsset.AssetType apc(AcPpAsset* asset) => asset->Type;

    internal static void apb(AcPpAsset* asset, AcPpAsset.AssetType type) => asset->Type = type;

    internal static bool apa(AcPpAsset* asset) => asset->IsFlipped != 0;

    internal static void aoz(AcPpAsset* asset, bool flipped) => asset->IsFlipped = flipped ? (byte)1 : (byte)0;

    /// <summary>Highlights the asset itself, not the lines joined to it.</summary>
    internal static void aom(AcPpAsset* asset) => asset->Highlighted = 1;

    internal static void aol(AcPpAsset* asset) => asset->Highlighted = 0;

    /// <summary>The asset's annotation (null when it has none).</summary>
    internal static AcPpPnIDAnnotation* aoj(AcPpAsset* asset)
    {
        // A handle that no longer resolves gives a null id and so a null annotation.
        ObjectId id = ToObjectId(asset->AnnotationId);
        if (id.IsNull)
            return null;
        using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            return (AcPpPnIDAnnotation*)tr.GetObject(id, OpenMode.ForRead).UnmanagedObject;
    }

    /// <summary>
    /// A missing annotation counts as having no leader line.
    /// </summary>
    internal static bool aoi(AcPpPnIDAnnotation* annotation) => annotation != null && annotation->HasLeaderLine != 0;

    /// <summary>The segments an asset holds in one context; ContextAll has no list of its own.</summary>
    internal static AcDbObjectIdArray* LinesOf(AcPpAsset* asset, int context)
    {
        // Context codes are -1 unassigned, 0 inline, 1 start and 2 end. Any other code, including
        // ContextAll, returns null, so callers must check.
        switch (context)
        {
            case -1: return &asset->UnassignedLines;
            case 0: return &asset->InlineLines;
            case 1: return &asset->StartLines;
            case 2: return &asset->EndLines;
            default: return null;
        }
    }

    // ---- line segments and line objects

    internal static int avw(AcPpLineSegment* segment) => segment->Entity.CacheId;

    /// <summary>Removes a vertex; a segment keeps at least two.</summary>
    internal static Acad.ErrorStatus awn(AcPpLineSegment* segment, int index)
    {
        AcGePoint3dArray* vertices = &segment->Vertices;
        // Rejects an index outside the list and any removal when two or fewer vertices remain.
        // Example: with 3 vertices, removing index 1 moves vertex 2 into slot 1 and leaves 2
        // vertices, so a further removal fails.
        if (index < 0 || index >= vertices->Count || vertices->Count <= 2)
            return ErrorStatus.InvalidIndex;
        for (int i = index + 1; i < vertices->Count; i++)
            vertices->Items[i - 1] = vertices->Items[i];
        vertices->Count--;
        return Acad.ErrorStatus.OK;
    }

    /// <summary>The segment's line object of the same kind on the same vertex span (-1 when none).</summary>
    private static int FindLineObject(AcPpLineSegment* segment, AcPpLineObject* lineObject)
    {
        // Matches on kind and span index only and returns the first match. Other fields do not
        // take part in identity.
        for (int i = 0; i < segment->LineObjectCount; i++)
            if (segment->LineObjects[i].Kind == lineObject->Kind && segment->LineObjects[i].SegmentIndex == lineObject->SegmentIndex)
                return i;
        return -1;
    }

    /// <summary>Adds a copy of the line object; its vertex span must lie on the segment and hold no object of its kind.</summary>
    internal static Acad.ErrorStatus awa(AcPpLineSegment* segment, AcPpLineObject* lineObject)
    {
        // Valid spans run from 0 to the vertex count minus 2, but span 0 is always allowed.
        // Example: 4 vertices allow spans 0 to 2, while 1 vertex still allows span 0.
        if (lineObject->SegmentIndex < 0 || lineObject->SegmentIndex >= Math.Max(1, segment->Vertices.Count - 1))
            return ErrorStatus.InvalidIndex;
        if (FindLineObject(segment, lineObject) >= 0)
            return ErrorStatus.DuplicateKey;
        // Grows by exactly one element per add and stores a by-value copy of the caller's struct.
        segment->LineObjects = (AcPpLineObject*)Realloc(segment->LineObjects, (segment->LineObjectCount + 1) * sizeof(AcPpLineObject));
        segment->LineObjects[segment->LineObjectCount++] = *lineObject;
        return Acad.ErrorStatus.OK;
    }

    internal static Acad.ErrorStatus avz(AcPpLineSegment* segment, AcPpLineObject* lineObject)
    {
        int index = FindLineObject(segment, lineObject);
        if (index < 0)
            return ErrorStatus.KeyNotFound;
        // Overwrites the whole stored struct. Its kind and span already match, because they are
        // how it was found.
        segment->LineObjects[index] = *lineObject;
        return Acad.ErrorStatus.OK;
    }

    internal static Acad.ErrorStatus avy(AcPpLineSegment* segment, AcPpLineObject* lineObject)
    {
        int index = FindLineObject(segment, lineObject);
        if (index < 0)
            return ErrorStatus.KeyNotFound;
        // Closes the gap while keeping order. The block is not shrunk, so a later add reallocates
        // from the current count.
        for (int i = index + 1; i < segment->LineObjectCount; i++)
            segment->LineObjects[i - 1] = segment->LineObjects[i];
        segment->LineObjectCount--;
        return Acad.ErrorStatus.OK;
    }

    internal static int avp(AcPpLineObject* lineObject) => lineObject->SegmentIndex;

    internal static bool avg(AcPpEndlineObject* endline) => endline->LineObject.IsAsset != 0;

    internal static bool avf(AcPpEndlineObject* endline) => endline->LineObject.IsLineSegment != 0;

    internal static bool auz(AcPpInlineEntity* inline) => inline->InlineObject.LineObject.IsAsset != 0;

    internal static bool auy(AcPpInlineEntity* inline) => inline->InlineObject.LineObject.IsLineSegment != 0;

    internal static bool aur(AcPpInlineGap* gap) => gap->InlineObject.LineObject.CreateGapSymbols != 0;

    internal static Acad.ErrorStatus auq(AcPpInlineGap* gap, bool create)
    {
        gap->InlineObject.LineObject.CreateGapSymbols = create ? (byte)1 : (byte)0;
        return Acad.ErrorStatus.OK;
    }

    // ---- gaps

    internal static int asw(AcPpGap* gap) => gap->GapType;

    /// <summary>
    /// Negative values are rejected and there is no upper bound. The index and tolerance setters
    /// below follow the same rule.
    /// </summary>
    internal static Acad.ErrorStatus asv(AcPpGap* gap, int gapType)
    {
        if (gapType < 0)
            return ErrorStatus.InvalidInput;
        gap->GapType = gapType;
        return Acad.ErrorStatus.OK;
    }

    internal static int aso(AcPpGap* gap) => gap->Index;

    internal static Acad.ErrorStatus asn(AcPpGap* gap, int index)
    {
        if (index < 0)
            return ErrorStatus.InvalidIndex;
        gap->Index = index;
        return Acad.ErrorStatus.OK;
    }

    internal static double ase(AcPpGap* gap) => gap->Tolerance;

    internal static Acad.ErrorStatus asd(AcPpGap* gap, double tolerance)
    {
        if (tolerance < 0)
            return ErrorStatus.InvalidInput;
        gap->Tolerance = tolerance;
        return Acad.ErrorStatus.OK;
    }

    /// <summary>The gap's destructor: it owns no other memory.</summary>
    internal static void azp(AcPpGap* gap) => *gap = default;

    // ---- granular objects

    internal static Acad.ErrorStatus asz(AcPpGranularInfo* info)
    {
        // Counts each save call and always reports OK.
        info->Saved++;
        return Acad.ErrorStatus.OK;
    }

    internal static uint atm(AcPpGranularObject* obj) => obj->SequenceNumber;

    internal static void atl(AcPpGranularObject* obj, uint sequenceNumber) => obj->SequenceNumber = sequenceNumber;

    // ---- tag formats

    internal static char* azh(AcPpTagFormat* tagFormat) => tagFormat->ClassName;

    internal static char* azf(AcPpTagFormat* tagFormat) => tagFormat->FormatString;

    internal static char* azd(AcPpTagFormat* tagFormat) => tagFormat->Description;

    internal static uint azb(AcPpTagFormat* tagFormat) => tagFormat->FlagValue;

    /// <summary>
    /// Replaces all the flag bits at once rather than combining them with the old value.
    /// </summary>
    internal static Acad.ErrorStatus aza(AcPpTagFormat* tagFormat, uint flags)
    {
        tagFormat->FlagValue = flags;
        return Acad.ErrorStatus.OK;
    }

    // ---- styles

    /// <summary>Copies a style's settings; the style keeps its own name.</summary>
    private static void AssignStyle(AcPpStyle* style, AcPpStyle* source)
    {
        // Name, SymbolName and SymbolPath are left untouched. ClassName and Description are freed
        // and replaced with copies, while Scale and the block record id are copied by value.
        SetString(ref style->ClassName, new string(source->ClassName));
        SetString(ref style->Description, new string(source->Description));
        style->Scale = source->Scale;
        style->BlockTableRecord = source->BlockTableRecord;
    }

    /// <summary>Copies the settings a style of any class shares (AcPpStyle's own).</summary>
    internal static void AssignBaseStyle(AcPpStyle* style, AcPpStyle* source) => AssignStyle(style, source);

    /// <summary>
    /// Copies the shared style settings first, then every asset-specific field.
    /// </summary>
    internal static void aym(AcPpAssetStyle* style, AcPpAssetStyle* source)
    {
        AssignStyle(&style->Style, &source->Style);
        style->Join = source->Join;
        style->RotateOnInsert = source->RotateOnInsert;
        style->ScaleOnInsert = source->ScaleOnInsert;
        style->MirrorOnInsert = source->MirrorOnInsert;
        style->AutoNozzle = source->AutoNozzle;
        style->ScaleFactor = source->ScaleFactor;
        style->AutoNozzleStyleId = source->AutoNozzleStyleId;
    }

    /// <summary>
    /// An off-page connector style is copied through its embedded asset style.
    /// </summary>
    internal static void ayc(AcPpOffPageConnectorStyle* style, AcPpOffPageConnectorStyle* source) => aym(&style->AssetStyle, &source->AssetStyle);

    internal static AcPpAssetStyle.JoinType arq(AcPpAssetStyle* style) => style->Join;

    internal static AcPpStyle.ScaleMode ayl(AcPpAssetStyle* style) => style->Style.Scale;

    internal static bool ayk(AcPpAssetStyle* style) => style->RotateOnInsert != 0;

    internal static bool ayj(AcPpAssetStyle* style) => style->ScaleOnInsert != 0;

    internal static bool ayi(AcPpAssetStyle* style) => style->MirrorOnInsert != 0;

    internal static double ayh(AcPpAssetStyle* style) => style->ScaleFactor;

    internal static bool ayg(AcPpAssetStyle* style) => style->AutoNozzle != 0;

    /// <summary>
    /// Follows the same pattern as aym, for the line-specific fields.
    /// </summary>
    internal static void ays(AcPpLineStyle* style, AcPpLineStyle* source)
    {
        AssignStyle(&style->Style, &source->Style);
        style->GapPriority = source->GapPriority;
        style->ShowFlowDirection = source->ShowFlowDirection;
        style->Flag = source->Flag;
        style->Sline = source->Sline;
        style->FlowArrowStyleId = source->FlowArrowStyleId;
        style->MlineStyleId = source->MlineStyleId;
    }

    internal static int ayr(AcPpLineStyle* style) => style->GapPriority;

    internal static bool ayq(AcPpLineStyle* style) => style->ShowFlowDirection != 0;
}

/// <summary>Native helpers of the asset wrappers.</summary>
internal static unsafe class Assetmgd_unManaged
{
    /// <summary>
    /// Resolves through GetClass, so the pointer is the same one New records for that name and
    /// IsKindOf comparisons match.
    /// </summary>
    internal static AcRxClass* getAssetClass() => Module1.GetClass("AcPpAsset");
}

/// <summary>Native helpers of the line wrappers.</summary>
internal static unsafe class Linemgd_unManaged
{
    internal static AcRxClass* getLineClass() => Module1.GetClass("AcPpLineSegment");
}

/// <summary>Native helpers of Utils.</summary>
internal static unsafe class Utils_unManaged
{
    /// <summary>Whether the object is one of the native P&amp;ID objects.</summary>
    internal static bool isPnIDClass(AcDbObject* obj) => Module1.ClassOf(obj) != null;

    /// <summary>
    /// The override flags are read and written as a whole int, with no masking.
    /// </summary>
    internal static int getStyleOverrideFlags(AcPpImpEntity* entity) => entity->StyleOverrideFlags;

    internal static void setStyleOverrideFlags(AcPpImpEntity* entity, int flags) => entity->StyleOverrideFlags = flags;

    /// <summary>
    /// One native manager per DataLinksManager, created on first request and never freed, so
    /// repeated calls for the same project return the same pointer.
    /// </summary>
    private static readonly Dictionary<Autodesk.ProcessPower.DataLinks.DataLinksManager, IntPtr> s_managers =
        new Dictionary<Autodesk.ProcessPower.DataLinks.DataLinksManager, IntPtr>();

    /// <summary>The data links manager of the current project's P&amp;ID part (null when none is open).</summary>
    internal static AcPpDataLinksManager* getAcPpDataLinksManager()
    {
        // Returns null when no project is open or it has no "PnId" part.
        var dlm = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId")?.DataLinksManager;
        if (dlm == null)
            return null;
        lock (s_managers)
        {
            // Creation happens under the lock, so concurrent callers cannot create two managers
            // for one DataLinksManager.
            if (!s_managers.TryGetValue(dlm, out IntPtr manager))
                s_managers[dlm] = manager = (IntPtr)Module1.NewManager<AcPpDataLinksManager>("AcPpDataLinksManager", dlm);
            return (AcPpDataLinksManager*)manager;
        }
    }

    /// <summary>Whether the class (a table of the project's data) is the other class or derives from it.</summary>
    internal static bool isKindOfClass(AcPpDataLinksManager* manager, char* className, char* kindOfClass)
    {
        // Class names come in as native strings and are copied to managed strings. The result is
        // false when the lookup gives no table.
        var table = Module1.DataLinksManagerOf(manager->DataLinksManager).GetPnPDatabase().Tables[new string(className)];
        return table != null && table.IsKindOf(new string(kindOfClass));
    }
}

/// <summary>The native reactor manager: while silenced, the P&amp;ID reactors do not react.</summary>
internal static class IPnIDSilentReactorManager
{
    /// <summary>
    /// A single process-wide flag shared by every caller, with no locking.
    /// </summary>
    internal static bool Silenced;

    /// <summary>
    /// Only clears the flag; it releases nothing.
    /// </summary>
    internal static void Dispose() => Silenced = false;
}
