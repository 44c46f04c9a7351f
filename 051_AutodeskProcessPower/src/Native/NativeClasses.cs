/*
 * Maps native P&ID objects to the named fields of the host's drawing file and back. Each
 * NativeClass subclass pairs a Create, which allocates the native layout through Module1.New, with
 * WriteFields, which emits named values from that layout, and ReadFields, which fills the layout
 * from a reader and uses defaults for fields that are absent. Variant classes pass only a
 * different registered name to a protected base constructor and reuse the base's field handling.
 * Style subclasses call the base style first and then add their own fields. NativeFields holds the
 * entity, id, id-array and enum handling that several classes share.
 */
using System;
using System.Globalization;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

// The native P&ID classes as the host files them (their dwgOutFields/dwgInFields), for the host's drawing file: one
// line per object, e.g.
//   AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0
//   AcPpAsset handle=30 position=10,0,0 type=InlineAsset inline=#20
//   AcPpTagFormat key=Pump class=Pump format="P-{Number}"   (owner: the PNP_TAGFORMAT dictionary)

/// <summary>Assets: position, angle, type, flags, data cache id, style and the segments of each asset context.</summary>
internal unsafe class AcPpAssetClass : NativeClass
{
    /// <summary>
    /// The public constructor registers the plain asset name, and the protected one lets the asset
    /// variants below register their own names over the same field handling.
    /// </summary>
    public AcPpAssetClass() : this("AcPpAsset") { }

    protected AcPpAssetClass(string name) : base(name) { }

    /// <summary>
    /// The variants inherit this Create, so each of them allocates an AcPpAsset; each variant's
    /// native struct holds only an AcPpAsset, either directly or nested, so the sizes agree.
    /// </summary>
    public override IntPtr Create() => (IntPtr)Module1.New<AcPpAsset>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        var asset = (AcPpAsset*)obj;
        writer.Add("position", asset->Position);
        writer.Add("angle", asset->XAxisAngle);
        writer.Add("type", asset->Type);
        // The byte flags are filed as booleans, so any nonzero value is written as true.
        writer.Add("flipped", asset->IsFlipped != 0);
        writer.Add("sline", asset->IsWithSline != 0);
        NativeFields.WriteEntity(&asset->Entity, writer);
        // Each id in the four context arrays becomes its own repeated field, so an asset inline
        // with two segments writes two inline entries; ReadIds gathers them back by the same name.
        NativeFields.WriteIds(writer, "unassigned", &asset->UnassignedLines);
        NativeFields.WriteIds(writer, "inline", &asset->InlineLines);
        NativeFields.WriteIds(writer, "start", &asset->StartLines);
        NativeFields.WriteIds(writer, "end", &asset->EndLines);
        // WriteId omits null ids, and ReadFields restores an absent id as ObjectId.Null.
        NativeFields.WriteId(writer, "annotation", asset->AnnotationId);
        NativeFields.WriteId(writer, "block", asset->BlockTableRecord);
        NativeFields.WriteId(writer, "ownerasset", asset->OwnerAssetId);
        NativeFields.WriteId(writer, "tagstyle", asset->TagStyleId);
        // A ScaleX of 0 marks scale factors that were never set, so they are only written when
        // ScaleX is nonzero; a reader that finds no field gets the origin back, which keeps all
        // three at 0.
        if (asset->ScaleX != 0)
            writer.Add("scalefactors", new Point3d(asset->ScaleX, asset->ScaleY, asset->ScaleZ));
        // Each attachment point is written as a separate attach field, in array order.
        for (int i = 0; i < asset->AttachmentPoints.Count; i++)
            writer.Add("attach", asset->AttachmentPoints.Items[i]);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        var asset = (AcPpAsset*)obj;
        asset->Position = reader.Point("position", Point3d.Origin);
        asset->XAxisAngle = reader.Double("angle", 0);
        asset->BlockTableRecord = Module1.ToNativeId(reader.Id("block", ObjectId.Null));
        asset->OwnerAssetId = Module1.ToNativeId(reader.Id("ownerasset", ObjectId.Null));
        asset->TagStyleId = Module1.ToNativeId(reader.Id("tagstyle", ObjectId.Null));
        // When scalefactors is absent, the origin default sets all three scales to 0, the
        // never-set value.
        Point3d scale = reader.Point("scalefactors", Point3d.Origin);
        asset->ScaleX = scale.X;
        asset->ScaleY = scale.Y;
        asset->ScaleZ = scale.Z;
        // Enum accepts a name or a number, and throws through reader.Error on any other text.
        asset->Type = NativeFields.Enum(reader, "type", AcPpAsset.AssetType.UnAssigned);
        asset->IsFlipped = reader.Bool("flipped", false) ? (byte)1 : (byte)0;
        asset->IsWithSline = reader.Bool("sline", false) ? (byte)1 : (byte)0;
        NativeFields.ReadEntity(&asset->Entity, reader);
        NativeFields.ReadIds(reader, "unassigned", &asset->UnassignedLines);
        NativeFields.ReadIds(reader, "inline", &asset->InlineLines);
        NativeFields.ReadIds(reader, "start", &asset->StartLines);
        NativeFields.ReadIds(reader, "end", &asset->EndLines);
        asset->AnnotationId = Module1.ToNativeId(reader.Id("annotation", ObjectId.Null));
        // Only Count is cleared, so a reused object keeps no old points; Items and Capacity are
        // left for Module1.Append.
        asset->AttachmentPoints.Count = 0;
        foreach (Point3d point in reader.Points("attach"))
            Module1.Append(&asset->AttachmentPoints, point);
    }
}

