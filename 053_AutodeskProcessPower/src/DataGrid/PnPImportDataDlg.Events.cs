/*
 * Handlers for the import dialog, which read and write the chosen path through InputFile, the
 * trimmed text of the file box. Browse opens the shared AcPpDataGrid file picker with its
 * import-info popup switched off, then puts the original flag back. Each text change decides
 * whether OK is enabled. OK checks the directory, extension, reserved name and existence before it
 * closes the dialog with DialogResult.OK. KeyDown, which gets keys first because KeyPreview is on,
 * adds Alt shortcuts and runs Enter, Escape and F1 through the same handlers the buttons use.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Autodesk.ProcessPower.DataLinkManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using PnPDataGrid.Properties;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPImportDataDlg : Form
    {
        private void m_buttonBrowse_Click(object sender, EventArgs e)
        {
            string sFullName = string.Empty;
            AcPpDataGrid.SetCapture(this.Handle);
            // The static flag is saved and cleared so the picker does not show its import-info
            // dialog, and it is restored below.
            bool bShowImportInfoDlg  = AcPpDataGrid.m_bShowImportInfoDlg;            
            AcPpDataGrid.m_bShowImportInfoDlg = false;
            if (AcPpDataGrid.ShowImportDlg(out sFullName))
            {
                // Setting InputFile changes the text box, which raises TextChanged and so
                // re-checks whether OK is enabled.
                InputFile = sFullName;
            }
            AcPpDataGrid.m_bShowImportInfoDlg = bShowImportInfoDlg;
        }

        private void m_buttonOK_Click(object sender, EventArgs e)
        {
            // A bare name such as "data.csv" gives an empty directory, which falls back to My
            // Documents below.
            string directory = Path.GetDirectoryName(InputFile);
            string file = Path.GetFileName(InputFile);

            if (string.IsNullOrEmpty(directory))
            {
                directory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            if (!Directory.Exists(directory))
            {
                MessageBox.Show(Resources.IDS_ENTER_VALID_DIR, Resources.IDS_EXCEL_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The FileInfo constructor can throw on a malformed name, and the catch below
                // reports that as an invalid file name.
                FileInfo fileInfo = new FileInfo(file);
                // The comparison is ordinal and ignores case, so "report" becomes "report.xlsx"
                // and "data.CSV" is kept as it is.
                if (String.Compare(fileInfo.Extension, ".csv", StringComparison.OrdinalIgnoreCase) != 0 &&
                    String.Compare(fileInfo.Extension, ".xlsx", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    file += ".xlsx";
                }
            }
            catch
            {
                MessageBox.Show(Resources.IDS_ENTER_VALID_FILENAME, Resources.IDS_EXCEL_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only the name without its extension is checked, so "report.xlsx" is tested as
            // "report".
            if (file != null && PnPCommonMgdHelper.IsReservedNames(Path.GetFileNameWithoutExtension(file)))
            {
                MessageBox.Show(string.Format(Resources.IDS_EXPORT_REPORT_RESERVED, file), Resources.IDS_EXCEL_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // For example, "data.csv" typed alone becomes the My Documents path plus "data.csv",
            // and InputFile is rewritten to that full path for the caller.
            string sFullFileName = Path.Combine(directory, file);
            if (File.Exists(sFullFileName))
            {
                InputFile = sFullFileName;
                // Setting DialogResult closes the modal form, and this happens only when the file
                // exists, so a missing file leaves the dialog open.
                base.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(Resources.IDS_ENTER_VALID_FILENAME, Resources.IDS_EXCEL_ImportErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        private void m_textBoxFile_TextChanged(object sender, EventArgs e)
        {
            string text = this.InputFile;

            // OK stays disabled for empty or whitespace-only text, because InputFile trims the
            // text first.
            if (!string.IsNullOrEmpty(text) &&
                PnPCommonMgdHelper.IsFullNameValid(text))
            {
                m_buttonOK.Enabled = true;
            }
            else
            {
                m_buttonOK.Enabled = false;
            }
        }

        private void PnPImportDataDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt == true)
            {
                // The key enum is compared by its name, so "F" matches Keys.F.
                if (e.KeyCode.ToString() == "F")
                {
                    m_textBoxFile.Focus();
                    m_textBoxFile.SelectAll();
                    return;
                }
                if (e.KeyCode.ToString() == "S")
                {
                    m_comboBoxSettings.Focus();
                    m_comboBoxSettings.DroppedDown = true;
                    return;
                }
            }
            else
            {
                // While the settings list is open, Enter and Escape go to the combo box and only
                // F1 is handled here.
                if (m_comboBoxSettings.DroppedDown == false)
                {
                    // Enter reaches the OK handler only when OK is enabled, so it runs the same
                    // checks as a click.
                    if (e.KeyValue == Convert.ToInt32(Keys.Enter) && this.m_buttonOK.Enabled == true)
                    {
                        m_buttonOK_Click(sender, e);
                        return;
                    }
                    if (e.KeyValue == Convert.ToInt32(Keys.Escape))
                    {
                        this.DialogResult = DialogResult.Cancel;
                        return;
                    }
                    if (e.KeyCode == Keys.F1)
                    {
                        m_buttonHelp_Click(sender, e);
                        return;
                    }
                }
                else
                {
                    if (e.KeyCode == Keys.F1)
                    {
                        m_buttonHelp_Click(sender, e);
                    }
                }
            }
        }

        private void m_buttonHelp_Click(object sender, EventArgs e)
        {
            HelpClass.InvokeHelp("ImportDataDialog");
        }


        /// <summary>
        /// The built-in displayed-data entry is never a map name, so selecting it takes the default
        /// description branch.
        /// </summary>
        private void m_comboBoxSettings_SelectedValueChanged(object sender, EventArgs e)
        {
            // Set the description as a tooltip
            if (null != this.ParentControl.ProjectPart && 
                null != ParentControl.ProjectPart.ImportExportMaps &&
                ParentControl.ProjectPart.ImportExportMaps.Contains(this.SettingName))
            {
                PnPMap map = ParentControl.ProjectPart.ImportExportMaps[SettingName];
                m_toolTip.SetToolTip(m_comboBoxSettings, map.Description);
            }
            else
            {
                m_toolTip.SetToolTip(m_comboBoxSettings, Resources.IDS_DISPLAYED_DATA_DESC);
            }
        }        
    }
}
