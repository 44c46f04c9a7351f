/*
 * Implements the grid control's paint, editing, combo-list and acquisition handlers, plus a
 * timer-driven print command. Painting draws markers where hidden columns sit and, when zoom is
 * on, a theme-specific icon in the top-left header cell. Most helpers find a row's object by
 * reading the PnPID column and return -1 or null when that column, the current cell or the value
 * is missing; callers test for these values before calling DLManager or the Project. Acquisition
 * changes go through the Project first, and only after it accepts them do the cell's mode flag,
 * ReadOnly state and edit state change.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Autodesk.ProcessPower.ProjectManager;
using PnPDataGrid.Properties;
using System.Drawing;
using System.Collections.Generic;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using System.Drawing.Imaging;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.HiPPI;
using System.Drawing.Printing;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridViewControl : UserControl
    {
        /// <summary>
        /// Paints the top-left header cell. Hidden-column markers are drawn first, and nothing more
        /// is drawn when imported cells exist. Otherwise, if the grid is bound and the parent has
        /// zoom on, the zoom bitmap is centred in the cell when it fits, or scaled down to fit with
        /// its aspect ratio kept.
        /// </summary>
        private void m_pnIDDataGridView_Paint(object sender, PaintEventArgs e)
        {
            // Drawn before the imported-cells return so that the markers appear in both cases.
            DrawHiddenLine( e.Graphics);
            if (HasImportedCells())
                return;
            if (m_pnIDDataGridView.DataSource != null && m_parentControl.DoZoom)
            {
                DataGridViewHeaderCell headertopleft = GridView.TopLeftHeaderCell;

                Bitmap? bitmap = null;
                if (Utils.IsDarkTheme())
                {
                    bitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ZOOM_SELECT");
                }
                else
                {
                    bitmap = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ZOOM_SELECT");
                }

                // If the theme's resource bitmap can't be loaded, no icon is drawn.
                if (bitmap is null)
                {
                    return;
                }
                // The rectangle has the header cell's size and starts at the grid's origin, which
                // is where the top-left header cell is painted.
                Rectangle rect = new Rectangle(0, 0, headertopleft.Size.Width, headertopleft.Size.Height);
                if (bitmap.Width <= rect.Width && bitmap.Height <= rect.Height)
                {
                    // Centred at natural size: a 16x16 bitmap in a 40x22 cell lands at x=12, y=3.
                    Rectangle rect2 = new Rectangle(rect.X + (rect.Width - bitmap.Width) / 2, rect.Y + (rect.Height - bitmap.Height) / 2, bitmap.Width, bitmap.Height);
                    e.Graphics.DrawImage(bitmap, rect2);
                }
                else
                {
                    // Prevents a division by zero in the ratio test below when the header cell has
                    // no width or height.
                    if (rect.Width <= 0 || rect.Height <= 0)
                        return;

                    // The side with the larger bitmap-to-cell ratio must shrink the most, so it
                    // fills the cell and the other side is scaled by the same factor. Example:
                    // 60x30 into 40x25 gives ratios 1.5 and 1.2; the width wins, the height
                    // becomes 30/1.5=20 and the y offset is (25-20)/2=2.
                    if ((double)bitmap.Width / (double)rect.Width >= (double)bitmap.Height / (double)rect.Height)
                    {
                        int btmHeight = (int)((double)bitmap.Height / ((double)bitmap.Width / (double)rect.Width));
                        Rectangle rect2 = new Rectangle(rect.X, rect.Y + (rect.Height - btmHeight) / 2, rect.Width, btmHeight);
                        e.Graphics.DrawImage(bitmap, rect2);
                    }
                    else
                    {
                        // Height is the limiting side. Example: 30x60 into 40x20 gives ratios 0.75
                        // and 3; the width becomes 30/3=10 and the x offset is (40-10)/2=15.
                        int btmWidth = (int)((double)bitmap.Width / ((double)bitmap.Height / (double)rect.Height));
                        Rectangle rect2 = new Rectangle(rect.X + (rect.Width - btmWidth) / 2, rect.Y, btmWidth, rect.Height);
                        e.Graphics.DrawImage(bitmap, rect2);
                    }
                }
            }
        }

        /// <summary>
        /// Starts x at the right edge of the first displayed column and walks every later column in
        /// display order. Each visible column adds its width to x. Each hidden column gets a
        /// 2-pixel grid-colour line across the header height at the current x. Because hidden
        /// columns add no width, several hidden columns in a row stack on the same line.
        /// </summary>
        void DrawHiddenLine(Graphics graphic)
        {
            if (ParentControl != null && !ParentControl.HideBlank && m_HideClick)
            {
                return;
            }

            DataGridViewColumn? firstcolumn = GridView.Columns.GetFirstColumn(DataGridViewElementStates.Displayed);
            if (firstcolumn == null)
            {
                return;
            }

            // The display rectangle is requested with cutOverflow true, so a partly scrolled-off
            // first column contributes only its visible part.
            int x = GridView.GetColumnDisplayRectangle(firstcolumn.Index, true).Location.X + GridView.GetColumnDisplayRectangle(firstcolumn.Index, true).Width;
            DataGridViewColumn? column = firstcolumn;
            Pen pen = new Pen(GridView.GridColor, 2f);
            // Passing None for both state filters makes GetNextColumn return every following
            // column, hidden ones included; those hidden ones are the columns this walk marks.
            while ((column = GridView.Columns.GetNextColumn(column, DataGridViewElementStates.None, DataGridViewElementStates.None)) != null)
            {
                if (column.Visible)
                {
                    x += column.Width;
                }
                else
                {
                    string name = column.Name;
                    bool visible = column.Visible;
                    // Hidden internal columns whose names start with PnP (case-insensitive,
                    // current culture) get no marker. The PnPID column is the one exception and
                    // still gets a marker.
                    bool isPnPColumn = name.StartsWith("PnP", StringComparison.CurrentCultureIgnoreCase) && name != PnPDatabase.PnPID;
                    if (!visible && !isPnPColumn)
                    {
                        // Drawing at x-2 with a 2-pixel pen puts the line just left of the
                        // boundary between the neighbouring visible columns.
                        graphic.DrawLine(pen, x - 2, 0, x - 2, GridView.ColumnHeadersHeight);
                    }
                }
            }
        }

        /// <summary>
        /// The s_CellDoubleClick flag guards against re-entry and is cleared in finally on every
        /// path, including the busy return and swallowed exceptions. Acts only on a left
        /// double-click of the current cell. A cell that isn't being edited enters edit mode with
        /// the caret at the clicked character; a cell already being edited has all its text
        /// selected.
        /// </summary>
        void m_pnIDDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (s_CellDoubleClick)
            {
                return;
            }
            try
            {
                s_CellDoubleClick = true;
                // While IsAcadBusy reports busy, the double-click does nothing.
                if (AcPpDataGrid.IsAcadBusy(true, this))
                {
                    return;
                }

                Point currentCellAddress = GridView.CurrentCellAddress;
                if (currentCellAddress.X == e.ColumnIndex && currentCellAddress.Y == e.RowIndex && e.Button == MouseButtons.Left && GridView.CurrentCell != null )
                {
                    DataGridViewCell currentCell = GridView.CurrentCell;
                    if (!currentCell.IsInEditMode)
                    {
                        // BeginEdit(false) leaves the text unselected so that the caret can then
                        // be set from the mouse location through GetCharIndexFromPosition.
                        GridView.BeginEdit(false);
                        if (currentCell.DataGridView != null && currentCell.DataGridView.EditingControl is DataGridViewTextBoxEditingControl too)
                        {
                            too.SelectionStart = too.GetCharIndexFromPosition(e.Location);
                        }

                        return;
                    }

                    if (currentCell.DataGridView != null && currentCell.DataGridView.EditingControl is DataGridViewTextBoxEditingControl too2)
                    {
                        too2.SelectAll();
                    }
                }
            }
            catch
            { }
            finally
            {
                s_CellDoubleClick = false;
            }
        }

        /// <summary>
        /// Only visibility changes reset the horizontal scrollbar; other column state changes are
        /// ignored, and any exception is swallowed.
        /// </summary>
        void m_pnIDDataGridView_ColumnStateChanged(object sender, DataGridViewColumnStateChangedEventArgs e)
        {
            try
            {
                if (e.StateChanged == DataGridViewElementStates.Visible)
                {
                    ReSetDataGridHScrollBar(false);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Any column drag or reorder flags the current view's column order as changed.
        /// </summary>
        void m_pnIDDataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            try
            {
                SetColumnOrderChangedStatus(m_viewName, true);
            }
            catch
            { }
        }

        /// <summary>
        /// Returns the first Visible cell in the row's Cells order, which is column-index order and
        /// not display order. Returns null when the row has no cells or none is visible.
        /// </summary>
        static DataGridViewCell? FirstVisibleCell(DataGridViewRow row)
        {
            DataGridViewCell? result = null;
            if (row.Cells.Count > 0)
            {
                foreach (DataGridViewCell dataGridViewCell in row.Cells)
                {
                    if (dataGridViewCell.Visible)
                    {
                        result = dataGridViewCell;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Both follow-ups are posted with BeginInvoke, so they run on the UI thread after this
        /// binding-complete event has returned, not inside it.
        /// </summary>
        void m_pnIDDataGridView_DataBindingComplete(object? sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (ParentControl != null && ParentControl.HideBlank)
            {
                m_pnIDDataGridView.BeginInvoke(new DelegateInvoker(HideBlankColumns));
            }
            // The property pattern matches only when the parent is a PnPDataGridMainFrame that is
            // currently visible.
            if (ParentControl is PnPDataGridMainFrame { Visible: true } pnPDataGridMainFrame)
            {
                m_pnIDDataGridView.BeginInvoke(new DelegateInvoker(pnPDataGridMainFrame.RefreshDataGrid));
            }
        }

        /// <summary>
        /// Rebuilds the drop-down list of the current Size cell. Runs only when the current cell
        /// belongs to the Size column, is a property combo cell, the Spec column exists and is
        /// visible, and the row has a class name. The list comes from the row's Spec value and
        /// class name and is copied into the cell and, if present, into the active combo editing
        /// control.
        /// </summary>
        void UpdateCurrentSizeComboItems()
        {
            DataGridViewCell dataGridViewCell = m_pnIDDataGridView.CurrentCell;
            if (string.Compare(dataGridViewCell.OwningColumn.DataPropertyName, PNPCOLNAME_SIZE, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            PnPDataGridViewPropertyComboBoxCell? pnPDataGridViewPropertyComboBoxCell = dataGridViewCell as PnPDataGridViewPropertyComboBoxCell;
            if (pnPDataGridViewPropertyComboBoxCell == null)
            {
                return;
            }
            DataGridViewColumn? dataGridViewColumn = FindDataGridViewColumn(PNPCOLNAME_SPEC);
            if (dataGridViewColumn == null || !dataGridViewColumn.Visible)
            {
                return;
            }
            // A scratch cell builds one ordered list, with an empty entry first, so that exactly
            // the same items can be copied into both the cell and the editing control.
            PnPDataGridViewPropertyComboBoxCell scratchCell = new PnPDataGridViewPropertyComboBoxCell();
            scratchCell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(string.Empty, string.Empty));
            DataGridViewCell specCell = pnPDataGridViewPropertyComboBoxCell.OwningRow.Cells[dataGridViewColumn.Index];
            if (specCell == null)
            {
                return;
            }
            string currentClassName = GetCurrentClassName();
            if (string.IsNullOrEmpty(currentClassName))
            {
                return;
            }
            // The size choices depend on both the row's Spec value and the object's class name.
            string curval = specCell.Value.ToString();
            StringCollection stringCollection = UpdateSizeComboItems(curval, currentClassName);
            AddCustomComboItems(ref scratchCell, stringCollection);
            pnPDataGridViewPropertyComboBoxCell.Items.Clear();
            pnPDataGridViewPropertyComboBoxCell.Items.AddRange(scratchCell.Items.ToArray());
            if (!(m_pnIDDataGridView.EditingControl is PnPDataGridViewPropertyComboBox pnPDataGridViewPropertyComboBox))
            {
                return;
            }
            pnPDataGridViewPropertyComboBox.Items.Clear();
            pnPDataGridViewPropertyComboBox.Items.AddRange(scratchCell.Items.ToArray());
            // The current value is trimmed only for the lookup. If it is missing from the new list
            // it is appended untrimmed to both lists, so the value already shown stays selectable.
            string currentValue = (dataGridViewCell.FormattedValue ?? string.Empty).ToString();
            if (!pnPDataGridViewPropertyComboBoxCell.ContainsItem(currentValue.Trim()))
            {
                PnPDataGridViewDescriptionComboBoxItem pnPDataGridViewDescriptionComboBoxItem = new PnPDataGridViewDescriptionComboBoxItem(currentValue, "");
                pnPDataGridViewPropertyComboBoxCell.Items.Add(pnPDataGridViewDescriptionComboBoxItem);
                pnPDataGridViewPropertyComboBox.Items.Add(pnPDataGridViewDescriptionComboBoxItem);
            }
            // Items were just cleared and refilled, so the cell's formatted value is set again to
            // keep the editor showing it.
            pnPDataGridViewPropertyComboBox.EditingControlFormattedValue = dataGridViewCell.FormattedValue;
        }

        /// <summary>
        /// Looks up the class of the current row's object. Row ids of 0 or less, including the -1
        /// returned when there is no id, give an empty string, which callers treat as having no
        /// class.
        /// </summary>
        string GetCurrentClassName()
        {
            string result = string.Empty;
            int currentRowId = GetCurrentRowId();
            if (currentRowId > 0)
            {
                result = DLManager.GetObjectClassname(currentRowId);
            }
            return result;
        }

        /// <summary>
        /// Same lookup for a given row id, with the same empty result for ids of 0 or less.
        /// </summary>
        string GetClassName(int rowId)
        {
            string result = string.Empty;
            if (rowId > 0)
            {
                result = DLManager.GetObjectClassname(rowId);
            }
            return result;
        }

        /// <summary>
        /// Asks DLManager for one named property of an object and returns the first returned value.
        /// Gives null for id -1, an empty or null result, or any exception; other non-positive ids
        /// are still passed to DLManager.
        /// </summary>
        string? GetProperty(int id, string strPropertyName)
        {
            if (id == -1)  return null;
            try
            {
                StringCollection strarr = new StringCollection();
                strarr.Add(strPropertyName);
                StringCollection cpc = DLManager.GetProperties(id, strarr, true);
                if (cpc != null && cpc.Count > 0)
                {
                    return (string)cpc[0];
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Same rebuild as the Size version but for the Spec column. The list depends only on the
        /// row's class name, and the Spec column's visibility is not checked.
        /// </summary>
        void UpdateCurrentSpecComboItems()
        {
            DataGridViewCell dataGridViewCell = m_pnIDDataGridView.CurrentCell;
            if (string.Compare(dataGridViewCell.OwningColumn.DataPropertyName, PNPCOLNAME_SPEC, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            PnPDataGridViewPropertyComboBoxCell? pnPDataGridViewPropertyComboBoxCell = dataGridViewCell as PnPDataGridViewPropertyComboBoxCell;
            if (pnPDataGridViewPropertyComboBoxCell == null)
            {
                return;
            }
            string currentClassName = GetCurrentClassName();
            if (string.IsNullOrEmpty(currentClassName))
            {
                return;
            }
            StringCollection stringCollection = UpdateSpecComboItems(currentClassName);
            PnPDataGridViewPropertyComboBoxCell scratchCell = new PnPDataGridViewPropertyComboBoxCell();
            scratchCell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(string.Empty, string.Empty));
            AddCustomComboItems(ref scratchCell, stringCollection);
            pnPDataGridViewPropertyComboBoxCell.Items.Clear();
            pnPDataGridViewPropertyComboBoxCell.Items.AddRange(scratchCell.Items.ToArray());
            if (!(m_pnIDDataGridView.EditingControl is PnPDataGridViewPropertyComboBox pnPDataGridViewPropertyComboBox))
            {
                return;
            }
            pnPDataGridViewPropertyComboBox.Items.Clear();
            pnPDataGridViewPropertyComboBox.Items.AddRange(scratchCell.Items.ToArray());
            string currentValue = (dataGridViewCell.FormattedValue ?? string.Empty).ToString();
            if (!pnPDataGridViewPropertyComboBoxCell.ContainsItem(currentValue.Trim()))
            {
                PnPDataGridViewDescriptionComboBoxItem pnPDataGridViewDescriptionComboBoxItem = new PnPDataGridViewDescriptionComboBoxItem(currentValue, "");
                pnPDataGridViewPropertyComboBoxCell.Items.Add(pnPDataGridViewDescriptionComboBoxItem);
                pnPDataGridViewPropertyComboBox.Items.Add(pnPDataGridViewDescriptionComboBoxItem);
            }
            pnPDataGridViewPropertyComboBox.EditingControlFormattedValue = dataGridViewCell.FormattedValue;
        }

        /// <summary>
        /// Maps a database column name to its grid column. Takes the first described result column
        /// whose name matches, ignoring case, then looks for a grid column whose Tag holds the same
        /// table/column pair as compared by CompareIdentifiers. Only that first name match is
        /// tried, even when no grid column matches it.
        /// </summary>
        DataGridViewColumn? FindDataGridViewColumn(string pnpcolumnName)
        {
            PnPDataView? pnPDataView = m_pnIDDataGridView.DataSource as PnPDataView;
            if (pnPDataView == null)
            {
                return null;
            }
            if (ProjectPart == null)
            {
                return null;
            }
            List<KeyValuePair<PnPTable, PnPColumn>>? list = pnPDataView.DescribeResults();
            if (list == null)
            {
                return null;
            }
            DataGridViewColumn? result = null;
            try
            {
                foreach (KeyValuePair<PnPTable, PnPColumn> keyValuePair in list)
                {
                    PnPColumn value = keyValuePair.Value;
                    if (string.Compare(pnpcolumnName, value.Name, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }
                    PnPTable key = keyValuePair.Key;
                    foreach (DataGridViewColumn dataGridViewColumn in m_pnIDDataGridView.Columns)
                    {
                        // If a column's Tag is null or not a table/column pair, the unboxing
                        // throws; the catch below turns that into a null result.
                        KeyValuePair<PnPTable, PnPColumn> columnTag = (KeyValuePair<PnPTable, PnPColumn>)dataGridViewColumn.Tag;
                        if (PnPDatabase.CompareIdentifiers(columnTag.Key.Name, key.Name) == 0 && PnPDatabase.CompareIdentifiers(columnTag.Value.Name, value.Name) == 0)
                        {
                            result = dataGridViewColumn;
                            break;
                        }
                    }
                    break;
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Switches the current cell into acquired mode. The boolean result is ignored, and
        /// exceptions go to HandleException.
        /// </summary>
        private void acquireToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                SetAcquisitionStatus(AcquisitionStatus.Acquired, aquisiteClick: true);
                return;
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return;
            }
        }

        /// <summary>
        /// Switches the current cell to a local value by setting ForcedOverride and leaving
        /// acquired mode.
        /// </summary>
        private void localToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                SetAcquisitionStatus(AcquisitionStatus.ForcedOverride, aquisiteClick: false);
                return;
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return;
            }
        }

        bool SetAcquisitionStatus(AcquisitionStatus status, bool aquisiteClick)
        {
            return SetAcquisitionStatus(status, aquisiteClick, GridView.CurrentCell);
        }

        /// <summary>
        /// Returns false and changes nothing when there is no cell, no PnPID column, no acquisition
        /// support, no change of mode, no project or no row id, or when the project rejects the
        /// status. On success, acquired mode makes the cell read-only, refreshes its acquired
        /// value, ends editing and updates the row's first spec-part combo cell. Local mode makes
        /// the cell editable again and restarts editing.
        /// </summary>
        bool SetAcquisitionStatus(AcquisitionStatus status, bool aquisiteClick, DataGridViewCell cell)
        {
            if (cell == null)
            {
                return false;
            }
            if (!cell.DataGridView.Columns.Contains(PnPDatabase.PnPID))
            {
                return false;
            }
            if (!(cell is IPnPAcquisiteCell pnPAcquisiteCell))
            {
                return false;
            }
            // The request is a no-op when the cell is already in the requested mode; for example,
            // choosing Acquire on an acquired cell returns false before the project is called.
            if (pnPAcquisiteCell.IsAquisiteMode == aquisiteClick)
            {
                return false;
            }
            Project? projectPart = ProjectPart;
            if (projectPart == null)
            {
                return false;
            }
            object value = cell.OwningRow.Cells[PnPDatabase.PnPID].Value;
            if (value == DBNull.Value)
            {
                return false;
            }
            int rId = Convert.ToInt32(value);
            string propertyName = pnPAcquisiteCell.PropertyName;
            // The project call is bracketed by the start and end of a modeless operation.
            StartModelessOperation();
            bool statusSet = projectPart.SetAcquisitionStatus(rId, propertyName, status);
            EndModelessOperation();
            if (statusSet.Equals(false))
            {
                return false;
            }
            // The cell's mode flag changes only after the project has accepted the new status, so
            // the cell and the project stay in step.
            pnPAcquisiteCell.IsAquisiteMode = aquisiteClick;
            if (pnPAcquisiteCell.IsAquisiteMode)
            {
                cell.ReadOnly = true;
                projectPart.RefreshAcquisitionValue(rId, pnPAcquisiteCell.PropertyName);
                // Ends any active edit so that the cell, now read-only, leaves edit mode with its
                // refreshed value.
                GridView.EndEdit();
                foreach (object cell2 in cell.OwningRow.Cells)
                {
                    if (cell2 is PnPDataGridViewSpecPartComboBoxCell)
                    {
                        PnPDataGridViewSpecPartComboBoxCell? cell3 = cell2 as PnPDataGridViewSpecPartComboBoxCell;
                        UpdateSpecPartComboCell(ref cell3, false);
                        break;
                    }
                }
            }
            else
            {
                cell.ReadOnly = false;
                GridView.EndEdit();
                // Ending and then beginning the edit reopens the now-editable cell for typing.
                GridView.BeginEdit(false);
            }
            return true;
        }

        void m_pnIDDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
        }

        /// <summary>
        /// Sets up acquisition flags for every visible acquisition cell in one row. Only cells
        /// whose project is this control's Project instance, or that have none, and that have a
        /// property name are touched. IsAquisite comes from the project's property definition. The
        /// mode and ReadOnly are set from the stored Acquired bit only when an acquisition
        /// definition with a target property exists. Any exception, including a bad rowIndex, goes
        /// to HandleException.
        /// </summary>
        void SetAcquiringCellProperty(int rowIndex)
        {
            try
            {
                if (ProjectPart == null)
                {
                    return;
                }
                string pnPID = PnPDatabase.PnPID;
                if (!GridView.Columns.Contains(pnPID))
                {
                    return;
                }
                DataGridViewRow dataGridViewRow = GridView.Rows[rowIndex];
                if (dataGridViewRow.Cells[pnPID].Value == DBNull.Value)
                {
                    return;
                }
                int rowId = Convert.ToInt32(dataGridViewRow.Cells[pnPID].Value);
                foreach (DataGridViewCell cell in dataGridViewRow.Cells)
                {
                    if (!cell.Visible || !(cell is IPnPAcquisiteCell pnPAcquisiteCell))
                    {
                        continue;
                    }
                    Project? projectPart = pnPAcquisiteCell.ProjectPart;
                    if (projectPart == null)
                    {
                        projectPart = ProjectPart;
                    }
                    // The cast to object makes this a reference comparison, so only the exact same
                    // Project instance counts as a match.
                    if (projectPart == (object)ProjectPart)
                    {
                        string className = pnPAcquisiteCell.ClassName;
                        string propertyName = pnPAcquisiteCell.PropertyName;
                        if (!string.IsNullOrEmpty(propertyName))
                        {
                            pnPAcquisiteCell.IsAquisite = projectPart.IsAcquisitionProperty(className, propertyName);
                            PnPAcquisitionDefinition? acqDefFromClassName = AcPpDataGrid.GetAcqDefFromClassName(projectPart, pnPAcquisiteCell.ClassName, pnPAcquisiteCell.PropertyName);
                            if (acqDefFromClassName != null && acqDefFromClassName.TargetProperty != null && pnPAcquisiteCell.IsAquisite)
                            {
                                AcquisitionStatus? acquisitionStatus = projectPart.GetAcquisitionStatus(rowId, pnPAcquisiteCell.PropertyName);
                                // A null status, meaning nothing is recorded, leaves the cell out
                                // of acquired mode; otherwise the Acquired bit decides the mode.
                                pnPAcquisiteCell.IsAquisiteMode = acquisitionStatus.HasValue && (acquisitionStatus.GetValueOrDefault() & AcquisitionStatus.Acquired) > 0;
                                cell.ReadOnly = pnPAcquisiteCell.IsAquisiteMode;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Before the menu shows, item 0 (acquire) is checked when the current cell is acquired and
        /// item 1 (local) is checked otherwise. Both items are disabled when the status carries
        /// LockedBySet.
        /// </summary>
        void m_acContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
            if (contextMenuStrip != null)
            {
                ToolStripMenuItem toolStripMenuItem = contextMenuStrip.Items[0] as ToolStripMenuItem;
                if (toolStripMenuItem != null)
                {
                    toolStripMenuItem.Checked = IsCurrentCellInAcquisitionStatus();
                }

                ToolStripMenuItem toolStripMenuItem2 = contextMenuStrip.Items[1] as ToolStripMenuItem;
                if (toolStripMenuItem2 != null)
                {
                    toolStripMenuItem2.Checked = !toolStripMenuItem.Checked;
                }

                toolStripMenuItem.Enabled = true;
                toolStripMenuItem2.Enabled = true;
                if (IsCurrentCellNotOverridable())
                {
                    toolStripMenuItem.Enabled = false;
                    toolStripMenuItem2.Enabled = false;
                }
            }
        }

        /// <summary>
        /// True only when the current cell's project equals this control's Project, the row id and
        /// property name are valid, and the stored status has the LockedBySet bit. Every missing
        /// piece gives false, which keeps the menu items enabled.
        /// </summary>
        bool IsCurrentCellNotOverridable()
        {
            Project? projectPart = ProjectPart;
            if (projectPart == null)
            {
                return false;
            }
            int currentRowId = GetCurrentRowId();
            IPnPAcquisiteCell? currentCellAquisitionInterface = GetCurrentCellAquisitionInterface();
            if (currentCellAquisitionInterface == null)
            {
                return false;
            }
            string propertyName = currentCellAquisitionInterface.PropertyName;
            if (currentRowId == -1 || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }
            if (currentCellAquisitionInterface.ProjectPart == projectPart)
            {
                AcquisitionStatus? acquisitionStatus = projectPart.GetAcquisitionStatus(currentRowId, propertyName);
                if (!acquisitionStatus.HasValue)
                {
                    return false;
                }
                return (acquisitionStatus.GetValueOrDefault() & AcquisitionStatus.LockedBySet) > 0 && acquisitionStatus.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Same checks as the locked test but for the Acquired bit; the result drives the check
        /// marks in the context menu.
        /// </summary>
        bool IsCurrentCellInAcquisitionStatus()
        {
            Project? projectPart = ProjectPart;
            if (projectPart == null)
            {
                return false;
            }
            int currentRowId = GetCurrentRowId();
            IPnPAcquisiteCell? currentCellAquisitionInterface = GetCurrentCellAquisitionInterface();
            if (currentCellAquisitionInterface == null)
            {
                return false;
            }
            string propertyName = currentCellAquisitionInterface.PropertyName;
            if (currentRowId == -1 || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }
            if (currentCellAquisitionInterface.ProjectPart == projectPart)
            {
                AcquisitionStatus? acquisitionStatus = projectPart.GetAcquisitionStatus(currentRowId, propertyName);
                if (!acquisitionStatus.HasValue)
                {
                    return false;
                }
                return (acquisitionStatus.GetValueOrDefault() & AcquisitionStatus.Acquired) > 0 && acquisitionStatus.HasValue;
            }
            return false;
        }

        /// <summary>
        /// Returns the PnPID value of the current cell's row, or -1 when there is no current cell,
        /// no PnPID column, or a DBNull value.
        /// </summary>
        int GetCurrentRowId()
        {
            DataGridViewCell? currentCell = GridView.CurrentCell;
            if (currentCell == null)
            {
                return -1;
            }
            if (!currentCell.DataGridView.Columns.Contains(PnPDatabase.PnPID))
            {
                return -1;
            }
            object value = currentCell.OwningRow.Cells[PnPDatabase.PnPID].Value;
            if (value == DBNull.Value)
            {
                return -1;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Returns the PnPID value of the given row, with the same -1 results as the current-row
        /// version plus -1 for a null row.
        /// </summary>
        int GetRowId(DataGridViewRow row)
        {
            if (row == null)
            {
                return -1;
            }
            if (!row.DataGridView.Columns.Contains(PnPDatabase.PnPID))
            {
                return -1;
            }
            object value = row.Cells[PnPDatabase.PnPID].Value;
            if (value == DBNull.Value)
            {
                return -1;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Returns null when there is no current cell or when it does not implement
        /// IPnPAcquisiteCell.
        /// </summary>
        IPnPAcquisiteCell? GetCurrentCellAquisitionInterface()
        {
            DataGridViewCell? currentCell = GridView.CurrentCell;
            if (currentCell == null)
            {
                return null;
            }
            return currentCell as IPnPAcquisiteCell;
        }

        /// <summary>
        /// Clears the grid selection, then calls Light(rid, false) for each stored id. The
        /// m_highlightedRids collection itself is not emptied here.
        /// </summary>
        public void UnHighlightSelectedRows()
        {
            m_pnIDDataGridView.ClearSelection();
            foreach (int m_highlightedRid in m_highlightedRids)
            {
                Light(m_highlightedRid, false);
            }
        }

        /// <summary>
        /// Releases the keep-focus flag once the mouse leaves the grid.
        /// </summary>
        void m_pnIDDataGridView_MouseLeave(object? sender, EventArgs e)
        {
            AcPpDataGrid.SetPsKeepFocus(false);
        }

        /// <summary>
        /// Leaving a cell clears m_bCurrentCellClicked, so the clicked state never carries over to
        /// another cell.
        /// </summary>
        void m_pnIDDataGridView_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            m_bCurrentCellClicked = false;
        }

        void m_pnIDDataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Shows the acquisition menu for the current cell, as a keyboard alternative to clicking.
        /// Requires an acquisition cell that is not read-only for acquisition, has IsAquisite true,
        /// has an acquisition definition, and a menu with exactly two items. Item 0 is relabelled
        /// with the source property name. Returns true only when the menu was shown; only
        /// SystemException is caught.
        /// </summary>
        bool HotKeyHelperImplemented()
        {
            bool result = false;
            try
            {
                if (m_pnIDDataGridView.CurrentCell is IPnPAcquisiteCell pnPAcquisiteCell && !IsAcquisitionPropertyReadOnly(pnPAcquisiteCell) && pnPAcquisiteCell.IsAquisite.Equals(true))
                {
                    PnPAcquisitionDefinition? acqDefFromClassName = AcPpDataGrid.GetAcqDefFromClassName(ProjectPart, pnPAcquisiteCell.ClassName, pnPAcquisiteCell.PropertyName);
                    if (acqDefFromClassName != null && m_acContextMenuStrip.Items.Count.Equals(2))
                    {
                        m_acContextMenuStrip.Items[0].Text = Resources.IDS_ACQUIRE_TEXT + " " + acqDefFromClassName.SourceProperty.ToString();
                        m_acContextMenuStrip.Items[1].Text = Resources.IDS_LOCAL_TEXT;
                        // ContextMenuStrip.Show(Point) takes screen coordinates, so the menu opens
                        // at the top-right corner of m_BitmapRect read as a screen position.
                        Point location = new Point(m_BitmapRect.X + m_BitmapRect.Width, m_BitmapRect.Y);
                        m_acContextMenuStrip.Show(location);
                        result = true;
                    }
                }
            }
            catch (SystemException ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            return result;
        }

        /// <summary>
        /// Stops the timer so that each start prints once. With no installed printers it shows a
        /// message and returns. Otherwise it creates a grid printer starting at page 1, offers page
        /// ranges, and offers Selection only when rows or cells are selected. It prints only on OK,
        /// and m_bPrinting is cleared in finally on every path, including cancel and errors.
        /// </summary>
        void timerPrint_Tick(object sender, EventArgs e)
        {
            timerPrint.Stop();
            timerPrint.Enabled = false;
            try
            {
                if (PrinterSettings.InstalledPrinters.Count < 1)
                {
                    MessageBox.Show(Resources.IDS_DATAGRID_NOPRINTERS, Resources.IDS_INFO_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                m_dataGridPrinter = new(m_pnIDDataGridView, m_printDocument)
                {
                    m_iPageNumber = 1
                };
                PrintDialog printDialog = new PrintDialog();
                printDialog.Document = m_printDocument;
                printDialog.AllowSomePages = true;
                printDialog.UseEXDialog = true;
                if (m_pnIDDataGridView.SelectedRows.Count > 0 || m_pnIDDataGridView.SelectedCells.Count > 0)
                {
                    printDialog.AllowSelection = true;
                }
                if (DialogResult.OK == printDialog.ShowDialog())
                { m_printDocument.Print(); }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                m_bPrinting = false;
            }
        }
    }
}
