using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonDbx;

// Members 006 (PnIDGUIUtil) calls: an asset's block and owner, a line segment's style, line group and off-page
// connection membership, layer locking around style updates, annotations' styles and format strings.
namespace Autodesk.ProcessPower.PnIDObjects
{
  public partial class Asset
  {
    /// <summary>The block the asset draws; its style's block unless the asset has one of its own.</summary>
    public unsafe ObjectId BlockTableRecord
    {
      get
      {
        ObjectId result = Module1.ToObjectId(((AcPpAsset*)GetImpObj())->BlockTableRecord);
        if (result.IsNull && !StyleId.IsNull && StyleId.GetObject(OpenMode.ForRead) is Styles.Style style)
          result = style.BlockTableRecord;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        AssertWriteEnabled();
        ((AcPpAsset*)GetImpObj())->BlockTableRecord = Module1.ToNativeId(value);
        GC.KeepAlive(this);
      }
    }

    /// <summary>The asset that owns this one (a pipe cross graph's asset); null when it stands alone.</summary>
    public unsafe ObjectId OwnerAssetId
    {
      get
      {
        ObjectId result = Module1.ToObjectId(((AcPpAsset*)GetImpObj())->OwnerAssetId);
        GC.KeepAlive(this);
        return result;
      }
    }
  }

  public partial class DynamicAsset
  {
    /// <summary>The block's placement: rotated by the asset's angle about its position.</summary>
    public Matrix3d BlockTransform =>
      Matrix3d.Displacement(Point3d.Origin.GetVectorTo(Position)) * Matrix3d.Rotation(XAxisAngle, Vector3d.ZAxis, Point3d.Origin);

    /// <summary>Whether a block needs a dynamic asset to draw it (a dynamic block).</summary>
    public static bool BlockRequiresDynamicAsset(ObjectId blockId)
    {
      if (blockId.IsNull)
        return false;
      using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
        return tr.GetObject(blockId, OpenMode.ForRead) is AutoCAD.DatabaseServices.BlockTableRecord record && record.IsDynamicBlock;
    }

    /// <summary>Takes the block of the asset's style again.</summary>
    public void ReApplyStyle()
    {
      AssertWriteEnabled();
      base.BlockTableRecord = ObjectId.Null;
      RecordGraphicsModified(true);
    }

    /// <summary>Redraws the asset.</summary>
    public void Refresh() => RecordGraphicsModified(true);
  }

  public partial class LineSegment
  {
    /// <summary>The style the segment draws with.</summary>
    public unsafe ObjectId StyleID
    {
      get
      {
        ObjectId result = Module1.ToObjectId(GetImpObj()->Entity.StyleId);
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        AssertWriteEnabled();
        GetImpObj()->Entity.StyleId = Module1.ToNativeId(value);
        GC.KeepAlive(this);
      }
    }
  }

  public partial class LineGroupManager
  {
    private static readonly (string Relationship, string GroupRole, string LineRole, string Table, GroupType Type)[] s_groups =
    {
      ("PipeLineGroupRelationship", "PipeLineGroup", "PipeLine", "PipeLineGroup", GroupType.PipeLineGroup),
      ("SignalLineGroupRelationship", "SignalLineGroup", "SignalLine", "SignalLineGroup", GroupType.SignalLineGroup),
    };

    /// <summary>The row of the group the line (a drawing object) belongs to; -1 when none.</summary>
    public int GroupId(ObjectId lineId)
    {
      DataLinksManager dlm = DataLinksManager;
      int lineRowId = dlm.FindAcPpRowId(lineId);
      return lineRowId < 0 ? -1 : GroupIdOfRow(dlm, lineRowId);
    }

    private static int GroupIdOfRow(DataLinksManager dlm, int lineRowId)
    {
      foreach (var g in s_groups)
        foreach (int id in dlm.GetRelatedRowIds(g.Relationship, g.LineRole, lineRowId, g.GroupRole))
          return id;
      return -1;
    }

    /// <summary>The kind of a group row: pipe line group or signal line group by its table.</summary>
    public GroupType Type(int groupRowId)
    {
      DataLinksManager dlm = DataLinksManager;
      string className = dlm.GetObjectClassname(groupRowId);
      PnPTable table = string.IsNullOrEmpty(className) ? null : dlm.GetPnPDatabase().Tables[className];
      if (table != null && table.IsKindOf("SignalLineGroup"))
        return GroupType.SignalLineGroup;
      if (table != null && table.IsKindOf("PipeLineGroup"))
        return GroupType.PipeLineGroup;
      return GroupType.AdHoc;
    }

    /// <summary>The rows of the groups of a kind.</summary>
    public IEnumerable<int> GroupIds(GroupType type)
    {
      PnPDatabase db = DataLinksManager.GetPnPDatabase();
      foreach (var g in s_groups.Where(g => g.Type == type))
        if (db.Tables.Contains(g.Table))
          foreach (PnPRow row in db.Tables[g.Table].Select())
            yield return row.RowId;
    }

    /// <summary>The number of lines in the group.</summary>
    public int Count(int groupRowId) => LineRowIds(groupRowId).Count;

