/*
 * Sets up and maintains an equipment editing dialog, as one part of a partial form class.
 * Initialize runs between BeginRefresh and EndRefresh(true): it builds the snapshot context menu,
 * sorts primitive categories into menus, wires grid edit events to a shared dirty flag and fills
 * the type selector. HippiScaleControls resizes tabs, list rows and the shape size by the monitor
 * DPI scale. The nozzle grid's combo editor is hooked so that choosing an existing nozzle updates
 * the current port index on UIWrapper and refreshes that nozzle's properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ACPUtils;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        private void HippiScaleControls()
        {
            // Only half of the Y scale's excess over 1 is applied, so 1.5 becomes 1.25 and list
            // rows grow less than the tabs do.
            double HY = (HiPPiUtils.GetMonitorDpiYScale() - 1) / 2 + 1;
            double dpiX = HiPPiUtils.GetMonitorDpiXScale();
            double dpiY = HiPPiUtils.GetMonitorDpiYScale();
            // At exactly 100% horizontal scaling the five labels are forced to 8 point, while
            // other scales keep their existing fonts.
            if (dpiX == 1.0)
            {
                label1.Font = new Font(label1.Font.FontFamily, 8, FontStyle.Regular);
                label2.Font = new Font(label2.Font.FontFamily, 8, FontStyle.Regular);
                label5.Font = new Font(label5.Font.FontFamily, 8, FontStyle.Regular);
                label6.Font = new Font(label6.Font.FontFamily, 8, FontStyle.Regular);
                label7.Font = new Font(label7.Font.FontFamily, 8, FontStyle.Regular);
            }
            // Each axis is scaled separately, so a 100x20 tab at 1.5 becomes 150x30, and
            // Convert.ToInt32 rounds to the nearest integer.
            m_Tabs.ItemSize = new Size(Convert.ToInt32(m_Tabs.ItemSize.Width * dpiX), Convert.ToInt32(m_Tabs.ItemSize.Height * dpiY));
            m_EquPrimitiveList.ItemHeight = Convert.ToInt32(m_EquPrimitiveList.ItemHeight * HY );
            m_BtnSnapshot.TextImageRelation = TextImageRelation.ImageAboveText;
            // Unlike the list rows, the shape size takes the full X and Y scales.
            m_ShapeSize.Width = Convert.ToInt32(m_ShapeSize.Width * dpiX);
            m_ShapeSize.Height = Convert.ToInt32(m_ShapeSize.Height * dpiY);
        }

        /// <summary>
        /// The grid can reuse one combo editor, so removing the handler before adding it leaves
        /// exactly one subscription however often the editor is shown.
        /// </summary>
        private void m_NzlProperties_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
            ComboBox cmb = e.Control as ComboBox;
            if (cmb != null) {
                EventHandler eventHandler = cmb_SelectedIndexChanged;
                cmb.SelectedIndexChanged -= eventHandler;
                cmb.SelectedIndexChanged += eventHandler;
            }
        }

        private void cmb_SelectedIndexChanged(object sender, EventArgs e) {
            ComboBox cmb = sender as ComboBox;
            if (cmb != null) {
                // The combo's selected index is used directly as a nozzle index into the selected
                // type.
                Int32 rowIndex = cmb.SelectedIndex;
                EquipmentType selItem = SelectedType;
                if (rowIndex < selItem.Nozzles.Count) {  //确实为其他管口，而不是新增管口行触发，则设置
                    // The index is stored on UIWrapper before the refresh, so other code reading
                    // the current port sees the same nozzle.
                    UIWrapper.m_currentPortIndex = rowIndex;
                    RefreshNozzleProperties(selItem, rowIndex);
                }
            }
        }

        private void UpdateTSMenuItemColor() {
            PaletteTheme paletteTheme = ThemeManager.PaletteSettings.CurrentTheme;
            m_SnapshotTitle.BackColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.MenuBackgroundColor);
            m_SnapshotTitle.ForeColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.MenuTextColor);
            // Every nozzle grid row takes the theme menu background so the rows match the snapshot
            // title.
            foreach (DataGridViewRow dgvr in m_NzlProperties.Rows) {
                dgvr.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.MenuBackgroundColor);
            }
        }

        public void Initialize()
        {
            Application.EnableVisualStyles();

            BeginRefresh();

            // The flag is cleared here, and the CellEndEdit handlers wired below set it again
            // after edits.
            m_Dirty = false;

            m_SnapshotMenu = new ContextMenuStrip();
            this.m_SnapshotTitle = new P3dToolStripMenuTitle();
            m_SnapshotTitle.BackColor = SystemColors.ControlDark;
            m_SnapshotTitle.Size = new Size(237, 22);
            m_SnapshotTitle.Text = Resources.IDS_MNU_TITLE;

            this.m_MoreSnapshots = new PnPThemeToolStripMenuItem();
            m_MoreSnapshots.Image = (Image)HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_MORE_SNAPSHOTS_16");
            m_MoreSnapshots.ImageName = "MORE_SNAPSHOTS_16";
            this.m_SaveSnapshot = new PnPThemeToolStripMenuItem();
            m_SaveSnapshot.Image = (Image)HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SAVE_SNAPSHOTS_16");
            m_SaveSnapshot.ImageName = "SAVE_SNAPSHOTS_16";
            // This must follow creation of m_SnapshotTitle, because the method writes that item's
            // colours.
            UpdateTSMenuItemColor();

            m_SnapshotMenu.SuspendLayout();
            // Items are added in this order, so the title sits above the two snapshot commands.
            this.m_SnapshotMenu.Items.AddRange(new ToolStripItem[] { this.m_SnapshotTitle, m_MoreSnapshots, m_SaveSnapshot });
            this.m_SnapshotMenu.Name = "m_SnapshotMenu";
            this.m_SnapshotMenu.Size = new System.Drawing.Size(238, 76);
            this.m_SnapshotMenu.ItemClicked += new ToolStripItemClickedEventHandler(this.m_SnapshotMenu_ItemClicked);
            // 
            // m_MoreSnapshots
            // 
            this.m_MoreSnapshots.Name = "m_MoreSnapshots";
            this.m_MoreSnapshots.Size = new System.Drawing.Size(237, 22);
            this.m_MoreSnapshots.Text = Resources.IDS_MNU_MORESNAPSHOTS;
            this.m_MoreSnapshots.Click += new EventHandler(this.m_MoreSnapshots_Click);
            // 
            // m_SaveSnapshot
            // 
            this.m_SaveSnapshot.Name = "m_SaveSnapshot";
            this.m_SaveSnapshot.Size = new System.Drawing.Size(237, 22);
            this.m_SaveSnapshot.Text = Resources.IDS_MNU_SAVESNAPSHOT;
            this.m_SaveSnapshot.Click += new EventHandler(this.m_SaveSnapshot_Click);
            m_SnapshotMenu.ResumeLayout(false);

            m_Primitives = EquipmentPrimitives.GetPrimitives();

            // Accessory categories go to the accessory menu, others go to the main menu, and
            // categories for which NeedsHideHead returns true are left out of both.
            foreach (CategoryInfo category in m_Primitives.Values) {
                PnPThemeToolStripMenuItem menuItem = new PnPThemeToolStripMenuItem();
                menuItem.Text = category.DisplayName;
                menuItem.Name = category.Name;
                if (IsEquipmentAccessoryName(menuItem.Name)) {
                    m_EquPrimitivesAccessoryMenu.Items.Add(menuItem);
                } else if (!NeedsHideHead(menuItem.Name)) { 
                    m_EquPrimitivesMenu.Items.Add(menuItem);
                }
            }

            //interfaces
            m_EquPartProperties.CellMouseDown += m_Properties_CellMouseDown;
            m_EquPartProperties.CellBeginEdit += m_EquPartProperties_CellBeginEdit;
            //tooltips
            m_EquPrimitiveUpToolTip = new ControlToolTip();
            m_EquPrimitiveUpToolTip.SetToolTip(m_EquPrimitiveUp, Resources.IDS_TLTP_PRIMITIVEUP);

            m_EquPrimitiveDownToolTip = new ControlToolTip();
            m_EquPrimitiveDownToolTip.SetToolTip(m_EquPrimitiveDown, Resources.IDS_TLTP_PRIMITIVEDOWN);

            m_TypeSelToolTip = new ControlToolTip();
            m_TypeSelToolTip.SetToolTip(m_TypeSel, "");

            // All three property grids share one handler, so an edit end in any of them goes to
            // m_EquSetDirtyFlag.
            m_EquPartProperties.CellEndEdit += new DataGridViewCellEventHandler(this.m_EquSetDirtyFlag);
            m_DatProperties.CellEndEdit += new DataGridViewCellEventHandler(this.m_EquSetDirtyFlag);
            m_EquParameters.CellEndEdit += new DataGridViewCellEventHandler(this.m_EquSetDirtyFlag);

            // The Equipment table is taken from the Piping project part's database and handed to
            // AddDerivedTables.
            Autodesk.ProcessPower.DataObjects.PnPTable equTable = PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase().Tables["Equipment"];
            AddDerivedTables(equTable);

            m_TypeSel.BeginUpdate();
            m_TypeSel.Items.Clear();
            foreach (EquipmentType type in UIWrapper.m_EquipmentHelper.EquipmentPackages)
            {
                // Types whose names start with an underscore, compared ordinally, are never
                // listed.
                if (type.Name.StartsWith("_", StringComparison.Ordinal)) continue;
                m_TypeSel.Items.Add(type);
                // With no selection, the first listed type is selected; otherwise IndexOf returns
                // -1 until UIWrapper.m_selectedType has been added, so the check repeats on each
                // pass until the combo points at it.
                if (SelectedType == null)
                {
                    SetSelectedType(type);
                    m_TypeSel.SelectedIndex = 0;
                }
                else if (m_TypeSel.SelectedIndex == -1) {
                    m_TypeSel.SelectedIndex = m_TypeSel.Items.IndexOf(UIWrapper.m_selectedType); 
                }
            }
            m_TypeSel.EndUpdate();

            // This closes the refresh opened at the start of Initialize.
            EndRefresh(true);
        }
    }
}
