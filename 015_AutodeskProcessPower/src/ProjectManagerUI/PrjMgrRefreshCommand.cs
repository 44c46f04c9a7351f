/*
 * Notifies project manager views that the current project changed, first the view from
 * Commands.GetProjectManager and then the active tab; nothing is refreshed when no project manager
 * view exists.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    static class PrjMgrRefreshCommand
    {
        public static void refreshActiveTab()
        {
            PrjMgrBaseUsrCtrl prjMgrView = Commands.GetProjectManager();
            if (prjMgrView != null)
            {
                prjMgrView.OnCurrentProjectModified();
                PrjMgrBaseUsrCtrl currTab = Commands.GetActiveTab();
                // Skips the active tab when it is that same view, so it is notified only once.
                if (currTab != prjMgrView)
                {
                    currTab.OnCurrentProjectModified();
                }
            }
        }

        public static void runProjectManagerRefresh()
        {
            // Commands.DoIt runs before the views are notified.
            Commands.DoIt();
            refreshActiveTab();
        }
    }
}
