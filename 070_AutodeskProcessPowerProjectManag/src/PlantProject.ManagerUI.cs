using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Members the project manager UI (015) calls on the plant project.</summary>
  public partial class PlantProject
  {
    /// <summary>Raised before a project file is downloaded from the document service.</summary>
    public event DocFileDownloadingEventHandler DocFileDownloading;

    public void FireDocFileDownloading(DocFileDownloadingEventArgs e)
    {
      DocFileDownloadingEventHandler handler = DocFileDownloading;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Gives each part's drawings table the IsShared column when it lacks it (older projects); with bSave the
    /// change is written at once.
    /// </summary>
    public void VerifyAddIsSharedColumn(bool bSave)
    {
      foreach (Project part in ProjectParts)
      {
        PnPDataObj.PnPDatabase db = part == null ? null : part.CacheDatabase;
        if (db == null || !db.Tables.Contains("PnPDrawings"))
          continue;
        PnPDataObj.PnPTable table = db.Tables["PnPDrawings"];
        if (table.AllColumns.Contains("IsShared"))
          continue;
        table.Columns.Add(new PnPDataObj.PnPColumn("IsShared", typeof(int), 4));
        if (bSave)
          db.AcceptChanges();
      }
    }

    /// <summary>The format version and minor version a Project.xml names (ProjectVersion, ProjectVersionMinor), read without loading it.</summary>
    public static Tuple<string, string> GetProjectVersion(string projectXmlFile)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(projectXmlFile);
      XmlNode version = doc.SelectSingleNode("/Project/ProjectVersion");
      XmlNode minor = doc.SelectSingleNode("/Project/ProjectVersionMinor");
      return Tuple.Create(version == null || string.IsNullOrEmpty(version.InnerText) ? PnPProjectUtils.PRJ_VERSION_CURRENT : version.InnerText,
                          minor == null ? string.Empty : minor.InnerText);
    }
  }

  public abstract partial class Project
  {
    /// <summary>The files a project file takes with it, its drawing read from its file.</summary>
    public List<Tuple<PnPProjectFile, string, bool, bool, long>> SelectRelatedProjectFiles(PnPProjectFile pfile)
    {
      return SelectRelatedProjectFiles(pfile, null);
    }
  }

  /// <summary>The document service members the project manager UI calls; a server-less base supports no capability.</summary>
  public abstract partial class DocumentServer
  {
    public virtual bool SupportCapability(Capabilities capability)
    {
      return false;
    }

    /// <summary>The address a sign-in goes to (none for a service without sign-in).</summary>
    public virtual string SignInUrl
    {
      get { return null; }
    }

    /// <summary>Drops what the service has cached of the server (bAll: every item); the base caches nothing.</summary>
    public virtual void InvalidateCache(bool bAll)
    {
    }

    /// <summary>True when the server holds no newer version of the file than the local copy.</summary>
    public virtual bool HaveHeadRevision(PnPProjectFile file)
    {
      if (file == null || file.OwnerProject == null)
        return true;
      ProjectDifferences diffs = GetToLocalDiffs(file.OwnerProject);
      return !diffs.AddedFiles.Concat(diffs.UpdatedFiles).Any(c => c.Data is PnPProjectFile && ((PnPProjectFile)c.Data).Guid == file.Guid);
    }

    /// <summary>
    /// True when the local project is the server's: no part's settings differ (Others), and with bCheckFiles no
    /// folder or file either.
    /// </summary>
    public virtual bool IsLocalProjectTheSame(PlantProject project, bool bCheckFiles)
    {
      if (project == null)
        return true;
      foreach (Project part in project.ProjectParts)
      {
        ProjectDifferences diffs = GetToLocalDiffs(part);
        if (diffs.Others.Count > 0)
          return false;
        if (bCheckFiles && (diffs.AddedFolders.Count + diffs.RemovedFolders.Count + diffs.UpdatedFolders.Count +
                            diffs.AddedFiles.Count + diffs.RemovedFiles.Count + diffs.UpdatedFiles.Count) > 0)
          return false;
      }
      return true;
    }
  }
}
