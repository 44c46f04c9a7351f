using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  public static partial class Utils
  {
    /// <summary>
    /// The values of a line group of the piping part (its properties but the system ones, by name) as the iso setup's
    /// sample shows them; empty when there is no such line group.
    /// </summary>
    public static List<KeyValuePair<string, string>> GetLineGroupProperties(int lineGroupRowId, string isoPath)
    {
      var values = new List<KeyValuePair<string, string>>();
      Project piping = PlantApplication.ProjectPart("Piping");
      PnPDatabase db = piping?.DataLinksManager?.GetPnPDatabase();
      PnPRow row = lineGroupRowId < 0 || db == null ? null : db.GetRow(lineGroupRowId);
      if (row == null)
        return values;
      foreach (PnPColumn column in row.Table.AllColumns)
      {
        if (!column.IsSystem)
          values.Add(new KeyValuePair<string, string>(column.Name, row.IsNull(column.Name) ? string.Empty : Convert.ToString(row[column.Name])));
      }
      return values;
    }
  }
}
