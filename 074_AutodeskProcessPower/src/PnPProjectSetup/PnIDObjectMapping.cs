/*
 * Provides the settings page where each P&ID class is mapped to 3D piping classes and, optionally,
 * to their subtypes. Initialize copies the class tree from the parent dialog. Selecting a node
 * fills the mapping list, the property grid and a block preview from the shared
 * PnP3dInteropMapping. The Add, Edit and Delete buttons change that shared object and then
 * re-select the node to redraw the page. Changes are written out by SaveObjectMapping, and only
 * when Accessed is set. CancelObjectMapping reloads the mapping, which drops edits that were not
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Drawing;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.InteropUtils;
using Autodesk.ProcessPower.Interop;

using Autodesk.ProcessPower.PnIDGUIUtil;

using Autodesk.ProcessPower.ProjectManagerUI;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;



//----------------------------------------------------------------------------
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Initialize casts ParentForm to EditProjectSettingsDlg, so this control only works on that
    /// dialog.
    /// </summary>
    public class PnIDObjectMapping : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Classes whose kind matches any entry here cannot be mapped. IsPnIDClassNoMapping checks
        /// the selected class against each entry, and a match hides the mapping panel.
        /// </summary>
        private static StringCollection m_arrStrPnIDClassNameFilter 
            = new System.Collections.Specialized.StringCollection
            {
                "FlowArrow",
                "Flag",
                "Gap",
                "Annotation",
                "InletOutletFlowArrow",
                "OffpageConnector",
                "LineBreakers",
                "LinesandInstrumentSignalConnector",
                "EnergySymbols",
                "SignalLines",
                "SignalLineGroup"
            };

        /// <summary>
        /// Default P&amp;ID-to-3D pairs that MigrateMapping adds when "EngineeringItems" has no
        /// mapping yet. A key that already has a mapping is skipped.
        /// </summary>
        private static Dictionary<string, string> m_DefaultClassMapping 
            = new Dictionary<string, string>
            {
                { "EngineeringItems", "EngineeringItems" },
                { "Equipment", "Equipment" },
                { "HandValves", "Valve" },
                { "Instrumentation", "Instrument" }
            };


        //--------------------------------------------------------------------
        public bool Accessed { get; set; }

        /// <summary>
        /// Set while Tree_Classes_AfterSelect loads the stored validate flag into the checkbox.
        /// m_chkboxValidate_CheckedChanged then ignores the change instead of writing the same
        /// value back.
        /// </summary>
        bool m_bInitializeCheckBox;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel m_panelMapping;
        private System.Windows.Forms.TreeView m_treeClasses;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Btn_AddNewMapping;
        /// <summary>
        /// Built in the constructor rather than in InitializeComponent. It sits over
        /// m_labelNoPreview, and PreviewAvailable shows one or the other.
        /// </summary>
        private GSPreviewCtrl m_gsPreview;
        private System.Windows.Forms.Label m_labelNoPreview;
        private System.Windows.Forms.CheckBox m_chkboxValidate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label m_labelSelectedClassDisplayName;
        private PropertyMappingDataGridView m_datagridviewPropertyMapping;
        private System.Windows.Forms.ListBox m_listBox3DClassMappings;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button Btn_Delete;
        private System.Windows.Forms.Button Btn_Edit;
        private System.Windows.Forms.Label m_labelNoMapping;

        /// <summary>
        /// One mapping object per control. Every add, edit, delete and validate change goes through
        /// it, and the property grid is given the same instance.
        /// </summary>
        private PnP3dInteropMapping m_pnp3dMapping = PnP3dInteropMapping.GetInteropMapping();

        //--------------------------------------------------------------------
        public PnIDObjectMapping()
        {
            // Must run first, because every line below uses controls that it creates.
            InitializeComponent();

            this.m_labelSelectedClassDisplayName.Text = "";
            // Edit and Delete stay disabled until an item in the mapping list is selected.
            this.EnabledEditDelete = false;
            // Add is enabled only once a class that can be mapped has been selected.
            this.Btn_AddNewMapping.Enabled = false;

            this.m_datagridviewPropertyMapping.Pnp3dMapping = this.m_pnp3dMapping;
            this.m_bInitializeCheckBox = false;
            this.m_labelSelectedClassDisplayName.AutoSize = true;

            // GSPreviewCtrl
            m_gsPreview = new  GSPreviewCtrl();
            // The preview is a child of m_panelMapping, so it hides whenever ShowMapping hides the
            // panel.
            this.m_panelMapping.Controls.Add(m_gsPreview);
            m_gsPreview.TabStop = false;
            // The preview copies the anchor, size and location of the placeholder label, so both
            // fill the same spot.
            m_gsPreview.Anchor = m_labelNoPreview.Anchor;
            m_gsPreview.Size = m_labelNoPreview.Size;
            m_gsPreview.Location = m_labelNoPreview.Location;

            m_labelNoPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            m_gsPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // The page starts with the placeholder and the "no mapping" label showing, until a
            // class is selected.
            this.PreviewAvailable = false;
            this.ShowMapping = false;

            // The validate checkbox is shown later only for classes that have child classes or a
            // tag.
            this.m_chkboxValidate.Visible = false;
        }

        //--------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Managed parts are freed only on an explicit Dispose. Setting m_gsPreview to null
            // makes a second call skip it.
            if (disposing)
            {
                if (m_gsPreview != null)
                {
                    m_gsPreview.Dispose();
                    m_gsPreview = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //--------------------------------------------------------------------
        #region Methods
        public void Initialize()
        {
            // Direct cast, which throws if the parent form is of another type.
            EditProjectSettingsDlg pProjectSetup = (EditProjectSettingsDlg)this.ParentForm;
            // The tree is rebuilt only on the first call, or when the parent dialog reports that
            // the class hierarchy changed. Otherwise the current tree and selection are kept.
            if (this.m_treeClasses.Nodes.Count == 0 || pProjectSetup.m_bPnidClassHierarchyModified)
            {
                // The selected node's Name (its key, not its caption) is kept so the selection can
                // be restored after the rebuild. Find searches the whole tree and takes the first
                // match; a class that no longer exists leaves nothing selected.
                string strSelectedNode = null;
                if (this.m_treeClasses.SelectedNode != null)
                {
                    strSelectedNode = this.m_treeClasses.SelectedNode.Name;
                }
                this.CopyTreeNodesFromNode(pProjectSetup.PnIDClassDefinitionsNode, this.m_treeClasses);
                // Without a custom sorter, TreeView.Sort orders each level alphabetically by node
                // Text.
                this.m_treeClasses.Sort();

                if (!string.IsNullOrEmpty(strSelectedNode))
                {
                    TreeNode[] findNodes = this.m_treeClasses.Nodes.Find(strSelectedNode, true);
                    if (findNodes.Length > 0)
                    {
                        this.m_treeClasses.SelectedNode = findNodes[0];
                    }
                }
            }

            Document doc = AcAp.DocumentManager.MdiActiveDocument;
            try 
            {
                // Pushing and popping DBMOD keeps setting up the preview from leaving the drawing
                // marked as modified. PopDbmod is in the finally block so it always pairs with the
                // push.
                doc.PushDbmod();
                Database db = doc.Database;
                m_gsPreview.Init(doc, db, true);
            }
            catch { }
            finally
            {
                doc.PopDbmod();
            }

            // Re-selecting redraws the page for the current node, whether or not the tree was
            // rebuilt. With no selection, the "no mapping" label shows.
            ReSelectTreeNode();
        }

        public void SaveObjectMapping()
        {
            // Commits only if a mappable class has been opened since the last save. Clearing the
            // flag makes the next save do nothing until another class is opened.
            if (this.Accessed)
            {
                m_pnp3dMapping.CommitChanges();
                this.Accessed = false;
            }
        }

        public void CancelObjectMapping()
        {
            // Drops changes that were not committed by unloading the mapping and loading it again.
            // Nothing happens if it was never loaded.
            if (m_pnp3dMapping.IsLoaded())
            {
                m_pnp3dMapping.Unload();
                m_pnp3dMapping.Load();
            }
        }
        #endregion


        #region Controls Event
        //--------------------------------------------------------------------
        private void Tree_Classes_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The list is cleared first, so a filtered class leaves it empty.
            this.m_listBox3DClassMappings.Items.Clear();


            string strPIDClassName = e.Node.Name;
            // Filtered classes return before Accessed is set, so visiting only them neither runs
            // migration nor marks the page for commit.
            if (IsPnIDClassNoMapping(strPIDClassName))
            {
                this.ShowMapping = false;
                return;
            }

            // Migration runs on the first mappable selection after construction, or after
            // SaveObjectMapping has reset Accessed.
            if (!Accessed)
            {
                MigrateMapping();
            }
            Accessed = true;

            this.m_labelSelectedClassDisplayName.Text 
                = e.Node.Text;

            // A top-level node gives the grid an empty parent name.
            string strPIDParentName 
                = e.Node.Parent == null 
                ? string.Empty : e.Node.Parent.Name;

            this.ShowMapping = true;
            this.Btn_AddNewMapping.Enabled = true;


            // Looks up the symbol block for the class in the working database. A null or invalid
            // id shows the placeholder instead of a preview.
            ObjectId idBlock 
                = PnP3dInterop.GetPIDClassBlock(HostApplicationServices.WorkingDatabase, strPIDClassName);
            this.ShowPreview(idBlock);

            // An unmapped class gets an empty collection, so the grid and the loop below run
            // unchanged.
            bool bAreMappingsForSelectedClass = m_pnp3dMapping.IsPIDClassMapped(strPIDClassName);
            StringCollection mappedPipingClasses = bAreMappingsForSelectedClass ? m_pnp3dMapping.GetMapped3dClasses(strPIDClassName)
                : new StringCollection();

            this.m_datagridviewPropertyMapping.InitializeGridView(strPIDClassName, strPIDParentName, mappedPipingClasses);




            foreach (string strPipingClassName in mappedPipingClasses)
            {
                // A piping class with no display name is left out of the list but stays in the
                // mapping and in the grid's input.
                string strPipingClassDisplayName = PnIDObjectMappingUtils.GetDisplayNameOfPipingClass(strPipingClassName);

                if (string.IsNullOrEmpty(strPipingClassDisplayName))
                {
                    continue;
                }

                StringCollection strcollSubTypes = m_pnp3dMapping.GetMapped3dSubTypes(strPIDClassName, strPipingClassName);
                // Name keeps the internal class name that Edit and Delete read back. Text is what
                // the list box shows, through ToString.
                ClassMappingListBoxItem item = new ClassMappingListBoxItem();
                item.Name = strPipingClassName;
                item.DisplayName = strPipingClassDisplayName;

                // Builds "Display (SubA, SubB)". For "Pipe" with subtypes A and B, strTmp becomes
                // "Pipe (A, B, ", the final ", " is cut, and ")" is added, giving "Pipe (A, B)".
                // The Count check makes sure there is a trailing ", " to cut.
                if (strcollSubTypes != null && strcollSubTypes.Count > 0)
                {
                    string strTmp = strPipingClassDisplayName + " (";
                    foreach (string strSubType in strcollSubTypes)
                    {
                        string strSubTypeDisplayName = PnIDObjectMappingUtils.GetDisplayNameOfSubType(strPipingClassName, strSubType);
                        strTmp += strSubTypeDisplayName + ", ";
                    }

                    strTmp = strTmp.Substring(0, strTmp.Length - 2) + ")";
                    item.Text = strTmp;
                }
                else
                {
                    item.Text = strPipingClassDisplayName;
                }
                this.m_listBox3DClassMappings.Items.Add(item);
            }

            // The validate option is shown for classes with children or a tag. It can only be
            // changed when the class already has mappings.
            if (e.Node.Nodes.Count > 0 || PnP3dInterop.PIDClassHasTag(strPIDClassName))
            {
                this.m_chkboxValidate.Visible = true;
                this.m_chkboxValidate.Enabled = bAreMappingsForSelectedClass;
                this.m_datagridviewPropertyMapping.ValidateColumnVisible = true;
                // The flag brackets the assignment from code so the CheckedChanged handler ignores
                // it.
                m_bInitializeCheckBox = true;
                this.m_chkboxValidate.Checked = m_pnp3dMapping.GetPIDClassValidate(strPIDClassName);
                m_bInitializeCheckBox = false;
            }
            else
            {
                this.m_chkboxValidate.Visible = false;
                this.m_datagridviewPropertyMapping.ValidateColumnVisible = false;
            }


            // The rebuilt list has no selection, so Edit and Delete are disabled until an item is
            // picked. Focus goes back to the tree.
            this.EnabledEditDelete = false;
            this.m_treeClasses.Focus();
        }


        //--------------------------------------------------------------------
        private void Btn_AddNewMapping_Click(object sender, System.EventArgs e)
        {
            // This button is enabled only after a mappable class is selected, so SelectedNode is
            // expected to be non-null here.
            Select3DClassMappingDlg dlgSelect3DClassMapping = new Select3DClassMappingDlg();
            dlgSelect3DClassMapping.PnIDClassDisplayName = this.m_treeClasses.SelectedNode.Text;

            if (AcAp.ShowModalDialog(dlgSelect3DClassMapping) == System.Windows.Forms.DialogResult.OK)
            {
                string strPipingClassName = dlgSelect3DClassMapping.PipingClassName;
                StringCollection strCollSubTypes = dlgSelect3DClassMapping.SubTypes;
                string strPnIDClassName = this.m_treeClasses.SelectedNode.Name;

                bool bDuplicate = false;
                // If the pair already exists, the user confirms an overwrite. On yes, the old
                // mapping is cleared and added again with the new subtypes; on no, nothing
                // changes. bDuplicate keeps the second AddMapping from running in either case.
                if (m_pnp3dMapping.IsPIDClassMapped(strPnIDClassName, strPipingClassName))
                {
                    bDuplicate = true;
                    bool bOkExecute = TaskDialogs.ShowDuplicateMappingWarningDlg
                                (PnIDObjectMappingUtils.GetDisplayNameOfPipingClass(strPipingClassName), 
                                this);
                    if (bOkExecute)
                    {
                        m_pnp3dMapping.ClearPIDTo3dClassMap(strPnIDClassName, strPipingClassName);
                        AddMapping(strPnIDClassName, strPipingClassName, strCollSubTypes);
                    }
                }

                if (!bDuplicate)
                {
                    AddMapping(strPnIDClassName, strPipingClassName, strCollSubTypes);
                }

                // Re-selecting rebuilds the list and grid from the updated mapping.
                this.ReSelectTreeNode();
                this.EnabledEditDelete = false;
            }
        }

        //--------------------------------------------------------------------
        private void Btn_Edit_Click(object sender, System.EventArgs e)
        {
            if (this.m_treeClasses.SelectedNode != null && this.m_listBox3DClassMappings.SelectedItem != null)
            {
                string strPnIDClassName = this.m_treeClasses.SelectedNode.Name;
                // The old class comes from the Name of the selected list item, not from its
                // display text.
                string oldPipingClassName = GetPipingClassNameFromSelectItem();

                Select3DClassMappingDlg dlgSelect3DClassMapping = new Select3DClassMappingDlg();
                dlgSelect3DClassMapping.PnIDClassDisplayName = this.m_treeClasses.SelectedNode.Text;
                dlgSelect3DClassMapping.PipingClassName = oldPipingClassName;

                // The dialog is pre-filled with the existing subtypes only when there are any.
                StringCollection strSubTypes = m_pnp3dMapping.GetMapped3dSubTypes(strPnIDClassName, oldPipingClassName);
                if (strSubTypes != null && strSubTypes.Count > 0)
                {
                    dlgSelect3DClassMapping.SubTypes = strSubTypes;
                }

                dlgSelect3DClassMapping.ShowForEdit = true;
                dlgSelect3DClassMapping.EdittingPipingClassName = oldPipingClassName;

                if (AcAp.ShowModalDialog(dlgSelect3DClassMapping) == DialogResult.OK)
                {
                    string newPipingClassName = dlgSelect3DClassMapping.PipingClassName;
                    StringCollection newSubTypes = dlgSelect3DClassMapping.SubTypes;

                    // The new class is mapped first. If the class changed, the old pair is
                    // cleared. If it stayed the same, each old subtype is unmapped, so the new set
                    // replaces it rather than adding to it. For example, old {A,B} and new {B,C}
                    // gives: unmap A and B, then map B and C, leaving {B,C}.
                    m_pnp3dMapping.MapPIDClassTo3dClass(strPnIDClassName, newPipingClassName);
                    if (oldPipingClassName != newPipingClassName)
                    {
                        m_pnp3dMapping.ClearPIDTo3dClassMap(strPnIDClassName, oldPipingClassName);
                    }
                    else if (strSubTypes != null)
                    {
                        foreach (string strSubType in strSubTypes)
                        {
                            m_pnp3dMapping.UnMapPIDClassToSubType(strPnIDClassName, newPipingClassName, strSubType);
                        }
                    }

                    if (newSubTypes != null)
                    {
                        foreach (string strSubType in newSubTypes)
                        {
                            m_pnp3dMapping.MapPIDClassToSubType(strPnIDClassName, newPipingClassName, strSubType);
                        }
                    }

                    this.ReSelectTreeNode();
                    this.EnabledEditDelete = false;
                }
            }
        }

        //--------------------------------------------------------------------
        private void Btn_Delete_Click(object sender, System.EventArgs e)
        {
           if (this.m_treeClasses.SelectedNode != null && this.m_listBox3DClassMappings.SelectedItem != null)
            {
                string strPnIDClassName = this.m_treeClasses.SelectedNode.Name;
                string strPipingClassName = GetPipingClassNameFromSelectItem();

                // The display name is used only in the confirm prompt. The mapping is removed only
                // if the user confirms.
                string strPipingClassDisplayName = PnIDObjectMappingUtils.GetDisplayNameOfPipingClass(strPipingClassName);

                if (TaskDialogs.ShowConfirmDeleteMappingDlg(strPipingClassDisplayName, 
                    this))
                {
                    m_pnp3dMapping.ClearPIDTo3dClassMap(strPnIDClassName, strPipingClassName);

                    this.ReSelectTreeNode();
                    this.EnabledEditDelete = false;
                }

            }
        }

        //--------------------------------------------------------------------
        private void m_listBox3DClassMappings_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A cleared selection does not disable the buttons here. The handlers that refresh the
            // list disable them through EnabledEditDelete.
            if (this.m_listBox3DClassMappings.SelectedItem != null)
            {
                this.EnabledEditDelete = true;
            }
        }

        //--------------------------------------------------------------------
        private void m_chkboxValidate_CheckedChanged(object sender, System.EventArgs e)
        {
            // Skips the assignment made from code in Tree_Classes_AfterSelect.
            if (m_bInitializeCheckBox)
            {
                return;
            }

            // The flag is stored only for leaf classes. For a class with children, toggling the
            // box writes nothing.
            if (this.m_treeClasses.SelectedNode != null 
                && this.m_treeClasses.SelectedNode.Nodes.Count == 0)
            {
                string pidName = this.m_treeClasses.SelectedNode.Name;
                m_pnp3dMapping.SetPIDClassValidate(pidName, m_chkboxValidate.Checked); 
            }
        }


        //--------------------------------------------------------------------
        private void m_panelMapping_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Draws a one-pixel border. The -1 keeps the right and bottom edges inside the panel,
            // since DrawRectangle spans width+1 by height+1 pixels.
            System.Drawing.Pen myPen = new System.Drawing.Pen(System.Drawing.SystemColors.InactiveCaption);
            e.Graphics.DrawRectangle(myPen, 0, 0, m_panelMapping.Width - 1, m_panelMapping.Height - 1);
        }

        //--------------------------------------------------------------------
        private void m_labelNoMapping_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Same one-pixel border as the panel, drawn around the "no mapping" label.
            System.Drawing.Pen myPen = new System.Drawing.Pen(System.Drawing.SystemColors.InactiveCaption);
            e.Graphics.DrawRectangle(myPen, 0, 0, this.m_labelNoMapping.Width - 1, this.m_labelNoMapping.Height - 1);
        }
        #endregion

        #region Private Methods
        //--------------------------------------------------------------------
        private void CopyTreeNodesFromNode(TreeNode nodeSrc, TreeView treeDes)
        {
            // A null source or target leaves the tree as it is. Otherwise the tree is cleared and
            // filled with the source's children, not with the source node itself.
            if (nodeSrc == null || treeDes == null)
            {
                return;
            }

            treeDes.Nodes.Clear();

            for (int i = 0; i < nodeSrc.Nodes.Count; i++)
            {
                TreeNode newNode = new TreeNode();
                // Only Name and Text are copied. Name is the key that Find and the mapping calls
                // use, and Text is the caption.
                newNode.Name = nodeSrc.Nodes[i].Name;
                newNode.Text = nodeSrc.Nodes[i].Text;

                treeDes.Nodes.Add(newNode);

                CopyTreeNodes(nodeSrc.Nodes[i], newNode);
            }
        }

        //--------------------------------------------------------------------
        private void CopyTreeNodes(TreeNode nodeSrc, TreeNode nodeDes)
        {
            // Stops the recursion, so the copy has exactly the depth of the source.
            if (nodeSrc == null || nodeDes == null)
            {
                return;
            }

            // A leaf has nothing to copy.
            if (nodeSrc.Nodes.Count == 0)
            {
                return;
            }

            for (int i = 0; i < nodeSrc.Nodes.Count; i++)
            {
                TreeNode newNode = new TreeNode();
                // Same copy as in CopyTreeNodesFromNode, repeated one level down.
                newNode.Name = nodeSrc.Nodes[i].Name;
                newNode.Text = nodeSrc.Nodes[i].Text;

                nodeDes.Nodes.Add(newNode);
                CopyTreeNodes(nodeSrc.Nodes[i], newNode);
            }
        }

        //--------------------------------------------------------------------
        private bool EnabledEditDelete
        {
            // Write-only: the buttons are only ever enabled or disabled together.
            set
            {
                this.Btn_Edit.Enabled = value;
                this.Btn_Delete.Enabled = value;
            }
        }

        //--------------------------------------------------------------------
        private bool PreviewAvailable
        {
            set
            {
                // The preview and its placeholder are never shown at the same time.
                this.m_gsPreview.Visible = value;
                this.m_labelNoPreview.Visible = !value;
            }
        }

        //--------------------------------------------------------------------
        private bool ShowMapping
        {
            set
            {
                // The mapping panel and the "no mapping" label swap visibility.
                this.m_panelMapping.Visible = value;
                this.m_labelNoMapping.Visible = !value;
            }
        }
        #endregion

        #region Mapping

        //--------------------------------------------------------------------
        private void MigrateMapping()
        {
            // Migration is gated on "EngineeringItems" alone. Once it has any mapping, no defaults
            // are added.
            if (!m_pnp3dMapping.IsPIDClassMapped("EngineeringItems"))
            {
                foreach (KeyValuePair<string, string> item in m_DefaultClassMapping)
                {
                    if (!m_pnp3dMapping.IsPIDClassMapped(item.Key))
                    {
                        // For example, if "Equipment" is already mapped, only the other three
                        // defaults are added.
                        m_pnp3dMapping.MapPIDClassTo3dClass(item.Key, item.Value);
                    }
                }
            }
        }

        //--------------------------------------------------------------------
        private void AddMapping(string strPnIDClassName, string strPipingClassName,
            StringCollection arrStrSubTypes)
        {
            // Maps the class first, then each subtype. A null or empty subtype collection gives a
            // mapping to the class alone.
            m_pnp3dMapping.MapPIDClassTo3dClass(strPnIDClassName, strPipingClassName);
            if (arrStrSubTypes != null && arrStrSubTypes.Count > 0)
            {
                foreach (string strSubType in arrStrSubTypes)
                {
                    m_pnp3dMapping.MapPIDClassToSubType(strPnIDClassName, strPipingClassName, strSubType);
                }
            }
        }

        //--------------------------------------------------------------------
        private string GetPipingClassNameFromSelectItem()
        {
            // The cast relies on Tree_Classes_AfterSelect adding only ClassMappingListBoxItem
            // objects. Callers check that SelectedItem is not null first.
            ClassMappingListBoxItem selectItem = 
                (ClassMappingListBoxItem)this.m_listBox3DClassMappings.SelectedItem;

            return selectItem.Name;
        }

        #endregion

        #region Preview

        //--------------------------------------------------------------------
        private void ReSelectTreeNode()
        {
            // Clearing and then restoring the same node makes the assignment a real change, so
            // AfterSelect runs again and rebuilds the page.
            if (this.m_treeClasses.SelectedNode != null)
            {
                // Re-select the same node 
                TreeNode node = this.m_treeClasses.SelectedNode;
                this.m_treeClasses.SelectedNode = null;
                this.m_treeClasses.SelectedNode =  node;
            }
            else
            {
                // With nothing selected there is no class to show, so the "no mapping" label is
                // displayed.
                this.ShowMapping = false;
            }
        }

        //--------------------------------------------------------------------
        private void ShowPreview(ObjectId idBlock)
        {
            // A preview needs an id that is both non-null and valid. Otherwise the placeholder
            // shows and no preview call is made.
            bool bShow = !idBlock.IsNull && idBlock.IsValid;
            this.PreviewAvailable = bShow;

            if (bShow)
            {
                m_gsPreview.ShowPreview(idBlock, false, true, false);
            }
        }

        //--------------------------------------------------------------------
        private bool IsPnIDClassNoMapping(string strPnIDClassName)
        {
            // Returns true at the first filter entry that IsKindOf matches, using the P&ID links
            // manager. It returns false once every entry has been checked.
            foreach (string strPnIDClass in m_arrStrPnIDClassNameFilter)
            {
                if (PnP3dInterop.IsKindOf(strPnIDClassName, strPnIDClass, PnP3dInterop.GetPIDLinksManager()))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Text and layout come from resources through ApplyResources, and the event handlers are
        /// attached here. m_gsPreview is not created here; the constructor adds it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnIDObjectMapping));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_panelMapping = new System.Windows.Forms.Panel();
            this.Btn_Delete = new System.Windows.Forms.Button();
            this.Btn_Edit = new System.Windows.Forms.Button();
            this.m_listBox3DClassMappings = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_chkboxValidate = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_labelSelectedClassDisplayName = new System.Windows.Forms.Label();
            this.Btn_AddNewMapping = new System.Windows.Forms.Button();
            this.m_labelNoPreview = new System.Windows.Forms.Label();
            this.m_treeClasses = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.m_labelNoMapping = new System.Windows.Forms.Label();
            this.m_datagridviewPropertyMapping = new PropertyMappingDataGridView();
            this.groupBox1.SuspendLayout();
            this.m_panelMapping.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_panelMapping);
            this.groupBox1.Controls.Add(this.m_treeClasses);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_labelNoMapping);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_panelMapping
            // 
            resources.ApplyResources(this.m_panelMapping, "m_panelMapping");
            this.m_panelMapping.BackColor = System.Drawing.SystemColors.Window;
            this.m_panelMapping.Controls.Add(this.Btn_Delete);
            this.m_panelMapping.Controls.Add(this.Btn_Edit);
            this.m_panelMapping.Controls.Add(this.m_listBox3DClassMappings);
            this.m_panelMapping.Controls.Add(this.label4);
            this.m_panelMapping.Controls.Add(this.m_datagridviewPropertyMapping);
            this.m_panelMapping.Controls.Add(this.m_chkboxValidate);
            this.m_panelMapping.Controls.Add(this.label3);
            this.m_panelMapping.Controls.Add(this.m_labelSelectedClassDisplayName);
            this.m_panelMapping.Controls.Add(this.Btn_AddNewMapping);
            this.m_panelMapping.Controls.Add(this.m_labelNoPreview);
            this.m_panelMapping.Name = "m_panelMapping";
            this.m_panelMapping.Paint += new System.Windows.Forms.PaintEventHandler(this.m_panelMapping_Paint);
            // 
            // Btn_Delete
            // 
            resources.ApplyResources(this.Btn_Delete, "Btn_Delete");
            this.Btn_Delete.Name = "Btn_Delete";
            this.Btn_Delete.UseVisualStyleBackColor = true;
            this.Btn_Delete.Click += new System.EventHandler(this.Btn_Delete_Click);
            // 
            // Btn_Edit
            // 
            resources.ApplyResources(this.Btn_Edit, "Btn_Edit");
            this.Btn_Edit.Name = "Btn_Edit";
            this.Btn_Edit.UseVisualStyleBackColor = true;
            this.Btn_Edit.Click += new System.EventHandler(this.Btn_Edit_Click);
            // 
            // m_listBox3DClassMappings
            // 
            resources.ApplyResources(this.m_listBox3DClassMappings, "m_listBox3DClassMappings");
            this.m_listBox3DClassMappings.FormattingEnabled = true;
            this.m_listBox3DClassMappings.HorizontalScrollbar = true;
            this.m_listBox3DClassMappings.Name = "m_listBox3DClassMappings";
            this.m_listBox3DClassMappings.SelectedIndexChanged += new System.EventHandler(this.m_listBox3DClassMappings_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_chkboxValidate
            // 
            resources.ApplyResources(this.m_chkboxValidate, "m_chkboxValidate");
            this.m_chkboxValidate.Name = "m_chkboxValidate";
            this.m_chkboxValidate.UseVisualStyleBackColor = true;
            this.m_chkboxValidate.CheckedChanged += new System.EventHandler(this.m_chkboxValidate_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_labelSelectedClassDisplayName
            // 
            resources.ApplyResources(this.m_labelSelectedClassDisplayName, "m_labelSelectedClassDisplayName");
            this.m_labelSelectedClassDisplayName.Name = "m_labelSelectedClassDisplayName";
            // 
            // Btn_AddNewMapping
            // 
            resources.ApplyResources(this.Btn_AddNewMapping, "Btn_AddNewMapping");
            this.Btn_AddNewMapping.Name = "Btn_AddNewMapping";
            this.Btn_AddNewMapping.UseVisualStyleBackColor = true;
            this.Btn_AddNewMapping.Click += new System.EventHandler(this.Btn_AddNewMapping_Click);
            // 
            // m_labelNoPreview
            // 
            resources.ApplyResources(this.m_labelNoPreview, "m_labelNoPreview");
            this.m_labelNoPreview.BackColor = System.Drawing.SystemColors.ControlDark;
            this.m_labelNoPreview.Name = "m_labelNoPreview";
            // 
            // m_treeClasses
            // 
            resources.ApplyResources(this.m_treeClasses, "m_treeClasses");
            this.m_treeClasses.HideSelection = false;
            this.m_treeClasses.Name = "m_treeClasses";
            this.m_treeClasses.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Tree_Classes_AfterSelect);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_labelNoMapping
            // 
            resources.ApplyResources(this.m_labelNoMapping, "m_labelNoMapping");
            this.m_labelNoMapping.Name = "m_labelNoMapping";
            this.m_labelNoMapping.BackColor = System.Drawing.SystemColors.Window;
            this.m_labelNoMapping.Paint += new System.Windows.Forms.PaintEventHandler(this.m_labelNoMapping_Paint);
            // 
            // m_datagridviewPropertyMapping
            // 
            resources.ApplyResources(this.m_datagridviewPropertyMapping, "m_datagridviewPropertyMapping");
            this.m_datagridviewPropertyMapping.Name = "m_datagridviewPropertyMapping";
            // 
            // PnIDObjectMapping
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "PnIDObjectMapping";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.m_panelMapping.ResumeLayout(false);
            this.m_panelMapping.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }

    //--------------------------------------------------------------------
    public class ClassMappingListBoxItem : NameAndDisplayName
    {
        //--------------------------------------------------------------------
        public ClassMappingListBoxItem()
        {
            // Text starts empty, so an item whose Text is never set shows as a blank line.
            m_strText = string.Empty;
        }

        //--------------------------------------------------------------------
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                m_strText = value;
            }
        }
        //--------------------------------------------------------------------
        public override string ToString()
        {
            // The list box shows ToString, so Text is the visible caption, while the inherited
            // Name is used for lookups.
            return m_strText;
        }

        /// <summary>
        /// Backing field for Text.
        /// </summary>
        private string m_strText;
    }

}
