using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// The files a checkout, download or checkin of a project file takes along: the files its version links to on the
  /// document service (xrefs and other associations), as the project manager UI (015) collects them.
  /// </summary>
  public static class DocumentManagementUtils
  {
    /// <summary>The links of the file's latest version on its project's document service.</summary>
    public static List<ProjectFileAssociation> CollectFilesForCheckOut(PnPProjectFile pfile)
    {
      return CollectFilesForCheckOut(pfile, null);
    }

    /// <summary>The links of that version of the file (null: the latest) on its project's document service.</summary>
    public static List<ProjectFileAssociation> CollectFilesForCheckOut(PnPProjectFile pfile, DocVersion version)
    {
      DocumentServer ds = ServerOf(pfile);
      return null == ds ? new List<ProjectFileAssociation>() : ds.GetAssociations(pfile, version).ToList();
    }

    /// <summary>
    /// The linked project files to download with the file: with bMissing those with no local copy, with bOutdated those
    /// whose local copy differs from the service's. Each one's guid is added to guids (once).
    /// </summary>
    public static List<RelatedCheckOutFile> CollectRelatedFilesNeedDownload(PnPProjectFile pfile, List<ProjectFileAssociation> assocs, StringCollection guids, bool bMissing, bool bOutdated)
    {
      List<RelatedCheckOutFile> related = new List<RelatedCheckOutFile>();
      DocumentServer ds = ServerOf(pfile);
      foreach (ProjectFileAssociation assoc in assocs)
      {
        PnPProjectFile file = RelatedFile(pfile, assoc);
        if (null == file || null == ds || !ds.IsUnderDocumentControl(file) || related.Any(r => r.File.Guid == file.Guid))
          continue;
        bool bLocal = System.IO.File.Exists(ds.LocalResolvedFilePath(file));
        if ((bMissing && !bLocal) || (bOutdated && bLocal && !ds.IsLocalFileTheSame(file)))
        {
          related.Add(new RelatedCheckOutFile(file, assoc));
          if (null != guids && !guids.Contains(file.Guid))
            guids.Add(file.Guid);
        }
      }
      return related;
    }

    /// <summary>The linked project files of the links and the versions the links name, paired by index.</summary>
    public static void CollectRelatedRevisionsNeedDownload(PnPProjectFile pfile, List<ProjectFileAssociation> assocs, List<PnPProjectFile> relatedFiles, List<DocVersion> relatedVersions)
    {
      foreach (ProjectFileAssociation assoc in assocs)
      {
        PnPProjectFile file = RelatedFile(pfile, assoc);
        if (null == file || null == assoc.Version2 || relatedFiles.Any(f => f.Guid == file.Guid))
          continue;
        relatedFiles.Add(file);
        relatedVersions.Add(assoc.Version2);
      }
    }

    /// <summary>The file and the files it links to that have changes to check in (new on the service or checked out by the user).</summary>
    public static List<PnPProjectFile> CollectFilesForCheckIn(PnPProjectFile pfile)
    {
      List<PnPProjectFile> files = new List<PnPProjectFile> { pfile };
      DocumentServer ds = ServerOf(pfile);
      if (null == ds || !ds.WasAddedToServer(pfile))
        return files;
      foreach (ProjectFileAssociation assoc in ds.GetAssociations(pfile, null))
      {
        PnPProjectFile file = RelatedFile(pfile, assoc);
        if (null != file && !files.Any(f => f.Guid == file.Guid) && (!ds.WasAddedToServer(file) || ds.CheckedOutByMe(file)))
          files.Add(file);
      }
      return files;
    }

    private static DocumentServer ServerOf(PnPProjectFile pfile)
    {
      return null == pfile || null == pfile.OwnerProject || null == pfile.OwnerProject.OwnerPlantProject ? null : pfile.OwnerProject.OwnerPlantProject.DocumentService;
    }

    /// <summary>
    /// The project file the link points to (its second side), looked up in the file's plant project: in the part the
    /// link names, else in the other parts (the vault keeps an xref's item guid, not its part).
    /// </summary>
    private static PnPProjectFile RelatedFile(PnPProjectFile pfile, ProjectFileAssociation assoc)
    {
      if (null != assoc.File)
        return assoc.File;
      PlantProject plant = pfile.OwnerProject.OwnerPlantProject;
      if (string.IsNullOrEmpty(assoc.ItemGuid2))
        return null;
      return plant.ProjectParts.OrderBy(p => p.PartName == assoc.ProjectPartName2 ? 0 : 1)
        .Select(p => p.GetProjectItem(assoc.ItemGuid2) as PnPProjectFile).FirstOrDefault(f => null != f);
    }
  }
}
