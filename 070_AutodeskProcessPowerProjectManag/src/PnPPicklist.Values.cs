using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// A picklist's values by text, written to the part's PnPPicklistValues rows as they are added or removed
  /// (036's size mapping keeps the P&amp;ID size picklist in step with the mapped sizes).
  /// </summary>
  public partial class PnPPicklist
  {
    internal int RowId { get; set; } = -1;

    internal PnPTable ValuesTable { get; set; }

    public bool Contains(string value)
    {
      return this.Any(item => string.Equals(item.Value, value, StringComparison.Ordinal));
    }

    public PnPPicklistItem Add(string value, string description)
    {
      if (null != ValuesTable && RowId > 0)
      {
        PnPRow row = ValuesTable.NewRow();
        row["PicklistId"] = RowId;
        row["PicklistValue"] = value;
        if (ValuesTable.AllColumns.Contains("Description"))
          row["Description"] = description;
        ValuesTable.Rows.Add(row);
      }
      PnPPicklistItem item = new PnPPicklistItem { Value = value, Description = description, Owner = this };
      Add(item);
      return item;
    }

    public bool Remove(string value)
    {
      if (null != ValuesTable && RowId > 0)
      {
        foreach (PnPRow row in ValuesTable.Select("PicklistId=" + RowId))
        {
          if (string.Equals(Convert.ToString(row["PicklistValue"]), value, StringComparison.Ordinal))
            row.Delete();
        }
      }
      return RemoveAll(item => string.Equals(item.Value, value, StringComparison.Ordinal)) > 0;
    }
  }

  public abstract partial class Project
  {
    /// <summary>The part's picklists are read from its cache database on each use (Picklists), so there is nothing
    /// kept to reload: the next read sees the values written.</summary>
    public void ReloadPicklists()
    {
    }

    /// <summary>The names of the specs in the part's Spec Sheets folder (its .pspx files).</summary>
    public StringCollection GetSpecNames()
    {
      StringCollection names = new StringCollection();
      string folder = string.IsNullOrEmpty(ProjectDirectory) ? null : Path.Combine(ProjectDirectory, "Spec Sheets");
      if (null != folder && Directory.Exists(folder))
        names.AddRange(Directory.GetFiles(folder, "*.pspx").Select(Path.GetFileNameWithoutExtension).ToArray());
      return names;
    }
  }

  public abstract partial class DocumentServer
  {
    /// <summary>Whether the server deleted the file's latest revision: the file is under document control but the
    /// server holds no file for it.</summary>
    public virtual bool IsHeadRevisionDeleted(PnPProjectFile file)
    {
      return IsUnderDocumentControl(file) && null == GetDocFile(file);
    }
  }

  public partial class PnPCIPWayPoint
  {
    /// <summary>Category and state of the P&amp;ID line list's way points.</summary>
    public const string s_LineList = "LineList";
    public const string s_OperationState = "OperationState";
  }
}
