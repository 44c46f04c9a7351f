using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Styles;

// Members 047 (AutoPLANT import) calls: new assets and line segments made in managed code, their settings, joining
// lines and assets, attachment points of blocks, styles filed by name, and the adders that put new assets and segments
// into a drawing and link them to rows of the current project's P&ID part.
namespace Autodesk.ProcessPower.PnIDObjects
{
  public partial class Asset
  {
    /// <summary>A new asset, not yet in a drawing (AssetAdder adds it); its type is unassigned until set.</summary>
    public unsafe Asset() : this((IntPtr)NewNative<AcPpAsset>("AcPpAsset"), true)
    {
    }

    internal static unsafe T* NewNative<T>(string className) where T : unmanaged
    {
      T* native = Module1.New<T>(className);
      ((AcPpAsset*)native)->Type = AcPpAsset.AssetType.UnAssigned;
      return native;
    }

    /// <summary>The native type an asset type stands for (047's names onto the native kinds).</summary>
    private static AcPpAsset.AssetType NativeType(AssetType type)
    {
      switch (type)
      {
        case AssetType.Undefined:
        case AssetType.Dynamic: return AcPpAsset.AssetType.UnAssigned;
        case AssetType.Inline: return AcPpAsset.AssetType.InlineAsset;
        case AssetType.LineBreak: return AcPpAsset.AssetType.SpecBreak;
        case AssetType.Normal: return AcPpAsset.AssetType.Nozzle;
        case AssetType.OffPage: return AcPpAsset.AssetType.OffPageConnector;
        default: return (AcPpAsset.AssetType)type;
      }
    }

    /// <summary>The style of the asset's tag annotation.</summary>
    public unsafe ObjectId TagStyleId
    {
      get { ObjectId result = Module1.ToObjectId(GetImpObj()->TagStyleId); GC.KeepAlive(this); return result; }
      set { AssertWriteEnabled(); GetImpObj()->TagStyleId = Module1.ToNativeId(value); GC.KeepAlive(this); }
    }

    /// <summary>The scale the asset's block is drawn at.</summary>
    public unsafe Scale3d ScaleFactors
    {
      get
      {
        AcPpAsset* asset = GetImpObj();
        Scale3d result = asset->ScaleX == 0 ? new Scale3d(1.0) : new Scale3d(asset->ScaleX, asset->ScaleY, asset->ScaleZ);
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        AssertWriteEnabled();
        AcPpAsset* asset = GetImpObj();
        asset->ScaleX = value.X;
        asset->ScaleY = value.Y;
        asset->ScaleZ = value.Z;
        GC.KeepAlive(this);
      }
    }

    /// <summary>Records the annotation as the asset's.</summary>
    public unsafe void AddAnnotation(ObjectId annotationId)
    {
      AssertWriteEnabled();
      GetImpObj()->AnnotationId = Module1.ToNativeId(annotationId);
      GC.KeepAlive(this);
    }

    /// <summary>Takes the attachment points of the asset's block (see Utils.AddAttachementPoint), scaled as the asset.</summary>
    internal unsafe void LoadAttachmentPoints(Transaction tr)
    {
      AcPpAsset* asset = GetImpObj();
      Scale3d scale = ScaleFactors;
      asset->AttachmentPoints.Count = 0;
      foreach (Point3d point in Utils.AttachmentPointsOf(BlockTableRecord, tr))
        Module1.Append(&asset->AttachmentPoints, new Point3d(point.X * scale.X, point.Y * scale.Y, point.Z * scale.Z));
      GC.KeepAlive(this);
    }
  }

  public partial class DynamicAsset
  {
    /// <summary>A new dynamic asset, not yet in a drawing; its type is unassigned until set.</summary>
    public unsafe DynamicAsset() : this((IntPtr)NewNative<AcPpDynamicAsset>("AcPpDynamicAsset"), true)
    {
    }

    /// <summary>Sets the asset up from its (dynamic) block once it is in a drawing: its attachment points.</summary>
    public void Initialize()
    {
      AssertWriteEnabled();
      using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
      {
        LoadAttachmentPoints(tr);
        tr.Commit();
      }
      RecordGraphicsModified(true);
    }
  }