    /// <summary>Puts the line (its row) into the group, out of any group it was in.</summary>
    public void Set(int groupRowId, int lineRowId)
    {
      DataLinksManager dlm = DataLinksManager;
      int oldGroup = GroupIdOfRow(dlm, lineRowId);
      var g = s_groups[Type(groupRowId) == GroupType.SignalLineGroup ? 1 : 0];
      if (oldGroup != -1)
        foreach (var each in s_groups)
          dlm.Unrelate(each.Relationship, each.GroupRole, oldGroup, each.LineRole, lineRowId);
      Relate(dlm.GetPnPDatabase(), g.Relationship, g.GroupRole, groupRowId, g.LineRole, lineRowId);
    }

    /// <summary>Moves the lines of one group into another and deletes the emptied group's row.</summary>
    public void Merge(long dwgId, int targetGroupRowId, int sourceGroupRowId)
    {
      DataLinksManager dlm = DataLinksManager;
      PnPDatabase db = dlm.GetPnPDatabase();
      var g = s_groups[Type(targetGroupRowId) == GroupType.SignalLineGroup ? 1 : 0];
      foreach (int line in LineRowIds(sourceGroupRowId))
      {
        foreach (var each in s_groups)
          dlm.Unrelate(each.Relationship, each.GroupRole, sourceGroupRowId, each.LineRole, line);
        Relate(db, g.Relationship, g.GroupRole, targetGroupRowId, g.LineRole, line);
      }
      PnPRow source = db.GetRow(sourceGroupRowId);
      if (source != null)
      {
        source.Delete();
        db.AcceptChanges();
      }
    }

    internal static void Relate(PnPDatabase db, string relationshipName, string role1, int rowId1, string role2, int rowId2)
    {
      PnPRelationshipType type = db.RelationshipTypes[relationshipName];
      var relationship = new PnPRelationship(type);
      relationship[role1] = rowId1;
      relationship[role2] = rowId2;
      type.Relationships.Add(relationship);
      db.AcceptChanges();
    }
  }

  public partial class OffpageConnectionManager
  {
    /// <summary>Connects two off-page connectors (rows), each out of any connection it had.</summary>
    public void Connect(int connectorRowId1, int connectorRowId2)
    {
      Disconnect(connectorRowId1);
      Disconnect(connectorRowId2);
      LineGroupManager.Relate(DataLinksManager.GetPnPDatabase(), "ConnectorsRelationship", "Connector1", connectorRowId1, "Connector2", connectorRowId2);
    }

    /// <summary>The row of the connector this one is connected to; -1 when none.</summary>
    public int GetConnectedRowId(int connectorRowId)
    {
      DataLinksManager dlm = DataLinksManager;
      foreach (int id in dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector1", connectorRowId, "Connector2"))
        return id;
      foreach (int id in dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector2", connectorRowId, "Connector1"))
        return id;
      return -1;
    }

    /// <summary>The drawing object of the connected connector; null when not connected or not drawn.</summary>
    public PpObjectId GetConnectedPpId(int connectorRowId)
    {
      int other = GetConnectedRowId(connectorRowId);
      if (other == -1)
        return null;
      PpObjectIdArray ids = DataLinksManager.FindAcPpObjectIds(other);
      return ids.Count == 0 ? null : ids.First.Value;
    }
  }

  public partial class Utils
  {
    /// <summary>Unlocks the drawing's locked layers, collecting the ones it unlocked.</summary>
    public static void setLayerUnLock(Database db, ObjectIdCollection lockedLayerIds)
    {
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
        foreach (ObjectId id in layers)
        {
          var layer = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
          if (layer.IsLocked)
          {
            layer.UpgradeOpen();
            layer.IsLocked = false;
            if (!lockedLayerIds.Contains(id))
              lockedLayerIds.Add(id);
          }
        }
        tr.Commit();
      }
    }

    /// <summary>Locks the layers again.</summary>
    public static void setLayerLock(Database db, ObjectIdCollection lockedLayerIds)
    {
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        foreach (ObjectId id in lockedLayerIds)
          ((LayerTableRecord)tr.GetObject(id, OpenMode.ForWrite)).IsLocked = true;
        tr.Commit();
      }
    }

    /// <summary>Redraws the line segments of a space, so their gaps follow the objects on them.</summary>
    public static void UpdateLineGaps(ObjectId spaceId)
    {
      using (Transaction tr = spaceId.Database.TransactionManager.StartTransaction())
      {
        foreach (ObjectId id in (AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForRead))
          if (tr.GetObject(id, OpenMode.ForRead) is LineSegment segment)
          {
            segment.UpgradeOpen();
            segment.RecordGraphicsModified(true);
          }
        tr.Commit();
      }
    }
  }

  public partial class PnIDStyleUtils
  {
    /// <summary>The style of the name in the working drawing: an annotation style or a graphical one.</summary>
    public static ObjectId GetStyleIdFromName(string name, bool bAnnotationStyle) => StyleUtils.GetStyleIdFromName(name, bAnnotationStyle, false);
  }
}
