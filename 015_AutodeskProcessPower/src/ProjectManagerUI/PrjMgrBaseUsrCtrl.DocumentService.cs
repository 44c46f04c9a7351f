using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        /// <summary>True when the current project is kept on a document service (a vault or the cloud).</summary>
        protected internal static bool IsProjectVaultBased()
        {
            DocumentServer ds;
            return IsProjectVaultBased(out ds);
        }

        /// <summary>As IsProjectVaultBased(), handing on the current project's document service (null when none).</summary>
        protected internal static bool IsProjectVaultBased(out DocumentServer ds)
        {
            PlantProject project = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
            ds = project == null ? null : project.DocumentService;
            return DocumentServerUtils.IsVaultBasedProject(project);
        }

        /// <summary>
        /// Brings the project file's local copy up to the server's latest version (always when bForce, else only when
        /// there is no local copy). False when the server holds no such file. (063's line list calls it.)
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
