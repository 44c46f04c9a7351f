using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
  public partial class VaultDocumentServer
  {
    /// <summary>The form the project manager UI (015) calls: downloads the version and syncs its data into the project.</summary>
    public override void DownloadDocVersion(PnPProjectFile projectFile, DocVersion ver, SyncHandler syncHandler, ref PnPSyncConflicts conflicts)
    {
      DownloadDocVersion(projectFile, ver, syncHandler, out conflicts, true, true);
    }
  }
}
