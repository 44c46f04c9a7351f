using System;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class DocumentServer
  {
    /// <summary>Cancels the checkout of the file (bForce: even with local changes); a service that keeps no checkouts can't.</summary>
    public virtual void UndoCheckOut(PnPProjectFile projectFile, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bForce)
    {
      throw new NotSupportedException(Name + " does not undo checkouts.");
    }
  }
}
