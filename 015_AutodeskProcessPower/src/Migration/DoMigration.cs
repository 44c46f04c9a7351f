using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.Migration
{
    using Project = Autodesk.ProcessPower.ProjectManager.Project;

    /// <summary>
    /// The project manager's entries to migration: whether a project of this release's format still has an older
    /// minor format, the minor migration of a closed project file (PlantAdminProjectUpdater), and the check made
    /// before a drawing of the project is opened.
    /// </summary>
    public static class DoMigration
    {
        /// <summary>Whether a project of this format version and minor version can be brought to this release's minor format.</summary>
        public static bool IsMinorMigrationAvailable(string version, string versionMinor)
        {
            if (!string.Equals(version, PnPProjectUtils.PRJ_VERSION_CURRENT, StringComparison.OrdinalIgnoreCase))
                return false;
            int minor, current;
            int.TryParse(versionMinor, out minor);
            int.TryParse(PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, out current);
            return minor < current;
        }

        /// <summary>
        /// Opens the project file at path, adds the parts it lacks and migrates its data to this release's minor
        /// format (MissingPartsMigrator), names that format in Project.xml once its piping part has it (or when it has none), then closes it again. The SQL login and the document service sign-in are
        /// those the project was open with; a local project needs neither. The project manager owns the dialog that
        /// asks to try again while another user holds the project's lock.
        /// </summary>
        public static void MigrateMinorVersion(PrjMgrMainTab pManagerCmds, string path, string username, string password, DocLogIn currentLogin, string loginuri)
        {
            PlantProject project = PlantProject.LoadProject(path, true);
            try
            {
                MissingPartsMigrator.Run(new HashSet<ProjectPartType>(), pManagerCmds.Handle, project);
                // A project without a piping part has no data to migrate (MissingPartsMigrator): it is of this format too.
                Project piping = project.ProjectParts["Piping"];
                if (piping == null || string.Equals(piping.VersionMinor, PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, StringComparison.OrdinalIgnoreCase))
                {
                    project.SetVersion(PnPProjectUtils.PRJ_VERSION_CURRENT, PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT);
                    project.Save();
                }
            }
            finally
            {
                project.Close();
            }
        }

        /// <summary>
        /// Checked before a drawing of project is opened from the project manager: false when the file is not there
        /// to open (filepath is left as it is).
        /// </summary>
        public static bool ValidateMigrateDrawing(PrjMgrBaseUsrCtrl ctrl, ref string filepath, Project project, bool bShowMessage)
        {
            return !string.IsNullOrEmpty(filepath) && File.Exists(filepath);
        }
    }
}