/// <summary>
/// The dynamic asset's layout consists of an AcPpAsset, so it is filed exactly as an asset.
/// </summary>
internal sealed class AcPpDynamicAssetClass : AcPpAssetClass
{
    public AcPpDynamicAssetClass() : base("AcPpDynamicAsset") { }
}

internal sealed class AcPpOffPageClass : AcPpAssetClass
{
    public AcPpOffPageClass() : base("AcPpOffPage") { }
}

internal sealed class AcPpDynamicOffPageClass : AcPpAssetClass
{
    public AcPpDynamicOffPageClass() : base("AcPpDynamicOffPage") { }
}

/// <summary>Line segments: vertices, data cache id and style.</summary>
internal sealed unsafe class AcPpLineSegmentClass : NativeClass
{
    public AcPpLineSegmentClass() : base("AcPpLineSegment") { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpLineSegment>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        var segment = (AcPpLineSegment*)obj;
        // Vertices are written as repeated vertex fields in order, so the segment's shape comes
        // back in the same sequence.
        for (int i = 0; i < segment->Vertices.Count; i++)
            writer.Add("vertex", segment->Vertices.Items[i]);
        NativeFields.WriteEntity(&segment->Entity, writer);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        var segment = (AcPpLineSegment*)obj;
        // Clearing Count before appending keeps vertices from a previous read out of the array.
        segment->Vertices.Count = 0;
        foreach (Point3d vertex in reader.Points("vertex"))
            Module1.Append(&segment->Vertices, vertex);
        NativeFields.ReadEntity(&segment->Entity, reader);
    }
}

/// <summary>Tag formats: class, format string, description and flags.</summary>
internal sealed unsafe class AcPpTagFormatClass : NativeClass
{
    public AcPpTagFormatClass() : base("AcPpTagFormat") { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpTagFormat>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        var tagFormat = (AcPpTagFormat*)obj;
        // new string over a char pointer copies up to the terminating null, and a null pointer
        // gives an empty string.
        writer.Add("class", new string(tagFormat->ClassName));
        writer.Add("format", new string(tagFormat->FormatString));
        writer.Add("description", new string(tagFormat->Description));
        writer.Add("flags", tagFormat->FlagValue);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        var tagFormat = (AcPpTagFormat*)obj;
        // SetString takes the field by ref so that it can replace the native pointer; an absent
        // field passes null.
        Module1.SetString(ref tagFormat->ClassName, reader.String("class", null));
        Module1.SetString(ref tagFormat->FormatString, reader.String("format", null));
        Module1.SetString(ref tagFormat->Description, reader.String("description", null));
        // The flags go through the writer's text form and are parsed back with the invariant
        // culture; an absent field gives 0, and non-numeric text makes uint.Parse throw.
        tagFormat->FlagValue = uint.Parse(reader.String("flags", "0"), CultureInfo.InvariantCulture);
    }
}

