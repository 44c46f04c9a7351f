/*
 * Builds the import dialog, sets its minimum size from the monitor DPI, exposes the file box and
 * settings list as InputFile and SettingName, and fills the list on Load. The host constructor
 * keeps m_dlgType at SelectionList, so Load hides the settings row. The other constructor sets no
 * host, so ParentControl is null and the list shows only the displayed-data entry.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataLinkManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.HiPPI;
using PnPDataGrid.Properties;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPImportDataDlg : Form
    {
        private IPnPDataGridControlsHost m_host = null;
        private string m_sActiveNode = string.Empty;

        private ExportDlgType m_dlgType = ExportDlgType.SelectionList;

        public PnPImportDataDlg(IPnPDataGridControlsHost host, string sActiveNode)
        {
            m_host = host;
            InitializeComponent();
            // The scaling reads Width and Height, which are set only after InitializeComponent has
            // applied the resources.
            HippiScaleControls();
            m_sActiveNode = sActiveNode;
        }

        public PnPImportDataDlg(ExportDlgType dlgType = ExportDlgType.SelectionList)
        {
            InitializeComponent();
            HippiScaleControls();
            m_dlgType = dlgType;
        }

        /// <summary>
        /// Width grows by one twentieth of the DPI excess and height by half of it; at 1.5 scale
        /// that is 1.025 and 1.25.
        /// </summary>
        private void HippiScaleControls()
        {
            // We always assume that the dialog will appear on the primary monitor.
            double dWidthScale = (HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) - 1) / 20 + 1;
            // For example, a Y scale of 1.5 gives (0.5 / 2) + 1 = 1.25, so a form 200 pixels high
            // gets a minimum height of 250.
            double dHeightScale = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 2 + 1;
            MinimumSize = new System.Drawing.Size(Convert.ToInt32(dWidthScale*Width), Convert.ToInt32(dHeightScale*Height));
        }

        public IPnPDataGridControlsHost ParentControl
        {
            get
            {
                return m_host;
            }
        }

        public string InputFile
        {
            get
            {
               // Only the getter trims, so "  a.csv " reads back as "a.csv" while the box still
               // shows the spaces.
               return m_textBoxFile.Text.Trim();
            }
            set
            {
                m_textBoxFile.Text = value;
            }
        }

        public string SettingName
        {
            get
            {
                // This returns null when nothing is selected.
                return (string) m_comboBoxSettings.SelectedItem;
            }
            set
            {
                m_comboBoxSettings.SelectedItem = value;
            }
        }

        private void ImportDataDlg_Load(object sender, EventArgs e)
        {
            if (m_dlgType == ExportDlgType.SelectionList)
            {
                m_labelSettings.Visible = false;
                m_comboBoxSettings.Visible = false;
            }
            else
            {
                m_comboBoxSettings.Items.Add(Resources.IDS_DISPLAYED_DATA);
                Project project = null != ParentControl ? ParentControl.ProjectPart : null;
                // Saved import and export maps are listed only for hosts that are not custom
                // views.
                if (null != ParentControl && PnPControlType.CustomView != ParentControl.ControlType)
                {
                    if (null != project && null != project.ImportExportMaps)
                    {
                        foreach (PnPMap map in project.ImportExportMaps)
                        {
                            m_comboBoxSettings.Items.Add(map.Name);
                        }
                    }
                }

                if (null != ParentControl && PnPControlType.CustomView == ParentControl.ControlType)
                {
                    // Custom views keep only the displayed-data entry and cannot change it.
                    this.m_comboBoxSettings.Enabled = false;
                }
                // The list is sorted, so the default is chosen by value and not by index.
                m_comboBoxSettings.SelectedItem = Resources.IDS_DISPLAYED_DATA;
                m_toolTip.SetToolTip(m_comboBoxSettings, Resources.IDS_DISPLAYED_DATA_DESC);
            }
        }
    }
}
