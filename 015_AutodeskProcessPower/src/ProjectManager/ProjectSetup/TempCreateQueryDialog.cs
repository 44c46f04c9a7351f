/*
 * Shows the P&ID project's database tables as a checkable tree, keeps a list box of checked table
 * names in the order they were checked, and on OK turns that list into a query definition. Loading
 * the form fills the tree and sets a default name. The check handler is the only code that changes
 * the list box. The OK handler reads the list box and the name box to set the two read-only
 * properties, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnIDProjectStandards;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPGlobal;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManager.ProjectSetup
{
    public partial class TempCreateQueryDialog : Form
    {
       


        /// <summary>
        /// Assigned only in the OK handler. It stays null after Cancel, or after OK with no table
        /// checked.
        /// </summary>
        Autodesk.ProcessPower.DataObjects.PnPQueryDefinition m_queryDefination;
        public Autodesk.ProcessPower.DataObjects.PnPQueryDefinition QueryDefination
        {
            get 
            {
                return m_queryDefination;
            }
        }

        /// <summary>
        /// Copied from the name box on OK, even when no tables were checked.
        /// </summary>
        string m_queryName;
        public string QueryName
        {
            get
            {
                return m_queryName;
            }
        }

       

        public TempCreateQueryDialog()
        {
            InitializeComponent();
        }

        private void TempCreateQueryDialog_Load(object sender, EventArgs e)
        {
            InitializeTreeView();
            InitializeTextBox();
        }

        private void InitializeTreeView()
        {
            // Cleared first so a repeated Load does not duplicate nodes. If the "PnId" project is
            // missing or not loaded, or it has no database, the method returns and the tree stays
            // empty.
            m_treeViewCalsses.Nodes.Clear();
            Autodesk.ProcessPower.DataObjects.PnPDatabase pnpDb = null;
            Autodesk.ProcessPower.ProjectManager.Project pnidProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (null != pnidProject && pnidProject.Isloaded())
            {
                Autodesk.ProcessPower.DataLinks.DataLinksManager m_DataLinksManager = pnidProject.DataLinksManager;
                if (null != m_DataLinksManager)
                {
                    pnpDb = m_DataLinksManager.GetPnPDatabase();
                }
            }
            else
            {
                return;
            }

            if(null == pnpDb)
            {
                return ;
            }

            AddNodesIntoTreeView(pnpDb);
        }

        /// <summary>
        /// Gets the "PnId" project and its DataLinksManager again, because the system-table check
        /// needs the manager. It returns without adding nodes if either is null.
        /// </summary>
        private void AddNodesIntoTreeView(Autodesk.ProcessPower.DataObjects.PnPDatabase pnpDb)
        {
            Autodesk.ProcessPower.ProjectManager.Project pnidProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (null == pnidProject)
            {
                return;
            }

            Autodesk.ProcessPower.DataLinks.DataLinksManager m_DataLinksManager = pnidProject.DataLinksManager;

            if (null == m_DataLinksManager)
            {
                return;
            }

            

            Autodesk.ProcessPower.DataObjects.PnPTables tables = pnpDb.Tables;

            // Only tables with no base table are visited. Their derived tables become the
            // top-level nodes.
            foreach (Autodesk.ProcessPower.DataObjects.PnPTable table in tables)
            {
                if (table.BaseTable == null)
                {
                    foreach (string derivedTableName in table.DerivedTables)
                    {
                        // Tables the manager reports as system tables are left out, but only at
                        // this top level.
                        if (!m_DataLinksManager.IsSystemTable(derivedTableName))
                        {
                            Autodesk.ProcessPower.DataObjects.PnPTable derivedTable = tables[derivedTableName];
                            System.Windows.Forms.TreeNode baseNode = m_treeViewCalsses.Nodes.Add(derivedTable.Name);
                            AddDerivedTables(baseNode, derivedTable, tables);
                        }
                       
                    }
                }
            }

        }

        /// <summary>
        /// Adds a child node for every derived table of tab, then recurses depth-first into it.
        /// Unlike the top level, no system-table filter is applied here. Each derived name is
        /// expected to resolve in tables.
        /// </summary>
        private void AddDerivedTables(System.Windows.Forms.TreeNode node, Autodesk.ProcessPower.DataObjects.PnPTable tab, Autodesk.ProcessPower.DataObjects.PnPTables tables)
        {
            foreach(string strTable in tab.DerivedTables)
            {
                Autodesk.ProcessPower.DataObjects.PnPTable derivedTable = tables[strTable];
                System.Windows.Forms.TreeNode baseNode = node.Nodes.Add(derivedTable.Name);
                AddDerivedTables(baseNode, derivedTable, tables);
            }
        }

        private void InitializeTextBox()
        {
            // Default name, used unless the user edits the box before pressing OK.
            m_textBoxReportName.Text = "TempQuery";
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            m_queryName = m_textBoxReportName.Text;

            Autodesk.ProcessPower.DataObjects.PnPRelationshipQuerySpecification m_querySpecRelationship = null;
            Autodesk.ProcessPower.DataObjects.PnPTableQuerySpecification tableSpec = null;

            // Builds a left-nested chain in list order. For A, B, C: i=0 gives tableSpec A, i=1
            // gives relation(A, B), and i=2 gives relation(relation(A, B), C). With a single item,
            // no relation is created.
            for (int i = 0; i < m_listBoxClassSelected.Items.Count; i++)
            {
                if(0 == i)
                { 
                    tableSpec  = new Autodesk.ProcessPower.DataObjects.PnPTableQuerySpecification();
                    tableSpec.TableName = m_listBoxClassSelected.Items[i].ToString();
                }
                else
                {
                    Autodesk.ProcessPower.DataObjects.PnPTableQuerySpecification nextTableSpec = new Autodesk.ProcessPower.DataObjects.PnPTableQuerySpecification();
                    nextTableSpec.TableName = m_listBoxClassSelected.Items[i].ToString();

                    if (i == 1)
                    {
                        m_querySpecRelationship = new Autodesk.ProcessPower.DataObjects.PnPRelationshipQuerySpecification();
                        m_querySpecRelationship.LeftQuerySpecification = tableSpec;
                        m_querySpecRelationship.RightQuerySpecification = nextTableSpec;
                    }
                    else
                    {
                        Autodesk.ProcessPower.DataObjects.PnPRelationshipQuerySpecification nextQuerySpecRelationship = new Autodesk.ProcessPower.DataObjects.PnPRelationshipQuerySpecification();
                        nextQuerySpecRelationship.LeftQuerySpecification = m_querySpecRelationship;
                        nextQuerySpecRelationship.RightQuerySpecification = nextTableSpec;
                        m_querySpecRelationship = nextQuerySpecRelationship;
                    }
                }
            }

            // A relation chain takes precedence. A lone table spec is used only when exactly one
            // table was checked. With none checked, the definition is not set, yet the result is
            // still OK.
            if(null != m_querySpecRelationship )
            {
                m_queryDefination = new Autodesk.ProcessPower.DataObjects.PnPQueryDefinition();
                m_queryDefination.QuerySpecification = m_querySpecRelationship;
            }
            else if(null != tableSpec)
            {
                m_queryDefination = new Autodesk.ProcessPower.DataObjects.PnPQueryDefinition();
                m_queryDefination.QuerySpecification = tableSpec;
            }

            DialogResult = DialogResult.OK;
            Dispose();
            Close();
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Dispose();
            Close();
        }

        private void m_treeViewCalsses_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking a node appends its text and unchecking removes the first entry with that
            // text. This makes the list order the order of checking, which sets the join order on
            // OK. Checking a parent does not check its children here.
            TreeNode selNode = e.Node;
            if (selNode.Checked)
            {
                m_listBoxClassSelected.Items.Add(selNode.Text);
            }
            else
            {
                m_listBoxClassSelected.Items.Remove(selNode.Text);                
            }
        }

    }
}
