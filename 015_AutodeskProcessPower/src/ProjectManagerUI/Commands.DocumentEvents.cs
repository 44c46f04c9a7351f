using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// What the project manager's document handlers (PrjMgrBaseUsrCtrl.DocumentEvents) hand on to the plug-in: the drawings' commands
    /// and activations drive the server sync checks (on their timers), and the project setup command's outcome.
    /// </summary>
    public partial class Commands
    {
        private const string ProjectSetupCommand = "PROJECTSETUP";

        // The outcome of the last project setup command: ended by cancel, and whether its settings were saved before.
        private static bool s_bProjectSetupCancelled;
        private static bool s_bProjectSetupSettingsSaved;

        public static bool IsProjectSetupCancelled()
        {
            return s_bProjectSetupCancelled;
        }

        public static bool WereProjectSetupSettingsSaved()
        {
            return s_bProjectSetupSettingsSaved;
        }

        public static bool ReturnedFromIsometricEdit()
        {
            return m_bReturnedFromIsometricEdit;
        }

        public static bool ReturnedFromOrthographicEdit()
        {
            return m_bReturnedFromOrthographicEdit;
        }

        /// <summary>A command starts in a drawing: the project setup command holds the sync checks back until it ends.</summary>
        internal void CommandWillStart(CommandEventArgs e)
        {
            if (string.Compare(e.GlobalCommandName, ProjectSetupCommand, System.StringComparison.OrdinalIgnoreCase) != 0)
                return;
            m_bIsProjectSetupCommandInProgress = true;
            s_bProjectSetupCancelled = false;
            s_bProjectSetupSettingsSaved = false;
        }

        /// <summary>A command was cancelled: a cancelled project setup is remembered; the sync checks may run again.</summary>
        internal void CommandCancelled(CommandEventArgs e)
        {
            if (string.Compare(e.GlobalCommandName, ProjectSetupCommand, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                s_bProjectSetupCancelled = true;
                EndEditProjectSetup();
            }
        }

        /// <summary>A command ended: the server project's sync checks run (each when its interval has passed).</summary>
        internal void CommandEnded(CommandEventArgs e)
        {
            if (string.Compare(e.GlobalCommandName, ProjectSetupCommand, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                s_bProjectSetupSettingsSaved = !s_bProjectSetupCancelled;
                EndEditProjectSetup();
            }
            RunSyncChecks();
        }

        /// <summary>Another drawing became active: the sync checks run (each when its interval has passed).</summary>
        internal void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            RunSyncChecks();
        }

        /// <summary>Shows the project manager palette (made with its tabs when first asked for; the new tab page's "show project manager").</summary>
        public static void DoIt()
        {
            GetProjectManager();
            s_paletteSet.Visible = true;
        }

        /// <summary>The palette's tab the user sees (the one shown of the three; the project manager's when none is).</summary>
        public static PrjMgrBaseUsrCtrl GetActiveTab()
        {
            if (s_frmOrtho != null && s_frmOrtho.Visible)
                return s_frmOrtho;
            if (s_frmIso != null && s_frmIso.Visible)
                return s_frmIso;
            return GetProjectManager();
        }

        private void RunSyncChecks()
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null || !DocumentServerUtils.IsVaultBasedProject(project) || m_bIsProjectSetupCommandInProgress)
                return;
            try
            {
                CheckProjectSync(false);
                CheckDrawingXrefSync(false);
            }
            catch (System.Exception ex)
            {
                Utils.AssertOnException(ex, false, false, false);
            }
        }
    }
}
