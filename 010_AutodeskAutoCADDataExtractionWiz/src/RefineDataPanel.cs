/*
 * Hosts the wizard step where the extracted report table is refined in a grid. Columns can be
 * renamed, hidden, reordered, filtered, sorted, formatted, given footers or formula columns, and
 * linked to external data. Each action goes through the TableLook held in the shared
 * RefinePanelData, and the grid is then re-synced from it. DoDataExchange binds the grid to
 * TableLook.ReportView, and RefreshGrid copies names, order, visibility and header icons back onto
 * the grid columns. A column is known by its DataPropertyName, which holds its GlobalName, and by
 * its display position, which is used directly as a TableLook index. Context-menu handlers act on
 * the column captured at CellMouseDown, so that event must fire before the menu opens.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.Text;
    using System.Data;
    using Internal;
    using Autodesk.AutoCAD.DataExtraction;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Windows;
    using Autodesk.Windows.Forms;

    /// <summary>
    /// InitPanel and BackPanel bind the grid, and TryNext and TryPrevious unbind it, so the grid
    /// holds data only while this step is active.
    /// </summary>
    public class RefineDataPanel : WizardPanelWithNavigation
    {
        #region Initilization
        /// <summary>
        /// InitializeComponent must run first, because InitializeView assigns the grid's data
        /// source and the image scaling calls need the created controls.
        /// </summary>
        public RefineDataPanel(WizardManager wManager, string name, string previous, string next, bool finish)
           : base(wManager, name, previous, next, finish)
        {
            InitializeComponent();
            imageList.EnableAutoScale(this);
            this.linkButton.EnableAutoScaleImage(this);
            this.previewButton.EnableAutoScaleImage(this);
            this.sortButton.EnableAutoScaleImage(this);
            InitializeView();
        }

        private void InitializeView()
        {
            // The panel keeps a reference to the wizard's shared RefinePanelData, so edits made
            // through TableLook stay in the wizard data after the panel is left.
            m_refineData = this.wizardManager.DataExtractionManager.WizardData.RefinePanelData;
            // The binding source starts empty; DoDataExchange attaches TableLook.ReportView to it
            // later.
            m_bindingSource = new BindingSource();
            // Set the table as the binding source table
            this.dataGridView.DataSource = m_bindingSource;
            SetAutoGenerateCols(true);
            // Maps each header-icon key to an imageList key, and AddImageForCol looks icons up
            // through this map. The three .ico names match entries registered on imageList in
            // InitializeComponent.
            m_NameToImage[m_strImageNameFilter] = "DE_filter_column.ico";
            m_NameToImage[m_strImageNameExternal] = "DE_external_data_column.ico";
            m_NameToImage[m_strImageNameFormula] = "DE_formula_column.ico";
        }
        #endregion

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The base control scales first, then the same factor is passed on to OnScaleControl.
            base.ScaleControl(factor, specified);
            this.OnScaleControl(factor);
        }

        #region Events
        // Initially set the save button
        public void Panel5RefineData_Load(object sender, System.EventArgs e)
        {
            // Copies the aggregate mode into the checkbox. If this changes its state,
            // groupCheckBox_CheckedChanged runs and applies the same mode to TableLook again.
            this.groupCheckBox.Checked = m_refineData.TableLook.InAggregateMode;
        }

        // Temporarily save the selected row and column index
        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Both position pairs start from the clicked cell. The WhenMouseDown pair is read by
            // the context-menu and column handlers, while the ForDisableFooter pair is later moved
            // by CellEnter and KeyDown. A header click gives row -1.
            m_rowIndexForDisableFooter = m_rowIndexWhenMouseDown = e.RowIndex;
            m_columnIndexForDisableFooter = m_columnIndexWhenMouseDown = e.ColumnIndex;
            // Column -1 is the row-header area, so the display position is captured only for a
            // real column. dataGridView_ColumnDisplayIndexChanged compares it with the dropped
            // column's new position.
            if (m_columnIndexWhenMouseDown >= 0)
            {
                m_colAbsoluteIdxWhenMouseDown = GetColumnAbsoluteIdx(dataGridView.Columns[e.ColumnIndex]);
            }
        }

        // Recover hidden column in batch
        private void showHiddenItemMenuItem_Click(object sender, EventArgs e)
        {
            // Each dynamic item carries the hidden column's GlobalName in Name, as set in
            // contextMenuStrip_Opening, so an item without a name is ignored.
            if (!(sender is ToolStripMenuItem))
            {
                return;
            }
            ToolStripMenuItem toSender = sender as ToolStripMenuItem;
            string dispName = toSender.Name;
            if ((dispName == null) || ("" == dispName))
            {
                return;
            }

            m_refineData.TableLook.ShowColumn(dispName);
            // Restoring the object-name or count column also re-checks its checkbox and menu item
            // so they agree with TableLook. The checkbox change fires ShowHideNameColumn or
            // ShowHideCountColumn, which shows the same column again.
            if ("AcDxObjectTypeName" == toSender.Name)
            {
                showNameCheckBox.Checked = true;
                showNameMenuItem.Checked = true;
            }
            else if ("AcDxCount" == toSender.Name)
            {
                showCountCheckBox.Checked = true;
                showCountMenuItem.Checked = true;
            }

            // The restored column's entry is removed at once; the whole dynamic list is rebuilt on
            // the next menu open anyway.
            this.showHiddenMenuItem.DropDownItems.Remove(toSender);
           
            // Grid visibility is re-derived from TableLook for every column, not just for the
            // restored one.
            foreach (DataGridViewColumn col in this.dataGridView.Columns)
            {
                if (m_refineData.TableLook.IsColumnVisible(col.DataPropertyName))
                {
                    col.Visible = true;
                }
                else
                {
                    col.Visible = false;
                }
            }
        }

        /// <summary>
        /// Comparison for List.Sort. A null item sorts after a non-null one; otherwise items are
        /// ordered by DisplayName in reverse, because col2 is compared against col1. Names 'A',
        /// 'C', 'B' sort to 'C', 'B', 'A', and since contextMenuStrip_Opening inserts each item at
        /// position 0, the menu then reads 'A', 'B', 'C'.
        /// </summary>
        private static int CompareByAlphah(IDxColumn2 col1, IDxColumn2 col2)
        {
            if (col1 == null)
            {
                if (col2 == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (col2 == null)
            {
                return -1;
            }
            int comp;
            comp = col2.DisplayName.CompareTo(col1.DisplayName);
            if (comp != 0)
            {
                return (comp);
            }

            return (col2.DisplayName.CompareTo(col1.DisplayName));
        }

        // Add menu items for recovering hidden column
        private void contextMenuStrip_Opening(object sender,  System.ComponentModel.CancelEventArgs e)
        {
            // Nothing is prepared when the last mouse-down was outside any column, for example on
            // the row-header area.
            if (m_columnIndexWhenMouseDown < 0)
            {
                return;
            }
            // Commits any open header rename before the menu's target column is read.
            ColHeaderEdit_LostFocus(null, null);
            // Hit-tests the current cursor position in grid coordinates, and the menu is cancelled
            // when it was opened anywhere but over a column.
            Point pt = Control.MousePosition;
            pt = new Point(pt.X, pt.Y);
            pt = this.dataGridView.PointToClient(pt);
            DataGridView.HitTestInfo info = this.dataGridView.HitTest(pt.X, pt.Y);
            if (info.ColumnIndex < 0 || m_columnIndexWhenMouseDown < 0)
            {
                e.Cancel = true;
                return;
            }
            ColHeaderEdit_LostFocus(null, null);
            // The display position of the clicked column (see GetColumnAbsoluteIdx) is used as a
            // TableLook index by every check below.
            int absoluteIdx = GetColumnAbsoluteIdx(this.dataGridView.Columns[m_columnIndexWhenMouseDown]);
            // Hiding is refused for formula columns and when only one column is visible, so the
            // last visible column can't be hidden from this menu.
            this.hideColumnMenuItem.Enabled = !m_refineData.TableLook.IsFormulaCol(absoluteIdx) && (this.dataGridView.Columns.GetColumnCount(DataGridViewElementStates.Visible) > 1);
            this.showHiddenMenuItem.Enabled = m_refineData.TableLook.HasHiddenCols;

            // Adding menu item for each hidden column
            if (this.showHiddenMenuItem.Enabled)
            {
                // remove existing menu items
                int count = this.showHiddenMenuItem.DropDownItems.Count;
                // showHiddenMenuItem ends with the separator and show-all items added in
                // InitializeComponent. Removing count - 2 items from the front drops only the
                // dynamic entries: with 3 hidden-column entries, count is 5 and the loop removes
                // index 0 three times.
                for (int i = 0; i < count - 2; i++)
                {
                    this.showHiddenMenuItem.DropDownItems.RemoveAt(0);
                }

                // The list is sorted in reverse name order and each entry is inserted at index 0,
                // which leaves the entries in ascending name order above the fixed items.
                List<IDxColumn2> hiddenItems = m_refineData.TableLook.GetHiddenCols();
                hiddenItems.Sort(CompareByAlphah);
                if ((hiddenItems != null) && (hiddenItems.Count != 0))
                {
                    foreach (IDxColumn2 col in hiddenItems)
                    {
                        ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
                        menuItem.Name = col.GlobalName;
                        menuItem.Text = col.DisplayName;
                        // Every dynamic item shares one handler, which reads the column key back
                        // from the item's Name.
                        menuItem.Click += new System.EventHandler(showHiddenItemMenuItem_Click);
                        this.showHiddenMenuItem.DropDownItems.Insert(0, menuItem);
                    }
                }
            }

            this.removeFormulaMenuItem.Enabled = m_refineData.TableLook.IsFormulaCol(absoluteIdx);
            this.editFormulaColumnToolStripMenuItem.Enabled = m_refineData.TableLook.IsFormulaCol(absoluteIdx);
            // Whether a footer can be calculated is judged from the raw data column, found by the
            // TableLook column's GlobalName.
            Type datatype = m_refineData.TableLook.RawReportData.Columns[m_refineData.TableLook[absoluteIdx].GlobalName].DataType;
            // A column holds at most one footer. Insert Footer is offered only while none is set
            // and the data type can be calculated, and the sub-items follow the parent's enabled
            // state.
            this.InsertFooterMenuItem.Enabled = ((m_refineData.TableLook[absoluteIdx].SubTotalMode == DxSubTotalMode.NoTotal)
                && m_refineData.TableLook.CanCalculate(datatype));
            foreach (ToolStripMenuItem footeritem in this.InsertFooterMenuItem.DropDownItems)
            {
                footeritem.Enabled = this.InsertFooterMenuItem.Enabled;
            }
            this.removeFooterMenuItem.Enabled = m_refineData.TableLook[absoluteIdx].SubTotalMode != DxSubTotalMode.NoTotal;
            this.resetFilterMenuItem.Enabled = m_refineData.TableLook[absoluteIdx].Filter.Length > 0;
            this.resetAllFilterMenuItem.Enabled = m_refineData.TableLook.HasFilters();
            // Select combine mode menu
            if (m_refineData.TableLook[absoluteIdx].CombineMode == DxCombineMode.Separate)
            {
                // Syncs the combine sub-menu to the column's stored mode through CheckMenuItem;
                // any mode other than Separate or Sum throws.
                CheckMenuItem(this.toolStripCombineSep);
            }
            else if (m_refineData.TableLook[absoluteIdx].CombineMode == DxCombineMode.Sum)
            {
                CheckMenuItem(this.toolStripCombineSum);
            }
            else
            {
                throw new Exception();
            }
            // Combine options apply only while identical rows are grouped and TableLook allows
            // summing this column.
            this.toolStripMenuItemCombine.Enabled = m_refineData.TableLook.CanCombineSum(absoluteIdx) && this.groupCheckBox.Checked;
        }

        private void insertFormulaColumnMenuItem_Click(object sender, EventArgs e)
        {
            // display dialog box for inputing the equation
            InsertFormulaDialog formulaBox = new InsertFormulaDialog(m_refineData.TableLook, this.dataGridView, m_columnIndexWhenMouseDown);
            // A Yes result means the dialog accepted a new column name and equation. The column is
            // inserted after the clicked one, and RefreshGrid then re-applies names, order and
            // icons with the extra column in place.
            if (DialogResult.Yes == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, formulaBox, false))
            {
                // valid column name
                InsertFormulaColumn(m_columnIndexWhenMouseDown, formulaBox.NewColumnName, formulaBox.Equation, formulaBox.DisplayedEquation);
                RefreshGrid();
            }
        }

        private void filterOptionsMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog receives the header text, the column key (DataPropertyName), the value
            // type and the column's distinct cell values from all grid rows, in first-seen order.
            string columnName = this.dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderText;
            string dispName = this.dataGridView.Columns[m_columnIndexWhenMouseDown].DataPropertyName;
            Type datatype = this.dataGridView.Columns[m_columnIndexWhenMouseDown].ValueType;
            List<object> list = new List<object>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                if (!(list.Contains(row.Cells[m_columnIndexWhenMouseDown].Value)))
                {
                    list.Add(row.Cells[m_columnIndexWhenMouseDown].Value);
                }
            }
            // add filter to the column to filter
            FilterOptionsDialog filterDlg = new FilterOptionsDialog(m_refineData.TableLook, columnName, dispName, datatype, list);
            if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, filterDlg, false))
            {
                int absoluteIdx = GetColumnAbsoluteIdx(this.dataGridView.Columns[m_columnIndexWhenMouseDown]);

                // An empty filter from the dialog means "clear". If the column had a filter,
                // resetFilterMenuItem_Click removes it and its header icon, relying on the same
                // m_columnIndexWhenMouseDown.
                if ((filterDlg.Filter == null) || (filterDlg.Filter == String.Empty))
                {
                    string originalFilter = m_refineData.TableLook[absoluteIdx].Filter;
                    if ((originalFilter != null) && (originalFilter != String.Empty))
                    {
                        resetFilterMenuItem_Click(null, null);
                    }
                }
                else
                {
                    // AddFilter reports whether the filter was accepted. Only then is the grid
                    // redrawn and the filter icon added, with the header text reset to the
                    // column's display name.
                    if (m_refineData.TableLook.AddFilter(absoluteIdx, filterDlg.Filter))
                    {
                        // if filter is valid, update columns displays.
                        this.dataGridView.Refresh();
                        AddImageForCol(this.dataGridView.Columns[m_columnIndexWhenMouseDown],
                            m_strImageNameFilter,
                            m_refineData.TableLook[absoluteIdx].DisplayName);
                    }
                }
            }
        }


        //sort the table on the sort column
        private void sortButton_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            // The dialog starts from the current SortSpecification and is offered only the
            // displayed columns, by global name and by display name.
            SortColumnsDialog sortDlg = new SortColumnsDialog(
                m_refineData.TableLook.SortSpecification,
                m_refineData.TableLook.GetDisplayingFieldsGlobalName(),
                m_refineData.TableLook.GetDisplayingFieldsDispName());
            if(DialogResult.OK ==
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, sortDlg, false))
            {
                // The new specification is stored even when it is empty. MultiSorted is true only
                // for a non-empty one, so an empty dialog result turns multi-column sorting off.
                m_refineData.TableLook.SortSpecification = sortDlg.Sort;
                // verify if it need to do sort or not
                if (sortDlg.Sort != null && sortDlg.Sort.Length > 0)
                {
                    m_refineData.TableLook.MultiSorted= true;
                }
                else
                {
                    m_refineData.TableLook.MultiSorted= false;
                }
            }
        }

        private void sortOptionMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the same sort dialog as the sort button.
            sortButton_Click(null, null);
        }

        /// <summary>
        /// The column's display position is read while it is still visible, although
        /// GetColumnAbsoluteIdx counts hidden columns too. The grid column is then hidden, and
        /// TableLook records the state that RefreshGrid and the show-hidden menu read back.
        /// </summary>
        private void hideColumnMenuItem_Click(object sender, EventArgs e)
        {
            /// ReportView will also hide the corresponding colunms in RawReportData and update the ReportView for displaying.
            int absoluteIdx = GetColumnAbsoluteIdx(this.dataGridView.Columns[m_columnIndexWhenMouseDown]);

            // The only way to hide a column is by setting it's Visible property to false so that it cannot be shown to the user
            dataGridView.Columns[m_columnIndexWhenMouseDown].Visible = false;
            m_refineData.TableLook.HideColumn(absoluteIdx);

            // Hiding the count or object-name column from the menu also unchecks its checkbox and
            // menu item. The checkbox change runs ShowHideCountColumn or ShowHideNameColumn, which
            // hides the same column through TableLook again.
            if (absoluteIdx == m_refineData.TableLook.GetCountColIndex())
            {
                showCountMenuItem.Checked = false;
                showCountCheckBox.Checked = false;
            }

            if (absoluteIdx == m_refineData.TableLook.GetNameColIndex())
            {
                showNameMenuItem.Checked = false;
                showNameCheckBox.Checked = false;
            }
        }

        private void showAllMenuItem_Click(object sender, EventArgs e)
        {
            // Grid columns are unhidden by reading TableLook's Hidden flag before ShowAllCols is
            // called. Columns marked only HiddenByLink are not touched by this loop.
            foreach (DataGridViewColumn col in this.dataGridView.Columns)
            {
                int absoluteIdx = m_refineData.TableLook.IndexOf(col.DataPropertyName);
                if ((m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.Hidden) != 0)
                {
                    // The Visible property must be set programmatically to restore visibility for this column
                    col.Visible = true;
                }
            }

            m_refineData.TableLook.ShowAllCols();
            // All four show/hide controls end up checked. A checkbox that changes fires its
            // CheckedChanged handler, which shows that column again through TableLook.
            showCountMenuItem.Checked = true;
            showCountCheckBox.Checked = true;
            showNameMenuItem.Checked = true;
            showNameCheckBox.Checked = true;
        }

        /// <summary>
        /// Comparison for a descending sort: it returns 1 when a &lt; b, so larger values come
        /// first. For example, [1, 4, 2] sorts to [4, 2, 1].
        /// </summary>
        private int LessThan(int a, int b)
        {
            if (a < b)
            {
                return 1;
            }
            if (a == b)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Removes grid columns whose key TableLook no longer knows, such as a formula column that
        /// was just removed.
        /// </summary>
        private void ClearUnuseCols()
        {
            // Removing columns shifts display indexes. The flag stops
            // dataGridView_ColumnDisplayIndexChanged from pushing a half-updated order into
            // TableLook.
            m_bDisableIdxChangedEvent = true;
            List<int> badIdxs = new List<int>();
            foreach (DataGridViewColumn col in this.dataGridView.Columns)
            {
                int absoluteIdx = m_refineData.TableLook.IndexOf(col.DataPropertyName);
                if (absoluteIdx < 0)
                {
                    badIdxs.Add(col.Index);
                }
            }
            // Indexes are removed from highest to lowest, so each removal leaves the smaller
            // indexes still valid. Removing index 1 first from [1, 2, 4] would move the column at
            // 4 to position 3.
            badIdxs.Sort(LessThan);
            foreach (int badIdx in badIdxs)
            {
                this.dataGridView.Columns.RemoveAt(badIdx);
            }
            m_bDisableIdxChangedEvent = false;
        }

        private void removeFormulaMenuItem_Click(object sender, EventArgs e)
        {
            int absoluteIdx = GetColumnAbsoluteIdx(this.dataGridView.Columns[m_columnIndexWhenMouseDown]);

            // editing a formula column
            if ((m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.FormulaCol) == 0)
            {
                // Only formula columns may be removed. The menu item is disabled for other columns
                // in contextMenuStrip_Opening, and reaching here with one of them throws
                // InvalidOperationException.
                throw new System.InvalidOperationException();
            }

            // TableLook drops the column first. ClearUnuseCols then removes the grid column whose
            // key vanished, and RefreshGrid realigns the remaining columns.
            m_refineData.TableLook.RemoveFormulaCol(absoluteIdx);
            ClearUnuseCols();
            this.RefreshGrid();
        }

        private void previewButton_Click(object sender, System.EventArgs e)
        {
           FullDxPreviewDialog dlg = new FullDxPreviewDialog();

           // The preview shows the same table that TryNext stores and that the copy command puts
           // on the clipboard.
           DataTable dt = m_refineData.TableLook.CreateAcDbTable();

           dlg.DataGridView.DataSource = dt;
           // Relies on the preview grid generating one column per DataColumn, in the same order.
           // Each header takes the table column's Caption, and sorting by header click is turned
           // off.
           for (int i = 0; i < dt.Columns.Count; ++i)
           {
               DataGridViewColumn col = dlg.DataGridView.Columns[i];
               DataColumn dtCol = dt.Columns[i];

               col.HeaderText = dtCol.Caption;
               col.SortMode = DataGridViewColumnSortMode.NotSortable;
           }

           Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, dlg, false);
        }

        /// <summary>
        /// Sends TableLook the grid's full column order as DataPropertyName keys in display order,
        /// hidden columns included, so TableLook's indexes match GetColumnAbsoluteIdx again.
        /// </summary>
        private void UpdateTableLookColumnPos()
        {
            List<string> listPos = new List<string>();

            // Passing DataGridViewElementStates.None as the filter includes every column, visible
            // or not.
            DataGridViewColumn curCol = this.dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.None);
            while (curCol != null)
            {
                listPos.Add(curCol.DataPropertyName);
                curCol = this.dataGridView.Columns.GetNextColumn(curCol, DataGridViewElementStates.None, DataGridViewElementStates.None);
            }
            m_refineData.TableLook.ChangeColumnPos(listPos);
        }

        private void dataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Programmatic reorders in DoDataExchange, RefreshGrid and ClearUnuseCols raise this
            // flag, so only user drags reach UpdateTableLookColumnPos.
            if (m_bDisableIdxChangedEvent)
            {
                return;
            }
            // it will set the listview to the corresponding order accordingly to all cols after the drageddrapped col
            int columnIndex = m_colAbsoluteIdxWhenMouseDown;
            int movedColIndex = GetColumnAbsoluteIdx(e.Column);
            if (columnIndex != movedColIndex)
            {
                // Column Display Order Changed, Update the TableLook.
                UpdateTableLookColumnPos();
            }
        }

        private void renameColumnMenuItem_Click(object sender, EventArgs e)
        {
            // Starts an in-place rename. A multi-line TextBox is laid over the header cell and
            // prefilled with the current header text. Return, Escape or a loss of focus ends the
            // edit through ColHeaderEdit_LostFocus.
            m_bCancelEdit = false;
            DataGridViewColumn col = this.dataGridView.Columns[this.m_columnIndexWhenMouseDown];
            DataGridViewHeaderCell headerCell = col.HeaderCell;
            // An edit still open on another column is finished before a new editor is created.
            if (m_ColHeaderEdit != null)
            {
                ColHeaderEdit_LostFocus(null,null);
            }

            m_ColHeaderEdit = new TextBox();
            m_ColHeaderEdit.Multiline = true;
            m_ColHeaderEdit.LostFocus += new EventHandler(ColHeaderEdit_LostFocus);
            m_ColHeaderEdit.KeyDown += new KeyEventHandler(ColHeaderEdit_KeyDown);
            this.Controls.Add(m_ColHeaderEdit);
            
            // Using the current col header text as the default text to popup
            m_ColHeaderEdit.Text = (string)col.HeaderCell.Value;
            m_ColHeaderEdit.Focus();

            // Need to convert the DataGridCell coordinates to Dialog coordinates.
            Rectangle rcDataGridCell = this.dataGridView.GetCellDisplayRectangle(col.Index, headerCell.RowIndex, false);
            // The header rectangle is in grid coordinates. It is converted to screen and then to
            // panel coordinates, because the TextBox is a child of the panel, not of the grid.
            rcDataGridCell = RectangleToClient(dataGridView.RectangleToScreen(rcDataGridCell));

            m_ColHeaderEdit.Bounds = rcDataGridCell;
            // BringToFront puts the editor above the grid, which is also a child of the panel.
            m_ColHeaderEdit.BringToFront();
            // Records the column so that LostFocus can apply the new name to it.
            m_EditingCol = col;
        }

        private void ColHeaderEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the edit. Escape sets m_bCancelEdit, so LostFocus discards the text
            // and only closes the editor.
            if (e.KeyData == Keys.Return)
            {
                ColHeaderEdit_LostFocus(null, null);
            }
            else if (e.KeyData == Keys.Escape)
            {
                m_bCancelEdit = true;
                ColHeaderEdit_LostFocus(null, null);
            }
        }
        #region overriding method

        /// <summary>
        /// While a header edit is open, Return and Escape are routed to the editor's key handler
        /// and reported as handled, so base dialog-key processing does not see them.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (m_ColHeaderEdit != null)
            {
                if (keyData == Keys.Return || keyData == Keys.Escape)
                {
                    KeyEventArgs e = new KeyEventArgs(keyData);
                    ColHeaderEdit_KeyDown(null, e);
                    return true;
                }

            }
            return base.ProcessDialogKey(keyData);
        }
        #endregion

        private void ColHeaderEdit_LostFocus(object sender, System.EventArgs e)
        {
            // Showing a task dialog or disposing the TextBox moves focus and raises LostFocus
            // again; this flag makes those nested calls return at once.
            if (m_bEditLostFocusRecursive)
            {
                return;
            }
            // Nothing is done when no edit is open.
            if (m_ColHeaderEdit == null || m_EditingCol == null)
            {
                return;
            }
            // The text is trimmed before comparing, so ' Area ' and 'Area' count as the same name,
            // and an all-space entry becomes empty.
            m_ColHeaderEdit.Text = m_ColHeaderEdit.Text.Trim();
            DataGridViewColumn editingCol = m_EditingCol;
            string colName = editingCol.HeaderCell.Value as String;
            // Validation runs only for a real change that was not cancelled. An unchanged or
            // cancelled edit falls through to closing the editor.
            if (!m_bCancelEdit && m_ColHeaderEdit.Text != colName)
            {
                colName = m_ColHeaderEdit.Text;
                // An empty name is rejected with a task dialog. The editor stays open with focus,
                // and nothing is changed.
                if ((colName == null) || (string.Empty == colName))
                {
                    m_bEditLostFocusRecursive = true;
                    AcadTaskDialogs.ShowInvalidNameEmptyNameTD(LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"), Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                    m_bEditLostFocusRecursive = false;
                    m_ColHeaderEdit.Focus();
                    return;
                }
                // A name containing any character from DxReport.GetInvalidCharsForDispName is
                // rejected the same way.
                char[] InvalidChars = DxReport.GetInvalidCharsForDispName();
                int badIndex = colName.IndexOfAny(InvalidChars);
                if (badIndex != -1)
                {// check bad char
                    m_bEditLostFocusRecursive = true;
                    AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(LocalResources.GetString("InvalidDisplayTDName"),
                                LocalResources.GetString("InvalidTDName"), Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                    m_bEditLostFocusRecursive = false;
                    m_ColHeaderEdit.Focus();
                    return;
                }

                // bNotSplStr is false when the new text equals the localized 'SelectColumn'
                // string. That text is then rejected as a duplicate on the first loop pass, and
                // the dialog names the first column.
                bool bNotSplStr = string.Compare(LocalResources.GetString("SelectColumn"), m_ColHeaderEdit.Text) != 0;

                // Any other column whose header already equals the new text is a duplicate. The
                // compare is case-sensitive, so 'area' and 'Area' can coexist.
                foreach (DataGridViewColumn col in this.dataGridView.Columns)
                {
                    colName = col.HeaderCell.Value as String;
                    if ((editingCol != col && string.Compare(m_ColHeaderEdit.Text, colName) == 0) || (!bNotSplStr))
                    {
                        m_bEditLostFocusRecursive = true;
                        AcadTaskDialogs.ShowDuplicateNameErrorTD(LocalResources.GetString("InvalidDisplayTDName"),
                            colName, Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                        m_bEditLostFocusRecursive = false;
                        m_ColHeaderEdit.Focus();
                        return;
                    }
                }
                // A valid name goes to three places: the header cell, the TableLook column's
                // DisplayName, and the properties panel's PropertyDisplayPair keyed by raw table
                // column name. UpdateDxReport in DoDataExchange receives it from there on a later
                // binding.
                editingCol.HeaderCell.Value = m_ColHeaderEdit.Text;
                int absoluteIdx = GetColumnAbsoluteIdx(editingCol);
                m_refineData.TableLook[absoluteIdx].DisplayName = m_ColHeaderEdit.Text;
                string dxName = m_refineData.TableLook.GetRawTableColNameFromGlobalName(m_refineData.TableLook[absoluteIdx].GlobalName);
                this.wizardManager.DataExtractionManager.WizardData.PropertyPanelData.PropertyDisplayPair[dxName] = m_ColHeaderEdit.Text;
            }

            // The recursion flag is raised around Dispose, because disposing a focused TextBox
            // raises LostFocus.
            if (m_ColHeaderEdit != null)
            {
                m_bEditLostFocusRecursive = true;
                m_ColHeaderEdit.Dispose();
                m_bEditLostFocusRecursive = false;
                m_ColHeaderEdit = null;
                
            }

            m_bCancelEdit = false;
        }

        //Formatting of values
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Column-header cells (row -1) and row-header cells (column -1) are left unchanged.
            if ((e.ColumnIndex < 0) || (e.RowIndex < 0))
            {
                return;
            }
            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[e.ColumnIndex]);
            Autodesk.AutoCAD.DataExtraction.FormatInfo info = m_refineData.TableLook[absoluteIdx].FormatInfo;
            // A null or DBNull cell in a formula column means the equation could not be evaluated,
            // so it shows the localized failure text and tooltip. The one exception stays blank:
            // the cell at the subtotal row's index, in a formula column without a subtotal, when
            // the table has a subtotal row.
            if (m_refineData.TableLook.IsFormulaCol(absoluteIdx))
            {
                if (e.Value == null || e.Value.GetType() == typeof(System.DBNull))
                {
                    if ((m_refineData.TableLook[absoluteIdx].SubTotalMode != DxSubTotalMode.NoTotal) || !m_refineData.TableLook.HasSubTotalRow || m_refineData.TableLook.SubTotalRowIndex != e.RowIndex)
                    {
                        e.Value = LocalResources.GetString("FailEvaluate");
                        dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = LocalResources.GetString("FailEvaluateToolTip");
                    }
                }
            }

            // A non-empty format string sends the value through DxReport.ApplyFormat. If that
            // throws, the exception is swallowed and the unformatted value is shown.
            if (info.Format != null && info.Format != "" && e.Value != null && e.Value.GetType() != typeof(System.DBNull))
            {
                // cell format
                try
                {
                e.Value = DxReport.ApplyFormat(e.Value, info);
                }
                catch (Exception)// inconsistent with data type
                {
                }
            }
        }

        private void linkButton_Click(object sender, EventArgs e)
        {
            // A null MergeSetting from an accepted dialog removes the link; otherwise the new link
            // replaces the previous one.
            ExternalLinkDialog exDlg = new ExternalLinkDialog(m_refineData.TableLook);
            if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, exDlg, false))
            {
                // Auto generation is turned on before rebinding, so grid columns are created for
                // the link's columns.
                SetAutoGenerateCols(true);
                if (exDlg.MergeSetting == null)
                {
                    m_refineData.TableLook.RemovePreviousLink();
                }
                else
                {
                    m_refineData.TableLook.MergeTableRemovePrevious(exDlg.MergeSetting);
                }
                // The grid is bound again to the report with the link's columns (it keeps the view it was given).
                DoDataExchange(false);
                // External columns get the external icon, and it is removed from all other
                // headers.
                UpdateLinkColsDisplay();
            }
        }

        private void showCountMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item toggles its own check and mirrors it to the checkbox. If the checkbox
            // changes, showCountCheckBox_CheckedChanged also calls ShowHideCountColumn.
            showCountMenuItem.Checked = !showCountMenuItem.Checked;
            showCountCheckBox.Checked = showCountMenuItem.Checked;
            this.ShowHideCountColumn();
        }

        private void FooterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DxSubTotalMode mode ;
            // The sender picks the footer mode; a click from any other item does nothing.
            if (sender == sumToolStripMenuItem)
            {
                mode = DxSubTotalMode.Sum;
            }
            else if (sender == maxToolStripMenuItem)
            {
                mode = DxSubTotalMode.Max;
            }
            else if (sender == minToolStripMenuItem)
            {
                mode = DxSubTotalMode.Min;
            }
            else if (sender == averageToolStripMenuItem)
            {
                mode = DxSubTotalMode.Average;
            }
			else
			{
				return;
			}

            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);

            // The footer is stored in TableLook and the grid only redraws.
            // contextMenuStrip_Opening offers Insert Footer only while the column has no footer.
            m_refineData.TableLook.AddFooter(absoluteIdx, mode);
            dataGridView.Refresh();
        }

        private void removeFooterMenuItem_Click(object sender, EventArgs e)
        {
            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);

            m_refineData.TableLook.RemoveFooter(absoluteIdx);
            dataGridView.Refresh();
        }

        private void resetFilterMenuItem_Click(object sender, EventArgs e)
        {

            // Also called from filterOptionsMenuItem_Click with null arguments, which relies on
            // m_columnIndexWhenMouseDown still naming the same column.
            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            m_refineData.TableLook.RemoveFilter(absoluteIdx);
            // The filter is always removed from TableLook. The header icon is removed, and the
            // grid redrawn, only when the header is the multi-image type that AddImageForCol
            // installs.
            if (dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderCell.GetType() != typeof(TextAndMultiImageHeaderCell))
                return;
            TextAndMultiImageHeaderCell hcell = (TextAndMultiImageHeaderCell)dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderCell;
            hcell.RemoveImage(m_strImageNameFilter);
            dataGridView.Refresh();
        }

        private void resetAllFilterMenuItem_Click(object sender, EventArgs e)
        {
            // Clears every filter in TableLook, then drops the filter icon from each header that
            // can carry icons.
            m_refineData.TableLook.ResetAllFilters();
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (col.HeaderCell.GetType() == typeof(TextAndMultiImageHeaderCell))
                {
                    TextAndMultiImageHeaderCell hcell = (TextAndMultiImageHeaderCell)col.HeaderCell;
                    hcell.RemoveImage(m_strImageNameFilter);
                }
            }

            dataGridView.Refresh();
        }

        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Runs after CellMouseDown, so m_columnIndexWhenMouseDown is the clicked header's
            // column. The current sort glyph picks an ascending or a descending sort, and a column
            // with no glyph is not sorted here.
            DataGridViewColumn col = this.dataGridView.Columns[m_columnIndexWhenMouseDown];
            if (SortOrder.Ascending == col.HeaderCell.SortGlyphDirection)
            {
                sortAscendingMenuItem_Click(null, null);
            }
            else if (SortOrder.Descending == col.HeaderCell.SortGlyphDirection)
            {
                sortDescendingMenuItem_Click(null, null);
            }
        }

        private void sortDescendingMenuItem_Click(object sender, EventArgs e)
        {
            //sort the table
            DataGridViewColumn sortcol = this.dataGridView.Columns[m_columnIndexWhenMouseDown];
            // The column key and false (descending) are handed to TableLook, which rebuilds its
            // sort string.
            m_refineData.TableLook.UpdateSortString(sortcol.DataPropertyName, false);
        }

        private void sortAscendingMenuItem_Click(object sender, EventArgs e)
        {
            //sort the table
            DataGridViewColumn sortcol = this.dataGridView.Columns[m_columnIndexWhenMouseDown];
            m_refineData.TableLook.UpdateSortString(sortcol.DataPropertyName,true);
        }

        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            // Copy the MsAcDbTable to clipboard
            DataTable acDbTable = m_refineData.TableLook.CreateAcDbTable();
            // No clipboard text is written when no table could be built.
            if (acDbTable == null)
            {
                return;
            }
            // Builds tab-separated text: captions on the first line, then one line per row, each
            // ended with CRLF. Columns 'Name' and 'Count' with one row 'Door', 3 give
            // "Name\tCount\r\nDoor\t3\r\n".
            StringBuilder sb = new StringBuilder();
            // Adding headers
            int index = 0;
            foreach (DataColumn col in acDbTable.Columns)
            {
                sb.Append(col.Caption);
                // The pre-incremented index adds a tab after every caption except the last.
                if (++index < acDbTable.Columns.Count)
                {
                    sb.Append("\t");
                }
            }
            sb.Append("\r\n");
            // Adding rows
            foreach (DataRow row in acDbTable.Rows)
            {
                index = 0;
                foreach (object item in row.ItemArray)
                {
                    // DBNull cells print as empty strings, and the last item in a row gets no
                    // trailing tab.
                    sb.AppendFormat("{0}{1}", item.ToString(), (++index < row.ItemArray.Length ? "\t" : ""));
                }
                sb.Append("\r\n");
            }
            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(sb.ToString(), true);
        }

        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // cancel validation on the total row
            if (m_refineData.TableLook.HasSubTotalRow && this.m_rowIndexForDisableFooter == this.dataGridView.Rows.Count - 1)
            {
                // Setting Cancel keeps the current cell from being left. This happens while a
                // subtotal row exists and the tracked row is the grid's last row: with 10 rows, a
                // tracked row of 9 cancels, while rows 0 to 8 do not.
                e.Cancel = true;
            }
        }

        private void dataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Keeps the tracked position in step with the current cell, for CellValidating and
            // KeyDown.
            m_rowIndexForDisableFooter = e.RowIndex;
            m_columnIndexForDisableFooter = e.ColumnIndex;
        }

        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            //test if going from second last row, last col tab to last row, first col
            if (this.m_rowIndexForDisableFooter == this.dataGridView.Rows.Count - 2 && this.m_columnIndexForDisableFooter == this.dataGridView.Columns.Count - 1 && e.KeyData == Keys.Tab)
            {
                // A Tab from the last column of the second-to-last row moves the tracked position
                // ahead to the first cell of the last row. With 10 rows and 4 columns, row 8
                // column 3 becomes row 9 column 0, which a later CellValidating treats as the last
                // row.
                this.m_rowIndexForDisableFooter++;
                this.m_columnIndexForDisableFooter = 0;
            }
        }

        /// Determin if it needs to combine rows.
        private void groupCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checked groups identical rows through TableLook, and unchecked undoes it.
            // contextMenuStrip_Opening enables the combine menu only while this box is checked.
            if (groupCheckBox.Checked)
            {
                m_refineData.TableLook.AggregateIdenticalRows();
            }
            else
            {
                m_refineData.TableLook.UnAggregateIdenticalRows();
            }
        }

        private void setDataFormatMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the host's data-type dialog with the column's current data type and format,
            // starting from Unitless. The chosen data type, unit and format come back through the
            // out parameters.
            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            DataType dt;
            UnitType ut;
            string str = String.Empty;
            DialogResult result = Autodesk.AutoCAD.Internal.Utils.InvokeDataTypeDialog(
                m_refineData.TableLook[absoluteIdx].FormatInfo.DataType,
                UnitType.Unitless,
                m_refineData.TableLook[absoluteIdx].FormatInfo.Format,
                null, // do not disable any DataYpe option
                0,
                Form.ActiveForm,
                LocalResources.GetString("SetCellFormat"),
                "TableCellFormatDialog",
                out dt,
                out ut,
                out str);
            if (result == DialogResult.OK)
            {
                DataExtraction.FormatInfo fi;
                fi.DataType = dt;
                fi.UnitType = ut;
                fi.Format = str;

                // When the chosen data type equals the column's original one, the original unit
                // type replaces the dialog's unit; a changed data type keeps the dialog's unit.
                if (fi.DataType == m_refineData.TableLook[absoluteIdx].OriginalFormatInfo.DataType)
                {
                    fi.UnitType = m_refineData.TableLook[absoluteIdx].OriginalFormatInfo.UnitType;
                }

                m_refineData.TableLook[absoluteIdx].FormatInfo = fi;

                // The view is re-sorted after the format change. The grid only redraws, and the
                // new format is applied cell by cell in dataGridView_CellFormatting.
                m_refineData.TableLook.ReportView.Resort();

                // Need to re-format the column data if new format is applied
                // defered to formatting
                dataGridView.Refresh();
            }
        }

        private void showNameCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox and the menu item mirror each other, and the column follows them.
            showNameMenuItem.Checked = showNameCheckBox.Checked;
            ShowHideNameColumn();
        }

        private void showNameMenuItem_Click(object sender, EventArgs e)
        {
            // Setting the checkbox here can fire showNameCheckBox_CheckedChanged, which also calls
            // ShowHideNameColumn.
            showNameMenuItem.Checked = !showNameMenuItem.Checked;
            showNameCheckBox.Checked = showNameMenuItem.Checked;
            ShowHideNameColumn();
        }

        private void showCountCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            showCountMenuItem.Checked = showCountCheckBox.Checked;
            ShowHideCountColumn();
        }

        private void editFormulaColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int absoluteIdx = GetColumnAbsoluteIdx(this.dataGridView.Columns[m_columnIndexWhenMouseDown]);

            // editing a formula column
            if ((m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.FormulaCol) == 0)
            {
                // Editing is allowed only for formula columns. The menu item is disabled for any
                // other column, and reaching here with one throws.
                throw new System.InvalidOperationException();
            }
            // The dialog is seeded with the current name and displayed formula. On Yes, TableLook
            // updates the column in place, and RefreshGrid re-applies header names and icons.
            DxColumn2 col = m_refineData.TableLook[absoluteIdx] as DxColumn2;
            // display dialog box for inputing the equation
            InsertFormulaDialog formulaBox = new InsertFormulaDialog(m_refineData.TableLook,
                this.dataGridView,
                m_columnIndexWhenMouseDown,
                col.DisplayName,
                col.DisplayedFormula);
            if (DialogResult.Yes == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.ParentForm, formulaBox, false))
            {
                // valid column name
                m_refineData.TableLook.EditFormulaCol(absoluteIdx, formulaBox.NewColumnName, formulaBox.Equation, formulaBox.DisplayedEquation);
                this.RefreshGrid();
            }
        }

        private void CheckMenuItem(ToolStripMenuItem item)
        {
            DxCombineMode mode;
            // Maps the item to a combine mode; any other item throws.
            if(item == this.toolStripCombineSep)
            {
                mode = DxCombineMode.Separate;
            }
            else if(item == this.toolStripCombineSum)
            {
                mode = DxCombineMode.Sum;
            }
            else
            {
                throw new InvalidOperationException();
            }

            // The two items act as a radio pair, and only Separate starts checked, so flipping
            // both moves the check to the given item. An item that is already checked changes
            // nothing, including the column's mode.
            if (!item.Checked)
            {
                this.toolStripCombineSep.Checked = !this.toolStripCombineSep.Checked;
                this.toolStripCombineSum.Checked = !this.toolStripCombineSum.Checked;
                // The column is found in TableLook by its key rather than by display position.
                string colDataKey = this.dataGridView.Columns[m_columnIndexWhenMouseDown].DataPropertyName;
                int idx = m_refineData.TableLook.IndexOf(colDataKey);
                m_refineData.TableLook[idx].CombineMode = mode;
            }
        }

        private void toolStripCombineSep_Click(object sender, EventArgs e)
        {
            CheckMenuItem(this.toolStripCombineSep);
        }

        private void toolStripCombineSum_Click(object sender, EventArgs e)
        {
            CheckMenuItem(this.toolStripCombineSum);
        }
        #endregion

        #region override properties
        /// <summary>
        /// Next is enabled unconditionally on this step.
        /// </summary>
        public override Boolean EnableNavigateNext
        {
            get
            {
                return true;
            }
        }
        #endregion

        private void InsertFormulaColumn(int columnIndex, string colName, string equation, string displayedEquation)
        {
            // Auto generation is off while a column is added by hand, and it is turned back on at
            // the end for later rebinding.
            SetAutoGenerateCols(false);

            // TextAndImageColumn gives the new column a header that can show the formula icon.
            DataGridViewTextBoxColumn col = new TextAndImageColumn();
            col.Resizable = DataGridViewTriState.True;
            col.Name = colName;

            int absoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[columnIndex]);
            // The formula column goes right after the clicked one in TableLook: clicking the
            // column at position 2 puts the formula at index 3. Its GlobalName then becomes the
            // grid column's key, so the other handlers can find it.
            m_refineData.TableLook.InsertFormulaCol(absoluteIdx + 1, colName, equation, displayedEquation);

            // This unique name serves as the data property for the report view.
            // This is the unique identifier.
            string uniqueDataKey = m_refineData.TableLook[absoluteIdx + 1].GlobalName;
            col.DataPropertyName = uniqueDataKey;

            col.ScaleColumnWidth(this);
            // The grid column is inserted one past the clicked column's display index, next to its
            // TableLook position.
            dataGridView.Columns.Insert(dataGridView.Columns[columnIndex].DisplayIndex + 1, col);

            // The header is replaced before AddImageForCol, which sets the formula icon and the
            // header text.
            col.HeaderCell = new TextAndMultiImageHeaderCell();

            AddImageForCol(col, m_strImageNameFormula, colName);

            SetAutoGenerateCols(true);
        }

        private int GetColumnAbsoluteIdx(DataGridViewColumn col)
        {
            // Walks columns in display order, hidden ones included, counting until the given
            // column is reached. With display order C, A, B, column A gives 1, and a column not in
            // the grid gives -1. TableLook is indexed with this value, which is why
            // UpdateTableLookColumnPos and RefreshGrid keep both orders the same.
            DataGridViewColumn curCol = this.dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.None);
            int index = 0;
            while (curCol != null && (curCol != col))
            {
                ++index;
                curCol = this.dataGridView.Columns.GetNextColumn(curCol, DataGridViewElementStates.None, DataGridViewElementStates.None);
            }
            if (curCol == null)
            {
                index = -1;
            }
            return index;
        }

        private void UpdateLinkColsDisplay()
        {
            // Walks grid columns in display order alongside TableLook indexes 0, 1, 2 and so on,
            // so the n-th displayed column is taken to be TableLook column n. Each header gets its
            // display name; external columns gain the external icon, and the rest lose it.
            DataGridViewColumn curCol = this.dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.None);
            int index = 0;
            while (curCol != null)
            {
                IDxColumn2 col = m_refineData.TableLook[index];
                curCol.HeaderText = col.DisplayName;
                if (m_refineData.TableLook.IsExternalCol(index))
                {
                    // The header's current value, which is the display name just assigned, becomes
                    // the icon header text.
                    object obj = curCol.HeaderCell.Value;

                    AddImageForCol(curCol, m_strImageNameExternal, obj.ToString());
                }
                else
                {
                    if (curCol.HeaderCell.GetType() == typeof(TextAndMultiImageHeaderCell))
                    {
                        TextAndMultiImageHeaderCell hcell = (TextAndMultiImageHeaderCell)curCol.HeaderCell;
                        hcell.RemoveImage(m_strImageNameExternal);
                    }
                }
                curCol = this.dataGridView.Columns.GetNextColumn(curCol, DataGridViewElementStates.None, DataGridViewElementStates.None);
                ++index;
            }
        }

        private void ShowHideCountColumn()
        {
            // A negative index means the report has no count column, and nothing happens.
            // Otherwise the grid column whose key equals its GlobalName is shown or hidden to
            // match the menu item, and TableLook is told the same.
            int index = m_refineData.TableLook.GetCountColIndex();
            if (index < 0)
            {
                return;
            }

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                // The compare is case-sensitive, and the first matching column ends the search.
                if (string.Compare(col.DataPropertyName, m_refineData.TableLook[index].GlobalName, false) == 0)
                {
                    bool bVisible = showCountMenuItem.Checked;
                    col.Visible = bVisible;
                    if (!bVisible)
                    {
                        m_refineData.TableLook.HideColumn(index);
                    }
                    else
                    {
                        m_refineData.TableLook.ShowColumn(index);
                    }

                    break;
                }
            }
        }

        private void ShowHideNameColumn()
        {
            // Same steps as ShowHideCountColumn, applied to the object-name column and its menu
            // item.
            int absoluteIdx = m_refineData.TableLook.GetNameColIndex();
            if (absoluteIdx < 0)
            {
                return;
            }

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (string.Compare(col.DataPropertyName, m_refineData.TableLook[absoluteIdx].GlobalName, false) == 0)
                {
                    bool bVisible = showNameMenuItem.Checked;
                    col.Visible = bVisible;
                    if (!bVisible)
                    {
                        m_refineData.TableLook.HideColumn(absoluteIdx);
                    }
                    else
                    {
                        m_refineData.TableLook.ShowColumn(absoluteIdx);
                    }
                    break;
                }
            }
        }
        #region override function
        /// <summary>
        /// Before moving on, the table built from TableLook is saved in m_refineData.AcDbTable.
        /// Both the binding source and the grid are then unbound, and DoDataExchange binds them
        /// again on return.
        /// </summary>
        public override bool TryNext()
        {
            // For navigation back
            m_refineData.AcDbTable = m_refineData.TableLook.CreateAcDbTable();
            m_bindingSource.DataSource = null;
            dataGridView.DataSource = null;
            return true;
        }

        public override bool TryPrevious()
        {
            // Going back only unbinds; no table is saved.
            m_bindingSource.DataSource = null;
            dataGridView.DataSource = null;
            return true;
        }
        #endregion

        private void SetAutoGenerateCols(bool bGer)
        {
            dataGridView.AutoGenerateColumns = bGer;
        }

        public override void InitPanel()
        {
            // Binds on entry, then resets Dirty so the panel starts unchanged after the load.
            DoDataExchange(false);
            m_refineData.Dirty = false;
        }

        public override void BackPanel()
        {
            // Returning to this step rebinds through the same DoDataExchange call but leaves Dirty
            // as it is.
            DoDataExchange(false);
        }

        #region Private Methods
        private void AddImageForCol(DataGridViewColumn col, string strImageName, string strDisp)
        {
            // Looks up the icon through m_NameToImage and upgrades the header to
            // TextAndMultiImageHeaderCell when needed. A header already of that type keeps its
            // other icons, while a replaced header starts with none.
            Image image = imageList.Images[m_NameToImage[strImageName]];
            if (col.HeaderCell.GetType() != typeof(TextAndMultiImageHeaderCell))
            {
                col.HeaderCell = new TextAndMultiImageHeaderCell();
            }

            TextAndMultiImageHeaderCell hcell = (TextAndMultiImageHeaderCell)col.HeaderCell;
            // Images are stored by name, so filter, formula and external icons can share one
            // header and be removed one at a time.
            hcell.AddImage(strImageName, image);
            hcell.Value = strDisp;
        }

        private void RefreshGrid()
        {
            // Does nothing until the panel data, TableLook and its raw data all exist.
            if (m_refineData != null && m_refineData.TableLook != null && m_refineData.TableLook.RawReportData != null)
            {
                // Setting DisplayIndex in the loop raises ColumnDisplayIndexChanged. The flag
                // keeps those changes from being pushed back into TableLook partway through the
                // loop.
                m_bDisableIdxChangedEvent = true;
                foreach (DataGridViewColumn col in this.dataGridView.Columns)
                {
                    int absoluteIdx = m_refineData.TableLook.IndexOf(col.DataPropertyName);
                    col.HeaderText = m_refineData.TableLook[absoluteIdx].DisplayName;
                    // Grid display order is forced to TableLook's order, so a column at TableLook
                    // index 3 gets DisplayIndex 3.
                    col.DisplayIndex = absoluteIdx;

                    // Columns hidden by the user or by a link are hidden. This loop never sets
                    // Visible to true.
                    if ((m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.Hidden) != 0
                        || (m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.HiddenByLink) != 0)
                    {
                        col.Visible = false;
                    }
                    // Formula and external columns get their icons back, which also resets the
                    // header text to the display name.
                    if ((m_refineData.TableLook[absoluteIdx].Flags & DxColumnFlags.FormulaCol) != 0)
                    {
                        AddImageForCol(col, m_strImageNameFormula, m_refineData.TableLook[absoluteIdx].DisplayName);
                    }
                    if (m_refineData.TableLook.IsExternalCol(absoluteIdx))
                    {
                        AddImageForCol(col, m_strImageNameExternal, m_refineData.TableLook[absoluteIdx].DisplayName);
                    }
                    // A non-empty Filter string marks a filtered column and earns the filter icon.
                    string str = m_refineData.TableLook[absoluteIdx].Filter;
                    if (str.Length > 0)
                    {
                        AddImageForCol(col, m_strImageNameFilter, m_refineData.TableLook[absoluteIdx].DisplayName);
                    }
                }
                m_bDisableIdxChangedEvent = false;

                // Afterwards the count column is made to follow the count menu item's check.
                ShowHideCountColumn();
            }
        }

        private void DoDataExchange(bool bSave)
        {
            // Skipped until raw report data exists.
            if (m_refineData.TableLook.RawReportData != null)
            {
                // TableLook first takes the object and property display-name maps from the wizard
                // data, so renames stored there reach the report before binding.
                m_refineData.TableLook.UpdateDxReport(this.wizardManager.DataExtractionManager.WizardData.ObjectPanelData.ObjectDisplayNamePair,
                    this.wizardManager.DataExtractionManager.WizardData.PropertyPanelData.PropertyDisplayPair);
                SetAutoGenerateCols(true);
                m_bindingSource.DataSource = m_refineData.TableLook.ReportView;
                // Binding auto-generates columns and assigns display indexes; the flag keeps that
                // from being read as a user reorder.
                m_bDisableIdxChangedEvent = true;
                this.dataGridView.DataSource = m_bindingSource.DataSource;
                m_bDisableIdxChangedEvent = false;
                // Setting these checkboxes fires their CheckedChanged handlers when the value
                // changes, and those show or hide the count and object-name columns.
                this.showCountCheckBox.Checked = m_refineData.TableLook.IsColumnVisible("AcDxCount");
                this.showNameCheckBox.Checked = m_refineData.TableLook.IsColumnVisible("AcDxObjectTypeName");

                // To set columns
                RefreshGrid();
                // Column widths are scaled after RefreshGrid has settled the final set of columns.
                dataGridView.ScaleColumnWidth(this);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu and the image list, both created with it in
            // InitializeComponent.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires every handler above. The grid is read-only and in virtual
        /// mode, with single-cell selection and user column reordering, which raises
        /// ColumnDisplayIndexChanged. showHiddenMenuItem starts with only a separator and the
        /// show-all item, the two fixed entries that contextMenuStrip_Opening keeps. Separate
        /// starts checked in the combine pair, and both show checkboxes and menu items start
        /// checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RefineDataPanel));
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sortOptionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.renameColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showHiddenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setDataFormatMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.editFormulaColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFormulaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCombine = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCombineSep = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCombineSum = new System.Windows.Forms.ToolStripMenuItem();
            this.showCountMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.InsertFooterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.averageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFooterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.resetAllFilterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.groupCheckBox = new System.Windows.Forms.CheckBox();
            this.dataGridView = new Autodesk.AutoCAD.Windows.AutomationDataGridView();
            this.showCountCheckBox = new System.Windows.Forms.CheckBox();
            this.showNameCheckBox = new System.Windows.Forms.CheckBox();
            this.sortDescendingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortAscendingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertFormulaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetFilterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previewButton = new System.Windows.Forms.Button();
            this.sortButton = new System.Windows.Forms.Button();
            this.linkButton = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortDescendingMenuItem,
            this.sortAscendingMenuItem,
            this.sortOptionMenuItem,
            this.toolStripSeparator6,
            this.renameColumnMenuItem,
            this.hideColumnMenuItem,
            this.showHiddenMenuItem,
            this.setDataFormatMenuItem,
            this.toolStripSeparator4,
            this.insertFormulaMenuItem,
            this.editFormulaColumnToolStripMenuItem,
            this.removeFormulaMenuItem,
            this.toolStripSeparator7,
            this.toolStripMenuItemCombine,
            this.showCountMenuItem,
            this.showNameMenuItem,
            this.toolStripSeparator3,
            this.InsertFooterMenuItem,
            this.removeFooterMenuItem,
            this.toolStripSeparator2,
            this.filterOptionsMenuItem,
            this.resetFilterMenuItem,
            this.resetAllFilterMenuItem,
            this.toolStripSeparator5,
            this.copyMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // sortOptionMenuItem
            // 
            this.sortOptionMenuItem.Name = "sortOptionMenuItem";
            resources.ApplyResources(this.sortOptionMenuItem, "sortOptionMenuItem");
            this.sortOptionMenuItem.Click += new System.EventHandler(this.sortOptionMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // renameColumnMenuItem
            // 
            this.renameColumnMenuItem.Name = "renameColumnMenuItem";
            resources.ApplyResources(this.renameColumnMenuItem, "renameColumnMenuItem");
            this.renameColumnMenuItem.Click += new System.EventHandler(this.renameColumnMenuItem_Click);
            // 
            // hideColumnMenuItem
            // 
            this.hideColumnMenuItem.Name = "hideColumnMenuItem";
            resources.ApplyResources(this.hideColumnMenuItem, "hideColumnMenuItem");
            this.hideColumnMenuItem.Click += new System.EventHandler(this.hideColumnMenuItem_Click);
            // 
            // showHiddenMenuItem
            // 
            this.showHiddenMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.showAllMenuItem});
            this.showHiddenMenuItem.Name = "showHiddenMenuItem";
            resources.ApplyResources(this.showHiddenMenuItem, "showHiddenMenuItem");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // showAllMenuItem
            // 
            this.showAllMenuItem.Name = "showAllMenuItem";
            resources.ApplyResources(this.showAllMenuItem, "showAllMenuItem");
            this.showAllMenuItem.Click += new System.EventHandler(this.showAllMenuItem_Click);
            // 
            // setDataFormatMenuItem
            // 
            this.setDataFormatMenuItem.Name = "setDataFormatMenuItem";
            resources.ApplyResources(this.setDataFormatMenuItem, "setDataFormatMenuItem");
            this.setDataFormatMenuItem.Click += new System.EventHandler(this.setDataFormatMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // editFormulaColumnToolStripMenuItem
            // 
            this.editFormulaColumnToolStripMenuItem.Name = "editFormulaColumnToolStripMenuItem";
            resources.ApplyResources(this.editFormulaColumnToolStripMenuItem, "editFormulaColumnToolStripMenuItem");
            this.editFormulaColumnToolStripMenuItem.Click += new System.EventHandler(this.editFormulaColumnToolStripMenuItem_Click);
            // 
            // removeFormulaMenuItem
            // 
            this.removeFormulaMenuItem.Name = "removeFormulaMenuItem";
            resources.ApplyResources(this.removeFormulaMenuItem, "removeFormulaMenuItem");
            this.removeFormulaMenuItem.Click += new System.EventHandler(this.removeFormulaMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripMenuItemCombine
            // 
            this.toolStripMenuItemCombine.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCombineSep,
            this.toolStripCombineSum});
            this.toolStripMenuItemCombine.Name = "toolStripMenuItemCombine";
            resources.ApplyResources(this.toolStripMenuItemCombine, "toolStripMenuItemCombine");
            // 
            // toolStripCombineSep
            // 
            this.toolStripCombineSep.Checked = true;
            this.toolStripCombineSep.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripCombineSep.Name = "toolStripCombineSep";
            resources.ApplyResources(this.toolStripCombineSep, "toolStripCombineSep");
            this.toolStripCombineSep.Click += new System.EventHandler(this.toolStripCombineSep_Click);
            // 
            // toolStripCombineSum
            // 
            this.toolStripCombineSum.Name = "toolStripCombineSum";
            resources.ApplyResources(this.toolStripCombineSum, "toolStripCombineSum");
            this.toolStripCombineSum.Click += new System.EventHandler(this.toolStripCombineSum_Click);
            // 
            // showCountMenuItem
            // 
            this.showCountMenuItem.Checked = true;
            this.showCountMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showCountMenuItem.Name = "showCountMenuItem";
            resources.ApplyResources(this.showCountMenuItem, "showCountMenuItem");
            this.showCountMenuItem.Click += new System.EventHandler(this.showCountMenuItem_Click);
            // 
            // showNameMenuItem
            // 
            this.showNameMenuItem.Checked = true;
            this.showNameMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showNameMenuItem.Name = "showNameMenuItem";
            resources.ApplyResources(this.showNameMenuItem, "showNameMenuItem");
            this.showNameMenuItem.Click += new System.EventHandler(this.showNameMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // InsertFooterMenuItem
            // 
            this.InsertFooterMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sumToolStripMenuItem,
            this.maxToolStripMenuItem,
            this.minToolStripMenuItem,
            this.averageToolStripMenuItem});
            this.InsertFooterMenuItem.Name = "InsertFooterMenuItem";
            resources.ApplyResources(this.InsertFooterMenuItem, "InsertFooterMenuItem");
            // 
            // sumToolStripMenuItem
            // 
            this.sumToolStripMenuItem.Name = "sumToolStripMenuItem";
            resources.ApplyResources(this.sumToolStripMenuItem, "sumToolStripMenuItem");
            this.sumToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // maxToolStripMenuItem
            // 
            this.maxToolStripMenuItem.Name = "maxToolStripMenuItem";
            resources.ApplyResources(this.maxToolStripMenuItem, "maxToolStripMenuItem");
            this.maxToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // minToolStripMenuItem
            // 
            this.minToolStripMenuItem.Name = "minToolStripMenuItem";
            resources.ApplyResources(this.minToolStripMenuItem, "minToolStripMenuItem");
            this.minToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // averageToolStripMenuItem
            // 
            this.averageToolStripMenuItem.Name = "averageToolStripMenuItem";
            resources.ApplyResources(this.averageToolStripMenuItem, "averageToolStripMenuItem");
            this.averageToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // removeFooterMenuItem
            // 
            this.removeFooterMenuItem.Name = "removeFooterMenuItem";
            resources.ApplyResources(this.removeFooterMenuItem, "removeFooterMenuItem");
            this.removeFooterMenuItem.Click += new System.EventHandler(this.removeFooterMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // resetAllFilterMenuItem
            // 
            this.resetAllFilterMenuItem.Name = "resetAllFilterMenuItem";
            resources.ApplyResources(this.resetAllFilterMenuItem, "resetAllFilterMenuItem");
            this.resetAllFilterMenuItem.Click += new System.EventHandler(this.resetAllFilterMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "import icon.png");
            this.imageList.Images.SetKeyName(1, "sort descending icon.png");
            this.imageList.Images.SetKeyName(2, "icon preview.png");
            this.imageList.Images.SetKeyName(3, "Sum icon.png");
            this.imageList.Images.SetKeyName(4, "function icon.png");
            this.imageList.Images.SetKeyName(5, "key check.png");
            this.imageList.Images.SetKeyName(6, "Sort ascending icon.png");
            this.imageList.Images.SetKeyName(7, "icon filter.png");
            this.imageList.Images.SetKeyName(8, "icon - filter new.png");
            this.imageList.Images.SetKeyName(9, "icon copy.png");
            this.imageList.Images.SetKeyName(10, "DE_formula_column.bmp");
            this.imageList.Images.SetKeyName(11, "DE_external_data.bmp");
            this.imageList.Images.SetKeyName(12, "DE_filter_column.bmp");
            this.imageList.Images.SetKeyName(13, "DE_sort.ico");
            this.imageList.Images.SetKeyName(14, "DE_link_external_data.ico");
            this.imageList.Images.SetKeyName(15, "DE_preview.ico");
            this.imageList.Images.SetKeyName(16, "DE_external_data_column.ico");
            this.imageList.Images.SetKeyName(17, "DE_filter_column.ico");
            this.imageList.Images.SetKeyName(18, "DE_formula_column.ico");
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.TabStop = false;
            // 
            // groupCheckBox
            // 
            resources.ApplyResources(this.groupCheckBox, "groupCheckBox");
            this.groupCheckBox.Name = "groupCheckBox";
            this.groupCheckBox.UseVisualStyleBackColor = true;
            this.groupCheckBox.CheckedChanged += new System.EventHandler(this.groupCheckBox_CheckedChanged);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.VirtualMode = true;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnDisplayIndexChanged);
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
            // 
            // showCountCheckBox
            // 
            resources.ApplyResources(this.showCountCheckBox, "showCountCheckBox");
            this.showCountCheckBox.Checked = true;
            this.showCountCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showCountCheckBox.Name = "showCountCheckBox";
            this.showCountCheckBox.UseVisualStyleBackColor = true;
            this.showCountCheckBox.CheckedChanged += new System.EventHandler(this.showCountCheckBox_CheckedChanged);
            // 
            // showNameCheckBox
            // 
            resources.ApplyResources(this.showNameCheckBox, "showNameCheckBox");
            this.showNameCheckBox.Checked = true;
            this.showNameCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showNameCheckBox.Name = "showNameCheckBox";
            this.showNameCheckBox.UseVisualStyleBackColor = true;
            this.showNameCheckBox.CheckedChanged += new System.EventHandler(this.showNameCheckBox_CheckedChanged);
            // 
            // sortDescendingMenuItem
            // 
            this.sortDescendingMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_sort_descending;
            this.sortDescendingMenuItem.Name = "sortDescendingMenuItem";
            resources.ApplyResources(this.sortDescendingMenuItem, "sortDescendingMenuItem");
            this.sortDescendingMenuItem.Click += new System.EventHandler(this.sortDescendingMenuItem_Click);
            // 
            // sortAscendingMenuItem
            // 
            this.sortAscendingMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_sort_ascending;
            this.sortAscendingMenuItem.Name = "sortAscendingMenuItem";
            resources.ApplyResources(this.sortAscendingMenuItem, "sortAscendingMenuItem");
            this.sortAscendingMenuItem.Click += new System.EventHandler(this.sortAscendingMenuItem_Click);
            // 
            // insertFormulaMenuItem
            // 
            this.insertFormulaMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_formula_column;
            this.insertFormulaMenuItem.Name = "insertFormulaMenuItem";
            resources.ApplyResources(this.insertFormulaMenuItem, "insertFormulaMenuItem");
            this.insertFormulaMenuItem.Click += new System.EventHandler(this.insertFormulaColumnMenuItem_Click);
            // 
            // filterOptionsMenuItem
            // 
            this.filterOptionsMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_filter_column;
            this.filterOptionsMenuItem.Name = "filterOptionsMenuItem";
            resources.ApplyResources(this.filterOptionsMenuItem, "filterOptionsMenuItem");
            this.filterOptionsMenuItem.Click += new System.EventHandler(this.filterOptionsMenuItem_Click);
            // 
            // resetFilterMenuItem
            // 
            this.resetFilterMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_remove_filter;
            this.resetFilterMenuItem.Name = "resetFilterMenuItem";
            resources.ApplyResources(this.resetFilterMenuItem, "resetFilterMenuItem");
            this.resetFilterMenuItem.Click += new System.EventHandler(this.resetFilterMenuItem_Click);
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_copyclip;
            this.copyMenuItem.Name = "copyMenuItem";
            resources.ApplyResources(this.copyMenuItem, "copyMenuItem");
            this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
            // 
            // previewButton
            // 
            resources.ApplyResources(this.previewButton, "previewButton");
            this.previewButton.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_preview;
            this.previewButton.Name = "previewButton";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // sortButton
            // 
            resources.ApplyResources(this.sortButton, "sortButton");
            this.sortButton.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_sort_ascending;
            this.sortButton.Name = "sortButton";
            this.sortButton.UseVisualStyleBackColor = true;
            this.sortButton.Click += new System.EventHandler(this.sortButton_Click);
            // 
            // linkButton
            // 
            resources.ApplyResources(this.linkButton, "linkButton");
            this.linkButton.Image = global::Autodesk.AutoCAD.DataExtractionWizard.GlobalResources.DE_link_external_data;
            this.linkButton.Name = "linkButton";
            this.linkButton.UseVisualStyleBackColor = true;
            this.linkButton.Click += new System.EventHandler(this.linkButton_Click);
            // 
            // RefineDataPanel
            // 
            this.Controls.Add(this.showNameCheckBox);
            this.Controls.Add(this.showCountCheckBox);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.groupCheckBox);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.sortButton);
            this.Controls.Add(this.linkButton);
            this.Name = "RefineDataPanel";
            resources.ApplyResources(this, "$this");
            this.EnableDefaultAutoScale(System.Windows.Forms.AutoScaleMode.Dpi);
            this.Load += new System.EventHandler(this.Panel5RefineData_Load);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private BindingSource m_bindingSource; // Data source of the datagridview 
        /// <summary>
        /// Icon keys: each maps to an imageList key in m_NameToImage and names the icon on a
        /// TextAndMultiImageHeaderCell.
        /// </summary>
        private const string m_strImageNameFilter = "Filter";
        private const string m_strImageNameFormula = "formula";
        private const string m_strImageNameExternal = "external";


        /// <summary>
        /// Shared panel data from the wizard. Its TableLook is the model behind every action on
        /// this panel.
        /// </summary>
        private RefinePanelData m_refineData;

        private IContainer components;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem sortDescendingMenuItem;
        private ToolStripMenuItem sortAscendingMenuItem;
        private ToolStripMenuItem sortOptionMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem renameColumnMenuItem;
        private ToolStripMenuItem hideColumnMenuItem;
        private ToolStripMenuItem setDataFormatMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem insertFormulaMenuItem;
        private ToolStripMenuItem removeFormulaMenuItem;
        private ToolStripMenuItem showCountMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem InsertFooterMenuItem;
        private ToolStripMenuItem sumToolStripMenuItem;
        private ToolStripMenuItem maxToolStripMenuItem;
        private ToolStripMenuItem minToolStripMenuItem;
        private ToolStripMenuItem averageToolStripMenuItem;
        private ToolStripMenuItem removeFooterMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem filterOptionsMenuItem;
        private ToolStripMenuItem resetFilterMenuItem;
        private ToolStripMenuItem resetAllFilterMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem copyMenuItem;
        private System.Windows.Forms.Button sortButton;
        private System.Windows.Forms.Button linkButton;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private ImageList imageList;
        private System.Windows.Forms.Button previewButton;
        private CheckBox groupCheckBox;
        private AutomationDataGridView dataGridView;
        /// <summary>
        /// Display position of the column under the last mouse-down, or -1 until a column is
        /// clicked. It is compared in dataGridView_ColumnDisplayIndexChanged.
        /// </summary>
        private int m_colAbsoluteIdxWhenMouseDown = -1;
        private CheckBox showCountCheckBox;
        private ToolStripMenuItem showNameMenuItem;
        private CheckBox showNameCheckBox;
        private ToolStripMenuItem showHiddenMenuItem;
        private ToolStripMenuItem showAllMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem editFormulaColumnToolStripMenuItem;
        /// <summary>
        /// Maps icon keys to imageList keys and is filled in InitializeView. StringDictionary
        /// stores its keys in lower case, so lookups ignore case.
        /// </summary>
        private StringDictionary m_NameToImage = new StringDictionary();
        private int m_rowIndexWhenMouseDown; // It is used to hold selected row index.
        private int m_columnIndexWhenMouseDown; // It is used to hold selected column index. When run the column.CellMouseDown
        /// <summary>
        /// Current-cell position tracked by CellEnter and moved ahead by KeyDown on a Tab into the
        /// last row; read by CellValidating.
        /// </summary>
        private int m_columnIndexForDisableFooter;
        private int m_rowIndexForDisableFooter;
        /// <summary>
        /// Raised around programmatic column changes so that dataGridView_ColumnDisplayIndexChanged
        /// ignores them.
        /// </summary>
        private bool m_bDisableIdxChangedEvent;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem toolStripMenuItemCombine;
        private ToolStripMenuItem toolStripCombineSep;
        private ToolStripMenuItem toolStripCombineSum;
        /// <summary>
        /// The header rename editor, which is non-null only while a rename is open.
        /// </summary>
        private TextBox m_ColHeaderEdit;
        /// <summary>
        /// Set by Escape so that the next LostFocus closes the editor without applying the text.
        /// </summary>
        private bool m_bCancelEdit;
        private DataGridViewColumn m_EditingCol;
        /// <summary>
        /// Guards ColHeaderEdit_LostFocus against the re-entry caused by task dialogs and by
        /// Dispose.
        /// </summary>
        private bool m_bEditLostFocusRecursive;
    }
}
