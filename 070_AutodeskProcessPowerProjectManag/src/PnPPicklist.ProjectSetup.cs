using System;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  // Members the project setup's picklist pages (015) call: new and removed picklists, written to the part's
  // PnPPickLists/PnPPicklistValues rows, and a picklist copied into a part (shared lists, import).
  public partial class PnPPicklistCollection
  {
    /// <summary>The part's cache database the lists were read from; null when the part has none.</summary>
    internal PnPDatabase Database { get; set; }

    /// <summary>A new, empty regular picklist of the part (a PnPPickLists row).</summary>
    public PnPPicklist Add(string name, string description, bool shared)
    {
      PnPPicklist list = NewList(new PnPPicklist(), name, Project.PicklistRegular);
      list.IsShared = shared;
      return list;
    }

    /// <summary>A new, empty symbol picklist for a class's property (named by PnPSymbolPicklistHelper.GetPicklistName).</summary>
    public PnPSymbolPicklist Add(string className, string propertyName, string description)
    {
      return (PnPSymbolPicklist)NewList(new PnPSymbolPicklist(), SymbolPicklists.PnPSymbolPicklistHelper.GetPicklistName(className, propertyName), Project.PicklistSymbol);
    }

    /// <summary>Removes the picklist of the name and its values; false when the part has none of that name.</summary>
    public bool Remove(string name)
    {
      PnPPicklist list = this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
      if (null == list)
        return false;
      if (null != Database && Database.Tables.Contains(Project.PICKLISTSTABLE) && list.RowId > 0)
      {
        foreach (PnPRow value in list.ValuesTable?.Select("PicklistId=" + list.RowId) ?? new PnPRow[0])
          value.Delete();
        foreach (PnPRow row in Database.Tables[Project.PICKLISTSTABLE].Select("PnPID=" + list.RowId))
          row.Delete();
      }
      return Remove(list);
    }

    internal PnPPicklist NewList(PnPPicklist list, string name, string type)
    {
      if (Contains(name))
        throw new ArgumentException("A picklist named " + name + " exists.", nameof(name));
      list.Name = name;
      list.Type = type;
      if (null != Database && Database.Tables.Contains(Project.PICKLISTSTABLE))
      {
        PnPTable table = Database.Tables[Project.PICKLISTSTABLE];
        PnPRow row = table.NewRow();
        row["PickListName"] = name;
        if (table.AllColumns.Contains("Type"))
          row["Type"] = type;
        table.Rows.Add(row);
        list.RowId = row.RowId;
        list.ValuesTable = Database.Tables.Contains(Project.PICKLISTVALUESTABLE) ? Database.Tables[Project.PICKLISTVALUESTABLE] : null;
      }
      Add(list);
      return list;
    }
  }

  public partial class PnPPicklist
  {
    /// <summary>Whether the list's values are given by the project (a class's symbol list): they are not added or removed by hand.</summary>
    public bool IsReadOnly
    {
      get { return Type == Project.PicklistSymbol; }
    }
  }

  public abstract partial class Project
  {
    /// <summary>Writes the picklist into this part under its own name, replacing the part's list of that name.</summary>
    public void AddOrReplacePickList(PnPPicklist picklist)
    {
      AddOrReplacePickList(picklist, picklist.Name);
    }

    /// <summary>Writes the picklist's values into this part under the name, replacing the part's list of that name.</summary>
    public void AddOrReplacePickList(PnPPicklist picklist, string name)
    {
      PnPPicklistCollection lists = Picklists;
      lists.Remove(name);
      PnPPicklist copy = lists.NewList(picklist.Type == PicklistSymbol ? new PnPSymbolPicklist() : new PnPPicklist(), name, picklist.Type ?? PicklistRegular);
      copy.IsShared = picklist.IsShared;
      foreach (PnPPicklistItem item in picklist.ToList())
        copy.Add(item.Value, item.Description);
    }
  }
}

namespace Autodesk.ProcessPower.ProjectManager.SymbolPicklists
{
  /// <summary>The names of the symbol picklists of classes' properties.</summary>
  public static class PnPSymbolPicklistHelper
  {
    /// <summary>The name of the symbol picklist of a class's property: "Class.Property".</summary>
    public static string GetPicklistName(string className, string propertyName)
    {
      return className + "." + propertyName;
    }
  }
}
