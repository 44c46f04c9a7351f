using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// The drawing database of a file: the open document's when the host has the file open
    /// (bTempOpened true: the host owns it, do not dispose), else read anew from the file
    /// (bTempOpened false: the caller disposes it). Null when the file does not exist.
    /// </summary>
    public static Database GetDatabase(string fileName, out bool bTempOpened)
    {
      bTempOpened = false;
      foreach (Document doc in Application.DocumentManager)
      {
        string openFile = string.IsNullOrEmpty(doc.Database.Filename) ? doc.Name : doc.Database.Filename;
        if (!string.IsNullOrEmpty(openFile) && string.Equals(Path.GetFullPath(openFile), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
        {
          bTempOpened = true;
          return doc.Database;
        }
      }
      if (!File.Exists(fileName))
      {
        return null;
      }
      Database db = new Database(false, true);
      db.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, false, null);
      return db;
    }

    /// <summary>
    /// The name of the project part ("PnId", "Piping", ...) whose drawings hold the document, among
    /// the plant projects open; null when no part holds it.
    /// </summary>
    public static string GetDocumentProjectPartType(Document doc)
    {
      foreach (PlantProject plant in PlantProject.OpenProjects)
      {
        foreach (Project part in plant.ProjectParts)
        {
          if (null != part.DataLinksManager && part.DataLinksManager.GetDrawingId(doc.Database) > 0)
          {
            return plant.ProjectParts.ProjectPartName(part);
          }
        }
      }
      return null;
    }
  }
}
