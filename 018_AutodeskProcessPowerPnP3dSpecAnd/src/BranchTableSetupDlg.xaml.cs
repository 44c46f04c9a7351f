/*
 * Backs a WPF dialog for editing a spec's branch table symbol rows and the branch table display
 * settings. Rows are loaded from the current spec into an observable collection bound to
 * SymbolDataGrid. A row whose reducer box is checked owns the special symbol row directly below
 * it, so removing, moving and renaming always treat the two as one unit. Removed and renamed
 * symbols are gathered in lists on BranchTableSetupHelper while the dialog is open. Apply and OK
 * raise a save event through the SnC manager and store the settings on the spec, and
 * Window_Closing then deletes or discards the cached symbols.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.CatalogBuilding;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for BranchTableSetupDlg.xaml
    /// </summary>
    public partial class BranchTableSetupDlg : Window
    {
        /// <summary>
        /// Stays null until Apply or OK sets it to true, and Window_Closing only acts on the symbol
        /// lists and sets DialogResult when it has a value.
        /// </summary>
        private bool? m_DialogResult = null; 
        //current snc manager
        private SnCManager m_SnCManager;
        //current spec
        private SpecFileObject m_CurSpecFile;

        /// <summary>
        /// Must be set before the window loads, because loading the rows, the settings and the Add
        /// button state all read this spec.
        /// </summary>
        public SpecFileObject CurrentSpec
        {
            get { return m_CurSpecFile; }
            set { m_CurSpecFile = value; }
        }

        /// <summary>
        /// When true, the Loaded handler selects the last row instead of the first one.
        /// </summary>
        public bool NeedToSelectNewRow { get; set; }
        /// <summary>
        /// Bound as the grid's DataContext, so inserting, removing or reordering items here changes
        /// the grid directly and keeps grid indexes and collection indexes equal.
        /// </summary>
        private ObservableCollection<BranchSymbolRow> m_BranchSymbolRows = new ObservableCollection<BranchSymbolRow>();

        private System.Windows.Forms.ToolTip tooltip = new System.Windows.Forms.ToolTip();

        /// <summary>
        /// Attaches the move handlers in code and registers the window with the tracker, so they
        /// are not expected to be set in the XAML.
        /// </summary>
        public BranchTableSetupDlg(ref SnCManager sncManager)
        {
            InitializeComponent();

            m_SnCManager = sncManager;
            MoveUpButton.Click += MoveUp_Invoked;
            MoveDownButton.Click += MoveDown_Invoked;

            Services.Tracker.Track(this);
            NeedToSelectNewRow = false;
            this.Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);
        }

        /// <summary>
        /// Refreshes the Remove and Move buttons on every change of selection so they match the
        /// selected row's kind and position.
        /// </summary>
        private void SymbolDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            RemoveBranchButton.IsEnabled = CanRemoveBranch();
            UpdateMoveButtonState();
        }

        /// <summary>
        /// Builds the spec part choices for a part type, with the special row flag passed to the
        /// helper; any item that is not a SpecPartItem becomes a null entry in the list.
        /// </summary>
        private List<SpecPartItem> InvokeSpecPartChange(string strValue, bool IsSpecialSymbolRow)
        {
            List<SpecPartItem> list_spec_part = new List<SpecPartItem>();
            //should only be SpecPartItem
            foreach (var obj in BranchTableSetupHelper.GetSpectParts(strValue, m_CurSpecFile.PipePartSpecification, IsSpecialSymbolRow))
            {
                list_spec_part.Add(obj as SpecPartItem);
            }

            return list_spec_part;
        }

        /// <summary>
        /// Sets the helper's default legend symbol for the new part type on the row and records it
        /// in the shared LegendSymbols list; an empty part type or a negative index leaves the row
        /// unchanged.
        /// </summary>
        private void InvokeLegendSymbolChange(BranchSymbolRow bsr, string partType, int rowIndex)
        {
            if (string.IsNullOrEmpty(partType) || rowIndex < 0)
            {
                return;
            }

            string defaultSymbol = BranchTableSetupHelper.GetDefaultLegendSymbol(partType);

            bsr.BranchLegendSymbol = defaultSymbol;

            BranchTableSetupHelper.LegendSymbols.Add(defaultSymbol);
        }

        /// <summary>
        /// Recomputes the displayed legend name of the row at rowIndex; an index out of range or a
        /// non-row item is ignored.
        /// </summary>
        private void InvokeLegendNameChange(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= SymbolDataGrid.Items.Count)
            {
                return;
            }
            BranchSymbolRow row = SymbolDataGrid.Items[rowIndex] as BranchSymbolRow;
            if (row == null)
            {
                return;
            }
            row.BranchLegendName = CompoundLegendName(rowIndex);
        }

        /// <summary>
        /// Builds a legend name from the part family's short description, or from the part type
        /// when the selected spec part has no family id. When the reducer box is checked, it calls
        /// itself for the next row and joins the results, so a Tee row followed by a special row
        /// named Reducer gives "Tee &amp; Reducer". An index past the end returns an empty string,
        /// which ends the recursion at the last row.
        /// </summary>
        private string CompoundLegendName(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= SymbolDataGrid.Items.Count)
            {
                return string.Empty;
            }

            // Commits the pending row edit first so the part type and spec part read below include
            // what the user just chose.
            SymbolDataGrid.CommitEdit(DataGridEditingUnit.Row, true);

            var rowObj = SymbolDataGrid.Items[rowIndex];
            BranchSymbolRow bsr = rowObj as BranchSymbolRow;
            if (bsr == null)
            {
                return string.Empty;
            }

            string partType = bsr.PartType;
            string branchSpecPart = bsr.SpecPart.SpecPartData;
            List<SpecPartItem> spItems = bsr.SpecParts;

            //get selected spec part item
            SpecPartItem selectedItem = BranchTableSetupHelper.FindSpecPartItemBySpecPartString(branchSpecPart, spItems);

            string partFamilyId = null;
            if (selectedItem != null)
            {
                partFamilyId = selectedItem.PartFamilyId;
            }

            //is add reducer checked
            bool isAddReducerChecked = false;
            // Any exception from reading the flag is swallowed, and the reducer is then treated as
            // unchecked.
            try
            {
                isAddReducerChecked = bsr.IsAddReducerChecked;
            }
            catch (Exception)
            { }

            //if the spec part value is null, then let us use the part type
            string ret = string.Empty;
            // A family id with no matching part leaves ret empty, so that row gets an empty name
            // and no reducer part is appended.
            if (!string.IsNullOrEmpty(partFamilyId))
            {
                string filter = string.Format("{0} = {1}", "PartFamilyId", PnPDatabase.ToSQLLiteral(new System.Guid(partFamilyId)));
                //for semantic name we should use part family
                PartsRepository.Part famPart = Helper.GetSinglePart(CurrentSpec.PartsRepository, partType, filter);

                if (famPart != null)
                {
                    ret = famPart[HelperUtils.ShortDescription].ToString();
                }

            }
            else if (string.IsNullOrEmpty(ret))
            {
                ret = bsr.PartType;
            }

            // Only a non-empty name gets the next row's name appended, and an empty name for the
            // next row adds nothing.
            if (!string.IsNullOrEmpty(ret) & isAddReducerChecked)
            {
                string within_part = CompoundLegendName(rowIndex + 1);
                if (!string.IsNullOrEmpty(within_part))
                {
                    ret = ret + " & " + within_part;
                }
            }

            return ret;
        }

        /// <summary>
        /// The removed and renamed lists are cleared first so that symbols from an earlier session
        /// of the dialog are not deleted or renamed again.
        /// </summary>
        private void BranchTableSetupDlg_Loaded(object sender, RoutedEventArgs e)
        {

            //clear
            BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols.Clear();
            BranchTableSetupHelper.BranchTalbeSetupRenamedList.Clear();
            //UI
            LoadSymbolRowsData();
            LoadBranchEditorSettings();
            UpdateSetupDialogControlState();
            UpdateMoveButtonState();
            if (m_BranchSymbolRows.Count > 0)
                SymbolDataGrid.SelectedIndex = NeedToSelectNewRow ? m_BranchSymbolRows.Count - 1 : 0;

            Helper.DisableMaxmizeAndMinimizBox(this);
        }

        private void UpdateSetupDialogControlState()
        {
            // With no part types available for normal rows, the same false flag used for normal
            // template rows, there is nothing to add, so the Add button is disabled.
            bool isAllow = BranchTableSetupHelper.GetBranchTablePartTypesByRowType(false, m_CurSpecFile).Count == 0;
            if (isAllow)
            {
                AddBranchButton.IsEnabled = false;
                return;
            }
        }

        ///Load symbol rows data from wherever it is from
        private void LoadSymbolRowsData()
        {
            // Rebuilds the collection in place instead of replacing it, so the instance the grid
            // is bound to stays the same.
            if (m_BranchSymbolRows != null)
            {
                m_BranchSymbolRows.Clear();
            }

            var loaded_BranchSymbolRows = BranchTableSetupHelper.LoadBranchSymbolRows(m_CurSpecFile);
            foreach (BranchSymbolRow row in loaded_BranchSymbolRows)
            {
                //load combo box values
                row.PartTypes = BranchTableSetupHelper.getBSRPartTypes(row, m_CurSpecFile);
                // The spec part list is filled before the selected spec part, so the selection can
                // be taken from the row's own list.
                row.SpecParts = BranchTableSetupHelper.getBSRSpecParts(row, m_CurSpecFile);
                row.SpecPart = BranchTableSetupHelper.getBSRSpecPart(row, m_CurSpecFile);

                m_BranchSymbolRows.Add(row);
            }

            SymbolDataGrid.DataContext = m_BranchSymbolRows;
        }

        /// <summary>
        /// Commits pending grid edits, then walks the rows in order, records renames, refreshes the
        /// cached symbol family for each row and sends the whole list out in one
        /// SaveBranchSymbolRows event.
        /// </summary>
        private void SaveBranchSymbolRows()
        {
            ArrayList list_BranchSymbolRows = new ArrayList();
            // Commit any edits that are being made to the data source through the DataGrid.
            SymbolDataGrid.CommitEdit();

            // Holds the row before the current one, so that a special row can pass its part type
            // and family to the reducer row that owns it.
            BranchSymbolRow last_added_bsr = null;
            //get all entries in the grid
            foreach (var row in m_BranchSymbolRows)
            {
                string legend_symbol_changed = row.BranchLegendSymbol;
                // For a renamed row, the cache is updated under the original symbol, and an
                // original/new pair is kept in the renamed list.
                if (IsLegendSymbolNameChanged(row))
                {
                    legend_symbol_changed = row.OriBranchLegendSymbol;

                    BranchSymbolRenameItem item = new BranchSymbolRenameItem();
                    item.OriginalName = legend_symbol_changed;
                    item.NewName = row.BranchLegendSymbol;
                    BranchTableSetupHelper.BranchTalbeSetupRenamedList.Add(item);
                }
                //add to catch if it is not there
                BranchTableHelper.UpdateCachedSymbolFamily(legend_symbol_changed, row.BranchLegendSymbol, row.PartType, row.SpecPart.PartFamilyId, row.IsAddReducerChecked);

                //here we need to cache the added part info if row.IsAddReducerChecked, the information would be use when extra part info is ready
                if (last_added_bsr != null && last_added_bsr.IsAddReducerChecked && row.IsSpecialSymbolRow)
                {
                    //set the reducer part family id
                    BranchTableHelper.UpdateCachedSymbolFamilyAddPart(last_added_bsr.BranchLegendSymbol, row.PartType, row.SpecPart.PartFamilyId);
                }

                list_BranchSymbolRows.Add(row);
                last_added_bsr = row;
            }

            BranchSymbolRowData data = new BranchSymbolRowData(list_BranchSymbolRows);
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SaveBranchSymbolRows, data));
            // Releases the helper's setup cache once the save event has been raised.
            BranchTableSetupHelper.ReleaseBranchTableSetupCacheWhenSavingSymbol();
        }

        /// <summary>
        /// Appends a template normal row and records its symbol and legend name in the shared lists
        /// only when they are not there yet; any exception is printed and no row is added.
        /// </summary>
        public void AddBranch()
        {
            try
            {
                //add new row
                BranchSymbolRow newRow = BranchTableSetupHelper.MakeTemplateBranchRow(m_CurSpecFile, false);
                
                string strFamSymbol = newRow.BranchLegendSymbol;
                if (!BranchTableSetupHelper.LegendSymbols.Contains(strFamSymbol))
                    BranchTableSetupHelper.LegendSymbols.Add(strFamSymbol);
                string strLegendName = newRow.BranchLegendName;
                if (!BranchTableSetupHelper.LegendNames.Contains(strLegendName))
                    BranchTableSetupHelper.LegendNames.Add(strLegendName);

                m_BranchSymbolRows.Add(newRow);

                SymbolDataGrid.ScrollIntoView(SymbolDataGrid.Items.Count - 1);
            }
            catch (Exception e)
            {
                e.PrintException(true);
            }
        }

        /// <summary>
        /// Counts a symbol as renamed only when both the current and the original symbol are
        /// non-empty and differ in a case-sensitive comparison, so a new row with no original
        /// symbol never counts as renamed.
        /// </summary>
        private bool IsLegendSymbolNameChanged(BranchSymbolRow dataRow)
        {
            bool changed = false;

            if (dataRow != null && !string.IsNullOrEmpty(dataRow.BranchLegendSymbol) && !string.IsNullOrEmpty(dataRow.OriBranchLegendSymbol))
            {
                changed = !dataRow.BranchLegendSymbol.Equals(dataRow.OriBranchLegendSymbol);
            }


            return changed;
        }

        /// <summary>
        /// Removes the selected row together with a special row directly below it, and adds its
        /// symbol to the removed list, which Window_Closing passes to DeleteCachedSymbols after OK
        /// or Apply.
        /// </summary>
        public void RemoveBranch()
        {
            int index = SymbolDataGrid.SelectedIndex;
            if (index == -1)
                return;

            BranchSymbolRow current_row = SymbolDataGrid.Items[index] as BranchSymbolRow;
            if (current_row == null)
                return;

            string strShownFamSymbol = string.Empty;
            // The original name is used for a renamed row because that is the name held in
            // LegendSymbols and in the cache.
            if (IsLegendSymbolNameChanged(current_row))
                strShownFamSymbol = current_row.OriBranchLegendSymbol;
            else
                strShownFamSymbol = current_row.BranchLegendSymbol;

            if (BranchTableSetupHelper.LegendSymbols.Contains(strShownFamSymbol))
            {
                BranchTableSetupHelper.LegendSymbols.Remove(strShownFamSymbol);
                BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols.Add(strShownFamSymbol);
            }

            //remove the next special rows if there is any so the branch connection that the symbol represent  can be removed together
            BranchSymbolRow row_to_remove = null;
            // Only the one row directly below is checked, because a reducer row owns at most that
            // single special row.
            if (index < SymbolDataGrid.Items.Count - 1)
            {
                BranchSymbolRow tmp = SymbolDataGrid.Items[index + 1] as BranchSymbolRow;
                if (tmp != null && tmp.IsSpecialSymbolRow)
                {
                    row_to_remove = tmp;
                }
            }

            //remove
            m_BranchSymbolRows.Remove(current_row);
            if (row_to_remove != null)
            {
                m_BranchSymbolRows.Remove(row_to_remove);
            }

            //ajust focus index
            if (index < SymbolDataGrid.Items.Count)
                SymbolDataGrid.SelectedIndex = index;
            else
                SymbolDataGrid.SelectedIndex = SymbolDataGrid.Items.Count == 0 ? -1 : 0;
        }

        /// <summary>
        /// Moves the selected row up by moving the nearest normal row above it down past the
        /// selection, skipping the special rows in between. It relies on the Move Up button being
        /// enabled only when such a normal row exists above.
        /// </summary>
        private void MoveUp()
        {
            int index = SymbolDataGrid.SelectedIndex;
            if (index == -1)
                return;

            BranchSymbolRow selected_row = SymbolDataGrid.Items[index] as BranchSymbolRow;
            if (selected_row == null)
                return;

            int above_row_index = index - 1;
            BranchSymbolRow above_row = null;
            //skip special rows
            do
            {
                above_row = SymbolDataGrid.Items[above_row_index] as BranchSymbolRow;
                if (above_row == null || !above_row.IsSpecialSymbolRow)
                {
                    break;
                }
                above_row_index--;

            } while (above_row_index >= 0);
            //swap
            GridRowMoveDown(above_row, selected_row);
        }

        /// <summary>
        /// The selected row is both the row that moves and the row to select again afterwards.
        /// </summary>
        private void MoveDown()
        {
            int index = SymbolDataGrid.SelectedIndex;
            if (index == -1)
                return;

            BranchSymbolRow selected_row = SymbolDataGrid.Items[index] as BranchSymbolRow;
            if (selected_row == null)
                return;

            GridRowMoveDown(selected_row, selected_row);
        }

        /// <summary>
        /// Moves movingRow and its special row, if any, to just below the next normal row and that
        /// row's special row. With rows A, A' (special), B and C, moving A gives B, A, A', C. The
        /// row passed as selectedRow is selected again at its new index.
        /// </summary>
        private void GridRowMoveDown(BranchSymbolRow movingRow, BranchSymbolRow selectedRow)
        {
            if (SymbolDataGrid == null || movingRow == null)
                return;
            int curIdx = this.m_BranchSymbolRows.IndexOf(movingRow) + 1;
            // The last row has nothing below it to pass, so nothing changes.
            if (curIdx >= m_BranchSymbolRows.Count)
                return;
            BranchSymbolRow movingRowSpecialhandle = null;
            BranchSymbolRow lowerRow = m_BranchSymbolRows[curIdx];
            BranchSymbolRow lowerRowSpecialhandle = null;
            if (lowerRow.IsSpecialSymbolRow)
            {
                ++curIdx;
                movingRowSpecialhandle = lowerRow;
                lowerRow = m_BranchSymbolRows[curIdx];
            }
            if (curIdx < m_BranchSymbolRows.Count - 1)
            {
                BranchSymbolRow lowerNextRow = m_BranchSymbolRows[curIdx + 1];
                if (lowerNextRow.IsSpecialSymbolRow)
                {
                    lowerRowSpecialhandle = lowerNextRow;
                }
            }
            // Both rows are taken out before the insert index is computed, because removing them
            // changes lowerRow's position.
            m_BranchSymbolRows.Remove(movingRow);
            if (movingRowSpecialhandle != null)
                m_BranchSymbolRows.Remove(movingRowSpecialhandle);
            int insertIdx = this.m_BranchSymbolRows.IndexOf(lowerRow) + 1;
            if (lowerRowSpecialhandle != null)
                ++insertIdx;
            m_BranchSymbolRows.Insert(insertIdx, movingRow);
            if (movingRowSpecialhandle != null)
                m_BranchSymbolRows.Insert(insertIdx + 1, movingRowSpecialhandle);
            SymbolDataGrid.SelectedIndex = m_BranchSymbolRows.IndexOf(selectedRow);
        }

        /// <summary>
        /// Both buttons start disabled and stay so for no selection or a special row; each is
        /// enabled only when a normal row exists somewhere in its direction.
        /// </summary>
        private void UpdateMoveButtonState()
        {
            MoveUpButton.IsEnabled = false;
            MoveDownButton.IsEnabled = false;
            if (SymbolDataGrid.SelectedIndex == -1)
                return;
         
            BranchSymbolRow selected_row = SymbolDataGrid.SelectedItem as BranchSymbolRow;
            if (selected_row == null || selected_row.IsSpecialSymbolRow)
                return;

            bool can_move_up = false;
            bool can_move_down = false;
            for (int i = SymbolDataGrid.SelectedIndex - 1; i >= 0; --i)
            {
                BranchSymbolRow row = SymbolDataGrid.Items[i] as BranchSymbolRow;
                if (row != null && !row.IsSpecialSymbolRow)
                {
                    can_move_up = true;
                    break;
                }
            }

            for (int i = SymbolDataGrid.SelectedIndex + 1; i < SymbolDataGrid.Items.Count; ++i)
            {
                BranchSymbolRow row = SymbolDataGrid.Items[i] as BranchSymbolRow;
                if (row != null && !row.IsSpecialSymbolRow)
                {
                    can_move_down = true;
                    break;
                }
            }

            MoveUpButton.IsEnabled = can_move_up;
            MoveDownButton.IsEnabled = can_move_down;
        }

        //need to update move buttons state too
        private void AddBranch_Invoked(object sender, RoutedEventArgs e)
        {
            AddBranch();
            UpdateMoveButtonState();
        }

        /// <summary>
        /// Special rows cannot be removed on their own; they go with their owning row or when the
        /// reducer box is cleared. It assumes every grid item is a BranchSymbolRow.
        /// </summary>
        private bool CanRemoveBranch()
        {
            bool can_remove = false;
            if (SymbolDataGrid.SelectedItem != null)
            {
                if (!(SymbolDataGrid.SelectedItem as BranchSymbolRow).IsSpecialSymbolRow)
                    can_remove = true;
            }
            return can_remove;
        }

        private void RemoveBranch_Invoked(object sender, RoutedEventArgs e)
        {
            RemoveBranch();
            UpdateMoveButtonState();
        }

        private void MoveUp_Invoked(object sender, RoutedEventArgs e)
        {
            MoveUp();
            UpdateMoveButtonState();
        }

        private void MoveDown_Invoked(object sender, RoutedEventArgs e)
        {
            MoveDown();
            UpdateMoveButtonState();
        }

        /// <summary>
        /// Saves like OK but keeps the dialog open; the true result still makes Window_Closing
        /// delete the removed symbols later.
        /// </summary>
        private void Apply_Invoked(object sender, RoutedEventArgs e)
        {
            SaveBranchSymbolRows();
            SaveBranchEditorSettings();
            m_DialogResult = true;
        }

        private void OKButton_Clicked(object sender, RoutedEventArgs e)
        {
            SaveBranchSymbolRows();
            SaveBranchEditorSettings();
            m_DialogResult = true;
            Close();
        }

        /// <summary>
        /// The combo's index is cast straight to the enum, so the order of its items must match the
        /// DisplayLegendNotesType values.
        /// </summary>
        private void SaveBranchEditorSettings()
        {
            BranchTableEditorSettings bteSettings = new BranchTableEditorSettings();
            bteSettings.DisplayLegendNotesType = (DisplayLegendNotesType)this.DisplayNotesTypeCombo.SelectedIndex;
            bteSettings.HorizontalAxisTitle = this.HorizontalTitleTextBox.Text;
            bteSettings.VerticalAxisTitle = this.VerticalTitleTextBox.Text;
            bteSettings.LegendNotes = this.LegendNotesTextBox.Text;
            bteSettings.IsDisplayCellShaded = (bool)this.DisplayCellShadedCheckBox.IsChecked;
            if ((bool)this.BranchCellsDisplayFirst.IsChecked)
                bteSettings.DisplayBranchCellsStyle = DisplayBranchCellsStyle.DisplayFirstPartOnly;
            else
                bteSettings.DisplayBranchCellsStyle = DisplayBranchCellsStyle.Display3DView;
            this.CurrentSpec.PipePartSpecification.SpecSettings.BranchTableEditorSettings = bteSettings;
        }

        /// <summary>
        /// Falls back to default settings when no spec is set; an unknown cells style leaves both
        /// radio buttons unchanged.
        /// </summary>
        private void LoadBranchEditorSettings()
        {
            BranchTableEditorSettings bteSettings = null;
            if (CurrentSpec != null)
                bteSettings = CurrentSpec.PipePartSpecification.SpecSettings.BranchTableEditorSettings;
            else
                bteSettings = new BranchTableEditorSettings();
            this.DisplayNotesTypeCombo.SelectedIndex = (int)bteSettings.DisplayLegendNotesType;
            this.HorizontalTitleTextBox.Text = bteSettings.HorizontalAxisTitle;
            this.VerticalTitleTextBox.Text = bteSettings.VerticalAxisTitle;
            this.LegendNotesTextBox.Text = bteSettings.LegendNotes;
            this.DisplayCellShadedCheckBox.IsChecked = bteSettings.IsDisplayCellShaded;
            switch (bteSettings.DisplayBranchCellsStyle)
            {
                case DisplayBranchCellsStyle.Display3DView:
                    this.BranchCellsDisplayAll.IsChecked = true;
                    break;
                case DisplayBranchCellsStyle.DisplayFirstPartOnly:
                    this.BranchCellsDisplayFirst.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("BranchTableSetupDialog");
        }

        /// <summary>
        /// The setup cache is released on every close, but the symbol lists are only touched when
        /// Apply or OK gave a result: true deletes the cached removed symbols and false clears both
        /// lists.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BranchTableSetupHelper.ReleaseBranchTableSetupCache();

            if (m_DialogResult.HasValue)
            {
                if (m_DialogResult.Value == false)
                {
                    BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols.Clear();
                    BranchTableSetupHelper.BranchTalbeSetupRenamedList.Clear();
                }
                else
                {
                    BranchTableHelper.DeleteCachedSymbols(BranchTableSetupHelper.BranchTalbeSetupRemovedSymbols);
                }
                DialogResult = m_DialogResult;
            }

        }

        /// <summary>
        /// The IsLoaded check skips events raised while the grid is still creating and binding its
        /// cells. It inserts a special row under the selected row unless one is already there, then
        /// rebuilds the owner's compound legend name.
        /// </summary>
        private void AddReducer_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;
            if (chkBox == null || !chkBox.IsLoaded)
            {
                return;
            }

            //selected index
            int rowIndex = SymbolDataGrid.SelectedIndex;
            if (rowIndex == -1)
            {
                return;
            }


            if (rowIndex + 1 < SymbolDataGrid.Items.Count)
            {
                //pick up row
                BranchSymbolRow lowerRow = m_BranchSymbolRows[rowIndex + 1];
                //special row cannot be added to grid with add reducer checked
                if (lowerRow != null && lowerRow.IsSpecialSymbolRow)
                {
                    return;
                }
            }

            //create the special row
            BranchSymbolRow specialRow = BranchTableSetupHelper.MakeTemplateBranchRow(m_CurSpecFile, true);

            //add a special row to the next row
            m_BranchSymbolRows.Insert(rowIndex + 1, specialRow);


            //invoke special symbol name and ltenged name
            InvokeLegendNameChange(rowIndex);
        }

        /// <summary>
        /// Removes the special row under the selected row, if there is one, and rebuilds the
        /// owner's legend name so it loses the appended part.
        /// </summary>
        private void AddReducer_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;
            if (chkBox == null || !chkBox.IsLoaded)
            {
                return;
            }

            //selected index
            int rowIndex = SymbolDataGrid.SelectedIndex;
            if (rowIndex == -1)
            {
                return;
            }

            //remove special row
            if (rowIndex + 1 < SymbolDataGrid.Items.Count)
            {
                //pick up row
                BranchSymbolRow lowerRow = m_BranchSymbolRows[rowIndex + 1];
                if (lowerRow == null || !lowerRow.IsSpecialSymbolRow)
                {
                    return;
                }

                //remove special row
                m_BranchSymbolRows.Remove(lowerRow);

                //invoke legend name change
                InvokeLegendNameChange(rowIndex);
            }
        }

        /// <summary>
        /// A new part type refreshes the row's spec part choices and picks the first one, so the
        /// helper must return at least one item. A normal row also gets the default legend symbol
        /// and has its reducer flag cleared. The legend name is rebuilt on the owning row, which
        /// for a special row is the row above it.
        /// </summary>
        private void PartTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox partTypeCombo = sender as ComboBox;
            if (partTypeCombo == null || !partTypeCombo.IsLoaded)
            {
                return;
            }

            //selected index
            int rowIndex = SymbolDataGrid.SelectedIndex;
            if (rowIndex == -1)
            {
                return;
            }

            // With nothing selected, the first part type is selected, so partType is never taken
            // from an empty selection.
            if (partTypeCombo.SelectedIndex == -1)
            {
                partTypeCombo.SelectedIndex = 0;
            }

            string partType = partTypeCombo.SelectedItem as string;

            //update spec part combo box
            BranchSymbolRow bsr = partTypeCombo.DataContext as BranchSymbolRow;


            bsr.SpecParts = InvokeSpecPartChange(partType, bsr.IsSpecialSymbolRow);
            bsr.SpecPart = bsr.SpecParts[0];

            if (!bsr.IsSpecialSymbolRow)
            {
                InvokeLegendSymbolChange(bsr, partType, rowIndex);

                bsr.IsAddReducerChecked = false;
            }

            InvokeLegendNameChange(bsr.IsSpecialSymbolRow ? (rowIndex - 1) : rowIndex);
        }

        /// <summary>
        /// Checks the other rows for the same legend symbol, ignoring case, and skips the row at
        /// index so a row never matches itself.
        /// </summary>
        private bool LegendSymbolExisting(string new_str, int index)
        {
            bool exist = false;
            for(int i = 0; i < m_BranchSymbolRows.Count; i++)
            {
                if (i == index)
                    continue;
                var row = m_BranchSymbolRows[i];
                if (row == null)
                    continue;
                if(string.Equals(new_str, row.BranchLegendSymbol ,StringComparison.OrdinalIgnoreCase))
                {
                    exist = true;
                }
            }
            return exist;
        }
         
        /// <summary>
        /// When focus leaves a symbol box whose text matches another row's symbol, the text is
        /// cleared so two rows never keep the same symbol.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null || !txtBox.IsLoaded)
            {
                return;
            }
 
            BranchSymbolRow bsr = txtBox.DataContext as BranchSymbolRow;
            if (bsr == null)
                return;
            int symbol_index = m_BranchSymbolRows.IndexOf(bsr);

            if (LegendSymbolExisting(txtBox.Text, symbol_index))
            {
                txtBox.Text = string.Empty;
            }
        }
    }
}