/// <summary>An asset's annotation: whether it draws a leader line.</summary>
internal sealed unsafe class AcPpPnIDAnnotationClass : NativeClass
{
    public AcPpPnIDAnnotationClass() : base("AcPpPnIDAnnotation") { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpPnIDAnnotation>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        var annotation = (AcPpPnIDAnnotation*)obj;
        // The leader is always written, but freestanding is written only when it is set, so an
        // absent field reads back as false.
        writer.Add("leader", annotation->HasLeaderLine != 0);
        if (annotation->FreeStanding != 0)
            writer.Add("freestanding", true);
        NativeFields.WriteId(writer, "target", annotation->TargetId);
        NativeFields.WriteId(writer, "style", annotation->StyleId);
        writer.Add("position", annotation->Position);
        // The newline-joined strings are split into one format field per line, e.g.
        // "P-{Number}\nService" writes two fields, which ReadFields joins back with newlines; a
        // null pointer writes none.
        if (annotation->FormatStrings != null)
            foreach (string format in new string(annotation->FormatStrings).Split('\n'))
                writer.Add("format", format);
        // Rotation is written only when it is nonzero, and reading falls back to 0.
        if (annotation->Rotation != 0)
            writer.Add("rotation", annotation->Rotation);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        var annotation = (AcPpPnIDAnnotation*)obj;
        annotation->HasLeaderLine = reader.Bool("leader", false) ? (byte)1 : (byte)0;
        annotation->FreeStanding = reader.Bool("freestanding", false) ? (byte)1 : (byte)0;
        annotation->TargetId = Module1.ToNativeId(reader.Id("target", ObjectId.Null));
        annotation->StyleId = Module1.ToNativeId(reader.Id("style", ObjectId.Null));
        annotation->Position = reader.Point("position", Point3d.Origin);
        // With no format fields the pointer is set to null rather than an empty string, so a null
        // list round-trips as null.
        System.Collections.Generic.List<string> formats = reader.Strings("format");
        Module1.SetString(ref annotation->FormatStrings, formats.Count == 0 ? null : string.Join("\n", formats));
        annotation->Rotation = reader.Double("rotation", 0);
    }
}

/// <summary>The granular pieces of a line: their place in the line's order.</summary>
internal unsafe class AcPpGranularObjectClass : NativeClass
{
    /// <summary>
    /// The granular variants below reuse this layout through the protected constructor; each of
    /// their structs consists of an AcPpGranularObject.
    /// </summary>
    public AcPpGranularObjectClass() : this("AcPpGranularObject") { }

    protected AcPpGranularObjectClass(string name) : base(name) { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpGranularObject>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer) => writer.Add("sequence", ((AcPpGranularObject*)obj)->SequenceNumber);

    /// <summary>
    /// The sequence is parsed from text with the invariant culture, and an absent field gives 0.
    /// </summary>
    public override void ReadFields(IntPtr obj, DrawingFileReader reader) =>
        ((AcPpGranularObject*)obj)->SequenceNumber = uint.Parse(reader.String("sequence", "0"), CultureInfo.InvariantCulture);
}

internal sealed class AcPpGranularInlineAssetClass : AcPpGranularObjectClass
{
    public AcPpGranularInlineAssetClass() : base("AcPpGranularInlineAsset") { }
}

internal sealed class AcPpGranularTeeClass : AcPpGranularObjectClass
{
    public AcPpGranularTeeClass() : base("AcPpGranularTee") { }
}

internal sealed class AcPpGranularTubingClass : AcPpGranularObjectClass
{
    public AcPpGranularTubingClass() : base("AcPpGranularTubing") { }
}

