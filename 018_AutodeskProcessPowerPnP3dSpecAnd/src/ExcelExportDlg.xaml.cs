/*
 * Collects an Excel export target and an export scope, then remembers the chosen folder for the
 * next time the dialog opens. The constructor trims the scope combo to the two entries that fit
 * the caller and fills the path box from saved user settings. OK validates the path and turns it
 * into a full path, maps the combo index to an ExportType, sets DialogResult and writes the folder
 * back to settings. Callers read ExcelFileName and exportType after the dialog returns true.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Forms = System.Windows.Forms;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for ExcelExportDlg.xaml
    /// </summary>
    public partial class ExcelExportDlg : Window
    {
        /// <summary>
        /// Set only by OkButton_Click for combo index 0 or 1; before that, or for any other index,
        /// it keeps the field's default value.
        /// </summary>
        public ExportType exportType => this.m_eExportType;

        /// <summary>
        /// Forces an .xlsx extension by comparing case-insensitively and appending otherwise:
        /// "report" becomes "report.xlsx", "data.xls" becomes "data.xls.xlsx", and "Data.XLSX" is
        /// kept as typed.
        /// </summary>
        public string ExcelFileName
        {
            get
            {
                string ExcelFilename = FilePathTextBox.Text.Trim();
                if (string.Compare(Path.GetExtension(ExcelFilename), ".xlsx", StringComparison.OrdinalIgnoreCase) != 0)
                    ExcelFilename += ".xlsx";

                return ExcelFilename;
            }
        }

        private bool m_bFromCatalogEditor;
        private ExcelImportAndExportSettings m_ExcelSetting;
        private string m_LastExportLocation;
        private ExportType m_eExportType;

        public ExcelExportDlg(bool bFromCatalogEditor) : base()
        {
            InitializeComponent();
            ExtraInitializeComponent(bFromCatalogEditor);
        }

        /// <summary>
        /// The combo holds four entries, two for each caller, and the higher index is removed first
        /// so the lower one does not shift. The catalog editor keeps the third and fourth entries
        /// and the spec editor keeps the first two, so OkButton_Click can map index 0 and 1 for
        /// either caller.
        /// </summary>
        private void ExtraInitializeComponent(bool bFromCatalogEditor)
        {
            //update the icon
            Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
            if (bFromCatalogEditor)
            {
                ExportSettingCombo.Items.RemoveAt(1);
                ExportSettingCombo.Items.RemoveAt(0);
            }
            else
            {
                ExportSettingCombo.Items.RemoveAt(3);
                ExportSettingCombo.Items.RemoveAt(2);
            }
            ExportSettingCombo.SelectedIndex = 0;

            m_bFromCatalogEditor = bFromCatalogEditor;
            ReadExcelImportAndExportSettings();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string FileName = FilePathTextBox.Text.Trim();
            if (FileName == string.Empty || !PnPCommonMgdHelper.IsFullNameValid(FileName))
            {
                System.Windows.MessageBox.Show(Properties.Resources.IDS_FILENAME_ERROR,
                    Properties.Resources.IDS_NEW_INVALID_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // At this point, the name is valid.  Now check that the directory exists, other wise create it if
            // this is OK with the user
            PnPCommonMgdHelper.CheckFileResult checkFileResult = PnPCommonMgdHelper.CheckFileResult.Ok;
            try
            {
                // May rewrite FileName by reference to a full path; if it throws, the click is
                // dropped silently and the dialog stays open.
                checkFileResult = PnPCommonMgdHelper.CheckFullFileName(ref FileName);
            }
            catch (Exception)
            {
                return;
            }

            // Results other than the three listed fall through, and the export goes ahead.
            switch (checkFileResult)
            {
                case PnPCommonMgdHelper.CheckFileResult.Ok:
                    break;
                case PnPCommonMgdHelper.CheckFileResult.BadFilename:
                    System.Windows.MessageBox.Show(Properties.Resources.IDS_FILENAME_ERROR, Properties.Resources.IDS_WARNING);
                    return;
                case PnPCommonMgdHelper.CheckFileResult.BadDrive:
                    System.Windows.MessageBox.Show(Properties.Resources.IDS_FILENAME_ERROR, Properties.Resources.IDS_WARNING);
                    return;
            }

            //File Name Should now be by reference reformatted to its full path name
            FilePathTextBox.Text = FileName;

            // On a modally shown window this closes it and makes ShowDialog return true; the rest
            // of this handler still runs, so the export type and settings are set in the same
            // click.
            DialogResult = true;

            // Index 0 maps to the spec-and-branch-table or current-catalog-filter type and index 1
            // to the full spec or full catalog, depending on which editor opened the dialog.
            switch (ExportSettingCombo.SelectedIndex)
            {
                case 0:
                    if (m_bFromCatalogEditor == false)
                        m_eExportType = ExportType.eSpecAndBranchTable;
                    else
                        m_eExportType = ExportType.eCurrentCatalogFilter;
                    break;
                case 1:
                    if (m_bFromCatalogEditor == false)
                        m_eExportType = ExportType.eFullSpec;
                    else
                        m_eExportType = ExportType.eFullCatalog;
                    break;
                default:
                    break;
            }
            WriteExcelImportAndExportSettings();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SpecsAndCatalogsExportDataDialog");
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens the same help topic as the Help button.
            if (e.Key == Key.F1)
            {
                InvokeHelp();
            }
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Forms.SaveFileDialog saveFileDialog = new Forms.SaveFileDialog();
            saveFileDialog.Title = Properties.Resources.IDS_EXPORT_TO;
            saveFileDialog.Filter = Properties.Resources.IDS_EXPORT_TO_EXCEL_FILTER;
            saveFileDialog.FilterIndex = 1;
            // No overwrite confirmation is shown, so an existing file is accepted as picked.
            saveFileDialog.OverwritePrompt = false;
            if (saveFileDialog.ShowDialog() == Forms.DialogResult.OK)
                FilePathTextBox.Text = saveFileDialog.FileName;
        }

        /// <summary>
        /// Re-reads the stored settings first so that only LastExportedLocation changes. The folder
        /// gets a trailing backslash unless it is already the drive root: C:\out\data.xlsx gives
        /// C:\out\ while C:\data.xlsx gives C:\ unchanged.
        /// </summary>
        private void WriteExcelImportAndExportSettings()
        {
            //intially load settings
            XmlIO_Helper.ReadExcelImportAndExportUserSettingsXML(ref m_ExcelSetting);
            //populate the inputs
            m_LastExportLocation = System.IO.Path.GetDirectoryName(FilePathTextBox.Text);
            //if lastexportlocation is blank then it is at the root level of the drive, then add the backslash back to it
            //because path.getDirectoryName removes backslash
            if (m_LastExportLocation != System.IO.Path.GetPathRoot(FilePathTextBox.Text))
                m_LastExportLocation += @"\";

            m_ExcelSetting.LastExportedLocation = m_LastExportLocation;
            XmlIO_Helper.WriteExcelImportAndExportUserSettingsXML(m_ExcelSetting);
        }

        private void ReadExcelImportAndExportSettings()
        {
            XmlIO_Helper.ReadExcelImportAndExportUserSettingsXML(ref m_ExcelSetting);
            m_LastExportLocation = m_ExcelSetting.LastExportedLocation;

            // An empty saved location leaves the path box as it is.
            if (!string.IsNullOrEmpty(m_LastExportLocation))
            {
                FilePathTextBox.Text = m_LastExportLocation;
            }
        }
    }
}
