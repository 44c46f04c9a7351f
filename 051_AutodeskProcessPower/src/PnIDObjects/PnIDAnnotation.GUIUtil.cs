using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPCommonDbx;

// Members 006 (PnIDGUIUtil) calls on annotations: a new annotation placed for an object, its style and format strings
// (the attribute texts of its style's block, such as "{Tag}"), the values it shows, and the drawing check of them.
namespace Autodesk.ProcessPower.PnIDObjects
{
  public partial class PnIDAnnotation
  {
    /// <summary>A new annotation, not yet in a drawing (Create places it).</summary>
    public unsafe PnIDAnnotation() : this((IntPtr)Module1.New<AcPpPnIDAnnotation>("AcPpPnIDAnnotation"), true) {
    }

    /// <summary>
    /// Places the annotation of the style at the point for the target object, in the target's space, and records it on
    /// the target asset. Its format strings are those of the style; it shows their values now.
    /// </summary>
    public unsafe void Create(Point3d position, ObjectId styleId, ObjectId targetId, ObjectId ownerId, bool bHasLeaderLine, bool bFreeStanding)
    {
      AcPpPnIDAnnotation* annotation = GetImpObj();
      annotation->Position = position;
      annotation->StyleId = Module1.ToNativeId(styleId);
      annotation->TargetId = Module1.ToNativeId(targetId);
      annotation->HasLeaderLine = bHasLeaderLine ? (byte)1 : (byte)0;
      annotation->FreeStanding = bFreeStanding || targetId.IsNull ? (byte)1 : (byte)0;
      Database db = (targetId.IsNull ? styleId : targetId).Database;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        Module1.SetString(ref annotation->FormatStrings, string.Join("\n", AnnotationUtil.StyleFormatStrings(styleId, tr)));
        ObjectId spaceId = ownerId.IsNull ? (targetId.IsNull ? db.CurrentSpaceId : ((Entity)tr.GetObject(targetId, OpenMode.ForRead)).BlockId) : ownerId;
        ((BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForWrite)).AppendEntity(this);
        tr.AddNewlyCreatedDBObject(this, true);
        if (!targetId.IsNull && tr.GetObject(targetId, OpenMode.ForWrite) is Asset asset)
          ((AcPpAsset*)asset.GetImpObj())->AnnotationId = Module1.ToNativeId(ObjectId);
        ShownValues = Evaluate();
        tr.Commit();
      }
      GC.KeepAlive(this);
    }

    /// <summary>The annotation's style.</summary>
    public unsafe ObjectId StyleId
    {
      get
      {
        ObjectId result = Module1.ToObjectId(GetImpObj()->StyleId);
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        AssertWriteEnabled();
        GetImpObj()->StyleId = Module1.ToNativeId(value);
        GC.KeepAlive(this);
      }
    }

    /// <summary>Where the annotation stands.</summary>
    public unsafe Point3d Position
    {
      get
      {
        Point3d result = GetImpObj()->Position;
        GC.KeepAlive(this);
        return result;
      }
    }

    private unsafe string[] FormatStrings
    {
      get
      {
        string joined = GetImpObj()->FormatStrings == null ? string.Empty : new string(GetImpObj()->FormatStrings);
        GC.KeepAlive(this);
        return joined.Length == 0 ? new string[0] : joined.Split('\n');
      }
      set
      {
        Module1.SetString(ref GetImpObj()->FormatStrings, string.Join("\n", value));
        GC.KeepAlive(this);
      }
    }

    public override int NumFormatStrings => FormatStrings.Length;

    public override string GetPreProcFormatString(int index) => FormatStrings[index];

    public string GetFormatString(int index) => FormatStrings[index];

    public void SetPreProcFormatString(int index, string format)
    {
      AssertWriteEnabled();
      string[] formats = FormatStrings;
      formats[index] = format;
      FormatStrings = formats;
    }

    /// <summary>The values the annotation shows, one per format string, as last updated.</summary>
    public string[] ShownValues
    {
      get { return ReadXData(ShownValuesApp) ?? new string[0]; }
      set { WriteXData(ShownValuesApp, value); }
    }

