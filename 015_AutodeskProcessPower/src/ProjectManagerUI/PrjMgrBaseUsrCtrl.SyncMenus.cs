/*
 * Keeps string key/value properties in each tree node's Tag dictionary, and backs the synchronize
 * and revision menu commands of the project tree. Reading a file or folder property first resolves
 * the node's paths, so the getters may do project lookups before they return. Each menu handler
 * acts only when exactly one node is selected; the synchronize commands also require that node to
 * be a top-level node. Fetching a revision closes any open copy of the file, downloads the chosen
 * version, and migrates an old drawing through a temporary check-out. It can then download related
 * files, check the file out and upgrade its open document to writable, collecting sync conflicts
 * keyed by file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.Migration;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using MultiSelectTreeView;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        #region TreeView node utilities

        /// <summary>
        /// Fills the "folder" property only for "$$Folder" nodes whose "resolve" flag is exactly
        /// "1". The flag is reset before the lookup, so the work runs at most once per flag set,
        /// even when the project or folder cannot be found.
        /// </summary>
        private static void ResolveFolderPathForNode(TreeNode node)
        {
            // A missing property reads as null, which never compares equal to "1", so nodes
            // without the flag are skipped.
            if (string.Compare(PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, "resolve"), "1", StringComparison.Ordinal) == 0 &&
                string.Compare(PrjMgrBaseUsrCtrl.GetTypeFromNode(node), "$$Folder", StringComparison.Ordinal) == 0)
            {
                PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(node, "resolve", "0");
                // The project part is chosen from the node's own project part type, so nodes of
                // different parts resolve against different projects.
                Project project = PlantApplication.ProjectPart(PrjMgrBaseUsrCtrl.GetProjectPartTypeFromNode(node));
                if (project != null)
                {
                    // A missing or non-numeric "rid" reads as -1 and sends the lookup to the
                    // string "id" instead.
                    int rid = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1);
                    PnPProjectFolder folder = null;
                    if (rid != -1)
                    {
                        // this folder doesnt belong to plant project.. must use the rid (real id, not server id) to find it..
                        folder = project.GetFolder(rid);
                    }
                    else
                    {
                        folder = project.GetFolder(PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, "id"));
                    }
                    if (folder != null)
                    {
                        // Storing the resolved path under "folder" lets later reads of that
                        // property return it directly.
                        string localResolvedFolderPath = project.GetLocalResolvedFolderPath(folder);
                        PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(node, "folder", localResolvedFolderPath);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Tag directly, without the path resolution done by GetTreeNodeExtendedProperty,
        /// so it sees whatever "fileName" holds right now. Path.GetExtension keeps the dot:
        /// "pipe.dwg" gives ".dwg". Returns "" when the node has no Tag or no "fileName" entry. Tag
        /// must be null or a Dictionary&lt;string, string&gt;, or the cast throws.
        /// </summary>
        public static string GetTreeNodeFileExtension(TreeNode node)
        {
            Dictionary<string, string> dict =
                (Dictionary<string, string>)node.Tag;
            string fileName;

            if (dict != null)
            {
                if (dict.TryGetValue("fileName", out fileName))
                {
                    return Path.GetExtension(fileName);
                }
            }

            return "";
        }

        /// <summary>
        /// Returns null for a null node, an empty name or a missing entry, so callers cannot tell a
        /// missing entry from one stored as null. The property name is matched case-insensitively
        /// when choosing a resolver. The dictionary lookup ignores case only when the dictionary
        /// was created by SetTreeNodeExtendedProperty.
        /// </summary>
        public static string GetTreeNodeExtendedProperty(TreeNode node, string propname)
        {
            if (node == null || string.IsNullOrEmpty(propname))
            {
                return null;
            }

            if ((string.Compare(propname, "fileName", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(propname, "Location", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(propname, "Number", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(propname, "Title", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(propname, "Description", StringComparison.OrdinalIgnoreCase) == 0))
            {
                // Each file-related name resolves the node's file data before the value is read,
                // so those reads may touch the project.
                ResolveFilePathForNode(node);
            }
            else if (string.Compare(propname, "folder", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // "folder" triggers the lazy folder resolution above; once the "resolve" flag is
                // cleared, this returns whatever value is stored.
                ResolveFolderPathForNode(node);
            }

            Dictionary<string, string> dict =
                (Dictionary<string, string>)node.Tag;

            if (dict != null)
            {
                string propval = "";
                if (dict.TryGetValue(propname, out propval))
                {
                    return propval;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the property dictionary on first use with an ordinal case-insensitive comparer,
        /// so "Folder" and "folder" share one entry. Writing an existing name replaces its value,
        /// and a null value is stored as is. Null nodes and empty names are ignored.
        /// </summary>
        public static void SetTreeNodeExtendedProperty(TreeNode node, string propname, string propval)
        {
            if (node == null || string.IsNullOrEmpty(propname))
            {
                return;
            }

            Dictionary<string, string> dict =
                (Dictionary<string, string>)node.Tag;

            if (dict == null)
            {
                dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                node.Tag = dict;
            }

            if (dict.ContainsKey(propname))
            {
                dict[propname] = propval;
            }
            else
            {
                dict.Add(propname, propval);
            }
        }

        /// <summary>
        /// Remove a node extended property
        /// </summary>
        public static void RemoveTreeNodeExtendedProperty(TreeNode node, string propname)
        {
            // Does nothing for a null node, an empty name, a node with no Tag or a name that is
            // not present.
            if (node == null || string.IsNullOrEmpty(propname))
            {
                return;
            }
            Dictionary<string, string> dict =
                (Dictionary<string, string>)node.Tag;
            if (dict == null)
            {
                return;
            }
            if (dict.ContainsKey(propname))
            {
                dict.Remove(propname);
            }
        }

        /// <summary>
        /// Reads through GetTreeNodeExtendedProperty, so it can trigger the same path resolution.
        /// "42" gives 42; a missing, null or non-numeric value such as "abc" gives defval.
        /// </summary>
        public static int GetTreeNodeExtendedPropertyAsInt32(TreeNode node, string propname, int defval)
        {
            string propval = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, propname);
            int ival = defval;
            // TryParse sets ival to 0 on failure, which is why the failure path returns defval and
            // not ival.
            if (int.TryParse(propval, out ival))
            {
                return ival;
            }

            return defval;
        }

        /// <summary>
        /// Stores the number as text, so GetTreeNodeExtendedPropertyAsInt32 can read it back.
        /// </summary>
        public static void SetTreeNodeExtendedProperty(TreeNode node, string propname, Int32 val)
        {
            PrjMgrBaseUsrCtrl.SetTreeNodeExtendedProperty(node, propname, val.ToString());
        }

        /// <summary>
        /// Gets a value indicating whether the project context menu is enabled.
        /// </summary>
        internal static bool ProjecNodeContextMenuSwitch
        {
            get
            {
                // The switch is created on first access and then reused; BooleanSwitch takes its
                // Enabled value from the application's diagnostics configuration.
                if (s_ProjectNodeContextMenuSwitch == null)
                {
                    s_ProjectNodeContextMenuSwitch = new BooleanSwitch("ProjectNodeContextMenuSwitch", "Comment");
                }

                return s_ProjectNodeContextMenuSwitch != null && s_ProjectNodeContextMenuSwitch.Enabled;
            }
        }

        #endregion

        /// <summary>
        /// Depth-first search of rootNode's descendants, not rootNode itself, in tree order; each
        /// child is checked before its own subtree and before the next sibling. It returns the
        /// first match or null. Values are compared with ordinal, case-sensitive string equality. A
        /// null propValue matches the first node that lacks the property. Searching on file or
        /// folder names resolves paths on every node visited.
        /// </summary>
        private TreeNode FindNode(TreeNode rootNode, string propName, string propValue)
        {
            TreeNode ptrRetNode = null; //pointer to node we are trying to find
            if (rootNode == null || string.IsNullOrEmpty(propName) || rootNode.Nodes.Count < 1)
            {
                return ptrRetNode;
            }
            foreach (TreeNode node in rootNode.Nodes)
            {
                if (propValue == PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, propName))
                {
                    ptrRetNode = node;
                    break;
                }
                // A match found deeper in this child's subtree stops the loop, so later siblings
                // are not searched.
                ptrRetNode = FindNode(node, propName, propValue);
                if (ptrRetNode != null)
                {
                    break;
                }
            }
            return ptrRetNode;
        }

        /// <summary>
        /// Syncs up only when exactly one node is selected and it is top-level. The tree is rebuilt
        /// only when SyncUp reports success. Exceptions go to Utils.AssertOnException instead of
        /// leaving the event handler.
        /// </summary>
        private void synchronizeUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The selection is copied into an array so its count and first node can be
                // checked.
                TreeNode[] nodes = new TreeNode[m_treeView.SelectedNodes.Count];
                m_treeView.SelectedNodes.CopyTo(nodes, 0);

                if (nodes.Length != 1)
                {
                    return;
                }

                if (nodes[0].Parent != null)
                {
                    return;
                }

                if (this.SyncUp())
                {
                    RefreshTreeView(true);
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true);
            }
        }

        /// <summary>
        /// Same single top-level selection rule as synchronize up; it calls SyncDown with true as
        /// the first argument, where synchronize down passes false.
        /// </summary>
        private void getLatestFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode[] nodes = new TreeNode[m_treeView.SelectedNodes.Count];
                m_treeView.SelectedNodes.CopyTo(nodes, 0);

                if (nodes.Length != 1)
                {
                    return;
                }

                if (nodes[0].Parent != null)
                {
                    return;
                }

                SyncDown(true, true);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true);
            }
        }

        private void synchronizeDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode[] nodes = new TreeNode[m_treeView.SelectedNodes.Count];
                m_treeView.SelectedNodes.CopyTo(nodes, 0);

                if (nodes.Length != 1)
                {
                    return;
                }

                if (nodes[0].Parent != null)
                {
                    return;
                }

                SyncDown(false, true);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true);
            }
        }


        /// <summary>
        /// Revises the one selected node when the project is vault-based and the node maps to a
        /// project file. Three checks run in order, and each failure shows a message and stops: the
        /// user is signed in, a default revision scheme exists, and head revision data is present.
        /// The dialog starts from the node's current "DocFile_RevisionName".
        /// </summary>
        private void ReviseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode[] nodes = new TreeNode[m_treeView.SelectedNodes.Count];
                m_treeView.SelectedNodes.CopyTo(nodes, 0);
                if (nodes.Length != 1)
                {
                    return;
                }

                TreeNode node = nodes[0];
                DocumentServer vaultApi;
                Project projId;
                PnPProjectFile projectFile;
                if (IsProjectVaultBased(out vaultApi) && TryGetProjectAndProjectFile(node, out projId, out projectFile))
                {
                    string strRevision = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, "DocFile_RevisionName");

                    if (!vaultApi.SignedIn)
                    {
                        MessageBox.Show(LocalResources.IDS_WRN_VAULT_NOT_SIGNIN,
                            LocalResources.IDS_VAULT_ERR_TITLE);
                        return;
                    }

                    DocRevDef revisionScheme = TryGetDefaultRevisionDefinition(vaultApi);
                    if (revisionScheme == null)
                    {
                        MessageBox.Show(LocalResources.IDS_VAULT_REVISE_DLG_NO_SCHEME,
                            LocalResources.IDS_VAULT_REVISE_DLG_NO_SCHEME_CAPTION, MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        return;
                    }

                    if (!vaultApi.HaveHeadRevisionData(projectFile))
                    {
                        TaskDialogs.ShowLatestRevisionRequiredDlg(this);
                        return;
                    }

                    using (frmVaultRevise dlg = new frmVaultRevise(projectFile, revisionScheme, strRevision))
                    {
                        if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg) != DialogResult.OK)
                        {
                            return;
                        }

                        Utils.WaitTillZeroSecs();

                        DocRevDef revScheme = dlg.RevisionScheme;
                        string revNum = dlg.Number;
                        string revNote = dlg.Notes;
                        // The file, scheme and number arrays are parallel, with one entry each for
                        // the single file being revised.
                        vaultApi.ReviseDocFiles(new[] { projectFile }, new[] { revScheme }, new[] { revNum }, revNote);
                    }

                    // The active bottom panel is refreshed after a revise, and also when the
                    // dialog does not run the revise step, as long as no earlier check returned.
                    UpdateBottomPanel(m_iActivePanelIndex);
                }
            }
            catch (System.Exception ex)
            {
                Utils.AssertOnException(ex, true);
            }
        }

        /// <summary>
        /// Fetches a chosen revision of the one selected vault file. The dialog gets the project,
        /// file, project part type and the node's "DocFile_CheckedOut" value. Conflicts from every
        /// downloaded file are shown together after the fetch. The tree is rebuilt only when
        /// related files were refreshed too.
        /// </summary>
        private void GetRevisionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode[] nodes = new TreeNode[m_treeView.SelectedNodes.Count];
                m_treeView.SelectedNodes.CopyTo(nodes, 0);
                if (nodes.Length != 1)
                {
                    return;
                }
                TreeNode node = nodes[0];
                DocumentServer vaultApi;
                Project projId;
                PnPProjectFile projectFile;
                if (IsProjectVaultBased(out vaultApi) && TryGetProjectAndProjectFile(node, out projId, out projectFile))
                {
                    string projectPartType = PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, "projectPartType");
                    string strRevCheckOut =
                        PrjMgrBaseUsrCtrl.GetTreeNodeExtendedProperty(node, "DocFile_CheckedOut");
                    using (frmVaultGetRevision dlg =
                           new frmVaultGetRevision(projId, projectFile, projectPartType, strRevCheckOut))
                    {
                        DocRevision rev = dlg.Revision;
                        if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg) != DialogResult.OK || rev is null)
                        {
                            return;
                        }
                        // Filled by getFileRevision with one entry per file that reported sync
                        // conflicts; an empty dictionary means nothing to show.
                        Dictionary<object, PnPSyncConflicts> pnpConflictsDict = new Dictionary<object, PnPSyncConflicts>();
                        List<Tuple<string, bool>> closedDocs;
                        getFileRevision( projectFile, dlg.Revision,
                            dlg.AssociatedFiles, dlg.RefreshRelated, dlg.DownloadAndCheckOut, dlg.Comment, pnpConflictsDict, out closedDocs);

                        if (pnpConflictsDict.Count > 0)
                        {
                            frmVaultDataMerged.ShowDrawingsMergeConflicts(pnpConflictsDict);
                        }
                        
                        UpdateBottomPanel(m_iActivePanelIndex);
                        if (dlg.RefreshRelated)
                        {
                            RefreshTreeView(true);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utils.AssertOnException(ex, true);
            }
        }


        /// <summary>
        /// Downloads one file version while its open documents are closed by
        /// CloseOpenDocumentHelper. A drawing that needs migration and is not already checked out
        /// by the current user is checked out and migrated. Related files can be fetched as well.
        /// After the helper is disposed, the file is checked out when asked or after a migration,
        /// and a read-only open copy is upgraded. Conflicts are added to pfileConflictsDict keyed
        /// by the file they came from.
        /// </summary>
        private void getFileRevision(PnPProjectFile pfile, DocRevision rev,
            List<ProjectFileAssociation> assocs, bool bRefreshRelated,
            bool bDownloadAndCheckOut, string Comment, Dictionary<object, PnPSyncConflicts> pfileConflictsDict, out List<Tuple<string, bool>> closedDocs)
        {
            DocVersion ver = rev.Version;
            Project project = pfile.OwnerProject;
            DocumentServer docServer = project.OwnerPlantProject.DocumentService;
            // Set only after a temporary migration check-out succeeds; it forces the check-out
            // block at the end even when bDownloadAndCheckOut is false.
            bool migrate = false;
            // Early returns leave this empty list in closedDocs, since the helper's list is copied
            // only further down.
            closedDocs = new List<Tuple<string, bool>>();
            PnPSyncConflicts pnpSyncConflicts = null;

            // this must be before download revision to safeguard all file locking
            using (CloseOpenDocumentHelper ch = new CloseOpenDocumentHelper(pfile, this))
            {
                // The conflicts argument is passed by ref, so conflicts from this download stay in
                // the variable until a later out call overwrites it.
                docServer.DownloadDocVersion(pfile, ver, CheckOutFileHandler, ref pnpSyncConflicts);
                
                string filepath = pfile.ResolvedFilePath;
                if (PnPProjectUtils.IsDwgVersionRequireMigration(PnPProjectUtils.GetDwgVersion(filepath)))
                {
                    // A drawing already checked out by the current user skips the whole migration
                    // path, and migrate stays false.
                    if (!docServer.CheckedOutByMe(pfile))
                    {
                        try
                        {
                            // only check out, no need cloak  since it's a temp checkout
                            DocumentServerUtils.CheckOutWithCIP(docServer, pfile, "migrating drawing revision", false,
                                                                null, out pnpSyncConflicts);
                        }
                        catch (System.Exception ex)
                        {
                            Utils.AssertOnException(ex, true);
                            // checkout failed, revert the head revison
                            StringCollection ids = new StringCollection();
                            ids.Add(pfile.Guid);
                            // If the temporary check-out fails, only this file's GUID is restored
                            // to its head revision, and the method returns without recording
                            // conflicts.
                            DocumentServerUtils.DownloadHeadRevisionWithCIP(docServer, project, ids, true,
                                                                            CheckOutFileHandler, out pnpSyncConflicts);
                            return;
                        }


                        // don't know what's failure mode from CheckOut CIX, use try-catch to safeguard
                        try
                        {
                            migrate = true;
                            // ValidateMigrateDrawing may change filepath through ref. A false
                            // result undoes the temporary check-out. An exception returns and
                            // leaves that check-out in place.
                            if (!DoMigration.ValidateMigrateDrawing(this, ref filepath, project, true))
                            {
                                DocumentServerUtils.UndoCheckOutWithCIP(docServer, pfile, CheckOutFileHandler, out pnpSyncConflicts, false);
                                return;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Utils.AssertOnException(ex, true);
                            return;
                        }
                    }
                }
                // Copied while the helper is still in scope, before it is disposed.
                closedDocs = ch.ClosedDocs;
                if (pnpSyncConflicts != null)
                {
                    pfileConflictsDict.Add(pfile, pnpSyncConflicts);
                }

                if (bRefreshRelated)
                {
                    List<PnPProjectFile> relatedFileList = new System.Collections.Generic.List<PnPProjectFile>();
                    List<DocVersion> relatedRevList = new System.Collections.Generic.List<DocVersion>();
                    Autodesk.ProcessPower.ProjectManager.DocumentManagementUtils.CollectRelatedRevisionsNeedDownload(pfile, assocs, relatedFileList, relatedRevList);
                    // The two lists pair each related file with its version by index. If their
                    // lengths differ, no related file is downloaded, and the return also skips the
                    // final check-out block.
                    if (relatedFileList.Count != relatedRevList.Count)
                    {
                        return;
                    }
                    for (int i = 0; i < relatedFileList.Count; i++)
                    {
                        // this must be before download revision to safeguard all file locking
                        using (CloseOpenDocumentHelper chh = new CloseOpenDocumentHelper(relatedFileList[i], this))
                        {
                            docServer.DownloadDocVersion(relatedFileList[i], relatedRevList[i], CheckOutFileHandler, ref pnpSyncConflicts);
                        }
                        if (pnpSyncConflicts != null)
                        {
                            pfileConflictsDict.Add(relatedFileList[i], pnpSyncConflicts);
                        }
                    }
                }
            }

            if (bDownloadAndCheckOut || migrate)
            {
                // Cleared so that only conflicts from the check-out below are recorded for this
                // file.
                pnpSyncConflicts = null;
                if (!docServer.CheckedOutByMe(pfile))
                {
                    // Runs outside the helper's scope, so the documents the helper closed are no
                    // longer held closed during the check-out.
                    DocumentServerUtils.CheckOutWithCIP(docServer, pfile, Comment, false, CheckOutFileHandler,
                                                        out pnpSyncConflicts);
                }
                Document doc = null;
                // An open document is matched to the file by comparing its name with the resolved
                // path, ignoring case.
                foreach (Document doc1 in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                    if (string.Compare(doc1.Name, pfile.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        doc = doc1;
                        break;
                    }
                }

                // A read-only open copy is made the active document and locked while it is
                // upgraded to writable. The previously active document is then restored.
                if (doc != null && doc.IsReadOnly)
                {
                    Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                    using (doc.LockDocument())
                    {
                        doc.UpgradeDocOpen();
                    }

                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = activeDoc;
                }

                if (pnpSyncConflicts != null)
                {
                    pfileConflictsDict.Add(pfile, pnpSyncConflicts);
                }
            }
        }

        /// <summary>
        /// Same flow as getFileRevision, except that related files are always collected and
        /// downloaded. The final check-out and upgrade run only after a migration, since there is
        /// no bDownloadAndCheckOut or bRefreshRelated option.
        /// </summary>
        private void getFileRevision0(PnPProjectFile pfile, DocRevision rev,
            List<ProjectFileAssociation> assocs,
            string Comment, Dictionary<object, PnPSyncConflicts> pfileConflictsDict, out List<Tuple<string, bool>> closedDocs)
        {
            DocVersion ver = rev.Version;
            Project project = pfile.OwnerProject;
            DocumentServer docServer = project.OwnerPlantProject.DocumentService;
            bool migrate = false;
            closedDocs = new List<Tuple<string, bool>>();
            PnPSyncConflicts pnpSyncConflicts = null;

            // this must be before download revision to safeguard all file locking
            using (CloseOpenDocumentHelper ch = new CloseOpenDocumentHelper(pfile, this))
            {
                docServer.DownloadDocVersion(pfile, ver, CheckOutFileHandler, ref pnpSyncConflicts);

                string filepath = pfile.ResolvedFilePath;
                if (PnPProjectUtils.IsDwgVersionRequireMigration(PnPProjectUtils.GetDwgVersion(filepath)))
                {
                    if (!docServer.CheckedOutByMe(pfile))
                    {
                        try
                        {
                            // only check out, no need cloak  since it's a temp checkout
                            DocumentServerUtils.CheckOutWithCIP(docServer, pfile, "migrating drawing revision", false,
                                                                null, out pnpSyncConflicts);
                        }
                        catch (System.Exception ex)
                        {
                            Utils.AssertOnException(ex, true);
                            // checkout failed, revert the head revison
                            StringCollection ids = new StringCollection();
                            ids.Add(pfile.Guid);
                            DocumentServerUtils.DownloadHeadRevisionWithCIP(docServer, project, ids, true,
                                                                            CheckOutFileHandler, out pnpSyncConflicts);
                            return;
                        }


                        // don't know what's failure mode from CheckOut CIX, use try-catch to safeguard
                        try
                        {
                            migrate = true;
                            if (!DoMigration.ValidateMigrateDrawing(this, ref filepath, project, true))
                            {
                                DocumentServerUtils.UndoCheckOutWithCIP(docServer, pfile, CheckOutFileHandler, out pnpSyncConflicts, false);
                                return;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Utils.AssertOnException(ex, true);
                            return;
                        }
                    }
                }
                // Early returns before this point leave closedDocs as the empty list created
                // above.
                closedDocs = ch.ClosedDocs;
                if (pnpSyncConflicts != null)
                {
                    pfileConflictsDict.Add(pfile, pnpSyncConflicts);
                }

                List<PnPProjectFile> relatedFileList = new System.Collections.Generic.List<PnPProjectFile>();
                List<DocVersion> relatedRevList = new System.Collections.Generic.List<DocVersion>();
                Autodesk.ProcessPower.ProjectManager.DocumentManagementUtils.CollectRelatedRevisionsNeedDownload(pfile, assocs, relatedFileList, relatedRevList);
                // A length mismatch between the paired lists returns before any related download
                // and skips the migration check-out block.
                if (relatedFileList.Count != relatedRevList.Count)
                {
                    return;
                }
                for (int i = 0; i < relatedFileList.Count; i++)
                {
                    // this must be before download revision to safeguard all file locking
                    using (CloseOpenDocumentHelper chh = new CloseOpenDocumentHelper(relatedFileList[i], this))
                    {
                        docServer.DownloadDocVersion(relatedFileList[i], relatedRevList[i], CheckOutFileHandler, ref pnpSyncConflicts);
                    }
                    if (pnpSyncConflicts != null)
                    {
                        pfileConflictsDict.Add(relatedFileList[i], pnpSyncConflicts);
                    }
                }
            }

            // The check-out comment is used only here, because without a migration this version
            // never checks the file out.
            if (migrate)
            {
                pnpSyncConflicts = null;
                if (!docServer.CheckedOutByMe(pfile))
                {
                    DocumentServerUtils.CheckOutWithCIP(docServer, pfile, Comment, false, CheckOutFileHandler,
                                                        out pnpSyncConflicts);
                }
                Document doc = null;
                foreach (Document doc1 in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                    if (string.Compare(doc1.Name, pfile.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        doc = doc1;
                        break;
                    }
                }

                if (doc != null && doc.IsReadOnly)
                {
                    Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                    using (doc.LockDocument())
                    {
                        doc.UpgradeDocOpen();
                    }

                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = activeDoc;
                }

                if (pnpSyncConflicts != null)
                {
                    pfileConflictsDict.Add(pfile, pnpSyncConflicts);
                }
            }
        }
    }
}
