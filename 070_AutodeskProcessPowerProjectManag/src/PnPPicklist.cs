using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>One value of a picklist: a row of PnPPicklistValues.</summary>
  public class PnPPicklistItem
  {
    public string Value { get; set; }

    public string Description { get; set; }

    /// <summary>The picklist the value belongs to.</summary>
    public PnPPicklist Owner { get; set; }

    public override string ToString()
    {
      return Value;
    }
  }

  /// <summary>A picklist of the part: a row of PnPPickLists with its values (rows of PnPPicklistValues with its id).</summary>
  public partial class PnPPicklist : List<PnPPicklistItem>
  {
    public string Name { get; set; }

    public string Type { get; set; }

    /// <summary>Whether a value not in the list may be typed.</summary>
    public bool AllowTextEdit { get; set; }

    /// <summary>Whether the values are shown with their descriptions.</summary>
    public bool DisplayDescription { get; set; }
  }

  /// <summary>The picklists of a part by name; an unknown name throws.</summary>
  public partial class PnPPicklistCollection : List<PnPPicklist>
  {
    /// <summary>Whether a picklist has the name.</summary>
    public bool Contains(string name)
    {
      return this.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public PnPPicklist this[string name]
    {
      get
      {
        PnPPicklist list = this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        if (null == list)
        {
          throw new KeyNotFoundException(name);
        }
        return list;
      }
    }
  }

  public abstract partial class Project
  {
    public const string PICKLISTSTABLE = "PnPPickLists";
    public const string PICKLISTVALUESTABLE = "PnPPicklistValues";
    public const string PicklistRegular = "Regular";

    /// <summary>The picklist of the lines' end connections.</summary>
    public const string PicklistEndConnection = "EndConnections";

    /// <summary>The part's picklists as its cache database holds them (PnPPickLists: PickListName, Type;
    /// PnPPicklistValues: PicklistId, PicklistValue, Description).</summary>
    public PnPPicklistCollection Picklists
    {
      get
      {
        PnPPicklistCollection lists = new PnPPicklistCollection();
        PnPDatabase db = this.CacheDatabase;
        lists.Database = db;
        if (null == db || !db.Tables.Contains(PICKLISTSTABLE))
        {
          return lists;
        }
        PnPTable values = db.Tables.Contains(PICKLISTVALUESTABLE) ? db.Tables[PICKLISTVALUESTABLE] : null;
        foreach (PnPRow row in db.Tables[PICKLISTSTABLE].Select())
        {
          PnPPicklist list = new PnPPicklist
          {
            RowId = row.RowId,
            ValuesTable = values,
            Name = Convert.ToString(row["PickListName"]),
            Type = row.Table.AllColumns.Contains("Type") ? Convert.ToString(row["Type"]) : PicklistRegular,
            AllowTextEdit = row.Table.AllColumns.Contains("AllowTextEdit") && !row.IsNull("AllowTextEdit") && Convert.ToBoolean(row["AllowTextEdit"]),
            DisplayDescription = row.Table.AllColumns.Contains("DisplayDescription") && !row.IsNull("DisplayDescription") && Convert.ToBoolean(row["DisplayDescription"])
          };
          if (null != values)
          {
            foreach (PnPRow v in values.Select("PicklistId=" + row.RowId))
            {
              list.Add(new PnPPicklistItem
              {
                Owner = list,
                Value = Convert.ToString(v["PicklistValue"]),
                Description = values.AllColumns.Contains("Description") ? Convert.ToString(v["Description"]) : null
              });
            }
          }
          lists.Add(list);
        }
        return lists;
      }
    }
  }
}
