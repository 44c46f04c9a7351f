/*
 * Dialog that lets the user pick one name from the sheet names handed to the constructor, and
 * exposes the pick in the public SheetName field. SheetName starts as the first name and follows
 * every selection change. The OK button closes the dialog with an OK result, and Escape closes it.
 * F1 opens a help topic, which ChangeLabelsForCsvFileImport can switch along with the title and
 * label texts.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.DataGrid
{
	public partial class SheetSelectionDlg : Form
	{
        private StringCollection m_SheetNames;
        /// <summary>
        /// Stays null when the list of names is empty.
        /// </summary>
        public string SheetName;

        private string m_HelpTopic = "SheetSelectionDialog";


        public SheetSelectionDlg(StringCollection SheetNames)
		{
			InitializeComponent();
            m_SheetNames = SheetNames;
            PopulateSheetNames();
			
            HiPPiScaleControls();
		}
	
        private void HiPPiScaleControls()
        {
            // Only a tenth of the extra DPI scale is applied: a monitor scale of 1.5 gives (1.5 -
            // 1) / 10 + 1 = 1.05, so the form grows by 5 percent.
            double HpXScale = ((HiPPiUtils.GetMonitorDpiXScale(System.IntPtr.Zero) - 1) / 10) + 1;
            double HpYScale = ((HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero) - 1) / 10) + 1;
            this.Size = new Size(Convert.ToInt32(this.Width * HpXScale),Convert.ToInt32(this.Height * HpYScale));
        }

        public void ChangeLabelsForCsvFileImport()
        {
            this.Text = PnPDataGrid.Properties.Resources.IDS_REPORT_DLG_TITLE;
            this.label1.Text = PnPDataGrid.Properties.Resources.IDS_REPORT_LABEL;
            m_HelpTopic = "ProjectReportSelectionDialog";
        }
        private void PopulateSheetNames()
        {
            foreach(string sheet in m_SheetNames)
            {
                m_cbSheetNames.Items.Add(sheet);
            }
            if (m_cbSheetNames.Items.Count > 0)
            {
                m_cbSheetNames.SelectedIndex = 0;
                SheetName = (string)m_cbSheetNames.Items[0];
            }
        }

        private void m_cbSheetNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_cbSheetNames.SelectedIndex >= 0)
            {
                SheetName = (string)m_cbSheetNames.SelectedItem;
            }
        }

        private void SheetSelectionDlg_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)
            {
                //If escape character is pressed closing the dialog box
                this.Close();
            }
        }

        private void SheetSelectionDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Any error from the help call is swallowed so it does not leave the handler.
            try
            {
                if (false == String.IsNullOrEmpty(m_HelpTopic))
                    HelpClass.InvokeHelp(m_HelpTopic);
            }
            catch (Exception) { }
        }
    }
}