/// <summary>Styles: name, class, description and scale mode, then what each kind of style adds.</summary>
internal abstract unsafe class AcPpStyleClass : NativeClass
{
    /// <summary>
    /// This class is abstract with no Create; each concrete style class allocates its own struct,
    /// which begins with AcPpStyle, so the casts in these methods hold for all of them.
    /// </summary>
    protected AcPpStyleClass(string name) : base(name) { }

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        var style = (AcPpStyle*)obj;
        writer.Add("name", new string(style->Name));
        writer.Add("class", new string(style->ClassName));
        writer.Add("description", new string(style->Description));
        writer.Add("scalemode", style->Scale);
        NativeFields.WriteId(writer, "block", style->BlockTableRecord);
        // The symbol name and path are written only when their pointers are set; when absent they
        // read back as null.
        if (style->SymbolName != null)
            writer.Add("symbol", new string(style->SymbolName));
        writer.Add("tagtype", style->TagType);
        writer.Add("usedatabase", style->UseDatabaseFlags);
        if (style->SymbolPath != null)
            writer.Add("symbolpath", new string(style->SymbolPath));
        writer.Add("colormethod", style->ColorMethod);
        writer.Add("colorindex", style->ColorIndex);
        writer.Add("colorrgb", style->ColorRgb);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        var style = (AcPpStyle*)obj;
        // When name is missing, the object's key is used instead, e.g. a style filed with only
        // key=Pump gets the name Pump.
        Module1.SetString(ref style->Name, reader.String("name", reader.String("key", null)));
        Module1.SetString(ref style->ClassName, reader.String("class", null));
        Module1.SetString(ref style->Description, reader.String("description", null));
        style->Scale = NativeFields.Enum(reader, "scalemode", AcPpStyle.ScaleMode.none);
        style->BlockTableRecord = Module1.ToNativeId(reader.Id("block", ObjectId.Null));
        Module1.SetString(ref style->SymbolName, reader.String("symbol", null));
        // Integer fields are read as doubles and then cast, e.g. colorindex=7 becomes (short)7;
        // any absent one gives 0.
        style->TagType = (int)reader.Double("tagtype", 0);
        style->UseDatabaseFlags = (int)reader.Double("usedatabase", 0);
        Module1.SetString(ref style->SymbolPath, reader.String("symbolpath", null));
        style->ColorMethod = (int)reader.Double("colormethod", 0);
        style->ColorIndex = (short)reader.Double("colorindex", 0);
        style->ColorRgb = (int)reader.Double("colorrgb", 0);
    }
}

internal unsafe class AcPpAssetStyleClass : AcPpStyleClass
{
    public AcPpAssetStyleClass() : this("AcPpAssetStyle") { }

    protected AcPpAssetStyleClass(string name) : base(name) { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpAssetStyle>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        // The base call files the common style fields first; the cast below holds because
        // AcPpAssetStyle starts with AcPpStyle.
        base.WriteFields(obj, writer);
        var style = (AcPpAssetStyle*)obj;
        writer.Add("join", style->Join);
        writer.Add("rotate", style->RotateOnInsert != 0);
        writer.Add("scale", style->ScaleOnInsert != 0);
        writer.Add("mirror", style->MirrorOnInsert != 0);
        writer.Add("autonozzle", style->AutoNozzle != 0);
        writer.Add("scalefactor", style->ScaleFactor);
        NativeFields.WriteId(writer, "nozzlestyle", style->AutoNozzleStyleId);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        base.ReadFields(obj, reader);
        var style = (AcPpAssetStyle*)obj;
        style->Join = NativeFields.Enum(reader, "join", AcPpAssetStyle.JoinType.EndLine);
        style->RotateOnInsert = reader.Bool("rotate", false) ? (byte)1 : (byte)0;
        style->ScaleOnInsert = reader.Bool("scale", false) ? (byte)1 : (byte)0;
        style->MirrorOnInsert = reader.Bool("mirror", false) ? (byte)1 : (byte)0;
        style->AutoNozzle = reader.Bool("autonozzle", false) ? (byte)1 : (byte)0;
        // Unlike the other numbers, an absent scale factor defaults to 1, not 0.
        style->ScaleFactor = reader.Double("scalefactor", 1);
        style->AutoNozzleStyleId = Module1.ToNativeId(reader.Id("nozzlestyle", ObjectId.Null));
    }
}

/// <summary>
/// The connector style's struct starts with an AcPpAssetStyle, so it inherits the asset style's
/// allocation and fields.
/// </summary>
internal sealed class AcPpOffPageConnectorStyleClass : AcPpAssetStyleClass
{
    public AcPpOffPageConnectorStyleClass() : base("AcPpOffPageConnectorStyle") { }
}

internal sealed unsafe class AcPpLineStyleClass : AcPpStyleClass
{
    public AcPpLineStyleClass() : base("AcPpLineStyle") { }

    public override IntPtr Create() => (IntPtr)Module1.New<AcPpLineStyle>(Name);

