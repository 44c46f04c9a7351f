/*
 * Applies or discards pending imported cell values kept in the changeCells map, and resets or
 * checks the persisted column order of the grid. The accept and reject entry points build a list
 * of MapCellKey entries, either from the selected cells or from every pending key, and hand it to
 * AcceptRejectImportDataGrid. On accept, that method maps PnPIDs to grid rows, loads the rows and
 * groups keys by drawing. It then either shows the import dialog or locks each drawing and calls
 * AcceptDocCells, which validates tags through ValidTagImport and writes values inside a row edit.
 * Failures end in HandleImportException. The column-order methods detach the
 * ColumnDisplayIndexChanged handler while they reorder, and they walk base or derived tables
 * recursively.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager.DataGridUI;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPCommon;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnP3dObjects;
using System.Linq;
using System.Collections.Generic;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjectsXml;
using PnP.Application.Interfaces;
using Autodesk.ProcessPower.PnPDataManager.MappingUi;
using Autodesk.ProcessPower.PnPDataManager.ImportUi;
using System.Windows.Interop;


namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridViewControl 
    {
        /// <summary>
        /// Builds and shows one message box for an import failure. PnPExceptions are decoded by
        /// error code. Exceptions whose Source is "TagImport", which AcceptDocCells raises after a
        /// failed tag validation, show their text unchanged as a warning. Any other exception gets
        /// a generic prefix and is shown as an error.
        /// </summary>
        private void HandleImportException(Exception ex, string errorColumn, string errorValue)
        {
            string msg = string.Empty;
            
            // This is an exact type comparison, so an exception of a type derived from
            // PnPException falls through to the Source-based branches instead.
            if (ex.GetType() == typeof(PnPException))
            {
                // Decode the PnPException error types
                PnPException ppEx = (PnPException)ex;
                if (ppEx.ErrorCode == PnPCompletionStatus.E_TAG_ALREADY_EXISTS)
                    msg = PnPDataGrid.Properties.Resources.IDS_NonUniqueTag_Text;
                else
                    msg = PnPDataGrid.Properties.Resources.IDS_CannotAcceptNewValue_Text + ppEx.Message;
            }
            else if (ex.Source != "TagImport")
            {
                msg = PnPDataGrid.Properties.Resources.IDS_FailedAcceptNewValue_Text + ex.Message;
            }
            else
            {
                msg = ex.Message;
            }

            // The column and value suffix is added only for non-tag errors that name a column. A
            // closing ")" is appended whether or not a value is present, so an empty errorValue
            // still yields a complete suffix.
            if (ex.Source != "TagImport" && !string.IsNullOrEmpty(errorColumn))
            {
                msg += PnPDataGrid.Properties.Resources.IDS_ColumnName_Text + errorColumn;
                if (!string.IsNullOrEmpty(errorValue))
                    msg = msg + PnPDataGrid.Properties.Resources.IDS_CellValue_Text + errorValue + ")";
                else
                    msg = msg + ")";
            }
			
            // The Source test picks the dialog style: TagImport failures use the tag-import alert
            // title and a warning icon, and everything else uses the error title and an error
            // icon.
            if (ex.Source != "TagImport")
            {
                MessageBox.Show(this, msg, PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(this, msg, PnPDataGrid.Properties.Resources.IDS_TagImportAlert, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// this function validate tag for ID number changes.
        /// </summary>
        /// <param name="dgvCell"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        private bool ValidTagImport(DataGridViewCell dgvCell,ref string strError)
        {
            try
            {
                // A null cell, or one that belongs to no row or column, is rejected. Any exception
                // raised further down, including from the lookups, is caught at the end and
                // reported with the generic tag-import text.
                if (dgvCell == null)
                    return false;
                
                DataGridViewColumn dgvCol = dgvCell.OwningColumn;
                DataGridViewRow dgvRow = dgvCell.OwningRow;
                if (dgvRow == null || dgvCol == null)
                    return false;
                
                // Only cells bound to the "Tag" property are validated. Every other column passes
                // immediately, which lets AcceptDocCells call this for every key without
                // filtering.
                if (dgvCol.DataPropertyName != "Tag")
                    return true;
                
                // A row with no PnPID cannot be matched to a pending change or a database row, so
                // it fails.
                if (dgvRow.Cells[PnPDatabase.PnPID].Value == DBNull.Value)
                    return false;
                
                Project project = this.ProjectPart;
                if (project == null)
                    return false;
                
                // The key is built the same way the pending-change map is keyed, from the PnPID
                // and the grid column Name, so the lookup finds the imported value for this cell.
                MapCellKey mapKey = new MapCellKey();
                mapKey.id = Convert.ToInt32(dgvRow.Cells[PnPDatabase.PnPID].Value);
                mapKey.colName =  dgvCol.Name;
                MapCellValue value = (MapCellValue)changeCells[mapKey];

                bool bHandled = false;

                if (DataManager != null)
                {
                    // DataManager subscribers get the first say. ValidatedGood skips the registry
                    // uniqueness check below but still runs the format analysis. ValidatedWrong
                    // appends the subscriber's message and fails. Any other status falls through
                    // to the built-in uniqueness check.
                    PnPDMImportTagValueValidateEvetArgs eventArgs = new PnPDMImportTagValueValidateEvetArgs(DataManager, mapKey, value);
                    DataManager.FireImportTagValueValidateEvent(this, eventArgs);

                    // If WE are handling it or should, then we can continue below with our validation, otherwise we should return.
                    if (eventArgs.Validated == ImportTagValidationStatus.ValidatedGood)
                    {
                        bHandled = true;
                    }
                    else if (eventArgs.Validated == ImportTagValidationStatus.ValidatedWrong)
                    {
                        strError += eventArgs.ErrorMessage;
                        return false;
                    }
                }

                int nDocumentID = mapKey.id;
                String id_class = DLManager.GetObjectClassname(nDocumentID);
                if (!bHandled)
                {
                    // With no tag registry for this class's Tag property, the value cannot be
                    // checked for uniqueness, so it is refused.
                    String id_tagregistry = project.GetTagRegistryName(id_class, "Tag");
                    if (string.IsNullOrEmpty(id_tagregistry))
                        return false;
                    // Class might not use Register Value; so always check. 
                    bool fuflag = false;
                    // A candidate tag is derived from the new value and looked up in the registry.
                    // Any row found, meaning a result other than -1, means the tag is already in
                    // use, and the import of this value is refused.
                    string fguid_tag = DLManager.GetCandidateTag(id_tagregistry, id_class, "Tag", 
                        nDocumentID, value.cellNewValue, ref fuflag);
                    if(DLManager.FindRowByTag(id_tagregistry, fguid_tag) != -1)
                    {
                        strError += PnPDataGrid.Properties.Resources.IDS_TagValueNotAcceptForUnique_Text;
                        return false;
                    }
                }

                // The row's class name selects its table. A class without a table is rejected,
                // while a table without a TagFormatName attribute accepts the value with no format
                // analysis.
                PnPTable table = pnpDatabase.Tables[id_class];
                if (table == null)
                    return false;

                string id_tagformat = table.GetTableAttributeValue("TagFormatName");
                if (string.IsNullOrEmpty(id_tagformat))
                    return true;
                
                // Now format to analyze the old tag value.
                string strLink = null;
                string strPrefix = null;

                // If the named format cannot be resolved, an empty format string is tokenized
                // instead of aborting.
                if ( ! project.GetTagFormat(id_tagformat, out strLink, out strPrefix))
                    strLink = string.Empty;

                FormatToolsUtil formatUtil = new FormatToolsUtil();
                FormatField[] arrtokenFormatted = formatUtil.TokenizeValueAgainstFormatString(strLink, value.cellNewValue, true, nDocumentID, DLManager);
                // An empty token array means the new value could not be matched against the tag
                // format, so the tag is refused with the format error text.
                if (arrtokenFormatted.Length == 0)
                {
                    strError += PnPDataGrid.Properties.Resources.IDS_TagValueNotAcceptForFormat_Text;
                    return false;
                }                
                // Each token whose source is the class "TargetObject" carries a value for one of
                // this row's own properties. That value is pushed into the matching column so the
                // row stays consistent with the tag just imported.
                foreach (FormatField field in arrtokenFormatted)
                {
                    if (field.meSource.ToString() == "Class" && field.msClassOrCategory == "TargetObject")
                    {
                        MapCellKey mapKeyTarget = new MapCellKey();
                        mapKeyTarget.id = mapKey.id;
                        mapKeyTarget.colName = project.GetColumnDisplayName(table,field.msPropertyName);
                        // If the target column also has a pending imported change, only its
                        // pending new value is replaced, and it is written when that key is
                        // processed. Otherwise the value is written straight away, as follows.
                        if (changeCells.ContainsKey(mapKeyTarget))
                        {
                            MapCellValue targetValue = (MapCellValue)changeCells[mapKeyTarget];
                            targetValue.cellNewValue = field.msValue;
                            changeCells[mapKeyTarget] = targetValue;
                        }
                        else
                        {
                            // The grid cell is updated only if the grid shows that column. The row
                            // is written through AcceptCellImport only if the database row is
                            // found by PnPID, so either step can happen without the other.
                            PnPRow row = table.Rows.Find(mapKey.id);
                            if (dgvRow.DataGridView.Columns.Contains(mapKeyTarget.colName))
                                dgvRow.Cells[mapKeyTarget.colName].Value = field.msValue;
                            if (row != null)
                            {
                                MapCellValue newMapValue = new MapCellValue();
                                newMapValue.cellNewValue = field.msValue;
                                AcceptCellImport(row, field.msPropertyName, newMapValue);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception in the validation is turned into a refusal with the generic import
                // text appended to strError, rather than propagating to the caller.
                strError += PnPDataGrid.Properties.Resources.IDS_TagValueNotAcceptForImport_Text;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the pending-change keys for the currently selected cells. Cells in rows without
        /// a PnPID, and cells with no entry in changeCells, are left out, so the list holds only
        /// keys that can be accepted or rejected.
        /// </summary>
        private ArrayList SelectedCellsToChangeMap()
        {
            ArrayList arrCellKeys = new ArrayList();
            foreach (DataGridViewCell dgvCell in m_pnIDDataGridView.SelectedCells)
            {
                DataGridViewRow dgvRow = dgvCell.OwningRow;
                if (dgvRow.Cells[PnPDatabase.PnPID].Value == null || dgvRow.Cells[PnPDatabase.PnPID].Value == DBNull.Value)
                    continue;
  
                MapCellKey mapKey = new MapCellKey();
                mapKey.id = Convert.ToInt32(dgvCell.OwningRow.Cells[PnPDatabase.PnPID].Value);
                mapKey.colName = dgvCell.OwningColumn.Name;
                String strColDBName = dgvCell.OwningColumn.DataPropertyName;
                if (changeCells.Contains(mapKey))
                    arrCellKeys.Add(mapKey);
            }
            return arrCellKeys;
        }

        /// <summary>
        /// Accepts or rejects only the selected pending cells. bSave is passed as false, so the
        /// multi-drawing import dialog is never offered from here.
        /// </summary>
        private void CellChangeReport(bool isAccept)
        {
            ArrayList arrCellKeys = SelectedCellsToChangeMap();
            AcceptRejectImportDataGrid(isAccept, true, arrCellKeys, false);
        }

        private void AllCellChangeReport(bool isAccept)
        {
            // The keys are copied into a new list because accepting or rejecting removes entries
            // from changeCells while this list is being walked.
            ArrayList arrCellKeys = new ArrayList(changeCells.Keys);
            AcceptRejectImportDataGrid(isAccept, true, arrCellKeys, true);
        }

        /// <summary>
        /// Routes an accept-all or reject-all request according to the parent control's mode. Any
        /// exception is reported through AcPpDataGrid.HandleException instead of reaching the
        /// caller.
        /// </summary>
        private void AllCellChange(bool isAccept)
        {
            try
            {
                if (ParentControl.ModeId == "ReportView") // Report View
                {
                    AllCellChangeReport(isAccept);
                }
                else
                {
                    AllCellChangeDataGrid(isAccept);
                }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Data-grid counterpart of the selected-cell report path. It also passes bSave as false,
        /// so no import dialog is shown.
        /// </summary>
        private void CellChangeDataGrid(bool isAccept)
        {
            ArrayList arrCellKeys = SelectedCellsToChangeMap();
            AcceptRejectImportDataGrid(isAccept, true, arrCellKeys, false);
        }

        /// <summary>
        /// Takes a snapshot of every pending key and passes bSave as true, so an accept that spans
        /// more than one drawing may be routed through the import dialog.
        /// </summary>
        private void AllCellChangeDataGrid(bool isAccept)
        {
            ArrayList arrCellKeys = new ArrayList(changeCells.Keys);
            AcceptRejectImportDataGrid(isAccept, true, arrCellKeys, true);
        }

        /// <summary>
        /// Drives accept or reject for a list of keys. Each key that is matched to a grid row is
        /// applied or discarded, logged and removed from changeCells. Keys that cannot be matched
        /// are counted as skipped and reported by ShowAcceptFinalWarning. The grid's read-only
        /// state and the import toolbar are refreshed afterwards.
        /// </summary>
        private void AcceptRejectImportDataGrid(bool isAccept, bool bHandleTags, ArrayList keys, bool bSave)
        {
            DocumentLock m_dlock = null;

            StreamWriter sw = null;
            String strErrorColumn = string.Empty;
            String strErrorValue = string.Empty;

            // Nothing to do without keys or without pending changes, and this return happens
            // before the modeless operation is started, so no end call is needed.
            if (keys == null || keys.Count == 0 || changeCells == null || changeCells.Count == 0)
                return;

            PnPCIPWayPoint m_cip = null;
            try
            {
                // The modeless operation is opened only on accept and is closed in the finally
                // block under the same condition, so the two calls stay paired even when an
                // exception occurs.
                if (isAccept)
                    CommonUIUtils.startModelessOperation("PNPPROP_CHNG", "P&ID Edit");

                string strLogFile = String.Empty;

                int nSkippedCells = 0;
                int nTotalRows = keys.Count;
                // dgvIndex maps each PnPID to the index of the first grid row that carries it, and
                // later duplicates are ignored. For example, rows 0 to 2 with PnPIDs 17, 17 and 42
                // give {17: 0, 42: 2}. Keys whose id is absent from this map are counted as
                // skipped.
                Dictionary<int, int> dgvIndex = new Dictionary<int, int>();
                for (int i = 0; i < m_pnIDDataGridView.Rows.Count; i++)
                {
                    DataGridViewRow dgvRow = m_pnIDDataGridView.Rows[i];
                    if (dgvRow.Cells[PnPDatabase.PnPID].Value != null && dgvRow.Cells[PnPDatabase.PnPID].Value != DBNull.Value)
                    {
                        int nID = Convert.ToInt32(dgvRow.Cells[PnPDatabase.PnPID].Value);
                        if (!dgvIndex.ContainsKey(nID))
                        {
                            dgvIndex.Add(nID, i);
                        }
                    }
                }

                if (isAccept)
                {
                    // Distinct ids that are present in the grid are gathered so that
                    // EnsureRowsLoaded fetches all the needed rows in one call instead of one at a
                    // time during the writes.
                    Dictionary<int, int> idSet = new Dictionary<int, int>();
                    PnPRowIdArray rowids = new PnPRowIdArray();
                    // Ensure all rows needed are loaded at once.
                    for (int i = 0; i < nTotalRows; i++)
                    {
                        MapCellKey candMapKey = (MapCellKey)keys[i];
                        if (dgvIndex.ContainsKey(candMapKey.id) && !idSet.ContainsKey(candMapKey.id))
                        {
                            idSet.Add(candMapKey.id, 0);
                            rowids.AddLast(candMapKey.id);
                        }
                    }
                    DLManager.EnsureRowsLoaded(rowids);
                }

                if (isAccept)
                {
                    // Keys are grouped by drawing path so that each drawing is locked once and all
                    // of its cells are written under that lock.
                    Dictionary<string, List<MapCellKey>> drawingDictionary = new Dictionary<string, List<MapCellKey>>();

                    for (int i = 0; i < nTotalRows; i++)
                    {
                        if (ParentControl == null)
                            nSkippedCells++;
                        else
                        {
                            MapCellKey oldMapKey = (MapCellKey)keys[i];
                            int nRow = -1;
                            if (!dgvIndex.TryGetValue(oldMapKey.id, out nRow))
                                nSkippedCells++;
                            else
                            {
                                DataGridViewRow dgvRow = m_pnIDDataGridView.Rows[nRow];
                                int nDocumentID = -1;
                                try
                                {
                                    // If the PnPID cannot be converted, nDocumentID stays -1 and
                                    // is still passed to the drawing lookup. A lookup that throws
                                    // then counts the cell as skipped.
                                    nDocumentID = Convert.ToInt32(dgvRow.Cells[PnPDatabase.PnPID].Value);
                                }
                                catch { }

                                string strDrawingPath = null;
                                // IsHandlingEvent is saved here and restored in the finally block,
                                // so whatever the drawing lookup does to that flag does not leak
                                // into the rest of the import.
                                bool bHandlingEventsSave = IsHandlingEvent; 
                                try
                                {
                                    if (m_bDocumentReport)
                                        strDrawingPath = ParentControl.GetDrawingPath(nDocumentID); // Drawing Report
                                    else
                                        strDrawingPath = ParentControl.FindDrawing(nDocumentID);
                                    // A null path is turned into an empty string because a
                                    // Dictionary key cannot be null. Cells with no drawing are
                                    // therefore grouped under "".
                                    if (strDrawingPath == null)
                                        strDrawingPath = string.Empty;
                                }
                                catch
                                {
                                    nSkippedCells++;
                                    continue;
                                }
                                finally
                                {
                                    IsHandlingEvent = bHandlingEventsSave;
                                }

                                List<MapCellKey> pathKeys;
                                if (!drawingDictionary.TryGetValue(strDrawingPath, out pathKeys))
                                {
                                    pathKeys = new List<MapCellKey>();

                                    drawingDictionary[strDrawingPath] = pathKeys;
                                }

                                pathKeys.Add(oldMapKey);
                            }
                        }
                    }
                    bool bDisplayDlg = false;
                    // The dialog is considered only for an all-cells accept (bSave) that touches
                    // more than one drawing. A PlantDMImport system variable of 0 suppresses it,
                    // and if reading the variable fails the dialog is still shown.
                    if (bSave && drawingDictionary.Count > 1)
                    {
                        bDisplayDlg = true;
                        // Let user choose not to display the import dialog
                        try
                        {
                            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantDMImport") == 0)
                                bDisplayDlg = false;
                        }
                        catch { }
                    }
                    if (bDisplayDlg)
                    {
                        DisableRevClouds();
                        // The dialog takes over the per-drawing work. It receives the grouped
                        // keys, the row index map and the skipped count so far, and it returns the
                        // updated skipped count and its log file name.
                        PnPDataGrid.ImportUI.ImportDialog dlg = new PnPDataGrid.ImportUI.ImportDialog(this, drawingDictionary, bHandleTags, dgvIndex);
                        dlg.SkippedCells = nSkippedCells;
                        // The WPF dialog is parented to this WinForms control's window handle so
                        // that it stays modal to the grid.
                        WindowInteropHelper intOwner = new WindowInteropHelper(dlg);
                        intOwner.Owner = this.Handle;
                        dlg.ShowDialog();
                        nSkippedCells = dlg.SkippedCells;
                        strLogFile = dlg.LogFileName;
                    }
                    else if (drawingDictionary.Count > 0)
                    {
                        // A usage waypoint records the project part, the number of drawings and
                        // the number of cells still to process, which is total minus skipped so
                        // far. For example, 10 keys with 2 skipped gives a count of 8. It logs 1
                        // or 0 depending on the outcome.
                        m_cip = new PnPCIPWayPoint(PnPCIPWayPoint.s_DMImport, "OLD", true);
                        if (ProjectPart != null)
                            m_cip.AddAttribute("PROJECT", "TYPE", ProjectPart.PartName);
                        m_cip.AddAttribute("DRAWINGS", "COUNT", drawingDictionary.Count);
                        m_cip.AddAttribute("CELLS", "COUNT", nTotalRows - nSkippedCells);

                        CreateLogFile(isAccept, out sw);

                        bool bIsSuccess = true;
                        foreach (KeyValuePair<string, List<MapCellKey>> pair in drawingDictionary)
                        {
                            string strDrawingPath = pair.Key;
                            List<MapCellKey> docCells = pair.Value;

                            bool bIsAlreadyOpened = false;

                            // A drawing that cannot be locked has all of its cells counted as
                            // skipped. The lock is disposed before the next drawing, so at most
                            // one drawing is held at a time.
                            m_dlock = OpenLockDoc(strDrawingPath, out bIsAlreadyOpened);
                            if (m_dlock == null)
                            {
                                nSkippedCells += docCells.Count;
                                continue;
                            }

                            bIsSuccess = AcceptDocCells(docCells, bHandleTags, dgvIndex, sw, ref nSkippedCells);

                            if (m_dlock != null)
                            {
                                m_dlock.Dispose();
                                m_dlock = null;
                            }

                            // The first drawing whose cells fail stops the loop, and the remaining
                            // drawings are not processed. AcceptDocCells has already shown the
                            // error, and the waypoint is logged as failed.
                            if (!bIsSuccess)
                                break;
                        }

                        m_cip.LogCIP(bIsSuccess ? 1 : 0);
                    }
                }
                else
                {
                    // Rejection only discards pending values and writes nothing to the drawings.
                    // The log file is created lazily on the first key that matches a grid row, so
                    // rejecting keys that are all unmatched creates no log.
                    int nWritten = 0;
                    for (int i = 0; i < nTotalRows; i++)
                    {
                        MapCellKey key = (MapCellKey)keys[i];
                        int nRow = -1;
                        if (!dgvIndex.TryGetValue(key.id, out nRow))
                        {
                            nSkippedCells++;
                        }
                        else
                        {
                            DataGridViewRow dgvRow = m_pnIDDataGridView.Rows[nRow];
                            if (nWritten == 0)
                            {
                                nWritten = 1;
                                CreateLogFile(isAccept, out sw);
                            }

                            MapCellValue value = (MapCellValue)changeCells[key];
                            PnPRowView row = (PnPRowView)dgvRow.DataBoundItem;
                            String cd_name = m_pnIDDataGridView.Columns[key.colName].DataPropertyName;

                            // Removing the key is what discards the imported value. The grid cell
                            // itself is not rewritten here.
                            changeCells.Remove(key);
                            if (sw != null)
                                WriteLogFile(sw, dgvRow.Cells[key.colName], value, isAccept);
                        }
                    }
                }
                // This runs after both accept and reject. The grid stays read-only and the import
                // toolbar stays enabled only while imported cells remain pending.
                ShowAcceptFinalWarning(nSkippedCells, nTotalRows);
                m_pnIDDataGridView.ReadOnly = HasImportedCells();
                ResetReadOnlyColumnStatus();
                EnableRevClouds();
                if (m_parentControl != null)
                    m_parentControl.EnableImportToolbar(HasImportedCells());
                HidePnPColumns();
                m_pnIDDataGridView.Refresh();
            }
            catch (Exception ex)
            {
                // Reached only for exceptions not handled further down. strErrorColumn is never
                // set in this method, so the message carries no column suffix.
                if (m_cip != null)
                    m_cip.LogCIP(0);

                HandleImportException(ex, strErrorColumn, strErrorValue);
            }
            finally
            {
                // The log file and any drawing lock left open by an interrupted loop are released
                // here, so neither outlives the call.
                if (sw != null)
                    CloseLogFile(sw);

                if (m_dlock != null)
                    m_dlock.Dispose();
                
			    if (isAccept)
                    CommonUIUtils.endModelessOperation("PNPPROP_CHNG", "P&ID Edit");
            }
        }

        /// <summary>
        /// Locks the document for the given drawing path through the parent control. Any exception
        /// yields null, which the caller treats as a drawing to skip, and IsHandlingEvent is
        /// restored whatever the lock call did to it.
        /// </summary>
        public DocumentLock OpenLockDoc(string fguid, out bool bExist)
        {
            bExist = false;

            bool bIsHandlingEvents = IsHandlingEvent;
            try
            {
                return ParentControl.LockRowDocument(fguid, null, true, true, out bExist);
            }
            catch
            {
                return null;
            }
            finally
            {
                IsHandlingEvent = bIsHandlingEvents;
            }
        }

        /// <summary>
        /// Writes the pending values for one locked drawing. Keys are grouped by grid row, each row
        /// is edited inside BeginEdit/EndEdit, and every written cell is removed from changeCells
        /// and logged. It returns false after showing the error for the first failure, which stops
        /// the caller's drawing loop.
        /// </summary>
        public bool AcceptDocCells(List<MapCellKey> dwgCells, bool bHandleTags, 
            Dictionary<int, int> dgvindex, StreamWriter sw, ref int nSkippedCells)
        {
            String strErrorColumn = string.Empty;
            String strErrorValue = string.Empty;
            try
            {
                // idMap collects the keys per grid row index. tagMap keeps at most one Tag key per
                // row, and a later duplicate replaces an earlier one.
                Dictionary<int, List<MapCellKey>> idMap = new Dictionary<int, List<MapCellKey>>();
                Dictionary<int, MapCellKey> tagMap = new Dictionary<int, MapCellKey>();

                foreach (MapCellKey oldMapKey in dwgCells)
                {
                    int nRow = 0;
                    if (!dgvindex.TryGetValue(oldMapKey.id, out nRow))
                    {
                        nSkippedCells++;
                    }
                    else if (oldMapKey.colName == "Tag")
                    {
                        tagMap[nRow] = oldMapKey;
                    }
                    else
                    {
                        List<MapCellKey> rowKeys;
                        if (!idMap.TryGetValue(nRow, out rowKeys))
                        {
                            rowKeys = new List<MapCellKey>();

                            idMap[nRow] = rowKeys;
                        }

                        rowKeys.Add(oldMapKey);
                    }
                }

                // Merge the non-tag key lists with the tag key lists.
                foreach (KeyValuePair<int, MapCellKey> pair in tagMap)
                {
                    List<MapCellKey> rowKeys;
                    if (!idMap.TryGetValue(pair.Key, out rowKeys))
                    {
                        rowKeys = new List<MapCellKey>();

                        idMap[pair.Key] = rowKeys;
                    }

                    rowKeys.Add(pair.Value);
                }

                foreach (KeyValuePair<int, List<MapCellKey>> pair in idMap)
                {
                    int nRow = pair.Key;
                    DataGridViewRow dgvRow = m_pnIDDataGridView.Rows[nRow];
                    PnPRowView row = (PnPRowView)dgvRow.DataBoundItem;

                    // Each row is edited as one unit. If any cell throws, the catch below cancels
                    // the whole row's edit and rethrows, so values already set on that row are not
                    // committed.
                    row.BeginEdit();
                    try
                    {
                    List<MapCellKey> careOldMapKeys = pair.Value;
                    foreach (MapCellKey oldMapKey in careOldMapKeys)
                    {
                        // A key that is no longer pending, for example because an earlier pass
                        // already removed it, is counted as skipped instead of being written.
                        if (!changeCells.ContainsKey(oldMapKey))
                        {
                            nSkippedCells++;
                            continue;
                        }
                        MapCellValue value = (MapCellValue)changeCells[oldMapKey];
                        string cd_name = m_pnIDDataGridView.Columns[oldMapKey.colName].DataPropertyName;

                        if (bHandleTags)
                        {
                            string strError = string.Empty;
                            // On a failed tag validation, the selection is moved to the offending
                            // cell and the grid scrolls to it. An exception with Source
                            // "TagImport" is then thrown so that HandleImportException shows
                            // strError as a warning.
                            if (!ValidTagImport(dgvRow.Cells[oldMapKey.colName], ref strError))
                            {
                                foreach (DataGridViewCell dgvcell in m_pnIDDataGridView.SelectedCells)
                                    dgvcell.Selected = false;
                                dgvRow.Cells[oldMapKey.colName].Selected = true;
                                m_pnIDDataGridView.FirstDisplayedScrollingRowIndex = nRow;
                                m_pnIDDataGridView.FirstDisplayedScrollingColumnIndex = m_pnIDDataGridView.Columns[oldMapKey.colName].Index;
                                Exception badex = new Exception(strError);
                                badex.Source = "TagImport";
                                strErrorColumn = oldMapKey.colName;
                                strErrorValue = value.cellNewValue;
                                throw badex;
                            }
                        }

                        int rowidx = dgvRow.Cells[oldMapKey.colName].RowIndex;
                        int colidx = dgvRow.Cells[oldMapKey.colName].ColumnIndex;
                        // PostProcess may handle this, and we want to run it anyway to eliminate the double edit.
                        if (String.Compare(cd_name, "Tag", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // Non-Tag cells are wrapped in BeginCellEdit and EndCellEdit events. A
                            // cancelled begin drops the pending value without writing it and
                            // without counting it as skipped.
                            PnPDataManagerBeginCellEditEventArgs args = new PnPDataManagerBeginCellEditEventArgs(DataManager, rowidx, colidx, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
                            DataManager.DMDataView.FireBeginCellEdit(this, args);
                            // Cancel may not be what it seems, somewhere *in* the call stack, we may have a cell edit transaction that promotes the ability to edit readonly
                            // cells, but not physical cells. If one single drawing has a failure, we can set all the other cells in for edit. Pretty nasty.
                            if (args.Cancel)
                            {
                                changeCells.Remove(oldMapKey);
                                continue;
                            }
                        }

                        try 
                        { 
                            // IsEditInProgress is raised around the write and cleared in the
                            // finally block, so the flag cannot stay set after a failure.
                            ParentControl.IsEditInProgress = true;
						
						    // AcceptCellImport returns its failure instead of throwing it.
						    // EndCellEdit is therefore fired before the failure is examined, and
						    // then the returned exception is rethrown together with the column and
						    // value for the message.
						    Exception ex = AcceptCellImport(row, cd_name, value);
						    if (string.Compare(cd_name, "Tag", StringComparison.OrdinalIgnoreCase) != 0)
						    {
							    PnPDataManagerEndCellEditEventArgs postedits = new PnPDataManagerEndCellEditEventArgs(DataManager, rowidx, colidx);
							    DataManager.DMDataView.FireEndCellEdit(this, postedits);
						    }
						
                            if (ex != null)
                            {
                                strErrorColumn = cd_name;
                                strErrorValue = value.cellNewValue;
                                ParentControl.IsEditInProgress = false;
                                throw ex;
                            }
                            // Now we know about the underlying readonly state of the cell
                            SetAcquisitionStatus(AcquisitionStatus.AS_Transferred_into_PnID_Tools, false, dgvRow.Cells[oldMapKey.colName]);
                        } finally
                        {
                            ParentControl.IsEditInProgress = false;
                        }
                        // The key is removed only after a successful write, so a cell that failed
                        // remains pending and can be retried.
                        changeCells.Remove(oldMapKey);

                        if (sw != null)
                            WriteLogFile(sw, dgvRow.Cells[oldMapKey.colName], value, true);
                    }
                    }
                    catch
                    {
                        row.CancelEdit();
                        throw;
                    }

                    // EndEdit still runs for a row when a cell was skipped or cancelled; when an
                    // exception leaves the row loop, the row's edit is cancelled instead and the
                    // exception goes on to the catch.
                    try 
                    { 
                        ParentControl.IsEditInProgress = true;
                        row.EndEdit(); 
                    } finally  
                    {
                        ParentControl.IsEditInProgress = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is reported here with the column and value captured above, and false
                // is returned so the caller stops processing further drawings.
                HandleImportException(ex, strErrorColumn, strErrorValue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes and saves a document while PLANTP360AUTOCHECKIN is temporarily set to 0. The
        /// original value is restored only if it was read successfully, and IsEditInProgress is
        /// cleared even if the close throws.
        /// </summary>
        public void CloseAndSaveDoc(Document doc)
        {
            // Close and save
            object origSysVar = null;
            try
            {
                origSysVar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTP360AUTOCHECKIN");
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTP360AUTOCHECKIN", 0);
                ParentControl.IsEditInProgress = true;
                doc.CloseAndSave(doc.Name);
            }
            finally
            {
                if (origSysVar != null)
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTP360AUTOCHECKIN", origSysVar);
                ParentControl.IsEditInProgress = false;
            }
        }

        /// <summary>
        /// Restores the default column order for the current view. The display-index handler is
        /// detached so that the programmatic reordering does not raise it, and the finally block
        /// reattaches it even after an error.
        /// </summary>
        public void resetCurrentNodeColumnOrder()
        {
            if (m_viewName == null)
                return;

            try
            {
                m_pnIDDataGridView.ColumnDisplayIndexChanged -= new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);

                // Outside report view the persisted default order is applied directly. In report
                // view, the report is resolved to its path and displayed again, which rebuilds the
                // columns.
                if (ParentControl.ModeId != "ReportView") // not Report View
                {
                    SetClassToDefaultColumnOrder(m_viewName);
                }
                else // Report View
                {
                    Project project = ProjectPart;
                    string resolvedPath = project.GetReportResolvedPathName(m_viewName);
                    DisplayReportView(m_viewName, resolvedPath, false, false, project);
                }

            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                m_pnIDDataGridView.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);
            }
        }

        /// <summary>
        /// Applies the persisted default column order for a view. If no node, or an empty node,
        /// exists for the name, it recurses to the table's base table. The recursion stops when the
        /// name is empty or is not a table in the database.
        /// </summary>
        private void SetClassToDefaultColumnOrder(string viewname)
        {
            if (pnpDatabase == null || string.IsNullOrEmpty(viewname))
                return;

            PnPTable tbl = null;
            if (pnpDatabase.Tables.Contains(viewname))
                tbl = pnpDatabase.Tables[viewname];

            //Search for Current User's Persisted Nodes first. If not found, search for Administrators

            DataGridPersistNode nodePersist = AcPpDataGrid.GetDefaultOrderNode(this.ProjectPart, this.ParentControl.ModeId, viewname);
            if (nodePersist == null || nodePersist.ColumnsArray == null || nodePersist.ColumnsArray.Count == 0)
            {
                if (tbl != null)
                    SetClassToDefaultColumnOrder(tbl.BaseTableName);//Repeat to the Base Table
            }
            else
            {
                // Put columns in the order defines in xml
                int index = 0;
                foreach (DataGridPersistColumn colName in nodePersist.ColumnsArray)
                {
                    DataGridViewColumn column = null;
                    foreach (DataGridViewColumn columntmp in m_pnIDDataGridView.Columns)
                    {
                        if (String.Compare(colName.ColumnName, columntmp.DataPropertyName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            column = columntmp;
                            break;
                        }
                    }

                    if (column != null)
                    {
                        // A frozen column is unfrozen before its display index is changed.
                        if (column.Frozen)
                            column.Frozen = false;
                        column.DisplayIndex = index;
                        index++;
                    }
                }

                // The order is flagged and saved under the current view name even when it was
                // found on a base table, so the next lookup finds it on the view itself.
                SetColumnOrderChangedStatus(m_viewName, true);
                SaveColumnOrder(ParentControl.ModeId, m_viewName);
            }

            return;
        }

        /// <summary>
        /// Clears and saves the persisted order for one node with the display-index handler
        /// detached. The try/finally reattaches the handler even if the removal throws.
        /// </summary>
        internal void ResetNodeColumnOrder(string modeid, string name)
        {
            m_pnIDDataGridView.ColumnDisplayIndexChanged -= new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);
            try
            {
                RemoveNodeColumnOrderStatus(modeid, name, true);
            }
            finally
            {
                m_pnIDDataGridView.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);
            }
        }

        public void resetAllChildNodeColumnOrder()
        {
            try
            {
                // Returning here skips the prompt and the reset. The finally block still runs on
                // this path.
                if (m_viewName == null)
                    return;

                m_pnIDDataGridView.ColumnDisplayIndexChanged -= new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);

                // Nothing is reset unless the user confirms the prompt.
                if (!PnPDataManager.PnPDataManager.PromptResetColumnOrder())
                    return;

                // The view's own order is set to the default first. Its derived tables are then
                // cleared with bSaveNode false at the top level, so the status just saved for the
                // view is left as it is while every descendant is reset.
                SetClassToDefaultColumnOrder(m_viewName);
                RemoveDerivedTableStatus(m_viewName, false);
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                m_pnIDDataGridView.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(m_pnIDDataGridView_ColumnDisplayIndexChanged);
            }
        }

        /// <summary>
        /// this function clears persist order of view class and saves to xml file.
        /// </summary>
        /// <param name="modeid">mode id</param>
        /// <param name="nodename">view class</param>
        /// <param name="bSaveNode">whether the node is reset and saved</param>
        private void RemoveNodeColumnOrderStatus(string modeid, string nodename, bool bSaveNode)
        {
            // Runs only when bSaveNode is true. It clears the node's changed flag, then either
            // saves the default node's columns as this node's order or, when there is no default
            // node, removes a matching node from the mode's persisted list.
            try
            {
                if (bSaveNode == true)
                {
                    SetColumnOrderChangedStatus(nodename, false);
                    DataGridPersistNode xnPersist = AcPpDataGrid.GetDefaultOrderNode(this.ProjectPart, modeid, nodename);
                    if (xnPersist != null)
                    {
                        this.ColumnPersist.SaveColumnOrder(xnPersist.ColumnsArray, modeid, nodename);
                    }
                    else
                    {
                        DataGridPersistNode thisNodePersist = new DataGridPersistNode(nodename);
                        // Node not in current XML so the flag doesn't need to be reset but try.
                        PnPDataGridColumnPersist columnPersist = this.ColumnPersist;
                        if (columnPersist != null && columnPersist[modeid].NodesArray.Contains(thisNodePersist))
                            columnPersist[modeid].NodesArray.Remove(thisNodePersist);
                    }
                }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// this function clears persist order of view class and derived classes from XML file.
        /// </summary>
        /// <param name="tableName">table name</param>
        private void RemoveDerivedTableStatus(string tableName, bool bSaveNode)
        {
            // Walks the table and all of its derived tables depth first. Only the starting table
            // uses the caller's bSaveNode, and every descendant is reset with true. Each level
            // catches its own exceptions, so a failing subtree does not stop its siblings.
            try
            {
                RemoveNodeColumnOrderStatus(ParentControl.ModeId, tableName, bSaveNode);
                foreach (string deriveClassName in this.pnpDatabase.Tables[tableName].DerivedTables)
                {
                    RemoveDerivedTableStatus(deriveClassName, true); //Reset all Children
                }
            }
            catch (Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Reports whether the grid's current column order matches the persisted default. The
        /// persisted column at position i must sit at display index i, and persisted columns the
        /// grid does not have are ignored. For example, persisted [A, B] with A at 0 and B at 1
        /// gives true, while B at 0 gives false.
        /// </summary>
        public bool IsCurrentDefaultColumnOrder(string nodename)
        {
            bool bIsDefaultColumnOrder = false;

            if (pnpDatabase == null || string.IsNullOrEmpty(nodename))
                return bIsDefaultColumnOrder;

            PnPTable tbl = null;
            if (pnpDatabase.Tables.Contains(nodename))
                tbl = pnpDatabase.Tables[nodename];

            //Search for Current User's Persisted Nodes first. If not found, search for Administrators

            DataGridPersistNode nodePersist = AcPpDataGrid.GetDefaultOrderNode(this.ProjectPart, this.ParentControl.ModeId, nodename);
            if (nodePersist != null && nodePersist.ColumnsArray != null && nodePersist.ColumnsArray.Count > 0)
            {
                for (int i = 0; i < nodePersist.ColumnsArray.Count; i++)
                {
                    DataGridPersistColumn col = nodePersist.ColumnsArray[i] as DataGridPersistColumn;
                    DataGridViewColumn dgvColumn = null;
                    // Just find any column whose DataPropertyName is the same as the xml node COLUMNS->COL_NAME entry. 
                    foreach (DataGridViewColumn dgvColumnTmp in m_pnIDDataGridView.Columns)
                    {
                        if (String.Compare(dgvColumnTmp.DataPropertyName, col.ColumnName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dgvColumn = dgvColumnTmp;
                            break;
                        }
                    }

                    if (dgvColumn != null && dgvColumn.DisplayIndex != i)
                        return bIsDefaultColumnOrder;
                }

                return true;
            }
            else
            {
                // With no persisted node, the check moves to the base table. A name that is not a
                // table ends the search with false.
                if (tbl == null)
                    return bIsDefaultColumnOrder;
                return IsCurrentDefaultColumnOrder(tbl.BaseTableName);//Repeat to the Base Table
            }
        }

       
    }
}
