/*
 * Delegate signatures for project setup and drawing sync events; the will-start handler returns a
 * bool to whoever raises it.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public delegate void ProjectSetupEndedEventHandler(object sender);

    public delegate bool ProjectSetupWillStartEventHandler(PnPProjectManagerWillStartEvent e);

    public delegate void SyncDwgsEventHandler(object sender, SyncDwgsEventArgs e);

    public delegate void SyncOrthoDwgsEventHandler(object sender, SyncDwgsEventArgs e);
}
