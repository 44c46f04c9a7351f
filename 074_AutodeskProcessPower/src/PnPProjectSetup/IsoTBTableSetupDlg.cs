/*
 * Edits the table layout and BOM settings of one iso style, or of an ortho BOM when the
 * constructor gets bOrtho. Initialize reads the stored column schemes into static per-table caches
 * and builds the grid. It then applies the cached checks to the grid cells. When the user switches
 * table type or BOM template, CacheDatas first turns the grid's checked cells back into
 * ColumnSchemeData for the outgoing selection, which m_currentTypeIndex and m_currentTemplateIndex
 * still name; only after that do the indices move on. OK writes every cache and the client
 * settings through PnPIsoSettingsAccess, and SaveSettings then saves the style and rewrites the
 * BOM attribute list of its ATR file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Specialized;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using System.IO;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Modal form whose instance fields track what the grid currently shows. The static fields hold
    /// the column schemes for all table types and BOM templates, so those outlive one dialog but
    /// are reloaded from the config by every Initialize.
    /// </summary>
    public class IsoTBTableSetupDlg : Form
    {
        /// <summary>
        /// Names the eight positions that AddBOMRows fills with default row headers when no row
        /// order is known. Position 0 is the ShowColumn row, which always stays at the top.
        /// </summary>
        public enum BOMRowIndex
        {
            ShowColumn = 0,
            Pipe = 1,
            Fittings = 2,
            Flanges = 3,
            Valves = 4,
            Olets = 5,
            Fateners = 6,
            PipeSupports = 7,
        }

        /// <summary>
        /// Number of rows AddBOMRows creates on its default path. It must match the eight header
        /// assignments that follow the Rows.Add call there, or those assignments index past the
        /// end.
        /// </summary>
        private const int BOMRowCount = 8;

        /// <summary>
        /// Iso style name from the constructor. It selects the ATR file in
        /// WriteBOMAttributesToAtrFile and GetUserAddedBOMAtrsFromAtrFile, and the style that
        /// SaveSettings saves.
        /// </summary>
        private string m_strIsoType = String.Empty;

        // Table Layout Tab
        private Collection<DataGridViewDisableCheckBoxColumn> m_BOMColumns;
        /// <summary>
        /// Column objects for each non-BOM table type. ConstructColumns adds these same objects to
        /// the grid, and GetCurrentCachedColumns swaps the field for a new collection holding the
        /// grid's columns in their collection order.
        /// </summary>
        private Collection<DataGridViewDisableCheckBoxColumn> m_CutPieceColumns;
        private Collection<DataGridViewDisableCheckBoxColumn> m_WeldColumns;
        private Collection<DataGridViewDisableCheckBoxColumn> m_SpoolColumns;

        /// <summary>
        /// Index of the table type the grid shows, compared against TableType values. CacheDatas,
        /// GetCachedDatas and GetCurrentCachedRows all read it, so the selection handlers change it
        /// only after caching the outgoing grid.
        /// </summary>
        private int m_currentTypeIndex = -1;
        /// <summary>
        /// Index of the BOM template the grid shows (0 Simple, 1 SemiComplex, 2 Complex, as
        /// GetTemplateIndexFromName maps them). Like m_currentTypeIndex, it must still name the old
        /// template while CacheDatas runs.
        /// </summary>
        private int m_currentTemplateIndex = -1;

        /// <summary>
        /// Grid row objects kept for each table type, so that switching back re-adds the same rows
        /// instead of creating new ones. AddBOMRows and AddOneRow fill these the first time a type
        /// is shown; ModifyConfigDef writes cut-piece, weld and spool mappings only when the
        /// matching collection was created.
        /// </summary>
        private Collection<DataGridViewRow> m_BOMRows;
        private Collection<DataGridViewRow> m_CutPieceRows;
        private Collection<DataGridViewRow> m_WeldRows;
        private Collection<DataGridViewRow> m_SpoolRows;

        /// <summary>
        /// Row order of the BOM grid. Each entry pairs a group name with a DisplayIndex, and entry
        /// 0 is ShowColumn. An entry's position in this list is also its grid row index, which
        /// FindRowFrowName and GetGroupNameFromIndex rely on, so the list must stay sorted by
        /// DisplayIndex (UpdateRowSequence).
        /// </summary>
        private List<RowInfo> m_BOMRowInfo;

        /// <summary>
        /// Checked-column schemes per table and BOM template, keyed inside by row group name.
        /// CacheDatas replaces one of them from the grid, UpdateSchemeDatas edits the non-visible
        /// BOM templates in place, and ModifyConfigDef writes them all.
        /// </summary>
        private static Collection<ColumnSchemeData> m_simpleBOMDatas = null;
        private static Collection<ColumnSchemeData> m_semiComplexBOMDatas = null;
        private static Collection<ColumnSchemeData> m_complexBOMDatas = null;
        private static Collection<ColumnSchemeData> m_cutPieceDatas = null;
        private static Collection<ColumnSchemeData> m_weldDatas = null;
        private static Collection<ColumnSchemeData> m_spoolDatas = null;

        /// <summary>
        /// Extra column information that ReadTableColumns hands back through its out parameter. It
        /// is passed unchanged to WriteTableColumns for the same table and template, so each info
        /// collection must stay paired with its scheme collection.
        /// </summary>
        private static Collection<RecordedIsoColumnInfo> m_simpleBOMColumnInfos = new Collection<RecordedIsoColumnInfo>();
        private static Collection<RecordedIsoColumnInfo> m_semiComplexBOMColumnInfos = new Collection<RecordedIsoColumnInfo>();
        private static Collection<RecordedIsoColumnInfo> m_complexColumnInfos = new Collection<RecordedIsoColumnInfo>();
        private static Collection<RecordedIsoColumnInfo> m_cutPieceColumnInfos = new Collection<RecordedIsoColumnInfo>();
        private static Collection<RecordedIsoColumnInfo> m_weldColumnInfos = new Collection<RecordedIsoColumnInfo>();
        private static Collection<RecordedIsoColumnInfo> m_spoolColumnInfos = new Collection<RecordedIsoColumnInfo>();

        /// <summary>
        /// Maps internal group names such as "PIPE" to localized row headers. AddBOMRows uses it
        /// when it builds rows from m_BOMRowInfo.
        /// </summary>
        private static Dictionary<string, string> m_rowGroupNameMapping = null;
        /// <summary>
        /// Inverse of m_rowGroupNameMapping, from localized header to group name. The move handlers
        /// use it to go from a clicked row header to its RowInfo. Because Dictionary.Add throws on
        /// a repeated key, two identical localized row names would make SetUpRowNameMappings throw.
        /// </summary>
        private static Dictionary<string, string> m_rowDisplayNameMapping = null;

        // others
        private static StringCollection m_BOMAttributes = new StringCollection();
        /// <summary>
        /// True when the dialog edits an ortho BOM. In that mode the table type combo lists
        /// group-by options instead of table types, so the type handler ignores changes, and OK
        /// stores the selection in m_orthoTableGroupBy.
        /// </summary>
        private bool m_bOrtho;
        /// <summary>
        /// Ortho group-by choice. IsoTBTableSetupDlg_Shown copies it into the combo, which callers
        /// can preset through OrthoTableGroupByValue, and m_btnOK_Click reads it back by casting
        /// the combo index.
        /// </summary>
        private Drawings2d.PlantOrthoBOMConfig.OrthoTableGroupBy m_orthoTableGroupBy;
        /// <summary>
        /// Property names that IsPressureClassOrSchedule compares against parsed tags. While the
        /// BOM table is shown, they keep the user from adding these properties as extra columns; on
        /// the BOM table these properties belong to the SCH and pressure class columns or the
        /// combined column. AddPropertyNameInTag also uses them as the tags of those built-in
        /// columns.
        /// </summary>
        private const string PressureClass = "PressureClass";
        private const string Schedule = "Schedule";
        /// <summary>
        /// Group name of the instrument BOM row. ModifyConfigDef also uses the upper-cased form as
        /// the instrument list name.
        /// </summary>
        private const string Instrument = "Instruments";
        /// <summary>
        /// True when the SCH and pressure class columns are merged into one SCHCLASS column.
        /// Initialize resets it to true and clears it only when the client settings say so; the SCH
        /// checkbox handler keeps it in step with the box.
        /// </summary>
        private static bool m_bUsingSingleSCH = true;

        /// <summary>
        /// m_bOrtho and the style name must be set before Initialize, which branches on m_bOrtho.
        /// ScaleControls runs after InitializeComponent because it reads the Width and Height that
        /// the designer resources applied.
        /// </summary>
        public IsoTBTableSetupDlg(string strStyleName, bool bOrtho)
        {
            m_bOrtho = bOrtho;
            m_strIsoType = strStyleName;
            InitializeComponent();

            ScaleControls();
            Initialize();
        }

        /// <summary>
        /// Raises MinimumSize above the designer size by factors taken from the monitor DPI scale.
        /// Worked example: an X scale of 2 gives 2 / 50 + 1 = 1.04, and a Y scale of 2 gives (2 -
        /// 1) / 15 + 1 ≈ 1.0667. A 600 x 400 form then gets a minimum of 624 x 427, since
        /// Convert.ToInt32 rounds 426.67 to 427.
        /// </summary>
        private void ScaleControls()
        {
            double xSizeScaleFactor = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 50 + 1;
            double ySizeScaleFactor = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 15 + 1;
            MinimumSize = new System.Drawing.Size(Convert.ToInt32(this.Width * xSizeScaleFactor), Convert.ToInt32(this.Height * ySizeScaleFactor));
        }

        /// <summary>
        /// Builds the whole starting state in order: name mappings, default control states, default
        /// columns, empty caches, the ShowColumn row info, stored config and client settings, and
        /// finally grid columns, rows and checks. The two try blocks swallow failures, so a broken
        /// config still opens the dialog on the defaults set before them.
        /// </summary>
        private void Initialize()
        {
            // The mappings must exist before AddBOMRows, which looks up both dictionaries, and
            // before either move handler can run.
            SetUpRowNameMappings();
            m_BOMRowInfo = new List<RowInfo>();

            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which
            // WinForms raises only for user changes. So these defaults do not trigger CacheDatas
            // against a grid that is still empty.
            m_tableTypeCombo.SelectedIndex = 0;
            m_BOMTemplateCombo.SelectedIndex = 1;
            
            m_fabEricCombo.SelectedIndex = 0;

            m_cutbackCombo.SelectedIndex = 0;
            m_BOMSortOrderCombo.SelectedIndex = 0;

            // Setting Checked raises CheckStateChanged only if the state actually changes. The
            // Enabled settings are therefore written out explicitly rather than left to the
            // handlers.
            m_createFabErecCheckBox.Checked = false;
            m_fabEricCombo.SelectedIndex = 0;
            m_fabEricCombo.Enabled = false;

            m_OrthoDisplayExistingCheckBox.Checked = false;

            m_CutbackCheckBox.Checked = false;
            m_cutbackCombo.SelectedIndex = 0;
            m_cutbackCombo.Enabled = false;
            m_cutBackTextBox.Enabled = false;

            m_FLPDisplayCombo.SelectedIndex = 0;

            m_SeparateCustomFLPCheckBox.Checked = false;
            m_SeparateCustomFLPFormatCombo.SelectedIndex = 0;
            m_SeparateCustomFLPFormatCombo.Enabled = false;
            m_CustomFLPDescriptionTextBox.Enabled = false;

            m_customCheckBox.Checked = false;
            m_selectIdsfileTextBox.Enabled = false;
            m_selectIdsFileBtn.Enabled = false;

            m_comboBoxLDType.Enabled = true;

            // These indices must match the combo defaults above so that the first CacheDatas and
            // GetCachedDatas calls address the BOM table and the SemiComplex template.
            m_currentTypeIndex = 0;
            m_currentTemplateIndex = 1;

            m_comboBoxLDType.SelectedIndex = 0;
            m_bUsingSingleSCH = true;

            // Creates new default column objects for all four table types, replacing any columns
            // kept from an earlier dialog instance.
            GetDefaultColumns();

            // Empty, non-null caches so that the rest of Initialize and the handlers have
            // collections to read even if InitializeCacheDataFromConfigFile throws before
            // replacing them.
            m_simpleBOMDatas = new Collection<ColumnSchemeData>();
            m_semiComplexBOMDatas = new Collection<ColumnSchemeData>();
            m_complexBOMDatas = new Collection<ColumnSchemeData>();
            m_cutPieceDatas = new Collection<ColumnSchemeData>();
            m_weldDatas = new Collection<ColumnSchemeData>();
            m_spoolDatas = new Collection<ColumnSchemeData>();

            // ShowColumn always occupies entry 0 with DisplayIndex 0.
            // InitializeCacheDataFromConfigFile appends the stored rows with their DisplayIndex
            // raised by one so they sort after it.
            RowInfo info = new RowInfo();
            info.DisplayIndex = 0;
            info.GroupName = "ShowColumn";
            m_BOMRowInfo.Add(info);

            // Ortho mode swaps the table type items for group-by items and hides the
            // fabrication/erection controls. Otherwise the existing-piping checkbox is not shown
            // at all.
            if (m_bOrtho)
            {
                InitializeOrthoTableSetup();
            }
            else
            {
                m_OrthoDisplayExistingCheckBox.Visible = false;
            }

            try
            {
                // Loads all six column schemes, the stored row order and the current BOM template,
                // then the fabrication/erection and sort settings. Any exception skips the rest of
                // this block, including the instrument checkbox update.
                InitializeCacheDataFromConfigFile();
                InitilizeBOMSettingsFromConfigFile();
                //if found, mark it as checked in the UI
                m_instrumentBomCheckbox.Checked = m_BOMRowInfo.Any(rowInfo => string.Compare(rowInfo.GroupName, Instrument, StringComparison.OrdinalIgnoreCase) == 0);
            }
            catch
            { }

            try
            {
                // Client settings are read only when an iso type's settings are loaded. Each
                // stored option both sets a control value and enables the controls that depend on
                // it, because the CheckStateChanged handlers would not run if the state were
                // already the same.
                if (PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
                {
                    ClientIsoSettingsInteractor clientSettingsInteractor = PnPIsoSettingsAccess.ClientIsoSettingsInteractor;
                    if (clientSettingsInteractor.CutbackElbowSeparateLine)
                    {
                        m_CutbackCheckBox.Checked = true;
                        m_cutbackCombo.Enabled = true;
                        m_cutBackTextBox.Enabled = true;
                    }

                    DescriptionFormat descType = clientSettingsInteractor.CutbackElbowFormat;
                    if (descType != DescriptionFormat.Unknown)
                    {
                        // The enum value is used directly as the combo index, so the combo items
                        // must stay in the same order as DescriptionFormat, and Unknown is skipped
                        // so the combo keeps its default.
                        m_cutbackCombo.SelectedIndex = (int)(descType);
                    }

                    String desc = clientSettingsInteractor.CutbackElbowDescription;
                    if (!String.IsNullOrEmpty(desc))
                    {
                        m_cutBackTextBox.Text = desc;
                    }

                    // Combo index 1 means the fixed-length pipe length is shown and index 0 means
                    // it is not; ModifyClientSettings reads it back the same way.
                    m_FLPDisplayCombo.SelectedIndex = PnPIsoSettingsAccess.IsoSettingsInteractor.FixedLengthPipeShowLength == true ? 1 : 0;

                    if (clientSettingsInteractor.FixedLengthPipeSeparateLineForCustomPipe)
                    {
                        m_SeparateCustomFLPCheckBox.Checked = true;
                        m_SeparateCustomFLPFormatCombo.Enabled = true;
                        m_CustomFLPDescriptionTextBox.Enabled = true;
                    }

                    descType = clientSettingsInteractor.FixedLengthPipeFormatForCustomPipe;
                    if (descType != DescriptionFormat.Unknown)
                    {
                        m_SeparateCustomFLPFormatCombo.SelectedIndex = (int)(descType);
                    }

                    desc = clientSettingsInteractor.FixedLengthPipeDescriptionForCustomPipe;
                    if (!String.IsNullOrEmpty(desc))
                    {
                        m_CustomFLPDescriptionTextBox.Text = desc;
                    }

                    // With a custom LDS file the description type combo is disabled. The stored
                    // path goes into the text box only if ValidateLDSFileText accepts it now, so a
                    // missing or empty file leaves the box blank.
                    if (clientSettingsInteractor.UseLDSFile)
                    {
                        m_customCheckBox.Checked = true;
                        m_selectIdsFileBtn.Enabled = true;
                        m_comboBoxLDType.Enabled = false;
                        string path = clientSettingsInteractor.LDSFilePath;
                        if (ValidateLDSFileText(path))
                        {
                            m_selectIdsfileTextBox.Text = path;
                        }
                    }

                    if (!clientSettingsInteractor.UseSingeSCHColumn)
                    {
                        m_bUsingSingleSCH = false;
                    }

                    // A description type without a combo entry returns -1, which leaves the combo
                    // at the index 0 set earlier.
                    int index = GetBOMLDesctriptionIndex(clientSettingsInteractor.BOMDescriptionType);
                    if (index != -1)
                    {
                        m_comboBoxLDType.SelectedIndex = index;
                    }
                }
            }
            catch
            { }

            // Applies the template read from the config, or the default 1 if reading failed.
            // Nothing is cached here because the grid has no checks yet.
            m_BOMTemplateCombo.SelectedIndex = m_currentTemplateIndex;

            // Adds the default BOM column objects to the grid. UpdateUserAddedColumns then adds
            // stored extra columns: BOM ones go into the grid and m_BOMColumns, and the other
            // types' ones only into their own column collections.
            ConstructColumns(m_BOMColumns);
            UpdateUserAddedColumns();
            AddBOMRows();

            // Updates the columns based on checkbox "Use one SCH Attribute".
            if (m_bUsingSingleSCH)
            {
                m_checkboxSCH.Checked = true;
                InitializeBOMColumns(true);
            }
            // Applies the row enabled state for the template first; the checks from the current
            // template's cache then go on top, after all cells are reset to false.
            UpdateViewWhenBOMTemplateChanged(m_currentTemplateIndex);
            UpdateCheckStateFromCacheDatas();
        }

        /// <summary>
        /// Only the BOM table has the SCH option. The grid columns are converted first, keeping
        /// their checks. UpdateBOMColumnsForSCH then also converts the cached schemes of the two
        /// templates not on screen, and the row enabled state is reapplied afterwards.
        /// </summary>
        private void m_checkboxSCH_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_currentTypeIndex != (int)TableType.BOM)
            {
                return;
            }
            m_bUsingSingleSCH = m_checkboxSCH.Checked;
            UpdateBOMColumnsForSCH(m_bUsingSingleSCH);
            UpdateViewWhenBOMTemplateChanged(m_currentTemplateIndex);
        }

        #region Event handlers that are responsible for Table Layout

        /// <summary>
        /// A right click on a row header makes that row current and selected before the context
        /// menu opens. The Up and Down handlers read SelectedRows, so the row the user clicked is
        /// the one they move.
        /// </summary>
        private void m_tableLayoutView_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            else
            {
                if (e.Button == MouseButtons.Right)
                {
                    // select current row
                    m_tableLayoutView.CurrentCell = m_tableLayoutView.Rows[e.RowIndex].Cells[0];
                    m_tableLayoutView.Rows[e.RowIndex].Selected = true;

                    // Show the context menu strip
                    Rectangle r = m_tableLayoutView.GetCellDisplayRectangle(0, e.RowIndex, true);
                    // The menu is placed from the display rectangle of the row's first cell
                    // combined with the mouse offset within the header, in the coordinates of the
                    // grid that raised the event.
                    m_rowContextMenuStrip.Show(sender as Control, r.Left - e.X, r.Top + e.Y);
                }
            }
        }

        /// <summary>
        /// Moves the selected BOM row one place down. It swaps DisplayIndex with the next entry,
        /// re-sorts m_BOMRowInfo, and rebuilds the grid rows from that list. Example: [ShowColumn
        /// 0, PIPE 1, FITTINGS 2] with PIPE moved becomes PIPE 2 and FITTINGS 1, which sorts to
        /// [ShowColumn, FITTINGS, PIPE]. Exceptions are swallowed and the grid stays as far as it
        /// got.
        /// </summary>
        private void m_toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewSelectedRowCollection selectedRows = m_tableLayoutView.SelectedRows;
                if (selectedRows == null || selectedRows.Count <= 0)
                    return;

                string rowDisplayName = selectedRows[0].HeaderCell.Value as string;
                if(String.IsNullOrEmpty(rowDisplayName))
                    return;

                string rowName;
                // TryGetValue leaves rowName null for an unknown header. FindRowInfoFromName then
                // matches nothing and the handler returns.
                m_rowDisplayNameMapping.TryGetValue(rowDisplayName, out rowName);

                RowInfo info = FindRowInfoFromName(rowName);
                if (info == null)
                    return;

                int rawIndex = m_BOMRowInfo.IndexOf(info);
                if (rawIndex == m_BOMRowInfo.Count - 1 || rawIndex == 0)
                    return; // Down doesn't do anything to the last row, and Show Columns row cannot be changed

                // Swapping the two DisplayIndex values keeps them a gapless sequence, which
                // UpdateRowSequence needs to produce the new list order.
                info.DisplayIndex += 1;
                m_BOMRowInfo[rawIndex + 1].DisplayIndex -= 1;
                UpdateRowSequence(m_BOMRowInfo);

                // Update view table
                m_tableLayoutView.Rows.Clear();
                m_BOMRows.Clear();
                AddBOMRows();
                UpdateViewWhenBOMTemplateChanged(m_currentTemplateIndex);
                UpdateCheckStateFromCacheDatas();

                // The row is looked up again by group name because its index changed, so the moved
                // row stays selected.
                DataGridViewRow row = FindRowFrowName(rowName);
                m_tableLayoutView.CurrentCell = row.Cells[0];
                row.Selected = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the selected BOM row one place up, mirroring the Down handler. Entry 1 cannot move
        /// up because that would put it above ShowColumn.
        /// </summary>
        private void m_toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewSelectedRowCollection selectedRows = m_tableLayoutView.SelectedRows;
                if (selectedRows == null || selectedRows.Count <= 0)
                    return;

                string rowDisplayName = selectedRows[0].HeaderCell.Value as string;
                if (String.IsNullOrEmpty(rowDisplayName))
                    return;

                string rowName;
                m_rowDisplayNameMapping.TryGetValue(rowDisplayName, out rowName);

                RowInfo info = FindRowInfoFromName(rowName);
                if (info == null)
                    return;

                int rawIndex = m_BOMRowInfo.IndexOf(info);
                if (rawIndex == 0 || rawIndex == 1)
                    return; // Up doesn't do anything to the first two rows - one is show columns (always top) and the actual first one

                info.DisplayIndex -= 1;
                m_BOMRowInfo[rawIndex - 1].DisplayIndex += 1;
                UpdateRowSequence(m_BOMRowInfo);

                // Update view table
                m_tableLayoutView.Rows.Clear();
                m_BOMRows.Clear();
                AddBOMRows();
                UpdateViewWhenBOMTemplateChanged(m_currentTemplateIndex);
                UpdateCheckStateFromCacheDatas();

                DataGridViewRow row = FindRowFrowName(rowName);
                m_tableLayoutView.CurrentCell = row.Cells[0];
                row.Selected = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// CacheDatas runs while m_currentTemplateIndex still names the old template, so the grid's
        /// checks are stored under that template. The index then moves to the new one, and
        /// UpdateCheckStateFromCacheDatas loads the new template's checks into the same rows and
        /// columns.
        /// </summary>
        private void m_BOMTemplateCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            CacheDatas();
            UpdateViewWhenBOMTemplateChanged(m_BOMTemplateCombo.SelectedIndex);

            m_currentTemplateIndex = m_BOMTemplateCombo.SelectedIndex;

            UpdateCheckStateFromCacheDatas();
        }

        /// <summary>
        /// In ortho mode the combo holds group-by choices, which m_btnOK_Click reads, so no table
        /// switch takes place. Otherwise the outgoing table is cached under the old index, the grid
        /// is rebuilt for the new type, and the new type's cached checks are applied.
        /// </summary>
        private void m_tableTypeCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_bOrtho)
            {
                return;
            }
            else
            {
                CacheDatas();
                UpdateViewWhenTableTypeChanged(m_tableTypeCombo.SelectedIndex);

                m_currentTypeIndex = m_tableTypeCombo.SelectedIndex;

                UpdateCheckStateFromCacheDatas();
            }
        }

        /// <summary>
        /// A custom LDS file replaces the built-in description types, so the browse button and the
        /// type combo are always enabled opposite to each other.
        /// </summary>
        private void m_customCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            m_selectIdsFileBtn.Enabled = m_customCheckBox.Checked;
            m_comboBoxLDType.Enabled = !m_customCheckBox.Checked;
        }

        private void m_CutbackCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            m_cutbackCombo.Enabled = m_CutbackCheckBox.Checked;
            m_cutBackTextBox.Enabled = m_CutbackCheckBox.Checked;
        }

        private void m_createFabErecCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            m_fabEricCombo.Enabled = m_createFabErecCheckBox.Checked;
        }

        private void m_OrthoDisplayExistingCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// In ortho mode the BOM property picker is always used, because the combo index there is a
        /// group-by choice and not a table type. Only a property confirmed with OK and not empty
        /// becomes a column, and the current table's grid and column collection both receive it.
        /// </summary>
        private void m_btnAddColumn_Click(object sender, EventArgs e)
        {
            int selectIndex = 0;
            if (!m_bOrtho)
            {
                selectIndex = m_tableTypeCombo.SelectedIndex;
            }
            SelectClassPropertyDlg selectDlg = GetSelectClassDialog(selectIndex);
            if (selectDlg != null)
            {
                selectDlg.DisableCheckBox(true);
                DialogResult rDialogResult = DialogResult.None;
                rDialogResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, selectDlg, false);
                if (DialogResult.OK == rDialogResult)
                {
                    string propertyName = selectDlg.getSelectedProperty();
                    // Outside ortho mode, the combination characters in a chosen property name are
                    // replaced by PnP3dUtils.ReplacedCombinationChars before the name is turned
                    // into a column tag and header.
                    if (!m_bOrtho && propertyName.Contains(PnP3dUtils.CombinationCharsInTableColumn))
                    {
                        propertyName = propertyName.Replace(PnP3dUtils.CombinationCharsInTableColumn, PnP3dUtils.ReplacedCombinationChars);
                    }
                    if (!String.IsNullOrEmpty(propertyName))
                    {
                        AddNewColumn(propertyName, selectDlg.getSelectedClass());
                    }
                }
            }
        }

        /// <summary>
        /// Offers only .lds files. A file that fails ValidateLDSFileText shows a message and leaves
        /// the text box as it was, so the box only ever holds a path that passed validation.
        /// </summary>
        private void m_selectIdsFileBtn_Click(object sender, EventArgs e)
        {
            string selectedIdsFileName = string.Empty;
            System.Collections.Specialized.StringCollection extList = new System.Collections.Specialized.StringCollection();
            extList.Add("lds");

            if (Util.SelectFile(out selectedIdsFileName, LocalResources.IDS_ISO_TABLESETUP_SELECTFILE_DLG_TITLE, "lds", extList, true))
            {
                if (!ValidateLDSFileText(selectedIdsFileName))
                {
                    MessageBox.Show(LocalResources.IDS_ISO_TABLESETUP_INVALIDLDSMESSAGE,
                        LocalResources.IDS_ISO_TABLESETUP_INVALIDLDSTITLE);
                    return;
                }

                m_selectIdsfileTextBox.Text = selectedIdsFileName;
            }
        }

        /// <summary>
        /// Writes the table config and then the client settings into the in-memory settings
        /// objects; an exception in either is swallowed and the dialog still closes with OK.
        /// Writing to disk happens later, in SaveSettings.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                ModifyConfigDef();
                ModifyClientSettings();
            }
            catch
            {
            }
            if (m_bOrtho)
            {
                // The combo index is cast straight to OrthoTableGroupBy, so the three items added
                // in InitializeOrthoTableSetup must keep the enum's order.
                m_orthoTableGroupBy = (Drawings2d.PlantOrthoBOMConfig.OrthoTableGroupBy)(m_tableTypeCombo.SelectedIndex);
                IsoConfigDefinition rIsoConfigDefinition = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings;
                if (rIsoConfigDefinition != null)
                {
                    // Only the first theme named "Existing Piping" (ignoring case) gets the
                    // checkbox value as its Reporting flag. With no such theme nothing changes,
                    // matching the disabled checkbox.
                    foreach (IsoConfig isoConfig in rIsoConfigDefinition.Themes)
                    {
                        if (string.Compare(isoConfig.Name, "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isoConfig.Reporting = m_OrthoDisplayExistingCheckBox.Checked;
                            break;
                        }
                    }
                }
            }
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        private void IsoTBTableSetupDlg_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            InvokeHelp();
        }

        private void IsoTBTableSetupDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        /// <summary>
        /// In ortho mode this restores the group-by selection from m_orthoTableGroupBy once the
        /// form is visible, replacing the index 0 that Initialize set.
        /// </summary>
        private void IsoTBTableSetupDlg_Shown(object sender, EventArgs e)
        {
            if (m_bOrtho)
            {
                this.m_tableTypeCombo.SelectedIndex = (int)m_orthoTableGroupBy;
            }
        }

        /// <summary>
        /// Opens a different help topic for the ortho and the iso variant of the dialog. The Help
        /// button, the caption help button and F1 all lead here.
        /// </summary>
        private void InvokeHelp()
        {
            if (m_bOrtho)
            {
                HelpHookup.InvokeHelp("OrthoTableSetupDialog");
            }
            else
            {
                HelpHookup.InvokeHelp("TableSetupDialog");
            }
        }

        #endregion

        #region internal functions

        /// <summary>
        /// Returns the combo index for a stored description type, which is the enum's integer value
        /// for the two types the combo lists. Any other type gives -1, and Initialize then keeps
        /// its default selection.
        /// </summary>
        private int GetBOMLDesctriptionIndex(BOMLongDescriptionType type)
        {
            int retVal = -1;
            switch (type)
            {
                case BOMLongDescriptionType.GenericLongDescription:
                    {
                        retVal = (int)BOMLongDescriptionType.GenericLongDescription;
                        break;
                    }

                case BOMLongDescriptionType.StyleLongDescription:
                    {
                        retVal = (int)BOMLongDescriptionType.StyleLongDescription;
                        break;
                    }
            }
            return retVal;
        }

        /// <summary>
        /// Reverse of GetBOMLDesctriptionIndex. Index 0 gives the generic and index 1 the style
        /// long description, and any other index, including -1 for no selection, falls back to
        /// generic.
        /// </summary>
        private BOMLongDescriptionType GetBOMLDType() 
        {
            BOMLongDescriptionType retVal = BOMLongDescriptionType.GenericLongDescription;
            switch (this.m_comboBoxLDType.SelectedIndex)
            {
                case 0:
                    {
                        retVal = BOMLongDescriptionType.GenericLongDescription;
                        break;
                    }
                case 1:
                    {
                        retVal = BOMLongDescriptionType.StyleLongDescription;
                        break;
                    }
            }
            return retVal;
        }

        /// <summary>
        /// Converts the grid between separate SCH and pressure class columns and one SCHCLASS
        /// column. On merge, a row is checked in SCHCLASS if it was checked in either column.
        /// Example: SCH [T,F,F] and pressure class [F,F,T] give [T,F,T]. On split, both new columns
        /// get the SCHCLASS checks. The same change is then applied to the cached schemes of the
        /// two templates not on screen.
        /// </summary>
        private void UpdateBOMColumnsForSCH(bool bIsSingleSCHChecked)
        {
            List<bool> schStatus;
            List<bool> classStatus;
            List<bool> finalStatus;

            if (bIsSingleSCHChecked)
            {
                schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH);
                classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS);
                finalStatus = GetNewCellStatus(schStatus, classStatus);

                // After SCH is removed, the pressure class column moves into SCH's old place. With
                // the default layout, SCH at 3 and pressure class at 4, the second removal returns
                // 3, so SCHCLASS lands where SCH was.
                RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCH);
                int removedSCHIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS);
                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, removedSCHIndex);
                UpdateCellStatusFromColumnName(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, finalStatus);
            }
            else
            {
                finalStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS);
                int removedSCHClassIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS);
                // SCH goes into the combined column's old position and pressure class right after
                // it, which restores the default order of the two.
                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, removedSCHClassIndex);

                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, removedSCHClassIndex + 1);

                UpdateCellStatusFromColumnName(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, finalStatus);
                UpdateCellStatusFromColumnName(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, finalStatus);
            }
            SetAutosizeModeOfColumns();
            UpdateSchemeDatas(bIsSingleSCHChecked, m_currentTemplateIndex);
        }

        /// <summary>
        /// Does the same column changes as UpdateBOMColumnsForSCH but keeps no check states and
        /// leaves the caches alone. It is meant for start-up, before any checks are shown.
        /// </summary>
        private void InitializeBOMColumns(bool bIsSingleSCHChecked)
        {
            if (bIsSingleSCHChecked)
            {
                RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCH);
                int removedSCHIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS);
                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, removedSCHIndex);
            }
            else
            {
                int removedSCHClassIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS);
                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, removedSCHClassIndex);
                InsertColumn(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, removedSCHClassIndex + 1);
            }
            SetAutosizeModeOfColumns();
        }

        /// <summary>
        /// Removes the first grid column whose header matches, ignoring case, and returns its
        /// former index, or -1 if there is none. The loop breaks right after Remove, so the
        /// collection is not enumerated again after being changed. The foreach casts every grid
        /// column to DataGridViewDisableCheckBoxColumn.
        /// </summary>
        private int RemoveColumn(string columnName)
        {
            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (columns == null || columns.Count <= 0)
                return -1;

            int indexRemoved = -1;
            foreach (DataGridViewDisableCheckBoxColumn column in columns)
            {
                if (String.Compare(column.HeaderText, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    indexRemoved = columns.IndexOf(column);
                    columns.Remove(column);
                    break;
                }
            }
            return indexRemoved;
        }

        /// <summary>
        /// Returns one check state per grid row, in row order, for the named column. It returns
        /// null when that column or any rows are missing. A null cell value, or one that does not
        /// cast to bool, counts as false.
        /// </summary>
        private List<bool> GetCellCheckStatus(string columnName)
        {
            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (columns == null || columns.Count <= 0)
                return null;

            int columnIndex = -1;
            foreach (DataGridViewColumn column in columns)
            {
                if (String.Compare(column.HeaderText, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    columnIndex = columns.IndexOf(column);
                    break;
                }
            }
            if (columnIndex == -1)
                return null;

            DataGridViewRowCollection rows = m_tableLayoutView.Rows;
            if (rows == null || rows.Count <= 0)
                return null;

            List<bool> statusList = new List<bool>();
            foreach (DataGridViewRow row in rows)
            {
                DataGridViewCellCollection cells = row.Cells;
                if (cells == null || cells.Count <= 0)
                    continue;

                bool bValue = false;
                try
                {
                    if (cells.Count > columnIndex)
                    {
                        object o = cells[columnIndex].Value;
                        if (o != null)
                        {
                            bValue = (bool)(o);
                        }
                    }
                }
                catch
                {
                }
                statusList.Add(bValue);
            }
            return statusList;
        }

        /// <summary>
        /// Inserts an empty checkbox column with the given header at the given index. Index -1,
        /// which RemoveColumn returns when nothing was found, means no insert, and so does a grid
        /// with no columns.
        /// </summary>
        private void InsertColumn(string columnName, int index)
        {
            if (string.IsNullOrEmpty(columnName) || index == -1)
                return;

            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (columns == null || columns.Count <= 0)
                return;

            DataGridViewDisableCheckBoxColumn column = new DataGridViewDisableCheckBoxColumn();

            column.HeaderText = columnName;
            columns.Insert(index, column);
        }

        /// <summary>
        /// Writes one check state per grid row into the named column. The list must have exactly as
        /// many entries as the grid has rows, otherwise nothing is written, which also covers the
        /// empty list GetNewCellStatus returns for mismatched inputs.
        /// </summary>
        private void UpdateCellStatusFromColumnName(string columnName, List<bool> status)
        {
            if (status == null || status.Count <= 0)
                return;

            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (columns == null || columns.Count <= 0)
                return;

            int columnIndex = -1;
            foreach (DataGridViewColumn column in columns)
            {
                if (String.Compare(column.HeaderText, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    columnIndex = columns.IndexOf(column);
                    break;
                }
            }
            if (columnIndex == -1)
                return;

            DataGridViewRowCollection rows = m_tableLayoutView.Rows;
            if (rows == null || rows.Count <= 0)
                return;

            int nRows = status.Count;

            // if the number of rows are different, that means something error had occurred;
            if (nRows != rows.Count)
                return;

            for (int i = 0; i < nRows; i++)
            {
                DataGridViewCellCollection cells = rows[i].Cells;
                if (cells == null || cells.Count <= 0)
                    continue;

                cells[columnIndex].Value = status[i];
            }
        }

        /// <summary>
        /// Builds a check list like the grid overload but from cached schemes: one entry per
        /// m_BOMRowInfo entry, true when that group's scheme holds a column with this header. A
        /// group with no scheme or no columns gives false. Because the list follows m_BOMRowInfo,
        /// UpdateSchemeDatas can index it with the position of a group's RowInfo.
        /// </summary>
        private List<bool> GetCellCheckStatus(string columnName, Collection<ColumnSchemeData> datas)
        {
            if (datas == null || datas.Count <= 0)
                return null;

            if (m_BOMRowInfo == null || m_BOMRowInfo.Count <= 0)
                return null;

            List<bool> retList = new List<bool>();
            foreach (RowInfo info in m_BOMRowInfo)
            {
                string groupName = info.GroupName;
                ColumnSchemeData schemeData = GetSchemeDataFromGroupName(groupName, datas);
                if (schemeData == null)
                {
                    retList.Add(false);
                    continue;
                }
                Collection<DataGridViewCheckBoxColumn> columns = schemeData.Columns;
                if (columns == null || columns.Count <= 0)
                {
                    retList.Add(false);
                    continue;
                }

                bool bIsChecked = false;
                foreach (DataGridViewCheckBoxColumn column in columns)
                {
                    if (String.Compare(column.HeaderText, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bIsChecked = true;
                        break;
                    }
                }
                retList.Add(bIsChecked);
            }
            return retList;
        }

        /// <summary>
        /// Applies the SCH merge or split to the cached schemes of the two BOM templates that are
        /// not on screen. The visible template is already converted on the grid and reaches its
        /// cache at the next CacheDatas. Example: with SemiComplex shown, the Simple and Complex
        /// caches are converted. An index outside the three templates changes nothing.
        /// </summary>
        private void UpdateSchemeDatas(bool bUseSingeSCH, int nBOMTemplateIndex)
        {
            if (bUseSingeSCH)
            {
                switch (nBOMTemplateIndex)
                {
                    case (int)LayoutOption.Simple:
                        {
                            List<bool> schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_semiComplexBOMDatas);
                            List<bool> classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_semiComplexBOMDatas);
                            List<bool> finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_semiComplexBOMDatas, finalStatus);

                            schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_complexBOMDatas);
                            classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_complexBOMDatas);
                            finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_complexBOMDatas, finalStatus);
                            break;
                        }

                    case (int)LayoutOption.SemiComplex:
                        {
                            List<bool> schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_simpleBOMDatas);
                            List<bool> classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_simpleBOMDatas);
                            List<bool> finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_simpleBOMDatas, finalStatus);

                            schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_complexBOMDatas);
                            classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_complexBOMDatas);
                            finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_complexBOMDatas, finalStatus);

                            break;
                        }

                    case (int)LayoutOption.Complex:
                        {
                            List<bool> schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_semiComplexBOMDatas);
                            List<bool> classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_semiComplexBOMDatas);
                            List<bool> finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_semiComplexBOMDatas, finalStatus);

                            schStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, m_simpleBOMDatas);
                            classStatus = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, m_simpleBOMDatas);
                            finalStatus = GetNewCellStatus(schStatus, classStatus);
                            UpdateSchemeDatas(true, m_simpleBOMDatas, finalStatus);
                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                switch (nBOMTemplateIndex)
                {
                    case (int)LayoutOption.SemiComplex:
                        {
                            List<bool> status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_simpleBOMDatas);
                            UpdateSchemeDatas(false, m_simpleBOMDatas, status);

                            status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_complexBOMDatas);
                            UpdateSchemeDatas(false, m_complexBOMDatas, status);
                            break;
                        }

                    case (int)LayoutOption.Simple:
                        {
                            List<bool> status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_semiComplexBOMDatas);
                            UpdateSchemeDatas(false, m_semiComplexBOMDatas, status);

                            status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_complexBOMDatas);
                            UpdateSchemeDatas(false, m_complexBOMDatas, status);

                            break;
                        }

                    case (int)LayoutOption.Complex:
                        {
                            List<bool> status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_semiComplexBOMDatas);
                            UpdateSchemeDatas(false, m_semiComplexBOMDatas, status);

                            status = GetCellCheckStatus(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, m_simpleBOMDatas);
                            UpdateSchemeDatas(false, m_simpleBOMDatas, status);

                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Edits each cached group scheme whose check entry is true. Merging removes SCH and
        /// pressure class and inserts SCHCLASS where pressure class was, or where SCH was if there
        /// was no pressure class. Example: [ID, SCH, PRESSURECLS, DESC] becomes [ID, SCHCLASS,
        /// DESC]. Splitting replaces SCHCLASS with SCH followed by pressure class. The check list
        /// must have exactly one entry per m_BOMRowInfo entry, otherwise nothing changes.
        /// </summary>
        private void UpdateSchemeDatas(bool bUseSingeSCH, Collection<ColumnSchemeData> datas, List<bool> checkStatus)
        {
            if (datas == null || datas.Count <= 0)
                return;

            if (checkStatus == null || checkStatus.Count <= 0
                || m_BOMRowInfo == null || m_BOMRowInfo.Count <= 0
                || m_BOMRowInfo.Count != checkStatus.Count)
            {
                // not making sense, then exit directly
                return;
            }

            foreach (ColumnSchemeData data in datas)
            {
                string groupName = data.GroupName;
                Collection<DataGridViewCheckBoxColumn> oldColumns = data.Columns;
                if (oldColumns == null || oldColumns.Count <= 0)
                    return;

                RowInfo info = FindRowInfoFromName(groupName);
                if (info == null)
                    return;
                int rawIndex = m_BOMRowInfo.IndexOf(info);

                // Groups whose check entry is false had none of the affected columns, so their
                // scheme is left as it is.
                if (!checkStatus[rawIndex])
                    continue;

                if (bUseSingeSCH)
                {
                    int removedIndex = -1;
                    int schRemovedIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCH, oldColumns);
                    int pressureClsIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, oldColumns);
                    if (pressureClsIndex == -1)
                        removedIndex = schRemovedIndex;
                    else
                        removedIndex = pressureClsIndex;
                    InsertTempColumn(removedIndex, LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, oldColumns);
                }
                else
                {
                    int removedIndex = RemoveColumn(LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, oldColumns);
                    InsertTempColumn(removedIndex, LocalResources.IDS_ISO_TABLE_COLUMN_SCH, oldColumns);
                    InsertTempColumn(removedIndex+1, LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, oldColumns);
                }
            }
        }

        /// <summary>
        /// Combines two per-row check lists with OR. Both must be non-null, non-empty and of equal
        /// length; otherwise the result is an empty list, which the callers that receive it treat
        /// as nothing to apply.
        /// </summary>
        private List<bool> GetNewCellStatus(List<bool> schCellStatus, List<bool> classCellStatus)
        {
            List<bool> statusList = new List<bool>();
            if (schCellStatus != null && classCellStatus != null
                && schCellStatus.Count > 0 && classCellStatus.Count > 0 && schCellStatus.Count == classCellStatus.Count)
            {
                int nCount = schCellStatus.Count;
                for (int i = 0; i < nCount; i++)
                {
                    bool bTemp1 = schCellStatus[i];
                    bool bTemp2 = classCellStatus[i];

                    statusList.Add(bTemp1 | bTemp2);
                }
            }
            return statusList;
        }

        /// <summary>
        /// Adds a plain checkbox column that is never shown in the grid; it exists only to carry a
        /// header in a cached scheme. Its Tag stays empty until CheckColumnTags fills it from the
        /// header when OK is pressed. Index -1 means nothing is inserted.
        /// </summary>
        private void InsertTempColumn(int index, string columnName, Collection<DataGridViewCheckBoxColumn> columns)
        {
            if (string.IsNullOrEmpty(columnName) || index == -1)
                return;

            DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();

            column.HeaderText = columnName;
            columns.Insert(index, column);
        }

        /// <summary>
        /// Like the grid version of RemoveColumn but works on a cached scheme's column list. It
        /// removes only the first match, ignoring case, and returns its former index or -1.
        /// </summary>
        private int RemoveColumn(string columnName, Collection<DataGridViewCheckBoxColumn> columns)
        {
            if (columns == null || columns.Count <= 0)
                return -1;

            int indexRemoved = -1;
            foreach (DataGridViewCheckBoxColumn column in columns)
            {
                if (String.Compare(column.HeaderText, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    indexRemoved = columns.IndexOf(column);
                    columns.Remove(column);
                    break;
                }
            }
            return indexRemoved;
        }

        /// <summary>
        /// Returns the first scheme whose group name matches, ignoring case, or null. A null
        /// collection would throw in the foreach, so callers check it first.
        /// </summary>
        private ColumnSchemeData GetSchemeDataFromGroupName(string groupName, Collection<ColumnSchemeData> datas)
        {
            foreach (ColumnSchemeData data in datas)
            {
                if (String.Compare(data.GroupName, groupName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Both dictionaries are rebuilt on every Initialize from the current localized strings. No
        /// display name is mapped to Instruments, so AddBOMRows skips that group when it builds
        /// rows from m_BOMRowInfo.
        /// </summary>
        private void SetUpRowNameMappings()
        {
            m_rowGroupNameMapping = new Dictionary<string, string>();
            m_rowGroupNameMapping.Add("ShowColumn", LocalResources.IDS_ISO_TABLE_ROW_SHOWCOLUMN);
            m_rowGroupNameMapping.Add("PIPE", LocalResources.IDS_ISO_TABLE_ROW_PIPE);
            m_rowGroupNameMapping.Add("FITTINGS", LocalResources.IDS_ISO_TABLE_ROW_FITTINGS);
            m_rowGroupNameMapping.Add("FLANGES", LocalResources.IDS_ISO_TABLE_ROW_FLANGES);
            m_rowGroupNameMapping.Add("VALVES", LocalResources.IDS_ISO_TABLE_ROW_VALVES);
            m_rowGroupNameMapping.Add("OLETS", LocalResources.IDS_ISO_TABLE_ROW_OLETS);
            m_rowGroupNameMapping.Add("FASTENERS", LocalResources.IDS_ISO_TABLE_ROW_FASTENERS);
            m_rowGroupNameMapping.Add("PIPE SUPPORTS", LocalResources.IDS_ISO_TABLE_ROW_PIPESUPPORTS);

            m_rowDisplayNameMapping = new Dictionary<string, string>();
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_SHOWCOLUMN, "ShowColumn");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_PIPE, "PIPE");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_FITTINGS, "FITTINGS");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_FLANGES, "FLANGES");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_VALVES, "VALVES");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_OLETS, "OLETS");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_FASTENERS, "FASTENERS");
            m_rowDisplayNameMapping.Add(LocalResources.IDS_ISO_TABLE_ROW_PIPESUPPORTS, "PIPE SUPPORTS");
        }

        /// <summary>
        /// Returns the first row entry whose group name matches, ignoring case. A null name matches
        /// no entry that has a group name.
        /// </summary>
        private RowInfo FindRowInfoFromName(string name)
        {
            if (m_BOMRowInfo == null || m_BOMRowInfo.Count <= 0)
                return null;

            foreach (RowInfo info in m_BOMRowInfo)
            {
                if (String.Compare(info.GroupName, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return info;
            }

            return null;
        }

        /// <summary>
        /// Maps the sort combo index to the sort string held by the settings interactor: 0 gives
        /// size ascending and 1 gives description ascending. Any other index gives an empty string,
        /// which is still passed to SetBOMSortBy.
        /// </summary>
        private string GetSortBOMByString(int index)
        {
            string value = String.Empty;
            switch (index)
            {
                case 0:
                    value = PnPIsoSettingsAccess.IsoSettingsInteractor.SortSizeAsc;
                    break;
                case 1:
                    value = PnPIsoSettingsAccess.IsoSettingsInteractor.SortDescAsc;
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Replaces the BOM attribute list in the style's ATR file. It clears the list, adds three
        /// fixed EngineeringItems attributes, appends the collected class.property tags, and saves.
        /// If the ATR manager cannot be created, the file is left untouched.
        /// </summary>
        private void WriteBOMAttributesToAtrFile()
        {
            AddToBOMATRList();

            string strAtrPath = String.Empty;
            strAtrPath = PnPIsoFilePathsManager.GetATRFilePath(m_strIsoType, true);
            PnPIsoATRSettingsManager mgr = null;
            try
            {
                mgr = new PnPIsoATRSettingsManager(strAtrPath, m_strIsoType);
            }
            catch
            {
            }
            if (null == mgr)
                return;

            System.Collections.ArrayList attrsList = mgr.BomAttributesTable;
            if (attrsList == null)
            {
                attrsList = new System.Collections.ArrayList();
            }
            else if (attrsList.Count > 0)
            {
                attrsList.Clear();
            }

            attrsList.Add("EngineeringItems.Schedule");
            attrsList.Add("EngineeringItems.PressureClass");
            attrsList.Add("EngineeringItems.Material");
            if (m_BOMAttributes.Count > 0)
            {
                foreach (string s in m_BOMAttributes)
                {
                    attrsList.Add(s);
                }
            }
            mgr.SaveAllChanges();
        }

        private void AddToBOMATRList()
        {
            // The column collections are reset to defaults on purpose. GetUserAddedBOMColumns
            // counts as user-added any cached column whose header is not in m_BOMColumns, so
            // comparing against the defaults picks up every extra column in all three templates,
            // not just those in the grid.
            GetDefaultColumns();
            if (m_BOMAttributes.Count > 0)
            {
                m_BOMAttributes.Clear();
            }
            StringCollection simpleCol = GetBOMAtrList(Autodesk.ProcessPower.Iso.Data.LayoutOption.Simple);
            StringCollection semiComplexCol = GetBOMAtrList(Autodesk.ProcessPower.Iso.Data.LayoutOption.SemiComplex);
            StringCollection complexCol = GetBOMAtrList(Autodesk.ProcessPower.Iso.Data.LayoutOption.Complex);
            
            // Extra columns of the cut piece, weld and spool tables come from the stored column
            // mappings rather than from the caches, so they reflect what was last written to the
            // config.
            StringCollection userAddedCutPieceColumnCol = PnPIsoSettingsAccess.IsoSettingsInteractor.GetUserAddedNewColumnsFromColumnMappings(TableType.CutPiece);
            StringCollection userAddedWeldColumnCol = PnPIsoSettingsAccess.IsoSettingsInteractor.GetUserAddedNewColumnsFromColumnMappings(TableType.Weld);
            StringCollection userAddedSpoolColumnCol = PnPIsoSettingsAccess.IsoSettingsInteractor.GetUserAddedNewColumnsFromColumnMappings(TableType.Spool);
            AddToBOMATRList(simpleCol);
            AddToBOMATRList(semiComplexCol);
            AddToBOMATRList(complexCol);
            AddToBOMATRList(userAddedCutPieceColumnCol);
            AddToBOMATRList(userAddedWeldColumnCol);
            AddToBOMATRList(userAddedSpoolColumnCol);
        }

        /// <summary>
        /// Adds each non-empty tag once. StringCollection.Contains compares with ordinal,
        /// case-sensitive equality, so tags that differ only in case are both kept.
        /// </summary>
        private void AddToBOMATRList(StringCollection atrs)
        {
            if (atrs == null || atrs.Count <= 0)
                return;
            foreach (string atr in atrs)
            {
                if(!(String.IsNullOrEmpty(atr) || m_BOMAttributes.Contains(atr)))
                {
                    m_BOMAttributes.Add(atr);
                }
            }
        }

        /// <summary>
        /// In the ISO .atr file, only different properties can be written into the file. And previously the whole user added columns were written, which made the .atr file filled with many same properties. 
        /// Currently implemented to only write BOM columns into the .atr file. The columns in BOM and Cut Piece should not be filtered, because the .cfg file and .atr file only care about BOM schemes.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        private StringCollection GetBOMAtrList(LayoutOption option)
        {
            List<DataGridViewCheckBoxColumn> columns = this.GetUserAddedBOMColumns(option);
            if (columns == null || columns.Count <= 0)
                return null;
            StringCollection retVal = new StringCollection();
            string tag = string.Empty;
            foreach (DataGridViewCheckBoxColumn col in columns)
            {
                tag = col.Tag as string;
                // Only tags in class.property form are kept. Built-in columns get tags without a
                // dot from AddPropertyNameInTag, so they never reach the ATR list.
                if(!String.IsNullOrEmpty(tag) && tag.Contains("."))
                {
                    retVal.Add(tag);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same filter as GetBOMAtrList, but over the user-added columns of a cut piece, weld or
        /// spool scheme.
        /// </summary>
        private StringCollection GetAtrList( TableType type)
        {
            List<DataGridViewCheckBoxColumn> columns = this.GetUserAddedTableColumns(type);
            if (columns == null || columns.Count <= 0)
                return null;
            StringCollection retVal = new StringCollection();
            string tag = string.Empty;
            foreach (DataGridViewCheckBoxColumn col in columns)
            {
                tag = col.Tag as string;
                if (!String.IsNullOrEmpty(tag) && tag.Contains("."))
                {
                    retVal.Add(tag);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the non-empty BOM attributes currently in the style's ATR file. It returns null
        /// when the manager cannot be created or the list is missing or empty.
        /// </summary>
        private StringCollection GetUserAddedBOMAtrsFromAtrFile()
        {
            string strAtrPath = String.Empty;
            strAtrPath = PnPIsoFilePathsManager.GetATRFilePath(m_strIsoType, true);
            PnPIsoATRSettingsManager mgr = null;
            try
            {
                mgr = new PnPIsoATRSettingsManager(strAtrPath, m_strIsoType);
            }
            catch { }
            if (null == mgr)
                return null;
            System.Collections.ArrayList atrList = mgr.BomAttributesTable;
            if (atrList == null || atrList.Count <= 0)
                return null;
            StringCollection strCol = new StringCollection();
            foreach (string atr in atrList)
            {
                if (!String.IsNullOrEmpty(atr))
                {
                    strCol.Add(atr);
                }
            }
            return strCol;
        }

        /// <summary>
        /// Gathers the cached columns of one BOM template whose headers are not among m_BOMColumns.
        /// Each header is listed once, ignoring case, even if several groups use it. The result is
        /// null, not empty, when nothing qualifies or the option is not a BOM template.
        /// </summary>
        private List<DataGridViewCheckBoxColumn> GetUserAddedBOMColumns(LayoutOption option)
        {
            List<DataGridViewCheckBoxColumn> retColumns = null;
            Collection<ColumnSchemeData> datas = null;
            switch (option)
            {
                case LayoutOption.Simple:
                    datas = m_simpleBOMDatas;
                    break;
                case LayoutOption.SemiComplex:
                    datas = m_semiComplexBOMDatas;
                    break;
                case LayoutOption.Complex:
                    datas = m_complexBOMDatas;
                    break;
                default:
                    break;
            }
            if (datas != null && datas.Count > 0)
            {
                foreach (ColumnSchemeData data in datas)
                {
                    Collection<DataGridViewCheckBoxColumn> columns = data.Columns;
                    if (columns != null && columns.Count > 0)
                    {
                        string colName = string.Empty;
                        foreach (DataGridViewCheckBoxColumn column in columns)
                        {
                            colName = column.HeaderText;

                            bool bExist = false;
                            foreach (DataGridViewDisableCheckBoxColumn uiColumn in m_BOMColumns)
                            {
                                if (String.Compare(uiColumn.HeaderText, colName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    bExist = true;
                                    break;
                                }
                            }
                            if (!bExist)
                            {
                                if (retColumns == null)
                                    retColumns = new List<DataGridViewCheckBoxColumn>();

                                if (!DoesBOMColumnAlreadyExist(column, retColumns))
                                {
                                    retColumns.Add(column);
                                }
                            }
                        }
                    }
                }
            }
            return retColumns;
        }

        /// <summary>
        /// Same as GetUserAddedBOMColumns for cut piece, weld and spool, comparing against that
        /// type's own column collection. Any other type gives null.
        /// </summary>
        private List<DataGridViewCheckBoxColumn> GetUserAddedTableColumns(TableType type)
        {
            List<DataGridViewCheckBoxColumn> retColumns = null;
            Collection<ColumnSchemeData> datas = null;
            switch (type)
            {
                case TableType.CutPiece:
                    datas = m_cutPieceDatas;
                    break;
                case TableType.Weld:
                    datas = m_weldDatas;
                    break;
                case TableType.Spool:
                    datas = m_spoolDatas;
                    break;
                default:
                    break;
            }
            if (datas != null && datas.Count > 0)
            {
                Collection<DataGridViewDisableCheckBoxColumn> dialogColumns = GetColumnsFromType(type);
                foreach (ColumnSchemeData data in datas)
                {
                    Collection<DataGridViewCheckBoxColumn> columns = data.Columns;
                    if (columns != null && columns.Count > 0)
                    {
                        string colName = string.Empty;
                        foreach (DataGridViewCheckBoxColumn column in columns)
                        {
                            colName = column.HeaderText;

                            bool bExist = false;
                            foreach (DataGridViewDisableCheckBoxColumn uiColumn in dialogColumns)
                            {
                                if (String.Compare(uiColumn.HeaderText, colName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    bExist = true;
                                    break;
                                }
                            }
                            if (!bExist)
                            {
                                if (retColumns == null)
                                    retColumns = new List<DataGridViewCheckBoxColumn>();

                                if (!DoesBOMColumnAlreadyExist(column, retColumns))
                                {
                                    retColumns.Add(column);
                                }
                            }
                        }
                    }
                }
            }
            return retColumns;
        }

        /// <summary>
        /// Re-creates every stored extra column for all four table types so that the grid and the
        /// column collections can show them before checks are applied.
        /// </summary>
        private void UpdateUserAddedColumns()
        {
            UpdateUserAddedColumns(TableType.BOM);
            UpdateUserAddedColumns(TableType.CutPiece);
            UpdateUserAddedColumns(TableType.Weld);
            UpdateUserAddedColumns(TableType.Spool);
        }

        private void UpdateUserAddedColumns(TableType type)
        {
            StringCollection columnMappings = PnPIsoSettingsAccess.IsoSettingsInteractor.GetUserAddedNewColumnsFromColumnMappings(type);
            if(columnMappings == null || columnMappings.Count <= 0)
                return;

            Collection<DataGridViewDisableCheckBoxColumn> columns = GetColumnsFromType(type);

            string className = string.Empty;
            string propertyName = string.Empty;
            int index;
            foreach (string columnMapping in columnMappings)
            {
                // Each mapping is split at its first dot into class and property, so "A.B.C" gives
                // class "A" and property "B.C". Mappings without a dot are skipped.
                if (!String.IsNullOrEmpty(columnMapping) && columnMapping.Contains("."))
                {
                    index = columnMapping.IndexOf(".", StringComparison.Ordinal);
                    className = columnMapping.Remove(index);
                    propertyName = columnMapping.Substring(index + 1);
                    // BOM columns go through the two-argument AddNewColumn, which adds them to the
                    // grid showing the BOM table at start-up. The other types only receive them in
                    // their column collections, which ConstructColumns shows later.
                    if (type == TableType.BOM)
                    {
                        AddNewColumn(propertyName, className);
                    }
                    else
                    {
                        AddNewColumn(propertyName, className, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the column collection field for a table type, or null for any other value.
        /// </summary>
        private Collection<DataGridViewDisableCheckBoxColumn> GetColumnsFromType(TableType type)
        {
            Collection<DataGridViewDisableCheckBoxColumn> columns = null;
            switch (type)
            {
                case TableType.BOM:
                    columns = m_BOMColumns;
                    break;
                case TableType.CutPiece:
                    columns = m_CutPieceColumns;
                    break;
                case TableType.Weld:
                    columns = m_WeldColumns;
                    break;
                case TableType.Spool:
                    columns = m_SpoolColumns;
                    break;
                default:
                    break;
            }
            return columns;
        }

        /// <summary>
        /// Reports whether the list already holds a column with the same header, ignoring case. A
        /// null or empty list never does.
        /// </summary>
        private bool DoesBOMColumnAlreadyExist(DataGridViewCheckBoxColumn newColumn, List<DataGridViewCheckBoxColumn> columns)
        {
            if (columns == null || columns.Count <= 0)
                return false;
            foreach (DataGridViewCheckBoxColumn column in columns)
            {
                if (String.Compare(newColumn.HeaderText, column.HeaderText, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the property picker for the given table index. Cut piece and spool pickers are
        /// built around one class name, the weld picker around four weld classes, and BOM or any
        /// unknown index uses the general form.
        /// </summary>
        private SelectClassPropertyDlg GetSelectClassDialog(int selectIndex)
        {
            SelectClassPropertyDlg dlg = null;
            switch (selectIndex)
            {
                case (int)TableType.BOM:

                    dlg = new SelectClassPropertyDlg(false);
                    break;

                case (int)TableType.CutPiece:
                    dlg = new SelectClassPropertyDlg("Pipe", false, true);
                    break;

                case (int)TableType.Weld:
                    dlg = new SelectClassPropertyDlg(
                        new StringCollection { "Buttweld", "Socketweld", "FusionWeld", "TapWeld" }, false);
                    break;

                case (int)TableType.Spool:
                    dlg = new SelectClassPropertyDlg("P3dLineGroup", false, true);
                    break;

                default:

                    dlg = new SelectClassPropertyDlg(false);
                    break;
            }
            return dlg;
        }

        /// <summary>
        /// Shows the template, SCH and instrument controls only for the BOM table, then rebuilds
        /// the grid columns. BOM gets its group rows and template enabled states. Cut piece, weld
        /// and spool get a single ShowColumn row. An unknown index leaves the grid as it is.
        /// </summary>
        private void UpdateViewWhenTableTypeChanged(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case (int)TableType.BOM:

                    this.m_labelBOMTemplate.Visible = true;
                    this.m_BOMTemplateCombo.Visible = true;
                    this.m_checkboxSCH.Visible = true;
                    this.m_instrumentBomCheckbox.Visible = true;
                    // ConstructColumns clears the grid, rows included, so the row method that
                    // follows re-adds the cached row objects for this type or creates them the
                    // first time.
                    ConstructColumns(m_BOMColumns);
                    AddBOMRows();
                    UpdateViewWhenBOMTemplateChanged(m_BOMTemplateCombo.SelectedIndex);
                    break;

                case (int)TableType.CutPiece:

                    this.m_labelBOMTemplate.Visible = false;
                    this.m_BOMTemplateCombo.Visible = false;
                    this.m_checkboxSCH.Visible = false;
                    this.m_instrumentBomCheckbox.Visible = false;
                    ConstructColumns(m_CutPieceColumns);
                    AddOneRow(ref m_CutPieceRows);
                    break;

                case (int)TableType.Weld:

                    this.m_labelBOMTemplate.Visible = false;
                    this.m_BOMTemplateCombo.Visible = false;
                    this.m_checkboxSCH.Visible = false;
                    this.m_instrumentBomCheckbox.Visible = false;
                    ConstructColumns(m_WeldColumns);
                    AddOneRow(ref m_WeldRows);
                    break;

                case (int)TableType.Spool:

                    this.m_labelBOMTemplate.Visible = false;
                    this.m_BOMTemplateCombo.Visible = false;
                    this.m_checkboxSCH.Visible = false;
                    this.m_instrumentBomCheckbox.Visible = false;
                    ConstructColumns(m_SpoolColumns);
                    AddOneRow(ref m_SpoolRows);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only the Complex template lets the user set columns per row group. Simple and
        /// SemiComplex disable every row but ShowColumn. Any other index leaves the rows as they
        /// are.
        /// </summary>
        private void UpdateViewWhenBOMTemplateChanged(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case (int)LayoutOption.Simple:
                    {
                        UpdateRowEnableState(false);
                        break;
                    }

                case (int)LayoutOption.SemiComplex:
                    {
                        UpdateRowEnableState(false);
                        break;
                    }

                case (int)LayoutOption.Complex:
                    {
                        UpdateRowEnableState(true);
                        break;
                    }

                default:

                    break;
            }
        }

        /// <summary>
        /// Empties the grid's columns and rows. The column and row objects survive in the per-type
        /// collections, which is how switching back restores them.
        /// </summary>
        private void ClearDataGridView()
        {
            if (null == this.m_tableLayoutView)
                return;

            if (null != this.m_tableLayoutView.Columns && this.m_tableLayoutView.Columns.Count > 0)
            {
                this.m_tableLayoutView.Columns.Clear();
            }
            if (null != this.m_tableLayoutView.Rows && this.m_tableLayoutView.Rows.Count > 0)
            {
                this.m_tableLayoutView.Rows.Clear();
            }
        }

        /// <summary>
        /// Creates new default column objects for every table type. Extra columns held in these
        /// collections are dropped, which UpdateUserAddedColumns or AddToBOMATRList depend on.
        /// </summary>
        private void GetDefaultColumns()
        {
            GetDefaultBOMColumns();
            GetDefaultCutPieceColumns();
            GetDefaultWeldColumns();
            GetDefaultSpoolColumns();
        }

        /// <summary>
        /// The BOM defaults keep SCH and pressure class at indices 3 and 4. These are the two
        /// columns the SCH option merges into one SCHCLASS column at index 3.
        /// </summary>
        private void GetDefaultBOMColumns()
        {
            m_BOMColumns = new Collection<DataGridViewDisableCheckBoxColumn>();

            DataGridViewDisableCheckBoxColumn col0 = new DataGridViewDisableCheckBoxColumn();
            col0.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_ID;
            m_BOMColumns.Add(col0);

            DataGridViewDisableCheckBoxColumn col1 = new DataGridViewDisableCheckBoxColumn();
            col1.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY;
            m_BOMColumns.Add(col1);

            DataGridViewDisableCheckBoxColumn col2 = new DataGridViewDisableCheckBoxColumn();
            col2.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_SIZE;
            m_BOMColumns.Add(col2);

            DataGridViewDisableCheckBoxColumn col3 = new DataGridViewDisableCheckBoxColumn();
            col3.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_SCH;
            m_BOMColumns.Add(col3);

            DataGridViewDisableCheckBoxColumn col4 = new DataGridViewDisableCheckBoxColumn();
            col4.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS;
            m_BOMColumns.Add(col4);

            DataGridViewDisableCheckBoxColumn col5 = new DataGridViewDisableCheckBoxColumn();
            col5.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION;
            m_BOMColumns.Add(col5);

            DataGridViewDisableCheckBoxColumn col6 = new DataGridViewDisableCheckBoxColumn();
            col6.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_MATERIAL;
            m_BOMColumns.Add(col6);
        }

        /// <summary>
        /// Default cut piece columns in order: ID, length, ND and the two end columns.
        /// </summary>
        private void GetDefaultCutPieceColumns()
        {
            m_CutPieceColumns = new Collection<DataGridViewDisableCheckBoxColumn>();

            DataGridViewDisableCheckBoxColumn col0 = new DataGridViewDisableCheckBoxColumn();
            col0.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_ID;
            m_CutPieceColumns.Add(col0);

            DataGridViewDisableCheckBoxColumn col1 = new DataGridViewDisableCheckBoxColumn();
            col1.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_LENGTH;
            m_CutPieceColumns.Add(col1);

            DataGridViewDisableCheckBoxColumn col2 = new DataGridViewDisableCheckBoxColumn();
            col2.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_ND;
            m_CutPieceColumns.Add(col2);

            DataGridViewDisableCheckBoxColumn col3 = new DataGridViewDisableCheckBoxColumn();
            col3.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_END1;
            m_CutPieceColumns.Add(col3);

            DataGridViewDisableCheckBoxColumn col4 = new DataGridViewDisableCheckBoxColumn();
            col4.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_END2;
            m_CutPieceColumns.Add(col4);
        }

        /// <summary>
        /// Default weld columns in order: ID, ND, weld type and category.
        /// </summary>
        private void GetDefaultWeldColumns()
        {
            m_WeldColumns = new Collection<DataGridViewDisableCheckBoxColumn>();

            DataGridViewDisableCheckBoxColumn col0 = new DataGridViewDisableCheckBoxColumn();
            col0.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_ID;
            m_WeldColumns.Add(col0);

            DataGridViewDisableCheckBoxColumn col1 = new DataGridViewDisableCheckBoxColumn();
            col1.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_ND;
            m_WeldColumns.Add(col1);

            DataGridViewDisableCheckBoxColumn col2 = new DataGridViewDisableCheckBoxColumn();
            col2.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_WELDTYPE;
            m_WeldColumns.Add(col2);

            DataGridViewDisableCheckBoxColumn col3 = new DataGridViewDisableCheckBoxColumn();
            col3.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_CATEGORY;
            m_WeldColumns.Add(col3);
        }

        /// <summary>
        /// The spool table starts with the spool name column only.
        /// </summary>
        private void GetDefaultSpoolColumns()
        {
            m_SpoolColumns = new Collection<DataGridViewDisableCheckBoxColumn>();

            DataGridViewDisableCheckBoxColumn col0 = new DataGridViewDisableCheckBoxColumn();
            col0.HeaderText = LocalResources.IDS_ISO_TABLE_COLUMN_SPOOLNAME;
            m_SpoolColumns.Add(col0);
        }

        /// <summary>
        /// For BOM, returns the template name for the current template combo index together with
        /// that template's cache. An index outside 0 to 2 falls back to "Complex". For the other
        /// types the name stays "Simple" and only the cache differs.
        /// </summary>
        private string GetTemplateNameFromSelectedIndex(TableType type, out Collection<ColumnSchemeData> datas)
        {
            string name = "Simple";

            datas = null;
            switch (type)
            {
                case TableType.BOM:
                    name = "Complex";
                    datas = m_complexBOMDatas;
                    switch (m_BOMTemplateCombo.SelectedIndex)
                    {
                        case 0:
                            name = "Simple";
                            datas = m_simpleBOMDatas;
                            break;
                        case 1:
                            name = "SemiComplex";
                            datas = m_semiComplexBOMDatas;
                            break;
                        case 2:
                            name = "Complex";
                            datas = m_complexBOMDatas;
                            break;
                        default:
                            break;
                    }
                    break;

                case TableType.CutPiece:
                    datas = m_cutPieceDatas;
                    break;

                case TableType.Weld:
                    datas = m_weldDatas;
                    break;

                case TableType.Spool:
                    datas = m_spoolDatas;
                    break;

                default:
                    break;
            }
            return name;
        }

        /// <summary>
        /// Reverse of the name mapping, ignoring case. An empty or unknown name gives 1, the same
        /// SemiComplex default that Initialize uses.
        /// </summary>
        private int GetTemplateIndexFromName(string name)
        {
            int index = 1;
            if (String.Compare(name, "Simple", StringComparison.OrdinalIgnoreCase) == 0)
            {
                index = 0;
            }
            else if(String.Compare(name, "SemiComplex", StringComparison.OrdinalIgnoreCase) == 0)
            {
                index = 1;
            }
            else if (String.Compare(name, "Complex", StringComparison.OrdinalIgnoreCase) == 0)
            {
                index = 2;
            }
            return index;
        }

        /// <summary>
        /// Gets the config ready to be saved. It caches the grid so the visible table is included,
        /// writes the columns of all six schemes, and records the current BOM template with its
        /// column mappings. It then writes mappings only for the non-BOM tables whose rows were
        /// ever built, followed by the fabrication/erection choice, the instrument group, sort
        /// order and row order.
        /// </summary>
        private void ModifyConfigDef()
        {
            CacheDatas();
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.BOM, LayoutOption.Simple,
                m_simpleBOMDatas, m_simpleBOMColumnInfos);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.BOM, LayoutOption.SemiComplex,
                m_semiComplexBOMDatas, m_semiComplexBOMColumnInfos);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.BOM, LayoutOption.Complex,
                m_complexBOMDatas, m_complexColumnInfos);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.CutPiece, LayoutOption.Simple,
                m_cutPieceDatas, m_cutPieceColumnInfos);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.Weld, LayoutOption.Simple,
                m_weldDatas, m_weldColumnInfos);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteTableColumns(TableType.Spool, LayoutOption.Simple,
                m_spoolDatas, m_spoolColumnInfos);

            Collection<ColumnSchemeData> datas = null;
            string bomTemplateTypeName = GetTemplateNameFromSelectedIndex(TableType.BOM, out datas);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteCurrentBOMTemplateType(bomTemplateTypeName);
            // Columns created from a header alone have no Tag. Tags are filled in before the
            // mappings are written because the mappings are stored by tag.
            CheckColumnTags(datas, TableType.BOM);
            PnPIsoSettingsAccess.IsoSettingsInteractor.WriteColumnMappings(TableType.BOM, datas);
            // The row collection of a non-BOM table exists only once that table has been shown, so
            // tables the user never opened keep their stored mappings.
            if (m_CutPieceRows != null)
            {
                CheckColumnTags(m_cutPieceDatas, TableType.CutPiece);
                PnPIsoSettingsAccess.IsoSettingsInteractor.WriteColumnMappings(TableType.CutPiece, m_cutPieceDatas);
            }
            if (m_WeldRows != null)
            {
                CheckColumnTags(m_weldDatas, TableType.Weld);
                PnPIsoSettingsAccess.IsoSettingsInteractor.WriteColumnMappings(TableType.Weld, m_weldDatas);
            }
            if (m_SpoolRows != null)
            {
                CheckColumnTags(m_spoolDatas, TableType.Spool);
                PnPIsoSettingsAccess.IsoSettingsInteractor.WriteColumnMappings(TableType.Spool, m_spoolDatas);
            }

            // fabric and erec settings
            if (this.m_createFabErecCheckBox.Checked)
            {
                // Combo index 0 puts the fabrication part on top and any other index puts it
                // below; InitilizeBOMSettingsFromConfigFile reverses this by selecting index 1
                // when it is not on top.
                PnPIsoSettingsAccess.IsoSettingsInteractor.UseFabricAndEric = true;

                if (this.m_fabEricCombo.SelectedIndex == 0)
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.IsFacricOnTop = true;
                }
                else
                {
                    PnPIsoSettingsAccess.IsoSettingsInteractor.IsFacricOnTop = false;
                }
            }
            else
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.UseFabricAndEric = false;
            }

            // A checked box adds an instrument list with category and code columns, a row filter,
            // one label and a sort order. An unchecked box removes the instrument group.
            if (m_instrumentBomCheckbox.Checked)
            {
                //create instrument list parameters
                IsoGeneralDataListConfig instrumentBomList = new IsoGeneralDataListConfig();
                instrumentBomList.Name = Instrument.ToUpper();

                instrumentBomList.Columns.Add(new IsoDataColumn() { Name = "Category" });
                instrumentBomList.Columns.Add(new IsoDataColumn() { Name = "Code" });
                instrumentBomList.ColumnsSpecified = true;

                instrumentBomList.RowFilter = new RowFilter()
                {
                    Filter = "Instrument"
                };

                instrumentBomList.Labels = new System.Collections.ObjectModel.Collection<IsoLabel>()
                {
                    new IsoLabel()
                    {
                        Name = Instrument,
                    }
                };
                instrumentBomList.LabelsSpecified = true;

                instrumentBomList.Sort = new IsoDataSort(@"Type ASC,ConnectionSize ASC");
                instrumentBomList.SortSpecified = true;

                PnPIsoSettingsAccess.IsoSettingsInteractor.AddInstrumentGroup(instrumentBomList);
            }
            else
            {
                PnPIsoSettingsAccess.IsoSettingsInteractor.RemoveInstrumentGroup();
            }

            string val = GetSortBOMByString(m_BOMSortOrderCombo.SelectedIndex);
            PnPIsoSettingsAccess.IsoSettingsInteractor.SetBOMSortBy(val);

            PnPIsoSettingsAccess.IsoSettingsInteractor.SetBOMRowInfos(m_BOMRowInfo);
        }

        /// <summary>
        /// Gives every cached column with a null or empty Tag a tag taken from its header; columns
        /// that already have a tag, such as user-added class.property columns, are left as they
        /// are.
        /// </summary>
        private void CheckColumnTags(Collection<ColumnSchemeData> datas, TableType type)
        {
            if (datas == null || datas.Count <= 0)
                return;

            foreach (ColumnSchemeData data in datas)
            {
                Collection<DataGridViewCheckBoxColumn> columns = data.Columns;
                if (columns != null && columns.Count > 0)
                {
                    foreach (DataGridViewCheckBoxColumn column in columns)
                    {
                        string tag = column.Tag as string;
                        if (tag == null || String.IsNullOrEmpty(tag))
                        {
                            AddPropertyNameInTag(column, type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the settings tab into the client and iso settings. When a separate-line option is
        /// off, only its on/off flag is written and the stored format and description stay as they
        /// were. An LDS path is stored only if it passes validation, otherwise the earlier path
        /// remains; turning custom LDS off clears the path.
        /// </summary>
        private void ModifyClientSettings()
        {
            ClientIsoSettingsInteractor clientSettingsInteractor = PnPIsoSettingsAccess.ClientIsoSettingsInteractor;
            if (m_CutbackCheckBox.Checked)
            {
                DescriptionFormat index = DescriptionFormat.Unknown;
                try
                {
                    index = (DescriptionFormat)(m_cutbackCombo.SelectedIndex);
                }
                catch
                {
                }
                string desc = m_cutBackTextBox.Text;

                clientSettingsInteractor.CutbackElbowSeparateLine = true;
                clientSettingsInteractor.CutbackElbowFormat = index;
                clientSettingsInteractor.CutbackElbowDescription = desc;
            }
            else
            {
                clientSettingsInteractor.CutbackElbowSeparateLine = false;
            }

            PnPIsoSettingsAccess.IsoSettingsInteractor.FixedLengthPipeShowLength = (m_FLPDisplayCombo.SelectedIndex == 1 ? true : false);
            if (m_SeparateCustomFLPCheckBox.Checked)
            {
                DescriptionFormat index = DescriptionFormat.Unknown;
                try
                {
                    index = (DescriptionFormat)(m_SeparateCustomFLPFormatCombo.SelectedIndex);
                }
                catch
                {
                }
                string desc = m_CustomFLPDescriptionTextBox.Text;

                clientSettingsInteractor.FixedLengthPipeSeparateLineForCustomPipe = true;
                clientSettingsInteractor.FixedLengthPipeFormatForCustomPipe = index;
                clientSettingsInteractor.FixedLengthPipeDescriptionForCustomPipe = desc;
            }
            else
            {
                clientSettingsInteractor.FixedLengthPipeSeparateLineForCustomPipe = false;
            }

            if (m_customCheckBox.Checked)
            {
                clientSettingsInteractor.UseLDSFile = true;
                string path = m_selectIdsfileTextBox.Text;
                if (ValidateLDSFileText(path))
                {
                    clientSettingsInteractor.LDSFilePath = path;
                }
            }
            else
            {
                clientSettingsInteractor.UseLDSFile = false;
                clientSettingsInteractor.LDSFilePath = null;
            }

            clientSettingsInteractor.UseSingeSCHColumn = this.m_checkboxSCH.Checked;

            clientSettingsInteractor.BOMDescriptionType = GetBOMLDType();
        }

        /// <summary>
        /// Turns the current grid back into scheme data, one entry per row that has at least one
        /// checked cell. The checked columns are sorted by DisplayIndex so the user's drag order is
        /// kept. A row with no checks is left out, and the result is null when no cell is checked
        /// anywhere.
        /// </summary>
        private Collection<ColumnSchemeData> GetDatas()
        {
            Collection<DataGridViewDisableCheckBoxColumn> currentCols = GetCurrentCachedColumns();
            if (currentCols == null || currentCols.Count <= 0)
                return null;

            Collection<DataGridViewRow> currentRows = GetCurrentCachedRows();
            if (currentRows == null || currentRows.Count <= 0)
                return null;

            Collection<ColumnSchemeData> retDatas = null;

            ColumnSchemeData data = null;
            string currentRowName = String.Empty;
            Collection<DataGridViewCheckBoxColumn> checkedColumns = null;

            foreach (DataGridViewRow dataGridViewRow in currentRows)
            {
                // A row's position in the cached row collection gives its group name. For BOM that
                // is the same position as in m_BOMRowInfo, and for one-row tables it is 0, which
                // means ShowColumn.
                int index = currentRows.IndexOf(dataGridViewRow);
                currentRowName = GetGroupNameFromIndex(index);

                DataGridViewCellCollection cells = dataGridViewRow.Cells;
                if (cells != null && cells.Count > 0)
                {
                    checkedColumns = new Collection<DataGridViewCheckBoxColumn>();

                    foreach (DataGridViewCell cell in cells)
                    {
                        bool bValue = false;
                        try
                        {
                            if (cell.Value != null)
                            {
                                bValue = (bool)(cell.Value);
                            }
                        }
                        catch
                        {
                        }

                        if (bValue)
                        {
                            // Indexing the snapshot by the cell's ColumnIndex works because
                            // GetCurrentCachedColumns lists the grid columns in collection order,
                            // which is the order ColumnIndex counts in.
                            DataGridViewCheckBoxColumn column = currentCols[cell.ColumnIndex];
                            if (null != column)
                            {
                                if (String.Compare(column.HeaderText, LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // The description column's tag is set here whenever it is
                                    // checked. Checked built-in columns with no tag get theirs
                                    // later, from CheckColumnTags.
                                    column.Tag = "Description";
                                }

                                checkedColumns.Add(column);
                            }
                        }
                    }
                    if (checkedColumns != null && checkedColumns.Count > 0)
                    {
                        UpdateColumnSequence(checkedColumns);
                        data = new ColumnSchemeData();
                        data.GroupName = currentRowName;
                        data.Columns = checkedColumns;
                        if (retDatas == null)
                            retDatas = new Collection<ColumnSchemeData>();
                        retDatas.Add(data);
                    }
                }
            }
            return retDatas;
        }

        /// <summary>
        /// Maps a built-in column header to its property name. The ID header depends on the table:
        /// part, cut piece or weld number, and an empty tag for spool. ND and SIZE both map to
        /// "Size". Any header not listed gets an empty tag.
        /// </summary>
        private void AddPropertyNameInTag(DataGridViewCheckBoxColumn column, TableType type)
        {
            string tagVal = string.Empty;
            string headerName = column.HeaderText;
            if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_ID, StringComparison.OrdinalIgnoreCase) == 0)
            {
                switch (type)
                {
                    case TableType.BOM:
                        tagVal = "PartNumber";
                        break;
                    case TableType.CutPiece:
                        tagVal = "CutPieceNumber";
                        break;
                    case TableType.Weld:
                        tagVal = "WeldNumber";
                        break;
                    case TableType.Spool:
                        break;
                    default:
                        break;
                }
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Quantity";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_ND, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Size";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_SIZE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Size";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_LENGTH, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Length";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_SCH, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = Schedule;
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = PressureClass;
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "SCHClass";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Description";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_CATEGORY, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Category";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_WELDTYPE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Type";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_END1, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "End1";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_END2, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "End2";
            }
            else if (String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_SPOOLNAME, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "SpoolNumber";
            }
            else if(String.Compare(headerName, LocalResources.IDS_ISO_TABLE_COLUMN_MATERIAL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                tagVal = "Material";
            }
            column.Tag = tagVal;
        }

        /// <summary>
        /// Stores the grid's scheme data into the cache of the table and template named by the
        /// current indices, which must still describe the grid. When no cell is checked, GetDatas
        /// returns null and the stored cache is not replaced.
        /// </summary>
        private void CacheDatas()
        {
            Collection<ColumnSchemeData> datas = GetDatas();
            if (datas == null || datas.Count <= 0)
                return;

            TableType type = GetTableTypeFromSelectedIndex(m_currentTypeIndex);
            LayoutOption option = GetTableLayoutOption(type, m_currentTemplateIndex);

            switch (type)
            {
                case TableType.BOM:

                    switch (option)
                    {
                        case LayoutOption.Simple:
                            m_simpleBOMDatas = datas;
                            break;

                        case LayoutOption.SemiComplex:
                            m_semiComplexBOMDatas = datas;
                            break;

                        case LayoutOption.Complex:
                            m_complexBOMDatas = datas;
                            break;

                        default:
                            break;
                    }
                    break;

                case TableType.CutPiece:
                    m_cutPieceDatas = datas;
                    break;

                case TableType.Weld:
                    m_weldDatas = datas;
                    break;

                case TableType.Spool:
                    m_spoolDatas = datas;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the cache for the table and template named by the current indices, chosen the
        /// same way CacheDatas chooses where to store.
        /// </summary>
        private Collection<ColumnSchemeData> GetCachedDatas()
        {
            Collection<ColumnSchemeData> retDatas = null;

            TableType type = GetTableTypeFromSelectedIndex(m_currentTypeIndex);
            LayoutOption option = GetTableLayoutOption(type, m_currentTemplateIndex);

            switch (type)
            {
                case TableType.BOM:

                    switch (option)
                    {
                        case LayoutOption.Simple:
                            retDatas = m_simpleBOMDatas;
                            break;

                        case LayoutOption.SemiComplex:
                            retDatas = m_semiComplexBOMDatas;
                            break;

                        case LayoutOption.Complex:
                            retDatas = m_complexBOMDatas;
                            break;

                        default:
                            break;
                    }
                    break;

                case TableType.CutPiece:
                    retDatas = m_cutPieceDatas;
                    break;

                case TableType.Weld:
                    retDatas = m_weldDatas;
                    break;

                case TableType.Spool:
                    retDatas = m_spoolDatas;
                    break;

                default:
                    break;
            }
            return retDatas;
        }

        /// <summary>
        /// Replaces all six caches and their column info lists with the stored ones. Stored row
        /// entries have their DisplayIndex raised by one so they follow ShowColumn. Example: stored
        /// PIPE 0 and FITTINGS 1 become 1 and 2, after ShowColumn 0.
        /// </summary>
        private void InitializeCacheDataFromConfigFile()
        {
            m_simpleBOMDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.BOM, LayoutOption.Simple, out m_simpleBOMColumnInfos);
            m_semiComplexBOMDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.BOM, LayoutOption.SemiComplex, out m_semiComplexBOMColumnInfos);
            m_complexBOMDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.BOM, LayoutOption.Complex, out m_complexColumnInfos);
            m_cutPieceDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.CutPiece, LayoutOption.Simple, out m_cutPieceColumnInfos);
            m_weldDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.Weld, LayoutOption.Simple, out m_weldColumnInfos);
            m_spoolDatas = PnPIsoSettingsAccess.IsoSettingsInteractor.ReadTableColumns(TableType.Spool, LayoutOption.Simple, out m_spoolColumnInfos);

            List<RowInfo> infos = PnPIsoSettingsAccess.IsoSettingsInteractor.GetBOMRowInfos();
            if (infos != null && infos.Count > 0)
            {
                foreach (RowInfo info in infos)
                {
                    info.DisplayIndex += 1;
                    m_BOMRowInfo.Add(info);
                }
            }

            m_currentTemplateIndex = GetTemplateIndexFromName(PnPIsoSettingsAccess.IsoSettingsInteractor.GetCurrentBOMTemplateType());
        }

        /// <summary>
        /// Restores the fabrication/erection controls and the sort combo. An empty stored sort type
        /// returns early and leaves index 0. Any sort string containing the description-ascending
        /// key selects index 1.
        /// </summary>
        private void InitilizeBOMSettingsFromConfigFile()
        {
            if (PnPIsoSettingsAccess.IsoSettingsInteractor.UseFabricAndEric)
            {
                this.m_createFabErecCheckBox.Checked = true;
                this.m_fabEricCombo.Enabled = true;

                if (!PnPIsoSettingsAccess.IsoSettingsInteractor.IsFacricOnTop)
                {
                    this.m_fabEricCombo.SelectedIndex = 1;
                }
            }

            string sortType = PnPIsoSettingsAccess.IsoSettingsInteractor.GetBOMSortType();
            if (String.IsNullOrEmpty(sortType))
                return;

            if (sortType.Contains(PnPIsoSettingsAccess.IsoSettingsInteractor.SortDescAsc))
            {
                m_BOMSortOrderCombo.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Resets every cell to unchecked and then checks the columns each cached group lists in
        /// that group's row, so cells of the previous template or type do not stay checked.
        /// </summary>
        private void UpdateCheckStateFromCacheDatas()
        {
            SetDefaultCheckStateOfAllCells();

            Collection<ColumnSchemeData> currentCachedDatas = GetCachedDatas();
            if (currentCachedDatas == null || currentCachedDatas.Count <= 0)
                return;

            StringCollection col = new StringCollection();
            foreach (ColumnSchemeData data in currentCachedDatas)
            {
                col = GetColumnNames(data.Columns);
                if (col.Count > 0)
                {
                    UpdateCheckStateOfColumns(data.GroupName, col);
                }
            }
        }

        /// <summary>
        /// Returns the non-empty headers of a cached column list in list order, or null for a null
        /// or empty list.
        /// </summary>
        private StringCollection GetColumnNames(Collection<DataGridViewCheckBoxColumn> columns)
        {
            if (columns == null || columns.Count <= 0)
                return null;

            StringCollection col = new StringCollection();
            string headerTxt = string.Empty;

            foreach (DataGridViewCheckBoxColumn column in columns)
            {
                headerTxt = column.HeaderText;
                if (!String.IsNullOrEmpty(headerTxt))
                {
                    col.Add(headerTxt);
                }
            }
            return col;
        }

        /// <summary>
        /// Writes false into every cell so that a cell is checked afterwards only if the current
        /// cache lists it.
        /// </summary>
        private void SetDefaultCheckStateOfAllCells()
        {
            DataGridViewRowCollection rows = this.m_tableLayoutView.Rows;
            if (rows == null || rows.Count <= 0)
                return;
            foreach (DataGridViewRow row in rows)
            {
                DataGridViewCellCollection cells = row.Cells;
                if (cells != null && cells.Count > 0)
                {
                    foreach (DataGridViewCell cell in cells)
                    {
                        cell.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the cells of the named row for each listed header, ignoring case. Each matched
        /// column's DisplayIndex becomes its position in the list. Example: cached [DESC, ID] puts
        /// DESC first and ID second. DisplayIndex belongs to the column and not the row, so with
        /// several groups the last group processed sets the final order.
        /// </summary>
        private void UpdateCheckStateOfColumns(string rowName, StringCollection columnNames)
        {
            if (columnNames == null || columnNames.Count <= 0)
                return;

            DataGridViewRow row = FindRowFrowName(rowName);
            if (null == row)
                return;

            Collection<DataGridViewDisableCheckBoxColumn> columns = GetCurrentCachedColumns();
            if (columns == null || columns.Count <= 0)
                return;

            DataGridViewCellCollection cells = row.Cells;

            foreach (string headerText in columnNames)
            {
                foreach (DataGridViewDisableCheckBoxColumn column in columns)
                {
                    if (String.Compare(headerText, column.HeaderText, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        try
                        {
                            cells[columns.IndexOf(column)].Value = true;
                            column.DisplayIndex = columnNames.IndexOf(headerText);
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a grid row by group name. The row index is the name's position in m_BOMRowInfo,
        /// and "ShowColumn" gives 0 even when the list has no such entry, as on the one-row tables.
        /// An unknown name or an index past the last row gives null.
        /// </summary>
        private DataGridViewRow FindRowFrowName(string name)
        {
            DataGridViewRowCollection rows = this.m_tableLayoutView.Rows;
            if (rows == null || rows.Count <= 0)
            {
                return null;
            }
            int index = -1;

            if (String.Compare(name, "ShowColumn", StringComparison.OrdinalIgnoreCase) == 0)
                index = 0;

            RowInfo info = FindRowInfoFromName(name);
            if (info != null)
                index = m_BOMRowInfo.IndexOf(info);

            if (index == -1)
                return null;

            if (rows.Count > index)
            {
                return rows[index] as DataGridViewRow;
            }
            return null;
        }

        /// <summary>
        /// Index 0 is always ShowColumn. Other indices read the group name at that position in
        /// m_BOMRowInfo, so the index must be within the list.
        /// </summary>
        private string GetGroupNameFromIndex(int index)
        {
            string groupName = String.Empty;
            if (index == 0)
                return "ShowColumn";

            if (m_BOMRowInfo != null || m_BOMRowInfo.Count > 0)
            {
                groupName = m_BOMRowInfo[index].GroupName;
            }
            return groupName;
        }

        /// <summary>
        /// The table type combo lists the types in TableType order, so its index converts directly.
        /// An unknown index falls back to BOM.
        /// </summary>
        private TableType GetTableTypeFromSelectedIndex(int index)
        {
            TableType type = TableType.BOM;

            switch (index)
            {
                case (int)TableType.BOM:

                    type = TableType.BOM;
                    break;

                case (int)TableType.CutPiece:

                    type = TableType.CutPiece;
                    break;

                case (int)TableType.Weld:

                    type = TableType.Weld;
                    break;
                case (int)TableType.Spool:

                    type = TableType.Spool;
                    break;
                default:
                    break;
            }
            return type;
        }

        /// <summary>
        /// Only the BOM table has templates. Every other type is stored under Simple, matching how
        /// ModifyConfigDef and InitializeCacheDataFromConfigFile pair them.
        /// </summary>
        private LayoutOption GetTableLayoutOption(TableType type, int layoutIndex)
        {
            if (type != TableType.BOM)
                return LayoutOption.Simple;

            LayoutOption option = LayoutOption.Simple;
            switch (layoutIndex)
            {
                case (int)LayoutOption.Simple:

                    option = LayoutOption.Simple;
                    break;

                case (int)LayoutOption.SemiComplex:

                    option = LayoutOption.SemiComplex;
                    break;

                case (int)LayoutOption.Complex:

                    option = LayoutOption.Complex;
                    break;

                default:

                    break;
            }
            return option;
        }

        /// <summary>
        /// Sizes every column to its header. When the grid is at least as wide as the row header
        /// plus all columns, the last column fills the rest. Example: a 600-pixel grid with seven
        /// 60-pixel columns needs 120 + 420 = 540, so the last column is set to Fill.
        /// </summary>
        private void SetAutosizeModeOfColumns()
        {
            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (null != columns && columns.Count > 0)
            {
                SetAutosizeModeToHeaderName(columns);
                if (m_tableLayoutView.Width >= GetSummaryColumnWidth())
                {
                    int count = columns.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (i == count - 1)
                        {
                            columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        }
                        else
                        {
                            columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
                        }
                    }
                }
                else
                {
                    return;
                }
            }
        }

        private void SetAutosizeModeToHeaderName(DataGridViewColumnCollection columns)
        {
            foreach (DataGridViewColumn column in columns)
            {
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            }
        }

        /// <summary>
        /// Builds plain checkbox columns from column mapping headers, replacing everything in the
        /// grid. A null or empty collection leaves the grid unchanged.
        /// </summary>
        private void ConstructColumns(Collection<IsoColumnMapping> columns)
        {
            if (columns == null || columns.Count <= 0)
                return;

            ClearDataGridView();

            foreach (IsoColumnMapping colMap in columns)
            {
                var col = new DataGridViewCheckBoxColumn();
                col.HeaderText = colMap.HeaderName;
                this.m_tableLayoutView.Columns.Add(col);
            }

            SetAutosizeModeOfColumns();
        }

        /// <summary>
        /// Adds the cached column objects themselves, not copies, so columns added later through
        /// the same objects show up in the grid and in the per-type collection alike.
        /// </summary>
        private void ConstructColumns(Collection<DataGridViewDisableCheckBoxColumn> columns)
        {
            if (columns == null || columns.Count <= 0)
                return;

            ClearDataGridView();

            foreach (DataGridViewDisableCheckBoxColumn col in columns)
            {
                this.m_tableLayoutView.Columns.Add(col);
            }

            SetAutosizeModeOfColumns();
        }

        /// <summary>
        /// Fills the BOM grid in one of three ways. If it has neither cached rows nor row info, it
        /// creates the eight default rows and builds m_BOMRowInfo from their headers. If it has row
        /// info but no cached rows, it creates one row per entry that maps to a display name. If
        /// rows were cached before, it re-adds them. Row headers are given 120 pixels, the value
        /// GetSummaryColumnWidth assumes.
        /// </summary>
        private void AddBOMRows()
        {
            DataGridViewRowCollection rows = this.m_tableLayoutView.Rows;
            this.m_tableLayoutView.RowHeadersWidth = 120;

            if (m_BOMRows == null || m_BOMRows.Count <= 0)
            {
                if (m_BOMRowInfo == null || m_BOMRowInfo.Count <= 0)
                {
                    rows.Add(BOMRowCount);
                    rows[0].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_SHOWCOLUMN;
                    rows[1].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_PIPE;
                    rows[2].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_FITTINGS;
                    rows[3].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_FLANGES;
                    rows[4].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_VALVES;
                    rows[5].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_OLETS;
                    rows[6].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_FASTENERS;
                    rows[7].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_PIPESUPPORTS;

                    // Each default row becomes a row entry whose DisplayIndex is its grid index,
                    // so the new list is already in display order.
                    if (m_BOMRowInfo == null)
                        m_BOMRowInfo = new List<RowInfo>();
                    foreach (DataGridViewRow row in rows)
                    {
                        RowInfo info = new RowInfo();
                        info.DisplayIndex = rows.IndexOf(row);
                        string name = row.HeaderCell.Value as string;
                        
                        string mapEntry;
                        m_rowDisplayNameMapping.TryGetValue(name, out mapEntry);
                        if (!String.IsNullOrEmpty(mapEntry))
                        {
                            info.GroupName = mapEntry;
                            m_BOMRowInfo.Add(info);
                        }
                    }
                }
                else
                {
                    foreach(RowInfo info in m_BOMRowInfo)
                    {
                        DataGridViewRow row = new DataGridViewRow();
                        string groupName;
                        m_rowGroupNameMapping.TryGetValue(info.GroupName, out groupName);
                        if (!String.IsNullOrEmpty(groupName))
                        {
                            row.HeaderCell.Value = groupName;
                            rows.Add(row);
                        }
                    }
                }

                // The grid rows are recorded so that later switches back to BOM re-add these row
                // objects instead of rebuilding them.
                if (m_BOMRows == null)
                    m_BOMRows = new Collection<DataGridViewRow>();
                foreach (DataGridViewRow row in rows)
                {
                    m_BOMRows.Add(row);
                }
            }
            else
            {
                foreach (DataGridViewRow row in m_BOMRows)
                {
                    rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Cut piece, weld and spool tables have only the ShowColumn row. The collection is passed
        /// by ref so that a collection created here is stored in the caller's field, which
        /// ModifyConfigDef checks later.
        /// </summary>
        private void AddOneRow(ref Collection<DataGridViewRow> cachedRows)
        {
            DataGridViewRowCollection rows = this.m_tableLayoutView.Rows;
            if (cachedRows == null || cachedRows.Count <= 0)
            {
                rows.Add(1);
                this.m_tableLayoutView.RowHeadersWidth = 120;
                rows[0].HeaderCell.Value = LocalResources.IDS_ISO_TABLE_ROW_SHOWCOLUMN;
                if (cachedRows == null)
                    cachedRows = new Collection<DataGridViewRow>();
                foreach (DataGridViewRow row in rows)
                {
                    cachedRows.Add(row);
                }
            }
            else
            {
                foreach (DataGridViewRow row in cachedRows)
                {
                    rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Enables or disables all cells outside row 0, so the ShowColumn row always stays
        /// editable. ReadOnly is always set to the opposite of Enabled.
        /// </summary>
        private void UpdateRowEnableState(bool state)
        {
            if (null == this.m_tableLayoutView)
                return;

            DataGridViewRowCollection rows = this.m_tableLayoutView.Rows;
            if (null == rows || rows.Count <= 0)
                return;

            for (int r = 0; r < rows.Count; r++)
            {
                if (r != 0)
                {
                    DataGridViewCellCollection cells = rows[r].Cells;
                    if (null != cells && cells.Count > 0)
                    {
                        foreach (DataGridViewCell cell in cells)
                        {
                            DataGridViewDisableCheckBoxCell column = cell as DataGridViewDisableCheckBoxCell;
                            if (null != cell)
                            {
                                column.Enabled = state;
                                column.ReadOnly = !state;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two tags count as the same property when their ParsePropertyName results match, ignoring
        /// case. A null column never matches.
        /// </summary>
        private bool IsPropertyExisting(DataGridViewColumn column, string propertyName)
        {
            if (null == column)
                return false;
            string colPropertyName = PnPIsoSettingsAccess.IsoSettingsInteractor.ParsePropertyName(column.Tag as string);
            string propertyNameInner = PnPIsoSettingsAccess.IsoSettingsInteractor.ParsePropertyName(propertyName);
            return (String.Compare(colPropertyName, propertyNameInner, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Parses the tag first, so a qualified tag such as one with a class prefix is also
        /// recognized, as far as ParsePropertyName strips the prefix.
        /// </summary>
        private bool IsPressureClassOrSchedule(string propertyName)
        {
            propertyName = PnPIsoSettingsAccess.IsoSettingsInteractor.ParsePropertyName(propertyName);
            return (String.Compare(propertyName, PressureClass, StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(propertyName, Schedule, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Adds an extra column to a column collection that is not shown in the grid. The tag is
        /// "Class.Property", or the bare property when there is no class. The column is skipped
        /// when its property already appears in that collection, and the header is the upper-cased
        /// display name.
        /// </summary>
        private void AddNewColumn(string columnName, string className, Collection<DataGridViewDisableCheckBoxColumn> columns)
        {
            if (String.IsNullOrEmpty(columnName) || columns == null)
                return;

            DataGridViewDisableCheckBoxColumn column = new DataGridViewDisableCheckBoxColumn();

            string tag = string.Empty;
            if (String.IsNullOrEmpty(className))
                tag = columnName;
            else
                tag = className + "." + columnName;

            // While the BOM table is current, schedule and pressure class cannot be added as extra
            // columns, because the BOM table already covers them with its built-in columns or the
            // combined one.
            if (m_currentTypeIndex == (int)TableType.BOM && this.IsPressureClassOrSchedule(tag))
                return;

            foreach (DataGridViewDisableCheckBoxColumn col in columns)
            {
                if (IsPropertyExisting(col, tag))
                    return;
            }

            column.Tag = tag;
            column.HeaderText = (GetDisplayNameFromProperyName(columnName, className)).ToUpper();
            columns.Add(column);

            SetAutosizeModeOfColumns();
            this.UpdateViewWhenBOMTemplateChanged(this.m_BOMTemplateCombo.SelectedIndex);
        }

        /// <summary>
        /// Adds an extra column to the visible table: to the grid and to the current type's column
        /// collection. The collection is a snapshot taken before the grid insert, so adding the
        /// column to both leaves them matching. A property already present in any grid column is
        /// not added twice.
        /// </summary>
        private void AddNewColumn(string columnName, string className)
        {
            if (String.IsNullOrEmpty(columnName))
                return;
            
            // update cached columns
            Collection<DataGridViewDisableCheckBoxColumn> columns = GetCurrentCachedColumns();

            DataGridViewDisableCheckBoxColumn column = new DataGridViewDisableCheckBoxColumn();

            string tag = string.Empty;
            if (String.IsNullOrEmpty(className))
                tag = columnName;
            else
                tag = className + "." + columnName;

            if (m_currentTypeIndex == (int)TableType.BOM && this.IsPressureClassOrSchedule(tag))
                return;

            foreach(DataGridViewColumn tempColumn in m_tableLayoutView.Columns)
            {
                if (IsPropertyExisting(tempColumn, tag))
                    return;
            }

            column.Tag = tag;
            column.HeaderText = (GetDisplayNameFromProperyName(columnName, className)).ToUpper();
            m_tableLayoutView.Columns.Add(column);
            columns.Add(column);

            SetAutosizeModeOfColumns();
            this.UpdateViewWhenBOMTemplateChanged(this.m_BOMTemplateCombo.SelectedIndex);
        }

        /// <summary>
        /// The display name comes from PnP3dUtils for the class and property pair; callers
        /// upper-case it for the header.
        /// </summary>
        private string GetDisplayNameFromProperyName(string name, string className)
        {
            return PnP3dUtils.GetDisplayName(className, name);
        }

        /// <summary>
        /// Collects the grid's DataGridViewDisableCheckBoxColumn columns in collection order and
        /// makes them the current type's column collection. Later calls that map a cell's
        /// ColumnIndex onto it rely on that order.
        /// </summary>
        private Collection<DataGridViewDisableCheckBoxColumn> GetCurrentCachedColumns()
        {
            Collection<DataGridViewDisableCheckBoxColumn> retColumns = new Collection<DataGridViewDisableCheckBoxColumn>();
            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (columns != null && columns.Count > 0)
            {
                foreach (DataGridViewColumn c in columns)
                {
                    DataGridViewDisableCheckBoxColumn column = c as DataGridViewDisableCheckBoxColumn;
                    if (null != column)
                    {
                        retColumns.Add(column);
                    }
                }
            }
            switch (m_currentTypeIndex)
            {
                case (int)TableType.BOM:
                    {
                        m_BOMColumns = retColumns;
                        break;
                    }
                case (int)TableType.CutPiece:
                    {
                        m_CutPieceColumns = retColumns;
                        break;
                    }
                case (int)TableType.Weld:
                    {
                        m_WeldColumns = retColumns;
                        break;
                    }
                case (int)TableType.Spool:
                    {
                        m_SpoolColumns = retColumns;
                        break;
                    }
            }
            return retColumns;
        }

        /// <summary>
        /// Bubble sort by DisplayIndex that stops after the first pass with no swap. Example:
        /// display indices [2, 0, 1] become [0, 1, 2] after two passes. It sorts the list in place,
        /// which GetDatas relies on.
        /// </summary>
        private void UpdateColumnSequence(Collection<DataGridViewCheckBoxColumn> columns)
        {
            if (columns == null || columns.Count <= 0)
                return;

            bool isSort = false;
            int count = columns.Count;
            for (int i = 1; i < count && !isSort; i++)
            {
                isSort = true;
                for (int j = 0; j < (count - i); j++)
                {
                    if (columns[j].DisplayIndex > columns[j + 1].DisplayIndex)
                    {
                        isSort = false;
                        DataGridViewCheckBoxColumn tmp = columns[j];
                        columns[j] = columns[j + 1];
                        columns[j + 1] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Same in-place bubble sort for row entries. The move handlers use it after swapping two
        /// DisplayIndex values so that list positions match grid rows again.
        /// </summary>
        private void UpdateRowSequence(List<RowInfo> infos)
        {
            if (infos == null || infos.Count <= 0)
                return;

            bool isSort = false;
            int count = infos.Count;
            for (int i = 1; i < count && !isSort; i++)
            {
                isSort = true;
                for (int j = 0; j < (count - i); j++)
                {
                    if (infos[j].DisplayIndex > infos[j + 1].DisplayIndex)
                    {
                        isSort = false;
                        RowInfo tmp = infos[j];
                        infos[j] = infos[j + 1];
                        infos[j + 1] = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached row objects of the current table type; a type that was never shown,
        /// or an unknown index, gives null.
        /// </summary>
        private Collection<DataGridViewRow> GetCurrentCachedRows()
        {
            Collection<DataGridViewRow> retRows = null;
            switch (m_currentTypeIndex)
            {
                case (int)TableType.BOM:

                    retRows = m_BOMRows;
                    break;

                case (int)TableType.CutPiece:

                    retRows = m_CutPieceRows;
                    break;

                case (int)TableType.Weld:

                    retRows = m_WeldRows;
                    break;

                case (int)TableType.Spool:

                    retRows = m_SpoolRows;
                    break;

                default:
                    break;
            }
            return retRows;
        }

        /// <summary>
        /// The width starts at the 120-pixel row header width set in AddBOMRows and AddOneRow, so
        /// the total is the width the grid needs without filling.
        /// </summary>
        private int GetSummaryColumnWidth()
        {
            int width = 120;
            DataGridViewColumnCollection columns = m_tableLayoutView.Columns;
            if (null != columns && columns.Count > 0)
            {
                foreach (DataGridViewColumn column in columns)
                {
                    width += column.Width;
                }
            }
            return width;
        }

        /// <summary>
        /// A path passes only if it is non-empty, ends with "lds" in any case, exists, and parses
        /// into at least one long description style.
        /// </summary>
        private bool ValidateLDSFileText(string path)
        {
            if (string.IsNullOrEmpty(path)
                || !path.EndsWith("lds", StringComparison.CurrentCultureIgnoreCase)
                || !File.Exists(path))
                return false;

            LongDescriptionStyles styles = LongDescriptionStyles.FromXmlFile(path);
            if (styles == null || styles.Count <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Saves the in-memory iso settings for this style first and then rewrites the ATR
        /// attribute list from the caches. With no settings manager it does nothing, and any
        /// exception is swallowed.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (PnPIsoSettingsAccess.IsoSettingsManager == null)
                {
                    return;
                }
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(m_strIsoType);
                // adds any new attributes to the .atr file
                this.WriteBOMAttributesToAtrFile();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets callers set the ortho group-by before showing the dialog and read the user's choice
        /// after OK.
        /// </summary>
        public Drawings2d.PlantOrthoBOMConfig.OrthoTableGroupBy OrthoTableGroupByValue
        {
            get
            {
                return m_orthoTableGroupBy;
            }
            set
            {
                m_orthoTableGroupBy = value;
            }
        }

        /// <summary>
        /// Replaces the table type items with three group-by items inside BeginUpdate and
        /// EndUpdate. The finally block makes sure redrawing resumes even if filling fails. The
        /// existing-piping checkbox follows the Reporting flag of the "Existing Piping" theme and
        /// is disabled when that theme is absent. The fabrication/erection controls are hidden
        /// because ortho does not use them.
        /// </summary>
        private void InitializeOrthoTableSetup()
        {
            try
            {
                this.m_tableTypeCombo.BeginUpdate();
                this.m_tableTypeCombo.Items.Clear();
                this.m_tableTypeCombo.Items.AddRange(new object[] {
                LocalResources.IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_DEFAULT,
                LocalResources.IDS_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_MIXED,
                LocalResources.ISO_ISOTBTABLESETUP_ORTHO_TABLETYPE_GROUPBY_ITEMIZED});
            }
            finally
            {
                this.m_tableTypeCombo.EndUpdate();
            }
            bool bExist = false;
            IsoConfigDefinition rIsoConfigDefinition = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings;
            if (rIsoConfigDefinition != null)
            {
                foreach (IsoConfig isoConfig in rIsoConfigDefinition.Themes)
                {
                    if (string.Compare(isoConfig.Name, "Existing Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this.m_OrthoDisplayExistingCheckBox.Checked = isoConfig.Reporting;
                        bExist = true;
                        break;
                    }
                }
            }
            if (!bExist)
            {
                this.m_OrthoDisplayExistingCheckBox.Enabled = false;
            }
            this.m_createFabErecCheckBox.Visible = false;
            this.m_fabEricCombo.Visible = false;
        }
        #endregion

        /// <summary>
        /// The format combo and description box for custom fixed-length pipe are enabled exactly
        /// while the separate-line option is checked.
        /// </summary>
        private void m_SeparateCustomFLPCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            m_SeparateCustomFLPFormatCombo.Enabled = m_SeparateCustomFLPCheckBox.Checked;
            m_CustomFLPDescriptionTextBox.Enabled = m_SeparateCustomFLPCheckBox.Checked;
        }

        /// <summary>
        /// Checking adds an Instruments entry at the end of m_BOMRowInfo. Unchecking removes the
        /// Instruments entry wherever it sits and closes the gap in the display order.
        /// </summary>
        private void m_instrumentBomCheckbox_Click(object sender, EventArgs e)
        {
            //cast the sender back to a cbox
            CheckBox cbox = sender as CheckBox;

            //if it didn't work, return immediately
            if (cbox == null)
                return;

            // Click fires after the checkbox has toggled, so Checked already holds the new state.
            // A new entry's DisplayIndex equals the list count, which puts it last. Example: with
            // entries 0 to 7, Instruments gets 8. On removal, every later entry moves up by one so
            // the sequence stays without gaps.
            if(cbox.Checked)
                m_BOMRowInfo.Add(new RowInfo(){ DisplayIndex = m_BOMRowInfo.Count, GroupName = Instrument});
            else
            {
                RowInfo instrumentInfo = FindRowInfoFromName(Instrument);
                if (instrumentInfo != null)
                {
                    foreach (RowInfo info in m_BOMRowInfo)
                    {
                        if (info.DisplayIndex > instrumentInfo.DisplayIndex)
                            info.DisplayIndex -= 1;
                    }
                    m_BOMRowInfo.Remove(instrumentInfo);
                }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds the components created with this container, such as the row context menu, which
        /// Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl m_tabControl;
        private System.Windows.Forms.TabPage m_tabTableLayout;
        private System.Windows.Forms.Button m_btnAddColumn;
        private System.Windows.Forms.GroupBox m_TableLayoutGroup;
        private System.Windows.Forms.DataGridView m_tableLayoutView;
        private System.Windows.Forms.ComboBox m_BOMTemplateCombo;
        private System.Windows.Forms.Label m_labelBOMTemplate;
        private System.Windows.Forms.ComboBox m_tableTypeCombo;
        private System.Windows.Forms.Label m_labelTableType;
        private System.Windows.Forms.TabPage m_tabTableSettings;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnHelp;
        private System.Windows.Forms.GroupBox m_BOMSettingsGroup;
        private System.Windows.Forms.TextBox m_selectIdsfileTextBox;
        private System.Windows.Forms.CheckBox m_customCheckBox;
        private System.Windows.Forms.TextBox m_cutBackTextBox;
        private System.Windows.Forms.ComboBox m_cutbackCombo;
        private System.Windows.Forms.CheckBox m_CutbackCheckBox;
        private System.Windows.Forms.ComboBox m_fabEricCombo;
        private System.Windows.Forms.CheckBox m_createFabErecCheckBox;
        private System.Windows.Forms.CheckBox m_OrthoDisplayExistingCheckBox;
        private System.Windows.Forms.ComboBox m_BOMSortOrderCombo;
        private System.Windows.Forms.Label m_labelSortBOMBy;
        private System.Windows.Forms.Button m_selectIdsFileBtn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn4;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn5;
        private System.Windows.Forms.ContextMenuStrip m_rowContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem m_toolStripMenuItem2;
        private System.Windows.Forms.CheckBox m_checkboxSCH;
        private System.Windows.Forms.GroupBox m_BOMDescriptionGroupBox;
        private System.Windows.Forms.ComboBox m_comboBoxLDType;
        private System.Windows.Forms.TextBox m_CustomFLPDescriptionTextBox;
        private System.Windows.Forms.ComboBox m_SeparateCustomFLPFormatCombo;
        private System.Windows.Forms.CheckBox m_SeparateCustomFLPCheckBox;
        private System.Windows.Forms.GroupBox m_FLPGroupBox;
        private System.Windows.Forms.ComboBox m_FLPDisplayCombo;
        private System.Windows.Forms.Label m_FLPDisplayLabel;
        private System.Windows.Forms.GroupBox m_CutbackElbowsGroupBox;
        private System.Windows.Forms.CheckBox m_instrumentBomCheckbox;

        /// <summary>
        /// Disposes the designer's components container only when disposing is true, then lets the
        /// base Form release its own resources.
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
        /// Creates the controls and lays them out from the form's resources. It also wires every
        /// event handler this form uses, including the Click handler of the instrument checkbox and
        /// the CheckStateChanged handlers of the option checkboxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsoTBTableSetupDlg));
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_tabTableLayout = new System.Windows.Forms.TabPage();
            this.m_TableLayoutGroup = new System.Windows.Forms.GroupBox();
            this.m_instrumentBomCheckbox = new System.Windows.Forms.CheckBox();
            this.m_checkboxSCH = new System.Windows.Forms.CheckBox();
            this.m_btnAddColumn = new System.Windows.Forms.Button();
            this.m_tableLayoutView = new System.Windows.Forms.DataGridView();
            this.m_BOMTemplateCombo = new System.Windows.Forms.ComboBox();
            this.m_labelBOMTemplate = new System.Windows.Forms.Label();
            this.m_tableTypeCombo = new System.Windows.Forms.ComboBox();
            this.m_labelTableType = new System.Windows.Forms.Label();
            this.m_tabTableSettings = new System.Windows.Forms.TabPage();
            this.m_BOMSettingsGroup = new System.Windows.Forms.GroupBox();
            this.m_CutbackElbowsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_cutBackTextBox = new System.Windows.Forms.TextBox();
            this.m_cutbackCombo = new System.Windows.Forms.ComboBox();
            this.m_CutbackCheckBox = new System.Windows.Forms.CheckBox();
            this.m_FLPGroupBox = new System.Windows.Forms.GroupBox();
            this.m_FLPDisplayCombo = new System.Windows.Forms.ComboBox();
            this.m_FLPDisplayLabel = new System.Windows.Forms.Label();
            this.m_CustomFLPDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.m_SeparateCustomFLPFormatCombo = new System.Windows.Forms.ComboBox();
            this.m_SeparateCustomFLPCheckBox = new System.Windows.Forms.CheckBox();
            this.m_BOMDescriptionGroupBox = new System.Windows.Forms.GroupBox();
            this.m_comboBoxLDType = new System.Windows.Forms.ComboBox();
            this.m_selectIdsFileBtn = new System.Windows.Forms.Button();
            this.m_customCheckBox = new System.Windows.Forms.CheckBox();
            this.m_selectIdsfileTextBox = new System.Windows.Forms.TextBox();
            this.m_fabEricCombo = new System.Windows.Forms.ComboBox();
            this.m_createFabErecCheckBox = new System.Windows.Forms.CheckBox();
            this.m_OrthoDisplayExistingCheckBox = new System.Windows.Forms.CheckBox();
            this.m_BOMSortOrderCombo = new System.Windows.Forms.ComboBox();
            this.m_labelSortBOMBy = new System.Windows.Forms.Label();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_rowContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn5 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.m_tabControl.SuspendLayout();
            this.m_tabTableLayout.SuspendLayout();
            this.m_TableLayoutGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_tableLayoutView)).BeginInit();
            this.m_tabTableSettings.SuspendLayout();
            this.m_BOMSettingsGroup.SuspendLayout();
            this.m_CutbackElbowsGroupBox.SuspendLayout();
            this.m_FLPGroupBox.SuspendLayout();
            this.m_BOMDescriptionGroupBox.SuspendLayout();
            this.m_rowContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_tabTableLayout);
            this.m_tabControl.Controls.Add(this.m_tabTableSettings);
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // m_tabTableLayout
            // 
            this.m_tabTableLayout.Controls.Add(this.m_TableLayoutGroup);
            this.m_tabTableLayout.Controls.Add(this.m_tableTypeCombo);
            this.m_tabTableLayout.Controls.Add(this.m_labelTableType);
            resources.ApplyResources(this.m_tabTableLayout, "m_tabTableLayout");
            this.m_tabTableLayout.Name = "m_tabTableLayout";
            this.m_tabTableLayout.UseVisualStyleBackColor = true;
            // 
            // m_TableLayoutGroup
            // 
            this.m_TableLayoutGroup.Controls.Add(this.m_instrumentBomCheckbox);
            this.m_TableLayoutGroup.Controls.Add(this.m_checkboxSCH);
            this.m_TableLayoutGroup.Controls.Add(this.m_btnAddColumn);
            this.m_TableLayoutGroup.Controls.Add(this.m_tableLayoutView);
            this.m_TableLayoutGroup.Controls.Add(this.m_BOMTemplateCombo);
            this.m_TableLayoutGroup.Controls.Add(this.m_labelBOMTemplate);
            resources.ApplyResources(this.m_TableLayoutGroup, "m_TableLayoutGroup");
            this.m_TableLayoutGroup.Name = "m_TableLayoutGroup";
            this.m_TableLayoutGroup.TabStop = false;
            // 
            // m_instrumentBomCheckbox
            // 
            resources.ApplyResources(this.m_instrumentBomCheckbox, "m_instrumentBomCheckbox");
            this.m_instrumentBomCheckbox.Name = "m_instrumentBomCheckbox";
            this.m_instrumentBomCheckbox.UseVisualStyleBackColor = true;
            this.m_instrumentBomCheckbox.Click += new System.EventHandler(this.m_instrumentBomCheckbox_Click);
            // 
            // m_checkboxSCH
            // 
            resources.ApplyResources(this.m_checkboxSCH, "m_checkboxSCH");
            this.m_checkboxSCH.Name = "m_checkboxSCH";
            this.m_checkboxSCH.UseVisualStyleBackColor = true;
            this.m_checkboxSCH.CheckStateChanged += new System.EventHandler(this.m_checkboxSCH_CheckStateChanged);
            // 
            // m_btnAddColumn
            // 
            resources.ApplyResources(this.m_btnAddColumn, "m_btnAddColumn");
            this.m_btnAddColumn.Name = "m_btnAddColumn";
            this.m_btnAddColumn.UseVisualStyleBackColor = true;
            this.m_btnAddColumn.Click += new System.EventHandler(this.m_btnAddColumn_Click);
            // 
            // m_tableLayoutView
            // 
            this.m_tableLayoutView.AllowUserToAddRows = false;
            this.m_tableLayoutView.AllowUserToDeleteRows = false;
            this.m_tableLayoutView.AllowUserToOrderColumns = true;
            this.m_tableLayoutView.AllowUserToResizeRows = false;
            this.m_tableLayoutView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.m_tableLayoutView, "m_tableLayoutView");
            this.m_tableLayoutView.MultiSelect = false;
            this.m_tableLayoutView.Name = "m_tableLayoutView";
            this.m_tableLayoutView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.m_tableLayoutView.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.m_tableLayoutView_RowHeaderMouseClick);
            // 
            // m_BOMTemplateCombo
            // 
            this.m_BOMTemplateCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_BOMTemplateCombo.FormattingEnabled = true;
            this.m_BOMTemplateCombo.Items.AddRange(new object[] {
            resources.GetString("m_BOMTemplateCombo.Items"),
            resources.GetString("m_BOMTemplateCombo.Items1"),
            resources.GetString("m_BOMTemplateCombo.Items2")});
            resources.ApplyResources(this.m_BOMTemplateCombo, "m_BOMTemplateCombo");
            this.m_BOMTemplateCombo.Name = "m_BOMTemplateCombo";
            this.m_BOMTemplateCombo.SelectionChangeCommitted += new System.EventHandler(this.m_BOMTemplateCombo_SelectionChangeCommitted);
            // 
            // m_labelBOMTemplate
            // 
            resources.ApplyResources(this.m_labelBOMTemplate, "m_labelBOMTemplate");
            this.m_labelBOMTemplate.Name = "m_labelBOMTemplate";
            // 
            // m_tableTypeCombo
            // 
            this.m_tableTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_tableTypeCombo.FormattingEnabled = true;
            this.m_tableTypeCombo.Items.AddRange(new object[] {
            resources.GetString("m_tableTypeCombo.Items"),
            resources.GetString("m_tableTypeCombo.Items1"),
            resources.GetString("m_tableTypeCombo.Items2"),
            resources.GetString("m_tableTypeCombo.Items3")});
            resources.ApplyResources(this.m_tableTypeCombo, "m_tableTypeCombo");
            this.m_tableTypeCombo.Name = "m_tableTypeCombo";
            this.m_tableTypeCombo.SelectionChangeCommitted += new System.EventHandler(this.m_tableTypeCombo_SelectionChangeCommitted);
            // 
            // m_labelTableType
            // 
            resources.ApplyResources(this.m_labelTableType, "m_labelTableType");
            this.m_labelTableType.Name = "m_labelTableType";
            // 
            // m_tabTableSettings
            // 
            this.m_tabTableSettings.Controls.Add(this.m_BOMSettingsGroup);
            resources.ApplyResources(this.m_tabTableSettings, "m_tabTableSettings");
            this.m_tabTableSettings.Name = "m_tabTableSettings";
            this.m_tabTableSettings.UseVisualStyleBackColor = true;
            // 
            // m_BOMSettingsGroup
            // 
            this.m_BOMSettingsGroup.Controls.Add(this.m_CutbackElbowsGroupBox);
            this.m_BOMSettingsGroup.Controls.Add(this.m_FLPGroupBox);
            this.m_BOMSettingsGroup.Controls.Add(this.m_BOMDescriptionGroupBox);
            this.m_BOMSettingsGroup.Controls.Add(this.m_fabEricCombo);
            this.m_BOMSettingsGroup.Controls.Add(this.m_createFabErecCheckBox);
            this.m_BOMSettingsGroup.Controls.Add(this.m_OrthoDisplayExistingCheckBox);
            this.m_BOMSettingsGroup.Controls.Add(this.m_BOMSortOrderCombo);
            this.m_BOMSettingsGroup.Controls.Add(this.m_labelSortBOMBy);
            resources.ApplyResources(this.m_BOMSettingsGroup, "m_BOMSettingsGroup");
            this.m_BOMSettingsGroup.Name = "m_BOMSettingsGroup";
            this.m_BOMSettingsGroup.TabStop = false;
            // 
            // m_CutbackElbowsGroupBox
            // 
            this.m_CutbackElbowsGroupBox.Controls.Add(this.m_cutBackTextBox);
            this.m_CutbackElbowsGroupBox.Controls.Add(this.m_cutbackCombo);
            this.m_CutbackElbowsGroupBox.Controls.Add(this.m_CutbackCheckBox);
            resources.ApplyResources(this.m_CutbackElbowsGroupBox, "m_CutbackElbowsGroupBox");
            this.m_CutbackElbowsGroupBox.Name = "m_CutbackElbowsGroupBox";
            this.m_CutbackElbowsGroupBox.TabStop = false;
            // 
            // m_cutBackTextBox
            // 
            resources.ApplyResources(this.m_cutBackTextBox, "m_cutBackTextBox");
            this.m_cutBackTextBox.Name = "m_cutBackTextBox";
            // 
            // m_cutbackCombo
            // 
            this.m_cutbackCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cutbackCombo.FormattingEnabled = true;
            this.m_cutbackCombo.Items.AddRange(new object[] {
            resources.GetString("m_cutbackCombo.Items"),
            resources.GetString("m_cutbackCombo.Items1")});
            resources.ApplyResources(this.m_cutbackCombo, "m_cutbackCombo");
            this.m_cutbackCombo.Name = "m_cutbackCombo";
            // 
            // m_CutbackCheckBox
            // 
            resources.ApplyResources(this.m_CutbackCheckBox, "m_CutbackCheckBox");
            this.m_CutbackCheckBox.Name = "m_CutbackCheckBox";
            this.m_CutbackCheckBox.UseVisualStyleBackColor = true;
            this.m_CutbackCheckBox.CheckStateChanged += new System.EventHandler(this.m_CutbackCheckBox_CheckStateChanged);
            // 
            // m_FLPGroupBox
            // 
            this.m_FLPGroupBox.Controls.Add(this.m_FLPDisplayCombo);
            this.m_FLPGroupBox.Controls.Add(this.m_FLPDisplayLabel);
            this.m_FLPGroupBox.Controls.Add(this.m_CustomFLPDescriptionTextBox);
            this.m_FLPGroupBox.Controls.Add(this.m_SeparateCustomFLPFormatCombo);
            this.m_FLPGroupBox.Controls.Add(this.m_SeparateCustomFLPCheckBox);
            resources.ApplyResources(this.m_FLPGroupBox, "m_FLPGroupBox");
            this.m_FLPGroupBox.Name = "m_FLPGroupBox";
            this.m_FLPGroupBox.TabStop = false;
            // 
            // m_FLPDisplayCombo
            // 
            this.m_FLPDisplayCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_FLPDisplayCombo.FormattingEnabled = true;
            this.m_FLPDisplayCombo.Items.AddRange(new object[] {
            resources.GetString("m_FLPDisplayCombo.Items"),
            resources.GetString("m_FLPDisplayCombo.Items1")});
            resources.ApplyResources(this.m_FLPDisplayCombo, "m_FLPDisplayCombo");
            this.m_FLPDisplayCombo.Name = "m_FLPDisplayCombo";
            // 
            // m_FLPDisplayLabel
            // 
            resources.ApplyResources(this.m_FLPDisplayLabel, "m_FLPDisplayLabel");
            this.m_FLPDisplayLabel.Name = "m_FLPDisplayLabel";
            // 
            // m_CustomFLPDescriptionTextBox
            // 
            resources.ApplyResources(this.m_CustomFLPDescriptionTextBox, "m_CustomFLPDescriptionTextBox");
            this.m_CustomFLPDescriptionTextBox.Name = "m_CustomFLPDescriptionTextBox";
            // 
            // m_SeparateCustomFLPFormatCombo
            // 
            this.m_SeparateCustomFLPFormatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_SeparateCustomFLPFormatCombo.FormattingEnabled = true;
            this.m_SeparateCustomFLPFormatCombo.Items.AddRange(new object[] {
            resources.GetString("m_SeparateCustomFLPFormatCombo.Items"),
            resources.GetString("m_SeparateCustomFLPFormatCombo.Items1")});
            resources.ApplyResources(this.m_SeparateCustomFLPFormatCombo, "m_SeparateCustomFLPFormatCombo");
            this.m_SeparateCustomFLPFormatCombo.Name = "m_SeparateCustomFLPFormatCombo";
            // 
            // m_SeparateCustomFLPCheckBox
            // 
            resources.ApplyResources(this.m_SeparateCustomFLPCheckBox, "m_SeparateCustomFLPCheckBox");
            this.m_SeparateCustomFLPCheckBox.Name = "m_SeparateCustomFLPCheckBox";
            this.m_SeparateCustomFLPCheckBox.UseVisualStyleBackColor = true;
            this.m_SeparateCustomFLPCheckBox.CheckStateChanged += new System.EventHandler(this.m_SeparateCustomFLPCheckBox_CheckStateChanged);
            // 
            // m_BOMDescriptionGroupBox
            // 
            this.m_BOMDescriptionGroupBox.Controls.Add(this.m_comboBoxLDType);
            this.m_BOMDescriptionGroupBox.Controls.Add(this.m_selectIdsFileBtn);
            this.m_BOMDescriptionGroupBox.Controls.Add(this.m_customCheckBox);
            this.m_BOMDescriptionGroupBox.Controls.Add(this.m_selectIdsfileTextBox);
            resources.ApplyResources(this.m_BOMDescriptionGroupBox, "m_BOMDescriptionGroupBox");
            this.m_BOMDescriptionGroupBox.Name = "m_BOMDescriptionGroupBox";
            this.m_BOMDescriptionGroupBox.TabStop = false;
            // 
            // m_comboBoxLDType
            // 
            this.m_comboBoxLDType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxLDType.FormattingEnabled = true;
            this.m_comboBoxLDType.Items.AddRange(new object[] {
            resources.GetString("m_comboBoxLDType.Items"),
            resources.GetString("m_comboBoxLDType.Items1")});
            resources.ApplyResources(this.m_comboBoxLDType, "m_comboBoxLDType");
            this.m_comboBoxLDType.Name = "m_comboBoxLDType";
            // 
            // m_selectIdsFileBtn
            // 
            resources.ApplyResources(this.m_selectIdsFileBtn, "m_selectIdsFileBtn");
            this.m_selectIdsFileBtn.Name = "m_selectIdsFileBtn";
            this.m_selectIdsFileBtn.UseVisualStyleBackColor = true;
            this.m_selectIdsFileBtn.Click += new System.EventHandler(this.m_selectIdsFileBtn_Click);
            // 
            // m_customCheckBox
            // 
            resources.ApplyResources(this.m_customCheckBox, "m_customCheckBox");
            this.m_customCheckBox.Name = "m_customCheckBox";
            this.m_customCheckBox.UseVisualStyleBackColor = true;
            this.m_customCheckBox.CheckStateChanged += new System.EventHandler(this.m_customCheckBox_CheckStateChanged);
            // 
            // m_selectIdsfileTextBox
            // 
            resources.ApplyResources(this.m_selectIdsfileTextBox, "m_selectIdsfileTextBox");
            this.m_selectIdsfileTextBox.Name = "m_selectIdsfileTextBox";
            // 
            // m_fabEricCombo
            // 
            this.m_fabEricCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_fabEricCombo.FormattingEnabled = true;
            this.m_fabEricCombo.Items.AddRange(new object[] {
            resources.GetString("m_fabEricCombo.Items"),
            resources.GetString("m_fabEricCombo.Items1")});
            resources.ApplyResources(this.m_fabEricCombo, "m_fabEricCombo");
            this.m_fabEricCombo.Name = "m_fabEricCombo";
            // 
            // m_createFabErecCheckBox
            // 
            resources.ApplyResources(this.m_createFabErecCheckBox, "m_createFabErecCheckBox");
            this.m_createFabErecCheckBox.Name = "m_createFabErecCheckBox";
            this.m_createFabErecCheckBox.UseVisualStyleBackColor = true;
            this.m_createFabErecCheckBox.CheckStateChanged += new System.EventHandler(this.m_createFabErecCheckBox_CheckStateChanged);
            // 
            // m_OrthoDisplayExistingCheckBox
            // 
            resources.ApplyResources(this.m_OrthoDisplayExistingCheckBox, "m_OrthoDisplayExistingCheckBox");
            this.m_OrthoDisplayExistingCheckBox.Name = "m_OrthoDisplayExistingCheckBox";
            this.m_OrthoDisplayExistingCheckBox.UseVisualStyleBackColor = true;
            this.m_OrthoDisplayExistingCheckBox.CheckStateChanged += new System.EventHandler(this.m_OrthoDisplayExistingCheckBox_CheckStateChanged);
            // 
            // m_BOMSortOrderCombo
            // 
            this.m_BOMSortOrderCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_BOMSortOrderCombo.FormattingEnabled = true;
            this.m_BOMSortOrderCombo.Items.AddRange(new object[] {
            resources.GetString("m_BOMSortOrderCombo.Items"),
            resources.GetString("m_BOMSortOrderCombo.Items1")});
            resources.ApplyResources(this.m_BOMSortOrderCombo, "m_BOMSortOrderCombo");
            this.m_BOMSortOrderCombo.Name = "m_BOMSortOrderCombo";
            // 
            // m_labelSortBOMBy
            // 
            resources.ApplyResources(this.m_labelSortBOMBy, "m_labelSortBOMBy");
            this.m_labelSortBOMBy.Name = "m_labelSortBOMBy";
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_rowContextMenuStrip
            // 
            this.m_rowContextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.m_rowContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripMenuItem1,
            this.m_toolStripMenuItem2});
            this.m_rowContextMenuStrip.Name = "m_rowContextMenuStrip";
            this.m_rowContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_rowContextMenuStrip.ShowImageMargin = false;
            resources.ApplyResources(this.m_rowContextMenuStrip, "m_rowContextMenuStrip");
            // 
            // m_toolStripMenuItem1
            // 
            this.m_toolStripMenuItem1.Name = "m_toolStripMenuItem1";
            resources.ApplyResources(this.m_toolStripMenuItem1, "m_toolStripMenuItem1");
            this.m_toolStripMenuItem1.Click += new System.EventHandler(this.m_toolStripMenuItem1_Click);
            // 
            // m_toolStripMenuItem2
            // 
            this.m_toolStripMenuItem2.Name = "m_toolStripMenuItem2";
            resources.ApplyResources(this.m_toolStripMenuItem2, "m_toolStripMenuItem2");
            this.m_toolStripMenuItem2.Click += new System.EventHandler(this.m_toolStripMenuItem2_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn2, "dataGridViewCheckBoxColumn2");
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            // 
            // dataGridViewCheckBoxColumn3
            // 
            this.dataGridViewCheckBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn3, "dataGridViewCheckBoxColumn3");
            this.dataGridViewCheckBoxColumn3.Name = "dataGridViewCheckBoxColumn3";
            // 
            // dataGridViewCheckBoxColumn4
            // 
            this.dataGridViewCheckBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn4, "dataGridViewCheckBoxColumn4");
            this.dataGridViewCheckBoxColumn4.Name = "dataGridViewCheckBoxColumn4";
            // 
            // dataGridViewCheckBoxColumn5
            // 
            resources.ApplyResources(this.dataGridViewCheckBoxColumn5, "dataGridViewCheckBoxColumn5");
            this.dataGridViewCheckBoxColumn5.Name = "dataGridViewCheckBoxColumn5";
            // 
            // IsoTBTableSetupDlg
            // 
            this.AcceptButton = this.m_btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_tabControl);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IsoTBTableSetupDlg";
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.IsoTBTableSetupDlg_HelpButtonClicked);
            this.Shown += new System.EventHandler(this.IsoTBTableSetupDlg_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IsoTBTableSetupDlg_HelpRequested);
            this.m_tabControl.ResumeLayout(false);
            this.m_tabTableLayout.ResumeLayout(false);
            this.m_tabTableLayout.PerformLayout();
            this.m_TableLayoutGroup.ResumeLayout(false);
            this.m_TableLayoutGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_tableLayoutView)).EndInit();
            this.m_tabTableSettings.ResumeLayout(false);
            this.m_BOMSettingsGroup.ResumeLayout(false);
            this.m_BOMSettingsGroup.PerformLayout();
            this.m_CutbackElbowsGroupBox.ResumeLayout(false);
            this.m_CutbackElbowsGroupBox.PerformLayout();
            this.m_FLPGroupBox.ResumeLayout(false);
            this.m_FLPGroupBox.PerformLayout();
            this.m_BOMDescriptionGroupBox.ResumeLayout(false);
            this.m_BOMDescriptionGroupBox.PerformLayout();
            this.m_rowContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
