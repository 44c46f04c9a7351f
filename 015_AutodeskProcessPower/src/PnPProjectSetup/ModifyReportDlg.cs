/*
 * A Windows Forms dialog for choosing which properties a report query selects and in what order.
 * The constructor loads the query definition from the report's XML file, and may widen it with
 * piping tables. On Load, a checkable tree of tables and columns is built from the query's table
 * specifications, and the grid is then filled by checking the tree nodes named in the select list.
 * The AfterCheck handler keeps tree check state and grid rows in step, while the up/down buttons,
 * Delete and drag-and-drop edit the order. On OK, the grid order becomes the select list and is
 * written back to one or two XML files. A table-replacement map, edited in a child dialog,
 * rewrites table and join-column names and triggers a full rebuild.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnP3dProjectPartsMgd;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnID;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The form also acts as an application message filter; it is registered in the constructor and
    /// removed in OnFormClosed, and in between PreFilterMessage drops double clicks on tree
    /// checkboxes.
    /// </summary>
    public class ModifyReportDlg : System.Windows.Forms.Form, IMessageFilter
    {
        /// <summary>
        /// Working query definition. Its SelectList seeds the grid on first load and it is saved
        /// for the "Piping" select list. It stays null when the data links manager is missing or
        /// the first file read throws, and Load then returns at once.
        /// </summary>
        private PnPQueryDefinition m_pnpQueryDefination;
        private Project m_docProject;
        /// <summary>
        /// Path of the report XML that the definition is read from, and that UpdateReportTemplate
        /// writes back to, or derives the P&amp;ID-suffixed path from.
        /// </summary>
        private string m_strReportFile;
        /// <summary>
        /// Set only while AfterCheck re-checks a node that must stay checked, so the nested
        /// AfterCheck for that change returns before touching parents, children or the grid.
        /// </summary>
        private bool m_bIgnoreCheck = false;
        /// <summary>
        /// True while AfterCheck is checking or unchecking a parent on behalf of a child, so the
        /// nested call for the parent keeps walking upward but does not push its state down to its
        /// other children.
        /// </summary>
        private bool m_bUpCheck = false;
        /// <summary>
        /// True while AfterCheck pushes a node's state down to its children, so each nested call
        /// recurses further down the subtree.
        /// </summary>
        private bool m_bDownCheck = false;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_lblSelectField;
        private System.Windows.Forms.Button m_btnUp;
        private System.Windows.Forms.Button m_btnDown;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnHelp;
        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.Label m_lblInclude;
        private System.Windows.Forms.TreeView m_treeView;
        private System.Windows.Forms.ListBox m_listBox;
        /// <summary>
        /// P&amp;ID database from the document project's data links manager. It is dropped when the
        /// query has no specification and again on close, and every table lookup for non-piping
        /// names goes through it.
        /// </summary>
        private Autodesk.ProcessPower.DataObjects.PnPDatabase m_pnpDb;
        /// <summary>
        /// Set only when the project has a piping part and the "Piping" part's data links manager
        /// is not null. TraverseQuerySpecification reads it for table specifications qualified
        /// "Piping".
        /// </summary>
        private Autodesk.ProcessPower.DataObjects.PnPDatabase m_pipingDb;
        /// <summary>
        /// Set by InitializeForeverCheckedNodes to the first table under the P&amp;ID object root,
        /// or to DRAWINGSTABLE. IsPnPIDPropertyOfPrimaryTable compares against it.
        /// </summary>
        private string m_primaryTableName;
        private ProjectWriteLockProvider m_lockProvider;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Fields;
        private System.Windows.Forms.ContextMenuStrip m_treeTableNodeContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem replaceToolStripMenuItem;
        /// <summary>
        /// Maps an original P&amp;ID table name to its replacement table name, both stored as
        /// strings. Null or empty means no replacement; it is swapped only as a whole, in
        /// replace_MenuItem_Click.
        /// </summary>
        private Hashtable m_replacedTables;
        private System.Windows.Forms.GroupBox m_groupBoxReportProperty;
        private System.Windows.Forms.GroupBox m_groupBoxPropertyOrder;
        /// <summary>
        /// Nodes that AfterCheck re-checks whenever they get unchecked outside the up/down
        /// propagation paths: the first root, the primary table and its pnpid column.
        /// </summary>
        private List<TreeNode> m_everCheckNodes;
        private System.Windows.Forms.CheckBox m_checkBoxDisGeo;
        private System.Windows.Forms.ToolTip m_toolTipMoveProperty;
        private System.Windows.Forms.CheckBox m_checkBoxDisFullName;
        private System.Windows.Forms.CheckBox m_chkDisplayAll;
        /// <summary>
        /// Maps a table tree node to its columns whose ISGEOMETRY attribute is "TRUE". These
        /// columns are left out of the tree when it is built and are added or removed later by the
        /// geometry checkbox. The keys are nodes of the current tree, so the dictionary is
        /// recreated on every tree rebuild.
        /// </summary>
        private Dictionary<System.Windows.Forms.TreeNode, List<PnPColumn>> m_GeoPropDict;
        /// <summary>
        /// Static and shared by every instance of the dialog, keyed by the dialog's Name (the
        /// report title). Written on OK, read in InitializeDisGeoCheckBox, and cleared per name by
        /// RemoveCheckStatusRecord.
        /// </summary>
        private static Dictionary<string, bool> m_GeoFlagDict = null;
        /// <summary>
        /// Same per-name memory as the geometry flags, but for the full-name display checkbox; a
        /// name with no entry defaults to checked.
        /// </summary>
        private static Dictionary<string, bool> m_DisNameFlagDict = null;

        /// <summary>
        /// Column attribute read in AddQueryTableIntoTree; only the exact value "TRUE" marks a
        /// geometry column.
        /// </summary>
        public const string ISGEOMETRY = "ISGEOMETRY";
        /// <summary>
        /// Table never added to the tree, compared case-insensitively.
        /// </summary>
        public const string LINKSTABLE = "PnPDataLinks";
        /// <summary>
        /// The drawings table gets no table node of its own: its columns hang directly under the
        /// matching drawing root.
        /// </summary>
        public const string DRAWINGSTABLE = "PnPDrawings";
        /// <summary>
        /// These four strings are the keys of the tree's root nodes; the visible root text comes
        /// from the localized resources.
        /// </summary>
        public const string PNID_OBJECT_PROPERTIES = "P&ID Object Properties";
        public const string PNID_DRAWING_PROPERTIES = "P&ID Drawing Properties";
        public const string PIPING_OBJECT_PROPERTIES = "Plant 3D Object Properties";
        public const string PIPING_DRAWING_PROPERTIES = "Plant 3D Drawing Properties";

        /// <summary>
        /// A non-null listBox means a new report is being created, and OK then adds an entry to
        /// that list box; a null listBox means an existing report is modified in place.
        /// </summary>
        public ModifyReportDlg(string strTitle,
            string strReportFileName,
            ListBox listBox,
             Project docProject, ProjectWriteLockProvider lockProvider)
        {
            // Must run first, because the code below sets images on buttons it creates, and
            // because it sets Name to "ModifyReportDlg", which the title assignment below
            // overwrites.
            InitializeComponent();

            m_lockProvider = lockProvider;

            //set bitmap
            m_btnUp.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_MODIFYREPORT_UP_32");
            m_btnDown.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_MODIFYREPORT_DOWN_32");

            // Starts out null. A map assigned through ReplacedTables after construction but before
            // Load is applied when Load builds the tree, but not to the join columns rewritten in
            // InitQueryDefination.
            m_replacedTables = null;

            // The title doubles as the report name. It keys the static flag dictionaries and names
            // the new report and its XML file in AddNewReportTemplate.
            this.Name = strTitle;
            m_docProject = docProject;
            m_listBox = listBox;
            m_strReportFile = strReportFileName;
            this.Text = (m_listBox == null) ?
                    LocalResources.IDS_PS_MODIFY_REPORT_COLON + strTitle :
                    LocalResources.IDS_PS_NEW_REPORT_COLON + strTitle;


            Autodesk.ProcessPower.DataLinks.DataLinksManager manager = m_docProject.DataLinksManager;
            // Returning here skips loading the query and registering the message filter; with
            // m_pnpQueryDefination left null, Load returns without building anything.
            if (manager == null)
            {
                return;
            }

            this.m_pnpDb = manager.GetPnPDatabase();

            // Runs after m_pnpDb is set, because the join-column rewriting inside reads table
            // metadata from it.
            InitQueryDefination();

            System.Windows.Forms.Application.AddMessageFilter(this);
            HippiScaleControls();
        }

        /// <summary>
        /// The tree scales by the full DPI factor and the grid rows by half the excess over 1. For
        /// example, at a factor of 1.5 the tree item height goes from 16 to 24, and scale2x is
        /// 1.25, so grid rows go from 24 to 30.
        /// </summary>
        private void HippiScaleControls()
        {
            double scale1x = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            double scale2x = (((scale1x - 1.0) / 2.0) + 1.0);

            m_treeView.ItemHeight = Convert.ToInt32(m_treeView.ItemHeight * scale1x);
            m_dataGridView.RowTemplate.Height = Convert.ToInt32(m_dataGridView.RowTemplate.Height * scale2x);
        }

        /// <summary>
        /// Reads the report file, then, when the project has a piping part and the report has not
        /// been extended yet, swaps in a piping-extended definition whose join columns are first
        /// rewritten to concrete engineering tables. Any exception is swallowed, so the field keeps
        /// the last value assigned before the failure. On the first call that means null if the
        /// file read threw.
        /// </summary>
        private void InitQueryDefination()
        {
            try
            {
                m_pnpQueryDefination = PnPQueryDefinition.FromXmlFile(m_strReportFile);

                // to extend the query with piping part
                // if current project hasn't piping part, end
                // if report file have been extened, end
                if (Util.IsCurrentPrjHasPipingPart() &&
                    !ExtendReportUtil.IsExtensionHasDone(m_strReportFile))
                {
                    PnPQueryDefinition qDefPipingExtend =
                        ExtendReportUtil.ExtendQueryDefinationForPiping(m_strReportFile);

                    if (qDefPipingExtend != null)
                    {
                        //next need to validate join columns
                        InitalizeJoinColumns(qDefPipingExtend.QuerySpecification);
                        // The extended definition replaces the one read from file only when the
                        // extension call returned one.
                        m_pnpQueryDefination = qDefPipingExtend;
                    }
                }
            }
            catch (System.Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Exposes the replacement map itself, not a copy; replace_MenuItem_Click clones it before
        /// handing it to the child dialog.
        /// </summary>
        public Hashtable ReplacedTables
        {
            get
            {
                return m_replacedTables;
            }
            set
            {
                m_replacedTables = value;
            }
        }

        /// <summary>
        /// Collects the non-piping query tables that are kinds of EngineeringItems, then rewrites
        /// every equal-join column against them. For example, with collected tables ["Pump"] and
        /// Pump a kind of EngineeringItems, a join column "EngineeringItems.Tag" becomes
        /// "Pump.Tag". With no such tables, the joins are left untouched.
        /// </summary>
        private void InitalizeJoinColumns(PnPQuerySpecification qrySpec)
        {
            StringCollection scolAllTables = new StringCollection();
            TraverseQryToGetAllEngTables(qrySpec, scolAllTables);
            if (scolAllTables.Count != 0)
            {
                TraverseQryToInitJoinColumns(qrySpec, scolAllTables);
            }
        }

        /// <summary>
        /// The order matters. The tree must exist, with m_GeoPropDict filled, before the grid is
        /// filled by checking its nodes, and the checkbox setup reads both the dictionary and the
        /// nodes' check state.
        /// </summary>
        private void ModifyReportDlg_Load(object sender, System.EventArgs e)
        {
            if (m_pnpQueryDefination == null)
            {
                return;
            }
            try
            {
                InitializeTreeView();
                // True takes the names from the query's SelectList; later rebuilds pass false and
                // reuse the grid's current rows.
                InitializeGridView(true);  // true indicates initalize datagridview
                //                          //first time, dataGridView used m_pnpQuerDef.SelectList
                //                          //others, dateGridView used TreeNode
                InitializeDisGeoCheckBox();
                InitializeDisFullNameCheckBox();
            }
            catch (PnPException pnpException)
            {
                // A missing entity shows a table-removed message only when the exception carries a
                // non-empty table name; otherwise nothing is shown. Any other PnPException shows
                // its message, and every exception path closes the dialog.
                if (pnpException.ErrorCode == PnPCompletionStatus.EntityNotFound)
                {
                    string strTable = string.Empty;
                    // Display detail information
                    if (pnpException.Parameters != null &&
                        pnpException.Parameters.ContainsKey(PnPException.PARAM_TABLENAME))
                    {
                        strTable = pnpException.Parameters[PnPException.PARAM_TABLENAME];
                    }
                    if (!string.IsNullOrEmpty(strTable))
                    {
                        System.Windows.Forms.MessageBox.Show(
                            string.Format(
                                Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_REPORTTABLEREMOVED,
                                strTable),
                            Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_EXCEPTION_DLG_TITLE,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(pnpException.Message,
                        Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_EXCEPTION_DLG_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Close();
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>
        /// Unregisters the filter added in the constructor, so the application stops routing
        /// messages to a closed form.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (this.m_pnpDb != null)
            {
                m_pnpDb = null;
            }

            System.Windows.Forms.Application.RemoveMessageFilter(this);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Rebuilds the whole tree. P&amp;ID roots are added always, piping roots only when the
        /// project has a piping part. Tables are then added by walking the query, and roots left
        /// without children are removed. Finally the display-all checkbox and the must-stay-checked
        /// nodes are set up.
        /// </summary>
        private void InitializeTreeView()
        {
            m_treeView.Nodes.Clear();
            m_treeView.ShowNodeToolTips = true;
            // Setting this false fires the geometry checkbox handler only if the box was checked;
            // that removes geometry columns from the nodes of the previous m_GeoPropDict.
            m_checkBoxDisGeo.Checked = false;

            if (m_pnpDb == null)
            {
                return;
            }

            // Only P&ID roots get the replace-table context menu; piping roots and piping tables
            // never do.
            m_treeView.Nodes.Add(PNID_OBJECT_PROPERTIES,
                LocalResources.IDS_PNID_OBJECT_PROPERTIES).ContextMenuStrip = m_treeTableNodeContextMenuStrip;
            m_treeView.Nodes.Add(PNID_DRAWING_PROPERTIES,
                LocalResources.IDS_PNID_DRAWING_PROPERTIES).ContextMenuStrip = m_treeTableNodeContextMenuStrip;

            if (Util.IsCurrentPrjHasPipingPart())
            {
                m_treeView.Nodes.Add(PIPING_OBJECT_PROPERTIES,
                    LocalResources.IDS_PIPING_OBJECT_PROPERTIES);
                m_treeView.Nodes.Add(PIPING_DRAWING_PROPERTIES,
                    LocalResources.IDS_PIPING_DRAWING_PROPERTIES);

                // The piping database comes from the "Piping" project part; when its manager is
                // null, m_pipingDb keeps its previous value.
                Autodesk.ProcessPower.DataLinks.DataLinksManager manager =
                    PlantApplication.ProjectPart("Piping").DataLinksManager;

                if (manager != null)
                {
                    m_pipingDb = manager.GetPnPDatabase();
                }

            }

            PnPQuerySpecification qSpec = m_pnpQueryDefination.QuerySpecification;
            // Without a query specification, both databases are dropped and the method returns
            // before empty roots are removed or forced nodes are set.
            if (qSpec == null)
            {
                m_pipingDb = null;
                m_pnpDb = null;
                return;
            }

            // A fresh dictionary is needed on each rebuild because its keys are the tree nodes
            // just created.
            m_GeoPropDict = new System.Collections.Generic.Dictionary<System.Windows.Forms.TreeNode, System.Collections.Generic.List<PnPColumn>>();
            TraverseQuerySpecification(qSpec);

            List<TreeNode> removedTNodes = new List<TreeNode>();
            foreach (TreeNode node in m_treeView.Nodes)
            {
                if (((node != null) && (node.Nodes.Count == 0))) // root node without tables
                {
                    // Roots are collected first and removed after the loop, so the Nodes
                    // collection being enumerated is not changed inside it.
                    removedTNodes.Add(node);
                }
            }

            removedTNodes.ForEach(x => m_treeView.Nodes.Remove(x));

            // Setting Checked true fires m_checkBoxDisGeo_CheckedChanged. That puts the geometry
            // columns into their table nodes, so select-list entries naming them can be checked
            // while the grid is filled; InitializeDisGeoCheckBox may take them out again
            // afterwards.
            if (m_GeoPropDict.Count > 0)
            {
                m_checkBoxDisGeo.Checked = true;
            }

            // GroupBy null or empty leaves the box checked and enabled. GroupBy exactly PnPID
            // gives unchecked and enabled. A single other column, or more than one column,
            // disables the box while it stays checked. UpdateGrouping writes GroupBy only when the
            // box is enabled, so such groupings are kept as they are.
            bool bChecked = true;
            bool bEnabled = true;
            if (m_pnpQueryDefination.GroupBy != null)
            {
                if (m_pnpQueryDefination.GroupBy.Count == 1)
                {
                    if (PnPDatabase.CompareIdentifiers(
                        m_pnpQueryDefination.GroupBy[0], PnPDatabase.PnPID) == 0)
                    {
                        bChecked = false;
                        bEnabled = true;
                    }
                    else
                    {
                        bEnabled = false;
                    }
                }
                else if (m_pnpQueryDefination.GroupBy.Count > 1)
                {
                    bEnabled = false;
                }
            }
            m_chkDisplayAll.Checked = bChecked;
            m_chkDisplayAll.Enabled = bEnabled;

            // Runs after empty roots are removed, so Nodes[0] is the first root that actually
            // holds tables or columns.
            InitializeForeverCheckedNodes();
        }

        /// <summary>
        /// When the report has geometry columns, the box is forced on if any of them is checked,
        /// otherwise restored from the per-name record, otherwise turned off. Without geometry
        /// columns it is turned off and disabled. Each change of Checked fires the handler that
        /// adds or removes the geometry column nodes.
        /// </summary>
        private void InitializeDisGeoCheckBox()
        {
            if (m_GeoFlagDict == null)
            {
                m_GeoFlagDict = new Dictionary<string, bool>();
            }

            if (m_GeoPropDict.Count > 0)
            {
                m_checkBoxDisGeo.Enabled = true;
                if (IsGeoPropertyInChecked())
                {
                    m_checkBoxDisGeo.Checked = true;
                }
                else
                {
                    if (m_GeoFlagDict.ContainsKey(this.Name))
                    {
                        m_checkBoxDisGeo.Checked = m_GeoFlagDict[this.Name];
                    }
                    else
                    {
                        m_checkBoxDisGeo.Checked = false;
                    }
                }
            }
            else
            {
                m_checkBoxDisGeo.Checked = false;
                m_checkBoxDisGeo.Enabled = false;
            }
        }
        /// <summary>
        /// The remembered value for this report name wins; a name never saved starts with full
        /// names shown.
        /// </summary>
        private void InitializeDisFullNameCheckBox()
        {
            if (m_DisNameFlagDict == null)
            {
                m_DisNameFlagDict = new Dictionary<string, bool>();
            }

            if (m_DisNameFlagDict.ContainsKey(this.Name))
            {
                m_checkBoxDisFullName.Checked = m_DisNameFlagDict[this.Name];
            }
            else
            {
                m_checkBoxDisFullName.Checked = true;
            }
        }

        /// <summary>
        /// Walks the query specification tree recursively. A table leaf adds its table to the tree.
        /// A join first rewrites equal-join columns through the replacement map, then visits the
        /// left side before the right side. A table the database lookup does not return is skipped.
        /// </summary>
        private void TraverseQuerySpecification(PnPQuerySpecification querySpecification)
        {
            if (querySpecification is PnPTableQuerySpecification)
            {
                PnPTable tbl = null;
                TreeNode rootNode = null;
                PnPTableQuerySpecification tableQuerySpec =
                    querySpecification as PnPTableQuerySpecification;
                bool b2d = true;
                // Tables qualified "Piping" come from the piping database and go under the piping
                // roots; the replacement map is never applied to them.
                if (tableQuerySpec.TableQualifier == "Piping") // it is a pipping property table
                {
                    b2d = false;
                    tbl = m_pipingDb.Tables[tableQuerySpec.TableName];
                    if (tableQuerySpec.TableName == DRAWINGSTABLE)
                    {
                        rootNode = m_treeView.Nodes[PIPING_DRAWING_PROPERTIES];
                    }
                    else
                    {
                        rootNode = m_treeView.Nodes[PIPING_OBJECT_PROPERTIES];
                    }
                }
                else
                {
                    tbl = m_pnpDb.Tables[tableQuerySpec.TableName];
                    if (tableQuerySpec.TableName == DRAWINGSTABLE)
                    {
                        rootNode = m_treeView.Nodes[PNID_DRAWING_PROPERTIES];
                    }
                    else
                    {
                        rootNode = m_treeView.Nodes[PNID_OBJECT_PROPERTIES];
                    }

                    //validate if query table replaced
                    if (m_replacedTables != null)
                    {
                        if (m_replacedTables.ContainsKey(tableQuerySpec.TableName))
                        {
                            string strReplacedTableName = (string)m_replacedTables[tableQuerySpec.TableName];
                            tbl = m_pnpDb.Tables[strReplacedTableName];
                            //also need to update query Definetion
                            tableQuerySpec.TableName = strReplacedTableName;
                        }
                    }
                }
                if (tbl != null)
                {
                    AddQueryTableIntoTree(tbl, tableQuerySpec.CorrelationName, rootNode, b2d);
                }
            }
            else if (querySpecification is PnPJoinQuerySpecification)
            {
                if (querySpecification is PnPEqualJoinQuerySpecification)
                {
                    PnPEqualJoinQuerySpecification equalQuery =
                        querySpecification as PnPEqualJoinQuerySpecification;
                    ValidateJoinColumns(equalQuery, null, false);
                }
                PnPJoinQuerySpecification joinQuerySpec =
                    querySpecification as PnPJoinQuerySpecification;
                PnPQuerySpecification qSpec = joinQuerySpec.LeftQuerySpecification;
                TraverseQuerySpecification(qSpec);
                PnPQuerySpecification qSpec1 = joinQuerySpec.RightQuerySpecification;
                TraverseQuerySpecification(qSpec1);
            }
        }

        /// <summary>
        /// Adds one table with its columns under a root. A table whose name is already a child of
        /// the root is skipped, and so is the links table. System columns other than pnpid and
        /// pnppguid are left out, as are geometry columns, which are held in m_GeoPropDict instead.
        /// The correlation name, when there is one, is stored in the table node's Tag.
        /// </summary>
        private void AddQueryTableIntoTree(PnPTable queryTable,
            string strCorreName,
            TreeNode rootNode,
            bool b2d)
        {
            if (rootNode.Nodes.ContainsKey(queryTable.Name))
            {
                return; //aviod add same table multiple times
            }

            if (string.Compare(queryTable.Name, LINKSTABLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }

            string strLocalName = string.Empty;
            string strTableCategory = string.Empty;
            // Localized names come from the P&ID or piping part's string table; when the lookup
            // fails or yields an empty string, the raw table name is shown.
            Project proj = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
            AppStringTableReader.StringTableType stringTableType = b2d ?
                AppStringTableReader.StringTableType.ModifyReportPnIdProperties :
                AppStringTableReader.StringTableType.ModifyReportPipingProperties;
            if ((proj != null) &&
               (proj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                    stringTableType,
                    queryTable.Name,
                    ref strLocalName) &&
                    !string.IsNullOrEmpty(strLocalName)))
            {
                strTableCategory = strLocalName;
            }
            else
            {
                strTableCategory = queryTable.Name;
            }

            TreeNode tableNode = null;

            if (string.Compare(queryTable.Name, DRAWINGSTABLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // For the drawings table, the root itself acts as the table node, so its columns
                // sit directly under the root and the root's Tag takes the correlation name.
                tableNode = rootNode;
            }
            else
            {
                tableNode = rootNode.Nodes.Add(queryTable.Name, strTableCategory);
            }

            if (!string.IsNullOrEmpty(strCorreName))
            {
                tableNode.Tag = strCorreName;
            }

            List<PnPColumn> listGeo = new List<PnPColumn>(); // if is Geometry, don't display in the dialog
            foreach (PnPColumn column in queryTable.AllColumns)
            {
                // The comparison lowercases the column name, so "PnPId" and "PNPID" are kept as
                // well.
                if (column.IsSystem && column.Name.ToLower() != "pnpid" && column.Name.ToLower() != "pnpguid") // exclude some PnP System Columns
                {
                    continue;
                }

                string strLocalColumnName = string.Empty;
                string strColumnCategory = string.Empty;
                if ((proj != null) &&
                    (proj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                        stringTableType,
                        queryTable.Name,
                        column.Name,
                        ref strLocalColumnName) &&
                        !string.IsNullOrEmpty(strLocalColumnName)))
                {
                    strColumnCategory = strLocalColumnName;
                }
                else
                {
                    strColumnCategory = column.Name;
                }

                //to judge if is Geometry
                string strIsGeoProperty = queryTable.GetColumnAttribute(column.Name, ISGEOMETRY);
                // Only an attribute exactly equal to "TRUE" (ordinal, case-sensitive) marks a
                // column as geometry.
                if ((!string.IsNullOrEmpty(strIsGeoProperty)) && (string.Compare(strIsGeoProperty, "TRUE", StringComparison.Ordinal) == 0))
                {
                    listGeo.Add(column);
                }
                else
                {
                    tableNode.Nodes.Add(column.Name, strColumnCategory);
                }
            }
            if (listGeo.Count > 0)
            {
                m_GeoPropDict.Add(tableNode, listGeo);
            }

            // Both the P&ID object tables and the P&ID drawing root get the replace menu; piping
            // tables never do.
            if ((string.Compare(rootNode.Name, PNID_OBJECT_PROPERTIES, StringComparison.Ordinal) == 0)
                || (string.Compare(rootNode.Name, PNID_DRAWING_PROPERTIES, StringComparison.Ordinal) == 0))
            {
                tableNode.ContextMenuStrip = m_treeTableNodeContextMenuStrip;
            }
        }

        /// <summary>
        /// Marks the nodes that can never be unchecked. If the first remaining root is the P&amp;ID
        /// object root, its first table becomes the primary table, shown gray with the subject
        /// tooltip. If it is the P&amp;ID drawing root, the drawings table is primary. The primary
        /// table's first column keyed "pnpid" (any case) is also forced.
        /// </summary>
        private void InitializeForeverCheckedNodes()
        {
            if ((m_treeView == null) ||
                (m_treeView.Nodes.Count == 0) ||
                (m_treeView.Nodes[0].Nodes.Count == 0))
            {
                return;
            }

            TreeNode rootNode = m_treeView.Nodes[0];

            m_everCheckNodes = new List<TreeNode>();
            // The root is forced too, since its check state is what upward propagation keeps on
            // for the primary table.
            m_everCheckNodes.Add(rootNode);

            TreeNode engTableNode = null;
            if (rootNode.Name == PNID_OBJECT_PROPERTIES)
            {
                engTableNode = rootNode.Nodes[0];
                engTableNode.BackColor = Color.Gray;
                engTableNode.ToolTipText = LocalResources.IDS_MODIFY_REPORT_SUBJECT_TOOLTIP;
                m_everCheckNodes.Add(engTableNode);
                m_primaryTableName = engTableNode.Name;
            }
            else if (rootNode.Name == PNID_DRAWING_PROPERTIES)
            {
                engTableNode = rootNode;
                m_primaryTableName = DRAWINGSTABLE;
            }

            foreach (TreeNode columnNode in engTableNode.Nodes)
            {
                if (columnNode.Name.ToLower() == "pnpid")
                {
                    columnNode.BackColor = Color.Gray;
                    m_everCheckNodes.Add(columnNode);
                    break;
                }
            }
        }

        /// <summary>
        /// With bFirst, the names come from the query's SelectList. Otherwise they are rebuilt from
        /// the grid's rows, with each P&amp;ID name whose base table is in the replacement map
        /// mapped back to that base table. The grid is then cleared and each name's tree node is
        /// checked, and AfterCheck re-adds the rows in list order. Names that match no node drop
        /// out of the grid.
        /// </summary>
        private void InitializeGridView(bool bFirst)
        {
            StringCollection scol = null;

            if (bFirst)
            {
                scol = m_pnpQueryDefination.SelectList;
            }
            else
            {
                strObject stro = null;
                scol = new StringCollection();
                foreach (DataGridViewRow dgvRow in m_dataGridView.Rows)
                {
                    stro = dgvRow.Cells[0].Value as strObject;
                    if (stro != null)
                    {
                        string strDBName = stro.dbName();

                        //get base table info
                        // if property is from piping,
                        // keep it since it's needless to replace
                        string strValidatedDBName =
                            GetBasePropBeforeReplace(strDBName);
                        scol.Add(strValidatedDBName);
                    }
                }
            }

            // Must happen before checking, because AddPropIntoDataGrid skips any display name
            // already in the grid.
            m_dataGridView.Rows.Clear();

            if ((scol != null) && (scol.Count != 0))
            {
                foreach (string sz in scol)
                {
                    CheckTreeNode(sz);
                }
            }
        }

        /// <summary>
        /// to judge a dbName if from Piping
        /// it will affect the process of replace
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        private bool IsPipingProperty(string dbName)
        {
            if (!string.IsNullOrEmpty(dbName) &&
                dbName.StartsWith("Piping", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// piping property has triple levels: Piping.Drawing.[PnPId]
        /// PnId property has double levels
        /// @return false indicates property doesn't exist in m_pnpDb
        /// </summary>
        private bool ResolvePnIdQryProperty(string dbName, out string sTblName, out string sPropName)
        {
            int nDotIndex = dbName.IndexOf('.');
            if (nDotIndex == -1)
            {
                sTblName = string.Empty;
                sPropName = dbName;
                return false;
            }

            sTblName = dbName.Remove(nDotIndex);
            sPropName = dbName.Substring(nDotIndex + 1);

            if ((!m_pnpDb.Tables.Contains(sTblName)) ||
                (!m_pnpDb.Tables[sTblName].AllColumns.Contains(sPropName)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// while load, always get base table name for replace 
        /// </summary>
        private string GetBasePropBeforeReplace(string dbName)
        {
            if (IsPipingProperty(dbName))
            {
                return dbName;
            }

            string sTblName, sPropName;
            if (!ResolvePnIdQryProperty(dbName, out sTblName, out sPropName))
            {
                return dbName;
            }

            string sBaseTblName = m_pnpDb.Tables[sTblName].BaseTableName;
            if ((m_replacedTables != null) &&
                (m_replacedTables.ContainsKey(sBaseTblName)))
            {
                return sBaseTblName + "." + sPropName;
            }

            return dbName;
        }

        /// <summary>
        /// Against replaceTables to do validation
        /// - used when initializeTreenode 
        /// </summary>
        private string ValidateWithReplacedTables(string dbName)
        {
            if (IsPipingProperty(dbName))
            {
                return dbName;
            }

            string sTblName, sPropName;
            if (!ResolvePnIdQryProperty(dbName, out sTblName, out sPropName))
            {
                return dbName;
            }

            if ((m_replacedTables != null) &&
                (m_replacedTables.ContainsKey(sTblName)))
            {
                return (string)m_replacedTables[sTblName] + "." + sPropName;
            }

            return dbName;
        }

        /// <summary>
        /// Against allQryTables to do validation
        /// - used when initializeJoinColunms
        /// </summary>
        private string ValidateWithAllQryTables(string dbName, StringCollection allTables)
        {
            if (IsPipingProperty(dbName))
            {
                return dbName;
            }

            string sTblName, sPropName;
            if (!ResolvePnIdQryProperty(dbName, out sTblName, out sPropName))
            {
                return dbName;
            }

            if (!m_pnpDb.Tables[sTblName].HasDerivedTables)
            {
                return dbName;
            }

            foreach (string tblName in allTables)
            {
                if (m_pnpDb.Tables[tblName].IsKindOf(sTblName))
                {
                    return tblName + "." + sPropName;
                }
            }
            return dbName; // if didn't find derived table and replaced table , return original name
        }

        /// <summary>
        /// retrieve all tableNode containes base tables only
        /// </summary>
        private List<TreeNode> GetAllTableNodesByType(string type)
        {
            List<TreeNode> resultList = new List<TreeNode>();
            if (type == "PnId")
            {
                if (m_treeView.Nodes.ContainsKey(PNID_OBJECT_PROPERTIES))
                {
                    foreach (TreeNode node in m_treeView.Nodes[PNID_OBJECT_PROPERTIES].Nodes)
                    {
                        resultList.Add(node);
                    }
                }
                if (m_treeView.Nodes.ContainsKey(PNID_DRAWING_PROPERTIES))
                {
                    resultList.Add(m_treeView.Nodes[PNID_DRAWING_PROPERTIES]);
                }
            }
            else if (type == "Piping")
            {
                if (m_treeView.Nodes.ContainsKey(PIPING_OBJECT_PROPERTIES))
                {
                    foreach (TreeNode node in m_treeView.Nodes[PIPING_OBJECT_PROPERTIES].Nodes)
                    {
                        resultList.Add(node);
                    }
                }
                if (m_treeView.Nodes.ContainsKey(PIPING_DRAWING_PROPERTIES))
                {
                    resultList.Add(m_treeView.Nodes[PIPING_DRAWING_PROPERTIES]);
                }
            }
            return resultList;
        }

        /// <summary>
        /// To find correct column node
        /// search in node of tableTree - Subling Nodes && Tag Information
        /// According to correlation & ColumnName
        /// </summary>
        private TreeNode FindItemInTableTree(TreeNode n, string prefix, string strItem)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return null;
            }

            TreeNode tableNode = null;

            foreach (TreeNode node in n.Nodes)
            {
                string strCorrelation = n.Tag as string;
                if (string.Compare(prefix, node.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tableNode = node;
                    break;
                }
                if (!string.IsNullOrEmpty(strCorrelation) &&
                    string.Compare(prefix, strCorrelation, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tableNode = node;
                    break;
                }
            }

            if (tableNode != null)
            {
                foreach (TreeNode node in tableNode.Nodes)
                {
                    if (string.Compare(node.Name, strItem, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// @param strItem: dbName
        /// </summary>
        private void CheckTreeNodesFromSelectListItem(string strItem)
        {
            int nDotIndex = strItem.IndexOf('.');
            if (nDotIndex == -1)
            {
                return;
            }

            string sLocTblname = string.Empty;
            string sPrefix = strItem.Remove(nDotIndex);
            string sColName = strItem.Substring(nDotIndex + 1);
            bool bPiping = false;
            if ((sPrefix.StartsWith("Piping", StringComparison.OrdinalIgnoreCase)) &&
                (string.Compare(sPrefix, "Piping", StringComparison.OrdinalIgnoreCase) != 0))
            {
                bPiping = true;
                //if corresponding pnid node exists,
                //still return pnid node
                TreeNode nodePnId = m_treeView.Nodes[PNID_OBJECT_PROPERTIES];
                // A P&ID table whose name starts with "Piping" would otherwise be taken for a
                // piping correlation; finding it in the P&ID object tree keeps it on the P&ID
                // path.
                if ((nodePnId != null) &&
                    (FindItemInTableTree(nodePnId, sPrefix, sColName) != null))
                {
                    bPiping = false;
                }
            }

            if (bPiping)
            {
                List<TreeNode> allNodesInPiping = GetAllTableNodesByType("Piping");
                foreach (TreeNode itemNode in allNodesInPiping)
                {
                    string sCorrelation = itemNode.Tag as string;
                    if (!string.IsNullOrEmpty(sCorrelation) &&
                        string.Compare(sPrefix, sCorrelation, StringComparison.Ordinal) == 0)
                    {
                        sLocTblname = itemNode.Name;
                        break;
                    }
                }
                // The drawing root is itself in the piping list, so a match on it is checked
                // directly under the root; any other match is a table under the piping object
                // root.
                if (!string.IsNullOrEmpty(sLocTblname))
                {
                    if (string.Compare(sLocTblname, PIPING_DRAWING_PROPERTIES, StringComparison.Ordinal) == 0)
                    {
                        m_treeView.Nodes[sLocTblname].Nodes[sColName].Checked = true;
                    }
                    else
                    {
                        m_treeView.Nodes[PIPING_OBJECT_PROPERTIES].Nodes[sLocTblname].Nodes[sColName].Checked = true;
                    }
                }
            }
            else
            {
                // Without a map entry, the prefix is used as the table key; with one, the
                // replacement table's node is checked instead.
                sLocTblname = sPrefix;
                if ((m_replacedTables != null) &&
                    (m_replacedTables.ContainsKey(sPrefix)))
                {
                    sLocTblname = (string)m_replacedTables[sPrefix];
                }

                if (string.Compare(sLocTblname, DRAWINGSTABLE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    TreeNode node = m_treeView.Nodes[PNID_DRAWING_PROPERTIES].Nodes[sColName];
                    if (node != null)
                    {
                        node.Checked = true;
                    }
                }
                else
                {
                    TreeNode node = m_treeView.Nodes[PNID_OBJECT_PROPERTIES].Nodes[sLocTblname];
                    if (node != null)
                    {
                        TreeNode node1 = node.Nodes[sColName];
                        if (node1 != null)
                        {
                            node1.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To find correct column node
        /// search in child node of tableTree
        /// @param strItem: dbName
        /// </summary>
        private void CheckTreeNodeFromPnIdListItem(string strItem)
        {
            List<TreeNode> allNodesInPnId = GetAllTableNodesByType("PnId");
            for (int i = 0; i < allNodesInPnId.Count; i++)
            {
                int index = allNodesInPnId[i].Nodes.IndexOfKey(strItem);
                if (index != -1)
                {
                    allNodesInPnId[i].Nodes[index].Checked = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Bare names come from UpdateSelectionList for unique P&amp;ID columns; dotted names are
        /// table or correlation qualified.
        /// </summary>
        private void CheckTreeNode(string strItem)
        {
            if (strItem.IndexOf('.') == -1)
            {
                //for pnid col node
                //directly invoke treeview select.
                CheckTreeNodeFromPnIdListItem(strItem);
            }
            else
            {
                //for piping col node
                CheckTreeNodesFromSelectListItem(strItem);
            }
            return;
        }

        /// <summary>
        /// Builds the grid entry for a column node. The display name is a dotted chain of localized
        /// texts, prefixed with the P&amp;ID or piping report resource. The internal name is a
        /// dotted key pair: DRAWINGSTABLE for P&amp;ID drawings, the table key for P&amp;ID
        /// objects, and the table node's Tag (the correlation name) for piping columns. The default
        /// pair applies to nodes under no known root.
        /// </summary>
        private strObject GetDataGridObjectFromTreeNode(TreeNode node)
        {
            string strdbName = node.Parent.Text + "." + node.Text;
            string strInternalName = node.Parent.Name + "." + node.Name;

            if (node.Parent.Name == PNID_DRAWING_PROPERTIES)
            {
                strdbName = Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_PNID + "." + Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_DRAWING + "." + node.Text;
                strInternalName = DRAWINGSTABLE + "." + node.Name;
            }

            else if (node.Parent.Parent != null &&
                node.Parent.Parent.Name == PNID_OBJECT_PROPERTIES)
            {
                strdbName = Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_PNID + "." + node.Parent.Text + "." + node.Text;
                strInternalName = node.Parent.Name + "." + node.Name;
            }

            else if (node.Parent.Name == PIPING_DRAWING_PROPERTIES)
            {
                strdbName = Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_PIPING + "." + Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_DRAWING + "." + node.Text;
                strInternalName = node.Parent.Tag.ToString() + "." + node.Name;
            }

            else if (node.Parent.Parent != null &&
                node.Parent.Parent.Name == PIPING_OBJECT_PROPERTIES)
            {
                strdbName = Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_PIPING + "." + node.Parent.Text + "." + node.Text;
                strInternalName = node.Parent.Tag.ToString() + "." + node.Name;
            }

            strObject stro = new strObject(strdbName, node.Text, strInternalName);
            // The bound node lets the Delete key find and uncheck the tree node behind a row.
            stro.bindObject = node;
            if (!m_checkBoxDisFullName.Checked)
            {
                stro.isDisplayFullName = false;
            }
            return stro;

        }

        /// <summary>
        /// Unchecks the parent only when none of its children, the node included, is still checked.
        /// Setting the parent's Checked fires AfterCheck for the parent in turn.
        /// </summary>
        private void CheckOffParentNodeIfNeed(System.Windows.Forms.TreeNode node)
        {
            if (node.Parent != null)
            {
                bool bUncheckParent = true;
                foreach (TreeNode brotherNode in node.Parent.Nodes)
                {
                    if (brotherNode.Checked)
                    {
                        bUncheckParent = false;
                        break;
                    }
                }
                if (bUncheckParent)
                {
                    node.Parent.Checked = false;
                }
            }
        }

        /// <summary>
        /// Only children whose state differs are set, so no AfterCheck fires for children already
        /// matching.
        /// </summary>
        private void CheckAllSubNodes(System.Windows.Forms.TreeNode node)
        {
            foreach (TreeNode subNode in node.Nodes)
            {
                if (subNode.Checked != node.Checked)
                {
                    subNode.Checked = node.Checked;
                }
            }
        }

        /// <summary>
        /// Three modes, chosen by the flags. With both flags false (a user click, a drag, a Delete,
        /// or code checking a node), forced nodes are restored, the change is propagated up and
        /// then down, and the leaf's grid row is updated. Nested calls raised by the up or down
        /// propagation only continue in their own direction. Checking a table node therefore
        /// checks, and adds rows for, all its columns, while checking one column only checks its
        /// ancestors.
        /// </summary>
        private void m_treeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (m_bIgnoreCheck)
            {
                return;
            }
            System.Windows.Forms.TreeNode node = e.Node;
            if (node == null)
            {
                return;
            }
            if (m_bUpCheck) //click check
            {
                if (node.Parent != null)
                {
                    if (node.Checked && !node.Parent.Checked)
                    {
                        node.Parent.Checked = true;  //上溯勾选
                    }
                    else if (!node.Checked) //只在 parent 上去勾
                    {
                        CheckOffParentNodeIfNeed(node);
                    }
                }
            }
            if (m_bDownCheck)
            {
                if (node.Nodes.Count != 0)
                {
                    CheckAllSubNodes(node); //下溯
                }
            }
            else if (!m_bUpCheck && !m_bDownCheck) //drag to check & check in context menu
            {
                // nodes that must stay checked
                if (!node.Checked && m_everCheckNodes != null &&
                    m_everCheckNodes.Contains(node))
                {
                    // Re-checking raises a nested AfterCheck; the ignore flag makes it return at
                    // once, and this call returns too, so a forced node's grid row is never
                    // removed.
                    m_bIgnoreCheck = true;
                    node.Checked = true;
                    m_bIgnoreCheck = false;
                    return;
                }
                if (node.Checked && node.Parent != null
                    && !node.Parent.Checked)
                {
                    // The up flag keeps the parent's nested call from pushing "checked" down to
                    // the column's siblings.
                    m_bUpCheck = true;
                    node.Parent.Checked = true;  //上溯勾选
                    m_bUpCheck = false;
                }
                else if (!node.Checked && node.Parent != null)
                {
                    //勾去
                    CheckOffParentNodeIfNeed(node);
                }
                // After unchecking a node, pushing down also unchecks every column below it, and
                // each of those removes its row.
                if ((node != null) && (node.Nodes != null) && node.Nodes.Count != 0)
                {
                    m_bDownCheck = true;
                    CheckAllSubNodes(node); //下溯
                    m_bDownCheck = false;
                }
            }

            // Any node without children counts as a column here, including a table node left with
            // no visible columns.
            if ((node != null) && node.Nodes.Count == 0) // it is a column of table
            {
                if (node.Checked)
                {
                    AddPropIntoDataGrid(node);
                }
                else
                {
                    RemovePropFromDataGrid(node);
                }
            }

        }

        /// <summary>
        /// A row is added only if no existing row has the same display name, ignoring case; this is
        /// why grid rebuilds clear the rows before checking nodes.
        /// </summary>
        private void AddPropIntoDataGrid(TreeNode node)
        {
            strObject stro = GetDataGridObjectFromTreeNode(node);
            bool bHasItem = false;
            foreach (DataGridViewRow dgvRow in m_dataGridView.Rows)
            {
                strObject strodgv = dgvRow.Cells[0].Value as strObject;
                if (strodgv != null)
                {
                    string sDisName = strodgv.strDisplayName;
                    if (string.Compare(stro.strDisplayName, sDisName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bHasItem = true;
                        break;
                    }
                }
            }
            if (!bHasItem)
            {
                m_dataGridView.Rows.Add(new object[] { stro });
            }
        }

        /// <summary>
        /// Removes the first row whose display name matches exactly (case-sensitive); a row whose
        /// name differs only in case stays.
        /// </summary>
        private void RemovePropFromDataGrid(TreeNode node)
        {
            strObject stro = GetDataGridObjectFromTreeNode(node);
            foreach (DataGridViewRow dgvRow in m_dataGridView.Rows)
            {
                // for this situation, strdbName is same, so use strDisplayName to compare
                strObject strodgv = dgvRow.Cells[0].Value as strObject;
                if ((strodgv != null) && (strodgv.strDisplayName == stro.strDisplayName))
                {
                    m_dataGridView.Rows.RemoveAt(dgvRow.Index);
                    break;
                }
            }
        }

        /// <summary>
        /// Roots cannot be dragged. The payload is "ParentKey.NodeKey", for example "Pump.Tag" for
        /// a column, or the object root key plus a table key for a whole table.
        /// </summary>
        private void m_treeView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            System.Windows.Forms.TreeNode item = e.Item as System.Windows.Forms.TreeNode;
            if (item == null)
            {
                return;
            }
            if (item.Parent == null)
            {
                return;
            }

            // For Drag-N-Drop operation, the internal name is used
            string strdbName = item.Parent.Name + "." + item.Name;
            System.Windows.Forms.DragDropEffects dde = DragDropEffects.All;
            DoDragDrop(strdbName, dde);
        }

        /// <summary>
        /// Handles drops from the tree. Checking the dragged node adds its row at the end through
        /// AfterCheck, and the row is then moved to the drop position when the drop lands on a row.
        /// A payload equal to the text of an existing row cell is ignored.
        /// </summary>
        private void m_dataGridView_DragDrop(object sender,
            System.Windows.Forms.DragEventArgs e)
        {
            // Fixed at 1, so the P&ID string table type is always chosen below.
            int isLocalize = 1;
            object obj = e.Data.GetData(typeof(string));

            foreach (DataGridViewRow dgvRow in m_dataGridView.Rows)
            {
                if (dgvRow.Cells[0].Value.ToString() == obj.ToString())
                {
                    return;
                }
            }

            string strDisplayName = string.Empty;
            string strValue = obj.ToString();

            int nDotIndex = strValue.IndexOf('.');
            string strTableName = string.Empty;
            string strColumnName = string.Empty;
            int nRowsBefore = m_dataGridView.Rows.Count;
            // Reached only for a payload without a dot, which is then looked up as a child of the
            // first root.
            if (nDotIndex == -1) // drag the top node
            {
                m_treeView.Nodes[0].Nodes[strValue].Checked = true;
            }
            else
            {
                string sTable = strValue.Remove(nDotIndex);
                string sCol = strValue.Substring(nDotIndex + 1);

                // The dragged string is the parent key plus the node key: a root with a drawing
                // column or whole object table, or an object table with one of its columns.
                TreeNode tableNode = m_treeView.Nodes[sTable];
                if (tableNode == null)
                {
                    tableNode = m_treeView.Nodes[PNID_OBJECT_PROPERTIES].Nodes[sTable];
                }
                // For a table node this checks all its columns through the downward propagation in
                // AfterCheck, so several rows may be appended.
                tableNode.Nodes[sCol].Checked = true;
                Project prj = PlantApplication.ProjectPart("PnId");
                AppStringTableReader.StringTableType stringTableType = (isLocalize == 1) ?
                AppStringTableReader.StringTableType.ModifyReportPnIdProperties :
                AppStringTableReader.StringTableType.ModifyReportPipingProperties;
                if (prj != null)
                {
                    string strLocalName = string.Empty;
                    if (prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                    stringTableType, sTable, ref strLocalName) && !string.IsNullOrEmpty(strLocalName))
                    {
                        strTableName = strLocalName;
                    }
                    else
                    {
                        strTableName = sTable;
                    }

                    strLocalName = string.Empty;
                    if (prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                    stringTableType, sTable, sCol, ref strLocalName) && !string.IsNullOrEmpty(strLocalName))
                    {
                        strColumnName = strLocalName;
                    }
                    else
                    {
                        strColumnName = sCol;
                    }
                }
                else
                {
                    strTableName = sTable;
                    strColumnName = sCol;
                }
            }

            // Falls back to the raw payload when either localized part came out empty.
            if (!string.IsNullOrEmpty(strTableName) && !string.IsNullOrEmpty(strColumnName))
            {
                strDisplayName = string.Format("{0}.{1}", strTableName, strColumnName);
            }
            else
            {
                strDisplayName = strValue;
            }

            strObject stro = new strObject(strDisplayName, strValue);
            System.Drawing.Point gridP = m_dataGridView.PointToClient(new Point(e.X, e.Y));
            System.Windows.Forms.DataGridView.HitTestInfo hitTest =
                m_dataGridView.HitTest(gridP.X, gridP.Y);
            // Rows.Count growing above nRowsBefore shows that a row was actually appended; a
            // column that was already checked adds none. For example, with 5 rows before and a
            // drop on row 2, the new row 5 is removed and the entry is inserted at 2, so old rows
            // 2–4 move to 3–5.
            if (m_dataGridView.Rows.Count > nRowsBefore &&
                hitTest.RowIndex >= 0 &&
                hitTest.RowIndex < m_dataGridView.Rows.Count)
            {
                // Checking a new node has already appended its row at the end through AfterCheck.
                // When the drop lands on a row, that last row is taken out and an entry is
                // inserted at the hit index; a drop below the rows leaves it at the end.
                m_dataGridView.Rows.RemoveAt(m_dataGridView.Rows.Count - 1);
                m_dataGridView.Rows.Insert(hitTest.RowIndex, new object[] { stro });
            }
        }

        private void m_treeView_DragEnter(object sender,
            System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        private void m_dataGridView_DragEnter(object sender,
            System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        private void ModifyReportDlg_DragEnter(object sender,
            System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Upward propagation checks a piping root whenever any property under it is checked, so a
        /// checked piping root means at least one piping property is selected.
        /// </summary>
        private bool HasPipingPropertyChecked()
        {
            if (!Util.IsCurrentPrjHasPipingPart())
            {
                return false;
            }
            if ((m_treeView.Nodes.ContainsKey(PIPING_OBJECT_PROPERTIES))
                    && (m_treeView.Nodes[PIPING_OBJECT_PROPERTIES].Checked))
            {
                return true;
            }

            if ((m_treeView.Nodes.ContainsKey(PIPING_DRAWING_PROPERTIES))
                    && (m_treeView.Nodes[PIPING_DRAWING_PROPERTIES].Checked))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts exact (case-sensitive) key matches over every column currently in the P&amp;ID
        /// table nodes; geometry columns count only while they are shown. Zero or one match means
        /// the bare column name is enough to find the node again on reload.
        /// </summary>
        private bool IsNameUniqueInCheckTree(string name)
        {
            int nCount = 0;
            List<TreeNode> nodesInPnId = GetAllTableNodesByType("PnId");
            foreach (TreeNode itemTableNode in nodesInPnId)
            {
                foreach (TreeNode itemColumnNode in itemTableNode.Nodes)
                {
                    if (string.Compare(itemColumnNode.Name, name, StringComparison.Ordinal) == 0)
                    {
                        nCount++;
                    }
                }
            }
            if (nCount <= 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a property named pnpid (any case) whose table equals m_primaryTableName
        /// exactly.
        /// </summary>
        private bool IsPnPIDPropertyOfPrimaryTable(string propertyName,
            string tableName)
        {
            if (string.IsNullOrEmpty(propertyName) ||
                (propertyName.ToLower() != "pnpid"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(m_primaryTableName) ||
                (tableName != m_primaryTableName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the grid order into the select list, writes it into srcQdef and saves srcQdef to
        /// strTargetFile. P&amp;ID names are cut to the bare column when it is the primary table's
        /// pnpid or unique in the tree, and kept qualified otherwise. Piping rows keep their full
        /// name, or are skipped when strPrjType is "PnId". For example, "Pump.Tag" with Tag also in
        /// Valve stays "Pump.Tag", while "Pump.PnPID" of primary table Pump becomes "PnPID".
        /// </summary>
        private void UpdateSelectionList(string strPrjType, PnPQueryDefinition srcQdef, string strTargetFile)
        {
            StringCollection sCol = new StringCollection();

            string sTable = string.Empty;
            string sCol1 = string.Empty;
            string strdbName = string.Empty;

            foreach (DataGridViewRow dgvRow in m_dataGridView.Rows)
            {
                strObject stro = (strObject)dgvRow.Cells[0].Value;
                string sVal = stro.dbName();
                string strDisPlayName = stro.strDisplayName;
                bool bPnldObject = true;

                sCol1 = strdbName = sVal;

                // A row counts as piping when its display name starts with the piping report
                // resource followed by a dot; every other row is handled as P&ID.
                if (strDisPlayName.StartsWith(
                    string.Format("{0}.", Autodesk.ProcessPower.ProjectManagerUI.
                    LocalResources.IDS_REPORT_PIPING), StringComparison.Ordinal))
                {
                    bPnldObject = false;
                }

                if (!string.IsNullOrEmpty(strdbName))
                {
                    int nDotIndex = strdbName.IndexOf('.');
                    if (nDotIndex != -1)
                    {
                        sTable = strdbName.Substring(0, nDotIndex);
                        if (bPnldObject)
                        {
                            sCol1 = strdbName.Substring(nDotIndex + 1, strdbName.Length - nDotIndex - 1);
                            if (!IsPnPIDPropertyOfPrimaryTable(sCol1, sTable) &&
                                !IsNameUniqueInCheckTree(sCol1))
                            {
                                sCol1 = strdbName;
                            }
                        }
                        else if (string.Compare(strPrjType, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }
                    }
                    sCol.Add(sCol1);
                }
            }

            //first set select list
            srcQdef.SelectList = sCol;

            // then validate
            foreach (PnPSortItem sortItem in srcQdef.OrderBy)
            {
                // A single sort column missing from the new select list drops the whole sort
                // order, not just that item.
                if (!sCol.Contains(sortItem.SortColumn))
                {
                    srcQdef.OrderBy = null;
                    break;
                }
            }
            srcQdef.ToXmlFile(strTargetFile);

        }

        /// <summary>
        /// In new-report mode, the project lock is taken first, and failing to get it leaves the
        /// dialog open without saving. After saving, the two checkbox states are remembered under
        /// the report name. On an exception, a report already added to the list box is erased
        /// again, together with its localized string and list entry, and the dialog stays open.
        /// </summary>
        private void m_btnOK_Click(object sender, System.EventArgs e)
        {
            int intNewPos = -1;
            try
            {
                if (m_listBox != null)
                {
                    // acquire project lock before adding a new report
                    if (!EditProjectSettingsDlg.AcquireProjectLock(m_lockProvider))
                    {
                        return;
                    }

                    AddNewReportTemplate(out intNewPos);
                }
                else
                {
                    UpdateReportTemplate();
                }

                if (!m_GeoFlagDict.ContainsKey(this.Name))
                {
                    m_GeoFlagDict.Add(this.Name, m_checkBoxDisGeo.Checked);
                }
                else
                {
                    m_GeoFlagDict[this.Name] = m_checkBoxDisGeo.Checked;
                }
                if (!m_DisNameFlagDict.ContainsKey(this.Name))
                {
                    m_DisNameFlagDict.Add(this.Name, m_checkBoxDisFullName.Checked);
                }
                else
                {
                    m_DisNameFlagDict[this.Name] = m_checkBoxDisFullName.Checked;
                }
            }
            catch (Exception)
            {
                // The out parameter writes intNewPos directly, so it is set only once the list box
                // entry exists; earlier failures leave nothing to undo here.
                if (intNewPos != -1)
                {
                    m_docProject.EraseReport(this.Name);
                    m_docProject.OwnerPlantProject.GetStringTableReader().
                        RemoveLocalizedString(AppStringTableReader.StringTableType.PROJ_SETUP_REPORTS, this.Name);
                    m_listBox.Items.RemoveAt(intNewPos);
                }
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Saves a new report as ReportQueriesDirectory\Name.xml, keeping piping rows. It registers
        /// the report, uses its name as both key and text of the localized string, and adds a
        /// non-standard list entry, which is then selected.
        /// </summary>
        private void AddNewReportTemplate(out int newIndex)
        {
            string strFileFullName = m_docProject.ReportQueriesDirectory + "\\" + this.Name + ".xml";
            UpdateGrouping(m_pnpQueryDefination);
            UpdateSelectionList("Piping", m_pnpQueryDefination, strFileFullName);

            m_docProject.AddReport(this.Name, strFileFullName, false);
            m_docProject.OwnerPlantProject.GetStringTableReader().AddLocalizedString(AppStringTableReader.StringTableType.PROJ_SETUP_REPORTS,
                                                                                   this.Name, this.Name);
            PnpListBoxItem newItem = new PnpListBoxItem();
            newItem.ItemText = this.Name;
            newItem.InternalName = this.Name;  // custom reoprt's internal name is same to name
            newItem.FileName = strFileFullName;
            newItem.m_bStandardQuery = false; // standard query reports cannot be deleted.
            newIndex = m_listBox.Items.Add(newItem);
            m_listBox.SelectedIndex = newIndex;
        }

        /// <summary>
        /// Without a piping part, the working definition is saved P&amp;ID-only to the report file.
        /// With one, a P&amp;ID-only definition is read from file, rewritten through the
        /// replacement map and saved. It goes to the suffixed path when the report is or becomes
        /// extended, and to the report file when no piping property is checked. In the extended
        /// cases, the working definition is also saved with piping rows to the report file.
        /// </summary>
        private void UpdateReportTemplate()
        {
            if (Util.IsCurrentPrjHasPipingPart())
            {
                PnPQueryDefinition qDefAfterUpdate = null;
                string strPathWithPnIDSuffix = ExtendReportUtil.GetReportNameWithPnIDSuffix(m_strReportFile);

                if (ExtendReportUtil.IsExtensionHasDone(m_strReportFile))
                {
                    // Reloading from file avoids the working definition, which may hold the
                    // piping-extended query; the P&ID-only file has to come from the unextended
                    // query with the table replacements reapplied.
                    qDefAfterUpdate = PnPQueryDefinition.FromXmlFile(strPathWithPnIDSuffix);
                    UpdateQueryTables(qDefAfterUpdate);
                    UpdateGrouping(qDefAfterUpdate);
                    UpdateSelectionList("PnId", qDefAfterUpdate, strPathWithPnIDSuffix);
                    UpdateGrouping(m_pnpQueryDefination);
                    UpdateSelectionList("Piping", m_pnpQueryDefination, m_strReportFile);
                }
                else
                {
                    if (!HasPipingPropertyChecked())
                    {
                        // no piping part property is checked,
                        // so no need to do extending
                        qDefAfterUpdate = PnPQueryDefinition.FromXmlFile(m_strReportFile);
                        UpdateQueryTables(qDefAfterUpdate);
                        UpdateGrouping(qDefAfterUpdate);
                        UpdateSelectionList("PnId", qDefAfterUpdate, m_strReportFile);
                    }
                    else
                    {
                        qDefAfterUpdate = PnPQueryDefinition.FromXmlFile(m_strReportFile);
                        UpdateQueryTables(qDefAfterUpdate);
                        UpdateGrouping(qDefAfterUpdate);
                        UpdateSelectionList("PnId", qDefAfterUpdate, strPathWithPnIDSuffix);

                        UpdateGrouping(m_pnpQueryDefination);
                        UpdateSelectionList("Piping", m_pnpQueryDefination, m_strReportFile);
                    }
                }
            }
            else
            {
                UpdateGrouping(m_pnpQueryDefination);
                UpdateSelectionList("PnId", m_pnpQueryDefination, m_strReportFile);
            }

        }

        /// <summary>
        /// Only an enabled checkbox touches GroupBy: checked clears the grouping, unchecked groups
        /// by PnPID alone.
        /// </summary>
        private void UpdateGrouping(PnPQueryDefinition qDef)
        {
            if (m_chkDisplayAll.Enabled)
            {
                if (m_chkDisplayAll.Checked)
                {
                    qDef.GroupBy = null;
                }
                else
                {
                    StringCollection scol = new StringCollection();
                    scol.Add(PnPDatabase.PnPID);
                    qDef.GroupBy = scol;
                }
            }
        }

        /// <summary>
        /// Definitions reloaded from file have not passed through TraverseQuerySpecification, so
        /// the replacement map has to be applied to them here.
        /// </summary>
        private void UpdateQueryTables(PnPQueryDefinition qDef)
        {
            if ((m_replacedTables == null) ||
                (m_replacedTables.Count == 0))
            {
                return;
            }

            TraverseQryToReplaceTables(qDef.QuerySpecification);
        }

        /// <summary>
        /// Same recursion as TraverseQuerySpecification but without touching the tree. Non-piping
        /// table names found in the map are renamed, and equal-join columns are rewritten through
        /// the map before both sides are visited.
        /// </summary>
        private void TraverseQryToReplaceTables(PnPQuerySpecification qSpec)
        {
            if (qSpec is PnPTableQuerySpecification)
            {
                PnPTableQuerySpecification tableQSpec = qSpec as PnPTableQuerySpecification;

                //piping property table needs not to be replaced!
                if (tableQSpec.TableQualifier == "Piping")
                {
                    return;
                }

                if ((m_replacedTables != null) &&
                    (m_replacedTables.ContainsKey(tableQSpec.TableName)))
                {
                    string sReplacedName = (string)m_replacedTables[tableQSpec.TableName];
                    tableQSpec.TableName = sReplacedName;
                }
            }
            else if (qSpec is PnPJoinQuerySpecification)
            {
                if (qSpec is PnPEqualJoinQuerySpecification)
                {
                    PnPEqualJoinQuerySpecification equalQuery =
                        qSpec as PnPEqualJoinQuerySpecification;
                    ValidateJoinColumns(equalQuery, null, false);
                }
                PnPJoinQuerySpecification joinQSpec = qSpec as PnPJoinQuerySpecification;
                PnPQuerySpecification leftqSpec = joinQSpec.LeftQuerySpecification;
                TraverseQryToReplaceTables(leftqSpec);
                PnPQuerySpecification rightqSpec = joinQSpec.RightQuerySpecification;
                TraverseQryToReplaceTables(rightqSpec);
            }
        }

        /// <summary>
        /// Adds, left subtree first, each non-piping table that exists in m_pnpDb and is a kind of
        /// EngineeringItems; a table used twice is added twice.
        /// </summary>
        private void TraverseQryToGetAllEngTables(PnPQuerySpecification qSpec,
            StringCollection scolTables)
        {
            if (qSpec is PnPTableQuerySpecification)
            {
                PnPTableQuerySpecification tableQSpec = qSpec as PnPTableQuerySpecification;
                if (tableQSpec.TableQualifier == "Piping")
                {
                    return;
                }
                string strTableName = tableQSpec.TableName;
                if (m_pnpDb.Tables.Contains(strTableName))
                {
                    if (m_pnpDb.Tables[strTableName].IsKindOf("EngineeringItems"))
                    {
                        scolTables.Add(strTableName);
                    }
                }
            }
            else if (qSpec is PnPJoinQuerySpecification)
            {
                PnPJoinQuerySpecification joinQSpec = qSpec as PnPJoinQuerySpecification;
                PnPQuerySpecification leftqSpec = joinQSpec.LeftQuerySpecification;
                TraverseQryToGetAllEngTables(leftqSpec, scolTables);
                PnPQuerySpecification rightqSpec = joinQSpec.RightQuerySpecification;
                TraverseQryToGetAllEngTables(rightqSpec, scolTables);
            }
        }

        /// <summary>
        /// Only join nodes are handled: each equal join is rewritten against the collected tables,
        /// then both sides are walked; table leaves end the recursion.
        /// </summary>
        private void TraverseQryToInitJoinColumns(PnPQuerySpecification qSpec,
            StringCollection scolTables)
        {
            if (!(qSpec is PnPJoinQuerySpecification))
            {
                return;
            }

            if (qSpec is PnPEqualJoinQuerySpecification)
            {
                PnPEqualJoinQuerySpecification equalQuery =
                    qSpec as PnPEqualJoinQuerySpecification;
                ValidateJoinColumns(equalQuery, scolTables, true);
            }
            PnPJoinQuerySpecification joinQSpec = qSpec as PnPJoinQuerySpecification;
            PnPQuerySpecification leftqSpec = joinQSpec.LeftQuerySpecification;
            TraverseQryToInitJoinColumns(leftqSpec, scolTables);
            PnPQuerySpecification rightqSpec = joinQSpec.RightQuerySpecification;
            TraverseQryToInitJoinColumns(rightqSpec, scolTables);
        }

        /// <summary>
        /// Each non-null column list is replaced by a new collection of rewritten names, in the
        /// same order. bInit chooses matching against the collected query tables; otherwise the
        /// replacement map is used.
        /// </summary>
        private void ValidateJoinColumns(PnPEqualJoinQuerySpecification equalQuery,
            StringCollection allTables, bool bInit)
        {
            if (equalQuery.LeftJoinColumns != null)
            {
                StringCollection scolLeft = new StringCollection();
                foreach (string item in equalQuery.LeftJoinColumns)
                {
                    string sValidateName = item;
                    if (bInit)
                    {
                        sValidateName = ValidateWithAllQryTables(item, allTables);
                    }
                    else
                    {
                        sValidateName = ValidateWithReplacedTables(item);
                    }
                    scolLeft.Add(sValidateName);
                }
                equalQuery.LeftJoinColumns = scolLeft;
            }
            if (equalQuery.RightJoinColumns != null)
            {
                StringCollection scolRight = new StringCollection();
                foreach (string item in equalQuery.RightJoinColumns)
                {
                    string sValidateName = item;
                    if (bInit)
                    {
                        sValidateName = ValidateWithAllQryTables(item, allTables);
                    }
                    else
                    {
                        sValidateName = ValidateWithReplacedTables(item);
                    }
                    scolRight.Add(sValidateName);
                }
                equalQuery.RightJoinColumns = scolRight;
            }
        }

        /// <summary>
        /// Moves each selected row up one place. Indexes are sorted and handled in ascending order,
        /// and nothing moves when row 0 is selected. Each move inserts the row's object one place
        /// above and removes the original, which the insert shifted to index+1. For example,
        /// selection {2,3} over r0..r3 gives r0, r2, r3, r1. The same rows are then selected again
        /// at their new indexes.
        /// </summary>
        private void m_btnUp_Click(object sender, System.EventArgs e)
        {
            if (m_dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            int count = m_dataGridView.SelectedRows.Count;
            ArrayList arrTag = new ArrayList();
            for (int i = 0; i < count; i++)
            {
                arrTag.Add(m_dataGridView.SelectedRows[i].Index);
            }
            arrTag.Sort();
            if ((int)arrTag[0] == 0)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                int index = (int)arrTag[i];
                strObject stro = m_dataGridView.Rows[index].Cells[0].Value as strObject;
                m_dataGridView.Rows.Insert(index - 1, new object[] { stro });
                m_dataGridView.Rows[index - 1].Selected = true;
                m_dataGridView.Rows.RemoveAt(index + 1);
                if (index + 1 < m_dataGridView.Rows.Count)
                {
                    m_dataGridView.Rows[index + 1].Selected = false;
                }
                else
                {
                    m_dataGridView.Rows[m_dataGridView.Rows.Count - 1].Selected = false;
                }
            }

            m_dataGridView.ClearSelection();
            for (int i = 0; i < count; i++)
            {
                int nIndex = (int)arrTag[i];
                m_dataGridView.Rows[nIndex - 1].Selected = true;
            }

            // Scrolls so the first moved row is shown when either end of the moved block is off
            // screen; any exception from scrolling is ignored.
            try
            {
                if (!m_dataGridView.Rows[(int)arrTag[0] - 1].Displayed
                  || !m_dataGridView.Rows[(int)arrTag[count - 1] - 1].Displayed)
                {
                    m_dataGridView.FirstDisplayedScrollingRowIndex = (int)arrTag[0] - 1;
                }
            }
            catch (System.Exception)
            {
                // do nothing to avoid unexpected error.
            }
        }

        /// <summary>
        /// Moves each selected row down one place. Indexes are handled in descending order, and
        /// nothing moves when the last row is selected. Each move inserts a copy at index+2 and
        /// removes the original at index. For example, selection {1,2} over r0..r3 gives r0, r3,
        /// r1, r2.
        /// </summary>
        private void m_btnDown_Click(object sender, System.EventArgs e)
        {
            if (m_dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            int count = m_dataGridView.SelectedRows.Count;
            ArrayList arrTag = new ArrayList();
            for (int i = 0; i < count; i++)
            {
                arrTag.Add(m_dataGridView.SelectedRows[i].Index);
            }
            arrTag.Sort();
            if ((int)arrTag[count - 1] == m_dataGridView.Rows.Count - 1)
            {
                return;
            }

            for (int i = count - 1; i >= 0; i--)
            {
                int index = (int)arrTag[i];
                strObject stro = m_dataGridView.Rows[index].Cells[0].Value as strObject;
                m_dataGridView.Rows.Insert(index + 2, new object[] { stro });
                m_dataGridView.Rows[index + 2].Selected = true;
                m_dataGridView.Rows.RemoveAt(index);
                m_dataGridView.Rows[index].Selected = false;
            }

            m_dataGridView.ClearSelection();
            for (int i = count - 1; i >= 0; i--)
            {
                int nIndex = (int)arrTag[i];
                m_dataGridView.Rows[nIndex + 1].Selected = true;
            }

            try
            {
                if (!m_dataGridView.Rows[(int)arrTag[0] + 1].Displayed
                    || !m_dataGridView.Rows[(int)arrTag[count - 1] + 1].Displayed)
                {
                    m_dataGridView.FirstDisplayedScrollingRowIndex = (int)arrTag[0] + 1;
                }
            }
            catch (System.Exception)
            {
                // do nothing to avoid unexpected error.
            }
        }

        /// <summary>
        /// Delete does not remove rows itself: unchecking the bound tree node fires AfterCheck,
        /// which removes the row. Rows whose node is forced are re-checked there, so they stay, as
        /// do rows with no bound node.
        /// </summary>
        private void m_dataGridView_KeyDown(object sender,
            System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode != System.Windows.Forms.Keys.Delete)
            {
                return;
            }
            foreach (DataGridViewRow dgvRow in m_dataGridView.SelectedRows)
            {
                strObject stro = dgvRow.Cells[0].Value as strObject;
                if (stro != null)
                {
                    TreeNode node = stro.bindObject as TreeNode;
                    if ((node != null) && node.Checked)
                    {
                        // also uncheck check box for this item
                        node.Checked = false;
                    }
                }
            }
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Opens the help topic for the modify-report page of project settings.
        /// </summary>
        private void InvokeHelp()
        {
            Autodesk.ProcessPower.ProjectManagerUI.HelpHookup.InvokeHelp("ProjectSetupDialogProjectSettingsReportsModifyReport");
        }

        private void ModifyReportDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        // replace_MenuItem Click according to Selected Tree Node in Tree View
        private void replace_MenuItem_Click(object sender, EventArgs e)
        {
            ReplaceTableDlg dlg = null;

            dlg = new ReplaceTableDlg(m_strReportFile, m_docProject);

            if (m_replacedTables != null)
            {
                dlg.ReplacedTables = (Hashtable)m_replacedTables.Clone();
            }
            else
            {
                dlg.ReplacedTables = null;
            }

            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false) == DialogResult.OK)
            {
                //anything changed
                if (ReplaceTablesChanged(dlg.ReplacedTables))
                {
                    // change standard Query Definition to target Query Definition
                    m_replacedTables = dlg.ReplacedTables;
                    InitQueryDefination();

                    if (m_pnpQueryDefination != null)
                    {
                        //recreate TreeView
                        InitializeTreeView();
                        // datagridview will regroup by m_selectlist
                        // not by m_pnpQueryDefinition.SelectList.
                        InitializeGridView(false);
                        // false, indicates first time check didn't be executed
                        InitializeDisGeoCheckBox();
                        InitializeDisFullNameCheckBox();
                    }
                }
            }

            dlg.Dispose();
        }

        /// <summary>
        /// Null and empty maps count as equal. Otherwise the maps differ when their counts differ,
        /// or when any old key is missing from the new map or maps to another table (ignoring
        /// case); with equal counts and every old key present, the key sets are equal.
        /// </summary>
        private bool ReplaceTablesChanged(Hashtable newHashtable)
        {
            //both are empty or null
            if ((m_replacedTables == null) ||
                (m_replacedTables.Count == 0))
            {
                if ((newHashtable == null) ||
                    (newHashtable.Count == 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            //one is empty or null, and another isn't
            if ((newHashtable == null) ||
                (newHashtable.Count == 0))
            {
                if ((m_replacedTables == null) ||
                    (m_replacedTables.Count == 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            //compare each item count
            if (m_replacedTables.Count != newHashtable.Count)
            {
                return true;
            }

            //compare each item
            foreach (string key in m_replacedTables.Keys)
            {
                ////key isn't exist in another hashtable
                if (!newHashtable.ContainsKey(key))
                {
                    return true;
                }
                ////map target isn't equal
                if (string.Compare((string)newHashtable[key],
                    (string)m_replacedTables[key], StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return true;
                }
            }

            return false;
        }

        private void m_btnUp_MouseHover(object sender, EventArgs e)
        {
            this.m_toolTipMoveProperty.SetToolTip(this.m_btnUp, LocalResources.IDS_MOVE_PROPERTY_UP);
        }

        private void m_btnDown_MouseHover(object sender, EventArgs e)
        {
            this.m_toolTipMoveProperty.SetToolTip(this.m_btnDown, LocalResources.IDS_MOVE_PROPERTY_DOWN);
        }

        /// <summary>
        /// Flips the full-name flag on every row object and repaints, so the grid shows the new
        /// form at once.
        /// </summary>
        private void m_checkBoxDisFullName_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow dr in m_dataGridView.Rows)
            {
                strObject stro = dr.Cells[0].Value as strObject;
                if (stro != null)
                {
                    stro.isDisplayFullName = m_checkBoxDisFullName.Checked;
                }
            }
            m_dataGridView.Refresh();
        }

        private void m_checkBoxDisGeo_CheckedChanged(object sender, EventArgs e)
        {
            if (m_checkBoxDisGeo.Checked)
            {
                AddGeoPropIntoCheckTree();
            }
            else
            {
                RemoveGeoPropFromCheckTree();
            }
        }

        /// <summary>
        /// Each checked geometry column is unchecked before its node is removed, so AfterCheck
        /// first removes its grid row and, when no sibling stays checked, unchecks the table node.
        /// </summary>
        private void RemoveGeoPropFromCheckTree()
        {
            if ((m_GeoPropDict == null) || (m_GeoPropDict.Count == 0))
            {
                return;
            }
            foreach (System.Windows.Forms.TreeNode node in m_GeoPropDict.Keys)
            {
                foreach (PnPColumn pc in m_GeoPropDict[node])
                {
                    if (node.Nodes.ContainsKey(pc.Name))
                    {
                        if (node.Nodes[pc.Name].Checked)
                        {
                            node.Nodes[pc.Name].Checked = false;
                        }
                        node.Nodes.RemoveByKey(pc.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Appends missing geometry columns, unchecked, to the end of their table nodes. Their text
        /// is looked up in the piping property string table of the P&amp;ID part, falling back to
        /// the column name when the result is empty.
        /// </summary>
        private void AddGeoPropIntoCheckTree()
        {
            if ((m_GeoPropDict == null) || (m_GeoPropDict.Count == 0))
            {
                return;
            }
            string sLocName = string.Empty;
            Project proj = PlantApplication.ProjectPart("PnId");
            foreach (System.Windows.Forms.TreeNode node in m_GeoPropDict.Keys)
            {
                foreach (PnPColumn pc in m_GeoPropDict[node])
                {
                    if (!node.Nodes.ContainsKey(pc.Name))
                    {
                        proj.OwnerPlantProject.GetStringTableReader().
                            FindLocalizedString(AppStringTableReader.StringTableType.ModifyReportPipingProperties, node.Name, pc.Name, ref sLocName);
                        if (string.IsNullOrEmpty(sLocName))
                        {
                            sLocName = pc.Name;
                        }
                        node.Nodes.Add(pc.Name, sLocName);
                    }
                }
            }
        }

        /// <summary>
        /// True when any geometry column currently present in the tree is checked; columns not in
        /// the tree count as unchecked.
        /// </summary>
        private bool IsGeoPropertyInChecked()
        {
            if ((m_GeoPropDict == null) || (m_GeoPropDict.Count == 0))
            {
                return false;
            }
            foreach (System.Windows.Forms.TreeNode node in m_GeoPropDict.Keys)
            {
                foreach (PnPColumn pc in m_GeoPropDict[node])
                {
                    if (node.Nodes.ContainsKey(pc.Name) && node.Nodes[pc.Name].Checked)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With full names hidden, the tooltip shows the full display name; with full names shown,
        /// it is cleared.
        /// </summary>
        private void m_dataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.ColumnIndex == 0) && (e.RowIndex >= 0) && (e.RowIndex < m_dataGridView.Rows.Count))
            {
                string strToolTipText = string.Empty;
                strObject stro = m_dataGridView[0, e.RowIndex].Value as strObject;
                if (stro == null)
                {
                    return;
                }
                if (!m_checkBoxDisFullName.Checked)
                {
                    strToolTipText = stro.strDisplayName;
                }
                m_dataGridView[0, e.RowIndex].ToolTipText = strToolTipText;
            }
        }

        /// <summary>
        /// Forgets both remembered checkbox states for one report name; it does nothing when a
        /// dictionary has not been created yet or holds no entry for the name.
        /// </summary>
        public static void RemoveCheckStatusRecord(string sName)
        {
            if (m_GeoFlagDict != null)
            {
                if (m_GeoFlagDict.ContainsKey(sName))
                {
                    m_GeoFlagDict.Remove(sName);
                }
            }
            if (m_DisNameFlagDict != null)
            {
                if (m_DisNameFlagDict.ContainsKey(sName))
                {
                    m_DisNameFlagDict.Remove(sName);
                }
            }

        }

        #region IMessageFilter 成员
        /// <summary>
        /// Returning true drops the message for the whole application while the dialog is open.
        /// Only double clicks whose cursor position hits a tree node's checkbox (state image) are
        /// dropped, so such a double click never reaches the tree.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == 515) //WM_LBUTTONDBLCLK
            {
                Point pt = m_treeView.PointToClient(Control.MousePosition);
                if (m_treeView.HitTest(pt).Location == TreeViewHitTestLocations.StateImage)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Disposes the designer components container, which owns the context menu and tooltip,
        /// before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. Name is set to "ModifyReportDlg" here and overwritten
        /// by the constructor; the tree has no DragDrop handler, so only drops on the grid do
        /// anything.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyReportDlg));
            this.m_lblSelectField = new System.Windows.Forms.Label();
            this.m_btnUp = new System.Windows.Forms.Button();
            this.m_btnDown = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.Fields = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_lblInclude = new System.Windows.Forms.Label();
            this.m_treeView = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_groupBoxReportProperty = new System.Windows.Forms.GroupBox();
            this.m_chkDisplayAll = new System.Windows.Forms.CheckBox();
            this.m_checkBoxDisGeo = new System.Windows.Forms.CheckBox();
            this.m_groupBoxPropertyOrder = new System.Windows.Forms.GroupBox();
            this.m_checkBoxDisFullName = new System.Windows.Forms.CheckBox();
            this.m_treeTableNodeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.replaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolTipMoveProperty = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.m_groupBoxReportProperty.SuspendLayout();
            this.m_groupBoxPropertyOrder.SuspendLayout();
            this.m_treeTableNodeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblSelectField
            // 
            resources.ApplyResources(this.m_lblSelectField, "m_lblSelectField");
            this.m_lblSelectField.MinimumSize = new System.Drawing.Size(195, 16);
            this.m_lblSelectField.Name = "m_lblSelectField";
            // 
            // m_btnUp
            // 
            resources.ApplyResources(this.m_btnUp, "m_btnUp");
            this.m_btnUp.Name = "m_btnUp";
            this.m_btnUp.UseVisualStyleBackColor = true;
            this.m_btnUp.Click += new System.EventHandler(this.m_btnUp_Click);
            this.m_btnUp.MouseHover += new System.EventHandler(this.m_btnUp_MouseHover);
            // 
            // m_btnDown
            // 
            resources.ApplyResources(this.m_btnDown, "m_btnDown");
            this.m_btnDown.Name = "m_btnDown";
            this.m_btnDown.UseVisualStyleBackColor = true;
            this.m_btnDown.Click += new System.EventHandler(this.m_btnDown_Click);
            this.m_btnDown.MouseHover += new System.EventHandler(this.m_btnDown_MouseHover);
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowDrop = true;
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
            this.m_dataGridView.BackgroundColor = System.Drawing.Color.LightGray;
            this.m_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Fields});
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.ReadOnly = true;
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowTemplate.Height = 24;
            this.m_dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_dataGridView.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_dataGridView_CellMouseEnter);
            this.m_dataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_dataGridView_DragDrop);
            this.m_dataGridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.m_dataGridView_DragEnter);
            this.m_dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_dataGridView_KeyDown);
            // 
            // Fields
            // 
            this.Fields.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Fields, "Fields");
            this.Fields.Name = "Fields";
            this.Fields.ReadOnly = true;
            this.Fields.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // m_lblInclude
            // 
            resources.ApplyResources(this.m_lblInclude, "m_lblInclude");
            this.m_lblInclude.MinimumSize = new System.Drawing.Size(200, 16);
            this.m_lblInclude.Name = "m_lblInclude";
            // 
            // m_treeView
            // 
            this.m_treeView.AllowDrop = true;
            resources.ApplyResources(this.m_treeView, "m_treeView");
            this.m_treeView.CheckBoxes = true;
            this.m_treeView.ItemHeight = 16;
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_treeView_AfterCheck);
            this.m_treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.m_treeView_ItemDrag);
            this.m_treeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.m_treeView_DragEnter);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_groupBoxReportProperty);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_groupBoxPropertyOrder);
            // 
            // m_groupBoxReportProperty
            // 
            resources.ApplyResources(this.m_groupBoxReportProperty, "m_groupBoxReportProperty");
            this.m_groupBoxReportProperty.Controls.Add(this.m_chkDisplayAll);
            this.m_groupBoxReportProperty.Controls.Add(this.m_checkBoxDisGeo);
            this.m_groupBoxReportProperty.Controls.Add(this.m_lblInclude);
            this.m_groupBoxReportProperty.Controls.Add(this.m_treeView);
            this.m_groupBoxReportProperty.Name = "m_groupBoxReportProperty";
            this.m_groupBoxReportProperty.TabStop = false;
            // 
            // m_chkDisplayAll
            // 
            resources.ApplyResources(this.m_chkDisplayAll, "m_chkDisplayAll");
            this.m_chkDisplayAll.Name = "m_chkDisplayAll";
            this.m_toolTipMoveProperty.SetToolTip(this.m_chkDisplayAll, resources.GetString("m_chkDisplayAll.ToolTip"));
            this.m_chkDisplayAll.UseVisualStyleBackColor = true;
            // 
            // m_checkBoxDisGeo
            // 
            resources.ApplyResources(this.m_checkBoxDisGeo, "m_checkBoxDisGeo");
            this.m_checkBoxDisGeo.Name = "m_checkBoxDisGeo";
            this.m_checkBoxDisGeo.UseVisualStyleBackColor = true;
            this.m_checkBoxDisGeo.CheckedChanged += new System.EventHandler(this.m_checkBoxDisGeo_CheckedChanged);
            // 
            // m_groupBoxPropertyOrder
            // 
            resources.ApplyResources(this.m_groupBoxPropertyOrder, "m_groupBoxPropertyOrder");
            this.m_groupBoxPropertyOrder.Controls.Add(this.m_checkBoxDisFullName);
            this.m_groupBoxPropertyOrder.Controls.Add(this.m_lblSelectField);
            this.m_groupBoxPropertyOrder.Controls.Add(this.m_dataGridView);
            this.m_groupBoxPropertyOrder.Controls.Add(this.m_btnDown);
            this.m_groupBoxPropertyOrder.Controls.Add(this.m_btnUp);
            this.m_groupBoxPropertyOrder.Name = "m_groupBoxPropertyOrder";
            this.m_groupBoxPropertyOrder.TabStop = false;
            // 
            // m_checkBoxDisFullName
            // 
            resources.ApplyResources(this.m_checkBoxDisFullName, "m_checkBoxDisFullName");
            this.m_checkBoxDisFullName.Checked = true;
            this.m_checkBoxDisFullName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_checkBoxDisFullName.Name = "m_checkBoxDisFullName";
            this.m_checkBoxDisFullName.UseVisualStyleBackColor = true;
            this.m_checkBoxDisFullName.CheckedChanged += new System.EventHandler(this.m_checkBoxDisFullName_CheckedChanged);
            // 
            // m_treeTableNodeContextMenuStrip
            // 
            this.m_treeTableNodeContextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.m_treeTableNodeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.replaceToolStripMenuItem});
            this.m_treeTableNodeContextMenuStrip.Name = "m_treeTableNodeContextMenuStrip";
            resources.ApplyResources(this.m_treeTableNodeContextMenuStrip, "m_treeTableNodeContextMenuStrip");
            // 
            // replaceToolStripMenuItem
            // 
            this.replaceToolStripMenuItem.Name = "replaceToolStripMenuItem";
            resources.ApplyResources(this.replaceToolStripMenuItem, "replaceToolStripMenuItem");
            this.replaceToolStripMenuItem.Click += new System.EventHandler(this.replace_MenuItem_Click);
            // 
            // ModifyReportDlg
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnCancel);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifyReportDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.ModifyReportDlg_Load);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ModifyReportDlg_DragEnter);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ModifyReportDlg_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.m_groupBoxReportProperty.ResumeLayout(false);
            this.m_groupBoxReportProperty.PerformLayout();
            this.m_groupBoxPropertyOrder.ResumeLayout(false);
            this.m_groupBoxPropertyOrder.PerformLayout();
            this.m_treeTableNodeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
