/*
 * Drives the grid's mouse context menus, keeps row selection in step with a list of database row
 * ids, and asks the data manager for the drawing entities to highlight or zoom to. A click is
 * hit-tested first. A left click on a cell can open the two-item acquisition menu. A right click
 * sets the visibility and enabled state of one shared context menu for cells, column headers or
 * row headers, then shows it. Highlighting and zooming both read the PnPID values of the selected
 * rows and fire a data manager event, then act on the row ids it returns. Lit ids are kept in
 * m_highlightedRids so they can be unlit later. Almost every path returns at once when the grid
 * has no PnPID column.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.DataGrid
{
    // we want to inherit from UserControl so that the control shows up in the Visual Studio UI
    // as a control we can drag to a form.  We don't want to have MS Designer generate do any code 
    // for us, so we don't put a
    // base class of UserControl on the form, but we still want the control to be a user control for 
    // the winform designer.
    public partial class PnPDataGridViewControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Handles mouse clicks on the grid: a left click on an acquisition cell shows the
        /// acquisition menu, a right click shows the context menu for cells, column headers
        /// and row headers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_pnIDDataGridView_MouseClick(object sender, MouseEventArgs e)
        {
            // Reset on every click, so a click that hits no cell or column header leaves these as
            // null and -1 instead of keeping the previous click's target.
            m_currentClickedCell = null; //reset the cell member
            m_lastRightClickedColumnIndex = -1; //reset the column index member
            try
            {
                // first check wether we have an PnPID column
                if (!m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
                {
                    // Without a PnPID column neither button does anything, although the two
                    // members above have already been reset.
                    return;
                }

                //Left click
                if (e.Button == MouseButtons.Left)
                {
                    // The hit test turns the click's client coordinates into a hit type plus row
                    // and column indices; the right-click branch does its own.
                    DataGridView.HitTestInfo ht = m_pnIDDataGridView.HitTest(e.X, e.Y); //get the hit testinfo from the DataGridView
                    if (ht.Type == DataGridViewHitTestType.ColumnHeader)
                    {
                        // remember the current cell and the selected row ids
                        m_selectedItemsList.Clear();
                        // A left click on a column header stores the current row's PnPID and
                        // column index, with -1 meaning none, and the ids of all selected rows.
                        m_currentColumnIndex = -1;
                        m_currentIdval = -1;
                        if (m_pnIDDataGridView.CurrentCell != null && m_pnIDDataGridView.CurrentCell.Value != null)
                        {
                            DataGridViewRow row = m_pnIDDataGridView.CurrentRow;
                            // Convert.ToInt32 throws on a DBNull value; the outer catch reports
                            // that through HandleException.
                            m_currentIdval = Convert.ToInt32(row.Cells[PnPDatabase.PnPID].Value);
                            m_currentColumnIndex = m_pnIDDataGridView.CurrentCell.ColumnIndex;
                        }
                        foreach (DataGridViewRow dr in m_pnIDDataGridView.SelectedRows)
                        {
                            // Rows whose PnPID is DBNull are not recorded.
                            if (dr.Cells[PnPDatabase.PnPID].Value != System.DBNull.Value)
                            {
                                int id = System.Convert.ToInt32(dr.Cells[PnPDatabase.PnPID].Value);
                                // Only the keys matter; the indexer overwrites a repeated id where
                                // Add would throw.
                                m_selectedItemsList[id] = 0;
                            }
                        }
                    }

                    if (ht.Type == DataGridViewHitTestType.Cell)
                    {
                        // While this flag is false, a cell click only sets it (below) and opens no
                        // menu; the acquisition menu is considered only once it is already true.
                        if (m_bCurrentCellClicked)
                        {
                            IPnPAcquisiteCell cell = m_pnIDDataGridView.CurrentCell as IPnPAcquisiteCell;
                            // Read-only acquisition properties (see IsAcquisitionPropertyReadOnly)
                            // never get the menu.
                            if (cell != null && !IsAcquisitionPropertyReadOnly(cell))
                            {
                                if (cell.IsAquisite.Equals(true))
                                {
                                    // m_BitmapRect is held in screen coordinates, so the click
                                    // point is converted before the test; a click outside the
                                    // rectangle opens nothing.
                                    Point screenCoords = m_pnIDDataGridView.PointToScreen(e.Location);

                                    if (m_BitmapRect.Contains(screenCoords))
                                    {
                                        // The menu is anchored at the rectangle's top-right
                                        // corner, e.g. a rect at (100,200) with width 16 gives
                                        // (116,200).
                                        Point menustrippoint = new Point(m_BitmapRect.X + m_BitmapRect.Width, m_BitmapRect.Y);
                                        // A null definition means no acquisition is defined for
                                        // this class and property, and no menu is shown.
                                        PnPAcquisitionDefinition PnPAcquisitionDef = AcPpDataGrid.GetAcqDefFromClassName(ProjectPart, cell.ClassName, cell.PropertyName);

                                        if (PnPAcquisitionDef != null)
                                        {
                                            // The menu is filled and shown only when it has
                                            // exactly two items: index 0 for acquire and index 1
                                            // for local.
                                            if (m_acContextMenuStrip.Items.Count.Equals(2))
                                            {
                                                // Acquire menu
                                                m_acContextMenuStrip.Items[0].Text = PnPDataGrid.Properties.Resources.IDS_ACQUIRE_TEXT + " " + PnPAcquisitionDef.SourceProperty.ToString();
                                                // assign Local
                                                m_acContextMenuStrip.Items[1].Text = PnPDataGrid.Properties.Resources.IDS_LOCAL_TEXT;
                                                // show the menu at the appropriate position
                                                m_acContextMenuStrip.Show(menustrippoint);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        m_bCurrentCellClicked = true;
                    }
                }
                //Right click 
                if (e.Button == MouseButtons.Right)
                {
                    // Right click: the menu layout depends on whether a cell, a column header or a
                    // row header was hit.
                    DataGridView.HitTestInfo ht = m_pnIDDataGridView.HitTest(e.X, e.Y);

                    if (ht.Type == DataGridViewHitTestType.Cell)
                    {
                        // The bounds check guards the indexer below; a cell hit outside these
                        // ranges takes the else branch, which disables the filter items.
                        if (ht.RowIndex >= 0 && ht.RowIndex <= (m_pnIDDataGridView.Rows.Count - 1) && ht.ColumnIndex >= 0)
                        {
                            // The clicked cell is kept in m_currentClickedCell for the rest of the
                            // menu setup and for use after the menu closes.
                            m_currentClickedCell = (m_pnIDDataGridView.Rows[ht.RowIndex].Cells[ht.ColumnIndex]);
                            filterBySelectionToolStripMenuItem.Enabled = true;
                            filterExcludingSelectionToolStripMenuItem.Enabled = true;
                            filterForToolStripMenuItem.Enabled = true;


                            // if the right clicked cell is none of the selected cells,
                            // reset all selection and make this right clicked cell 
                            // as the only selected cell
                            if (!m_pnIDDataGridView.SelectedCells.Contains(m_pnIDDataGridView.Rows[ht.RowIndex].Cells[ht.ColumnIndex]))
                            {
                                // Right-clicking a cell outside the current selection makes it the
                                // only selection; right-clicking inside a multi-cell selection
                                // keeps that selection intact.
                                SetCurrentCellValue(null);
                                m_pnIDDataGridView.ClearSelection();
                                foreach (DataGridViewRow row in m_pnIDDataGridView.Rows)
                                {
                                    if (row.Selected)
                                    {
                                        row.Selected = false;
                                    }
                                }
                                m_pnIDDataGridView.Rows[ht.RowIndex].Cells[ht.ColumnIndex].Selected = true;
                            }
                            
                            // Copy needs exactly one selected cell; cut also needs a writable
                            // column, e.g. two selected cells disable both.
                            if (m_pnIDDataGridView.SelectedCells.Count == 1)
                            {
                                copyToolStripMenuItem.Enabled = true;

                                if (m_pnIDDataGridView.Columns[ht.ColumnIndex].ReadOnly == false)
                                {
                                    cutToolStripMenuItem.Enabled = true;
                                }
                                else
                                {
                                    cutToolStripMenuItem.Enabled = false;
                                }
                            }
                            else
                            {
                                copyToolStripMenuItem.Enabled = false;
                                cutToolStripMenuItem.Enabled = false;
                            }
                            // Enabling Paste Menu item
                            if (Clipboard.ContainsText() && VerifyCellPaste())
                            {
                                // Paste needs text on the clipboard and VerifyCellPaste's
                                // approval; later checks can still turn it off.
                                pasteToolStripMenuItem.Enabled = true;
                            }
                            else
                            {
                                pasteToolStripMenuItem.Enabled = false;
                            }
                        }
                        else
                        {
                            // Filter items are disabled for a cell hit whose indices fall outside
                            // the bounds checked above.
                            filterBySelectionToolStripMenuItem.Enabled = false;
                            filterExcludingSelectionToolStripMenuItem.Enabled = false;
                            filterForToolStripMenuItem.Enabled = false;

                        }

                        // enable or disable zoom to
                        // bug#54007
                        if (m_pnIDDataGridView.Rows[ht.RowIndex].Selected && m_bReportPreview == false && DoesPnIDObjectAllowZoom(m_pnIDDataGridView.Rows[ht.RowIndex]))
                        {
                            // Zoom To needs the row to be selected, the grid not to be in report
                            // preview, and the row's PnPID to have drawing links.
                            zoomToToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            zoomToToolStripMenuItem.Enabled = false;
                        }

                        //Bug - 20263
                        if (pasteToolStripMenuItem.Enabled == true && String.Compare(m_pnIDDataGridView.Columns[ht.ColumnIndex].DataPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The Tag column, matched case-insensitively on DataPropertyName,
                            // never allows paste; the next check applies the same rule to cut.
                            pasteToolStripMenuItem.Enabled = false;
                        }
                        //Bug - 20263
                        if (cutToolStripMenuItem.Enabled == true && String.Compare(m_pnIDDataGridView.Columns[ht.ColumnIndex].DataPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            cutToolStripMenuItem.Enabled = false;
                        }

                        //Bug#75817
                        //To Show File page item only for FileCell & Configure datagrid/symbol page
                        ShowCellMenuItems();

                        // ShowCellMenuItems has just reset the visibility for a cell, hiding
                        // accept and reject, so the accept/reject check below must run after it or
                        // its result would be overwritten.
                        filterForToolStripMenuItem.CommandText = string.Empty;
                        DataGridViewCell processCell = m_pnIDDataGridView.Rows[ht.RowIndex].Cells[ht.ColumnIndex];
                        {
                            // Accept and Reject appear only when the grid has imported cells and
                            // this cell's (PnPID, column name) key is in changeCells.
                            bool isAcceptReject = false;
                            if (HasImportedCells())
                            {
                                DataGridViewRow row = m_pnIDDataGridView.Rows[ht.RowIndex];
                                if (row.Cells[PnPDatabase.PnPID].Value != DBNull.Value)
                                {
                                    // The key pairs the row's PnPID with the column name, e.g. a
                                    // cell in row 42 of column "Size" gives (42, "Size").
                                    MapCellKey key;
                                    key.id = Convert.ToInt32(row.Cells[PnPDatabase.PnPID].Value);
                                    key.colName = m_pnIDDataGridView.Columns[ht.ColumnIndex].Name;
                                    isAcceptReject = changeCells.ContainsKey(key);
                                }
                            }
                            // Checkbox cells never offer cut or paste, whatever was enabled above.
                            if (processCell is PnPDataGridViewCheckBoxCell)
                            {
                                cutToolStripMenuItem.Enabled = false;
                                pasteToolStripMenuItem.Enabled = false;
                            }

                            if (processCell != null)
                            {
                                if (isAcceptReject)
                                {
                                    toolStripSeparator4.Visible = true;
                                    acceptToolStripMenuItem.Visible = true;
                                    rejectToolStripMenuItem.Visible = true;
                                }
                            }
                        }
                    }
                    else if (ht.Type == DataGridViewHitTestType.ColumnHeader)
                    {
                        if ((ht.ColumnIndex >= 0) && (ht.ColumnIndex < m_pnIDDataGridView.Columns.Count))
                        {
                            // The column index is kept for the freeze, hide and filter items
                            // acting on this header.
                            m_lastRightClickedColumnIndex = ht.ColumnIndex;
                            ShowColumnHeaderMenuItems();
                            // Freeze and Unfreeze are mutually exclusive, following the column's
                            // Frozen state.
                            if (m_pnIDDataGridView.Columns[ht.ColumnIndex].Frozen == true)
                            {
                                freezeToolStripMenuItem.Enabled = false;
                                unFreezeToolStripMenuItem.Enabled = true;
                            }
                            else
                            {
                                freezeToolStripMenuItem.Enabled = true;
                                unFreezeToolStripMenuItem.Enabled = false;
                            }

                            // Unhide is enabled according to the m_HideClick flag.
                            unhideToolStripMenuItem.Enabled = m_HideClick;
                            // HideEnable only sets Enabled; whether Hide is visible was decided in
                            // ShowColumnHeaderMenuItems by the displayed column count.
                            HideEnable(m_pnIDDataGridView.Columns[ht.ColumnIndex]);

                            filterForToolStripMenuItem.CommandText = string.Empty;

                        }
                    }
                    else if (ht.Type == DataGridViewHitTestType.RowHeader)
                    {
                        // The row-header layout is set inline: filter and clipboard items are
                        // visible but disabled, while Remove Filter and Zoom To depend on state.
                        filterBySelectionToolStripMenuItem.Visible = true;
                        filterExcludingSelectionToolStripMenuItem.Visible = true;
                        filterForToolStripMenuItem.Visible = true;
                        removeFilterToolStripMenuItem.Visible = true;

                        //Bug#66159
                        cutToolStripMenuItem.Visible = true;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = true;
                        toolStripSeparator2.Visible = false;
                        zoomToToolStripMenuItem.Visible = true;
                        acceptToolStripMenuItem.Visible = false;
                        rejectToolStripMenuItem.Visible = false;
                        toolStripSeparator3.Visible = false;
                        freezeToolStripMenuItem.Visible = false;
                        unFreezeToolStripMenuItem.Visible = false;
                        toolStripSeparator5.Visible = false;
                        hideToolStripMenuItem.Visible = false;
                        unhideToolStripMenuItem.Visible = false;
                        toolStripSeparator1.Visible = true;
                        filterBySelectionToolStripMenuItem.Enabled = false;
                        filterExcludingSelectionToolStripMenuItem.Enabled = false;
                        filterForToolStripMenuItem.Enabled = false;

                        if (this.Filtered)
                        {
                            removeFilterToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            removeFilterToolStripMenuItem.Enabled = false;
                        }
                        //Bug#66159
                        copyToolStripMenuItem.Enabled = false;
                        cutToolStripMenuItem.Enabled = false;
                        pasteToolStripMenuItem.Enabled = false;

                        // A row-header click replaces any selection with that single row, so Zoom
                        // To and the menu act on that row alone.
                        SetCurrentCellValue(null);
                        m_pnIDDataGridView.ClearSelection();
                        foreach (DataGridViewRow row in m_pnIDDataGridView.Rows)
                        {
                            if (row.Selected)
                            {
                                row.Selected = false;
                            }
                        }
                        m_pnIDDataGridView.Rows[ht.RowIndex].Selected = true;

                        toolStripSeparator4.Visible = true;
                        // Unlike the cell branch, zoom here does not check report preview or
                        // whether the row was already selected; only the row's links decide.
                        if (DoesPnIDObjectAllowZoom(m_pnIDDataGridView.Rows[ht.RowIndex]))
                        {
                            zoomToToolStripMenuItem.Enabled = true;
                        }
                        else
                        {
                            zoomToToolStripMenuItem.Enabled = false;
                        }
                        freezeToolStripMenuItem.Enabled = false;
                        unFreezeToolStripMenuItem.Enabled = false;
                        // Hide & UnHide is Disabled
                        hideToolStripMenuItem.Enabled = false;
                        unhideToolStripMenuItem.Enabled = false;

                    }
                    else
                    {
                        // Other hit types, such as empty grid area, show no menu.
                        return;
                    }

                    // Remove Filter is set again for all three hit types before the menu opens.
                    if (Filtered)
                    {
                        removeFilterToolStripMenuItem.Enabled = true;
                    }
                    else
                    {
                        removeFilterToolStripMenuItem.Enabled = false;
                    }
                    // Show the popup menu at the current mouse position.
                    m_pnpDataGridContextMenuStrip.Show(m_pnIDDataGridView, new Point(e.X, e.Y));
                }
            }
            catch (Exception excep)
            {
                // display the error to a common error handler
                AcPpDataGrid.HandleException(excep);
            }
        }

        /// <summary>
        /// Returns true when the bound column is read-only, or when the mode is not "DrawingView"
        /// and the property is Tag (PnPDatabase.CompareIdentifiers returning 0). A null cell
        /// returns false. E.g. Tag in any other mode is read-only, while Tag in DrawingView is
        /// editable unless its column is read-only.
        /// </summary>
        private bool IsAcquisitionPropertyReadOnly(IPnPAcquisiteCell acqCell)
        {
            if (acqCell == null)
                return false;

            return (acqCell.IsBoundColumnReadOnly || ((ParentControl.ModeId != "DrawingView") && PnPDatabase.CompareIdentifiers(acqCell.PropertyName, "Tag") == 0));
        }

        /// <summary>
        /// Enables the hide option for the column.
        /// </summary>
        /// <param name="column"></param>
        private void HideEnable(DataGridViewColumn column)
        {
            // Sets only Enabled; visibility of the Hide item is governed by
            // ShowColumnHeaderMenuItems.
            hideToolStripMenuItem.Enabled = true;
        }

        //Bug#75817-Making ShowCellMenuItems
        private void ShowCellMenuItems()
        {
            // Cell layout: clipboard, Zoom To and the separator above accept/reject are visible,
            // while accept/reject and the freeze/hide items are hidden. The filter-by items are
            // enabled; filterFor's Enabled is left untouched.
            cutToolStripMenuItem.Visible = true;
            copyToolStripMenuItem.Visible = true;
            pasteToolStripMenuItem.Visible = true;

            toolStripSeparator2.Visible = false;
            zoomToToolStripMenuItem.Visible = true;
            toolStripSeparator4.Visible = true;
            acceptToolStripMenuItem.Visible = false;
            rejectToolStripMenuItem.Visible = false;

            toolStripSeparator3.Visible = false;
            freezeToolStripMenuItem.Visible = false;
            unFreezeToolStripMenuItem.Visible = false;

            filterBySelectionToolStripMenuItem.Enabled = true;
            filterExcludingSelectionToolStripMenuItem.Enabled = true;

            toolStripSeparator5.Visible = false;
            hideToolStripMenuItem.Visible = false;
            unhideToolStripMenuItem.Visible = false;
        }

        //Bug#75817-Making ShowColumnHeaderMenuItems
        private void ShowColumnHeaderMenuItems()
        {
            // Column-header layout, roughly the inverse of ShowCellMenuItems: clipboard, zoom and
            // accept/reject are hidden, while freeze, unfreeze and unhide are shown.
            cutToolStripMenuItem.Visible = false;
            copyToolStripMenuItem.Visible = false;
            pasteToolStripMenuItem.Visible = false;
            toolStripSeparator2.Visible = false;
            toolStripSeparator4.Visible = false;

            acceptToolStripMenuItem.Visible = false;
            rejectToolStripMenuItem.Visible = false;
            zoomToToolStripMenuItem.Visible = false;
            toolStripSeparator3.Visible = false;
            freezeToolStripMenuItem.Visible = true;
            unFreezeToolStripMenuItem.Visible = true;

            filterBySelectionToolStripMenuItem.Enabled = false;
            filterExcludingSelectionToolStripMenuItem.Enabled = false;

            toolStripSeparator5.Visible = true;
            // DisplayedColumnCount(false) counts only fully displayed columns, so with one full
            // and one partly scrolled column Hide is not shown.
            if (m_pnIDDataGridView.DisplayedColumnCount(false) > 1)
            {
                hideToolStripMenuItem.Visible = true;
            }
            else
            {
                hideToolStripMenuItem.Visible = false;
            }
            unhideToolStripMenuItem.Visible = true;
        }

        // when the user pressed on the dataspinner's button, we receive
        // an event that the record index has changed and that we should respond accordingly
        private void m_datagridRowSpinner_RecordIndexChangedEvent(object sender, DataGridViewRowSpinner.RecordIndexChangedArgs args)
        {
            try
            {
                // The flag is cleared only around ClearSelection; it is set back before the new
                // row is selected, so that selection is handled normally.
                m_gridViewRebuildComplete = false; // to avoid Event firing in Selection Change

                m_pnIDDataGridView.ClearSelection();

                m_gridViewRebuildComplete = true;
                // newIndex is 1-based and 0 selects nothing, e.g. newIndex 3 selects grid row 2.
                if (args.newIndex != 0)
                {
                    m_pnIDDataGridView.Rows[args.newIndex - 1].Selected = true;
                    // The row's first visible cell becomes the current cell, and focus moves to
                    // the grid.
                    DataGridViewCell cell = FirstVisibleCell(m_pnIDDataGridView.Rows[args.newIndex - 1]);
                    SetCurrentCellValue(cell);
                    this.m_pnIDDataGridView.Focus();
                }
            }
            catch (Exception e)
            {
                AcPpDataGrid.HandleException(e);
            }
        }

        // this is used to highlight the entity in the drawing which corresponds to the currently 
        // selected row(s)
        // used to initiate calling a chain of functions to cause the highlight
        private void HighLightEntity()
        {
            // Runs one full cycle: unlight the previous set, collect the PnPIDs of the selected
            // rows, let the data manager's handlers fill ResultRowIds, then light and record each
            // result.
            try
            {
                // if the grid doesn't have the pnpid column exit.
                if (!m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
                    return;

                // clear the current highlighted items
                ClearHiglightedEntities();

                PnPRowIdArray rids = new PnPRowIdArray();
                foreach (DataGridViewRow row in m_pnIDDataGridView.SelectedRows)
                {
                    DataGridViewCell cell = row.Cells[PnPDatabase.PnPID];
                    if (cell != null && cell.Value != System.DBNull.Value && !row.IsNewRow)
                    {
                        // The PnPID is parsed from its string form; a non-integer value throws and
                        // is reported by the catch below.
                        int parentRowId = int.Parse(cell.Value.ToString());
                        rids.AddLast(parentRowId);
                    }
                }

                PnPDataManagerHighlightRowIdsNeededEventArgs args = new PnPDataManagerHighlightRowIdsNeededEventArgs(DataManager, rids);
                if (DataManager != null) DataManager.FireHighlightRowsIdsNeeded(this, args);
                foreach (int id in args.ResultRowIds)
                {
                    Light(id, true);
                    // Recording each lit id lets ClearHiglightedEntities unlight exactly this set
                    // next time.
                    m_highlightedRids.Add(id);
                }
                // The screen is refreshed once, after all entities are lit.
                Utils.UpdateScreen();
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void ClearHiglightedEntities()
        {
            // Each recorded id is unlit before the list is emptied, so after this call nothing
            // this grid lit stays lit.
            foreach (int rowId in m_highlightedRids)
            {
                Light(rowId, false);
            }
            m_highlightedRids.Clear();
        }

        // called when Filtering Rows
        public void SelectRows(PnPRowIdArray rowids)
        {
            // A null or empty list returns before anything changes, so the current selection and
            // row visibility stay as they are.
            if (rowids == null || rowids.Count == 0)
                return;

            // if the grid doesn't have the pnpid column exit.
            if (!m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
                return;

            // Maps each row id to its position in rowids, e.g. [7,3,9] gives {7:0, 3:1, 9:2}; a
            // repeated id keeps its last position.
            Dictionary<int, int> dic = new Dictionary<int, int>();
            int Index = 0;
            foreach (int rowId in rowids)
            {
                dic[rowId] = Index++;
            }

            try
            {
                // The current cell is cleared first, then every row is visited once.
                SetCurrentCellValue(null);
                int lastIndex = -1; //set it to the end

                foreach (DataGridViewRow row in m_pnIDDataGridView.Rows)
                {
                    DataGridViewCell cell = row.Cells[PnPDatabase.PnPID];
                    if (cell.Value == System.DBNull.Value || row.IsNewRow)
                    {
                        // Rows without a PnPID are deselected; in ShowSelected mode they are also
                        // hidden, otherwise shown. The new row is only deselected.
                        if (!row.IsNewRow)
                        {
                            if (m_parentControl != null && m_parentControl.ShowSelected == true)
                            {
                                row.Visible = false;
                            }
                            else
                            {
                                row.Visible = true; //Show Rows has to be true while filtering the tags
                            }
                        }
                        if (row.Selected)
                        {
                            row.Selected = false;
                        }
                    }
                    else
                    {
                        // Listed rows are selected and, in ShowSelected mode, shown; other rows
                        // are deselected and hidden in that mode, otherwise made visible.
                        int rowId = int.Parse(cell.Value.ToString());
                        if (dic.ContainsKey(rowId))
                        {
                            int index = dic[rowId];
                            if (m_parentControl != null && m_parentControl.ShowSelected == true)
                            {
                                row.Visible = true;
                            }
                            // The grid row holding the id at rowids' last position is remembered,
                            // e.g. the row with PnPID 9 for [7,3,9].
                            if (index == rowids.Count - 1)
                                lastIndex = row.Index; //remember the last one as the one we want to make first 
                            if (!row.Selected)
                            {
                                row.Selected = true;
                            }
                        }
                        else
                        {
                            if (row.Selected)
                            {
                                row.Selected = false;
                            }
                            if (m_parentControl != null && m_parentControl.ShowSelected == true)
                            {
                                row.Visible = false;
                            }
                            else
                            {
                                row.Visible = true;
                            }
                        }
                    }
                }
                // Scrolls that row to the top only when the grid is taller than the header plus
                // that row, e.g. 200 > 23 + 22.
                if (lastIndex >= 0 && m_pnIDDataGridView.Height > (m_pnIDDataGridView.ColumnHeadersHeight + m_pnIDDataGridView.Rows[lastIndex].Height))
                {
                    m_pnIDDataGridView.FirstDisplayedScrollingRowIndex = lastIndex;
                }

            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        // this function is used to zoom to the objects in the drawing when the user presses on the 
        // zoom to menu button.
        public void ZoomToEntity()
        {
            // Nothing happens when HighlightFromSelected is set, without a PnPID column, without
            // an active document, or while the editor is not quiescent.
            if (HighlightFromSelected) return;
            // if the grid doesn't have the pnpid column exit.
            if (!m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
                return;

            AutoCAD.ApplicationServices.Document drawing = AcadApplication.DocumentManager.MdiActiveDocument;
            if (drawing == null || !drawing.Editor.IsQuiescent)
                return;
            try
            {
                // Object ids are grouped by the key GetDrawingPath returns for their drawing id.
                Dictionary<string, PpObjectIdArray> dwgpath2objectIds = new Dictionary<string, PpObjectIdArray>();

                PnPRowIdArray rids = new PnPRowIdArray();
                foreach (DataGridViewRow row in m_pnIDDataGridView.SelectedRows)
                {
                    DataGridViewCell cell = row.Cells[PnPDatabase.PnPID];
                    if (cell != null && cell.Value != System.DBNull.Value && !row.IsNewRow)
                    {
                        int parentRowId = int.Parse(cell.Value.ToString());
                        rids.AddLast(parentRowId);
                    }
                }

                // As in HighLightEntity, the data manager's handlers decide which row ids in
                // ResultRowIds are acted on.
                PnPDataManagerZoomToSelectionEventArgs args = new PnPDataManagerZoomToSelectionEventArgs(DataManager, rids);
                if (DataManager != null) DataManager.FireZoomToSelection(this, args);
                foreach (int rowId in args.ResultRowIds)
                {
                    try
                    {
                        // if this test fails, there is no entity associated with the rowid
                        string className = pnpDatabase.GetRowTableName(rowId);

                        // Any exception for a row id skips that id through the empty catch, and
                        // the remaining ids are still processed.
                        PpObjectIdArray ids = DLManager.FindAcPpObjectIds(rowId, false);
                        foreach (PpObjectId id in ids)
                        {
                            int dwgid = id.DwgId;
                            string dwgpath = GetDrawingPath(dwgid);
                            if (!dwgpath2objectIds.ContainsKey(dwgpath))
                            {
                                dwgpath2objectIds.Add(dwgpath, new PpObjectIdArray());
                            }
                            
                            // The Contains check keeps each object id once per group.
                            if (!(dwgpath2objectIds[dwgpath].Contains(id)))
                            dwgpath2objectIds[dwgpath].AddLast(id);
                        }
                    }
                    catch { }
                }
                // If the active drawing has a positive drawing id and a group keyed by its
                // FingerprintGuid, only that group is zoomed. Otherwise highlights are cleared and
                // only the first group the enumeration yields is zoomed, because the loop returns
                // after one pass.
                if (!(DLManager.GetDrawingId(drawing.Database) > 0 && dwgpath2objectIds.ContainsKey(drawing.Database.FingerprintGuid)))
                {
                    ClearHiglightedEntities();
                    foreach (KeyValuePair<string, PpObjectIdArray> p in dwgpath2objectIds)
                    {
                        CommonUIUtils.acppZoomToEntities(p.Value, ProjectPart);
                        return;
                    }
                }
                else
                {
                    CommonUIUtils.acppZoomToEntities(dwgpath2objectIds[drawing.Database.FingerprintGuid], ProjectPart);
                }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        // returns whether the specified row id has a corresponding zoomable pnp object in the drawing
        // prevents zoom to functionality for a row which does not have a corresponding object
        private bool DoesPnIDObjectAllowZoom(DataGridViewRow row)
        {
            try
            {
                // A null row, missing cell, null or DBNull value, or the new row all mean no zoom.
                if (row == null)
                    return false;

                DataGridViewCell cell = row.Cells[PnPDatabase.PnPID];
                if (cell == null)
                    return false;

                if (cell.Value == null || cell.Value.Equals(System.DBNull.Value) || row.IsNewRow)
                    return false;

                // A parse failure is reported and returns false, so the menu code gets a disabled
                // item and no exception.
                int rowId = int.Parse(cell.Value.ToString());

                return DoesObjectAllowZoom(rowId);
            }
            catch (Exception e)
            {
                AcPpDataGrid.HandleException(e);
                return false;
            }
        }

        private bool DoesObjectAllowZoom(int pnpId)
        {
            try
            {
                // Returns true exactly when HasLinks reports links for the id; an exception from
                // either call is reported and gives false.
                string objType = DLManager.GetObjectClassname(pnpId);
                if (!DLManager.HasLinks(pnpId, false))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                AcPpDataGrid.HandleException(e);
                return false;
            }
        }

        private string GetDrawingPath(int dwgId)
        {
            // Only a PnPDataGridMainFrame parent can resolve drawing paths; any other parent gives
            // string.Empty.
            PnPDataGridMainFrame frame = m_parentControl as PnPDataGridMainFrame;
            if (frame != null)
            {
                return frame.GetDrawingPath(dwgId);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This is called when the user puts a check-mark in the Show Selected checkbox on the form.
        /// If it's checked, we only show the selected rows', otherwise ,we show all rows again.
        /// </summary>
        /// <param name="show"></param>
        public void ShowAllRows(bool show)
        {
            try
            {
                // clear the current highlighted items
                if (!show)
                    SetCurrentCellValue(null);

                // SharedRow avoids unsharing rows while checking them. A shared row has Index -1,
                // so when hiding it is fetched again through the indexer, which unshares it before
                // Visible is set.
                for (int i = 0; i < m_pnIDDataGridView.Rows.Count; ++i)
                {
                    DataGridViewRow row = m_pnIDDataGridView.Rows.SharedRow(i);
                    if (row.Index == -1 && show == false)
                    {
                        row = m_pnIDDataGridView.Rows[i];
                        row.Visible = show;
                        continue;
                    }
                    // Rows taken from the non-shared path skip the new row; every other row gets
                    // Visible equal to show.
                    if (!row.IsNewRow)
                        row.Visible = show;
                }
            }
            catch (Exception e)
            {
                AcPpDataGrid.HandleException(e);
            }
        }

        public void UnSelectAllRows()
        {
            // Clears cell and row selection only; it does not call SetCurrentCellValue, unlike the
            // other paths here.
            m_pnIDDataGridView.ClearSelection();
        }

        // control size has changed, so the scrollbars may have changed as well
        private void m_pnIDDataGridView_ClientSizeChanged(object sender, EventArgs e)
        {
            // A size change can add or remove the need for horizontal scrolling, so the scroll bar
            // is recalculated.
            ReSetDataGridHScrollBar(false);
        }

        private void m_pnIDDataGridView_ColumnAdded(object sender, System.Windows.Forms.DataGridViewColumnEventArgs e)
        {
            try
            {
                // A new column changes the total width, so the scroll bar is recalculated; any
                // error goes to the common handler.
                ReSetDataGridHScrollBar(false);
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
    }
}
