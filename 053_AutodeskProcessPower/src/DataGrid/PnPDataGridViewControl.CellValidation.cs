/*
 * Pastes clipboard text into the selected grid cells, wires handlers onto the in-place editors,
 * checks typed values, reports data errors and formats cells for display. When a DataManager is
 * attached, each edit goes through its events in a fixed order: BeginCellEdit, CellValidating, the
 * value write, CellValidated, then EndCellEdit. A listener can cancel at either of the first two
 * steps. Combo editors can grow their item lists from typed text, so a free-typed value stays
 * selectable afterwards. Formatting applies several layers in turn, so later layers override
 * earlier ones: theme colours, DataManager formatting, read-only styling, imported-change
 * highlighting and document-report path resolution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Properties = PnPDataGrid.Properties;

namespace Autodesk.ProcessPower.DataGrid;

public partial class PnPDataGridViewControl : UserControl
{
    /// <summary>
    /// Writes the same clipboard text into every selected cell. Nothing happens if the clipboard
    /// holds no text or VerifyCellPaste returns false. A cancel from the DataManager skips only
    /// that cell, and no EndCellEdit is fired for a skipped cell. Exceptions go to
    /// AcPpDataGrid.HandleException, so a failure stops the loop partway and earlier cells keep
    /// their new values.
    /// </summary>
    private void PerformPaste() {
        if (!Clipboard.ContainsText()) return;

        // Tracks whether a modeless operation was opened, so that the finally block closes only
        // one this method started.
        bool StartedModelessOp = false;
        try {
            if (!VerifyCellPaste()) return;

            string TextToPaste = Clipboard.GetText();
            Document ActiveDoc = AcApplication.DocumentManager.MdiActiveDocument;

            for (int i = 0; i < m_pnIDDataGridView.SelectedCells.Count; i++) {
                DataGridViewCell Cell = m_pnIDDataGridView.SelectedCells[i];

                int RowIdx = Cell.RowIndex;
                int ColIndex = Cell.ColumnIndex;

                if (DataManager != null) {
                    PnPDataManagerBeginCellEditEventArgs PrepareEvArgs = new PnPDataManagerBeginCellEditEventArgs(DataManager, RowIdx, ColIndex, ActiveDoc);
                    DataManager.DMDataView.FireBeginCellEdit(this, PrepareEvArgs);
                    // A listener refused the edit before it began, so this cell is left untouched
                    // and the loop moves to the next one.
                    if (PrepareEvArgs.Cancel == true) continue;

                    // The pasted text is offered to listeners as the proposed value, as if the
                    // user had typed it into this cell.
                    PnPDMCellValidatingEventArgs ValidatingEventArgs = new PnPDMCellValidatingEventArgs(DataManager, RowIdx, ColIndex, TextToPaste);
                    DataManager.DMDataView.FireCellValidating(this, ValidatingEventArgs);
                    if (ValidatingEventArgs.Cancel == true) {
                        ValidatingEventArgs.Cancel = true;
                        continue;
                    }

                }

                // The modeless operation is opened just before the first real write, so a paste in
                // which every cell is cancelled never opens one.
                if (StartedModelessOp == false) {
                    StartModelessOperation();
                    StartedModelessOp = true;
                }

                // Passing true brackets the write with BeginEdit/EndEdit on the row's bound
                // PnPRowView, so each cell is committed to its row on its own.
                SetCellValue(Cell, TextToPaste, true);

                // Validated and EndCellEdit fire only for cells that were written, in the same
                // order as an interactive edit.
                if (DataManager != null) {
                    PnPDMCellValidatedEventArgs ValidatedEventArgs = new PnPDMCellValidatedEventArgs(DataManager, RowIdx, ColIndex);
                    DataManager.DMDataView.FireCellValidated(this, ValidatedEventArgs);

                    PnPDataManagerEndCellEditEventArgs PostfixEvArgs = new PnPDataManagerEndCellEditEventArgs(DataManager, RowIdx, ColIndex);
                    DataManager.DMDataView.FireEndCellEdit(this, PostfixEvArgs);
                }

            }

        }
        catch (ExternalException error) {
            AcPpDataGrid.HandleException(error);
        }
        catch (Exception error) {
            AcPpDataGrid.HandleException(error);
        }
        finally {
            // Runs on success and on exception, so the operation opened for the first written cell
            // is always closed.
            if (StartedModelessOp == true) {
                EndModelessOperation();
            }
        }
    }

    /// <summary>
    /// A null cell is ignored. With bEndRowEdit the row's DataBoundItem is cast to PnPRowView; a
    /// null item means no BeginEdit/EndEdit bracket, and a bound item of another type throws, which
    /// the catch hands to HandleException.
    /// </summary>
    void SetCellValue(DataGridViewCell cell, object value, bool bEndRowEdit) {
        try {
            if (cell == null) return;

            PnPRowView View = null;
            if (bEndRowEdit) View = (PnPRowView)m_pnIDDataGridView.Rows[cell.RowIndex].DataBoundItem;
            if (View != null) View.BeginEdit();
            cell.Value = value;
            if (View != null) View.EndEdit();

        }
        catch (Exception error) {
            AcPpDataGrid.HandleException(error);
        }
    }

    /// <summary>
    /// m_lastRightClickedColumnIndex of -1 means no column was right-clicked, so nothing is hidden.
    /// Otherwise the column index is recorded under the current mode and view name, so the user's
    /// choice can be reapplied later.
    /// </summary>
    private void hideToolStripMenuItem_Click(object sender, EventArgs e) {
        if (m_lastRightClickedColumnIndex != -1) {
            m_pnIDDataGridView.Columns[m_lastRightClickedColumnIndex].Visible = false;
            ReSetDataGridHScrollBar(false);
            m_HideClick = true;
            // The per-view list is created the first time a column of this view is hidden.
            if (!UserHiddenColumns(ParentControl.ModeId).Contains(m_viewName)) {
                UserHiddenColumns(ParentControl.ModeId).Add(m_viewName, new List<int>());
            }

            (UserHiddenColumns(ParentControl.ModeId)[m_viewName] as List<int>).Add(m_lastRightClickedColumnIndex);
        }

    }

    /// <summary>
    /// Makes every column visible, then re-hides the columns that are hidden automatically, so only
    /// the user's own hides are undone. ShowAllColumns must run first because the later hide calls
    /// expect to start from all columns shown.
    /// </summary>
    private void unhideToolStripMenuItem_Click(object sender, EventArgs e) {

        ShowAllColumns();
        HidePnPColumns();

        if (ParentControl != null && ParentControl.HideBlank) HideBlankColumns();

        ReSetDataGridHScrollBar(false);
        m_HideClick = false;

        // The user's recorded hidden indices for this view are cleared, so a reload does not hide
        // them again.
        if (UserHiddenColumns(ParentControl.ModeId).Contains(m_viewName)) {
            (UserHiddenColumns(ParentControl.ModeId)[m_viewName] as List<int>).Clear();
        }
    }

    /// <summary>
    /// Hooks handlers onto the editing control that the grid is about to show. The grid reuses
    /// these controls between cells, so each handler is removed before it is added, leaving at most
    /// one subscription per control. The handlers chosen depend on the editor kind and on the
    /// current cell's class.
    /// </summary>
    private void m_pnIDDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
        if (e.Control is DataGridViewTextBoxEditingControl) {
            // Text editors get numeric checking through Control_Validating, and the control is
            // remembered in m_currentEditControl.
            e.Control.CausesValidation = true;
            e.Control.Validating -= Control_Validating;
            e.Control.Validating += Control_Validating;
            m_currentEditControl = e.Control;
        }
        else if (e.Control is DataGridViewComboBoxEditingControl) {
            ComboBox cb = e.Control as ComboBox;

            if (cb != null) {

                if (m_pnIDDataGridView.CurrentCell is PnPDataGridViewComboBoxCell) {
                    PnPDataGridViewComboBoxCell pnCell = (PnPDataGridViewComboBoxCell)m_pnIDDataGridView.CurrentCell;
                    // The editor takes its style from the cell, so a cell can be a free-text
                    // DropDown or a fixed DropDownList.
                    cb.DropDownStyle = pnCell.DropDownStyle;

                    cb.Validating -= Combo_Validating;
                    // Validating is attached only in DropDown style, because only that style lets
                    // the user type text that is not already in the list.
                    if (pnCell.DropDownStyle == ComboBoxStyle.DropDown) cb.Validating += Combo_Validating;

                }
                else if (m_pnIDDataGridView.CurrentCell is PnPDataGridViewSpecPartComboBoxCell pnCell) {
                    cb.Validating -= PropCombo_Validating;
                    if (pnCell.DropDownStyle == ComboBoxStyle.DropDown) cb.Validating += PropCombo_Validating;

                    // Spec-part editors also record the selected index and refresh their items
                    // each time the list opens.
                    cb.SelectedIndexChanged -= Combo_SelectedIndexChanged;
                    cb.SelectedIndexChanged += Combo_SelectedIndexChanged;

                    cb.DropDown -= SpecPartCombo_DropDown;
                    cb.DropDown += SpecPartCombo_DropDown;
                }
                else if (m_pnIDDataGridView.CurrentCell is PnPDataGridViewPropertyComboBoxCell propCell) {

                    cb.Validating -= PropCombo_Validating;
                    if (propCell.DropDownStyle == ComboBoxStyle.DropDown) cb.Validating += PropCombo_Validating;

                    string colName = m_pnIDDataGridView.CurrentCell.OwningColumn.DataPropertyName;

                    // Size and Spec columns are matched by DataPropertyName without regard to
                    // case, and refresh their item lists just before the drop-down opens.
                    if (string.Compare(colName, PNPCOLNAME_SIZE, StringComparison.OrdinalIgnoreCase) == 0) {
                        cb.DropDown -= SizeCombo_DropDown;
                        cb.DropDown += SizeCombo_DropDown;
                    }
                    else if (string.Compare(colName, PNPCOLNAME_SPEC, StringComparison.OrdinalIgnoreCase) == 0) {
                        cb.DropDown -= SpecCombo_DropDown;
                        cb.DropDown += SpecCombo_DropDown;
                    }

                    // A null formatted value is treated as empty text.
                    string str = (m_pnIDDataGridView.CurrentCell.FormattedValue ?? string.Empty).ToString();
                    // If the cell's current text is not among the items (compared after trimming),
                    // it is added with an empty description to both the cell and the editor, so
                    // the editor can still show the existing value. Example: value " 2in" is
                    // looked up as "2in" but added as " 2in".
                    if (propCell.ContainsItem(str.Trim()) == false) {
                        PnPDataGridViewDescriptionComboBoxItem item = new PnPDataGridViewDescriptionComboBoxItem(str, "");
                        propCell.Items.Add(item);
                        PnPDataGridViewPropertyComboBox cbox = m_pnIDDataGridView.EditingControl as PnPDataGridViewPropertyComboBox;
                        // If the editing control is not a PnPDataGridViewPropertyComboBox, the
                        // item has been added only to the cell, not to the editor.
                        if (cbox == null) return;
                        cbox.Items.Add(item);
                        cbox.EditingControlFormattedValue = str;
                        cbox.Text = str;
                    }


                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the spec-part cell's items just before the list opens, then writes the cell's
    /// formatted value back into the editor's formatted value. It returns early if the current cell
    /// or the editing control is not of the expected type.
    /// </summary>
    private void SpecPartCombo_DropDown(object sender, EventArgs e) {
        if (m_pnIDDataGridView.CurrentCell is not PnPDataGridViewSpecPartComboBoxCell cell) return;
        UpdateSpecPartComboCell(ref cell, true);

        if (sender is not ComboBox comboBox) return;
        if (m_pnIDDataGridView.EditingControl is not PnPDataGridViewComboBox propComboBox) return;
        string str = (cell.FormattedValue ?? string.Empty).ToString();
        propComboBox.EditingControlFormattedValue = str;
    }

    /// <summary>
    /// Keeps the last selection in m_nSpecPartSelectedIndex; ComboBox reports -1 when nothing is
    /// selected.
    /// </summary>
    private void Combo_SelectedIndexChanged(object sender, EventArgs e) {
        if (sender is not ComboBox cb) return;
        m_nSpecPartSelectedIndex = cb.SelectedIndex;
    }

    /// <summary>
    /// Requires a non-null CurrentCell; matches on the column's DataPropertyName, ignoring case.
    /// </summary>
    private bool IsCurrentSizeCell() {
        if (string.Compare(m_pnIDDataGridView.CurrentCell.OwningColumn.DataPropertyName, PNPCOLNAME_SIZE, StringComparison.OrdinalIgnoreCase) == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same case-insensitive DataPropertyName test as IsCurrentSizeCell, against the Spec column
    /// name.
    /// </summary>
    private bool IsCurrentSpecCell() {
        if (string.Compare(m_pnIDDataGridView.CurrentCell.OwningColumn.DataPropertyName, PNPCOLNAME_SPEC, StringComparison.OrdinalIgnoreCase) == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Item lists are rebuilt on every drop-down, so they reflect the row's values at the moment
    /// the list is opened.
    /// </summary>
    private void SizeCombo_DropDown(object sender, EventArgs e) {
        UpdateCurrentSizeComboItems();
    }
    private void SpecCombo_DropDown(object sender, EventArgs e) {
        UpdateCurrentSpecComboItems();
    }

    // Test the Text enter in the control can conversion correct
    private void Control_Validating(object sender, CancelEventArgs e) {
        if (m_pnIDDataGridView.CurrentCell == null) return;
        if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Single
            && Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Int32
            && Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Double
            ) {
            return;
        }
        var tb = sender as DataGridViewTextBoxEditingControl;

        // The fallback text comes from the committed cell Value, not from the editor, so the
        // user's partial input is discarded; a null Value reverts to empty text.
        string OldText = null;
        if (m_pnIDDataGridView.CurrentCell.Value != null) OldText = m_pnIDDataGridView.CurrentCell.Value.ToString();
        try {
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Single && !string.IsNullOrEmpty(tb.Text))
                float.Parse(tb.Text);
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Int32 && !string.IsNullOrEmpty(tb.Text))
                int.Parse(tb.Text);
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Double && !string.IsNullOrEmpty(tb.Text))
                double.Parse(tb.Text);
        }
        catch (Exception) {
            tb.Text = OldText ?? string.Empty;
            MessageBox.Show(Properties.Resources.IDS_FLOAT_VALUE_NEEDED_WARNING, Properties.Resources.IDS_INPUT_DATA_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Adds typed text to the column template's items when it is missing (compared after trimming,
    /// stored untrimmed), then writes it into the current cell. Validation is never blocked,
    /// because e.Cancel is always false.
    /// </summary>
    private void Combo_Validating(object sender, CancelEventArgs e) {
        DataGridViewComboBoxEditingControl cbox = (DataGridViewComboBoxEditingControl)sender;
        if (cbox != null) {
            var dgv = cbox.EditingControlDataGridView;
            DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)dgv.Columns[dgv.CurrentCell.ColumnIndex].CellTemplate;
            if (cbox.EditingControlFormattedValue != null) {
                if (cb.Items.Contains(cbox.EditingControlFormattedValue.ToString().Trim()) == false) {
                    cb.Items.Add(cbox.EditingControlFormattedValue);
                }
            }

            int idx = cb.Items.IndexOf(cbox.EditingControlFormattedValue);
            var currentCell = (DataGridViewComboBoxCell)dgv.CurrentCell;
            currentCell.Value = cbox.EditingControlFormattedValue;
        }
        e.Cancel = false;
    }

    /// <summary>
    /// For a property combo editor with non-empty text that is not in the list, adds the text as an
    /// item to both the cell list and the editor, then sets it as the value. Text that is already
    /// listed is not written here. The Size column uses the current cell's own items; other columns
    /// use the column template's items.
    /// </summary>
    private void PropCombo_Validating(object sender, CancelEventArgs e) {
        if (sender is PnPDataGridViewPropertyComboBox cbox) {
            DataGridView dgv = cbox.EditingControlDataGridView;
            DataGridViewColumn column = dgv.Columns[dgv.CurrentCell.ColumnIndex];

            PnPDataGridViewPropertyComboBoxCell pncb = null;
            DataGridViewColumn sizeColumn = FindDataGridViewColumn(PNPCOLNAME_SIZE);
            int nSizeColumnIndex = -1;
            if (sizeColumn != null) {
                nSizeColumnIndex = sizeColumn.Index;
            }
            // When no Size column exists, nSizeColumnIndex stays -1, which never equals a real
            // column index, so the template branch is taken.
            if (dgv.CurrentCell.ColumnIndex == nSizeColumnIndex) {
                pncb = dgv.CurrentCell as PnPDataGridViewPropertyComboBoxCell;
            }
            else {
                pncb = column.CellTemplate as PnPDataGridViewPropertyComboBoxCell;
            }

            if (pncb != null) {
                if (!string.IsNullOrEmpty(cbox.Text) && pncb.ContainsItem(cbox.Text.ToString().Trim()) == false) {
                    PnPDataGridViewDescriptionComboBoxItem item = new PnPDataGridViewDescriptionComboBoxItem(cbox.Text, "");
                    pncb.Items.Add(item);
                    cbox.Items.Add(item);

                    pncb.Value = cbox.Text;
                    dgv.CurrentCell.Value = cbox.Text;
                }
            }
        }
        e.Cancel = false;
    }

    /// <summary>
    /// The DataManager gets the first veto. A cancel from it keeps focus in the cell and forces the
    /// in-progress edit to be abandoned. After that, numeric cells (Single, Int32, Double) are
    /// test-parsed, and empty text is accepted.
    /// </summary>
    private void m_pnIDDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
        try {
            if (m_pnIDDataGridView.CurrentCell == null) return;

            if (DataManager != null) {
                PnPDMCellValidatingEventArgs Validating =
                    new PnPDMCellValidatingEventArgs(DataManager, e.RowIndex, e.ColumnIndex, e.FormattedValue);

                DataManager.DMDataView.FireCellValidating(this, Validating);

                // Setting e.Cancel alone would leave the rejected text in the editor;
                // ForceCancelGridEdit is also called to abandon the edit.
                if (Validating.Cancel == true) {
                    e.Cancel = true;
                    ForceCancelGridEdit();
                    return;
                }

            }

            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Single
                && Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Int32
                && Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) != TypeCode.Double
                ) {
                return;
            }
            // The parsed results are discarded; each Parse call serves only to throw on text that
            // will not convert.
            string strValue = (string)e.FormattedValue;
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Single && !string.IsNullOrEmpty(strValue))
                float.Parse(strValue);
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Int32 && !string.IsNullOrEmpty(strValue))
                int.Parse(strValue);
            if (Type.GetTypeCode(m_pnIDDataGridView.CurrentCell.ValueType) == TypeCode.Double && !string.IsNullOrEmpty(strValue))
                double.Parse(strValue);
        }
        catch (Exception) {
            // A failed parse only returns focus to the grid. e.Cancel stays false, so this handler
            // does not block the cell from being left.
            m_pnIDDataGridView.Focus();
        }
    }

    /// <summary>
    /// Shows grid data errors as row and cell error text instead of letting the grid throw. Combo
    /// box cells and negative column indices are ignored and get no error text.
    /// </summary>
    private void m_pnIDDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e) {

        DataGridViewRow row = ((DataGridView)sender).Rows[e.RowIndex];
        if (row == null || e.ColumnIndex < 0) return;

        DataGridViewCell cell = row.Cells[e.ColumnIndex];
        if (cell == null) return;

        if (cell is DataGridViewComboBoxCell) {
            return;
        }

        string strError = string.Empty;
        // The type test is exact, so a subclass of PnPException falls to the generic branch that
        // shows the exception message.
        if (e.Exception.GetType() == typeof(PnPException)) {
            PnPException pnpError = (PnPException)e.Exception;
            if (pnpError.ErrorCode == PnPCompletionStatus.CancelForConstraint) {
                strError = Properties.Resources.IDS_EditBeCanceledForConstraint_Text;
            }
            else {
                // Example: an error code named X gives the generic cancel text followed by "(X)".
                strError = Properties.Resources.IDS_EditBeCanceled_Text + "(" + pnpError.ErrorCode.ToString() + ")";
            }
        }
        else {
            strError = Properties.Resources.IDS_EditBeCanceled_Text + e.Exception.Message;
        }

        row.ErrorText = strError;
        cell.ErrorText = strError;
        // The exception is suppressed because the error is already shown through ErrorText.
        e.ThrowException = false;
    }

    /// <summary>
    /// Forwards the grid's validated notification to DataManager listeners, using the same row and
    /// column indices; failures go to HandleException.
    /// </summary>
    private void m_pnIDDataGridView_CellValidated(object sender, DataGridViewCellEventArgs e) {
        try {
            DataGridViewCell CurrentCell = m_pnIDDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (CurrentCell == null) return;

            if (DataManager != null) {
                PnPDMCellValidatedEventArgs Validated = new PnPDMCellValidatedEventArgs(DataManager, e.RowIndex, e.ColumnIndex);
                DataManager.DMDataView.FireCellValidated(this, Validated);
            }
        }
        catch (Exception error) {
            AcPpDataGrid.HandleException(error);
        }
    }

    /// <summary>
    /// Calls the UserControl's Validate, which raises validation for the active child control, such
    /// as an open combo editor.
    /// </summary>
    private void ValidateComboBoxCell() {
        Validate();
    }


    /// <summary>
    /// Layers are applied in a fixed order: theme colours, then any value supplied by DataManager
    /// listeners, then read-only greying, then the checkbox DBNull fix, then yellow highlighting of
    /// imported changes, then path resolution for document reports.
    /// </summary>
    private void m_pnIDDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
        PaletteTheme CurPaletteTheme = ThemeManager.PaletteSettings.CurrentTheme;
        Color CellColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(CurPaletteTheme.PaletteTabBackgroundColor);
        Color CellForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(CurPaletteTheme.PaletteTextActiveColor);
        e.CellStyle.BackColor = CellColor;
        e.CellStyle.ForeColor = CellForeColor;

        if (DataManager != null) {
            PnPDataManagerCellFormattingEventArgs FormattingEvArgs = new PnPDataManagerCellFormattingEventArgs(DataManager, e.RowIndex, e.ColumnIndex, AcApplication.DocumentManager.MdiActiveDocument);
            DataManager.DMDataView.FireCellFormatting(this, FormattingEvArgs);
            if (FormattingEvArgs.FormattingApplied == true) {
                e.Value = FormattingEvArgs.Value;
                e.FormattingApplied = true;
            }
        }

        // The bounds checks are needed because formatting can be raised with -1 indices for header
        // cells.
        if (e.RowIndex >= 0 && e.RowIndex < m_pnIDDataGridView.Rows.Count) {
            DataGridViewRow row = m_pnIDDataGridView.Rows[e.RowIndex];

            if (e.ColumnIndex >= 0 && e.ColumnIndex < row.Cells.Count) {
                DataGridViewCell Cell = row.Cells[e.ColumnIndex];
                if (Cell.ReadOnly == true) {
                    e.CellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(CurPaletteTheme.PaletteTabInactiveColor);
                    // A ColorTheme value of 1 selects the darker grey RGB(100,100,100) for
                    // read-only text; any other value selects RGB(180,180,180).
                    e.CellStyle.ForeColor = (short)AcApplication.GetSystemVariable("ColorTheme") == 1
                        ? Color.FromArgb(100, 100, 100)
                        : Color.FromArgb(180, 180, 180);
                }

                if (Cell is PnPDataGridViewCheckBoxCell && e.Value is DBNull) {
                    // if this is a checkbox, we want the value to be false, not blank!
                    e.Value = false;
                    e.FormattingApplied = true;
                }
            }
        }

        //  Highlight the changed cells
        if (false == m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
            return;
        // Changed cells are looked up in changeCells by the row's PnPID (or -1 when it is DBNull)
        // together with the column name. A hit shows the new value on a yellow background, with a
        // tooltip giving the old value or the unassigned text. A miss clears the tooltip.
        if (HasImportedCells()) {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0) {
                DataGridViewRow row = this.m_pnIDDataGridView.Rows[e.RowIndex];
                MapCellKey cellKey;
                cellKey.id = -1;
                if (row.Cells[PnPDatabase.PnPID].Value != DBNull.Value)
                    cellKey.id = Convert.ToInt32(row.Cells[PnPDatabase.PnPID].Value);
                cellKey.colName = m_pnIDDataGridView.Columns[e.ColumnIndex].Name;
                DataGridViewCell cell = row.Cells[e.ColumnIndex];

                if (changeCells.ContainsKey(cellKey)) {
                    MapCellValue cellValue = (MapCellValue)changeCells[cellKey];
                    e.CellStyle.BackColor = Color.Yellow;
                    if (cell is PnPDataGridViewCheckBoxCell) {
                        bool bRet = false;
                        // Checkbox cells show the new value parsed as a bool; text that does not
                        // parse shows false, and FormattingApplied is left unset.
                        bool.TryParse(cellValue.cellNewValue, out bRet);
                        e.Value = bRet;
                    }
                    else {
                        e.Value = cellValue.cellNewValue;
                        e.FormattingApplied = true;
                    }

                    if (!string.IsNullOrEmpty(cellValue.cellOldValue))
                        cell.ToolTipText = Properties.Resources.IDS_OldValue_Text + cellValue.cellOldValue;
                    else cell.ToolTipText = Properties.Resources.IDS_OldValueUnassigned_Text;
                }
                else
                    cell.ToolTipText = null;
            }
        }

        // In a document report, values in the Path column (column 0 is excluded) become the
        // drawing's ResolvedFilePath when the row's PnPID finds a drawing in the project.
        // Otherwise the value's string form is kept.
        if (m_bDocumentReport == true && e.ColumnIndex > 0 && PnPDatabase.CompareIdentifiers(this.m_pnIDDataGridView.Columns[e.ColumnIndex].Name, "Path") == 0
            && e.Value != null && e.RowIndex >= 0) {
            try {
                DataGridViewCell idCell = this.m_pnIDDataGridView.Rows[e.RowIndex].Cells[PnPDatabase.PnPID];
                int id = -1;
                if (idCell.Value != DBNull.Value)
                    id = Convert.ToInt32(idCell.Value);
                string valueStr = e.Value.ToString();
                ProjectManager.Project project = ProjectPart;
                if (project != null) {
                    if (project.FindProjectItem(id) is ProjectManager.PnPProjectDrawing drawing) {
                        valueStr = drawing.ResolvedFilePath;
                    }
                }

                // e.Value is assigned only after every lookup succeeds, so an exception leaves the
                // original value and FormattingApplied becomes false.
                e.Value          = valueStr;
                e.FormattingApplied = true;
            }
            catch {
                e.FormattingApplied = false;
            }
        }
    }
}