  public partial class LineSegment
  {
    /// <summary>A new segment with no vertices, not yet in a drawing (LineSegmentAdder adds it).</summary>
    public unsafe LineSegment() : this((IntPtr)Module1.New<AcPpLineSegment>("AcPpLineSegment"), true)
    {
    }

    /// <summary>Inserts a vertex before the one at index (index equal to the count appends).</summary>
    public unsafe void AddVertexAt(int index, Point3d point)
    {
      AssertWriteEnabled();
      AcGePoint3dArray* vertices = &GetImpObj()->Vertices;
      if (index < 0 || index > vertices->Count)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
      Module1.Append(vertices, point);
      for (int i = vertices->Count - 1; i > index; i--)
        vertices->Items[i] = vertices->Items[i - 1];
      vertices->Items[index] = point;
      GC.KeepAlive(this);
    }

    public unsafe void SetPointAt(int index, Point3d point)
    {
      AssertWriteEnabled();
      AcGePoint3dArray* vertices = &GetImpObj()->Vertices;
      if (index < 0 || index >= vertices->Count)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
      vertices->Items[index] = point;
      GC.KeepAlive(this);
    }

    /// <summary>The direction of the segment at a point on it: the vector of the span it lies on (the last at the end).</summary>
    public Vector3d GetFirstDerivative(Point3d point)
    {
      Point3dCollection vertices = Vertices;
      if (vertices.Count < 2)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      int span = GetIndexAtPoint(false, point, Tolerance.Global.EqualPoint);
      if (span < 0)
        span = point.IsEqualTo(vertices[vertices.Count - 1]) ? vertices.Count - 2 : throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      return vertices[span + 1] - vertices[span];
    }

    /// <summary>Records an annotation of the segment (once).</summary>
    public unsafe void AddAnnotation(ObjectId annotationId)
    {
      AssertWriteEnabled();
      AcDbObjectId id = Module1.ToNativeId(annotationId);
      if (!Module1.Contains(&GetImpObj()->Annotations, id))
        Module1.Append(&GetImpObj()->Annotations, id);
      GC.KeepAlive(this);
    }
  }

  public partial class LineUtil
  {
    /// <summary>Joins the asset to the segment where it lies: at the segment's start or end, or set into a span.</summary>
    public static void ConnectLineWithAsset(ObjectId lineId, ObjectId assetId) => ConnectLineWithAsset(lineId, assetId, AssetContext.ContextUnAssigned);

    /// <summary>
    /// Joins the asset to the segment in the context (an unassigned context is taken from where the asset lies;
    /// AssetConnects is inline). Throws when the asset does not lie on the segment.
    /// </summary>
    public static unsafe void ConnectLineWithAsset(ObjectId lineId, ObjectId assetId, AssetContext context)
    {
      using (Transaction tr = lineId.Database.TransactionManager.StartTransaction())
      {
        var segment = (LineSegment)tr.GetObject(lineId, OpenMode.ForWrite);
        var asset = (Asset)tr.GetObject(assetId, OpenMode.ForWrite);
        Point3dCollection vertices = segment.Vertices;
        double tol = Tolerance.Global.EqualPoint;
        Point3d at = asset.Position;
        int span = segment.GetIndexAtPoint(false, at, tol);
        if (vertices.Count < 2 || span < 0)
          throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        if (context == AssetContext.AssetConnects)
          context = AssetContext.ContextInline;
        else if (context == AssetContext.ContextUnAssigned)
          context = at.IsEqualTo(vertices[0], new Tolerance(tol, tol)) ? AssetContext.ContextStart
            : at.IsEqualTo(vertices[vertices.Count - 1], new Tolerance(tol, tol)) ? AssetContext.ContextEnd : AssetContext.ContextInline;
        asset.AddLineSegmentId(lineId, context);
        if (asset.Type == AssetType.UnAssigned)
          asset.Type = context == AssetContext.ContextInline ? AssetType.InlineAsset : AssetType.EndAsset;
        var lineObject = new AcPpLineObject
        {
          Kind = context == AssetContext.ContextInline ? AcPpLineObject.ObjectKind.InlineEntity : AcPpLineObject.ObjectKind.Endline,
          SegmentIndex = context == AssetContext.ContextEnd ? Math.Max(0, vertices.Count - 2) : span,
          IsAsset = 1,
          ObjectId = Module1.ToNativeId(assetId),
          Position = at
        };
        Module1.awa(segment.GetImpObj(), &lineObject);
        tr.Commit();
      }
    }

