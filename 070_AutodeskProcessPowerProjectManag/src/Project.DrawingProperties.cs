using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class DrawingProperty
  {
    /// <summary>The property's description (shown beside its name in the project setup's drawing properties page).</summary>
    public string Description { get; set; }
  }

  // The drawings' property categories as the project setup (015) edits them: the categories are the rows of
  // PnPDrawingCategories (CategoryName, DisplayName), a property is a column of PnPDrawings whose DRAWINGCATEGORY
  // attribute names its category ("General" when it has none) and whose DESCRIPTION attribute holds its description.
  public abstract partial class Project
  {
    public const string DRAWINGCATEGORIESTABLE = "PnPDrawingCategories";
    public const string DrawingCategoryAttribute = "DRAWINGCATEGORY";
    public const string DrawingPropertyDescriptionAttribute = "DESCRIPTION";

    private PnPTable DrawingCategoriesTable
    {
      get
      {
        PnPDatabase db = DataLinksManager?.GetPnPDatabase();
        return db != null && db.Tables.Contains(DRAWINGCATEGORIESTABLE) ? db.Tables[DRAWINGCATEGORIESTABLE] : null;
      }
    }

    private PnPTable DrawingsTable
    {
      get
      {
        PnPDatabase db = DataLinksManager?.GetPnPDatabase();
        return db != null && db.Tables.Contains(DRAWINGSTABLE) ? db.Tables[DRAWINGSTABLE] : null;
      }
    }

    /// <summary>Whether the part's database keeps drawing property categories.</summary>
    public bool HasDrawingPropertyCategories
    {
      get { return DrawingCategoriesTable != null; }
    }

    private IEnumerable<DrawingCategory> DrawingCategoryMetadata()
    {
      yield return new DrawingCategory { Name = GENERALCATEGORY, DisplayName = GENERALCATEGORY };
      PnPTable table = DrawingCategoriesTable;
      if (table == null)
        yield break;
      foreach (PnPRow row in table.Select())
      {
        string name = Convert.ToString(row["CategoryName"]);
        if (string.Equals(name, GENERALCATEGORY, StringComparison.OrdinalIgnoreCase))
          continue;
        string displayName = table.AllColumns.Contains("DisplayName") ? Convert.ToString(row["DisplayName"]) : null;
        yield return new DrawingCategory { Name = name, DisplayName = displayName ?? string.Empty };
      }
    }

    private static bool IsInDrawingCategory(PnPTable table, string columnName, string category)
    {
      string own = table.GetColumnAttribute(columnName, DrawingCategoryAttribute);
      if (string.IsNullOrEmpty(own))
        own = GENERALCATEGORY;
      return category == null || string.Equals(own, category, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The property of the category with the name; null when the category has none of that name.</summary>
    public DrawingProperty GetDrawingPropertyMetadata(string category, string name)
    {
      return GetDrawingPropertyMetadata(category).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Writes the property's description (and display name) to its column of the drawings table.</summary>
    public void UpdateDrawingProperty(DrawingProperty property)
    {
      PnPTable table = DrawingsTable;
      if (table == null || !table.AllColumns.Contains(property.Name))
        throw new ArgumentException("No drawing property " + property.Name + ".", nameof(property));
      table.SetColumnAttribute(property.Name, DrawingPropertyDescriptionAttribute, property.Description ?? string.Empty);
      if (!string.IsNullOrEmpty(property.DisplayName))
        table.SetColumnAttribute(property.Name, "DisplayName", property.DisplayName);
    }

    /// <summary>Adds a category (a PnPDrawingCategories row); false when the part keeps no categories or has one of the name.</summary>
    public bool AddDrawingCategory(string name, string displayName)
    {
      PnPTable table = DrawingCategoriesTable;
      if (table == null || GetDrawingCategoryMetadata().Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
        return false;
      PnPRow row = table.NewRow();
      row["CategoryName"] = name;
      if (table.AllColumns.Contains("DisplayName"))
        row["DisplayName"] = displayName;
      table.Rows.Add(row);
      return true;
    }

    /// <summary>Removes a category and its properties (their columns of the drawings table); "General" stays.</summary>
    public bool RemoveDrawingCategory(string name)
    {
      PnPTable table = DrawingCategoriesTable;
      if (table == null || string.Equals(name, GENERALCATEGORY, StringComparison.OrdinalIgnoreCase))
        return false;
      PnPRow[] rows = table.Select().Where(r => string.Equals(Convert.ToString(r["CategoryName"]), name, StringComparison.OrdinalIgnoreCase)).ToArray();
      if (rows.Length == 0)
        return false;
      foreach (DrawingProperty property in GetDrawingPropertyMetadata(name).ToList())
        DrawingsTable.Columns.Remove(property.Name);
      foreach (PnPRow row in rows)
        row.Delete();
      return true;
    }

    /// <summary>Adds a text property to a category (a column of the drawings table); false when a column has the name.</summary>
    public bool AddDrawingProperty(string category, string name, string description)
    {
      PnPTable table = DrawingsTable;
      if (table == null || table.AllColumns.Contains(name))
        return false;
      table.Columns.Add(new PnPColumn(name, typeof(string), 255));
      table.SetColumnAttribute(name, DrawingCategoryAttribute, category);
      table.SetColumnAttribute(name, DrawingPropertyDescriptionAttribute, description ?? string.Empty);
      return true;
    }

    /// <summary>Removes a property of a category (its column of the drawings table).</summary>
    public bool RemoveDrawingProperty(string category, string name)
    {
      if (GetDrawingPropertyMetadata(category, name) == null)
        return false;
      DrawingsTable.Columns.Remove(name);
      return true;
    }
  }
}
