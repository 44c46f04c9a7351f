using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnIDGUIUtil;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Brings a 3D drawing in line with the project's styles when the project manager syncs drawings: a full style
    /// sync once the project setup has changed (or the drawing's styles are older than the project's), else its
    /// annotations are refreshed.
    /// </summary>
    public static class SynchDwg
    {
        private static bool s_projectChanged;

        /// <summary>The project setup ended: drawings synced from now on get a full style sync.</summary>
        public static void ProjectChanged()
        {
            s_projectChanged = true;
        }

        public static void Execute(Database db)
        {
            if (db == null)
                return;
            using (SyncStyles sync = new SyncStyles(db))
            {
                if (s_projectChanged || sync.IsDatabaseOutOfDate())
                    sync.ExecuteSyncStyles();
                else
                    sync.RefreshAnnotations();
            }
        }
    }
}