    /// <summary>
    /// Joins the first segment's start (bFrom) or end to the second segment, which that point must lie on.
    /// </summary>
    public static unsafe void ConnectLineWithLine(ObjectId lineId, ObjectId otherLineId, bool bFrom)
    {
      using (Transaction tr = lineId.Database.TransactionManager.StartTransaction())
      {
        var segment = (LineSegment)tr.GetObject(lineId, OpenMode.ForWrite);
        var other = (LineSegment)tr.GetObject(otherLineId, OpenMode.ForRead);
        Point3dCollection vertices = segment.Vertices;
        if (vertices.Count < 2)
          throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        Point3d end = bFrom ? vertices[0] : vertices[vertices.Count - 1];
        if (other.GetIndexAtPoint(false, end, Tolerance.Global.EqualPoint) < 0)
          throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        var lineObject = new AcPpLineObject
        {
          Kind = AcPpLineObject.ObjectKind.Endline,
          SegmentIndex = bFrom ? 0 : vertices.Count - 2,
          IsLineSegment = 1,
          ObjectId = Module1.ToNativeId(otherLineId),
          Position = end
        };
        Module1.awa(segment.GetImpObj(), &lineObject);
        tr.Commit();
      }
    }
  }

  public partial class AssetUtil
  {
    /// <summary>Makes the nozzle one of the equipment's: owned by it.</summary>
    public static unsafe void ConnectNozzleWithAsset(ObjectId nozzleId, ObjectId assetId)
    {
      using (Transaction tr = nozzleId.Database.TransactionManager.StartTransaction())
      {
        var nozzle = (Asset)tr.GetObject(nozzleId, OpenMode.ForWrite);
        if (!(tr.GetObject(assetId, OpenMode.ForRead) is Asset))
          throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
        nozzle.GetImpObj()->OwnerAssetId = Module1.ToNativeId(assetId);
        nozzle.GetImpObj()->Type = AcPpAsset.AssetType.Nozzle;
        tr.Commit();
      }
    }

    /// <summary>Draws a leader from the asset's anchor point to the point, in the asset's space.</summary>
    public static void CreateLeaderLine(ObjectId assetId, Point3d point)
    {
      using (Transaction tr = assetId.Database.TransactionManager.StartTransaction())
      {
        var asset = (Asset)tr.GetObject(assetId, OpenMode.ForRead);
        var leader = new Leader();
        leader.AppendVertex(asset.GetLeaderLineAnchorPoint());
        leader.AppendVertex(point);
        leader.SetPropertiesFrom(asset);
        ((AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(asset.BlockId, OpenMode.ForWrite)).AppendEntity(leader);
        tr.AddNewlyCreatedDBObject(leader, true);
        tr.Commit();
      }
    }
  }

  public partial class Utils
  {
    private const string AttachmentPointsKey = "PnPAttachmentPoints";

    /// <summary>
    /// Adds an attachment point to a block: where lines attach (position) and the way they leave it (toward
    /// direction), under its name, with its tag (e.g. "AttachmentPoint1:EndCode0"). Kept in the block's extension
    /// dictionary, one Xrecord a point.
    /// </summary>
    public static void AddAttachementPoint(ObjectId blockId, string name, string tag, Point3d position, Point3d direction)
    {
      using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
      {
        DBObject block = tr.GetObject(blockId, OpenMode.ForWrite);
        if (block.ExtensionDictionary.IsNull)
          block.CreateExtensionDictionary();
        var extension = (DBDictionary)tr.GetObject(block.ExtensionDictionary, OpenMode.ForWrite);
        DBDictionary points;
        if (extension.Contains(AttachmentPointsKey))
        {
          points = (DBDictionary)tr.GetObject(extension.GetAt(AttachmentPointsKey), OpenMode.ForWrite);
        }
        else
        {
          points = new DBDictionary();
          extension.SetAt(AttachmentPointsKey, points);
          tr.AddNewlyCreatedDBObject(points, true);
        }
        var record = new Xrecord
        {
          Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, tag), new TypedValue((int)DxfCode.XCoordinate, position),
            new TypedValue((int)DxfCode.XCoordinate + 1, direction))
        };
        points.SetAt(name, record);
        tr.AddNewlyCreatedDBObject(record, true);
        tr.Commit();
      }
    }

