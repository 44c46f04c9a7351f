/*
 * Lets the user switch the data grid between an Area view and an Object view. The inner combo box
 * has a one-pixel drop-down in the designer, so a click opens a two-item context menu under it
 * instead. Menu item 0 and combo index 0 mean Area, and item 1 and index 1 mean Object. Initialize
 * must be called with the host before use: it loads the saved choice from a project variable. Each
 * menu pick writes the choice back and refreshes the host frame.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.HelpManager;
using Autodesk.ProcessPower.COMInterfaces;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.Windows.Themes;
using Autodesk.AutoCAD.ApplicationServices;
namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPViewTypeComboBox : UserControl
    {
        private IPnPDataGridControlsHost m_parentControl = null;
        /// <summary>
        /// Cached view type; once it holds a value, later Initialize calls keep it and do not read
        /// the project variable again.
        /// </summary>
        private string m_strViewType = string.Empty;
        private const string DM_VIEWTYPE = "DMViewType";
        private const string DM_AREA = "Area";
        private const string DM_OBJECT = "Object";
        public PnPViewTypeComboBox()
        {
            InitializeComponent();
        }

        public void Initialize(IPnPDataGridControlsHost host)
        {
            m_parentControl = host;
            // Without a host nothing is selected, so the menu items keep their designer state.
            if (m_parentControl == null) return;
            Project projectPart = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (projectPart != null && string.IsNullOrEmpty(m_strViewType))
                projectPart.GetProjectVariable(DM_VIEWTYPE, ref m_strViewType);
            // A missing or empty project variable falls back to Object, and any value other than
            // Area (compared ignoring case) also selects Object.
            if (String.IsNullOrEmpty(m_strViewType)) m_strViewType = DM_OBJECT;

            if (String.Compare(m_strViewType, DM_AREA, StringComparison.OrdinalIgnoreCase) == 0)
            {
                (m_contextMenuStrip.Items[0] as ToolStripMenuItem).Checked = true;
                m_comboBox.SelectedIndex = 0;
            }
            else
            {
                (m_contextMenuStrip.Items[1] as ToolStripMenuItem).Checked = true;
                m_comboBox.SelectedIndex = 1;
            }
        }

        private void ShowMenu()
        {
            Point p = new Point();
            p.X = m_comboBox.Left;
            p.Y = m_comboBox.Bottom;
            // The point is in this control's client coordinates, so it is converted to screen
            // coordinates to open the menu right under the combo box's left edge.
            p = this.PointToScreen(p);
            m_contextMenuStrip.Show(p);
        }
        private void m_comboBox_MouseClick(object sender, MouseEventArgs e)
        {
            ShowMenu();
        }

        private void m_contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            item.Checked = true;
            // Every menu entry is cast to ToolStripMenuItem, so only such items may be added to
            // this menu.
            foreach (ToolStripMenuItem i in m_contextMenuStrip.Items)
            {
                if (i != item) i.Checked = false;
            }
            int index = m_contextMenuStrip.Items.IndexOf(item);
            m_comboBox.SelectedIndex = index;

            if (index == 0)
                m_strViewType = DM_AREA;
            else
                m_strViewType = DM_OBJECT;

            Project projectPart = null;
            // The choice is stored only when a project is open; without one it lasts only as long
            // as this control.
            if (PlantApplication.CurrentProject != null)
                projectPart = PlantApplication.CurrentProject.ProjectParts["Piping"];
            if (projectPart != null)
                projectPart.SetProjectVariable(DM_VIEWTYPE, m_strViewType);


            // The host must be a PnPDataGridMainFrame for this cast to succeed.
            if (m_parentControl != null)
                ((PnPDataGridMainFrame)m_parentControl).RefreshFrame(true);
        }

        public void ShowVieTypeControl(bool bVisible)
        {
            m_comboBox.Visible = bVisible;
        }

        public void UpdateCurrentTheme()
        {
            var thisTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = PnPCommonUtilClass.FromMediaColor(thisTheme.PaletteTabBackgroundColor);
            this.ForeColor = PnPCommonUtilClass.FromMediaColor(thisTheme.PaletteTextActiveColor);
            m_contextMenuStrip.BackColor = this.BackColor;
            m_contextMenuStrip.ForeColor = this.ForeColor;
            m_comboBox.BackColor = this.BackColor;
            m_comboBox.ForeColor = this.ForeColor;

        }
    }
}
