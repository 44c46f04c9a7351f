using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>The project manager UI's commands: the session's project manager.</summary>
    public static class Commands
    {
        private static readonly ProjectManager s_projectManager = new ProjectManager();

        public static ProjectManager GetProjectManager()
        {
            return s_projectManager;
        }
    }

    /// <summary>The project manager's work on project files kept on a document server.</summary>
    public class ProjectManager
    {
        /// <summary>
        /// Brings the project file's local copy up to the server's latest version (always when bForce, else only when
        /// there is no local copy). False when the server holds no such file.
        /// </summary>
        public bool RefreshProjectFile(Project project, DocumentServer ds, PnPProjectFile file, bool bForce)
        {
            string localPath = project.GetLocalResolvedFilePath(file);
            if (!bForce && System.IO.File.Exists(localPath))
                return true;
            DocFile docFile = ds.GetDocFile(file);
            DocVersion version = docFile == null ? null : ds.GetLatestDocumentVersion(docFile);
            if (version == null)
                return false;
            ds.DownloadDocVersion(docFile, version, localPath);
            return true;
        }
    }
}