    /// <summary>The attachment points of a block, in its coordinates (none for a null block).</summary>
    internal static List<Point3d> AttachmentPointsOf(ObjectId blockId, Transaction tr)
    {
      var points = new List<Point3d>();
      DBObject block = blockId.IsNull ? null : tr.GetObject(blockId, OpenMode.ForRead);
      if (block == null || block.ExtensionDictionary.IsNull)
        return points;
      var extension = (DBDictionary)tr.GetObject(block.ExtensionDictionary, OpenMode.ForRead);
      if (!extension.Contains(AttachmentPointsKey))
        return points;
      foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(extension.GetAt(AttachmentPointsKey), OpenMode.ForRead))
        if (tr.GetObject(entry.Value, OpenMode.ForRead) is Xrecord record)
          points.Add((Point3d)record.Data.AsArray().First(v => v.TypeCode == (short)DxfCode.XCoordinate).Value);
      return points;
    }

    /// <summary>Puts a wipeout behind each attribute of the block, framing its text.</summary>
    public static void AddParametricWipeoutsToAttributes(ObjectId blockId)
    {
      using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
      {
        var block = (AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(blockId, OpenMode.ForWrite);
        foreach (ObjectId id in block.Cast<ObjectId>().ToList())
        {
          if (!(tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition))
            continue;
          Extents3d ext = definition.GeometricExtents;
          var wipeout = new Wipeout();
          wipeout.SetFrom(new Point2dCollection
          {
            new Point2d(ext.MinPoint.X, ext.MinPoint.Y), new Point2d(ext.MaxPoint.X, ext.MinPoint.Y),
            new Point2d(ext.MaxPoint.X, ext.MaxPoint.Y), new Point2d(ext.MinPoint.X, ext.MaxPoint.Y)
          }, Vector3d.ZAxis);
          block.AppendEntity(wipeout);
          tr.AddNewlyCreatedDBObject(wipeout, true);
        }
        tr.Commit();
      }
    }
  }

  public partial class PnIDStyleUtils
  {
    /// <summary>The graphical style of the name in the working drawing.</summary>
    public static ObjectId GetStyleIdFromName(string name) => GetStyleIdFromName(name, false);

    /// <summary>
    /// Files a new style under the name in the drawing's styles dictionary (annotation styles in the annotation styles
    /// dictionary); the caller adds it to its transaction.
    /// </summary>
    public static void AddStyle(Style style, string name, Database db)
    {
      style.Name = name;
      ObjectId dictionaryId = style is AnnotationStyle
        ? PnPCommonDbx.DictionaryUtils.GetAnnotationStylesDictionaryId(db, OpenMode.ForWrite)
        : PnPCommonDbx.DictionaryUtils.GetStylesDictionaryId(db, OpenMode.ForWrite);
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        ((DBDictionary)tr.GetObject(dictionaryId, OpenMode.ForWrite)).SetAt(name, style);
        tr.Commit();
      }
    }
  }

  public partial class ProjectSymbolStyleUtils
  {
    /// <summary>Copies the style of that name, a graphical one or else an annotation style, between the drawings.</summary>
    public static ObjectId CopyStyle(string name, Database sourceDb, Database targetDb)
    {
      ObjectId graphical = PnPCommonDbx.DictionaryUtils.GetStylesDictionaryId(sourceDb, OpenMode.ForRead);
      bool isGraphical;
      using (Transaction tr = sourceDb.TransactionManager.StartOpenCloseTransaction())
        isGraphical = !graphical.IsNull && ((DBDictionary)tr.GetObject(graphical, OpenMode.ForRead)).Contains(name);
      return CopyStyle(name, !isGraphical, sourceDb, targetDb);
    }
  }

  public partial class PnIDAnnotation
  {
    /// <summary>Places the annotation for the target, in the target's space, with no leader.</summary>
    public void Create(Point3d position, ObjectId styleId, ObjectId targetId) => Create(position, styleId, targetId, ObjectId.Null, false, false);
  }

  public partial class LineGroupManager
  {
    /// <summary>The row of the group the line (its row) belongs to; -1 when none.</summary>
    public int GroupId(int lineRowId) => GroupIdOfRow(DataLinksManager, lineRowId);
  }

  public partial class OffpageConnectionManager
  {
    /// <summary>Connects two off-page connectors by their drawing objects.</summary>
    public void Connect(PpObjectId connector1, PpObjectId connector2)
    {
      int row1 = DataLinksManager.FindAcPpRowId(connector1), row2 = DataLinksManager.FindAcPpRowId(connector2);
      if (row1 < 0 || row2 < 0)
        throw new Exceptions.PnIDDataCacheEntryNotFoundForDatabaseObjectException();
      Connect(row1, row2);
    }
  }

  /// <summary>What both adders do: the current project's P&amp;ID data links, a new object's space and row.</summary>
  public abstract class PnIDObjectAdder : IDisposable
  {
    protected PnIDObjectAdder(Database db, bool autoConnect)
    {
      Database = db;
      AutoConnect = autoConnect;
      DataLinksManager = PlantApplication.ProjectPart("PnId")?.DataLinksManager ?? throw new Exceptions.PnIDInvalidDataLinksManagerException();
    }

    public Database Database { get; }

    /// <summary>Whether a new object is joined to the assets and segments it touches.</summary>
    public bool AutoConnect { get; }

    protected DataLinksManager DataLinksManager { get; }

    /// <summary>Appends the entity to the drawing's current space in the transaction.</summary>
    protected void Append(Entity entity, Transaction tr)
    {
      ((AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(entity);
      tr.AddNewlyCreatedDBObject(entity, true);
    }

    /// <summary>
    /// Links the drawing object to the row (rowId), or to a new row of its style's class when rowId is -1; gives the
    /// row's id.
    /// </summary>
    protected int Link(ObjectId id, ObjectId styleId, int rowId)
    {
      if (rowId == -1)
      {
        string className;
        using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
          className = (tr.GetObject(styleId, OpenMode.ForRead) as Style)?.ClassName;
        if (string.IsNullOrEmpty(className))
          throw new Exceptions.PnIDStyleException(styleId.ToString(), "The style has no class.");
        return DataLinksManager.CreateLinkSetProperties(id, className, new System.Collections.Specialized.StringCollection(), new System.Collections.Specialized.StringCollection());
      }
      PnPDatabase pnp = DataLinksManager.GetPnPDatabase();
      PnPRow link = pnp.Tables[DataLinksManager.LinksTable].NewRow();
      link[DataLinksManager.DrawingIdColumn] = DataLinksManager.GetDrawingId(Database);
      link[DataLinksManager.HandleColumn] = id.Handle.ToString();
      link[DataLinksManager.RowIdColumn] = rowId;
      pnp.Tables[DataLinksManager.LinksTable].Rows.Add(link);
      pnp.AcceptChanges();
      return rowId;
    }

    /// <summary>Joins the segment and the asset when the asset lies on it (nothing when it does not).</summary>
    protected static void TryConnect(ObjectId lineId, ObjectId assetId)
    {
      try
      {
        LineUtil.ConnectLineWithAsset(lineId, assetId);
      }
      catch (Autodesk.AutoCAD.Runtime.Exception)
      {
      }
    }

    /// <summary>The objects of a kind in the drawing's current space.</summary>
    protected List<ObjectId> InSpace<T>() where T : Entity
    {
      using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
        return ((AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(Database.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
          .Where(id => tr.GetObject(id, OpenMode.ForRead) is T).ToList();
    }

    public virtual void Dispose()
    {
    }
  }

  /// <summary>Puts new assets into a drawing, each linked to a row of its class (or to an existing row).</summary>
  public class AssetAdder : PnIDObjectAdder
  {
    public AssetAdder(Database db, bool autoConnect) : base(db, autoConnect)
    {
    }

    /// <summary>
    /// Adds the asset to the current space, with its block's attachment points, and links it; gives the row id. When it
    /// can't be linked it is not added.
    /// </summary>
    public unsafe int Add(Asset asset, int rowId)
    {
      int row;
      using (Transaction tr = Database.TransactionManager.StartTransaction())
      {
        Append(asset, tr);
        asset.LoadAttachmentPoints(tr);
        row = Link(asset.ObjectId, asset.StyleId, rowId);
        asset.GetImpObj()->Entity.CacheId = row;
        tr.Commit();
      }
      if (AutoConnect)
        foreach (ObjectId lineId in InSpace<LineSegment>())
          TryConnect(lineId, asset.ObjectId);
      return row;
    }
  }

  /// <summary>Puts new line segments into a drawing, each linked to a row of its class and put in a line group.</summary>
  public class LineSegmentAdder : PnIDObjectAdder
  {
    public LineSegmentAdder(Database db, bool autoConnect) : base(db, autoConnect)
    {
    }

    /// <summary>Whether a new segment whose start lies on another segment joins that segment's group (else a new group).</summary>
    public bool MergeGroups { get; set; } = true;

    /// <summary>Whether a new segment that starts where a segment of its style ends is added to that segment instead.</summary>
    public bool MergeLines { get; set; } = true;

    /// <summary>Adds the segment (or merges it, see MergeLines) and gives its row id. When it can't be linked it is not added.</summary>
    public unsafe int Add(LineSegment segment, int rowId)
    {
      Point3dCollection vertices = segment.Vertices;
      List<ObjectId> others = InSpace<LineSegment>();
      if (MergeLines && rowId == -1 && vertices.Count > 0)
      {
        using (Transaction tr = Database.TransactionManager.StartTransaction())
        {
          foreach (ObjectId id in others)
          {
            var other = (LineSegment)tr.GetObject(id, OpenMode.ForRead);
            Point3dCollection otherVertices = other.Vertices;
            if (other.StyleID == segment.StyleID && otherVertices.Count > 0 && otherVertices[otherVertices.Count - 1].IsEqualTo(vertices[0]))
            {
              other.UpgradeOpen();
              for (int i = 1; i < vertices.Count; i++)
                other.AddVertexAt(other.Vertices.Count, vertices[i]);
              tr.Commit();
              return DataLinksManager.FindAcPpRowId(id);
            }
          }
          tr.Commit();
        }
      }
      int row;
      using (Transaction tr = Database.TransactionManager.StartTransaction())
      {
        Append(segment, tr);
        row = Link(segment.ObjectId, segment.StyleID, rowId);
        segment.GetImpObj()->Entity.CacheId = row;
        tr.Commit();
      }
      int group = -1;
      var groups = new LineGroupManager(DataLinksManager);
      if (MergeGroups && vertices.Count > 0)
      {
        using (Transaction tr = Database.TransactionManager.StartOpenCloseTransaction())
          foreach (ObjectId id in others)
            if (group == -1 && ((LineSegment)tr.GetObject(id, OpenMode.ForRead)).GetIndexAtPoint(false, vertices[0], Tolerance.Global.EqualPoint) >= 0)
              group = groups.GroupId(id);
      }
      if (group == -1)
        group = NewGroup(row);
      if (group != -1)
        groups.Set(group, row);
      if (AutoConnect)
        foreach (ObjectId assetId in InSpace<Asset>())
          TryConnect(segment.ObjectId, assetId);
      return row;
    }

    /// <summary>A new group row for the line's row: a signal line group for signal lines, else a pipe line group.</summary>
    private int NewGroup(int lineRowId)
    {
      PnPDatabase pnp = DataLinksManager.GetPnPDatabase();
      PnPRow line = pnp.GetRow(lineRowId);
      string table = line != null && line.Table.IsKindOf("SignalLines") ? "SignalLineGroup" : "PipeLineGroup";
      if (!pnp.Tables.Contains(table))
        return -1;
      PnPRow group = pnp.Tables[table].NewRow();
      pnp.Tables[table].Rows.Add(group);
      pnp.AcceptChanges();
      return group.RowId;
    }
  }
}
