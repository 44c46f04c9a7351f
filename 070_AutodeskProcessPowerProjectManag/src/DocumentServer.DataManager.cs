using System.Threading;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class DocumentServer
  {
    /// <summary>Raised as documents are checked out, checked in or downloaded, one notice a document.</summary>
    public virtual event NotifyDocumentActivityProgressEventHandler DocProgressEventHandler;

    /// <summary>Tells the DocProgressEventHandler listeners of a document's progress (the services call it).</summary>
    protected void RaiseDocProgress(NotifyDocumentActivityProgressEventArgs args)
    {
      DocProgressEventHandler?.Invoke(this, args);
    }

    /// <summary>
    /// Brings the part's files up to the server's latest revision; conflicts the download cannot resolve come back.
    /// The plain base has no server to download from: services override it.
    /// </summary>
    public virtual void DownloadHeadRevision(Project project, bool bForce, bool bIncludeDrawings, object progress, ref PnPSyncConflicts conflicts, CancellationToken cancellationToken)
    {
      DownloadHeadRevision(project, bForce, bIncludeDrawings, progress as SyncHandler, out conflicts, cancellationToken);
    }

    /// <summary>The services' form of the download (bFoldersOnly, bCreateFiles, their sync handler).</summary>
    public virtual void DownloadHeadRevision(Project project, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out PnPSyncConflicts conflicts, CancellationToken ct = default)
    {
      throw new NotSupportedException("This document service keeps no revisions to download.");
    }
  }
}
