using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public static partial class DocumentServerUtils
    {
        /// <summary>Cancels the checkout of the project file on the service (bForce: even with local changes).</summary>
        public static void UndoCheckOutWithCIP(DocumentServer ds, PnPProjectFile file, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bForce)
        {
            ds.UndoCheckOut(file, syncHandler, out conflicts, bForce);
        }

        /// <summary>
        /// Whether a folder command may run on the part's folder (row id; and its parent's, -1 for none): the project must
        /// be in step with its copy on the service, and the folders still be there; otherwise the user is told and false
        /// comes back.
        /// </summary>
        public static bool CheckSyncBeforeFolderCommand(Project project, int folderRid, int parentFolderRid)
        {
            PlantProject owner = project == null ? null : project.OwnerPlantProject;
            if (owner == null || owner.DocumentService == null)
                return true;
            if (IsLocalPlantProjectOutOfSyncWithCIP(owner.DocumentService, owner))
            {
                MessageBox.Show(LocalResources.IDS_VAULT_SYNC_TITLE + ": the project differs from its copy on the server. Refresh the project first.",
                    LocalResources.IDS_VAULT_SYNC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if ((folderRid > 0 && project.GetFolder(folderRid) == null) || (parentFolderRid > 0 && project.GetFolder(parentFolderRid) == null))
            {
                MessageBox.Show("The folder is no longer in the project. Refresh the project first.",
                    LocalResources.IDS_VAULT_SYNC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether a file in the folder of the tree node (with bRecursive, in its subfolders too) is checked out on the
        /// service; with bShowMessage the files are listed to the user. The command is the folder command asking.
        /// </summary>
        public static bool IsAnyFileCheckedOutUnderFolder(string command, TreeNode folderNode, Project project, bool bShowMessage, bool bRecursive)
        {
            DocumentServer ds = project == null || project.OwnerPlantProject == null ? null : project.OwnerPlantProject.DocumentService;
            PnPProjectFolder folder = ds == null ? null : project.GetFolder(PrjMgrBaseUsrCtrl.GetTreeNodeExtendedPropertyAsInt32(folderNode, "rid", -1));
            if (folder == null)
                return false;
            List<string> checkedOut = new List<string>();
            CollectCheckedOutFiles(ds, folder, bRecursive, checkedOut);
            if (checkedOut.Count > 0 && bShowMessage)
                MessageBox.Show("These files are checked out; check them in or undo their checkout first:\n" + string.Join("\n", checkedOut),
                    LocalResources.IDS_VAULT_SYNC_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return checkedOut.Count > 0;
        }

        private static void CollectCheckedOutFiles(DocumentServer ds, PnPProjectFolder folder, bool bRecursive, List<string> checkedOut)
        {
            foreach (PnPProjectItem item in folder.Children)
            {
                if (item is PnPProjectFolder sub)
                {
                    if (bRecursive)
                        CollectCheckedOutFiles(ds, sub, true, checkedOut);
                }
                else if (item is PnPProjectFile file && ds.IsUnderDocumentControl(file))
                {
                    DocFile doc = ds.GetDocFile(file);
                    if (doc != null && doc.CheckedOut)
                        checkedOut.Add(file.Name + (string.IsNullOrEmpty(doc.CheckedOutBy) ? string.Empty : " (" + doc.CheckedOutBy + ")"));
                }
            }
        }

        /// <summary>The files of the check-in that the service does not have yet or that are checked out to this user.</summary>
        public static List<PnPProjectFile> FindUpdatedOrNewFiles(DocumentServer server, List<PnPProjectFile> files)
        {
            return files.Where(f => !server.WasAddedToServer(f) || server.CheckedOutByMe(f)).ToList();
        }
    }
}
