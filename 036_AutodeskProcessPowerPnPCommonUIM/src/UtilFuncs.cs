/*
 * Fills a tree view with the class hierarchy of the PnId project part's PnP database. Each table
 * without a base table is a root, and its derived tables become top-level nodes, except system
 * tables, tables whose names start with PnP, and the two line group tables. AddDerivedTables then
 * adds the rest of the hierarchy below each of these recursively. A node's Name and Tag hold the
 * table name and the table, and its Text holds the display name from the project.
 */
using Autodesk.ProcessPower.DataObjects;
using System.Diagnostics.CodeAnalysis;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class UtilFuncs
    {
        /// <summary>
        /// Table names here are compared case-insensitively when deciding which tables to skip.
        /// </summary>
        private static string PIPELINEGROUPTABLE = "PipeLineGroup";
        private static string SINGALINEGROUPTABLE = "SignalLineGroup";
        private static string LINESTABLE = "Lines";

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "This is very straight and easy to understand so left it as is")]
        public static bool PopulateTreeViewForClass(ref TreeView treeview, ref TreeNode baseNode)
        {
            if (treeview == null)
            {
                return false;
            }

            // A null baseNode rebuilds the tree from empty and adds top-level nodes to the tree
            // itself. Otherwise nodes go under baseNode, and existing nodes stay.
            if (baseNode == null)
            { 
                treeview.Nodes.Clear();
            }

            Project prj = null;
            prj = PlantApplication.ProjectPart("PnId");
            if (prj == null)
            {
                return false;
            }

            var mgr = prj.DataLinksManager;
            if (prj == null)
            {
                return false;
            }
            var db = mgr.GetPnPDatabase();
            if (db == null)
            {
                return false;
            }

            Debug.Assert(db.Tables != null);

            foreach (PnPTable tab in db.Tables)
            {
                if (tab.BaseTable != null)
                    continue;

                // add derived tables for this node
                foreach (string tableName in tab.DerivedTables)
                {

                    if (mgr.IsSystemTable(tableName))
                    {
                        continue;
                    }

                    // Names of three or more characters that start with PnP in any case, such as
                    // PnPPicklists, are skipped.
                    if (tableName.Length > 2 && 
                        string.Compare(tableName, 0, "PnP", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }

                    if (string.Compare(tableName, PIPELINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(tableName, SINGALINEGROUPTABLE, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        continue;
                    }
                    PnPTable pnpTable = db.Tables[tableName];
                    TreeNode node = baseNode == null ? treeview.Nodes.Add(pnpTable.Name) : baseNode.Nodes.Add(pnpTable.Name);
                    node.Name = pnpTable.Name;
                    node.Tag = pnpTable;
                    node.Text = prj.GetClassDisplayName(node.Name);

                    // The filters above apply only at this level; deeper derived tables are added
                    // by AddDerivedTables without them.
                    AddDerivedTables(node, pnpTable, db, prj);
                }

                // remove Abstract Lines Node out of tree
                var existNodes = treeview.Nodes.Find(LINESTABLE, true);
                if(existNodes.Length == 1)
                    treeview.Nodes.Remove(existNodes[0]);
            }

            return true;
        }

        /// <summary>
        /// Adds every derived table as a child of node and recurses into it depth-first, with no
        /// filtering.
        /// </summary>
        private static void AddDerivedTables(TreeNode node, PnPTable tab, PnPDatabase db, Project prj)
        {
            if (db == null)
                return;

            foreach (string nextClass in tab.DerivedTables)
            {
                PnPTable pnpTable = db.Tables[nextClass];
                TreeNode tnode = node.Nodes.Add(pnpTable.Name);
                tnode.Name = pnpTable.Name;
                tnode.Tag = pnpTable;
                tnode.Text = prj.GetClassDisplayName(tnode.Name);

                AddDerivedTables(tnode, pnpTable, db, prj);
            }
        }
    }
}
