using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Kinds of project categories read by name: the picklists.</summary>
  public enum CategoryType
  {
    PickList,
    PickLists = PickList,
    // a picklist's values, under the name the ortho drawings UI (022) reads them by
    Values = PickList,
    // the part's settings (category/name), as the iso title block setup (074) reads them
    Project = 1
  }

  /// <summary>The entries of a category: value and description.</summary>
  public class Catalog : Dictionary<string, string>
  {
  }

  /// <summary>A category of the part's settings (a settings section holding plain values).</summary>
  public class ProjectCategory
  {
    public string Name { get; set; }
    public string DisplayName { get; set; }
  }

  /// <summary>A category of the drawings' properties (the columns of the drawings table).</summary>
  public class DrawingCategory
  {
    public string Name { get; set; }
    public string DisplayName { get; set; }
  }

  public partial class DrawingProperty
  {
    public string Category { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
  }

  // Members 006 (PnIDGUIUtil) calls: picklists by category, the settings and drawing property metadata, and the flag
  // that keeps the part's files from being checked for outside changes while the caller writes them.
  public abstract partial class Project
  {
    public bool SuppressTimestampChecks { get; set; }

    /// <summary>The drawing's file in the workspace; a local project's files are where they lie, so there is nothing to fetch.</summary>
    public string GetResolvedWorkspaceFilePath(PnPProjectFile file, bool bResolve, bool bDownload, bool bWait, bool bShowProgress)
    {
      return GetResolvedWorkspaceFilePath(file, bResolve);
    }

    public List<string> GetCategoryNames(CategoryType type) => Picklists.Select(p => p.Name).ToList();

    public Catalog GetCategoryDetails(CategoryType type, string name)
    {
      var catalog = new Catalog();
      if (Picklists.Contains(name))
        foreach (PnPPicklistItem item in Picklists[name])
          catalog[item.Value] = item.Description ?? string.Empty;
      return catalog;
    }

    /// <summary>The settings sections whose children are all plain values.</summary>
    public List<ProjectCategory> GetProjectCategoryMetadata() => ProjectCategoryMetadata().ToList();

    private IEnumerable<ProjectCategory> ProjectCategoryMetadata()
    {
      if (DocumentElement == null)
        yield break;
      foreach (XmlElement section in DocumentElement.ChildNodes.OfType<XmlElement>())
        if (section.HasChildNodes && section.ChildNodes.OfType<XmlElement>().Any() && section.ChildNodes.OfType<XmlElement>().All(IsPlainValue))
          yield return new ProjectCategory { Name = section.Name, DisplayName = section.GetAttribute("DisplayName") };
    }

    public List<ProjectProperty> GetProjectPropertyMetadata(string category) => ProjectPropertyMetadata(category).ToList();

    private IEnumerable<ProjectProperty> ProjectPropertyMetadata(string category)
    {
      XmlElement section = DocumentElement?.SelectSingleNode(category) as XmlElement;
      if (section == null)
        yield break;
      foreach (XmlElement element in section.ChildNodes.OfType<XmlElement>().Where(IsPlainValue))
      {
        string displayName = element.GetAttribute("DisplayName");
        yield return new ProjectProperty(category, element.Name) { DisplayName = string.IsNullOrEmpty(displayName) ? element.Name : displayName };
      }
    }

    private static bool IsPlainValue(XmlElement element) => !element.ChildNodes.OfType<XmlElement>().Any();

    /// <summary>The drawings' property categories: "General" and the rows of PnPDrawingCategories.</summary>
    public List<DrawingCategory> GetDrawingCategoryMetadata() => DrawingCategoryMetadata().ToList();

    /// <summary>The columns of the drawings table (their DisplayName attribute, else the name).</summary>
    public IEnumerable<DrawingProperty> GetDrawingPropertyMetadata(string category)
    {
      PnPDatabase db = DataLinksManager?.GetPnPDatabase();
      if (db == null || !db.Tables.Contains(DRAWINGSTABLE))
        yield break;
      PnPTable table = db.Tables[DRAWINGSTABLE];
      foreach (PnPColumn column in table.Columns)
      {
        if (!IsInDrawingCategory(table, column.Name, category))
          continue;
        string displayName = table.GetColumnAttribute(column.Name, "DisplayName");
        yield return new DrawingProperty { Category = category, Name = column.Name, DisplayName = string.IsNullOrEmpty(displayName) ? column.Name : displayName,
                                           Description = table.GetColumnAttribute(column.Name, DrawingPropertyDescriptionAttribute) ?? string.Empty };
      }
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>The name of the part ("PnId", "Piping", ...) whose drawings hold the database; null when none.</summary>
    public static string GetProjectPartTypeFromDrawingFile(Database db)
    {
      foreach (PlantProject plant in PlantProject.OpenProjects)
        foreach (Project part in plant.ProjectParts)
          if (part.DataLinksManager != null && part.DataLinksManager.GetDrawingId(db) > 0)
            return plant.ProjectParts.ProjectPartName(part);
      return null;
    }
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  // Members 036's tagging dialog calls: a drawing's property values, and the counters that automatic tag fields
  // number from (kept as project variables "Autogen.<key>" for the project, "Autogen.<drawing guid>.<key>" for a
  // drawing, each "next value;step", starting at 1 with step 1).
  public abstract partial class Project
  {
    /// <summary>A property of the drawing with the guid (a column of its row in the drawings table).</summary>
    public bool GetDrawingPropertyValue(string drawingGuid, string category, string propertyName, ref string value)
    {
      DataLinks.DataLinksManager dlm = DataLinksManager;
      int drawingId = dlm == null ? -1 : dlm.GetDrawingId(drawingGuid);
      DataObjects.PnPRow row = drawingId < 0 ? null : dlm.GetPnPDatabase().GetRow(drawingId);
      if (row == null || !row.Table.AllColumns.Contains(propertyName))
        return false;
      value = row.IsNull(propertyName) ? string.Empty : System.Convert.ToString(row[propertyName]);
      return true;
    }

    public void GetProjectAutogenPropertyValue(string key, ref int value, ref int step) => ReadAutogen("Autogen." + key, out value, out step);

    public void GetDrawingAutogenPropertyValue(string drawingGuid, string key, ref int value, ref int step) => ReadAutogen("Autogen." + drawingGuid + "." + key, out value, out step);

    /// <summary>Takes the counter's next value and moves it on by its step.</summary>
    public void GetProjectAutogenNextValue(string key, ref int value) => value = TakeAutogen("Autogen." + key);

    public void GetDrawingAutogenNextValue(string drawingGuid, string key, ref int value) => value = TakeAutogen("Autogen." + drawingGuid + "." + key);

    private void ReadAutogen(string name, out int value, out int step)
    {
      string text = null;
      string[] parts = GetProjectVariable(name, ref text) ? text.Split(';') : new string[0];
      if (parts.Length != 2 || !int.TryParse(parts[0], out value) || !int.TryParse(parts[1], out step))
      {
        value = 1;
        step = 1;
      }
    }

    private int TakeAutogen(string name)
    {
      ReadAutogen(name, out int value, out int step);
      SetProjectVariable(name, (value + step) + ";" + step);
      return value;
    }
  }
}