    /// <summary>The format strings' values for the target now.</summary>
    public string[] Evaluate()
    {
      var tools = new FormatToolsUtil();
      return FormatStrings.Select(f => tools.Evaluate(f, TargetId)).ToArray();
    }

    private const string ShownValuesApp = "PnPAnnotationValues";

    private string[] ReadXData(string app)
    {
      ResultBuffer buffer = GetXDataForApplication(app);
      return buffer?.AsArray().Skip(1).Select(v => (string)v.Value).ToArray();
    }

    private void WriteXData(string app, string[] values)
    {
      using (Transaction tr = Database.TransactionManager.StartTransaction())
      {
        var apps = (RegAppTable)tr.GetObject(Database.RegAppTableId, OpenMode.ForRead);
        if (!apps.Has(app))
        {
          apps.UpgradeOpen();
          var record = new RegAppTableRecord { Name = app };
          apps.Add(record);
          tr.AddNewlyCreatedDBObject(record, true);
        }
        tr.Commit();
      }
      var data = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, app) };
      data.AddRange(values.Select(v => new TypedValue((int)DxfCode.ExtendedDataAsciiString, v)));
      XData = new ResultBuffer(data.ToArray());
    }
  }

  public static partial class AnnotationUtil
  {
    public static bool isAnnotationType(ObjectId id) => !id.IsNull && id.GetObject(OpenMode.ForRead) is PnIDAnnotation;

    public static ObjectId annotationStyleId(ObjectId id) => id.GetObject(OpenMode.ForRead) is PnIDAnnotation annotation ? annotation.StyleId : ObjectId.Null;

    /// <summary>Gives the annotation another style, with that style's format strings.</summary>
    public static void ReplaceAnnotationStyle(ObjectId annotationId, ObjectId styleId, bool bKeepFormatStrings)
    {
      using (Transaction tr = annotationId.Database.TransactionManager.StartTransaction())
      {
        var annotation = (PnIDAnnotation)tr.GetObject(annotationId, OpenMode.ForWrite);
        annotation.StyleId = styleId;
        if (!bKeepFormatStrings)
        {
          string[] formats = StyleFormatStrings(styleId, tr).ToArray();
          for (int i = 0; i < formats.Length && i < annotation.NumFormatStrings; i++)
            annotation.SetPreProcFormatString(i, formats[i]);
        }
        tr.Commit();
      }
    }

    private const string BlockAnnotationStyleKey = "PnPAnnotationStyle";

    /// <summary>Records which annotation style the annotation in a block definition uses (null removes it).</summary>
    public static void addAnnotationDataToBlockDef(ObjectId blockId, ObjectId styleId)
    {
      using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
      {
        DBObject block = tr.GetObject(blockId, OpenMode.ForWrite);
        if (block.ExtensionDictionary.IsNull)
          block.CreateExtensionDictionary();
        var dictionary = (DBDictionary)tr.GetObject(block.ExtensionDictionary, OpenMode.ForWrite);
        if (dictionary.Contains(BlockAnnotationStyleKey))
          tr.GetObject(dictionary.GetAt(BlockAnnotationStyleKey), OpenMode.ForWrite).Erase();
        if (!styleId.IsNull)
        {
          var record = new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.SoftPointerId, styleId)) };
          dictionary.SetAt(BlockAnnotationStyleKey, record);
          tr.AddNewlyCreatedDBObject(record, true);
        }
        tr.Commit();
      }
    }

    public static ObjectId getAnnotationStyleFromBlockDef(ObjectId blockId)
    {
      using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
      {
        DBObject block = tr.GetObject(blockId, OpenMode.ForRead);
        if (block.ExtensionDictionary.IsNull)
          return ObjectId.Null;
        var dictionary = (DBDictionary)tr.GetObject(block.ExtensionDictionary, OpenMode.ForRead);
        if (!dictionary.Contains(BlockAnnotationStyleKey))
          return ObjectId.Null;
        var record = (Xrecord)tr.GetObject(dictionary.GetAt(BlockAnnotationStyleKey), OpenMode.ForRead);
        return (ObjectId)record.Data.AsArray()[0].Value;
      }
    }

    /// <summary>Redraws the references of the block.</summary>
    public static void refreshRepresentations(ObjectId blockId)
    {
      using (Transaction tr = blockId.Database.TransactionManager.StartTransaction())
      {
        var block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
        foreach (ObjectId id in block.GetBlockReferenceIds(true, false))
          ((Entity)tr.GetObject(id, OpenMode.ForWrite)).RecordGraphicsModified(true);
        tr.Commit();
      }
    }

    /// <summary>The format strings of an annotation style: the texts of its block's attribute definitions, in order.</summary>
    internal static IEnumerable<string> StyleFormatStrings(ObjectId styleId, Transaction tr)
    {
      if (styleId.IsNull || !(tr.GetObject(styleId, OpenMode.ForRead) is Styles.Style style) || style.BlockTableRecord.IsNull)
        yield break;
      foreach (ObjectId id in (BlockTableRecord)tr.GetObject(style.BlockTableRecord, OpenMode.ForRead))
        if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition)
          yield return definition.TextString;
    }
  }

  /// <summary>One annotation the drawing check found out of date: what it shows against what it would show now.</summary>
  public class AnnotationCheckInfo
  {
    public ObjectId AnnotationId { get; set; } = ObjectId.Null;
    public ObjectId TargetId { get; set; } = ObjectId.Null;
    public ObjectId RevCloudId { get; set; } = ObjectId.Null;
    public AnnotationSpaceType SpaceType { get; set; } = AnnotationSpaceType.ModelSpace;
    public Matrix3d TransformMat { get; set; } = Matrix3d.Identity;
    /// <summary>Each value shown that differs: (shown, value now).</summary>
    public List<KeyValuePair<string, string>> AnnotationDiffList { get; } = new List<KeyValuePair<string, string>>();
  }

  public static class PnIDAnnotationUtils
  {
    /// <summary>The annotation's shown values against its values now; an info without annotation id when they agree.</summary>
    public static AnnotationCheckInfo CheckAnnotation(ObjectId annotationId)
    {
      var info = new AnnotationCheckInfo();
      if (!(annotationId.GetObject(OpenMode.ForRead) is PnIDAnnotation annotation) || annotation.TargetId.IsNull)
        return info;
      string[] shown = annotation.ShownValues, now = annotation.Evaluate();
      for (int i = 0; i < now.Length; i++)
      {
        string old = i < shown.Length ? shown[i] : string.Empty;
        if (old != now[i])
          info.AnnotationDiffList.Add(new KeyValuePair<string, string>(old, now[i]));
      }
      if (info.AnnotationDiffList.Count > 0)
      {
        info.AnnotationId = annotationId;
        info.TargetId = annotation.TargetId;
      }
      return info;
    }
  }

  public partial class AssetUtil
  {
    public static Asset createControlValveBody(ObjectId styleId) => NewAsset(styleId, AcPpAsset.AssetType.ControlValve);

    public static Asset createControlValveActuator(ObjectId styleId) => NewAsset(styleId, AcPpAsset.AssetType.Actuator);

    /// <summary>Puts the actuator on top of the valve body: at the body's position, turned as the body.</summary>
    public static unsafe void AlignControlValveBodyAndActuator(Asset body, Asset actuator)
    {
      var actuatorImp = (AcPpAsset*)actuator.GetImpObj();
      var bodyImp = (AcPpAsset*)body.GetImpObj();
      actuatorImp->Position = bodyImp->Position;
      actuatorImp->XAxisAngle = bodyImp->XAxisAngle;
      actuatorImp->OwnerAssetId = Module1.ToNativeId(body.ObjectId);
    }

    private static unsafe Asset NewAsset(ObjectId styleId, AcPpAsset.AssetType type)
    {
      AcPpAsset* native = Module1.New<AcPpAsset>("AcPpAsset");
      native->Type = type;
      native->Entity.StyleId = Module1.ToNativeId(styleId);
      return new Asset((IntPtr)native, true);
    }
  }
}
