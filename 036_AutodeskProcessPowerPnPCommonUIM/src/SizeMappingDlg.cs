/*
 * Implements a dialog in which the user pairs each P&ID size string with a 3D size from either the
 * imperial or the metric list. The constructor snapshots the current size-map property pairs. Load
 * reads the stored size-standard setting and fills the grid from PnPInterop's mapped sizes, sorted
 * with SizeMappingComparer. Switching the radio buttons stashes the grid's rows for the standard
 * being left and then restores or rebuilds the rows for the other one, so edits in both standards
 * survive the toggle. Cell edits are written to PnPInterop at once, duplicate P&ID sizes are
 * settled during validation by prompting and hiding rows, and on close the mapping is either saved
 * or the cached size map is reverted.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ACA = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonArxUtils;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.Interop;

using PNPINTEROPMAP = Autodesk.ProcessPower.Interop.PnPInteropMapping;
using PNPPROJECTMGR = Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class SizeMappingDlg : Form
    {
        #region class SizeMappingComparer

        /// <summary>
        /// Orders (P&amp;ID size, 3D size) pairs by their 3D size Value when the grid is first
        /// built. In ascending order, empty values come before non-empty ones. If the first value
        /// equals the unassigned text, the result is -1 before the second value is checked,
        /// whatever the direction. Any other values are parsed into nominal diameters and compared
        /// numerically: values parsing to 2 and 4 give -1 in ascending order and 1 in descending
        /// order.
        /// </summary>
        private class SizeMappingComparer : IComparer<KeyValuePair<string, string>>
        {
            /// <summary>
            /// Direction applied to the empty-value and numeric comparisons; set once by the
            /// constructor.
            /// </summary>
            private SortOrder m_sortorder = SortOrder.Ascending;

            public SizeMappingComparer(SortOrder sortorder)
            {
                m_sortorder = sortorder;
            }

            int IComparer<KeyValuePair<string, string>>.Compare(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
            {
                if (String.IsNullOrEmpty(x.Value) && String.IsNullOrEmpty(y.Value))
                {
                    return 0;
                }
                else if (String.IsNullOrEmpty(x.Value) && !String.IsNullOrEmpty(y.Value))
                {
                    return m_sortorder == SortOrder.Ascending ? -1 : 1;
                }
                else if (!String.IsNullOrEmpty(x.Value) && String.IsNullOrEmpty(y.Value))
                {
                    return m_sortorder == SortOrder.Ascending ? 1 : -1;
                }
                else
                {
                    // The unassigned text is matched case-insensitively, and when either side
                    // matches, that side is not parsed as a diameter.
                    if (String.Compare(x.Value, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED,
                                       StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return -1;
                    }
                    else if (String.Compare(y.Value, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED,
                                       StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return 1;
                    }
                    else
                    {
                        // Both sides are parsed with a null first argument and compared by
                        // NominalDiameter.Value. Two display strings that parse to the same value
                        // compare equal, and List.Sort does not keep their original relative
                        // order.
                        Autodesk.ProcessPower.PartsRepository.NominalDiameter x_sizeValue = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, x.Value);
                        Autodesk.ProcessPower.PartsRepository.NominalDiameter y_sizeValue = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, y.Value);

                        int iResult = x_sizeValue.Value.CompareTo(y_sizeValue.Value);
                        if (iResult == 0)
                        {
                            return 0;
                        }
                        else if (iResult > 0)
                        {
                            return m_sortorder == SortOrder.Ascending ? 1 : -1;
                        }
                        else
                        {
                            return m_sortorder == SortOrder.Ascending ? -1 : 1;
                        }
                    }
                }
            }
        }

        #endregion Class SizeMappingComparer

        #region class DataGridViewComparer

        /// <summary>
        /// Compares two grid rows for DataGridView.Sort by the text of column 1, the 3D size.
        /// Unlike SizeMappingComparer, it matches the unassigned text ordinally and lets it follow
        /// the sort direction. In ascending order, unassigned rows sort after every assigned size
        /// and empty text sorts first.
        /// </summary>
        private class DataGridViewComparer : IComparer
        {
            private SortOrder m_sortorder = SortOrder.Ascending;

            public DataGridViewComparer(SortOrder sortorder)
            {
                m_sortorder = sortorder;
            }

            int IComparer.Compare(Object x, Object y)
            {
                DataGridViewRow row_x = (DataGridViewRow)x;
                DataGridViewRow row_y = (DataGridViewRow)y;

                if (row_x == null || row_y == null)
                {
                    return 0;
                }
                // Cells[1].Value is read through ToString, so each row needs a non-null 3D size
                // value. AddRowsBaseOnSizeMappingData and Btn_AddRow_Click both set one on every
                // row they create.
                string strX = row_x.Cells[1].Value.ToString();
                string strY = row_y.Cells[1].Value.ToString();
                if (String.IsNullOrEmpty(strX) && String.IsNullOrEmpty(strY))
                {
                    return 0;
                }
                else if (String.IsNullOrEmpty(strX) && !String.IsNullOrEmpty(strY))
                {
                    return m_sortorder == SortOrder.Ascending ? -1 : 1;
                }
                else if (!String.IsNullOrEmpty(strX) && String.IsNullOrEmpty(strY))
                {
                    return m_sortorder == SortOrder.Ascending ? 1 : -1;
                }
                else
                {
                    // Both unassigned compare equal. If only x is unassigned, it counts as the
                    // larger value: ascending gives 1, which moves unassigned rows to the bottom
                    // of the list.
                    if (String.Compare(strX, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED, StringComparison.Ordinal) == 0)
                    {
                        if (String.Compare(strY, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED, StringComparison.Ordinal) == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            return m_sortorder == SortOrder.Ascending ? 1 : -1;
                        }
                    }
                    else
                    {
                        if (String.Compare(strY, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED, StringComparison.Ordinal) == 0)
                        {
                            return m_sortorder == SortOrder.Ascending ? -1 : 1;
                        }
                        else
                        {
                            // Two assigned sizes are compared numerically, as in
                            // SizeMappingComparer, with the result flipped for descending order.
                            Autodesk.ProcessPower.PartsRepository.NominalDiameter x_sizeValue = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, strX);
                            Autodesk.ProcessPower.PartsRepository.NominalDiameter y_sizeValue = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, strY);

                            int iResult = x_sizeValue.Value.CompareTo(y_sizeValue.Value);
                            if (iResult == 0)
                            {
                                return 0;
                            }
                            else if (iResult > 0)
                            {
                                return m_sortorder == SortOrder.Ascending ? 1 : -1;
                            }
                            else
                            {
                                return m_sortorder == SortOrder.Ascending ? -1 : 1;
                            }
                        }
                    }
                }
            }
        }

        #endregion Class DataGridViewComparer

        #region Constructor/destructor

        public SizeMappingDlg()
        {
            // The guard stays set until setup ends, so CellValueChanged does nothing while the
            // designer code and the column settings below run.
            m_bInitializeDataGridView = true;
            InitializeComponent();

            // The snapshot is taken here, before Load and before any edit, so
            // RevertSizeMappingCache can restore the size map as it was when the dialog opened.
            CacheSizePairs();

            DataGridView_SizeMapping.RowHeadersVisible = false;
            DataGridView_SizeMapping.MultiSelect = false;
            // Users cannot add or delete grid rows directly. Btn_AddRow_Click and
            // Btn_DeleteRow_Click are the only paths, and they also manage the combo items and
            // unmapping.
            DataGridView_SizeMapping.AllowUserToAddRows = false;
            DataGridView_SizeMapping.AllowUserToDeleteRows = false;
            DataGridView_SizeMapping.AllowUserToResizeRows = false;
            DataGridView_SizeMapping.EditMode = DataGridViewEditMode.EditOnEnter;
            this.Column_PnIDSize.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column_3DSize.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column_PnIDSize.SortMode = DataGridViewColumnSortMode.NotSortable;
            // Only the 3D size column sorts. Sorting happens in code through
            // ColumnHeaderMouseClick and SortSizeMapping, and the glyph starts as Ascending to
            // match the sort done while the grid is built.
            this.Column_3DSize.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.Column_3DSize.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
            m_bInitializeDataGridView = false;
        }

        #endregion

        #region Class members

        /// <summary>
        /// Help topic id that Btn_Help_Click and the HelpRequested handler pass to HelpHookup.
        /// </summary>
        public const string PNP_TOPIC_ID_SIZEMAPPINGDIALOG      = "SizeMappingDialog";
        public const string PNP_TOPIC_ID_PLANTPIDSIZEMAPPING_CMD = "plantpidsizemapping";

        /// <summary>
        /// Chooses the close-time path. When true, OK saves through SizeMappingUtils and
        /// PnIDToSpecMappingUtils, and Cancel unloads the whole interop mapping. When false, OK
        /// only updates the cached project pick list, and Cancel restores m_orignalSizePairs. It is
        /// a public field, so the caller sets it before showing the dialog.
        /// </summary>
        public bool IsInvokedByCommand = true;

        /// <summary>
        /// Field-by-field copy of the size map's property pairs, taken in the constructor. It stays
        /// null when the size map is missing or has no pairs.
        /// </summary>
        private PnPPropertyPairCollection m_orignalSizePairs;
        /// <summary>
        /// Set only by Btn_Cancel_Click, which the Esc key also triggers through CancelButton.
        /// Closing the form any other way, such as with the title-bar close box, leaves it false
        /// and follows the validate-and-save path.
        /// </summary>
        private bool m_bCancel;

        /// <summary>
        /// Row whose P&amp;ID size cell was last validated, or -1. IsFindingIgnoreRow(int) skips
        /// this row so an edited size is not reported as a duplicate of itself.
        /// </summary>
        private int m_iEditingRowIndex = -1;

        /// <summary>
        /// Rows saved from the grid when the user switches away from a standard.
        /// AddRowsWhenChangeSizeStandard re-adds them on return. An empty list means that standard
        /// has not been stashed yet, and its rows are rebuilt from the mapping data.
        /// </summary>
        private ArrayList m_arrImperialRows = new ArrayList();
        private ArrayList m_arrMetricRows = new ArrayList();
        /// <summary>
        /// Full 3D size lists for each standard, cleared and reloaded on every Load.
        /// </summary>
        private StringCollection m_arrAllImperialPnP3dSizes = new StringCollection();
        private StringCollection m_arrAllMetricPnP3dSizes = new StringCollection();

        /// <summary>
        /// Sort direction kept separately for each standard. SortSizeMapping toggles it through a
        /// ref argument, and ChangeSizeStandard shows it again as the header glyph.
        /// </summary>
        private SortOrder m_sortorderImperial = SortOrder.Ascending;
        private SortOrder m_sortorderMetric = SortOrder.Ascending;

        /// <summary>
        /// Grid index of a row the user chose to replace during validation, or -1. RowEnter or
        /// CellEnter later hides that row and resets this field.
        /// </summary>
        private int m_iReplaceRowIndex = -1;
        /// <summary>
        /// Column of the last validated cell. CellEnter uses it to hide a replaced row only once
        /// focus has moved to a different column.
        /// </summary>
        private int m_iValidatingColumnIndex = -1;
        /// <summary>
        /// True while code fills or clears the grid, so CellValueChanged does not call
        /// MapPIDSizeTo3dSize for values set by code.
        /// </summary>
        private bool m_bInitializeDataGridView = false;

        #endregion Class members

        #region Private member functions

        /// <summary>
        /// Builds new PnPPropertyPair objects rather than storing the originals, so later changes
        /// to the live pair objects do not alter the snapshot. Returns early, leaving the snapshot
        /// null, when there is no size map or it has no pairs.
        /// </summary>
        private void CacheSizePairs()
        {
            PnPClassMap classMap = PnPInteropMapping.GetInteropMapping().GetSizeMap();
            if (classMap == null)
            {
                return;
            }
            PnPPropertyPairCollection propertyPairs = classMap.PropertyPairCollection;
            if (propertyPairs == null || propertyPairs.Count <= 0)
            {
                return;
            }           

            // Create a copy of the output parameters for later use.
            m_orignalSizePairs = new PnPPropertyPairCollection();
            foreach (PnPPropertyPair oPropertyPair in propertyPairs)
            {
                PnPPropertyPair oNewPropertyPair = new PnPPropertyPair();
                oNewPropertyPair.Name = oPropertyPair.Name;
                oNewPropertyPair.ExternalPropertyName = oPropertyPair.ExternalPropertyName;
                oNewPropertyPair.SyncExtProperty = oPropertyPair.SyncExtProperty;
                oNewPropertyPair.Used = oPropertyPair.Used;
                m_orignalSizePairs.Add(oNewPropertyPair);
            }
        }

        /// <summary>
        /// Rebuilds the grid for one standard. GetAllMappedPIDSizes fills two parallel collections,
        /// with each P&amp;ID name at the same index as its 3D spec size. The pairs are sorted
        /// ascending by 3D size, then each row gets a read-only P&amp;ID size and a combo holding
        /// the unassigned text followed by every 3D size of that standard. With no mapped sizes,
        /// the grid is left empty.
        /// </summary>
        private void AddRowsBaseOnSizeMappingData(bool bMetric)
        {
            // The guard covers the whole rebuild because each cell assignment below raises
            // CellValueChanged.
            m_bInitializeDataGridView = true;
            this.DataGridView_SizeMapping.Rows.Clear();          
            
            StringCollection sSizes_PIDName = new StringCollection();
            StringCollection sSizes_3dSpecName = new StringCollection();
            StringCollection sSizes_3dObjName = new StringCollection();
            PnPInterop.GetAllMappedPIDSizes(bMetric, sSizes_PIDName, sSizes_3dSpecName);

            List<KeyValuePair<string, string>> SortedMappedSizes = new List<KeyValuePair<string,string>>();            
            int count = sSizes_PIDName.Count;
            if (count > 0)
            {                
                for (int i = 0; i < count; i++)
                {                    
                    KeyValuePair<string, string> kp = new KeyValuePair<string, string>(sSizes_PIDName[i], sSizes_3dSpecName[i]);
                    SortedMappedSizes.Add(kp);
                }
                // Sort the mapping list and then rebuild the mapping list.
                SortedMappedSizes.Sort(new SizeMappingComparer(SortOrder.Ascending));

                if (bMetric)
                {
                    sSizes_3dObjName = PnPInterop.GetAll3dMetricSizes();
                }
                else
                {
                    sSizes_3dObjName = PnPInterop.GetAll3dImperialSizes();
                }                
                this.DataGridView_SizeMapping.Rows.Add(count);
                // Inserted at index 0, so the unassigned text is the first combo item here,
                // whereas Btn_AddRow_Click appends it last.
                sSizes_3dObjName.Insert(0, Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED);

                for (int i = 0; i < count; i++)
                {
                    this.DataGridView_SizeMapping.Rows[i].Cells[0].Value = SortedMappedSizes[i].Key;
                    this.DataGridView_SizeMapping.Rows[i].Cells[0].ReadOnly = true;
                    DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)this.DataGridView_SizeMapping.Rows[i].Cells[1];
                    comboCell.Items.Clear();
                    for (int j = 0; j < sSizes_3dObjName.Count; j++)
                    {
                        comboCell.Items.Add(sSizes_3dObjName[j]);
                    }
                    // A stored 3D size is shown only when it matches an entry in this standard's
                    // list exactly. Otherwise the cell shows the unassigned text, which
                    // IsInvalidRow counts as invalid when the dialog closes.
                    if (sSizes_3dObjName.Contains(SortedMappedSizes[i].Value))
                    {
                        comboCell.Value = SortedMappedSizes[i].Value;                        
                    }
                    else
                    {
                        comboCell.Value = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED;
                    }
                }
            }
            m_bInitializeDataGridView = false;
        }

        /// <summary>
        /// Re-adds the stashed DataGridViewRow objects for the selected standard when there are
        /// any, so typed sizes, combo items and hidden rows come back unchanged. Otherwise the rows
        /// are rebuilt from the mapping data.
        /// </summary>
        private void AddRowsWhenChangeSizeStandard(bool bMetric)
        {
            m_bInitializeDataGridView = true;
            DataGridView_SizeMapping.Rows.Clear();
           
            if (bMetric)
            {
                if (m_arrMetricRows.Count > 0)
                {
                    foreach (DataGridViewRow row in m_arrMetricRows)
                    {
                        DataGridView_SizeMapping.Rows.Add(row);
                    }
                }
                else
                {
                    AddRowsBaseOnSizeMappingData(bMetric);
                }                
            }
            else
            {
                if (m_arrImperialRows.Count > 0)
                {
                    foreach (DataGridViewRow row in m_arrImperialRows)
                    {
                        DataGridView_SizeMapping.Rows.Add(row);
                    }
                }
                else
                {
                    AddRowsBaseOnSizeMappingData(bMetric);
                }
            }
            m_bInitializeDataGridView = false;
        }

        /// <summary>
        /// Called on every CheckedChanged of the metric button, both when it becomes checked and
        /// when it is cleared. Checked already holds the new state, so when metric is now checked,
        /// the rows on screen belong to imperial and are stashed there, and the reverse for
        /// imperial. Setting RadioBtn_Metric.Checked in Load also reaches this method.
        /// </summary>
        private void ChangeSizeStandard()
        {
            m_bInitializeDataGridView = true;

            // Remember the DataGridViewRows.
            if (RadioBtn_Metric.Checked)
            {
                DataGridView_SizeMapping.Columns[1].HeaderText = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3D_SIZE_METRIC;
                DataGridView_SizeMapping.Columns[1].HeaderCell.SortGlyphDirection = m_sortorderMetric;
                m_arrImperialRows.Clear();
                // The stash must be taken here, before AddRowsWhenChangeSizeStandard clears the
                // grid. Otherwise the row references would be gone.
                m_arrImperialRows.AddRange(DataGridView_SizeMapping.Rows);
            }
            else
            {
                DataGridView_SizeMapping.Columns[1].HeaderText = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3D_SIZE;
                DataGridView_SizeMapping.Columns[1].HeaderCell.SortGlyphDirection = m_sortorderImperial;
                m_arrMetricRows.Clear();
                m_arrMetricRows.AddRange(DataGridView_SizeMapping.Rows);                
            }
            m_bInitializeDataGridView = false;

            AddRowsWhenChangeSizeStandard(RadioBtn_Metric.Checked);

            // Set button states.
            SetDeleteButtonState();
            // Stores the choice as "Metric" or "Imperial". Load selects imperial only for the
            // exact text "Imperial" and metric for any other non-empty value.
            CommonArxUtils.acedSetEnv("PLANTPIDSIZEMAPPING3DSIZESTANDARD",
                                      RadioBtn_Metric.Checked ? "Metric" : "Imperial");
        }

        /// <summary>
        /// Scans grid rows that are visible, have a non-blank P&amp;ID size and are not the row
        /// being edited, looking for a case-insensitive match. The first match returns true along
        /// with that row's 3D size text. If nothing matches, it returns false and an empty string.
        /// </summary>
        private bool IsPnIdSizeMapped(string strPnIdSize, out string strMappedPnP3dSize)
        {
            bool bMapped = false;
            strMappedPnP3dSize = String.Empty;

            for (int i = 0; i < DataGridView_SizeMapping.RowCount; i++)
            {                
                if (IsFindingIgnoreRow(i))
                {
                    continue;
                }
                if (String.Compare(DataGridView_SizeMapping.Rows[i].Cells[0].Value.ToString(),
                    strPnIdSize, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bMapped = true;
                    strMappedPnP3dSize = DataGridView_SizeMapping.Rows[i].Cells[1].Value.ToString();
                    break;
                }
            }
            return bMapped;
        }

        /// <summary>
        /// Searches the stash of the other standard: the imperial rows when bMetric is true, the
        /// metric rows otherwise. The match is ordinal and case-sensitive, and the loop keeps going
        /// after a hit, so the reported 3D size comes from the last matching row. It finds nothing
        /// until ChangeSizeStandard has stashed that standard's rows.
        /// </summary>
        private bool IsPnIdSizeMappedToAnotherUint(string strPnIdSize, bool bMetric, out string strMappedPnP3dSize)
        {
            bool bMapped = false;
            strMappedPnP3dSize = String.Empty;

            ArrayList arrayRows = bMetric ? m_arrImperialRows : m_arrMetricRows;
            foreach (DataGridViewRow row in arrayRows)
            {                
                if (IsFindingIgnoreRow(row))
                {
                    continue;
                }
                if (String.Compare(row.Cells[0].Value.ToString(), strPnIdSize,
                    StringComparison.Ordinal) == 0)
                {
                    bMapped = true;                    
                    strMappedPnP3dSize = row.Cells[1].Value.ToString();
                }
            }
            return bMapped;
        }

        /// <summary>
        /// The mapping is invalid if any row in the grid, or in the other standard's stash, has a
        /// blank P&amp;ID size or an unassigned 3D size. IsInvalidRow does not test Visible, so
        /// hidden replaced rows are included.
        /// </summary>
        private bool IsInvalidSizeMapping()
        {
            for (int i = 0; i < DataGridView_SizeMapping.RowCount; i++)
            {
                if (IsInvalidRow(DataGridView_SizeMapping.Rows[i]))
                {
                    return true;
                }
            }

            if (RadioBtn_Metric.Checked)
            {
                foreach (DataGridViewRow row in m_arrImperialRows)
                {
                    if (IsInvalidRow(row))
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (DataGridViewRow row in m_arrMetricRows)
                {
                    if (IsInvalidRow(row))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A row is invalid when its P&amp;ID size is null or blank after trimming, or when its 3D
        /// size text ordinally equals the unassigned resource string.
        /// </summary>
        private bool IsInvalidRow(DataGridViewRow row)
        {
            bool bInvalidRow = false;
            if (row.Cells[0].Value == null || String.IsNullOrEmpty(row.Cells[0].Value.ToString().Trim()) ||
                String.Compare(row.Cells[1].Value.ToString(), Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED, StringComparison.Ordinal) == 0)
            {
                bInvalidRow = true;
            }
            return bInvalidRow;
        }

        /// <summary>
        /// Uses the same filter and case-insensitive match as IsPnIdSizeMapped but returns the grid
        /// index instead, or -1 when no row matches.
        /// </summary>
        private int FindReplacedRow(string strPnIdSize)
        {
            int iRowIndex = -1;
            for (int i = 0; i < DataGridView_SizeMapping.RowCount; i++)
            {
                if (IsFindingIgnoreRow(i))
                {
                    continue;
                }
                if (String.Compare(DataGridView_SizeMapping.Rows[i].Cells[0].Value.ToString(),
                    strPnIdSize, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    iRowIndex = i;
                    break;
                }
            }
            return iRowIndex;
        }

        /// <summary>
        /// Removes from the other standard's stash the first row whose P&amp;ID size matches
        /// ordinally, so that row is neither restored after switching back nor checked by
        /// IsInvalidSizeMapping. The removal happens after the loop because changing an ArrayList
        /// while enumerating it with foreach throws.
        /// </summary>
        private void ReplaceRow(string strPnIdSize, bool bMetric)
        {
            object objReplacedRow = null;

            ArrayList arrayRows = bMetric ? m_arrImperialRows : m_arrMetricRows;
            foreach (DataGridViewRow row in arrayRows)
            {                
                if (IsFindingIgnoreRow(row))
                {
                    continue;
                }
                if (String.Compare(row.Cells[0].Value.ToString(), strPnIdSize,
                    StringComparison.Ordinal) == 0)
                {
                    objReplacedRow = row;
                    break;
                }
            }
            if (objReplacedRow != null)
            {
                arrayRows.Remove(objReplacedRow);
            }
        }

        /// <summary>
        /// Returns false, meaning the row takes part in duplicate searches, only for a visible row
        /// that is not m_iEditingRowIndex and has a non-blank P&amp;ID size. With
        /// m_iEditingRowIndex at 3, for example, row 3 is always skipped.
        /// </summary>
        private bool IsFindingIgnoreRow(int iRowIndex)
        {
            //
            // This method is used to find out which row should be ignored when finding duplicates.
            //  
            if (iRowIndex != m_iEditingRowIndex && DataGridView_SizeMapping.Rows[iRowIndex].Visible &&
                DataGridView_SizeMapping.Rows[iRowIndex].Cells[0].Value != null &&
                !String.IsNullOrEmpty(DataGridView_SizeMapping.Rows[iRowIndex].Cells[0].Value.ToString().Trim()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The stash overload has no editing-row test because stashed rows are not on screen.
        /// </summary>
        private bool IsFindingIgnoreRow(DataGridViewRow row)
        {
            if (row.Visible && row.Cells[0].Value != null && !String.IsNullOrEmpty(row.Cells[0].ToString().Trim()))
            {               
                return false;
            }
            return true;
        }

        /// <summary>
        /// RowCount includes hidden rows, so the button stays enabled while only replaced, hidden
        /// rows remain.
        /// </summary>
        private void SetDeleteButtonState()
        {
            if (DataGridView_SizeMapping.RowCount <= 0)
            {
                this.Btn_DeleteRow.Enabled = false;
            }
            else
            {
                this.Btn_DeleteRow.Enabled = true;
            }
        }

        /// <summary>
        /// Flips the direction through the ref argument, so the caller's per-standard field
        /// remembers it. It then updates the header glyph and sorts the rows with
        /// DataGridViewComparer. A field at Ascending becomes Descending, and the grid is sorted
        /// largest size first.
        /// </summary>
        private void SortSizeMapping(ref SortOrder sortorder)
        {
            if (sortorder == SortOrder.Ascending)
            {
                sortorder = SortOrder.Descending;
                DataGridView_SizeMapping.Columns[1].HeaderCell.SortGlyphDirection = SortOrder.Descending;
            }
            else
            {
                sortorder = SortOrder.Ascending;
                DataGridView_SizeMapping.Columns[1].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
            }
            DataGridView_SizeMapping.Sort(new DataGridViewComparer(sortorder));
        }

        #endregion

        #region Event handlers
        //
        // Dialog events
        // 
        private void SizeMappingDlg_Load(object sender, EventArgs e)
        {
            // Get '3D Size' standard and populate the dialog.
            m_arrImperialRows.Clear();
            // The stashes are emptied on every Load, so rows from an earlier showing of the same
            // form are not restored.
            m_arrMetricRows.Clear();
            m_arrAllImperialPnP3dSizes.Clear();
            m_arrAllMetricPnP3dSizes.Clear();

            m_arrAllImperialPnP3dSizes = PnPInterop.GetAll3dImperialSizes();
            m_arrAllMetricPnP3dSizes = PnPInterop.GetAll3dMetricSizes();
            
            StringBuilder strbldSizeStandard = new StringBuilder();
            // The stored text is used only when acedGetEnv returns 5100 and the value is
            // non-empty. Any other result selects imperial.
            if (CommonArxUtils.acedGetEnv("PLANTPIDSIZEMAPPING3DSIZESTANDARD", strbldSizeStandard) != 5100 ||
                String.IsNullOrEmpty(strbldSizeStandard.ToString()))
            {
                RadioBtn_Imperial.Checked = true;
                RadioBtn_Metric.Checked = false;
            }
            else
            {
                // Only the exact ordinal text "Imperial" selects imperial. When metric is
                // selected, setting RadioBtn_Metric.Checked raises CheckedChanged, so
                // ChangeSizeStandard runs before the grid is filled below.
                RadioBtn_Imperial.Checked = String.Compare(strbldSizeStandard.ToString(), "Imperial", StringComparison.Ordinal) == 0;
                RadioBtn_Metric.Checked = String.Compare(strbldSizeStandard.ToString(), "Imperial", StringComparison.Ordinal) != 0;
            }

            // Populate the mapping list with data.
            AddRowsBaseOnSizeMappingData(RadioBtn_Metric.Checked);

            // Set button state.
            SetDeleteButtonState();
        }

        //
        // 'Add Row' button events
        //
        private void Btn_AddRow_Click(object sender, EventArgs e)
        {
            // The new row goes just below the current row, or at index 0 when there is no current
            // row.
            int iRowIndex = 0;
            if (DataGridView_SizeMapping.CurrentRow != null)
            {
                iRowIndex = DataGridView_SizeMapping.CurrentRow.Index + 1;
            }

            // Inserted rows get no values, so the combo items and the value are filled in by hand
            // below.
            DataGridView_SizeMapping.Rows.Insert(iRowIndex, 1);

            StringCollection sSizes_3dObjName = new StringCollection();
            if (RadioBtn_Metric.Checked)
            {
                sSizes_3dObjName = PnPInterop.GetAll3dMetricSizes();
            }
            else
            {
                sSizes_3dObjName = PnPInterop.GetAll3dImperialSizes();
            }

            DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)this.DataGridView_SizeMapping.Rows[iRowIndex].Cells[1];
            comboCell.Items.Clear();
            for (int j = 0; j < sSizes_3dObjName.Count; j++)
            {
                comboCell.Items.Add(sSizes_3dObjName[j]);
            }
            // The unassigned text is appended and selected, so the row counts as invalid until a
            // 3D size is picked. Setting the value raises CellValueChanged, which maps nothing
            // because the P&ID size cell is still empty.
            comboCell.Items.Add(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED);
            comboCell.Value = Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED;

            // Set initial active cell and let user to enter size.
            DataGridView_SizeMapping.CurrentCell = DataGridView_SizeMapping.Rows[iRowIndex].Cells[0];
            // Column 0 is made editable and edit begins at once, so the user can type the P&ID
            // size that validation will then check for duplicates.
            this.DataGridView_SizeMapping.Rows[iRowIndex].Cells[0].ReadOnly = false;
            DataGridView_SizeMapping.BeginEdit(false);

            // Set button states.
            SetDeleteButtonState();        
        }

        //
        // 'Delete Selected Row' button events
        //
        private void Btn_DeleteRow_Click(object sender, EventArgs e)
        {
            // A row with a non-blank P&ID size is removed only after the user confirms, and its
            // size is first unmapped in PnPInterop. A blank row, such as one just added and never
            // typed into, is removed without a prompt.
            if (DataGridView_SizeMapping.CurrentRow == null)
            {
                return;
            }
            if (DataGridView_SizeMapping.CurrentRow.Cells[0].Value != null &&
                !String.IsNullOrEmpty(DataGridView_SizeMapping.CurrentRow.Cells[0].Value.ToString().Trim()))
            {
                // If the row is selected, need to prompt user to determine whether to delete it.
                if (PnPCommonTaskDialogs.ShowDeleteRowDialog(DataGridView_SizeMapping.CurrentRow.Cells[0].Value.ToString(), this))
                {
                    // Unmap PnId size.
                    PnPInterop.UnMapPIDSize(DataGridView_SizeMapping.CurrentRow.Cells[0].Value.ToString(), true);
                    DataGridView_SizeMapping.Rows.RemoveAt(DataGridView_SizeMapping.CurrentRow.Index);
                }
            }
            else
            {
                DataGridView_SizeMapping.Rows.RemoveAt(DataGridView_SizeMapping.CurrentRow.Index);
            }

            // Set button states.
            SetDeleteButtonState();
        }

        //
        // 'OK' button events
        //        
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            // The OK button only closes. Validation and saving happen in
            // SizeMappingDlg_FormClosing.
            Close();
        }

        //
        // 'Cancel' button events
        //
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            // Read by SizeMappingDlg_FormClosing to choose the revert path.
            m_bCancel = true;
            Close();
        }

        //
        // 'Help' button events
        //
        private void Btn_Help_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelpTopic(PNP_TOPIC_ID_SIZEMAPPINGDIALOG);
        }

        private void SizeMappingDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelpTopic(PNP_TOPIC_ID_SIZEMAPPINGDIALOG);
        }

        //
        // 'RadioBtn_Metric' / 'RadioBtn_Imperial' button events
        //
        private void RadioBtn_Metric_CheckedChanged(object sender, EventArgs e)
        {
            // Runs when metric gains or loses its check, so each toggle of the pair calls
            // ChangeSizeStandard exactly once.
            ChangeSizeStandard();
        }               

        //
        // Reverts size mapping cache if user cancels operation.
        //
        private void RevertSizeMappingCache()
        {
            // The command path drops the whole loaded interop mapping. Otherwise, the size map's
            // pair collection is set back to the constructor's snapshot.
            if (IsInvokedByCommand)
            {
                // Unload size mapping data.
                PnPInteropMapping.GetInteropMapping().Unload();
            }
            else
            {
                PnPClassMap SizeMap = PnPInteropMapping.GetInteropMapping().GetSizeMap();
                if (SizeMap != null)
                {
                    SizeMap.PropertyPairCollection = m_orignalSizePairs;
                }
            }
        }            

        //
        // Save the size mapping if it is valid when closing the dialog.
        //
        private void SizeMappingDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // If user cancels the operation, need to revert the size mapping cache.
            if (m_bCancel)
            {
                // Cell edits were already written through PnPInterop as they were made, so
                // cancelling has to undo them in the cache and not just discard the grid.
                RevertSizeMappingCache();
            }
            else
            {                
                // An invalid row in either standard blocks the save path.
                if (IsInvalidSizeMapping())
                {                    
                    // Any choice but eClose keeps the dialog open with its edits in the cache. eClose
                    // closes it without saving and reverts the cache.
                    if (PnPCommonTaskDialogs.ShowInvalidSizeMappingDialog(this) != PnPCommonTaskDialogs.DialogReturnValue.eClose)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        RevertSizeMappingCache();                        
                        e.Cancel = false;
                    }
                }
                else
                {
                    if (IsInvokedByCommand)
                    {
                        //
                        // 'Plant 3D Mapping Editor' dialog sets specs mapping, saves to temp spec and updates sizes in PnID P&ID dictionary.
                        //                          
                        SizeMappingUtils.Save3dMapping();

                        //
                        // 'Size Mapping' dialog only sets mapping between PnID P&ID dictionary size and spec size, saves to temp spec 
                        // NOTE: this method will not update sizes in PnID P&ID dictionary.
                        //
                        PnIDToSpecMappingUtils.SavePIDToSpecSizeMapping();

                        //
                        // Update <Sizes> subcategory under 'Pick Lists/P&ID Items' entry based on new mapping.
                        //
                        SizeMappingUtils.UpdatePnIDSizePickList();

                        //
                        // Reload all the categories whose object must exist in the context of a given project.
                        //
                        SizeMappingUtils.ReloadPickListsInProject();
                    }
                    else
                    {
                        //
                        // Update sizes in project template picklist when called from spec's context menu.
                        //
                        SizeMappingUtils.UpdateSizesInCachedProjectPickList();
                    }
                }
            }
        }

        //
        // DataGridView events
        //
        private void DataGridView_SizeMapping_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {            
            // Values set by code while the grid is filled are ignored.
            if (m_bInitializeDataGridView)
            {
                return;
            }
            // If finish editing and size value is not empty, try to set mapping right away.            
            if (DataGridView_SizeMapping.Rows[e.RowIndex].Cells[0].Value != null &&
                !String.IsNullOrEmpty(DataGridView_SizeMapping.Rows[e.RowIndex].Cells[0].Value.ToString().Trim()) &&
                String.Compare(DataGridView_SizeMapping.Rows[e.RowIndex].Cells[1].Value.ToString(), 
                Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED, StringComparison.Ordinal) != 0)
            {
                // The mapping is written as soon as a row has a non-blank P&ID size and an
                // assigned 3D size. Choosing a size from the combo on a typed row therefore maps
                // it at once. A row whose 3D size is unassigned causes no call.
                string strPnIdSize = DataGridView_SizeMapping.Rows[e.RowIndex].Cells[0].Value.ToString();
                string str3dSize = DataGridView_SizeMapping.Rows[e.RowIndex].Cells[1].Value.ToString();

                PnPInterop.MapPIDSizeTo3dSize(strPnIdSize, str3dSize, true);
            }           
        }

        private void DataGridView_SizeMapping_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only sort '3D Size' column when click column header and user uses left mouse button.
            if (e.ColumnIndex == 1 && e.Button == MouseButtons.Left)
            {
                // Each standard keeps its own direction. On a fresh dialog, the first click turns
                // Ascending into Descending, because the rows were already built in ascending
                // order.
                if (RadioBtn_Metric.Checked)
                {
                    SortSizeMapping(ref m_sortorderMetric);
                }
                else
                {
                    SortSizeMapping(ref m_sortorderImperial);
                }
            }            
        }
       
        /// <summary>
        /// Only the combo editor of the 3D size column is hooked; the text box editor of column 0
        /// fails the as-cast. Leave removes both handlers again because the grid reuses its editing
        /// control, and handlers would otherwise pile up.
        /// </summary>
        private void DataGridView_SizeMapping_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox cb = e.Control as ComboBox;
            if (cb != null)
            {
                cb.DropDown += new EventHandler(this.comboboxcell_DropDown);
                cb.Leave += new EventHandler(this.comboboxcell_Leave);
            }
        }
        /// <summary>
        /// Removes the unassigned text from the open editing control's list, so the user cannot
        /// pick it as a 3D size.
        /// </summary>
        private void comboboxcell_DropDown(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null && cb.Items.Contains(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED))
            {
                cb.Items.Remove(Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_3DSIZE_UNASSIGNED);
            }
        }
        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal when their
        /// target and method match.
        /// </summary>
        private void comboboxcell_Leave(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                cb.DropDown -= new EventHandler(this.comboboxcell_DropDown);
                cb.Leave -= new EventHandler(this.comboboxcell_Leave);
            }
        }

        /// <summary>
        /// The handler acts only while the P&amp;ID size cell of a visible row is in edit mode,
        /// whichever column raised the event. It records the editing row and column, then checks
        /// the typed text for duplicates in this standard and then in the other one.
        /// </summary>
        private void DataGridView_SizeMapping_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only validate PnId size.
            if (!DataGridView_SizeMapping.Rows[e.RowIndex].Cells[0].IsInEditMode)
            {
                return;
            }
            if (!DataGridView_SizeMapping.Rows[e.RowIndex].Visible)
            {
                return;
            }

            // Remember the row index being edited.
            m_iEditingRowIndex = e.RowIndex;
            m_iValidatingColumnIndex = e.ColumnIndex;

            // EditedFormattedValue gives the typed text, because the cell's Value is not committed
            // until validation passes. Empty text passes without any duplicate check.
            string strEditedSize = DataGridView_SizeMapping.Rows[e.RowIndex].Cells[0].EditedFormattedValue.ToString();
            if (String.IsNullOrEmpty(strEditedSize))
            {
                return;
            }

            // On Replace, the matching row is marked for hiding and the old P&ID size is unmapped.
            // The edited row keeps its text and is mapped once CellValueChanged sees it with an
            // assigned 3D size. Any other answer clears the text and cancels validation, which
            // keeps the cell in edit mode.
            string strOldMappedPnP3dSize = String.Empty;
            // Check whether the edited PnId size is mapped to a '3D Size'.
            if (IsPnIdSizeMapped(strEditedSize, out strOldMappedPnP3dSize))
            {
                // Ask user to replace old size or not.
                if (PnPCommonTaskDialogs.ShowDuplicateSizeMappingDialog(strEditedSize, strOldMappedPnP3dSize,
                    String.Empty, this) == PnPCommonTaskDialogs.DialogReturnValue.eReplace)
                {
                    int iReplacedRowIndex = FindReplacedRow(strEditedSize);
                    // The bounds check ensures that the later Rows[m_iReplaceRowIndex] lookups in
                    // RowEnter and CellEnter hit an existing row.
                    if (iReplacedRowIndex > -1 && iReplacedRowIndex < DataGridView_SizeMapping.RowCount)
                    {
                        m_iReplaceRowIndex = iReplacedRowIndex;
                        // Unmap the old PnId size.
                        PnPInterop.UnMapPIDSize(strEditedSize, true);
                    }
                }
                else
                {
                    TextBox txtbox = DataGridView_SizeMapping.EditingControl as TextBox;
                    if (txtbox != null)
                    {
                        txtbox.Clear();
                    }
                    e.Cancel = true;
                    return;
                }
            }
            // If not, check whether it is mapped to a '3D Size' in the opposite measure system (metric/imperial unit).
            else if (IsPnIdSizeMappedToAnotherUint(strEditedSize, 
                RadioBtn_Metric.Checked, out strOldMappedPnP3dSize))
            {
                // Let user know the PnId size is mapped to the '3D Size' in the other measure system
                // and ask user to determine whether to replace it or not.
                string strMeasureSystem = RadioBtn_Metric.Checked ? Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_IMPERIAL
                    : Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.IDS_METRIC;
                if (PnPCommonTaskDialogs.ShowDuplicateSizeMappingDialog(strEditedSize, strOldMappedPnP3dSize,
                    strMeasureSystem, this) == PnPCommonTaskDialogs.DialogReturnValue.eReplace)
                {
                    // On Replace, the matching row is dropped from the other standard's stash. Any
                    // other answer clears the text and cancels validation, as above.
                    ReplaceRow(strEditedSize, RadioBtn_Metric.Checked);
                }                
                else
                {
                    TextBox txtbox = DataGridView_SizeMapping.EditingControl as TextBox;
                    if (txtbox != null)
                    {
                        txtbox.Clear();
                    }
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Hiding happens once focus reaches a row, and the index is reset so it happens only once.
        /// The hidden row stays in the grid, where duplicate searches skip it but IsInvalidRow and
        /// RowCount still count it.
        /// </summary>
        private void DataGridView_SizeMapping_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // If has ready replaced a row, need to hide that row.
            if (m_iReplaceRowIndex != -1)
            {
                DataGridView_SizeMapping.Rows[m_iReplaceRowIndex].Visible = false;
                m_iReplaceRowIndex = -1;
            }
        }

        /// <summary>
        /// Hides the replaced row only once focus moves to a column other than the one validated.
        /// For example, after validating column 0 and tabbing to column 1 of the same row, where
        /// RowEnter does not fire.
        /// </summary>
        private void DataGridView_SizeMapping_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // If has ready replaced a row, need to hide that row. Sometimes RowEnter 
            // even won't be fired if user replaced row, so have to use CellEnter event.
            if (m_iReplaceRowIndex != -1 && 
                m_iValidatingColumnIndex > -1 && m_iValidatingColumnIndex != e.ColumnIndex)
            {
                DataGridView_SizeMapping.Rows[m_iReplaceRowIndex].Visible = false;
                m_iReplaceRowIndex = -1;
            }
        }
        #endregion Event handlers       
    }
}
