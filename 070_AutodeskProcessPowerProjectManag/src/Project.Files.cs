using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A part's local folders, its symbol and style drawing, its drawings by guid and its column order.</summary>
  public abstract partial class Project
  {
    /// <summary>The drawing that holds the part's symbol blocks and styles, beside its settings file.</summary>
    public const string SYMBOLANDSTYLEDWG = "projSymbolStyle.dwg";

    private Database m_symbolAndStyleDwg;

    /// <summary>The part's symbol and style drawing, read once; null when the part has none.</summary>
    public Database SymbolAndStyleDwg
    {
      get
      {
        if (null == m_symbolAndStyleDwg)
        {
          string file = Path.Combine(this.ProjectDirectory ?? string.Empty, SYMBOLANDSTYLEDWG);
          if (!File.Exists(file))
            return null;
          Database db = new Database(false, true);
          db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
          db.CloseInput(true);
          m_symbolAndStyleDwg = db;
        }
        return m_symbolAndStyleDwg;
      }
      set { m_symbolAndStyleDwg = value; }
    }

    /// <summary>Makes a folder in a local folder (when missing) and gives its path.</summary>
    public static string CreateLocalFolder(string parentFolder, string folderName)
    {
      string folder = Path.Combine(parentFolder, folderName);
      Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>The part's drawing of that guid, or null.</summary>
    public PnPProjectDrawing GetDwgFile(string dwgGuid)
    {
      return GetPnPDrawingFiles().FirstOrDefault(x => string.Equals(x.Guid, dwgGuid, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The part's drawing of that row id, or null.</summary>
    public PnPProjectDrawing GetDwgFile(int drawingId)
    {
      return null == this.DataLinksManager ? null : GetDwgFile(this.DataLinksManager.GetDrawingGuid(drawingId));
    }

    /// <summary>Sets the data manager's column order from the part's defaults (a plain part keeps none).</summary>
    protected virtual void LoadDefaultColumnOrder()
    {
    }
  }

  public partial class PlantProject
  {
    /// <summary>The plant project's settings file (Project.xml).</summary>
    public string FileName
    {
      get { return Path.Combine(this.ProjectFolderPath, ProjectFileName); }
    }

    private DataLinksManagerCollection m_dataLinksManagers;

    /// <summary>The data links managers of the project by cache file: the parts' open ones and those added.</summary>
    public DataLinksManagerCollection DataLinksManagers
    {
      get { return m_dataLinksManagers ?? (m_dataLinksManagers = new DataLinksManagerCollection(this)); }
    }
  }
}
