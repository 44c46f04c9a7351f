using System.Xml;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.ProjectManager.Acquisition
{
  /// <summary>A property a value is acquired from or into.</summary>
  public abstract class PnPProperty
  {
    protected PnPProperty(string propertyName)
    {
      PropertyName = propertyName;
    }

    public string PropertyName { get; private set; }
  }

  /// <summary>A property of the rows of a class.</summary>
  public class PnPObjectProperty : PnPProperty
  {
    public PnPObjectProperty(string className, string propertyName)
      : base(propertyName)
    {
      ClassName = className;
    }

    public string ClassName { get; private set; }

    public override string ToString()
    {
      return ClassName + "." + PropertyName;
    }
  }

  /// <summary>A property of the project (a project variable).</summary>
  public class PnPProjectProperty : PnPProperty
  {
    public PnPProjectProperty(string propertyName)
      : base(propertyName)
    {
    }

    /// <summary>The settings category the property is in.</summary>
    public string CategoryName { get; set; } = Project.GENERALCATEGORY;

    public override string ToString()
    {
      return "Project." + PropertyName;
    }
  }

  /// <summary>A property of the drawing that holds the row.</summary>
  public class PnPDrawingProperty : PnPProperty
  {
    public PnPDrawingProperty(string propertyName)
      : base(propertyName)
    {
    }

    /// <summary>The drawing property category the property is in.</summary>
    public string CategoryName { get; set; } = Project.GENERALCATEGORY;

    public override string ToString()
    {
      return "Drawing." + PropertyName;
    }
  }

  /// <summary>That a class property (the target) takes its value from another property (the source).</summary>
  public partial class PnPAcquisitionDefinition
  {
    public PnPAcquisitionDefinition(PnPProperty sourceProperty, PnPObjectProperty targetProperty)
    {
      SourceProperty = sourceProperty;
      TargetProperty = targetProperty;
    }

    public PnPProperty SourceProperty { get; private set; }

    public PnPObjectProperty TargetProperty { get; private set; }

    /// <summary>The target takes the source's value when the object is made only, not on later changes of the source.</summary>
    public bool InitializeOnly { get; set; }
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The section of the part's settings that lists its acquisition definitions.</summary>
    public const string AcquisitionsSection = "AcquisitionDefinitions";

    /// <summary>
    /// The definition whose target is the class property (that very class), or null. The part's settings list them as
    /// &lt;AcquisitionDefinitions&gt;&lt;Acquisition TargetClass=".." TargetProperty=".." Source="Object|Project|Drawing"
    /// SourceClass=".." SourceProperty=".."/&gt;...
    /// </summary>
    public PnPAcquisitionDefinition GetAcquisitionDefinition(PnPObjectProperty target)
    {
      XmlElement section = DocumentElement == null ? null : DocumentElement.SelectSingleNode(AcquisitionsSection) as XmlElement;
      if (null == section || null == target)
      {
        return null;
      }
      foreach (XmlElement def in section.SelectNodes("Acquisition"))
      {
        if (!string.Equals(def.GetAttribute("TargetClass"), target.ClassName, StringComparison.OrdinalIgnoreCase)
          || !string.Equals(def.GetAttribute("TargetProperty"), target.PropertyName, StringComparison.OrdinalIgnoreCase))
        {
          continue;
        }
        string sourceName = def.GetAttribute("SourceProperty");
        switch (def.GetAttribute("Source"))
        {
          case "Project":
            return new PnPAcquisitionDefinition(new PnPProjectProperty(sourceName), target);
          case "Drawing":
            return new PnPAcquisitionDefinition(new PnPDrawingProperty(sourceName), target);
          default:
            return new PnPAcquisitionDefinition(new PnPObjectProperty(def.GetAttribute("SourceClass"), sourceName), target);
        }
      }
      return null;
    }

    /// <summary>Whether the property of the class (or of one of its base classes) acquires its value.</summary>
    public bool IsAcquisitionProperty(string className, string propertyName)
    {
      return null != FindAcquisitionDefinition(className, propertyName);
    }

    /// <summary>
    /// How the row's property gets its value (kept in the row's PnPAcquisition column as "Property=flags;..."); Acquired
    /// when nothing is kept for it; null when the property acquires nothing or there is no such row.
    /// </summary>
    public AcquisitionStatus? GetAcquisitionStatus(int rowId, string propertyName)
    {
      PnPRow row = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase().GetRow(rowId);
      if (null == row || null == FindAcquisitionDefinition(row.Table.Name, propertyName))
      {
        return null;
      }
      int flags;
      string kept;
      return ReadAcquisitionStates(row).TryGetValue(propertyName, out kept) && int.TryParse(kept, out flags)
        ? (AcquisitionStatus)flags : AcquisitionStatus.Acquired;
    }

    /// <summary>Keeps how the row's property gets its value; false when the row has no acquisition column.</summary>
    public bool SetAcquisitionStatus(int rowId, string propertyName, AcquisitionStatus status)
    {
      PnPRow row = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase().GetRow(rowId);
      if (null == row || !row.Table.AllColumns.Contains(ACQUISITIONCOLUMN))
      {
        return false;
      }
      Dictionary<string, string> states = ReadAcquisitionStates(row);
      states[propertyName] = ((int)status).ToString(System.Globalization.CultureInfo.InvariantCulture);
      row[ACQUISITIONCOLUMN] = string.Join(";", states.Select(s => s.Key + "=" + s.Value));
      return true;
    }

    /// <summary>
    /// Sets the row's property to its source's value while it is acquired: a project variable, a property of the
    /// row's drawing, or the property of the row of the source class related to it (when exactly one is).
    /// </summary>
    public bool RefreshAcquisitionValue(int rowId, string propertyName)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      PnPRow row = null == db ? null : db.GetRow(rowId);
      AcquisitionStatus? status = GetAcquisitionStatus(rowId, propertyName);
      if (null == row || !status.HasValue || (status.Value & AcquisitionStatus.Overridden) != 0)
      {
        return false;
      }
      PnPProperty source = FindAcquisitionDefinition(row.Table.Name, propertyName).SourceProperty;
      object value = null;
      if (source is PnPProjectProperty)
      {
        string text = null;
        if (GetProjectVariable(source.PropertyName, ref text))
        {
          value = text;
        }
      }
      else if (source is PnPDrawingProperty)
      {
        PnPDataLinksRowDrawing(rowId, source.PropertyName, ref value);
      }
      else
      {
        string sourceClass = ((PnPObjectProperty)source).ClassName;
        List<PnPRow> related = db.RelationshipTypes.SelectMany(type => type.SelectHasRowId(rowId)
            .SelectMany(rel => type.RoleTypes.Select(role => rel[role.Name])))
          .Where(id => id != rowId).Distinct().Select(id => db.GetRow(id))
          .Where(r => null != r && r.Table.IsKindOf(sourceClass)).ToList();
        if (related.Count == 1)
        {
          value = related[0][source.PropertyName];
        }
      }
      if (null != value)
      {
        row[propertyName] = value;
      }
      return null != value;
    }

    private PnPAcquisitionDefinition FindAcquisitionDefinition(string className, string propertyName)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      for (PnPTable table = null == db || !db.Tables.Contains(className) ? null : db.Tables[className]; null != table; table = table.BaseTable)
      {
        PnPAcquisitionDefinition def = GetAcquisitionDefinition(new PnPObjectProperty(table.Name, propertyName));
        if (null != def)
        {
          return def;
        }
      }
      return null;
    }

    private static Dictionary<string, string> ReadAcquisitionStates(PnPRow row)
    {
      Dictionary<string, string> states = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      if (!row.Table.AllColumns.Contains(ACQUISITIONCOLUMN) || row.IsNull(ACQUISITIONCOLUMN))
      {
        return states;
      }
      foreach (string pair in Convert.ToString(row[ACQUISITIONCOLUMN]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int eq = pair.IndexOf('=');
        if (eq > 0)
        {
          states[pair.Substring(0, eq)] = pair.Substring(eq + 1);
        }
      }
      return states;
    }

    /// <summary>The property of the drawing (PnPDrawings row) that holds an object linked to the row.</summary>
    private void PnPDataLinksRowDrawing(int rowId, string propertyName, ref object value)
    {
      foreach (DataLinks.PpObjectId id in DataLinksManager.FindAcPpObjectIds(rowId))
      {
        PnPRow dwg = DataLinksManager.GetPnPDatabase().GetRow(id.DwgId);
        if (null != dwg && dwg.Table.AllColumns.Contains(propertyName))
        {
          value = dwg[propertyName];
          return;
        }
      }
    }
  }
}
