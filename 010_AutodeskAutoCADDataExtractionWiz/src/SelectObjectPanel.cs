/*
 * Implements a wizard page where the user ticks which drawing object types to extract. It does
 * this through a grid bound to the shared ObjectPanelData.ObjectTable via a BindingSource over the
 * table's default DataView, sorted by object name. The display options (all, blocks only,
 * non-blocks only, exclude, in use only) each set one filter fragment, and UpdateViewFilter joins
 * these into the view's RowFilter. The Next button is re-enabled or disabled whenever the check
 * marks or the filter change. The selectedRows snapshot and the bUpdateSelectRows flag let one
 * click or Space press toggle the check marks of a whole multi-row selection. InitPanel loads the
 * option controls from the data object when it is dirty, and TryNext/TryPrevious save the controls
 * and ticked types back through DoDataExchange(true).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Setup.WinDataGridView;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows.Forms;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class SelectObjectPanel : WizardPanelWithNavigation
    {
        /// <summary>
        /// Sits between the grid and the DataView; the check/uncheck/invert handlers detach the
        /// grid from it and reattach it around bulk table writes.
        /// </summary>
        private BindingSource bindingSource;
        /// <summary>
        /// The same ObjectPanelData instance held by the wizard data, so edits in the grid write
        /// straight into the shared ObjectTable.
        /// </summary>
        private ObjectPanelData _objectData;
        private System.Windows.Forms.Label label1;
        private Autodesk.AutoCAD.Windows.AutomationDataGridView dataGridView;
        private System.Windows.Forms.GroupBox ObjectGroupBox;
        private System.Windows.Forms.GroupBox DisplayOptionGroupBox;
        private System.Windows.Forms.RadioButton displayNonBlockRadioButton;
        private System.Windows.Forms.RadioButton displayBlockRadioButton;
        private System.Windows.Forms.GroupBox previewGroupBox;
        private System.Windows.Forms.PictureBox previewPictureBox;
        private System.Windows.Forms.CheckBox displayAttrBlockCheckBox;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        /// <summary>
        /// RowIndex of the last cell mouse-down; -1 means the header row. It gates the
        /// edit-display-name menu item and picks the row that item edits. It starts at 0 until the
        /// first mouse-down.
        /// </summary>
        private int rowIndexWhenMouseDown;
        private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unCheckAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem editDisplayNameToolStripMenuItem;
        private System.Windows.Forms.CheckBox displayUsedCheckBox;
        private System.Windows.Forms.CheckBox displayAllcheckBox;
        /// <summary>
        /// Three independent RowFilter fragments; an empty string means that fragment is not
        /// applied. UpdateViewFilter joins the non-empty ones with AND.
        /// </summary>
        private string displayFilterString = "";
        private string excludeFilterString = "";
        private string genericFilterString = "";
        /// <summary>
        /// Grid column positions, matching the order InitializeView adds the columns: CheckBox 0,
        /// GlobalName 1, Object 2, DisplayName 3, Type 4. Several methods use the literals 0 and 1
        /// instead of these names.
        /// </summary>
        private const int checkboxId = 0;
        private const int globalnameId = 1;
        private const int objectId = 2;
        private const int displayId = 3;
        private const int typeId = 4;
        private ToolStripMenuItem invertSelectionToolStripMenuItem;

        /// <summary>
        /// Snapshot of the rows selected as a group. When bUpdateSelectRows is false,
        /// UpdateSelection re-selects these rows so that a click on one check box keeps the whole
        /// group highlighted.
        /// </summary>
        private List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();
        /// <summary>
        /// True means the next UpdateSelection takes a fresh snapshot from the grid's SelectedRows;
        /// false means it restores the previous snapshot instead.
        /// </summary>
        private bool bUpdateSelectRows = true;

        public SelectObjectPanel(WizardManager wManager, string name, string previous, string next, bool finish) : base(wManager, name, previous, next, finish)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            imageList.EnableAutoScale(this);
            // Must run after InitializeComponent, because it adds columns to the grid created
            // there.
            InitializeView();
            // Runs after InitializeView so the five columns already exist.
            this.dataGridView.EnableAutoScaleColumnWidth(this);            
        }
        private void InitializeView()
        {
            _objectData = this.wizardManager.DataExtractionManager.WizardData.ObjectPanelData;
            
            bindingSource = new BindingSource();
            this.dataGridView.DataSource = bindingSource;
            // Stops the grid from adding a column per table field; only the five columns built
            // below appear, each bound by DataPropertyName.
            this.dataGridView.AutoGenerateColumns = false;

            DataTable objectsTable = _objectData.ObjectTable;
            DataView view = objectsTable.DefaultView;
            // Filters later change only RowFilter on this same view, so this sort stays in effect.
            view.Sort = "Object ASC";
            this.bindingSource.DataSource = view;
                        
            // set column
            DataGridViewCheckBoxColumn check = new DataGridViewCheckBoxColumn();
            check.Name = "CheckBox";
            // The bulk menu handlers write the table's first column directly and expect it to hold
            // this bool mark; cell reads elsewhere cast its value to bool.
            check.DataPropertyName = "CheckBox";           
            check.SortMode = DataGridViewColumnSortMode.Automatic;
            check.HeaderText = "";
            check.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView.Columns.Add(check);

            DataGridViewTextBoxColumn glbnameColumn = new DataGridViewTextBoxColumn();
            glbnameColumn.Name = "GlobalName";
            glbnameColumn.DataPropertyName = "GlobalName";
            dataGridView.Columns.Add(glbnameColumn);
            // Although hidden, this column still supplies the key that GetSelectedType and the
            // CellClick preview read through Cells[1].
            glbnameColumn.Visible = false;

            DataGridViewTextBoxColumn ObjectNameColumn = new DataGridViewTextBoxColumn();
            ObjectNameColumn.Name = "Object";
            ObjectNameColumn.DataPropertyName = "Object";
            ObjectNameColumn.HeaderText = LocalResources.GetString("Object");
            // Object and Type are read-only. The check box and DisplayName stay editable, and
            // DisplayName edits pass through dataGridView_CellValidating.
            ObjectNameColumn.ReadOnly = true;
            ObjectNameColumn.Resizable = DataGridViewTriState.True;
            ObjectNameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridView.Columns.Add(ObjectNameColumn);

            DataGridViewTextBoxColumn DisplayNameColumn = new DataGridViewTextBoxColumn();
            DisplayNameColumn.Name = "DisplayName"; 
            DisplayNameColumn.DataPropertyName = "DisplayName";
            DisplayNameColumn.HeaderText = LocalResources.GetString("DisplayName");
            DisplayNameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DisplayNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView.Columns.Add(DisplayNameColumn);

            DataGridViewTextBoxColumn typeColumn = new DataGridViewTextBoxColumn();
            typeColumn.Name = "Type";
            typeColumn.DataPropertyName = "Type";
            typeColumn.HeaderText = LocalResources.GetString("Type");
            typeColumn.ReadOnly = true;
            typeColumn.Resizable = DataGridViewTriState.True;
            typeColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridView.Columns.Add(typeColumn);
        }
        /// <summary>
        /// Forwards the scale factor to OnScaleControl after the base class has scaled the child
        /// controls.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.OnScaleControl(factor);
        }

        /// <summary>
        /// Shared Click handler for both radio buttons, also called by
        /// displayAllcheckBox_CheckedChanged. The "display all" check box takes precedence over
        /// whichever radio button is checked.
        /// </summary>
        private void displayOptionRadioButton_Click(object sender, EventArgs e)
        {

            if (displayAllcheckBox.Checked)
            {
                DisplayAllObject();
            }
            else if (displayBlockRadioButton.Checked)
            {
                DisplayBlockOnly();
            }
            else
            {
                DisplayNonBlockOnly();
            }
            // UpdateViewFilter has already set Next. This call also clears the current cell, which
            // ends any pending check-box edit, before scanning again.
            EnableDisableNextButton();
        }

        private void excludeNonAttrBlockCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (displayAttrBlockCheckBox.Checked)
            {
                // Keeps only rows whose IsExcludableBlock column does not compare equal to true.
                excludeFilterString = String.Format(@"IsExcludableBlock <> true");
            }
            else
            {
                excludeFilterString = "";
            }

            UpdateViewFilter();
        }

        private void displayUsedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (displayUsedCheckBox.Checked)
            {
                // Keeps only rows whose IsInUse column is true.
                genericFilterString = String.Format(@"IsInUse = true");
            }
            else
            {
                genericFilterString = "";
            }
            UpdateViewFilter();
        }

        /// <summary>
        /// Clicks on the header row (RowIndex -1) are ignored. For a check-box click inside a
        /// multi-row selection, the clicked row's flipped state is copied to every selected row.
        /// Any other click resets the snapshot and shows the block preview.
        /// </summary>
        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            this.dataGridView.CurrentCell = this.dataGridView[e.ColumnIndex, e.RowIndex];

            DataGridViewCheckBoxColumn checkColumn = this.dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;

            // Applies only when more than one row is in the snapshot and the click lands in the
            // check-box column.
            if (selectedRows.Count > 1 && e.ColumnIndex == checkColumn.Index)
            {
                DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
                if (selectedRows.Contains(row))
                {
                    // Example: rows 2, 3 and 5 are selected and row 3 is clicked while unchecked.
                    // Row 3 becomes true, then the loop sets rows 2, 3 and 5 to true.
                    bool bCheck = (bool)(row.Cells[checkColumn.Index].Value); 
                    row.Cells[checkColumn.Index].Value = !bCheck;

                    foreach (DataGridViewRow curRow in selectedRows)
                    {
                        DataGridViewCheckBoxCell chkCell = curRow.Cells[checkColumn.Index] as DataGridViewCheckBoxCell;
                        if (DebugUtil.Verify(chkCell != null))
                            chkCell.Value = (bool)row.Cells[checkColumn.Index].Value;
                    }
                    // Keeps the snapshot so that UpdateSelection, run from dataGridView_MouseUp,
                    // re-selects the whole group instead of the single clicked row.
                    this.bUpdateSelectRows = false;

                }
                else
                {
                    this.bUpdateSelectRows = true;
                }
                EnableDisableNextButton();
                return;
            }

            this.bUpdateSelectRows = true;
            this.previewPictureBox.Image = null;

            DataGridViewRow rw = this.dataGridView.Rows[e.RowIndex];
            // A row is treated as a block when its Type text equals the localized "Block" string,
            // the same string used by the block-only filter.
            if ((string)rw.Cells["Type"].Value == LocalResources.GetString("Block"))
            {
                Hashtable ht = 
                    this.wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.BlockToImageMap;

                // Here the image map is keyed by the hidden GlobalName cell;
                // dataGridView_SelectionChanged looks it up by the Object cell instead.
                string blockName = rw.Cells[1].Value.ToString();
                if (ht.ContainsKey(blockName))
                {
                    this.previewPictureBox.Image = ht[blockName] as Image;                    
                }
            }
            // Repaints the preview at once, so a cleared or new image shows without waiting for
            // the next paint.
            previewPictureBox.Update();
        }

        /// <summary>
        /// Ignored while a cell is being edited, so the click goes to the editing control. Capture
        /// makes the grid receive the MouseUp that releases it in dataGridView_MouseUp.
        /// </summary>
        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.dataGridView.IsCurrentCellInEditMode)
            {
                return;
            }
            this.dataGridView.Capture = true;
            this.rowIndexWhenMouseDown = e.RowIndex;
            // A left press on a row outside the snapshot means a new selection is starting, so the
            // next UpdateSelection must take a fresh snapshot.
            if (e.RowIndex >= 0 && System.Windows.Forms.MouseButtons.Left == e.Button)
            {
                DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
                if (!selectedRows.Contains(row))
                {
                    bUpdateSelectRows = true;
                    return;
                }
            }
            // select row when mouse button is right button
            else if(e.RowIndex>=0 && System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                try
                {
                    // Moves the current cell to the right-clicked cell so the context menu acts on
                    // that row. An InvalidOperationException from the grid refusing the change is
                    // swallowed, and the current cell stays where it was.
                    this.dataGridView.CurrentCell = this.dataGridView[e.ColumnIndex, e.RowIndex];
                }
                catch (System.InvalidOperationException)
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Same test as on mouse-down: releasing over a row outside the snapshot marks it stale.
        /// </summary>
        private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow row = this.dataGridView.Rows[e.RowIndex];
                if (!selectedRows.Contains(row))
                {
                    bUpdateSelectRows = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Either restores the saved group selection or replaces the snapshot with the grid's
        /// current SelectedRows, depending on bUpdateSelectRows.
        /// </summary>
        private void UpdateSelection()
        {
            if (!bUpdateSelectRows)
            {
                foreach (DataGridViewRow row in selectedRows)
                {
                    row.Selected = true;
                }
            }
            else
            {
                selectedRows.Clear();
                foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                {
                    selectedRows.Add(row);
                    row.Selected = true;
                }
            }
        }
        /// <summary>
        /// Runs after the cell-level handlers have set bUpdateSelectRows, then releases the capture
        /// taken in dataGridView_CellMouseDown.
        /// </summary>
        private void dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateSelection();

            this.dataGridView.Capture = false;
        }        

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Looks the item up in the strip by name and disables it when the last mouse-down hit
            // the header row, since there is no row to edit.
            ToolStripItem item = this.contextMenuStrip.Items[editDisplayNameToolStripMenuItem.Name];
            if (rowIndexWhenMouseDown < 0)
            {
                item.Enabled = false;
            }
            else
            {
                item.Enabled = true;
            }
        }


        /// <summary>
        /// Marks every row of the underlying table, including rows hidden by the current filter.
        /// The grid is detached during the loop and reattached afterwards. The using block restores
        /// the scroll position when it disposes.
        /// </summary>
        private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (RestoreScrollPosForDataGridView restore = new RestoreScrollPosForDataGridView(this.dataGridView))         
            {
                this.dataGridView.DataSource = null;
                foreach (DataRow row in _objectData.ObjectTable.Rows)
                {
                    row[0] = true;
                }
                this.dataGridView.DataSource = bindingSource;
                // Next depends only on whether any row is visible; after this loop every visible
                // row is checked.
                if (this.dataGridView.Rows.Count > 0)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Clearing the current cell first ends any cell edit before the grid is detached. Every
        /// row, visible or hidden, is unticked, so Next is simply disabled.
        /// </summary>
        private void unCheckAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (RestoreScrollPosForDataGridView restore = new RestoreScrollPosForDataGridView(this.dataGridView))
            {
                this.dataGridView.CurrentCell = null;
                this.dataGridView.DataSource = null;

                foreach (DataRow row in _objectData.ObjectTable.Rows)
                {
                    row[0] = false;
                }
                this.dataGridView.DataSource = bindingSource;
                wizardManager.WizardBase.NavigateNext.Enabled = false;
            }
        }


        private void displayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Starts editing the DisplayName column of the row under the last mouse-down;
            // BeginEdit(true) selects the existing text.
            this.dataGridView.CurrentCell = this.dataGridView[displayId, rowIndexWhenMouseDown];
            this.dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Called from content clicks, when a check-box cell's Value still holds the state before
        /// the click and EditedFormattedValue holds the new one. The method predicts whether any
        /// row will stay checked and sets Next from that.
        /// </summary>
        private void CheckBoxCellContentChanged(int ColumnIndex, int RowIndex)
        {
            DataGridViewCheckBoxColumn checkColumn = this.dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;
            if (ColumnIndex != checkColumn.Index)
            {
                return;
            }
            List<int> rowIndexList = new List<int>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                DataGridViewCheckBoxCell chkCell = row.Cells[checkColumn.Index] as DataGridViewCheckBoxCell;
                if (DebugUtil.Verify(chkCell != null))
                {
                    if ((bool)chkCell.Value)
                        rowIndexList.Add(row.Index);
                }
            }
            bool bVal;
            // With two or more rows already checked, at least one stays checked whichever row is
            // toggled. For example, rows 1 and 4 checked and row 4 clicked leaves row 1, so Next
            // is enabled.
            if (rowIndexList.Count > 1)
            {
                bVal = true;
            }
            else if (rowIndexList.Count == 1)
            {
                // Exactly one row is checked. If it is a different row it stays checked. If it is
                // the clicked row, the pending value decides: row 4 alone and clicked gives false,
                // so Next is disabled.
                if (RowIndex != rowIndexList[0])
                {
                    bVal = true;
                }
                else
                {
                    bVal = (bool)this.dataGridView.Rows[RowIndex].Cells[checkColumn.Index].EditedFormattedValue;
                }
            }
            else
            {
                // No row is checked yet, so the clicked row's pending value alone decides.
                bVal = (bool)this.dataGridView.Rows[RowIndex].Cells[checkColumn.Index].EditedFormattedValue;
            }

            wizardManager.WizardBase.NavigateNext.Enabled = bVal;
        }

        /// <summary>
        /// Single and double content clicks both toggle a check box, so both re-evaluate Next.
        /// </summary>
        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
        }

        private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
        }

        /// <summary>
        /// The view check guards only the assignment; UpdateViewFilter runs regardless.
        /// </summary>
        private void DisplayAllObject()
        {
            DataView view = this.bindingSource.DataSource as DataView;
            if (view != null)
            {
                displayFilterString = "";
            }
            UpdateViewFilter();
        }
        private void DisplayNonBlockOnly()
        {
            DataView view = this.bindingSource.DataSource as DataView;
            if (view != null)
            {
                // Keeps rows whose Type equals the localized "Nonblock" text.
                displayFilterString = String.Format(@"Type = '{0}'", LocalResources.GetString("Nonblock"));
            }
            UpdateViewFilter();
        }
        private void DisplayBlockOnly()
        {
            DataView view = this.bindingSource.DataSource as DataView;
            if (view != null)
            {
                // Keeps rows whose Type equals the localized "Block" text, the same text
                // dataGridView_CellClick compares against.
                displayFilterString = String.Format(@"Type = '{0}'", LocalResources.GetString("Block"));
            }
            UpdateViewFilter();
        }

        /// <summary>
        /// Joins the three fragments in the fixed order display, exclude, generic. For example,
        /// block-only plus both check boxes gives "Type = '&lt;Block&gt;' AND IsExcludableBlock
        /// &lt;&gt; true AND IsInUse = true". With all three empty the filter is cleared and every
        /// row shows.
        /// </summary>
        private void UpdateViewFilter()
        {
            DataView view = this.bindingSource.DataSource as DataView;
            String rowFilter = "";
            if (displayFilterString != "")
            {
                rowFilter = displayFilterString;
            }
            if (excludeFilterString != "")
            {
                if (rowFilter != "")
                {
                    rowFilter += " AND " + excludeFilterString;
                }
                else
                {
                    rowFilter = excludeFilterString;
                }
            }

            if (genericFilterString != "")
            {
                if (rowFilter != "")
                {
                    rowFilter += " AND " + genericFilterString;
                }
                else
                {
                    rowFilter = genericFilterString;
                }
            }
            // Changing RowFilter regenerates the grid rows, so the check-mark scan below sees only
            // rows that pass the new filter.
            view.RowFilter = rowFilter;

            // Next is enabled only if some visible row is checked; checked rows hidden by the
            // filter do not count.
            wizardManager.WizardBase.NavigateNext.Enabled = false;
            foreach (DataGridViewRow curRow in this.dataGridView.Rows)
            {
                DataGridViewCheckBoxCell chkCell = curRow.Cells[0] as DataGridViewCheckBoxCell;
                if (DebugUtil.Verify(chkCell != null) && (bool)chkCell.Value)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                    break;
                }
            }
        }
        /// <summary>
        /// With bSave true, copies the option controls and the ticked types into _objectData. With
        /// false, sets the controls from _objectData. Setting Checked raises the CheckedChanged
        /// handlers when the value actually changes, which is how the exclude and in-use filters
        /// get rebuilt on load.
        /// </summary>
        private void DoDataExchange(bool bSave)
        {
            if (bSave)
            {
                if (displayAllcheckBox.Checked)
                {
                    _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.All;
                }
                else if (displayBlockRadioButton.Checked)
                {
                    _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.BlockOnly;
                }
                else
                {
                    _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.NonBlockOnly;
                }
                _objectData.ExcludeBlock = displayAttrBlockCheckBox.Checked;
                _objectData.DisplayUsedTypeOnly = displayUsedCheckBox.Checked;

                // Built from the grid rows, so only rows passing the current filter can be saved
                // as selected.
                _objectData.SelectedTypes = GetSelectedType();
                _objectData.SaveCommittedSelection();

            }
            else
            {
                // 
                // sync up with object store
                //
                switch (_objectData.DisplayMode)
                {
                    case ObjectPanelData.DisplayModeEnum.All:
                        this.displayAllcheckBox.Checked = true;
                        break;
                    case ObjectPanelData.DisplayModeEnum.BlockOnly:
                        displayBlockRadioButton.Checked = true;
                        break;
                    case ObjectPanelData.DisplayModeEnum.NonBlockOnly:
                        displayNonBlockRadioButton.Checked = true;
                        break;
                }
                displayAttrBlockCheckBox.Checked = _objectData.ExcludeBlock;
                displayUsedCheckBox.Checked = _objectData.DisplayUsedTypeOnly;
            }
        }
        /// <summary>
        /// Clearing the current cell ends any in-progress check-box edit so the Value read below is
        /// current. Next is enabled as soon as one visible checked row is found, and disabled if
        /// none is.
        /// </summary>
        private void EnableDisableNextButton()
        {
            this.dataGridView.CurrentCell = null;
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                bool bCheck = (bool)(row.Cells[0].Value); ;
                if (bCheck)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                    return;
                }
            }
            wizardManager.WizardBase.NavigateNext.Enabled = false;
        }

        /// <summary>
        /// Marks the property panel's data dirty, saves this page, then rebuilds the property table
        /// from the saved types. It returns true, so moving forward is never blocked here.
        /// </summary>
        public override bool TryNext()
        {
            wizardManager.DataExtractionManager.WizardData.PropertyPanelData.Dirty = true;

            DoDataExchange(true);

            wizardManager.DataExtractionManager.PopulatePropertyTable(false);

            return true;
        }

        public override bool TryPrevious()
        {
            // Saves on going back too, so the choices survive a return to this page.
            DoDataExchange(true);
            return true;
        }
        
        /// <summary>
        /// Sizes DisplayName to its content, keeps that width as a minimum, then switches to Fill.
        /// The column can then grow with the grid but never shrink below its text.
        /// </summary>
        private void AdjustLastColumnWidth()
        {
            // adjust object display name column, otherwise the data grid view will not display contents correctly

            this.dataGridView.Columns[displayId].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridView.Columns[displayId].MinimumWidth = this.dataGridView.Columns[displayId].Width;
            this.dataGridView.Columns[displayId].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridView.Columns[displayId].Resizable = DataGridViewTriState.True;
            
        }

        /// <summary>
        /// Reloads controls and layout only when the data object is marked dirty, then clears the
        /// flag. Next is recomputed on every entry.
        /// </summary>
        public override void InitPanel()
                {
            if (_objectData.Dirty)
            {
                _objectData.SelectAllType = false;
                DoDataExchange(false);

                AdjustLastColumnWidth();
                
                // Puts the current cell on the first cell when the grid has at least one row and
                // column.
                if(this.dataGridView.Rows.Count>0 && this.dataGridView.Columns.Count>0)
                    this.dataGridView.CurrentCell = this.dataGridView[0,0];

                _objectData.Dirty = false;
            }

            EnableDisableNextButton();
        }
        private bool IsDirty()
        {
            // Dirtiness here means only that the ticked types differ from the saved ones.
            return IsSelectedTypeChanged();
        }
        private List<string> GetSelectedType()
        {
            List<string> selectedTypes = new List<String>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                bool bCheck = (bool)(row.Cells[0].Value); ;
                if (bCheck)
                {
                    selectedTypes.Add(row.Cells[1].Value as string);
                }
            }
            return selectedTypes;
        }
        /// <summary>
        /// Compares the counts first, then checks each saved type for membership in the grid's
        /// list. Example: saved {A, B} and grid {A, C} have equal counts, but B is missing, so the
        /// result is true. Saved {A, A} and grid {A, B} return false.
        /// </summary>
        private bool IsSelectedTypeChanged()
        {
            List<string> selectedTypes = GetSelectedType();

            if (selectedTypes.Count != _objectData.SelectedTypes.Count)
            {
                return true;
            }
            else
            {
                foreach (String type in _objectData.SelectedTypes)
                {
                    if (!selectedTypes.Contains(type))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// While "display all" is on, both radio buttons are disabled. Re-running the click handler
        /// then applies the filter that matches the new state.
        /// </summary>
        private void displayAllcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            displayBlockRadioButton.Enabled = !displayAllcheckBox.Checked;
            displayNonBlockRadioButton.Enabled = !displayAllcheckBox.Checked;
            displayOptionRadioButton_Click(sender, e);
        }

        private void displayNonBlockRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Disables the exclude check box while non-block display is chosen; its filter
            // fragment is left as it was.
            displayAttrBlockCheckBox.Enabled = !displayNonBlockRadioButton.Checked;
        }

        /// <summary>
        /// Flips every table row, hidden ones included. Next follows whether any row ended up
        /// checked, visible or not. Example: A checked and B unchecked become A unchecked and B
        /// checked, so Next is enabled.
        /// </summary>
        private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (RestoreScrollPosForDataGridView restore = new RestoreScrollPosForDataGridView(this.dataGridView))
            {
                this.dataGridView.DataSource = null;
                bool bCheck= false;

                foreach (DataRow row in _objectData.ObjectTable.Rows)
                {
                    row[0] = !((bool)row[0]);
                    if ((bool)row[0])
                        bCheck = true;
                }
                this.dataGridView.DataSource = bindingSource;
                wizardManager.WizardBase.NavigateNext.Enabled = bCheck;
            }
        }
        
        /// <summary>
        /// Clears the preview on every selection change and shows it only when the first selected
        /// row is a block with an image in the map, here keyed by the Object cell.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            this.previewPictureBox.Image = null;
            if (this.dataGridView.SelectedRows.Count == 0)
            {
                return;
            }
            DataGridViewRow rw = this.dataGridView.SelectedRows[0];
            if ((string)rw.Cells["Type"].Value == LocalResources.GetString("Block"))
            {
                Hashtable ht =
                    this.wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.BlockToImageMap;

                string blockName = rw.Cells["Object"].Value.ToString();
                if (ht.ContainsKey(blockName))
                {
                    this.previewPictureBox.Image = ht[blockName] as Image;
                }
            }
            previewPictureBox.Update();
            
        }

        /// <summary>
        /// Runs for every cell that loses focus after editing. Text containing any character from
        /// DxReport.GetInvalidCharsForDispName shows a task dialog owned by the main application
        /// window. Setting e.Cancel then keeps the cell in edit mode until the text is fixed.
        /// </summary>
        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string strValue = e.FormattedValue.ToString();
            if (strValue != null)
            {
                char[] invalidChars = DxReport.GetInvalidCharsForDispName();
                int index = strValue.IndexOfAny(invalidChars);
                if (index != -1)
                {
                    AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(
                        LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"),
                        AcadApp.MainWindow.Handle);
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Escape discards the edit. The handler detaches itself from the editing control, then
        /// CancelEdit restores the old value and EndEdit leaves edit mode.
        /// </summary>
        private void EditingControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                Control ctl = sender as Control;
                if (ctl != null)
                {
                    ctl.PreviewKeyDown -= new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);
                }
                this.dataGridView.CancelEdit();

                // Not sure why we have to explicitly call endedit
                this.dataGridView.EndEdit();
            }
        }
        /// <summary>
        /// Hooks Escape handling into each editing control the grid shows.
        /// </summary>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (this.dataGridView.EditingControl != null)
            {
                this.dataGridView.EditingControl.PreviewKeyDown += new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);
            }
        }

        /// <summary>
        /// Space with several selected rows flips the first selected row and copies its new state
        /// to all of them, then keeps the snapshot. Enter, Up and Down move the selection, so they
        /// take a fresh snapshot.
        /// </summary>
        private void dataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                if (dataGridView.SelectedRows.Count > 1)
                {
                    DataGridViewRow row = this.dataGridView.SelectedRows[0];
                    DataGridViewCheckBoxColumn checkColumn = this.dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;

                    bool bCheck = (bool)(row.Cells[checkColumn.Index].Value);
                    row.Cells[checkColumn.Index].Value = !bCheck;

                    foreach (DataGridViewRow curRow in this.dataGridView.SelectedRows)
                    {
                        DataGridViewCheckBoxCell chkCell = curRow.Cells[checkColumn.Index] as DataGridViewCheckBoxCell;
                        if (DebugUtil.Verify(chkCell != null))
                            chkCell.Value = (bool)row.Cells[checkColumn.Index].Value;
                    }
                    EnableDisableNextButton();
                    this.bUpdateSelectRows = false;
                    UpdateSelection();
                    return;
                }
            }
            else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                this.bUpdateSelectRows = true;
                UpdateSelection();
            }
        }
        
        /// <summary>
        /// Shift+Home extends the selection from row 0 up to the highest selected index; for
        /// example, rows 5 and 7 selected adds rows 0 to 6. Shift+End extends it from the lowest
        /// selected index to the last row; for example, rows 3 and 6 of 10 add rows 3 to 9. Shift
        /// is read with GetKeyState, whose result is negative while the key is down.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if ((GetKeyState(VK_SHIFT)) < 0 && e.KeyCode == System.Windows.Forms.Keys.Home)
            {
                int rowIndex = 0;
                foreach (DataGridViewRow cell in this.dataGridView.SelectedRows)
                {
                    if (cell.Index > rowIndex)
                    {
                        rowIndex = cell.Index;
                    }
                }
                for (int i = 0; i < rowIndex; ++i)
                    this.dataGridView.Rows[i].Selected = true;

                this.bUpdateSelectRows = true;
                UpdateSelection();
            }
            else if ((GetKeyState(VK_SHIFT) < 0) && e.KeyCode == Keys.End)
            {
                int rowIndex = this.dataGridView.Rows.Count - 1;
                foreach (DataGridViewRow cell in this.dataGridView.SelectedRows)
                {
                    if (cell.Index < rowIndex)
                    {
                        rowIndex = cell.Index;
                    }
                }
                for (int i = rowIndex; i < this.dataGridView.Rows.Count; ++i)
                    this.dataGridView.Rows[i].Selected = true;

                this.bUpdateSelectRows = true;
                UpdateSelection();
            }
        }

        [DllImport("user32.dll")]
        static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// Win32 virtual-key code for Shift, passed to GetKeyState.
        /// </summary>
        const int VK_SHIFT = 0x10;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectPanel));
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridView = new Autodesk.AutoCAD.Windows.AutomationDataGridView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unCheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editDisplayNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ObjectGroupBox = new System.Windows.Forms.GroupBox();
            this.DisplayOptionGroupBox = new System.Windows.Forms.GroupBox();
            this.displayAllcheckBox = new System.Windows.Forms.CheckBox();
            this.displayUsedCheckBox = new System.Windows.Forms.CheckBox();
            this.displayAttrBlockCheckBox = new System.Windows.Forms.CheckBox();
            this.displayNonBlockRadioButton = new System.Windows.Forms.RadioButton();
            this.displayBlockRadioButton = new System.Windows.Forms.RadioButton();
            this.previewGroupBox = new System.Windows.Forms.GroupBox();
            this.previewPictureBox = new System.Windows.Forms.PictureBox();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.ObjectGroupBox.SuspendLayout();
            this.DisplayOptionGroupBox.SuspendLayout();
            this.previewGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellClick);
            this.dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentDoubleClick);
            this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseUp);
            this.dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            this.dataGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyUp);
            this.dataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseUp);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.unCheckAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.invertSelectionToolStripMenuItem,
            this.editDisplayNameToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // checkAllToolStripMenuItem
            // 
            this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
            resources.ApplyResources(this.checkAllToolStripMenuItem, "checkAllToolStripMenuItem");
            this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
            // 
            // unCheckAllToolStripMenuItem
            // 
            this.unCheckAllToolStripMenuItem.Name = "unCheckAllToolStripMenuItem";
            resources.ApplyResources(this.unCheckAllToolStripMenuItem, "unCheckAllToolStripMenuItem");
            this.unCheckAllToolStripMenuItem.Click += new System.EventHandler(this.unCheckAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // invertSelectionToolStripMenuItem
            // 
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // editDisplayNameToolStripMenuItem
            // 
            this.editDisplayNameToolStripMenuItem.Name = "editDisplayNameToolStripMenuItem";
            resources.ApplyResources(this.editDisplayNameToolStripMenuItem, "editDisplayNameToolStripMenuItem");
            this.editDisplayNameToolStripMenuItem.Click += new System.EventHandler(this.displayToolStripMenuItem_Click);
            // 
            // ObjectGroupBox
            // 
            resources.ApplyResources(this.ObjectGroupBox, "ObjectGroupBox");
            this.ObjectGroupBox.Controls.Add(this.dataGridView);
            this.ObjectGroupBox.Name = "ObjectGroupBox";
            this.ObjectGroupBox.TabStop = false;
            // 
            // DisplayOptionGroupBox
            // 
            resources.ApplyResources(this.DisplayOptionGroupBox, "DisplayOptionGroupBox");
            this.DisplayOptionGroupBox.Controls.Add(this.displayAllcheckBox);
            this.DisplayOptionGroupBox.Controls.Add(this.displayUsedCheckBox);
            this.DisplayOptionGroupBox.Controls.Add(this.displayAttrBlockCheckBox);
            this.DisplayOptionGroupBox.Controls.Add(this.displayNonBlockRadioButton);
            this.DisplayOptionGroupBox.Controls.Add(this.displayBlockRadioButton);
            this.DisplayOptionGroupBox.Name = "DisplayOptionGroupBox";
            this.DisplayOptionGroupBox.TabStop = false;
            // 
            // displayAllcheckBox
            // 
            resources.ApplyResources(this.displayAllcheckBox, "displayAllcheckBox");
            this.displayAllcheckBox.Checked = true;
            this.displayAllcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.displayAllcheckBox.Name = "displayAllcheckBox";
            this.displayAllcheckBox.UseVisualStyleBackColor = true;
            this.displayAllcheckBox.CheckedChanged += new System.EventHandler(this.displayAllcheckBox_CheckedChanged);
            // 
            // displayUsedCheckBox
            // 
            resources.ApplyResources(this.displayUsedCheckBox, "displayUsedCheckBox");
            this.displayUsedCheckBox.Name = "displayUsedCheckBox";
            this.displayUsedCheckBox.UseVisualStyleBackColor = true;
            this.displayUsedCheckBox.CheckedChanged += new System.EventHandler(this.displayUsedCheckBox_CheckedChanged);
            // 
            // displayAttrBlockCheckBox
            // 
            resources.ApplyResources(this.displayAttrBlockCheckBox, "displayAttrBlockCheckBox");
            this.displayAttrBlockCheckBox.Name = "displayAttrBlockCheckBox";
            this.displayAttrBlockCheckBox.UseVisualStyleBackColor = true;
            this.displayAttrBlockCheckBox.CheckedChanged += new System.EventHandler(this.excludeNonAttrBlockCheckBox_CheckedChanged);
            // 
            // displayNonBlockRadioButton
            // 
            resources.ApplyResources(this.displayNonBlockRadioButton, "displayNonBlockRadioButton");
            this.displayNonBlockRadioButton.Name = "displayNonBlockRadioButton";
            this.displayNonBlockRadioButton.UseVisualStyleBackColor = true;
            this.displayNonBlockRadioButton.Click += new System.EventHandler(this.displayOptionRadioButton_Click);
            this.displayNonBlockRadioButton.CheckedChanged += new System.EventHandler(this.displayNonBlockRadioButton_CheckedChanged);
            // 
            // displayBlockRadioButton
            // 
            resources.ApplyResources(this.displayBlockRadioButton, "displayBlockRadioButton");
            this.displayBlockRadioButton.Checked = true;
            this.displayBlockRadioButton.Name = "displayBlockRadioButton";
            this.displayBlockRadioButton.TabStop = true;
            this.displayBlockRadioButton.UseVisualStyleBackColor = true;
            this.displayBlockRadioButton.Click += new System.EventHandler(this.displayOptionRadioButton_Click);
            // 
            // previewGroupBox
            // 
            resources.ApplyResources(this.previewGroupBox, "previewGroupBox");
            this.previewGroupBox.Controls.Add(this.previewPictureBox);
            this.previewGroupBox.Name = "previewGroupBox";
            this.previewGroupBox.TabStop = false;
            // 
            // previewPictureBox
            // 
            resources.ApplyResources(this.previewPictureBox, "previewPictureBox");
            this.previewPictureBox.Name = "previewPictureBox";
            this.previewPictureBox.TabStop = false;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Circle");
            this.imageList.Images.SetKeyName(1, "Block");
            this.imageList.Images.SetKeyName(2, "Line");
            // 
            // SelectObjectPanel
            // 
            this.Controls.Add(this.DisplayOptionGroupBox);
            this.Controls.Add(this.previewGroupBox);
            this.Controls.Add(this.ObjectGroupBox);
            this.Controls.Add(this.label1);
            this.Name = "SelectObjectPanel";
            resources.ApplyResources(this, "$this");
            this.EnableDefaultAutoScale(System.Windows.Forms.AutoScaleMode.Dpi);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ObjectGroupBox.ResumeLayout(false);
            this.DisplayOptionGroupBox.ResumeLayout(false);
            this.DisplayOptionGroupBox.PerformLayout();
            this.previewGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Owns the context menu and image list created in InitializeComponent; Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
    }
}
