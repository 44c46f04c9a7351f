/*
 * Shows a dialog that compares the property values of two connected offpage connectors in a
 * two-row grid, lets the user copy mismatched values from one row to the other, and previews one
 * connector's drawing. On Load the grid helper fills the rows, the preview shows the OPC of row 1,
 * and the saved chevron state decides whether row 1 is visible. As cells are formatted, columns
 * whose row 0 value differs from row 1 are recorded in mismatchIndices. That list then drives the
 * red-framed painting, the accept buttons, the context menu and the cell colours. Accept and
 * Accept All copy values between the two data rows and collect the changed PropertyUnit objects in
 * punits, which OK hands to the grid helper's SetPropertyValue. Disconnect, once a task dialog
 * confirms it, records the source id in Source and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.Windows.Themes;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using System.Collections.Specialized;
using PnIDUIMgd.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// This  class implements the OPCPropertMismatch  dialog. It includes the following:
    /// - A grid that shows the property values of the OPC and of the OPC connected to it.
    /// - A preview of the OPC.
    /// - The  buttons on  the  dialog include: Disconnect, OK, Help and Cancel
    /// </summary>
    public class OPCPropertyMismatch : Form
    {
        /// <summary>
        /// Row ids of the two connected OPCs. They are passed to the grid helper on load, and the
        /// source id is also what a confirmed Disconnect reports.
        /// </summary>
        int m_idOPCSource;
        int m_idOPCTarget;
        /// <summary>
        /// Column indices where grid row 0 differs from row 1. CellFormatting fills it, holding
        /// each column at most once, and the accept handlers empty it. Painting, button enabling
        /// and the context menu all read it.
        /// </summary>
        List<Int32> mismatchIndices = new List<Int32>();
        /// <summary>
        /// Grid row 1, assigned in SetChevronStatus; the chevron shows and hides it. It stays null
        /// if that method fails before assigning it.
        /// </summary>
        DataGridViewBand band;
        /// <summary>
        /// Units changed by Accept or Accept All, handed to SetPropertyValue on OK. It is created
        /// at the very end of Load, so it is null until then.
        /// </summary>
        List<PropertyUnit> punits;
        /// <summary>
        /// Created in SetChevronStatus; it carries the chevron hint only while row 1 is hidden.
        /// </summary>
        ToolTip chevron_tooltip;
        /// <summary>
        /// Null until InitializePreview succeeds, and PreviewOPC and the close handler both check
        /// for that.
        /// </summary>
        OPCPreviewHelper m_OPCPreviewHelper;
        /// <summary>
        /// Created in InitializeDataGridView; its DataContext holds the two data rows that the
        /// accept handlers and IsMatch compare.
        /// </summary>
        OPCMismatchUIGrid m_gridViewHelper;
        OPCViewModel m_opcViewModel;

        private System.ComponentModel.IContainer components = null;
        private GroupBox m_groupPreivew;
        private GroupBox m_groupGrid;
        private PnPThemeButton m_btnDisconnect;
        private PnPThemeButton m_btnOK;
        private PnPThemeButton m_btnHelp;
        private PnPThemeButton m_btnCancel;
        private Panel m_panelPreview;
        private Label m_labelPreview;
        private DataGridView OPCDataGridView;
        private Label label1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton_accept;
        private ToolStripButton toolStripButton_acceptall;
        private Button chevron;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem acceptToolStripMenuItem;

        /// <summary>
        /// Registry subkey for the chevron flag, built in Load before SetChevronStatus reads it.
        /// </summary>
        string chevron_registry = string.Empty;
        /// <summary>
        /// Stays -1 unless Disconnect is confirmed, when it takes the source row id.
        /// </summary>
        public int Source { get; set; } = -1;

        /// <summary>
        /// Keeps the two row ids for the grid helper created on Load and builds the view model from
        /// the three managers. The grid itself is not filled until the form loads.
        /// </summary>
        public OPCPropertyMismatch(int iOPCSourceRowId, int iOPCTargetRowId, DataLinksManager dlm, LineGroupManager lgm, OffpageConnectionManager opcMgr)
        {
            InitializeComponent();
            m_idOPCSource = iOPCSourceRowId;
            m_idOPCTarget = iOPCTargetRowId;
            m_opcViewModel = new OPCViewModel(dlm, lgm, opcMgr);
            updateColorTheme();
        }

        /// <summary>
        /// Recolours the form and its controls from the current palette theme and swaps the toolbar
        /// icons for the dark or light set. The chevron's hover and press colours equal the menu
        /// background, so the flat button shows no highlight.
        /// </summary>
        public void updateColorTheme()
        {
            var theme = ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.m_groupGrid.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.m_groupPreivew.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            OPCDataGridView.BackgroundColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.label1.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.toolStripButton_accept.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonBackgroundTopColor);
            this.toolStripButton_acceptall.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonBackgroundTopColor);
            this.toolStrip1.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);

            chevron.FlatStyle = FlatStyle.Flat;
            chevron.FlatAppearance.MouseOverBackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            chevron.FlatAppearance.MouseDownBackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);

            if (theme.IsDark)
            {
                this.toolStripButton_accept.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ACCEPT_16");
                this.toolStripButton_acceptall.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ACCEPT_ALL_16");
            }
            else
            {
                this.toolStripButton_accept.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ACCEPT_16");
                this.toolStripButton_acceptall.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ALL_ACCEPT_16");
            }
        }

        /// <summary>
        /// Initialize the DataGridView(OPCDataGridView) for the dialog: Set of the display
        /// for the grid. It has two rows, one for each of the two connected opcs.
        /// </summary>
        private void InitializeDataGridView()
        {
            // Detached while the helper fills the grid, so selection changes made during filling
            // don't run SetAcceptBtnStatus and CreateContextMenu before mismatches are known. It
            // is attached again afterwards, leaving a single subscription.
            this.OPCDataGridView.SelectionChanged -= new EventHandler(this.OPCDataGridView_SelectionChanged);
            m_gridViewHelper = new OPCMismatchUIGrid(m_idOPCSource, m_idOPCTarget, OPCDataGridView, m_opcViewModel);
            m_gridViewHelper.InitializeDataGridView();
            m_gridViewHelper.IndicateCurrentDrawing();
            
            this.OPCDataGridView.SelectionChanged += new EventHandler(this.OPCDataGridView_SelectionChanged);
        }

        /// <summary>
        /// Initialize the OPC preview object
        /// </summary>
        private void InitializePreview()
        {
            // Any failure, such as the grid having fewer than two rows, leaves the dialog without
            // a preview instead of stopping the load.
            try
            {
                m_OPCPreviewHelper = new OPCPreviewHelper(this, m_panelPreview, m_labelPreview);

                // Preview the OPC shown in the second row
                OPCListDataRow dataRow = OPCDataGridView.Rows[1].Tag as OPCListDataRow;
                PreviewOPC(dataRow);
            }
            catch
            {
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer also sets this button's DialogResult to Cancel, so either path closes the
        /// dialog with Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Row 0's data row and the accepted units go to the helper. If nothing was accepted,
        /// punits is an empty list. If writing throws, the dialog closes with Cancel instead of OK.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                var dataRow = OPCDataGridView.Rows[0].Tag as OPCListDataRow;
                m_gridViewHelper.SetPropertyValue(dataRow, punits);
                DialogResult = DialogResult.OK;
            }
            catch
            {
                DialogResult = DialogResult.Cancel;
            }

        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                // band is null if SetChevronStatus never assigned it. The catch keeps closing from
                // failing in that case and on any registry error.
                SaveChevronStatus(band.Visible);
            }
            catch
            {
                ;
            }

            base.OnFormClosed(e);

        }

        /// <summary>
        /// Toggles row 1 and resizes the grid by one row height, taken from row 0's first cell.
        /// Hiding shows the down arrow and the tooltip; showing shows the up arrow and clears the
        /// tooltip. SetChevronStatus applies the same rule at load, so heights stay consistent.
        /// </summary>
        private void Chevron_Click(object sender, EventArgs e)
        {
            try
            {
                var theme = ThemeManager.PaletteSettings.CurrentTheme;

                if (band.Visible == true)
                {
                    band.Visible = false;
                    if (theme.IsDark)
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_BIG_DOWN");
                    }
                    else
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_DOWN");
                    }
                    chevron_tooltip.SetToolTip(chevron, Resources.IDS_CHEVRON_TOOLTIP);
                    OPCDataGridView.Height -= OPCDataGridView.Rows[0].Cells[0].Size.Height;
                }
                else
                {
                    band.Visible = true;
                    if (theme.IsDark)
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_BIG_UP");
                    }
                    else
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_UP");
                    }
                    chevron_tooltip.SetToolTip(chevron, string.Empty);
                    OPCDataGridView.Height += OPCDataGridView.Rows[0].Cells[0].Size.Height;
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// Copies one mismatched value between the two data rows. If the selected row has IsSource
        /// set, it receives the value from the other data row. Otherwise the selected row supplies
        /// its value to the other data row, and i is flipped so the grid cell updated is the one
        /// that received it. Example: column 3 selected in row 0 whose data row is not the source
        /// sets i to 1 and writes row 1, column 3.
        /// </summary>
        private void toolStripButton_accept_Click(object sender, EventArgs e)
        {
            try
            {
                var dataRows = m_gridViewHelper.DataContext;
                OPCListDataRow sourceRow = null;
                OPCListDataRow targetRow = null;
                int i = OPCDataGridView.SelectedCells[0].RowIndex;
                targetRow = OPCDataGridView.Rows[i].Tag as OPCListDataRow;

                if (targetRow.IsSource == true)
                {
                    if (dataRows[0].IsSource == targetRow.IsSource)
                        sourceRow = dataRows[1];
                    else
                        sourceRow = dataRows[0];
                }
                else
                {
                    sourceRow = targetRow;
                    // Reverse the order
                    if (i == 0)
                        i = 1;
                    else
                        i = 0;

                    if (dataRows[0].IsSource == targetRow.IsSource)
                        targetRow = dataRows[1];
                    else
                        targetRow = dataRows[0];
                }
                // If either row lacks property units, or the column lies beyond either list, the
                // accept ends with nothing changed.
                if (sourceRow.PropertyUnits == null || targetRow.PropertyUnits == null)
                    return;

                int j = OPCDataGridView.SelectedCells[0].ColumnIndex;
                if (j < 0 || j > sourceRow.PropertyUnits.Count - 1 || j > targetRow.PropertyUnits.Count - 1)
                    return;

                targetRow.PropertyUnits[j].Value = sourceRow.PropertyUnits[j].Value;
                // The supplying row's unit is collected so that OK writes it.
                punits.Add(sourceRow.PropertyUnits[j]);
                OPCDataGridView.Rows[i].Cells[j].Value = sourceRow.PropertyUnits[j].Value;

                // Because a column appears at most once, this removes at most one entry. The
                // selected cell also loses its mismatch tooltip and its context menu.
                for (int m = 0; m < mismatchIndices.Count; m++)
                {
                    if (mismatchIndices[m] == j)
                    {
                        mismatchIndices.RemoveAt(m);
                        OPCDataGridView.SelectedCells[0].ToolTipText = "";
                        OPCDataGridView.SelectedCells[0].ContextMenuStrip = null;
                    }
                }
                // Accept All stays enabled only while mismatches remain. Accept is then disabled
                // until the selection lands on another mismatched cell.
                if (mismatchIndices.Count == 0)
                    toolStripButton_acceptall.Enabled = false;

                toolStripButton_accept.Enabled = false;
                refreshCellColor();
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Resolves every recorded mismatch at once, using row 0 as the reference. If row 0's data
        /// row has IsSource set, it receives each value from the other data row and grid row 0 is
        /// updated. Otherwise row 0's values are copied into the other data row and grid row 1 is
        /// updated.
        /// </summary>
        private void toolStripButton_acceptall_Click(object sender, EventArgs e)
        {
            try
            {
                var dataRows = m_gridViewHelper.DataContext;
                OPCListDataRow sourceRow = null;
                OPCListDataRow targetRow = null;
                targetRow = OPCDataGridView.Rows[0].Tag as OPCListDataRow;

                if (dataRows[0].IsSource == targetRow.IsSource)
                    sourceRow = dataRows[1];
                else
                    sourceRow = dataRows[0];
                if (targetRow.IsSource)
                {
                    foreach (int index in mismatchIndices)
                    {
                        targetRow.PropertyUnits[index].Value = sourceRow.PropertyUnits[index].Value;
                        OPCDataGridView.Rows[0].Cells[index].Value = sourceRow.PropertyUnits[index].Value;
                    }
                }
                else
                {
                    foreach (int index in mismatchIndices)
                    {
                        sourceRow.PropertyUnits[index].Value = targetRow.PropertyUnits[index].Value;
                        OPCDataGridView.Rows[1].Cells[index].Value = targetRow.PropertyUnits[index].Value;
                    }
                }

                // Collects the other data row's units, which supply the values in the first case
                // and receive them in the second.
                foreach (int iIndex in mismatchIndices)
                    punits.Add(sourceRow.PropertyUnits[iIndex]);

                // Once the list is empty, CellPainting stops framing the columns and
                // refreshCellColor resets all of row 0 and its header. Since both data rows now
                // hold equal values, later formatting finds nothing to add back.
                mismatchIndices.RemoveRange(0, mismatchIndices.Count);

                toolStripButton_acceptall.Enabled = false;
                toolStripButton_accept.Enabled = false;
                refreshCellColor();
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// Does nothing until InitializePreview has created the helper. The extent has to be
        /// initialized from the data row after the preview gets the row's drawing id and before
        /// zooming, because ZoomToOPC uses dataRow.Extent.
        /// </summary>
        private void PreviewOPC(OPCListDataRow dataRow)
        {
            if (m_OPCPreviewHelper == null)
                return;

            m_OPCPreviewHelper.PreviewOPC(dataRow.DwgRowId);
            m_OPCPreviewHelper.InitializeDataRowExtent(dataRow);

            // Now it can be zoomed to OPC extents
            m_OPCPreviewHelper.ZoomToOPC(dataRow.Extent);
        }

        /// <summary>
        /// Initialize the text for groupbox "Preview" and change the drawing name to the current drawing.
        /// </summary>
        private void InitializeGroupBoxText()
        {
            // Needs the grid helper from InitializeDataGridView, so Load runs this after it. The
            // name is appended to the resource text, so each call adds it again.
            if (m_gridViewHelper == null)
                return;

            // The drawing name is in the last part of the groupbox name.
            m_gridViewHelper.InitializeDrawingName();

            m_groupPreivew.Text = m_groupPreivew.Text + m_gridViewHelper.drawingName;
        }

        /// <summary>
        /// Order matters: the grid must be filled before the preview reads row 1 and before
        /// SetChevronStatus takes row 1 as band. The registry path must be set before
        /// SetChevronStatus reads it.
        /// </summary>
        private void OPCPropertyMismatch_Load(object sender, EventArgs e)
        {
            InitializeDataGridView();
            InitializePreview();
            InitializeGroupBoxText();

            // The chevron flag lives under the current user's product root, in
            // FixedProfile\General.
            chevron_registry = HostApplicationServices.Current.UserRegistryProductRootKey + "\\FixedProfile\\General";
            SetChevronStatus();

            punits = new List<PropertyUnit>();
        }
        /// <summary>
        /// Takes grid row 1 as the collapsible band and restores its saved visibility. A visible
        /// band only needs the up arrow. A hidden one gets the down arrow, the tooltip and a grid
        /// shortened by one row height, the same changes Chevron_Click makes when hiding.
        /// </summary>
        private void SetChevronStatus()
        {
            try
            {
                var theme = ThemeManager.PaletteSettings.CurrentTheme;

                chevron_tooltip = new ToolTip();
                band = this.OPCDataGridView.Rows[1];

                band.Visible = getChevronStatus();

                if (band.Visible == true)
                {
                    if (theme.IsDark)
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_BIG_UP");
                    }
                    else
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_UP");
                    }

                }
                else
                {
                    if (theme.IsDark)
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_BIG_DOWN");
                    }
                    else
                    {
                        chevron.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_DOWN");
                    }
                    chevron_tooltip.SetToolTip(chevron, Resources.IDS_CHEVRON_TOOLTIP);
                    OPCDataGridView.Height -= OPCDataGridView.Rows[0].Cells[0].Size.Height;
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// Opens or creates the key and stores the flag under the same value name that
        /// getChevronStatus reads.
        /// </summary>
        private void SaveChevronStatus(Boolean bVisible)
        {

            using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(chevron_registry))
            {
                Key.SetValue("OPCMISMATCHLISTCHEVRONSTATUS", bVisible);

            }
        }
        /// <summary>
        /// When the value is missing, this writes false and returns false, so on first use row 1
        /// starts collapsed. Otherwise the stored value counts as true only if its text is "true"
        /// in any letter case; any other text is false.
        /// </summary>
        private Boolean getChevronStatus()
        {
            bool retVal = false;

            using (RegistryKey Key = Registry.CurrentUser.CreateSubKey(chevron_registry))
            {
                object Value = Key.GetValue("OPCMISMATCHLISTCHEVRONSTATUS");
                if (Value == null)
                {
                    Key.SetValue("OPCMISMATCHLISTCHEVRONSTATUS", false);
                    return false;
                }

                if (Value.ToString().ToLower().Equals("true"))
                {
                    retVal = true;
                }
                else
                    retVal = false;

            }
            return retVal;
        }

        /// <summary>
        /// Compares one column of dataRow with the other data row: dataRows[1] if dataRows[0] has
        /// the same IsSource flag, otherwise dataRows[0]. Anything that can't be compared counts as
        /// a match, so nothing is flagged: no helper, not exactly two rows, missing units or a
        /// column out of range.
        /// </summary>
        private Boolean IsMatch(OPCListDataRow dataRow, Int32 index)
        {
            bool retVal = true;

            if (m_gridViewHelper == null || m_gridViewHelper.DataContext == null)
                return retVal;

            // Unless there are two rows of data, return true regardless of the value of two properties 
            var dataRows = m_gridViewHelper.DataContext;
            if (dataRows.Count != 2)
                return retVal;

            OPCListDataRow dataRowOther = null;

            if (dataRows[0].IsSource == dataRow.IsSource)
                dataRowOther = dataRows[1];
            else
                dataRowOther = dataRows[0];

            if (dataRowOther.PropertyUnits == null || dataRow.PropertyUnits == null)
                return retVal;

            if (index < 0 || index > dataRowOther.PropertyUnits.Count - 1 || index > dataRow.PropertyUnits.Count - 1)
                return retVal;

            // Null and empty values are treated as equal, so null against "" matches. "A" against
            // "a" does not match, because the comparison is ordinal.
            string strValue1 = string.Empty;
            if (!string.IsNullOrEmpty(dataRowOther.PropertyUnits[index].Value))
                strValue1 = dataRowOther.PropertyUnits[index].Value;

            string strValue2 = string.Empty;
            if (!string.IsNullOrEmpty(dataRow.PropertyUnits[index].Value))
                strValue2 = dataRow.PropertyUnits[index].Value;

            return (strValue1 == strValue2);
        }

        /// <summary>
        /// Get the name of the properities which should not check, those properities are read only
        /// and  NA is acceptible.
        /// </summary>
        public static StringCollection GetPropertyNamesNoCheck()
        {
            // A new collection is built on every call, and CellFormatting calls it for each
            // formatted cell. Columns with these names are never compared or flagged.
            StringCollection collection = new StringCollection {
                                                                        "Dwg Name",
                                                                        "Tag",
                                                                        "ConnectorNumber",
                                                                        "OriginOrDestination",
                                                                        "To",
                                                                        "From",
                                                                        "ClassName",
                                                                        "Area"
                                                                    };
            return collection;

        }

        /// <summary>
        /// Mismatch detection happens here, while cells are formatted, and not once at load. Row 1
        /// and no-check columns just get the menu background. For a row 0 cell whose value differs,
        /// the header turns yellow, Accept All is enabled, the tooltip shows row 1's value, and the
        /// column is recorded.
        /// </summary>
        private void OPCDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var theme = ThemeManager.PaletteSettings.CurrentTheme;

            if (e.RowIndex >= 0 && e.RowIndex < OPCDataGridView.Rows.Count)
            {
                OPCListDataRow dataRow = OPCDataGridView.Rows[e.RowIndex].Tag as OPCListDataRow;
                if (dataRow == null)
                    return;

                if (e.ColumnIndex < 0 || e.ColumnIndex >= dataRow.PropertyUnits.Count)
                    return;

                string strName = dataRow.PropertyUnits[e.ColumnIndex].Name;
                if (e.RowIndex == 1 || GetPropertyNamesNoCheck().Contains(strName) == true)
                {
                    e.CellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
                    return;
                }
                if (IsMatch(dataRow, e.ColumnIndex) == false && e.RowIndex == 0)
                {
                    OPCDataGridView.Rows[0].HeaderCell.Style.BackColor = System.Drawing.Color.Yellow;
                    toolStripButton_acceptall.Enabled = true;
                    // The tooltip reads the text currently shown in grid row 1 for the same
                    // column.
                    string stripText = string.Format("{0} {1} ", Resources.IDS_VALUEINCONNECTEDDRAWING, (string)OPCDataGridView.Rows[1].Cells[e.ColumnIndex].Value);
                    OPCDataGridView.Rows[0].Cells[e.ColumnIndex].ToolTipText = stripText;
                    if (!mismatchIndices.Contains(e.ColumnIndex))
                        mismatchIndices.Add(e.ColumnIndex);

                }
            }
        }

        /// <summary>
        /// Resets the row 0 cells of resolved columns to the list-box click colour and leaves
        /// still-mismatched columns to CellPainting. The header loses its yellow only when no
        /// mismatch remains.
        /// </summary>
        private void refreshCellColor()
        {

            for (int i = 0; i < OPCDataGridView.ColumnCount; i++)
            {
                if (!mismatchIndices.Contains(i))
                {
                    OPCDataGridView.Rows[0].Cells[i].Style.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.ListBoxClickBackgroundTopColor);
                }

            }
            if (mismatchIndices.Count == 0)
                OPCDataGridView.Rows[0].HeaderCell.Style.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.ListBoxClickBackgroundTopColor);
        }

        /// <summary>
        /// Any failure here, for example no selected cell, is only written to debug output.
        /// </summary>
        private void OPCDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SetAcceptBtnStatus();

                CreateContextMenu();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("OPCDataGridView_SelectionChanged, ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Keeps the grid as wide as its group box whenever the grid resizes.
        /// </summary>
        private void OPCDataGridView_SizeChanged(object sender, EventArgs e)
        {
            if (OPCDataGridView.Width != m_groupGrid.Width)
            {
                OPCDataGridView.Width = m_groupGrid.Width;

            }
        }
        /// <summary>
        /// Accept is enabled only for a selected row 0 cell in a recorded mismatch column;
        /// selecting row 1 or a matching column disables it. With nothing selected this throws, and
        /// the caller catches it.
        /// </summary>
        private void SetAcceptBtnStatus()
        {
            int index = OPCDataGridView.SelectedCells[0].ColumnIndex;
            int rowIndex = OPCDataGridView.SelectedCells[0].RowIndex;

            if (rowIndex == 0)
            {
                foreach (Int32 mismatchIndex in mismatchIndices)
                {
                    if (index == mismatchIndex)
                    {
                        toolStripButton_accept.Enabled = true;
                        return;
                    }
                }
            }

            toolStripButton_accept.Enabled = false;
        }

        /// <summary>
        /// Attaches the Accept menu to a selected, mismatched row 0 cell. The menu item runs the
        /// same handler as the Accept button, which detaches the menu again.
        /// </summary>
        private void CreateContextMenu()
        {
            DataGridViewCell cell = OPCDataGridView.SelectedCells[0];

            if (cell.RowIndex == 0)
            {
                foreach (Int32 mismatchIndex in mismatchIndices)
                {
                    if (cell.ColumnIndex == mismatchIndex)
                    {
                        cell.ContextMenuStrip = contextMenuStrip;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the preview control when the form closes. The helper is null if
        /// InitializePreview failed early.
        /// </summary>
        private void OPCPropertyMismatch_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_OPCPreviewHelper != null)
            {
                m_OPCPreviewHelper.DisposePreviewCtrl();
            }
        }

        /// <summary>
        /// Only a task dialog result of 1 confirms. On every other path, including OK, Source stays
        /// -1, so a value other than -1 marks a confirmed disconnect.
        /// </summary>
        private void m_btnDisconnect_Click(object sender, EventArgs e)
        {
            bool okay = (PnPUtilClass.acppOPCPropertyMismatchTaskDialogImp(this) == 1);
            if (okay)
            {
                Source = m_idOPCSource;
                DialogResult = DialogResult.OK;
            }
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("ViewOffpageConnection");
        }

        /// <summary>
        /// Draws each mismatched column as one red-outlined block spanning both rows. Row 0 gets
        /// the left, right and top edges over a yellow fill, or the selection colour when selected.
        /// Row 1 gets the left, right and bottom edges over its own back colour. Header cells,
        /// whose row index is -1, fall back to default painting, and e.Handled keeps the grid from
        /// painting over the result.
        /// </summary>
        private void OPCDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (mismatchIndices.Contains(e.ColumnIndex))
            {
                // These hold the cell's left, top, right and bottom coordinates. For example, with
                // Left 100 and Right 180, row 0's side lines fall at x = 101 and x = 179.
                int width = e.CellBounds.Left;
                int height = e.CellBounds.Top;
                int width1 = e.CellBounds.Right;
                int height1 = e.CellBounds.Bottom;

                System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
                System.Drawing.Pen pen = new System.Drawing.Pen(brush);
                if (e.RowIndex == 0)
                {
                    System.Drawing.Brush brush1 = new System.Drawing.SolidBrush(System.Drawing.Color.Yellow);
                    if (OPCDataGridView.Rows[0].Cells[e.ColumnIndex].Selected)
                        brush1 = new System.Drawing.SolidBrush(e.CellStyle.SelectionBackColor);

                    e.Graphics.FillRectangle(brush1, e.CellBounds);

                    // Draw the value text and the rectangle 
                    e.Graphics.DrawLine(pen, width1 - 1, height + 1, width1 - 1, height1 + 1);
                    e.Graphics.DrawLine(pen, width + 1, height + 1, width + 1, height1 + 1);
                    e.Graphics.DrawLine(pen, width + 1, height + 1, width1 - 1, height + 1);
                    // Text is drawn 2 pixels in from the cell corner: black in row 0 and in the
                    // theme's text colour in row 1.
                    e.Graphics.DrawString((string)e.Value, e.CellStyle.Font, System.Drawing.Brushes.Black, e.CellBounds.X + 2, e.CellBounds.Y + 2, System.Drawing.StringFormat.GenericDefault);

                    brush1.Dispose();
                }
                else if (e.RowIndex == 1)
                {
                    System.Drawing.Brush brush2 = new System.Drawing.SolidBrush(e.CellStyle.BackColor);

                    var theme = ThemeManager.PaletteSettings.CurrentTheme;
                    System.Drawing.Brush brush1 = new System.Drawing.SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor));

                    if (OPCDataGridView.Rows[1].Cells[e.ColumnIndex].Selected)
                        brush2 = new System.Drawing.SolidBrush(e.CellStyle.SelectionBackColor);

                    e.Graphics.FillRectangle(brush2, e.CellBounds);
                    e.Graphics.DrawLine(pen, width1 - 1, height, width1 - 1, height1 - 1);
                    e.Graphics.DrawLine(pen, width + 1, height1 - 1, width1 - 1, height1 - 1);
                    e.Graphics.DrawLine(pen, width + 1, height, width + 1, height1 - 1);
                    e.Graphics.DrawString((string)e.Value, e.CellStyle.Font, brush1, e.CellBounds.X + 2, e.CellBounds.Y + 2, System.Drawing.StringFormat.GenericDefault);

                    brush2.Dispose();
                    brush1.Dispose();
                }
                else
                    return;

                e.Handled = true;

                brush.Dispose();
                pen.Dispose();

            }
        }

        /// <summary>
        /// Builds the controls, applies their localized resources and wires the events. The context
        /// menu's Accept item is bound to the same handler as the toolbar Accept button, and
        /// SelectionChanged is subscribed here before InitializeDataGridView detaches it
        /// temporarily.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OPCPropertyMismatch));
            this.m_groupPreivew = new System.Windows.Forms.GroupBox();
            this.m_panelPreview = new System.Windows.Forms.Panel();
            this.m_labelPreview = new System.Windows.Forms.Label();
            this.m_groupGrid = new System.Windows.Forms.GroupBox();
            this.chevron = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_accept = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_acceptall = new System.Windows.Forms.ToolStripButton();
            this.label1 = new System.Windows.Forms.Label();
            this.OPCDataGridView = new System.Windows.Forms.DataGridView();
            this.m_btnDisconnect = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_btnOK = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_btnHelp = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_btnCancel = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.acceptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_groupPreivew.SuspendLayout();
            this.m_panelPreview.SuspendLayout();
            this.m_groupGrid.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OPCDataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.m_groupPreivew, "m_groupPreivew");
            this.m_groupPreivew.Controls.Add(this.m_panelPreview);
            this.m_groupPreivew.Name = "m_groupPreivew";
            this.m_groupPreivew.TabStop = false;

            resources.ApplyResources(this.m_panelPreview, "m_panelPreview");
            this.m_panelPreview.Controls.Add(this.m_labelPreview);
            this.m_panelPreview.Name = "m_panelPreview";

            resources.ApplyResources(this.m_labelPreview, "m_labelPreview");
            this.m_labelPreview.Name = "m_labelPreview";

            resources.ApplyResources(this.m_groupGrid, "m_groupGrid");
            this.m_groupGrid.Controls.Add(this.chevron);
            this.m_groupGrid.Controls.Add(this.toolStrip1);
            this.m_groupGrid.Controls.Add(this.label1);
            this.m_groupGrid.Controls.Add(this.OPCDataGridView);
            this.m_groupGrid.Name = "m_groupGrid";
            this.m_groupGrid.TabStop = false;

            resources.ApplyResources(this.chevron, "chevron");
            this.chevron.FlatAppearance.BorderSize = 0;
            this.chevron.Name = "chevron";
            this.chevron.UseVisualStyleBackColor = true;
            this.chevron.Click += new System.EventHandler(this.Chevron_Click);

            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_accept,
            this.toolStripButton_acceptall});
            this.toolStrip1.Name = "toolStrip1";

            this.toolStripButton_accept.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_accept, "toolStripButton_accept");
            this.toolStripButton_accept.Name = "toolStripButton_accept";
            this.toolStripButton_accept.Click += new System.EventHandler(this.toolStripButton_accept_Click);

            this.toolStripButton_acceptall.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_acceptall, "toolStripButton_acceptall");
            this.toolStripButton_acceptall.Name = "toolStripButton_acceptall";
            this.toolStripButton_acceptall.Click += new System.EventHandler(this.toolStripButton_acceptall_Click);

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            this.OPCDataGridView.AllowUserToAddRows = false;
            this.OPCDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.OPCDataGridView, "OPCDataGridView");
            this.OPCDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.OPCDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.OPCDataGridView.Name = "OPCDataGridView";
            this.OPCDataGridView.ReadOnly = true;
            this.OPCDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OPCDataGridView_CellFormatting);
            this.OPCDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OPCDataGridView_CellPainting);
            this.OPCDataGridView.SelectionChanged += new System.EventHandler(this.OPCDataGridView_SelectionChanged);
            this.OPCDataGridView.SizeChanged += new System.EventHandler(this.OPCDataGridView_SizeChanged);

            resources.ApplyResources(this.m_btnDisconnect, "m_btnDisconnect");
            this.m_btnDisconnect.Name = "m_btnDisconnect";
            this.m_btnDisconnect.UseVisualStyleBackColor = true;
            this.m_btnDisconnect.Click += new System.EventHandler(this.m_btnDisconnect_Click);

            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);

            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);

            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.acceptToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");

            this.acceptToolStripMenuItem.Name = "acceptToolStripMenuItem";
            resources.ApplyResources(this.acceptToolStripMenuItem, "acceptToolStripMenuItem");
            this.acceptToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton_accept_Click);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnDisconnect);
            this.Controls.Add(this.m_groupGrid);
            this.Controls.Add(this.m_groupPreivew);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "OPCPropertyMismatch";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OPCPropertyMismatch_FormClosed);
            this.Load += new System.EventHandler(this.OPCPropertyMismatch_Load);
            this.m_groupPreivew.ResumeLayout(false);
            this.m_panelPreview.ResumeLayout(false);
            this.m_groupGrid.ResumeLayout(false);
            this.m_groupGrid.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OPCDataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }//End of class OPCPropertyMismatch
}
