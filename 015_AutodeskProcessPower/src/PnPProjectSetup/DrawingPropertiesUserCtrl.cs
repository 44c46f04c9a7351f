/*
 * Lets the user view and edit the custom drawing-property categories of the project's "PnId" part:
 * a list box shows the categories, and a two-column grid shows the properties of the selected one.
 * Initialize reloads the list from project metadata, and selecting a category has BaseUserControl
 * helpers fill the grid. Each add or remove button first takes exclusive project mode, then calls
 * a helper, sets the owning dialog's 2D and 3D modified flags, and reloads. Editing a grid cell
 * writes the description to "PnId" and, if the property exists there, to the "Piping" part. m_form
 * is set in Initialize, so Initialize must run before any handler uses it.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class DrawingPropertiesUserCtrl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Owning dialog, taken from ParentForm in Initialize; handlers read its tree view and set
        /// its database-modified flags.
        /// </summary>
        private EditProjectSettingsDlg m_form = null;
        private IContainer components;
        private GroupBox m_groupBox;
        private GroupBox m_groupBoxCustom;
        private Label m_StaticProperties;
        private Label m_StaticCustomCategories;
        private Button m_btnDeleteRow;
        private ListBox m_listBox;
        private Button m_btnAddRow;
        private DataGridView m_dataGridView;
        private Button m_btnRemove;
        private Button m_btnAdd;
        /// <summary>
        /// InternalName is grid column 0, read-only, and its Tag or text is the property key
        /// CellEndEdit looks up; colValue is the editable column that fills the remaining width.
        /// </summary>
        private DataGridViewTextBoxColumn InternalName;
        private DataGridViewTextBoxColumn colValue;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        public DrawingPropertiesUserCtrl()
        {
            InitializeComponent();
            ScaleControls();
        }

        private void ScaleControls()
        {
            this.EnableDefaultAutoScale(AutoScaleMode.Dpi);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.OnScaleControl(factor);
        }

        /// <summary>
        /// Rebuilds the list and clears the grid; node1 is not read. Every button handler calls
        /// this after a change so the UI matches the project again. If the "PnId" part is missing,
        /// it returns before UpdateButtons, leaving both controls empty.
        /// </summary>
        public void Initialize(TreeNode node1)
        {
            m_listBox.Items.Clear();
            m_dataGridView.Rows.Clear();
            // A direct cast, so hosting the control in any other form type throws
            // InvalidCastException here.
            m_form = (EditProjectSettingsDlg)ParentForm;

            Project iProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (iProject is null)
            {
                return;
            }

            // When the project reports no categories, the list stays empty but the buttons are
            // still refreshed.
            if ( iProject.HasDrawingPropertyCategories)
            {
                FillListBox(ref m_listBox);
            }

            UpdateButtons();
        }

        /// <summary>
        /// Adds one listboxItem per category except General, pairing a shown label with the
        /// category Name that later code uses as the key. Selecting index 0 at the end raises
        /// SelectedIndexChanged, which loads that category's grid.
        /// </summary>
        private void FillListBox(ref ListBox lbox)
        {
            lbox.Items.Clear();
            Project iProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (iProject is null)
                return;

            List<DrawingCategory> colDrawingCategories = iProject.GetDrawingCategoryMetadata();
            
            foreach (DrawingCategory drawingCategory in colDrawingCategories)
            {
                if (string.Compare(drawingCategory.Name, "General", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // We are not including the General category in the list of categories shown to the user    
                    continue;
                }

                //If the DisplayName has been specified, we are going to use that as the item in the listbox
                //if the DisplayName is empty, we are going to use the Name of the category instead
                string theLabel = drawingCategory.DisplayName.Trim();
                if (string.IsNullOrEmpty(theLabel))
                {
                    theLabel = drawingCategory.Name;
                }
                else
                {
                    //The display name of this category has been defined by the user
                    //But, it is possible that there is another category that has the same displayname
                    //In that case, the name of the category will be used to make sure we can properly identify each category when the properties are edited
                    foreach (DrawingCategory compDrawingCategory in colDrawingCategories)
                    {
                        if (compDrawingCategory.Name.ToLower() != drawingCategory.Name.ToLower() &&  //we are comparing two different categories
                            !string.IsNullOrEmpty(compDrawingCategory.DisplayName) && //including one where the DisplayName is not empty, so we must compare it
                            compDrawingCategory.DisplayName.ToLower() == drawingCategory.DisplayName.ToLower())
                        {
                            theLabel = drawingCategory.Name;
                            break;
                        }
                    }
                }

                // m_internalName keeps the category Name whatever label is shown, so duplicate
                // labels never mix up which category is edited.
                listboxItem item = new listboxItem(theLabel, drawingCategory.Name);
                lbox.Items.Add(item);
            }
            if (lbox.Items.Count > 0)
            {
                lbox.SetSelected(0, true);
            }
        }

        /// <summary>
        /// Clears the grid and disables row deletion before loading the new category. It returns
        /// early if the dialog's tree has no selected node or the helper reports failure, skipping
        /// the final button refresh.
        /// </summary>
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            BaseUserControl.UpdateButtonsState(ref m_listBox, ref m_btnRemove, ref m_btnAddRow, ref m_btnDeleteRow, ref m_dataGridView);
            m_dataGridView.Rows.Clear();
            m_btnDeleteRow.Enabled = false;

            if ( m_form.m_treeView.SelectedNode is null )
                return;
            if ( BaseUserControl.ListboxSelectedIndexChanged(ref m_listBox, ref m_dataGridView, PanelType.eDrawing, true) == false)
                return;

            UpdateButtons();
        }

        /// <summary>
        /// Nothing changes unless both exclusive-mode calls succeed and the helper reports success.
        /// After reloading, it selects the last list entry; with an empty list this sets -1, which
        /// clears the selection.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (false == LockProjectDcfs())
            {
                return;
            }
            if (BaseUserControl.btnAddClick(ref m_listBox, this, PanelType.eDrawing, true) == false)
                return;
            m_form.m_bDatabaseModified = true;
            m_form.m_bDatabase3dModified = true;
            Initialize(m_form.m_treeView.SelectedNode);
            m_listBox.SelectedIndex = m_listBox.Items.Count - 1;

        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (false == LockProjectDcfs())
            {
                return;
            }
            // On failure the modified flags stay untouched and no reload happens.
            if (BaseUserControl.btnRemoveClick(ref m_listBox, PanelType.eDrawing, true) == false)
                return;
            m_form.m_bDatabaseModified = true;
            m_form.m_bDatabase3dModified = true;
            Initialize(m_form.m_treeView.SelectedNode);
            BaseUserControl.UpdateButtonsState(ref m_listBox, ref m_btnRemove, ref m_btnAddRow, ref m_btnDeleteRow, ref m_dataGridView);
            UpdateButtons();
        }

        private void btnAddRow_Click(object sender, EventArgs e)
        {
            if (false == LockProjectDcfs())
            {
                return;
            }
            if (BaseUserControl.btnAddRowClick(ref m_listBox, ref m_dataGridView, ref m_btnDeleteRow, this, PanelType.eDrawing, true) == false)
                return;
            m_form.m_bDatabaseModified = true;
            m_form.m_bDatabase3dModified = true;
            // Initialize reselects item 0, so the index is saved first and restored afterwards to
            // keep the user on the category just edited.
            int index = m_listBox.SelectedIndex;
            Initialize(m_form.m_treeView.SelectedNode);
            m_listBox.SelectedIndex = index;
            UpdateButtons();
        }

        private void btnDeleteRow_Click(object sender, EventArgs e)
        {
            if (false == LockProjectDcfs())
            {
                return;
            }

            if (BaseUserControl.btnDeleteRowClick(ref m_listBox, ref m_dataGridView, ref m_btnDeleteRow, PanelType.eDrawing, true) == false)
                return;
            m_form.m_bDatabaseModified = true;
            m_form.m_bDatabase3dModified = true;
            // Same save-and-restore of the selection as in btnAddRow_Click, because Initialize
            // resets it.
            int index = m_listBox.SelectedIndex;
            Initialize(m_form.m_treeView.SelectedNode);
            m_listBox.SelectedIndex = index;
            UpdateButtons();
        }

        /// <summary>
        /// Takes the description from the edited cell (null becomes "") and the key from column 0:
        /// its Tag if non-empty, otherwise its text. Example: Tag null, Value "Title" gives the key
        /// "Title".
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewCell cell = m_dataGridView[e.ColumnIndex, e.RowIndex];
            string description = (cell.Value == null) ? "" : cell.Value.ToString();
            DataGridViewCell cellID = m_dataGridView[0, e.RowIndex];
            string sInternalName = String.IsNullOrEmpty((string)cellID.Tag) ? ((cellID.Value == null) ? "" : cellID.Value.ToString()) : (string)cellID.Tag;

            listboxItem item = (listboxItem)m_listBox.SelectedItem;
            if (item is null)
            {
                return;
            }
            string category = item.m_internalName;

            Project iProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (iProject is null)
            {
                return;
            }

            // A property missing on the 2D side shows a message with its key and stops before the
            // 3D side is touched, so neither side changes.
            DrawingProperty drawingProperty = iProject.GetDrawingPropertyMetadata(category, sInternalName);
            if (drawingProperty is null)
            {
                MessageBox.Show(sInternalName, LocalResources.IDS_PS_NODE_NOT_FOUND);
                return;
            }

            drawingProperty.Description = description;
            iProject.UpdateDrawingProperty(drawingProperty);
            // Only the 2D flag is set here; the 3D flag is set only if the Piping update below
            // happens.
            m_form.m_bDatabaseModified = true;

            //We're going to have to do the same for the 3D side

            iProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("Piping");
            // Without a Piping part the 2D update still stands, and the method simply ends.
            if (iProject == null)
            {
                return;
            }

            drawingProperty = iProject.GetDrawingPropertyMetadata(category, sInternalName);
            if (drawingProperty == null)
            {
                //In this scenario, the 2D side has this property and the 3D side doesn't
                //Instead of showing an error, like is the case with the 2D side
                //Just silently ignore this, because the user will still want to be able to add titles to other drawings
                //in an all 2D project setup
            }
            else
            {
                drawingProperty.Description = description;
                iProject.UpdateDrawingProperty(drawingProperty);
                m_form.m_bDatabase3dModified = true;
            }
        }

        /// <summary>
        /// Row entry and row state changes both refresh the buttons, so row deletion follows the
        /// current grid selection.
        /// </summary>
        private void m_dataGridView_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            UpdateButtons();
        }

        private void m_dataGridView_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            BaseUserControl.UpdateButtonsState(ref m_listBox, ref m_btnRemove, ref m_btnAddRow, ref m_btnDeleteRow, ref m_dataGridView);
        }

        /// <summary>
        /// Requests exclusive mode with the second argument true, then false. &amp;&amp;
        /// short-circuits, so the second call runs only if the first succeeds; false makes every
        /// caller abort before changing anything.
        /// </summary>
        private bool LockProjectDcfs()
        {
            return Util.SetCurrentProjectExclusiveMode(true, true, m_form) &&
                Util.SetCurrentProjectExclusiveMode(true, false, m_form);
        }

        private void m_dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Only the first exclusive-mode variant is requested here. Cancelling keeps the cell
            // out of edit mode, so CellEndEdit does not fire and nothing is written.
            if (false == Util.SetCurrentProjectExclusiveMode(true, true, m_form))
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Releases the designer components container before the base class disposes the child
        /// controls.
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
        /// Designer layout: localized text and bounds come from the resource file. Only
        /// InternalName and colValue are added to the grid. Users cannot add, delete or resize
        /// rows, and EditOnEnter starts editing as soon as a cell is entered, so CellBeginEdit's
        /// exclusive-mode check runs on entry.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawingPropertiesUserCtrl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.m_groupBox = new System.Windows.Forms.GroupBox();
            this.m_groupBoxCustom = new System.Windows.Forms.GroupBox();
            this.m_StaticProperties = new System.Windows.Forms.Label();
            this.m_StaticCustomCategories = new System.Windows.Forms.Label();
            this.m_btnDeleteRow = new System.Windows.Forms.Button();
            this.m_listBox = new System.Windows.Forms.ListBox();
            this.m_btnAddRow = new System.Windows.Forms.Button();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.m_btnRemove = new System.Windows.Forms.Button();
            this.m_btnAdd = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.InternalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_groupBox.SuspendLayout();
            this.m_groupBoxCustom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_groupBox
            // 
            this.m_groupBox.Controls.Add(this.m_groupBoxCustom);
            resources.ApplyResources(this.m_groupBox, "m_groupBox");
            this.m_groupBox.Name = "m_groupBox";
            this.m_groupBox.TabStop = false;
            // 
            // m_groupBoxCustom
            // 
            resources.ApplyResources(this.m_groupBoxCustom, "m_groupBoxCustom");
            this.m_groupBoxCustom.Controls.Add(this.m_StaticProperties);
            this.m_groupBoxCustom.Controls.Add(this.m_StaticCustomCategories);
            this.m_groupBoxCustom.Controls.Add(this.m_btnDeleteRow);
            this.m_groupBoxCustom.Controls.Add(this.m_listBox);
            this.m_groupBoxCustom.Controls.Add(this.m_btnAddRow);
            this.m_groupBoxCustom.Controls.Add(this.m_dataGridView);
            this.m_groupBoxCustom.Controls.Add(this.m_btnRemove);
            this.m_groupBoxCustom.Controls.Add(this.m_btnAdd);
            this.m_groupBoxCustom.Name = "m_groupBoxCustom";
            this.m_groupBoxCustom.TabStop = false;
            // 
            // m_StaticProperties
            // 
            resources.ApplyResources(this.m_StaticProperties, "m_StaticProperties");
            this.m_StaticProperties.Name = "m_StaticProperties";
            // 
            // m_StaticCustomCategories
            // 
            resources.ApplyResources(this.m_StaticCustomCategories, "m_StaticCustomCategories");
            this.m_StaticCustomCategories.Name = "m_StaticCustomCategories";
            // 
            // m_btnDeleteRow
            // 
            resources.ApplyResources(this.m_btnDeleteRow, "m_btnDeleteRow");
            this.m_btnDeleteRow.Name = "m_btnDeleteRow";
            this.m_btnDeleteRow.UseVisualStyleBackColor = true;
            this.m_btnDeleteRow.Click += new System.EventHandler(this.btnDeleteRow_Click);
            // 
            // m_listBox
            // 
            resources.ApplyResources(this.m_listBox, "m_listBox");
            this.m_listBox.FormattingEnabled = true;
            this.m_listBox.Name = "m_listBox";
            this.m_listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            // 
            // m_btnAddRow
            // 
            resources.ApplyResources(this.m_btnAddRow, "m_btnAddRow");
            this.m_btnAddRow.Name = "m_btnAddRow";
            this.m_btnAddRow.UseVisualStyleBackColor = true;
            this.m_btnAddRow.Click += new System.EventHandler(this.btnAddRow_Click);
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
            this.m_dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.m_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.InternalName,
            this.colValue});
            this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_dataGridView_CellBeginEdit);
            this.m_dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
            // 
            // m_btnRemove
            // 
            resources.ApplyResources(this.m_btnRemove, "m_btnRemove");
            this.m_btnRemove.Name = "m_btnRemove";
            this.m_btnRemove.UseVisualStyleBackColor = true;
            this.m_btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // m_btnAdd
            // 
            resources.ApplyResources(this.m_btnAdd, "m_btnAdd");
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.UseVisualStyleBackColor = true;
            this.m_btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // InternalName
            // 
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.InternalName.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.InternalName, "InternalName");
            this.InternalName.Name = "InternalName";
            this.InternalName.ReadOnly = true;
            // 
            // colValue
            // 
            this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colValue, "colValue");
            this.colValue.Name = "colValue";
            // 
            // DrawingPropertiesUserCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_groupBox);
            this.Name = "DrawingPropertiesUserCtrl";
            this.m_groupBox.ResumeLayout(false);
            this.m_groupBoxCustom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
