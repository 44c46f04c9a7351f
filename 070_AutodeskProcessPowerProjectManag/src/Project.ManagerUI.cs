using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  // The part members the project manager UI (015) calls on its tree: folder paths, folder removal, the part's write
  // time, the read-only state of its database and symbol/style drawing, and a drawing's external reference paths.
  public abstract partial class Project
  {
    /// <summary>Whether the part's database file (schema) or its symbol and style drawing (PSS) can't be written.</summary>
    public bool SchemaOrPssReadOnly
    {
      get
      {
        return IsReadOnlyFile(DataCacheFile) || IsReadOnlyFile(Path.Combine(ProjectDirectory ?? string.Empty, SYMBOLANDSTYLEDWG));
      }
    }

    private static bool IsReadOnlyFile(string file)
    {
      return !string.IsNullOrEmpty(file) && File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0;
    }

    /// <summary>Where the folder lies in the local workspace.</summary>
    public string GetLocalResolvedFolderPath(PnPProjectFolder folder)
    {
      return folder.ResolvedFolderPath;
    }

    /// <summary>The local path of an external reference (pathName, as the owner drawing keeps it) of the owner drawing.</summary>
    public string GetXrefLocalResolvedPath(string ownerFile, string pathName)
    {
      if (Path.IsPathRooted(pathName))
        return pathName;
      return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ownerFile), pathName));
    }

    /// <summary>Removes the folder of that row id with everything in it.</summary>
    public void RemoveFolder(int folderId)
    {
      RemoveProjectItem(folderId);
    }

    /// <summary>Marks the part's settings file changed now.</summary>
    public void SetWriteTimeToCurrentUtc()
    {
      if (!string.IsNullOrEmpty(ProjectXmlFile) && File.Exists(ProjectXmlFile))
        File.SetLastWriteTimeUtc(ProjectXmlFile, DateTime.UtcNow);
    }
  }

  public partial class PnPProjectFolder
  {
    /// <summary>The template the folder's new drawings are made from (its row's PnPTemplateFile).</summary>
    public string TemplateFile
    {
      get { return FolderColumnText("PnPTemplateFile"); }
    }

    public string TemplateRelativePath
    {
      get { return FolderColumnText("PnPTemplateFileRelative"); }
    }

    /// <summary>Whether a new drawing in the folder asks for its template ("True"/"False", as the row keeps it).</summary>
    public string PromptForTemplate
    {
      get { return FolderColumnText("PnPPromptForTemplate"); }
    }

    private string FolderColumnText(string column)
    {
      PnPDataObj.PnPDatabase db = null == OwnerProject ? null : OwnerProject.CacheDatabase;
      PnPDataObj.PnPRow row = null == db ? null : db.GetRow(Id);
      return null == row || !row.Table.AllColumns.Contains(column) || row.IsNull(column) ? string.Empty : Convert.ToString(row[column]);
    }
  }

  public partial class PlantProject
  {
    /// <summary>Whether the project is kept on a cloud document service (any service but the vault).</summary>
    public bool IsCloudProject()
    {
      return null != DocumentService && !string.Equals(DocumentService.Name, "Vault", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Removes from each part (by part name) its files at the paths (relative to its drawing folder) that no longer resolve.</summary>
    public void RemovePaths(Dictionary<string, StringCollection> unresolvedPaths)
    {
      foreach (KeyValuePair<string, StringCollection> part in unresolvedPaths)
      {
        Project project = ProjectParts.Contains(part.Key) ? ProjectParts[part.Key] : null;
        if (null == project)
          continue;
        foreach (string path in part.Value)
        {
          PnPProjectFile file = project.FindProjectFileByPath(path);
          if (null != file)
            project.RemoveProjectItem(file.Id);
        }
      }
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// Writes the drawing's project hint (the dictionary Autodesk_PNP/PNP_PROJECTMGR the drawing keeps, as the iso
    /// part's PnPDrawingHintInfo reads it: the drawing's guid and path, its part and the project files) and the hint
    /// version into the drawing file and saves it; a drawing whose file is missing is left.
    /// </summary>
    public static void UpdatePPHint(Project part, PnPProjectDrawing dwg)
    {
      string file = dwg.ResolvedFilePath;
      if (string.IsNullOrEmpty(file) || !File.Exists(file))
        return;
      PlantProject plant = part.OwnerPlantProject;
      using (Database db = new Database(false, true))
      {
        db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
        db.CloseInput(true);
        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
          DBDictionary root = HintDictionary(tr, (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite), "Autodesk_PNP");
          SetHint(tr, root, "PNP_VERSION", DWG_VERSION_CURRENT);
          DBDictionary hints = HintDictionary(tr, root, "PNP_PROJECTMGR");
          SetHint(tr, hints, "FileGuid", dwg.Guid);
          SetHint(tr, hints, "FilePath", dwg.RelativeFileName);
          SetHint(tr, hints, "FileType", null == plant ? string.Empty : plant.ProjectParts.ProjectPartName(part));
          SetHint(tr, hints, "ProjectXML", null == plant || string.IsNullOrEmpty(part.ProjectXmlFile) ? string.Empty : RelativeTo(plant.ProjectFolderPath, part.ProjectXmlFile));
          SetHint(tr, hints, "PlantProjectXML", PlantProject.ProjectFileName);
          tr.Commit();
        }
        db.SaveAs(file, DwgVersion.Current);
      }
    }

    private static DBDictionary HintDictionary(Transaction tr, DBDictionary parent, string name)
    {
      if (parent.Contains(name))
        return (DBDictionary)tr.GetObject(parent.GetAt(name), OpenMode.ForWrite);
      DBDictionary dict = new DBDictionary();
      parent.SetAt(name, dict);
      tr.AddNewlyCreatedDBObject(dict, true);
      return dict;
    }

    private static void SetHint(Transaction tr, DBDictionary dict, string key, string value)
    {
      Xrecord record;
      if (dict.Contains(key))
        record = (Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForWrite);
      else
      {
        record = new Xrecord();
        dict.SetAt(key, record);
        tr.AddNewlyCreatedDBObject(record, true);
      }
      record.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, value ?? string.Empty));
    }

    private static string RelativeTo(string folder, string file)
    {
      string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(file);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
    }

    /// <summary>The format the drawing file was saved in.</summary>
    public static DwgVersion GetDwgVersion(string dwgFile)
    {
      using (Database db = new Database(false, true))
      {
        db.ReadDwgFile(dwgFile, FileShare.Read, true, null);
        return GetDwgVersion(db);
      }
    }

    /// <summary>
    /// Whether the drawing lies in the folder of another plant project than the part's; ownerProjectFile: that
    /// project's Project.xml, empty when the drawing is the part's project's.
    /// </summary>
    public static bool DoesDrawingBelongToOtherProject(Project part, string dwgName, Database db, out string ownerProjectFile)
    {
      ownerProjectFile = string.Empty;
      if (string.IsNullOrEmpty(dwgName))
        return false;
      string projectFile = FindProjectFile(Path.GetDirectoryName(Path.GetFullPath(dwgName)));
      PlantProject plant = null == part ? null : part.OwnerPlantProject;
      if (null == projectFile || (null != plant && SameFolder(Path.GetDirectoryName(projectFile), plant.ProjectFolderPath)))
        return false;
      ownerProjectFile = projectFile;
      return true;
    }
  }
}
