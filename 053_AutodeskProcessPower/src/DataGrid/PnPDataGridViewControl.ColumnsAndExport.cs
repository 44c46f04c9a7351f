/*
 * Manages the data grid's columns, its saved per-view layout, Excel import and export, print
 * start-up and selection feedback. SaveGridViewStatus and LoadGridViewStatus copy column layout,
 * the hide flag and the table of import-changed cells between the grid and a per-mode status
 * collection keyed by the current view name. ResetDataGridControls builds on this: it restores the
 * saved state, then sets read-only flags, toolbar state and column visibility, and resets the
 * scroll bar and row spinner. An import goes from ImportExcel through OperateAfterImport, which
 * fills changeCells and then locks the grid and fires change events through EnableRevClouds. The
 * changeCells table, m_HideClick and m_viewName are shared by most members, so their order of
 * updates matters.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.PnPPersist;
using Autodesk.ProcessPower.PnIDObjects.Internal;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Utilities;
using Autodesk.ProcessPower.DwgAppManager;
using Autodesk.AutoCAD.Colors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridViewControl : UserControl
    {
        /// <summary>
        /// Selects the first row whose PnPID cell equals rowId and leaves every other row
        /// unselected. The method only sets the row's Selected flag.
        /// </summary>
        public void ScrollToAsset( string assetName, int rowId)
        {
            try
            {
                // Outside ReportView, the call is ignored unless the asset name matches the
                // current view name, ignoring case. For example, "Pumps" matches "PUMPS". In
                // ReportView the name is not checked.
                if (ParentControl.ModeId != "ReportView" && string.Compare(m_viewName, assetName, StringComparison.OrdinalIgnoreCase) != 0)
                    return;

                // Each row lookup below reads the cell by the PnPID column name, so the search
                // cannot run without that column.
                if (!m_pnIDDataGridView.Columns.Contains(PnPDatabase.PnPID))
                    return;

                // Clearing first means a rowId with no matching row leaves the grid with nothing
                // selected.
                m_pnIDDataGridView.ClearSelection();
                foreach (DataGridViewRow row in m_pnIDDataGridView.Rows)
                {
                    // DBNull is tested first because Convert.ToInt32 throws on DBNull. Blank id
                    // cells are skipped.
                    if (row.Cells[PnPDatabase.PnPID].Value != DBNull.Value && Convert.ToInt32(row.Cells[PnPDatabase.PnPID].Value) == rowId)
                    {
                        if (!row.Selected)
                            row.Selected = true;
                        // Stops at the first match, so a second row with the same id is never
                        // selected.
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are reported through the shared handler and are not passed to the caller.
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// While true, SaveGridViewStatus returns at once and stores nothing.
        /// </summary>
        public bool IgnoredSaveStatus
        {
            get
            {
                return m_ignoredSaveStatus;
            }
            set
            {
                m_ignoredSaveStatus = value;
            }
        }

        /// <summary>
        /// Saves under the parent's current mode.
        /// </summary>
        public void SaveGridViewStatus()
        {
            SaveGridViewStatus(ParentControl.ModeId);
        }

        /// <summary>
        /// Stores the grid state for this mode under m_viewName, creating the entry on first use.
        /// It saves the grid layout, the hide flag and a copy of the import-changed cells, then the
        /// column order. A null or empty view name saves nothing.
        /// </summary>
        public void SaveGridViewStatus(string modeId)
        {
            try
            {
                if (m_ignoredSaveStatus)
                    return;

                if (string.IsNullOrEmpty(m_viewName))
                    return;

                //Save Column Widths
                if (!PnPViewStatus(modeId).Contains(m_viewName))
                    PnPViewStatus(modeId).Add(m_viewName, new PnPDataGridViewStatus(m_viewName));

                // The 'as' cast yields null if the stored entry has another type. In that case
                // only the column order below is saved.
                PnPDataGridViewStatus dataGridViewStatus = PnPViewStatus(modeId)[m_viewName] as PnPDataGridViewStatus;
                if (dataGridViewStatus != null)
                {
                    dataGridViewStatus.SaveGridStatus(m_pnIDDataGridView);
                    dataGridViewStatus.Hide = m_HideClick;
                    // The table is cloned, so entries added or removed later in changeCells do not
                    // change the saved copy. A null table is stored as an empty one.
                    if (changeCells != null)
                        dataGridViewStatus.ImportChangeCells = (Hashtable)changeCells.Clone();
                    else
                        dataGridViewStatus.ImportChangeCells = new Hashtable();

                    // The flag is cleared once it is stored. The next view starts with false
                    // unless LoadGridViewStatus brings back a saved true.
                    m_HideClick = false;
                }

                // Runs even when the status entry could not be cast.
                SaveColumnOrder(modeId, m_viewName);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Load column width information from the saved view status
        /// </summary>
        private void LoadGridViewStatus()
        {
            try
            {
                // Only null is rejected here, so an empty view name still goes on to the lookup.
                if (m_viewName == null)
                    return;

                // A view with no saved status starts with an empty change table and gets only its
                // column order restored.
                if (!PnPViewStatus(ParentControl.ModeId).Contains(m_viewName))
                {
                    changeCells = new Hashtable();
                    LoadColumnOrder(m_viewName);
                    return;
                }

                // The column order is applied before the saved layout is loaded onto the grid.
                LoadColumnOrder(m_viewName);
                PnPDataGridViewStatus dataGridViewStatus = PnPViewStatus(ParentControl.ModeId)[m_viewName] as PnPDataGridViewStatus;
                if (dataGridViewStatus != null)
                {
                    dataGridViewStatus.LoadGridStatus(m_pnIDDataGridView);
                    m_HideClick = dataGridViewStatus.Hide;
                    // A copy is taken, so edits to the working change table leave the saved entry
                    // as it was until the next save.
                    changeCells = (Hashtable)dataGridViewStatus.ImportChangeCells.Clone();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Registers a column-order entry for the current mode in the persisted column settings.
        /// </summary>
        public void AddColumnOrderView()
        {
            ColumnPersist.AddView(ParentControl.ModeId);
        }

        /// <summary>
        /// Makes every column visible. Project hiding rules and user-hidden columns are not
        /// checked.
        /// </summary>
        public void ShowAllColumns()
        {
            foreach (DataGridViewColumn column in m_pnIDDataGridView.Columns)
            {
                column.Visible = true;
            }
        }

        /// <summary>
        /// Shows each column unless project rules hide it, and marks the DwgId column read-only.
        /// Columns that are currently hidden and that the user hid in this view keep their state
        /// while the hide flag is set.
        /// </summary>
        public void ShowBlankColumns()
        {
            try
            {
                // The user-hidden list holds column indexes, not names, so it matches only while
                // the column order is the same.
                List<int> alUserHiddenColumns = null;
                if (!string.IsNullOrEmpty(m_viewName) && UserHiddenColumns(ParentControl.ModeId).Contains(m_viewName))
                    alUserHiddenColumns = UserHiddenColumns(ParentControl.ModeId)[m_viewName] as List<int>;

                for (int iColumn = 0; iColumn < m_pnIDDataGridView.Columns.Count; iColumn++)
                {
                    // A column is skipped only when all of these hold: the hide flag is set, the
                    // list exists, the list holds this index, and the column is hidden. For
                    // example, with the flag on and list {3}, a hidden column 3 stays hidden,
                    // while a visible column 3 is checked again.
                    if ((!m_HideClick) || (alUserHiddenColumns == null) || (!alUserHiddenColumns.Contains(iColumn)) || m_pnIDDataGridView.Columns[iColumn].Visible)
                    {
                        // Visibility here depends only on the project hiding rule, so blank
                        // columns are shown again.
                        m_pnIDDataGridView.Columns[iColumn].Visible = !IsHiddenColumn(m_pnIDDataGridView.Columns[iColumn]);
                        if ( m_pnIDDataGridView.Columns[iColumn].Name == "DwgId")
                        {
                            m_pnIDDataGridView.Columns[iColumn].ReadOnly = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        ///<summary>
        ///Determines if a given column has blank cell in every row
        ///</summary>
        private bool IsBlankColumn(int columnIndex)
        {
            foreach (DataGridViewRow row in m_pnIDDataGridView.Rows)
            {
                // A cell counts as filled only if its value is non-null and its text is non-empty.
                // DBNull prints as an empty string, so DBNull cells count as blank.
                if ((row != null) && (row.Cells[columnIndex] != null) && (row.Cells[columnIndex].Value != null) && (row.Cells[columnIndex].Value.ToString() != ""))
                {
                    return false;
                }
            }

            // A grid with no rows reports every column as blank.
            return true;
        }

        /// <summary>
        /// Hide Blank Columns but consider personalization
        /// </summary>
        public void HideBlankColumns()
        {
            // Hides columns that have no value in any row and otherwise applies the project hiding
            // rule. It uses the same user-hidden exception as ShowBlankColumns.
            try
            {
                List<int> userHiddenCoulmns = null;
                if (!string.IsNullOrEmpty(m_viewName) && UserHiddenColumns(ParentControl.ModeId).Contains(m_viewName))
                    userHiddenCoulmns = UserHiddenColumns(ParentControl.ModeId)[m_viewName] as List<int>;

                for (int iColumn = 0; iColumn < m_pnIDDataGridView.Columns.Count; iColumn++)
                {
                    // Same skip test as in ShowBlankColumns: a hidden column that the user hid
                    // stays untouched while the hide flag is set.
                    if ((!m_HideClick) || (userHiddenCoulmns == null) || (!userHiddenCoulmns.Contains(iColumn)) || m_pnIDDataGridView.Columns[iColumn].Visible)
                    {
                        // Because IsBlankColumn is true for an empty grid, every column not
                        // skipped is hidden when there are no rows.
                        if (IsBlankColumn(iColumn))
                        {
                            m_pnIDDataGridView.Columns[iColumn].Visible = false;
                        }
                        else
                        {
                            // A non-blank column is shown unless project rules hide it, which can
                            // bring back a column hidden earlier as blank.
                            m_pnIDDataGridView.Columns[iColumn].Visible = !IsHiddenColumn(m_pnIDDataGridView.Columns[iColumn]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void HidePnPColumns()
        {
            try
            {
                // Only visible columns are checked, so this pass can hide columns but never shows
                // a hidden one again.
                for (int iColumn = 0; iColumn < m_pnIDDataGridView.Columns.Count; iColumn++)
                {
                    string columnname = m_pnIDDataGridView.Columns[iColumn].Name;
                    if (m_pnIDDataGridView.Columns[iColumn].Visible)
                    {
                        m_pnIDDataGridView.Columns[iColumn].Visible = !IsHiddenColumn(m_pnIDDataGridView.Columns[iColumn]);
                    }

                    // DwgId is made read-only whether it is visible or not.
                    if (columnname == "DwgId")
                    {
                        m_pnIDDataGridView.Columns[iColumn].ReadOnly = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Are that cells previously modified by import data available
        /// </summary>
        /// <returns>boolen value. True - exist, False - not</returns>
        private bool ValidateChangedCells()
        {
            // Returns true only when at least one import-changed cell belongs to a component
            // listed in the grid.
            if (!HasImportedCells())
                return false;

            // The dictionary is used as a set of PnPIDs shown in the grid, so duplicate rows are
            // added only once.
            Dictionary<int, int> assetsInCurrentView = new Dictionary<int, int>();
            foreach (DataGridViewRow row in this.m_pnIDDataGridView.Rows)
            {
                // Reads the PnPID cell by name, so the grid must have that column. Blank ids and
                // the id -1 are left out of the set.
                if (row.Cells[PnPDatabase.PnPID].Value != DBNull.Value)
                {
                    int componentId = Convert.ToInt32(row.Cells[PnPDatabase.PnPID].Value);
                    if (componentId != -1 && !assetsInCurrentView.ContainsKey(componentId))
                        assetsInCurrentView.Add(componentId, componentId);
                }
            }

            // Compares each changed cell's component id with the set. For example, changes for ids
            // {12, 40} and grid ids {40, 41} return true.
            foreach (MapCellKey key in changeCells.Keys)
            {
                if (assetsInCurrentView.ContainsKey(key.id))
                    return true;
            }

            return false;
        }

        public void ResetDataGridControls()
        {
            // Must run first, because it restores changeCells, which ValidateChangedCells reads
            // next.
            LoadGridViewStatus();
            // The whole grid is locked while any imported change refers to a shown row.
            this.m_pnIDDataGridView.ReadOnly = ValidateChangedCells();
            // Sets per-column read-only flags, but only when the line above left the grid
            // editable.
            ResetReadOnlyColumnStatus();
            if (ParentControl != null)
            {
                ParentControl.EnableRemoveFilterButton(Filtered);
                ParentControl.EnableZoomShowSelectButton(true);
                ParentControl.EnableImportToolbar(ValidateChangedCells());
                EnableRevClouds();
            }

            // Runs after the change events, and like HidePnPColumns can only hide columns.
            HidePnPColumns();
            // Both skip flags are cleared, so the scroll bar and spinner resets below are not
            // suppressed.
            m_skipHScrollReset = false;
            m_skipSpinnerReset = false;
            ReSetDataGridHScrollBar(true);
            ResetSpinner();
        }

        public void EnableRevClouds()
        {
            // IsEditInProgress stays true while the events below are fired and is cleared at the
            // end.
            ParentControl.IsEditInProgress = true;

            if(DataManager != null)
            {
                DataManagerEventArgs dataMngrEventArgs = new DataManagerEventArgs(DataManager);
                // The reset event is fired before any change events for the current table.
                DataManager.FireImportChangesResetEvent(this, dataMngrEventArgs);
            }

            // Fires one Changed event for each changed cell, carrying the cell key, its value and
            // the linked object ids and drawing id that could be found.
            if (HasImportedCells())
            {
                foreach (Autodesk.ProcessPower.Common.MapCellKey key in changeCells.Keys)
                {
                    MapCellValue value = (MapCellValue)changeCells[key];

                    PpObjectId pPpObjectId = PpObjectId.Null;
                    ObjectId pObjectId = ObjectId.Null;
                    // Stays -1 when no drawing is found for the component.
                    int iDwgId = -1;
                    PpObjectIdArray pPpObjectIdArray = new PpObjectIdArray();
                    try
                    {
                        ProjectManager.Project prj = DataManager.CurrentProjectPart;
                        // Keys are skipped when there is no project or no data-links manager.
                        if (prj == null || prj.DataLinksManager == null)
                            continue;

                        int componentId = key.id;
                        string classname = DLManager.GetObjectClassname(componentId);
                        // Pipe and signal line groups are matched by class name, ignoring case,
                        // and take a separate path from other components.
                        if (string.Compare(classname, "PipeLineGroup", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(classname, "SignalLineGroup", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            Database dbWorking = HostApplicationServices.WorkingDatabase;
                            if (dbWorking != null)
                            {
                                // In DrawingView one event is fired. It carries the working
                                // drawing's id if the group belongs to that drawing, otherwise -1.
                                if (ParentControl.ModeId == "DrawingView")
                                {
                                    int iDrawingId = DLManager.GetDrawingId(dbWorking);
                                    if (Utils.DoesGroupBelongToDwg(componentId, iDrawingId, DLManager))
                                        iDwgId = iDrawingId;
                                   
                                    PnPDataGridViewImportEventArgs eventArgs = new PnPDataGridViewImportEventArgs(DataManager, PnPDataGridViewImportEventType.Changed, key, value, pPpObjectId, pObjectId, iDwgId);
                                    if ((object)DataManager != null)
                                        DataManager.FireImportChangesEvent(this, eventArgs);
                                }
                                else if (ParentControl.ModeId == "ProjectView")
                                {
                                    // In ProjectView one event is fired for each drawing that
                                    // holds the group. A null or empty list fires none. Other
                                    // modes fire no event for groups.
                                    List<int> dwglist = Utils.GetDwgIdsOfLineGroup(componentId, DLManager);
                                                                   
                                    if (dwglist != null && dwglist.Count > 0)
                                    {
                                        foreach (int id in dwglist)
                                        {
                                            PnPDataGridViewImportEventArgs eventArgs = new PnPDataGridViewImportEventArgs(DataManager, PnPDataGridViewImportEventType.Changed, key, value, pPpObjectId, pObjectId, id);
                                            if ((object)DataManager != null)
                                                DataManager.FireImportChangesEvent(this, eventArgs);
                                        }
                                    }
                                }
                            }
                            // Group keys never reach the object-id lookup below.
                            continue;
                        }

                        // Only the first linked object id is used. If there is none, the event
                        // below still fires with null ids and drawing id -1.
                        pPpObjectIdArray = prj.DataLinksManager.FindAcPpObjectIds(key.id, false);
                        if (pPpObjectIdArray.First != null)
                        {
                            pPpObjectId = pPpObjectIdArray.First.Value;
                            iDwgId = pPpObjectId.DwgId;
                            pObjectId = prj.DataLinksManager.MakeAcDbObjectId(pPpObjectId);
                        }

                        PnPDataGridViewImportEventArgs eventArgs2 = new PnPDataGridViewImportEventArgs(DataManager, PnPDataGridViewImportEventType.Changed, key, value, pPpObjectId, pObjectId, iDwgId);
                        if ((object)DataManager != null)
                            DataManager.FireImportChangesEvent(this, eventArgs2);
                    }
                    catch (System.Exception ex)
                    {
                        // A failure on one key is dropped and the loop goes on to the next key.
                        continue;
                    }
                }
            }

            ParentControl.IsEditInProgress = false;
            // Called once after all events, not once for each key.
            Utils.UpdateScreen();
        }

        /// <summary>
        /// Fires only the reset event, with no change events, and does not touch IsEditInProgress.
        /// </summary>
        public void DisableRevClouds()
        {
            if( DataManager != null)
            {
                DataManagerEventArgs dataMngrEventArgs = new DataManagerEventArgs(DataManager);
                DataManager.FireImportChangesResetEvent(this, dataMngrEventArgs);
            }
        }

        /// <summary>
        /// For an editable grid, sets each column's read-only flag from the data view's column
        /// descriptions. Columns with no matching description keep their current flag.
        /// </summary>
        private void ResetReadOnlyColumnStatus()
        {
            if (!this.m_pnIDDataGridView.ReadOnly)
            {
                PnPDataView pPnPDataView = this.m_pnIDDataGridView.DataSource as PnPDataView;
                if ((object)pPnPDataView != null)
                {
                    ProjectManager.Project prj = ProjectPart;
                    if ((object)prj != null)
                    {
                        // Each description is matched to a grid column by table name and column
                        // name through CompareIdentifiers. This is a nested scan over descriptions
                        // times grid columns.
                        foreach (KeyValuePair<PnPTable, PnPColumn> pair in pPnPDataView.DescribeResults())
                        {
                            PnPColumn pnpColumn = pair.Value;
                            PnPTable pnpTable = pair.Key;

                            DataGridViewColumn gridViewColumn = null;
                            foreach (DataGridViewColumn column in this.m_pnIDDataGridView.Columns)
                            {
                                // Every grid column's Tag must hold a table and column pair,
                                // because the unboxing cast throws otherwise.
                                KeyValuePair<PnPTable, PnPColumn> dscPair = (KeyValuePair<PnPTable, PnPColumn>)column.Tag;
                                if (PnPDatabase.CompareIdentifiers(dscPair.Key.Name, pnpTable.Name) == 0 && PnPDatabase.CompareIdentifiers(dscPair.Value.Name, pnpColumn.Name) == 0)
                                {
                                    gridViewColumn = column;
                                    break;
                                }
                            }

                            if (gridViewColumn != null)
                            {
                                string sRef, columnName;
                                // The parsed column name is used for the data-links check, while
                                // the document list below is checked against the column's own
                                // name.
                                AcPpDataGrid.ParseQualifiedColumnName(pnpTable, pnpColumn, out sRef, out columnName);
                                // A column is read-only if any test holds: report preview, a
                                // document report column in the read-only list, a read-only source
                                // column, or the data-links rule.
                                gridViewColumn.ReadOnly = (m_bReportPreview) || (m_bDocumentReport && Array.IndexOf<string>(Utils.DOCUMENT_REGISTRY_READONLY_COLUMNS, pnpColumn.Name) >= 0)
                                                                            || (pnpColumn.IsReadOnly) || (AcPpDataGrid.IsReadOnlyColumn(prj.DataLinksManager, pnpTable, columnName));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the project hiding rule to the first description that matches the column's Tag.
        /// It returns false when there is no data view, no project or no match.
        /// </summary>
        private bool IsHiddenColumn(DataGridViewColumn dgcol)
        {
            PnPDataView pPnPDataView = this.m_pnIDDataGridView.DataSource as PnPDataView;
            if ((object)pPnPDataView != null)
            {
                ProjectManager.Project prj = ProjectPart;
                if ((object)prj != null)
                {
                    KeyValuePair<PnPTable, PnPColumn> colKeyValue = (KeyValuePair<PnPTable, PnPColumn>)dgcol.Tag;
                    foreach (KeyValuePair<PnPTable, PnPColumn> pair in pPnPDataView.DescribeResults())
                    {
                        PnPColumn pnpColumn = pair.Value;
                        PnPTable pnpTable = pair.Key;

                        if (PnPDatabase.CompareIdentifiers(colKeyValue.Key.Name, pnpTable.Name) == 0 && PnPDatabase.CompareIdentifiers(colKeyValue.Value.Name, pnpColumn.Name) == 0)
                            return AcPpDataGrid.IsHiddenColumn(prj, pnpTable, pnpColumn.Name);
                    }
                }
            }

            return false;
        }

        public void PrintView()
        {
            // The flag blocks a second start while one is running. It is not cleared here. The
            // timer handler does the later work.
            if (!m_bPrinting)
            {
                m_bPrinting = true;
                timerPrint.Enabled = true;
                timerPrint.Start();
            }
        }

        private void m_printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                // DrawDataGrid returns true while rows remain. The page number then goes up and
                // another page is asked for.
                bool bContinue = m_dataGridPrinter.DrawDataGrid(g);
                if (bContinue)
                {
                    e.HasMorePages = true;
                    m_dataGridPrinter.m_iPageNumber++;
                }
            }
            catch (System.Exception ex)
            {
                // After an error HasMorePages stays false, so the print job ends on this page.
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void ExportExcel( string sheetName)
        {
            try
            {
                // Report exports set the static export type only for the call and restore the
                // previous type afterwards. A sheet name that is neither empty, the report-data
                // name nor a report node leaves the type as it was.
                if (ParentControl.ModeId == "ReportView")
                {
                    Hashtable listNameToRrListNode = null;
                    var oldExportType = ExcelManager.ExportControl;

                    // These early returns happen before the export type is changed, so nothing
                    // needs to be restored.
                    if ((object)ProjectPart == null)
                        return;
                    ProjectManager.Project pnidPrj = AcPpDataGrid.GetPnIdProjectPart(ProjectPart);
                    if ((object)pnidPrj == null)
                        return;
                    System.Collections.Specialized.StringCollection nodeNames = AcPpDataGrid.ReportNodeNames(pnidPrj, ref listNameToRrListNode);
                    if (string.IsNullOrEmpty(sheetName) || sheetName == PnPDataGrid.Properties.Resources.IDS_ReportData)
                        ExcelManager.ExportControl = ExcelManager.ExportType.AllReport;
                    else if (nodeNames.Contains(sheetName))
                        ExcelManager.ExportControl = ExcelManager.ExportType.ListReport;
                    AcPpDataGrid.ShowExportDataDlg(pnidPrj, CurrentFilter, ParentControl.ControlType, sheetName);
                    ExcelManager.ExportControl = oldExportType;
                    return;
                }

                // Other modes need a chosen tree node as the sheet name.
                if (sheetName == null)
                {
                    System.Windows.Forms.MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_Export_NotSelectNode, PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // This type is not restored after a table or drawing export.
                ExcelManager.ExportControl = ExcelManager.ExportType.TableDrawing;

                // DrawingView needs a current table, and the data must sync before the dialog
                // opens.
                if ((ParentControl.ModeId == "DrawingView") && ((object)m_currentTable == null))
                    return;
                if (!AcPpDataGrid.SyncDataIfNeeded(ProjectPart))
                    return;
                PnPExportDataDlg dlg = new PnPExportDataDlg(ProjectPart, ParentControl.ControlType, sheetName);
                System.Windows.Forms.DialogResult result = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);

                // Only OK builds the exporter. It is given the output file, the setting, the
                // user-hidden columns and the saved column order for this mode, and then hands
                // over to the main frame.
                if ((int)System.Windows.Forms.DialogResult.OK == (int)result)
                {
                    string outputFile = dlg.OutputFile;
                    ExcelManager excel = new ExcelManager(ProjectPart, ParentControl.ModeId, outputFile, m_currentTable, sheetName);
                    excel.SettingName = dlg.SettingName;
                    excel.UserHiddenColumns = UserHiddenColumns(ParentControl.ModeId);
                    excel.PersistView = this.ColumnPersist[ParentControl.ModeId];

                    (m_parentControl as PnPDataGridMainFrame).ExportCurrentTreeNode(excel, dlg.ExportChildNodes, CurrentFilter);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions raised through reflection are unwrapped, so the message box shows the
                // inner error's text.
                System.Exception inner = ex;
                if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
                {
                    inner = ex.InnerException;
                }
                System.Windows.Forms.MessageBox.Show(inner.Message, PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        public bool ImportExcel(string sheetName, ProjectManager.Project prj)
        {
            try
            {
                // The project is assigned before anything else, and OperateAfterImport reads it
                // back.
                ProjectPart = prj;
                string fileName = string.Empty;
                string settingName = string.Empty;

                AcPpDataGrid.SetCapture(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                // Cancelling the file dialog returns false with no changes.
                if (!AcPpDataGrid.ShowImportDlg(out fileName))
                {
                    return false;
                }

                // Outside ReportView a second dialog may change the file and gives a setting name.
                // In ReportView the setting name stays empty.
                if (ParentControl.ModeId != "ReportView")
                {
                    PnPImportDataDlg pnpImportDataDlg = new PnPImportDataDlg(ParentControl, sheetName);
                    pnpImportDataDlg.InputFile = fileName;

                    if ((int)System.Windows.Forms.DialogResult.OK == (int)Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(pnpImportDataDlg))
                    {
                        fileName = pnpImportDataDlg.InputFile;
                        settingName = pnpImportDataDlg.SettingName;
                    }
                    else
                    {
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    // Remembers the folder of the chosen file.
                    m_lastUsedImportLogFolder = System.IO.Path.GetDirectoryName(fileName);
                }

                return OperateAfterImport(sheetName, fileName, settingName);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Imports the file into the report or the grid and stores the changed cells in
        /// changeCells. It then locks the grid if changes exist, fires change events, updates the
        /// toolbar and column visibility, and in ReportView scrolls to the imported node. It
        /// returns false on a missing project, a bad extension, a missing sheet or data source, or
        /// any error.
        /// </summary>
        public bool OperateAfterImport(string sheetName, string fileName, string settingName)
        {
            try
            {
                ProjectManager.Project prj = ProjectPart;
                if ((object)prj == null)
                    return false;

                ExcelManager excel = null;
                if (ParentControl.ModeId == "ReportView")
                {
                    Hashtable listNameToRrListNode = null;
                    System.Collections.Specialized.StringCollection nodeNames = AcPpDataGrid.ReportNodeNames(prj, ref listNameToRrListNode);

                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
                    // The extension check ignores case, so a name like "DATA.XLSX" is
                    // accepted.
                    if ((String.Compare(fileInfo.Extension, ".xls", StringComparison.OrdinalIgnoreCase) != 0) && (String.Compare(fileInfo.Extension, ".xlsx", StringComparison.OrdinalIgnoreCase) != 0) && (String.Compare(fileInfo.Extension, ".csv", StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        System.Windows.Forms.MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_ImportFileInvalid_Text, PnPDataGrid.Properties.Resources.IDS_ImportFileInvalid_Title
                            , MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return false;
                    }

                    // Report imports are built without a table. The import type depends on the
                    // sheet name, and the sheet name is passed on only for a report node.
                    excel = new ExcelManager(ProjectPart, ParentControl.ModeId, fileName);

                    if (string.IsNullOrEmpty(sheetName) || sheetName == PnPDataGrid.Properties.Resources.IDS_ReportData)
                        ExcelManager.ImportControl = ExcelManager.ImportType.AllReport;
                    else if (nodeNames.Contains(sheetName))
                    {
                        ExcelManager.ImportControl = ExcelManager.ImportType.ListReport;
                        excel.ImportSheetName = sheetName;
                    }

                    // The grid is made editable before the import, and its final read-only state
                    // is set after it.
                    this.m_pnIDDataGridView.ReadOnly = false;
                    changeCells = excel.ImportExcelToReport(m_parentControl);
                    // The sheet name reported by the importer replaces the caller's name, and is
                    // used below as the view-status key.
                    sheetName = excel.ImportSheetName;
                }
                else
                {
                    // A grid import needs both a sheet name and a bound data source.
                    if (sheetName == null || this.m_pnIDDataGridView.DataSource == null)
                        return false;

                    excel = new ExcelManager(ProjectPart, ParentControl.ModeId, fileName, (PnPTable)null, sheetName);
                    excel.SettingName = settingName;
                    this.m_pnIDDataGridView.ReadOnly = false;
                    changeCells = excel.ImportExcelToDataGrid(this.m_pnIDDataGridView);
                }

                if (HasImportedCells())
                {
                    // A status entry is created for the sheet only when the import produced
                    // changes, so a later save or load can find it.
                    if (!PnPViewStatus(ParentControl.ModeId).Contains(sheetName))
                        PnPViewStatus(ParentControl.ModeId).Add(sheetName, new PnPDataGridViewStatus(sheetName));
                }

                // While imported changes exist the whole grid is read-only, and the column pass
                // below then does nothing.
                this.m_pnIDDataGridView.ReadOnly = HasImportedCells();
                ResetReadOnlyColumnStatus();
                EnableRevClouds();
                if (m_parentControl != null)
                    m_parentControl.EnableImportToolbar(HasImportedCells());

                HidePnPColumns();
                this.m_pnIDDataGridView.Refresh();

                if (ParentControl.ModeId == "ReportView")
                {
                    PnPDataGridMainFrame mainFrame = ParentControl as PnPDataGridMainFrame;
                    if ((object)mainFrame != null)
                    {
                        mainFrame.ScrollToReportNode(excel.ImportSheetName);
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return false;
            }
        }

        private void m_pnIDDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < m_pnIDDataGridView.Rows.Count; i++)
                {
                    // Shared rows are read without unsharing them. The Index test comes first
                    // because reading Selected on a shared row (Index -1) throws.
                    DataGridViewRow dataGridRow = m_pnIDDataGridView.Rows.SharedRow(i);
                    if (dataGridRow.Index == -1 || !dataGridRow.Selected)
                    {
                        dataGridRow.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
                        dataGridRow.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
                    }
                    else
                    {
                        // Selected rows get the plain window colours as their selection colours,
                        // so they are drawn like unselected rows. Other rows keep the system
                        // highlight colours.
                        dataGridRow.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
                        dataGridRow.DefaultCellStyle.SelectionForeColor = SystemColors.WindowText;
                    }
                }

                // Zoom and highlight run only for a selection that did not come from a highlight.
                // The event flag is set during the work and restored in finally, even on error.
                if (m_pnIDDataGridView.SelectedRows.Count > 0 && !HighlightFromSelected)
                {
                    bool oldHandlingEvent = IsHandlingEvent;
                    IsHandlingEvent = true;
                    try
                    {
                        if (!isComponentNewCreated)
                        {
                            if (m_parentControl != null && m_parentControl.DoZoom)
                            {
                                ZoomToEntity();
                            }
                            HighLightEntity();
                        }
                        else
                        {
                            // A selection caused by a newly created component skips one zoom and
                            // highlight, and the flag is then cleared.
                            isComponentNewCreated = false;
                        }
                    }
                    finally
                    {
                        IsHandlingEvent = oldHandlingEvent;
                    }
                }

                // The spinner is updated only after the grid rebuild has finished.
                if (m_gridViewRebuildComplete)
                {
                    if (m_pnIDDataGridView.SelectedCells.Count > 0)
                    {
                        // For example, a selected cell in row index 4 shows record 5. Record 0
                        // means nothing is selected.
                        m_datagridRowSpinner.RecordIndex = this.m_pnIDDataGridView.SelectedCells[0].RowIndex + 1; // from zero-based to 1-based numbering
                    }
                    else
                    {
                        m_datagridRowSpinner.RecordIndex = 0;
                    }

                    ShowCurrentCellValue();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_pnIDDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            ResetSpinner();
        }

        private void m_pnIDDataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            ResetSpinner();
        }

        /// <summary>
        /// Does nothing during a rebuild or while the skip flag is set. Rows.Count includes the
        /// new-row placeholder when the grid allows adding rows.
        /// </summary>
        private void ResetSpinner()
        {
            if (m_gridViewRebuildComplete && !m_skipSpinnerReset)
            {
                m_datagridRowSpinner.RecordCount = this.m_pnIDDataGridView.Rows.Count;
                if (m_pnIDDataGridView.SelectedCells.Count > 0 )
                {
                    m_datagridRowSpinner.RecordIndex = this.m_pnIDDataGridView.SelectedCells[0].RowIndex + 1; // from zero-based to 1-based numbering
                }
                else
                {
                    m_datagridRowSpinner.RecordIndex = 0;
                }
            }
        }

        /// <summary>
        /// When user selects a column, we need to enable MultiSelect = false. Otherwise, the select action will be very slow when dealing with large amout of data.
        /// </summary>
        private void m_pnIDDataGridView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //If you fill the cells with a value and then don't press enter, then you get false in IsInEditMode, but in fact the value is not being updated in the datatable.
            //If that cell has focus and you attempt to end edit data it's not working.
            if ((null != this.m_pnIDDataGridView.CurrentCell) && (this.m_pnIDDataGridView.CurrentCell.IsInEditMode))
                return;

            //Only the left mouse button is handled here
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                //Determine whether mouse is hitting a column
                DataGridView.HitTestInfo hitTestInfo = m_pnIDDataGridView.HitTest(e.Location.X, e.Location.Y);
                // A click that hits any column without Ctrl or Shift turns multi-select off and
                // stores the press point. With a modifier, -1 marks that no point was recorded.
                // Multi-select is not turned back on here.
                if (-1 != hitTestInfo.ColumnIndex)
                {
                    if (!m_ctrlkeydown && !m_shiftkeydown)
                    {
                        m_pnIDDataGridView.MultiSelect = false;
                        m_XMouseDown = e.X;
                        m_YMouseDown = e.Y;
                    }
                    else
                    {
                        m_XMouseDown = -1;
                        m_YMouseDown = -1;
                    }
                }
            }

            // Focus is moved for any mouse button, unless the edit-mode check above returned
            // first.
            if (null != m_parentControl)
            {
                m_parentControl.SetFocusOnWindow();
            }
        }
    }
}
