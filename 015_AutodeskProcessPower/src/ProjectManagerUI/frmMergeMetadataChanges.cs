/*
 * Builds a read-only tree of pending project changes for a sync, taking them from the conflict
 * resolution object passed to the constructor, and counts the leaf entries it shows. The
 * constructor calls InitializeTreeView, which runs IntializeProjectPartSubtree for five fixed part
 * names and then InitializeChangedFiles. Each part's conflicts are split into item groups and
 * metadata groups, which are handed to the subtree helpers; these add nodes and raise m_nCount.
 * The whole tree is built and sorted before the constructor returns, so DisplayedConflicts is
 * final by the time a caller can read it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class frmMergeMetadataChanges : System.Windows.Forms.Form
    {

        /// <summary>
        /// Group codes passed to IntializeSubtree; only DELETED changes its behaviour, making it
        /// read the server sync id instead of the client one.
        /// </summary>
        const int NEW = 0;
        const int DELETED = 1;
        const int UPDATED = 2;

        /// <summary>
        /// Source of every node in the tree; it is read only during construction, through
        /// GetConflicts and ChangedFiles.
        /// </summary>
        SyncMetadataConflictsResolution m_conflicts = null;
        SyncType m_type = SyncType.Unknown;
        /// <summary>
        /// Number of item-conflict leaves and file leaves added; part, group, table, class and
        /// column nodes are not counted.
        /// </summary>
        private int m_nCount = 0;

        public frmMergeMetadataChanges(SyncType type, SyncMetadataConflictsResolution conflicts)
        {
            m_type = type;
            m_conflicts = conflicts;
            m_nCount = 0;

            InitializeComponent();

            // Only Checkin gets the workspace title; every other type, Unknown included, gets the
            // master project title.
            if (m_type == SyncType.Checkin)
            {
                this.Text = "Project settings to be megred into local project workspace.";
            }
            else
            {
                this.Text = "Project settings to be merged into master project.";
            }

            InitializeTreeView();
            // Sort runs after all nodes exist and orders siblings alphabetically at every level,
            // so neither the helpers' insertion order nor dictionary enumeration order reaches the
            // display.
            treeViewChanges.Sort();
        }

        private void InitializeTreeView()
        {
            // Parts are visited in this fixed order, but the later Sort reorders their nodes by
            // name.
            IntializeProjectPartSubtree("PnId");
            IntializeProjectPartSubtree("Piping");
            IntializeProjectPartSubtree("Ortho");
            IntializeProjectPartSubtree("Iso");
            IntializeProjectPartSubtree("Misc");

            InitializeChangedFiles();
        }

        private void IntializeProjectPartSubtree(string partname)
        {
            // A null result means the part has nothing to show, and no node is added for it.
            PnPSyncConflicts conflicts = m_conflicts.GetConflicts(partname);
            if (conflicts == null)
                return;

            bool bItemFound = false;

            // extract items
            List<PnPSyncConflict> colNew = new List<PnPSyncConflict>();
            List<PnPSyncConflict> colDeleted = new List<PnPSyncConflict>();
            List<PnPSyncConflict> colUpdated = new List<PnPSyncConflict>();
            for (int i = 0; i < conflicts.Count; i++)
            {
                PnPSyncConflict conflict = conflicts[i];
                // Only item-level conflicts feed the three item groups; conflicts of any other
                // object type are skipped here.
                if (conflict.ConflictObjectType != PnPSyncObjectType.Items)
                    continue;

                switch (conflict.ConflictType)
                {
                    // These kinds set no flag, so a part whose conflicts are all of these kinds
                    // gets no node.
                    case PnPSyncConflictType.Unknown:
                    case PnPSyncConflictType.TableSchemaChanged:
                    case PnPSyncConflictType.TableRemoved:
                        break;
                    case PnPSyncConflictType.ItemAdded:
                        colNew.Add(conflict);
                        bItemFound = true;
                        break;
                    case PnPSyncConflictType.ItemRemoved:
                        colDeleted.Add(conflict);
                        bItemFound = true;
                        break;
                    case PnPSyncConflictType.ItemModified:
                        colUpdated.Add(conflict);
                        bItemFound = true;
                        break;
                }
            }

            // data tables
            List<PnPSyncMetadataConflict> colNewDataTable = new List<PnPSyncMetadataConflict>();
            List<PnPSyncMetadataConflict> colAddedTable = new List<PnPSyncMetadataConflict>();
            List<PnPSyncMetadataConflict> colRemovedTable = new List<PnPSyncMetadataConflict>();
            for (int i = 0; i < conflicts.MetadataConflictsCount; i++)
            {
                PnPSyncMetadataConflict conflict = conflicts.GetMetadataConflict(i);

                switch (conflict.Type)
                {
                    // Both column kinds share one list; InitializeModifiedClasses later separates
                    // them again by type under each class.
                    case PnPSyncMetadataConflictType.NewColumn:
                    case PnPSyncMetadataConflictType.RemoveColumn:
                        colNewDataTable.Add(conflict);
                        bItemFound = true;
                        break;
                    case PnPSyncMetadataConflictType.NewTable:
                        colAddedTable.Add(conflict);
                        bItemFound = true;
                        break;
                    case PnPSyncMetadataConflictType.RemoveTable:
                        colRemovedTable.Add(conflict);
                        bItemFound = true;
                        break;
                }
            }

            TreeNode conflictNode = null;


            // The part node is created only when at least one grouped conflict exists. The flag is
            // set before PnPDataLinks rows are filtered out in IntializeSubtree, so a group node
            // such as New items can still end up with no children.
            if (bItemFound)
            {
                conflictNode = treeViewChanges.Nodes.Add(partname);
            }

            if (conflictNode != null)
            {
                if (colNew.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("New items");
                    IntializeSubtree(node, colNew, NEW);
                }

                if (colDeleted.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("Deleted items");
                    IntializeSubtree(node, colDeleted, DELETED);
                }

                if (colUpdated.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("Update items");
                    IntializeSubtree(node, colUpdated, UPDATED);
                }

                if (colNewDataTable.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("Modified classes");
                    InitializeModifiedClasses(node, colNewDataTable);
                }

                if (colAddedTable.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("New classes");
                    InitializeNewClasses(node, colAddedTable);
                }

                if (colRemovedTable.Count > 0)
                {
                    TreeNode node = conflictNode.Nodes.Add("Deleted classes");
                    InitializeDeletedClasses(node, colRemovedTable);
                }


            }
        }

        /// <summary>
        /// Groups conflicts by table name and adds one node per table, with one leaf per conflict
        /// showing the raw GUID; each leaf is tagged with its conflict and counted in m_nCount. For
        /// example, two added rows in table Pipe and one in Valve give Pipe with two leaves and
        /// Valve with one, and m_nCount rises by 3.
        /// </summary>
        private void IntializeSubtree(TreeNode root, List<PnPSyncConflict> items, int type)
        {
            Dictionary<string, List<PnPSyncConflict>> colHash = new Dictionary<string, List<PnPSyncConflict>>();

            foreach (PnPSyncConflict item in items)
            {
                PnPSyncId id = item.ClientSyncId;
                // Deleted items are identified by their server sync id and all other groups by the
                // client id; the same choice is repeated when the leaves are built.
                if (type == DELETED)
                    id = item.ServerSyncId;

                // Rows of the PnPDataLinks table, compared case-insensitively, are left out of
                // both the tree and the count.
                if (String.Compare(id.TableName, "PnPDataLinks", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    List<PnPSyncConflict> colItems = null;
                    if (!colHash.TryGetValue(id.TableName, out colItems))
                    {
                        colItems = new List<PnPSyncConflict>();
                        colHash[id.TableName] = colItems;
                    }

                    colItems.Add(item);
                }
            }



            foreach (KeyValuePair<string, List<PnPSyncConflict>> tab in colHash)
            {
                TreeNode tabRoot = root.Nodes.Add(tab.Key);
                foreach (PnPSyncConflict item in tab.Value)
                {
                    PnPSyncId syncId = item.ClientSyncId;
                    if (type == DELETED)
                        syncId = item.ServerSyncId;

                    // The leaf text is the GUID alone; the table name appears only on the parent
                    // node.
                    TreeNode node = tabRoot.Nodes.Add(String.Format("{0}", syncId.RawGuid));
                    m_nCount++;
                    node.Tag = item;
                }
            }
        }

        /// <summary>
        /// Groups column conflicts by table name, then under each class node adds a New Columns
        /// node, a Removed Columns node, or both, each created on first use, with one leaf per
        /// column name. None of these nodes change m_nCount.
        /// </summary>
        private void InitializeModifiedClasses(TreeNode root, List<PnPSyncMetadataConflict> colItems)
        {
            // group by class
            Dictionary<string, List<PnPSyncMetadataConflict>> classes = new Dictionary<string, List<PnPSyncMetadataConflict>>();
            foreach (PnPSyncMetadataConflict item in colItems)
            {
                List<PnPSyncMetadataConflict> conflictChanges = null;
                if (!classes.TryGetValue(item.TableName, out conflictChanges))
                {
                    conflictChanges = new List<PnPSyncMetadataConflict>();
                    classes[item.TableName] = conflictChanges;
                }

                conflictChanges.Add(item);
            }

            foreach (KeyValuePair<string, List<PnPSyncMetadataConflict>> pair in classes)
            {
                string className = pair.Key;
                TreeNode classNode = root.Nodes.Add(className);
                TreeNode removed = null;
                TreeNode added = null;
                foreach (PnPSyncMetadataConflict change in pair.Value)
                {
                    if (change.Type == PnPSyncMetadataConflictType.NewColumn)
                    {
                        if (added == null)
                        {
                            added = classNode.Nodes.Add("New Columns");
                        }

                        added.Nodes.Add(change.ColumnName);
                    }

                    if (change.Type == PnPSyncMetadataConflictType.RemoveColumn)
                    {
                        if (removed == null)
                        {
                            removed = classNode.Nodes.Add("Removed Columns");
                        }

                        removed.Nodes.Add(change.ColumnName);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Adds one leaf per new table name without grouping or counting, so repeated names give
        /// repeated nodes.
        /// </summary>
        private void InitializeNewClasses(TreeNode root, List<PnPSyncMetadataConflict> tabItems)
        {
            foreach (PnPSyncMetadataConflict item in tabItems)
            {
                root.Nodes.Add(item.TableName);
            }
        }

        /// <summary>
        /// Works like InitializeNewClasses for removed tables; nothing is added to m_nCount.
        /// </summary>
        private void InitializeDeletedClasses(TreeNode root, List<PnPSyncMetadataConflict> tabItems)
        {
            foreach (PnPSyncMetadataConflict item in tabItems)
            {
                root.Nodes.Add(item.TableName);
            }
        }

        /// <summary>
        /// Adds a Files node with up to three groups taken from m_conflicts.ChangedFiles. The root
        /// is created by whichever group is first non-empty, so it is absent when all three lists
        /// are empty.
        /// </summary>
        private void InitializeChangedFiles()
        {
            // For Checkin and OfflineMergeCheckin, the labels of the two one-sided lists swap:
            // files with no server copy show as Removed and files with no local copy as New. For
            // every other type it is the reverse.
            bool bLocalWin = false;
            if ((m_type == SyncType.Checkin) ||
                (m_type == SyncType.OfflineMergeCheckin))
            {
                bLocalWin = true;
            }

            TreeNode root = null;
            List<ChangedFile> colChanged = m_conflicts.ChangedFiles.NoServerFiles;
            if (colChanged.Count > 0)
            {
                if (root == null)
                {
                    root = AddFilesRoot();
                }

                string sNew = "New";
                if (bLocalWin)
                    sNew = "Removed";

                TreeNode newNode = root.Nodes.Add(sNew);
                AddFilesNodes(newNode, colChanged);
            }

            colChanged = m_conflicts.ChangedFiles.NoLocalFiles;
            if (colChanged.Count > 0)
            {
                if (root == null)
                {
                    root = AddFilesRoot();
                }

                string sNew = "Removed";
                if (bLocalWin)
                    sNew = "New";
                
                TreeNode deletedNode = root.Nodes.Add(sNew);
                AddFilesNodes(deletedNode, colChanged);
            }

            // Updated files keep the same label for every sync type.
            colChanged = m_conflicts.ChangedFiles.UpdatedFiles;
            if (colChanged.Count > 0)
            {
                if (root == null)
                {
                    root = AddFilesRoot();
                }

                TreeNode updatedNode = root.Nodes.Add("Updated");
                AddFilesNodes(updatedNode, colChanged);
            }
            
        }

        private TreeNode AddFilesRoot()
        {
            return treeViewChanges.Nodes.Add("Files");
        }

        /// <summary>
        /// Labels each file by its local path when that path is non-empty, otherwise by the name of
        /// its File object; a file with neither is skipped and not counted.
        /// </summary>
        private void AddFilesNodes(TreeNode root, List<ChangedFile> files)
        {
            foreach (ChangedFile file in files)
            {
                string sPath = null;
                if (!String.IsNullOrEmpty(file.LocalPath))
                {
                    sPath = file.LocalPath;
                }
                else if (file.File != null)
                {
                    sPath = file.File.Name;
                }

                if (sPath != null)
                {
                    m_nCount++;
                    root.Nodes.Add(sPath);
                }
            }
        }

        /// <summary>
        /// Total of item-conflict leaves and file leaves; this is zero when no such leaf was added,
        /// even if class or column nodes are shown.
        /// </summary>
        public int DisplayedConflicts
        {
            get
            {
                return m_nCount;
            }
        }
    }
}