    public override void WriteFields(IntPtr obj, DrawingFileWriter writer)
    {
        // The base call writes the common style fields, and the line style's own settings follow.
        base.WriteFields(obj, writer);
        var style = (AcPpLineStyle*)obj;
        writer.Add("gappriority", style->GapPriority);
        writer.Add("flow", style->ShowFlowDirection != 0);
        writer.Add("flag", style->Flag);
        writer.Add("slinetype", style->Sline);
        NativeFields.WriteId(writer, "flowarrowstyle", style->FlowArrowStyleId);
        NativeFields.WriteId(writer, "mlinestyle", style->MlineStyleId);
    }

    public override void ReadFields(IntPtr obj, DrawingFileReader reader)
    {
        base.ReadFields(obj, reader);
        var style = (AcPpLineStyle*)obj;
        style->GapPriority = (int)reader.Double("gappriority", 0);
        style->ShowFlowDirection = reader.Bool("flow", false) ? (byte)1 : (byte)0;
        // Absent enum fields fall back to their zero members: PromptToInsertFlag and PolylineType.
        style->Flag = NativeFields.Enum(reader, "flag", AcPpLineStyle.FlagType.PromptToInsertFlag);
        style->Sline = NativeFields.Enum(reader, "slinetype", AcPpLineStyle.SlineType.PolylineType);
        style->FlowArrowStyleId = Module1.ToNativeId(reader.Id("flowarrowstyle", ObjectId.Null));
        style->MlineStyleId = Module1.ToNativeId(reader.Id("mlinestyle", ObjectId.Null));
    }
}

internal sealed class AcPpAnnotationStyleClass : AcPpStyleClass
{
    public AcPpAnnotationStyleClass() : base("AcPpAnnotationStyle") { }

    /// <summary>
    /// Only the common AcPpStyle fields are filed through the base class, while Create allocates
    /// the full AcPpAnnotationStyle layout.
    /// </summary>
    public override unsafe IntPtr Create() => (IntPtr)Module1.New<AcPpAnnotationStyle>(Name);
}

/// <summary>Fields several native classes file alike.</summary>
internal static unsafe class NativeFields
{
    /// <summary>
    /// Writes the fields that the asset and line segment classes share through their leading
    /// AcPpImpEntity.
    /// </summary>
    public static void WriteEntity(AcPpImpEntity* entity, DrawingFileWriter writer)
    {
        writer.Add("cacheid", entity->CacheId);
        WriteId(writer, "style", entity->StyleId);
    }

    /// <summary>
    /// Absent fields give a cache id of 0 and a null style.
    /// </summary>
    public static void ReadEntity(AcPpImpEntity* entity, DrawingFileReader reader)
    {
        entity->CacheId = (int)reader.Double("cacheid", 0);
        entity->StyleId = Module1.ToNativeId(reader.Id("style", ObjectId.Null));
    }

    /// <summary>
    /// A null id writes nothing, so only ids that are set appear in the file.
    /// </summary>
    public static void WriteId(DrawingFileWriter writer, string name, AcDbObjectId id)
    {
        if (!id.isNull())
            writer.Add(name, Module1.ToObjectId(id));
    }

    /// <summary>
    /// Each id is converted to a managed ObjectId and written under the same repeated name.
    /// </summary>
    public static void WriteIds(DrawingFileWriter writer, string name, AcDbObjectIdArray* ids)
    {
        for (int i = 0; i < ids->Count; i++)
            writer.Add(name, Module1.ToObjectId(ids->Items[i]));
    }

    /// <summary>
    /// Count is reset before appending, so the array holds exactly the ids read under this name.
    /// </summary>
    public static void ReadIds(DrawingFileReader reader, string name, AcDbObjectIdArray* ids)
    {
        ids->Count = 0;
        foreach (ObjectId id in reader.Ids(name))
            Module1.Append(ids, Module1.ToNativeId(id));
    }

    /// <summary>An enum field, by name or number.</summary>
    public static T Enum<T>(DrawingFileReader reader, string name, T fallback) where T : struct
    {
        // A missing field returns the fallback without being parsed.
        string raw = reader.String(name, null);
        if (raw == null)
            return fallback;
        // TryParse ignores case and also accepts numbers, so "inlineasset" and "1" both give
        // InlineAsset; a number that matches no member still parses and passes through.
        if (!System.Enum.TryParse(raw, true, out T value))
            throw reader.Error($"{name}={raw} is not a {typeof(T).Name}");
        return value;
    }
}
