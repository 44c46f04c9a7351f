/*
 * Lets the user choose an iso type and edit the per-style settings used to create isos: output
 * folder, revision, overwrite flag and the one-drawing choice. The host fills the iso type list.
 * Selecting a type loads that style's saved config into one shared settings object, copies its
 * values to the controls and sets the default output folder for quick or production isos. The
 * Options dialog edits the same object. Reading ContextualIsoUserSettings validates the output
 * folder and copies the controls back into the settings, giving null on failure.
 */
#pragma warning disable IDE1006
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPIsoCommon;
using PnPIsoFilters;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Interaction logic for IsoSettingsPanel.xaml
    /// </summary>
    public partial class IsoSettingsPanel : UserControl
    {
        #region Members
        private Window m_parentWindow = null;
        private bool m_bShowRevision = true;
        private bool m_bIsQuickIso = true;
        /// <summary>
        /// A single settings instance shared with the Options dialog. Style loading, display
        /// refresh and the final read-back all work on it.
        /// </summary>
        ContextDependentIsoUserSettings m_ContextualIsoUserSettings = new ContextDependentIsoUserSettings();
        /// <summary>
        /// Bound as the iso type combo's ItemsSource, so changes to this collection show in the
        /// list directly.
        /// </summary>
        ObservableCollection<string> m_isoTypes = new ObservableCollection<string>();
        #endregion

        #region Constructor
        public IsoSettingsPanel(Window parent, bool isQuickIso, bool bShowRevision = true)
        {

            InitializeComponent();
            m_parentWindow = parent;
            m_bIsQuickIso = isQuickIso;
            m_bShowRevision = bShowRevision;
            // Must run after InitializeComponent, because it fills controls that the XAML creates.
            ExtraInitialize(m_bShowRevision);
        }
        private void ExtraInitialize(bool bShowRevision = true)
        {
            // These two resource strings are also the values compared when the one-drawing flag is
            // read or set, so the combo must hold them unchanged.
            m_combobox_creation_type.Items.Add(Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE);
            m_combobox_creation_type.Items.Add(Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_SHEET);

            ComboBox_IsoType.ItemsSource = m_isoTypes;
            // When the revision controls are hidden, the revision number is neither displayed nor
            // written back.
            if (!bShowRevision)
            {
                RevisionGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Selecting the first entry fires the selection handler, which loads that style. With an
        /// empty array the list stays empty and nothing is selected here.
        /// </summary>
        public void setAvailableIsoTypes(string[] isoTypes)
        {
            m_isoTypes?.Clear();

            foreach (var isoType in isoTypes)
            {
                m_isoTypes.Add(isoType);
            }
            if (m_isoTypes.Count > 0)
            {
                ComboBox_IsoType.SelectedItem = m_isoTypes[0];
            }
        }
        public void setSelectedIsoType(string name)
        {
            // A name not in the list is ignored, and the current selection stays.
            if (m_isoTypes.Contains(name))
            {
                ComboBox_IsoType.SelectedItem = name;
            }
        }
        #endregion

        #region Button Event
        private void Button_OutputDirectory_Click(object sender, RoutedEventArgs e)
        {
            string selectedPath;
            string titleMessage = Properties.Resources.ISO_SelectQuickIsoDir;
            if (selectFolder(out selectedPath, titleMessage))
            {
                PlantProject currentProject = PlantApplication.CurrentProject;
                // Without a current project, the chosen folder is dropped and the text box keeps
                // its value.
                if (currentProject == null)
                    return;
                string projectDirectory = Path.GetDirectoryName(currentProject.FileName);
                textBox_OutputDirectory.Text = selectedPath;
            }
        }
        public static bool selectFolder(out string sSelectedPath, string sTitle)
        {
            // Uses the AutoCAD file dialog with folders allowed in the file view, so a folder can
            // be picked. On cancel the out path stays empty and false is returned.
            sSelectedPath = string.Empty;

            Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags flags =
                 Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles |
                 Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.NoUrls |
                 Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowFoldersInFileView;
            Autodesk.AutoCAD.Windows.OpenFileDialog browseFolder =
                 new Autodesk.AutoCAD.Windows.OpenFileDialog(sTitle, "", "", "P3DQuickIsoBrowseFolderDialog", flags);
            if (browseFolder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                sSelectedPath = browseFolder.Filename;
                return true;
            }
            return false;
        }
        #endregion

        #region ComboBox Event
        private void ComboBox_IsoType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var combobox = sender as ComboBox;
            // A null selection is ignored.
            if (combobox?.SelectedItem == null)
                return;
            string name = ComboBox_IsoType.SelectedItem.ToString();
            // Loading must come before InitializeDisplay so that the controls show the new style's
            // values. The output folder is then reset to the style's default, replacing any folder
            // the user typed.
            LoadStyleSetting(name);
            InitializeDisplay();

            string DefaultOutputDir;
            if (m_bIsQuickIso)
            {
                DefaultOutputDir = PnPIsoFilePathsManager.GetQuickIsoDrawingsPath(name);
            }
            else
            {
                DefaultOutputDir = PnPIsoFilePathsManager.GetProductionIsoDrawingsPath(name);
            }
            UpdateOutputDir(DefaultOutputDir);
        }
        #endregion

        #region Properties

        public string SelectedIsoType
        {
            get
            {
                if (ComboBox_IsoType.SelectedItem != null)
                {
                    return ComboBox_IsoType.SelectedItem.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public ContextDependentIsoUserSettings ContextualIsoUserSettings
        {
            get
            {
                // Every read revalidates the output folder and copies the controls into the
                // settings. Null means the folder was rejected and a warning was shown, or an
                // exception occurred.
                if (UpdateIsoUserSettings())
                    return m_ContextualIsoUserSettings;
                return null;

            }
        }
        #endregion
        #region Initialize Display
        // This routine is called when the currently selected style is changed. We just re-initialize the dialog to the new values.
        void InitializeDisplay()
        {
            // Only the overwrite flag, the revision and the one-drawing choice are shown here. The
            // output folder is set separately by the selection handler.
            CheckBox_OverwriteExisting.IsChecked = m_ContextualIsoUserSettings.OverwriteExisting;
            if (m_bShowRevision)
            {
                TextBox_RevisionNum.Text = m_ContextualIsoUserSettings.RevisionNumber;
            }

            if (m_ContextualIsoUserSettings.IsoInOneDWG)
            {
                m_combobox_creation_type.SelectedItem = Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE;
            }
            else
            {
                m_combobox_creation_type.SelectedItem = Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_SHEET;
            }
        }
        private void UpdateOutputDir(string NewOutputDir)
        {
            textBox_OutputDirectory.Text = NewOutputDir;
        }
        #endregion

        private void LoadStyleSetting(string isoStyleName)
        {
            PnPIsoTypeSettings isoTypeSettings = PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(isoStyleName);

            // If the style cannot be loaded or has no config, the settings keep their previous
            // values.
            if (isoTypeSettings != null && isoTypeSettings.IsoConfigSettings != null)
            {
                m_ContextualIsoUserSettings.UserSettingsFromConfigDefinition(isoTypeSettings.IsoConfigSettings);
            }
        }

        private void Button_Options_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref so the options dialog edits the same settings object this panel later
            // fills and returns. With no style selected, nothing is opened.
            if (null == ComboBox_IsoType.SelectedItem)
            {
                return;
            }
            QuickIsoOptions quickIsoOptions = new QuickIsoOptions(ref m_ContextualIsoUserSettings, ComboBox_IsoType.SelectedItem.ToString());
            // The parent window's handle makes the dialog modal to it. This panel's controls are
            // not refreshed from the settings afterwards.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new System.Windows.Interop.WindowInteropHelper(m_parentWindow).Handle, quickIsoOptions);
        }

        private void m_combobox_creation_type_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Keeps the one-drawing flag in step while the user changes the combo.
            // UpdateIsoUserSettings sets it again from the same text when the settings are read.
            if (m_combobox_creation_type.Text == Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE)
            {
                m_ContextualIsoUserSettings.IsoInOneDWG = true;
            }
            else
            {
                m_ContextualIsoUserSettings.IsoInOneDWG = false;
            }
        }
        public bool UpdateIsoUserSettings()
        {
            try
            {
                string selectedOutputDir = String.Empty;
                // First, validate Output Dir before storing in user settings
                if (!ISOUIHelper.validateIsoOutputDirectory(textBox_OutputDirectory.Text, out selectedOutputDir)
                    || String.IsNullOrEmpty(selectedOutputDir))
                {
                    System.Windows.MessageBox.Show(
                        Properties.Resources.ISO_OUTPUTDIRECTORY_INVALID,
                        Properties.Resources.ISO_TITLE_ERROR,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                    return false;
                }

                // The validated folder is written back to the text box so the user sees the path
                // that was stored.
                textBox_OutputDirectory.Text = selectedOutputDir;
                m_ContextualIsoUserSettings.OutputDir = textBox_OutputDirectory.Text;

                if (m_bShowRevision)
                {
                    m_ContextualIsoUserSettings.RevisionNumber = TextBox_RevisionNum.Text;
                }

                // DWF creation comes from the helper, not from a control on this panel. An
                // indeterminate overwrite checkbox counts as unchecked.
                m_ContextualIsoUserSettings.CreateDWF = ISOUIHelper.IsCreateDWFEnabled();
                m_ContextualIsoUserSettings.OverwriteExisting = CheckBox_OverwriteExisting.IsChecked ?? false;

                // Don't stop on error.
                m_ContextualIsoUserSettings.StopOnErrors = false;
                m_ContextualIsoUserSettings.IsoInOneDWG = m_combobox_creation_type.Text == Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE;
                return true;
            }
            catch
            {
                // Any exception reports failure without a message, so the settings getter returns
                // null.
                return false;
            }
        }
    }
}
