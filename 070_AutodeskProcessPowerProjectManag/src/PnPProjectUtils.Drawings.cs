using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// The plant project the host has open: the last one loaded and not closed (the host closes the
    /// current project before it loads another).
    /// </summary>
    private static PlantProject CurrentPlantProject
    {
      get { return PlantProject.OpenProjects.LastOrDefault(); }
    }

    /// <summary>
    /// Where the active drawing stands against the current project. partName: the part that holds
    /// it; otherProjectFile: the Project.xml of the other plant project whose folder holds it.
    /// </summary>
    public static DwgProject DoesCurrentDwgBelongtoCurrentProject(out string partName, out string otherProjectFile)
    {
      partName = otherProjectFile = string.Empty;
      return DoesDocumentBelongToCurrentProject(Application.DocumentManager.MdiActiveDocument, ref partName, ref otherProjectFile);
    }

    /// <summary>Where the document stands against the current project (see DoesCurrentDwgBelongtoCurrentProject).</summary>
    public static DwgProject DoesDocumentBelongToCurrentProject(Document doc, ref string partName, ref string otherProjectFile)
    {
      partName = otherProjectFile = string.Empty;
      string fileName = null == doc ? null : doc.Database.Filename;
      if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
      {
        return DwgProject.FileNotSaved;
      }

      PlantProject current = CurrentPlantProject;
      if (null != current)
      {
        foreach (Project part in current.ProjectParts)
        {
          if (part.Isloaded() && part.DataLinksManager.GetDrawingId(doc.Database) > 0)
          {
            partName = current.ProjectParts.ProjectPartName(part);
            return DwgProject.Belongs;
          }
        }
      }

      // A plant project is its folder: the drawing lies under the folder of the nearest Project.xml.
      string projectFile = FindProjectFile(Path.GetDirectoryName(Path.GetFullPath(fileName)));
      if (null != projectFile)
      {
        if (null == current || !SameFolder(Path.GetDirectoryName(projectFile), current.ProjectFolderPath))
        {
          otherProjectFile = projectFile;
          return DwgProject.DrawingBelongsToOtherProject;
        }
        if (current.ProjectParts.Any(part => !part.Isloaded()))
        {
          return DwgProject.DwgBelongToCurrentProjectNotLoaded;
        }
      }

      return IsCurrentDwgTemplate() ? DwgProject.TemplateDrawingNotinProject : DwgProject.FileNotInProject;
    }

    /// <summary>Whether the active drawing is a drawing template (.dwt).</summary>
    public static bool IsCurrentDwgTemplate()
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      string fileName = null == doc ? null : (string.IsNullOrEmpty(doc.Database.Filename) ? doc.Name : doc.Database.Filename);
      return !string.IsNullOrEmpty(fileName) && string.Equals(Path.GetExtension(fileName), ".dwt", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Whether the active drawing is a temporary ortho drawing: ortho views are generated into
    /// drawings in the temporary folder, outside the project on purpose.
    /// </summary>
    public static bool DoesCurrentDwgIsTempOrthoDwg()
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      string fileName = null == doc ? null : doc.Database.Filename;
      return !string.IsNullOrEmpty(fileName)
        && SameFolder(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetTempPath());
    }

    /// <summary>
    /// Whether the drawing was written out (wblocked) from a plant drawing: it carries a plant
    /// drawing guid (the named object the project's drawings hold) while no part holds the file.
    /// </summary>
    public static bool IsPlantDrawingWblocked(Document doc)
    {
      Database db = doc.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary named = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        return named.Contains(Project.DWGGUIDPROP);
      }
    }

    /// <summary>The title the part's drawings table keeps for the drawing file; empty when none.</summary>
    public static string GetDwgTitleFromProjectDataBase(Project proj, string dwgFileName)
    {
      PnPDataObj.PnPRow row = DrawingRows(proj).FirstOrDefault(r => !r.IsNull(Project.DWGNAMECOLUMN)
        && string.Equals(Convert.ToString(r[Project.DWGNAMECOLUMN]), Path.GetFileName(dwgFileName), StringComparison.OrdinalIgnoreCase));
      return null == row || !HasTitleColumn(proj) || row.IsNull(Project.DWGTITLECOLUMN) ? string.Empty : Convert.ToString(row[Project.DWGTITLECOLUMN]);
    }

    /// <summary>
    /// Whether a drawing of the part has that title (its title, else its file name without
    /// extension; case ignored); dwgFile is then that drawing's file.
    /// </summary>
    public static bool DoesDwgTitleExistInProject(Project proj, string title, ref string dwgFile)
    {
      foreach (PnPProjectDrawing dwg in proj.GetPnPDrawingFiles())
      {
        string dwgTitle = GetDwgTitleFromProjectDataBase(proj, dwg.Name);
        if (string.IsNullOrEmpty(dwgTitle))
        {
          dwgTitle = Path.GetFileNameWithoutExtension(dwg.Name);
        }
        if (string.Equals(dwgTitle, title, StringComparison.OrdinalIgnoreCase))
        {
          dwgFile = proj.GetLocalResolvedFilePath(dwg);
          return true;
        }
      }
      return false;
    }

    /// <summary>Takes the drawing file (with its links) out of every part of the current project that holds it.</summary>
    public static void RemoveDrawing(string dwgFileName)
    {
      PlantProject current = CurrentPlantProject;
      if (null == current)
      {
        return;
      }
      foreach (Project part in current.ProjectParts)
      {
        foreach (PnPDataObj.PnPRow row in DrawingRows(part).Where(r => !r.IsNull(Project.DWGNAMECOLUMN)
          && string.Equals(Convert.ToString(r[Project.DWGNAMECOLUMN]), Path.GetFileName(dwgFileName), StringComparison.OrdinalIgnoreCase)).ToList())
        {
          part.OnDrawingToBeRemoved(row.RowId);
          part.DataLinksManager.RemoveDrawing(row.RowId);
        }
      }
    }

    private static IEnumerable<PnPDataObj.PnPRow> DrawingRows(Project proj)
    {
      PnPDataObj.PnPDatabase db = null == proj ? null : proj.CacheDatabase;
      return null == db || !db.Tables.Contains(Project.DRAWINGSTABLE) ? Enumerable.Empty<PnPDataObj.PnPRow>() : db.Tables[Project.DRAWINGSTABLE].Select();
    }

    private static bool HasTitleColumn(Project proj)
    {
      return proj.CacheDatabase.Tables[Project.DRAWINGSTABLE].Columns.Contains(Project.DWGTITLECOLUMN);
    }

    private static string FindProjectFile(string folder)
    {
      for (string dir = folder; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
      {
        string candidate = Path.Combine(dir, PlantProject.ProjectFileName);
        if (File.Exists(candidate))
        {
          return candidate;
        }
      }
      return null;
    }

    private static bool SameFolder(string a, string b)
    {
      return string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
    }
  }
}
