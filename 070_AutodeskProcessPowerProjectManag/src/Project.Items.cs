using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A folder of a part's project items; its items name it (by guid) as their Folder.</summary>
  public partial class PnPProjectFolder : PnPProjectItem
  {
    /// <summary>The items directly in the folder.</summary>
    public List<PnPProjectItem> Children
    {
      get { return null == OwnerProject ? new List<PnPProjectItem>() : OwnerProject.GetProjectItems().Where(i => string.Equals(i.Folder, Guid, StringComparison.OrdinalIgnoreCase)).ToList(); }
    }

    /// <summary>How many items the folder holds (with bRecursive those of its subfolders too), folders counted when bCountFolders.</summary>
    public int GetChildrenCount(bool bRecursive, bool bCountFolders)
    {
      int count = 0;
      foreach (PnPProjectItem child in Children)
      {
        PnPProjectFolder folder = child as PnPProjectFolder;
        if (null == folder || bCountFolders)
          count++;
        if (null != folder && bRecursive)
          count += folder.GetChildrenCount(true, bCountFolders);
      }
      return count;
    }

    /// <summary>The folder's path below the part's drawing folder (its parents' names and its own).</summary>
    public string RelativeFolderPath
    {
      get
      {
        PnPProjectFolder parent = null == OwnerProject || string.IsNullOrEmpty(Folder) ? null : OwnerProject.GetFolder(Folder);
        return null == parent ? Name : Path.Combine(parent.RelativeFolderPath, Name);
      }
    }

    /// <summary>Where the folder lies on this machine.</summary>
    public string ResolvedFolderPath
    {
      get { return null == OwnerProject ? RelativeFolderPath : Path.Combine(OwnerProject.ProjectDwgDirectory ?? OwnerProject.ProjectDirectory, RelativeFolderPath); }
    }

    public string AbsoluteFolderPath
    {
      get { return ResolvedFolderPath; }
    }
  }

  /// <summary>A file of a part that is no drawing (a document kept with the project).</summary>
  public class PnPProjectMiscItem : PnPProjectFile
  {
  }

  /// <summary>A spec file of a part.</summary>
  public class PnPProjectSpecItem : PnPProjectFile
  {
    /// <summary>The spec's name: its file's name without the extension.</summary>
    public string SpecName
    {
      get { return System.IO.Path.GetFileNameWithoutExtension(Name); }
    }
  }

  /// <summary>
  /// A part's project items: the rows of its drawings table, each a drawing, another file, a spec or a
  /// folder by its item type (a row without one is a drawing), placed in the folder its Folder names.
  /// </summary>
  public abstract partial class Project
  {
    public const string ITEMTYPECOLUMN = "PnPItemType";
    public const string ITEMFOLDERCOLUMN = "PnPFolder";

    /// <summary>The part's drawing folder relative to the plant project folder.</summary>
    public string ProjectDwgDirectoryRelative
    {
      get { return RelativeToPlantProject(string.IsNullOrEmpty(this.ProjectDwgDirectory) ? this.ProjectDirectory : this.ProjectDwgDirectory); }
    }

    /// <summary>The part's cache database file relative to the plant project folder.</summary>
    public string DataCacheFileRelativePath
    {
      get { return RelativeToPlantProject(this.DataCacheFile); }
    }

    private string RelativeToPlantProject(string path)
    {
      if (string.IsNullOrEmpty(path) || null == this.OwnerPlantProject)
        return path;
      string root = Path.GetFullPath(this.OwnerPlantProject.ProjectFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(path);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
    }

    /// <summary>All items of the part, read from its drawings table.</summary>
    public List<PnPProjectItem> GetProjectItems()
    {
      List<PnPProjectItem> items = new List<PnPProjectItem>();
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      if (null == db || !db.Tables.Contains(DRAWINGSTABLE))
        return items;
      foreach (PnPDataObj.PnPRow row in db.Tables[DRAWINGSTABLE].Select())
        items.Add(MakeProjectItem(row));
      return items;
    }

    private PnPProjectItem MakeProjectItem(PnPDataObj.PnPRow row)
    {
      string type = ItemTypeOf(row);
      PnPProjectItem item;
      if (type == "FOLDER")
        item = new PnPProjectFolder();
      else
      {
        PnPProjectFile file = type == "MISC" ? new PnPProjectMiscItem() : type == "SPEC" ? (PnPProjectFile)new PnPProjectSpecItem() : new PnPProjectDrawing();
        file.RelativeFileName = ColumnText(row, DWGRELATIVEPATHCOLUMN) ?? ColumnText(row, DWGNAMECOLUMN) ?? string.Empty;
        item = file;
      }
      item.Name = ColumnText(row, DWGNAMECOLUMN) ?? string.Empty;
      item.Guid = ColumnText(row, DWGGUIDPROP) ?? string.Empty;
      item.Folder = ColumnText(row, ITEMFOLDERCOLUMN);
      item.Id = row.RowId;
      item.RowGuid = row.RowGuid;
      item.OwnerProject = this;
      return item;
    }

    private static string ItemTypeOf(PnPDataObj.PnPRow row)
    {
      string type = ColumnText(row, ITEMTYPECOLUMN);
      return string.IsNullOrEmpty(type) ? "DWG" : type.ToUpperInvariant();
    }

    private static string ColumnText(PnPDataObj.PnPRow row, string column)
    {
      return !row.Table.AllColumns.Contains(column) || row.IsNull(column) ? null : Convert.ToString(row[column]);
    }

    /// <summary>The part's files (drawings, other files and specs).</summary>
    public List<PnPProjectFile> ProjectFiles
    {
      get { return GetProjectItems().OfType<PnPProjectFile>().ToList(); }
    }

    /// <summary>The items of a type: "DWG", "MISC", "SPEC" or "FOLDER".</summary>
    public List<PnPProjectItem> GetProjectItemsByType(string type)
    {
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      if (null == db || !db.Tables.Contains(DRAWINGSTABLE))
        return new List<PnPProjectItem>();
      return db.Tables[DRAWINGSTABLE].Select().Where(r => string.Equals(ItemTypeOf(r), type, StringComparison.OrdinalIgnoreCase)).Select(MakeProjectItem).ToList();
    }

    /// <summary>The item whose guid (its PnPDrawingGuid) is given, or null.</summary>
    public PnPProjectItem GetProjectItem(string guid)
    {
      return string.IsNullOrEmpty(guid) ? null : GetProjectItems().FirstOrDefault(i => string.Equals(i.Guid, guid, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The item of the row with that row guid, or null.</summary>
    public PnPProjectItem GetProjectItem(System.Guid rowGuid)
    {
      return GetProjectItems().FirstOrDefault(i => i.RowGuid == rowGuid);
    }

    /// <summary>The item of the row with that row guid, or null.</summary>
    public PnPProjectItem FindProjectItem(System.Guid rowGuid)
    {
      return GetProjectItem(rowGuid);
    }

    public PnPProjectFolder GetFolder(string guid)
    {
      return GetProjectItem(guid) as PnPProjectFolder;
    }

    public PnPProjectFolder GetFolder(int id)
    {
      return GetProjectItem(id) as PnPProjectFolder;
    }

    /// <summary>The folder of that name in a folder (given by guid; null or empty for the part's top).</summary>
    public PnPProjectFolder GetChildFolder(string parentGuid, string name)
    {
      return GetProjectItems().OfType<PnPProjectFolder>().FirstOrDefault(f => string.Equals(f.Folder ?? string.Empty, parentGuid ?? string.Empty, StringComparison.OrdinalIgnoreCase) && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The folder of that name in a folder (given by row id; -1 for the part's top).</summary>
    public PnPProjectFolder GetChildFolder(int parentId, string name)
    {
      PnPProjectFolder parent = parentId < 0 ? null : GetFolder(parentId);
      return parentId >= 0 && null == parent ? null : GetChildFolder(null == parent ? null : parent.Guid, name);
    }

    /// <summary>The file at a path relative to the drawing folder, or null.</summary>
    public PnPProjectFile FindProjectFileByPath(string relativeFileName)
    {
      return ProjectFiles.FirstOrDefault(f => string.Equals(f.RelativeFileName, relativeFileName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Puts a file into a folder (-1: the part's top); its relative path follows, and with bMoveOnDisk the local file too.</summary>
    public bool MoveProjectFile(int fileId, int folderId, string dwgDirRelative, bool bMoveOnDisk, bool bCommit)
    {
      PnPProjectFile file = GetProjectItem(fileId) as PnPProjectFile;
      PnPProjectFolder folder = folderId < 0 ? null : GetFolder(folderId);
      if (null == file || (folderId >= 0 && null == folder))
        return false;
      string oldPath = GetLocalResolvedFilePath(file);
      string relative = null == folder ? file.Name : Path.Combine(folder.RelativeFolderPath, file.Name);
      SetItemRow(fileId, null == folder ? null : folder.Guid, null, relative, bCommit);
      if (bMoveOnDisk && File.Exists(oldPath))
      {
        string newPath = Path.Combine(this.OwnerPlantProject.ProjectFolderPath, dwgDirRelative ?? string.Empty, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(newPath));
        File.Move(oldPath, newPath);
      }
      return true;
    }

    /// <summary>Puts a folder into another (-1: the part's top); with bUpdateFiles its files' paths follow, with bMoveOnDisk the local folder too.</summary>
    public bool MoveProjectFolder(int folderId, int newParentId, string dwgDirRelative, bool bUpdateFiles, bool bMoveOnDisk, bool bCommit)
    {
      PnPProjectFolder folder = GetFolder(folderId);
      PnPProjectFolder parent = newParentId < 0 ? null : GetFolder(newParentId);
      if (null == folder || (newParentId >= 0 && null == parent) || null != GetChildFolder(newParentId, folder.Name))
        return false;
      string oldPath = folder.ResolvedFolderPath;
      SetItemRow(folderId, null == parent ? null : parent.Guid, null, null, bCommit);
      return AfterFolderChange(GetFolder(folderId), oldPath, bUpdateFiles, bMoveOnDisk, bCommit);
    }

    /// <summary>Renames a folder; with bUpdateFiles its files' paths follow, with bRenameOnDisk the local folder too.</summary>
    public bool RenameFolder(int folderId, string name, bool bUpdateFiles, bool bRenameOnDisk, bool bCommit)
    {
      PnPProjectFolder folder = GetFolder(folderId);
      if (null == folder || string.IsNullOrEmpty(name) || null != GetChildFolder(folder.Folder, name))
        return false;
      string oldPath = folder.ResolvedFolderPath;
      SetItemRow(folderId, folder.Folder, name, null, bCommit);
      return AfterFolderChange(GetFolder(folderId), oldPath, bUpdateFiles, bRenameOnDisk, bCommit);
    }

    private bool AfterFolderChange(PnPProjectFolder folder, string oldPath, bool bUpdateFiles, bool bOnDisk, bool bCommit)
    {
      if (bUpdateFiles)
        UpdateFilePaths(folder, bCommit);
      if (bOnDisk && Directory.Exists(oldPath) && !Directory.Exists(folder.ResolvedFolderPath))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(folder.ResolvedFolderPath));
        Directory.Move(oldPath, folder.ResolvedFolderPath);
      }
      return true;
    }

    private void UpdateFilePaths(PnPProjectFolder folder, bool bCommit)
    {
      foreach (PnPProjectItem child in folder.Children)
      {
        if (child is PnPProjectFolder)
          UpdateFilePaths((PnPProjectFolder)child, bCommit);
        else
          SetItemRow(child.Id, child.Folder, null, Path.Combine(folder.RelativeFolderPath, child.Name), bCommit);
      }
    }

    /// <summary>Takes over a folder's name and parent from the folder given, for the folder with the guid.</summary>
    public void UpdateFolder(string guid, PnPProjectFolder folder)
    {
      PnPProjectFolder own = GetFolder(guid);
      if (null != own)
        SetItemRow(own.Id, folder.Folder, folder.Name, null, true);
    }

    /// <summary>Writes a file item's name, folder and relative path to its row.</summary>
    public void UpdateProjectItem(PnPProjectFile file, bool bCommit)
    {
      PnPProjectItem own = GetProjectItem(file.Guid);
      if (null != own)
        SetItemRow(own.Id, file.Folder, file.Name, file.RelativeFileName, bCommit);
    }

    /// <summary>Removes the item of that row (a folder with what it holds).</summary>
    public void RemoveProjectItem(int rowId)
    {
      PnPProjectItem item = GetProjectItem(rowId);
      if (null == item)
        return;
      PnPProjectFolder folder = item as PnPProjectFolder;
      if (null != folder)
      {
        foreach (PnPProjectItem child in folder.Children)
          RemoveProjectItem(child.Id);
      }
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      db.GetRow(rowId).Delete();
      db.AcceptChanges(new PnPDataObj.PnPRowIdArray(new[] { rowId }));
    }

    public void RemoveProjectItem(string guid)
    {
      PnPProjectItem item = GetProjectItem(guid);
      if (null != item)
        RemoveProjectItem(item.Id);
    }

    protected void SetItemRow(int rowId, string folderGuid, string name, string relativePath, bool bCommit)
    {
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      PnPDataObj.PnPTable table = db.Tables[DRAWINGSTABLE];
      if (!table.AllColumns.Contains(ITEMFOLDERCOLUMN))
        table.Columns.Add(new PnPDataObj.PnPColumn(ITEMFOLDERCOLUMN, typeof(string), PnPDataObj.PnPDatabase.DefaultStringValueLength));
      PnPDataObj.PnPRow row = db.GetRow(rowId);
      row[ITEMFOLDERCOLUMN] = (object)folderGuid ?? DBNull.Value;
      if (null != name)
        row[DWGNAMECOLUMN] = name;
      if (null != relativePath && table.AllColumns.Contains(DWGRELATIVEPATHCOLUMN))
        row[DWGRELATIVEPATHCOLUMN] = relativePath;
      if (bCommit)
        db.AcceptChanges(new PnPDataObj.PnPRowIdArray(new[] { rowId }));
    }
  }
}
