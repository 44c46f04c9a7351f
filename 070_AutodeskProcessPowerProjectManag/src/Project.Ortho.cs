using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    /// <summary>The template new drawings of the part are made from (settings ProjectFiles/DwtTemplateFile); empty when none.</summary>
    public string DwtTemplateFile
    {
      get { return GetSectionFile("ProjectFiles/DwtTemplateFile") ?? string.Empty; }
      set { SetSectionPath("ProjectFiles/DwtTemplateFile", value); }
    }

    /// <summary>True when each file is in the workspace on this machine.</summary>
    public bool ResolvedWorkspaceFiles(PnPProjectFile[] files)
    {
      return files != null && files.All(f => f != null && File.Exists(GetLocalResolvedFilePath(f)));
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// Runs "new project drawing" for the active document without the dialog: the drawing joins the current
    /// plant project's part of that name (a row of its drawings table). False without such a part or drawing file.
    /// </summary>
    public static bool cchNewProjectDwgRun(string partName, bool bShowUI)
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      PlantProject plantProject = CurrentPlantProject;
      Project part = plantProject == null ? null : plantProject.ProjectParts[partName];
      if (doc == null || part == null || part.DataLinksManager == null || string.IsNullOrEmpty(doc.Database.Filename))
        return false;
      plantProject.OnDrawingBeginAdd(part, Path.GetFileName(doc.Database.Filename));
      part.DataLinksManager.EnlistDrawing(doc.Database);
      bool added = part.DataLinksManager.GetDrawingId(doc.Database) > 0;
      plantProject.OnDrawingEndAdd(added, partName);
      return added;
    }
  }

  public partial class PnPCIPWayPoint
  {
    /// <summary>Categories, state and attribute of the ortho drawings' way points.</summary>
    public const string s_Ortho = "Ortho";
    public const string s_OrthoBOM = "OrthoBOM";
    public const string s_OperationTimeAttr = "Time";
  }

  public abstract partial class DocumentServer
  {
    /// <summary>Fetches the head revision of the part's drawings named by guid (a server-less base has none to fetch).</summary>
    public virtual void DownloadHeadRevision(Project project, StringCollection drawingGuids, bool bForce, SyncHandler syncHandler, ref PnPSyncConflicts conflicts)
    {
      throw new System.NotSupportedException();
    }
  }
}
