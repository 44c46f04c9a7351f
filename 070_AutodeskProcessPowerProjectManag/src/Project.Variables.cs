using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The table of the part's named values (Name, Value) in its cache database.</summary>
    public const string ProjectVariablesTable = "PnPProjectVariables";

    /// <summary>The value of the part's named variable; false (value unchanged) when the part has none of that name.</summary>
    public bool GetProjectVariable(string name, ref string value)
    {
      PnPRow row = FindProjectVariable(name);
      if (null == row)
      {
        return false;
      }
      value = row.IsNull("Value") ? string.Empty : Convert.ToString(row["Value"]);
      return true;
    }

    /// <summary>Sets the part's named variable, adding its row when there is none; the change stays pending until accepted.</summary>
    public void SetProjectVariable(string name, string value)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      if (null == db || !db.Tables.Contains(ProjectVariablesTable))
      {
        return;
      }
      PnPRow row = FindProjectVariable(name);
      if (null == row)
      {
        PnPTable table = db.Tables[ProjectVariablesTable];
        row = table.NewRow();
        row["Name"] = name;
        row["Value"] = value;
        table.Rows.Add(row);
        return;
      }
      row["Value"] = value;
    }

    private PnPRow FindProjectVariable(string name)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      if (null == db || !db.Tables.Contains(ProjectVariablesTable))
      {
        return null;
      }
      return db.Tables[ProjectVariablesTable].Select("Name = " + PnPDatabase.ToSQLLiteral(name)).FirstOrDefault();
    }
  }
}
