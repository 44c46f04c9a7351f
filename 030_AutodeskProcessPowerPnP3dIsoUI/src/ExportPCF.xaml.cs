/*
 * Shows a dialog that collects pipeline lines for PCF export and an output folder, then starts the
 * export. The caller passes "displayname;pnpid" strings to setFullLines, which keeps a sorted name
 * list and a name-to-ID map and gives only the names to the line-number control. The checked,
 * unchecked and filter setters pass straight through to that control, and its item-changed
 * notification turns the Create button on or off. Create checks the folder, stores the chosen
 * names, IDs and folder in IsoUserSettings, closes the window and calls Commands.callArx_StartPCF.
 * If any exception is thrown there, it calls Commands.unLockIso instead.
 */
using Window = System.Windows.Window;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{

    public partial class ExportPCF : Window
    {
        // Line display names list for control
        private List<string> m_LineNames;
        
        // Dictionary to map display name to PnP ID
        private Dictionary<string, string> m_LineIds;


        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent writes into the
        /// output-folder text box that it creates.
        /// </summary>
        public ExportPCF()
        {
            InitializeComponent();
            ExtraInitializeComponent();

            // Subscribe to LineNumberControl's parent notification event
            if (UpPanel_LineNumberControl != null)
            {
                // Without this subscription the Create button never reacts to checking or
                // unchecking lines.
                UpPanel_LineNumberControl.NotifyParentOnItemChanged += OnLineNumberControlItemChanged;
            }
        }

        private void ExtraInitializeComponent()
        {
            textBox_OutputDir.Text = GetProjectLocation();
        }

        /// <summary>
        /// Sets the full list of lines
        /// </summary>
        /// <param name="list">List of strings format "displayname;pnpid" </param>
        public void setFullLines(List<string> list)
        {
            // Each call starts with new collections, so lines from an earlier call are dropped and
            // not merged.
            m_LineNames = new List<string>();
            m_LineIds = new Dictionary<string, string>();
            
            foreach (string item in list)
            {
                // Split by semicolon to separate display name and PnP ID
                string[] parts = item.Split(';');
                if (parts != null && parts.Length >= 1)
                {
                    string displayName = parts[0];
                    // "L1;X9" gives name "L1" and ID "X9", and "L1;X9;Z" also gives ID "X9". A
                    // plain "L1" gives a null ID. With duplicate names, the name is listed twice
                    // but the map keeps the last ID.
                    string pnpId = parts.Length > 1 ? parts[1] : null;
                    
                    // Store display name for UI
                    m_LineNames.Add(displayName);
                    
                    // Store the PnP ID for internal use
                    m_LineIds[displayName] = pnpId;
                }
            }
            
            // Sort the display names in alphanumeric order
            m_LineNames.Sort(AlphaNumericSorting.CompareAlphaNumericStrings);
            
            // Set available items
            if (UpPanel_LineNumberControl != null)
            {
                // The control gets only the sorted display names. The IDs stay in m_LineIds, where
                // Create looks them up by name.
                UpPanel_LineNumberControl.setFullLines(m_LineNames);
            }
        }
        
        /// <summary>
        /// Sets the checked items list
        /// </summary>
        /// <param name="list">List of displayNames</param>
        public void setCheckedListBox_Lines(List<string> list)
        {
            if (UpPanel_LineNumberControl != null)
            {
                UpPanel_LineNumberControl.setCheckedListBox_Lines(list);
            }
        }
        
        /// <summary>
        /// Sets the unchecked items list
        /// </summary>
        /// <param name="list">List of displayname strings</param>
        public void setUnCheckedListBox_Lines(List<string> list)
        {
            if (UpPanel_LineNumberControl != null)
            {
                UpPanel_LineNumberControl.setUnCheckedListBox_Lines(list);
            }
        }

        public void setFilterOnlyChecked(bool bChecked)
        {
            if (UpPanel_LineNumberControl != null)
            {
                UpPanel_LineNumberControl.setFilterOnlyChecked(bChecked);
            }
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("EXPORTPCFDIALOG");
        }

        /// <summary>
        /// Returns an empty string when no project is open. Otherwise it returns the folder of the
        /// project file with a trailing backslash, so "C:\P\proj.xml" gives "C:\P\".
        /// </summary>
        public static string GetProjectLocation()
        {
            string projectLocation = string.Empty;

            if (PlantApplication.CurrentProject != null)
            {
                projectLocation = Path.GetDirectoryName(PlantApplication.CurrentProject.FileName);

                if (!projectLocation.EndsWith(@"\", StringComparison.Ordinal))
                {
                    projectLocation += @"\";
                }
            }
            return projectLocation;
        }

        private void OnLineNumberControlItemChanged(object sender, EventArgs e)
        {
            // Enable/disable Create button based on whether there are any checked items
            if (UpPanel_LineNumberControl != null)
            {
                var checkedItems = UpPanel_LineNumberControl.getAllCheckedItems();
                // Create is enabled only while at least one line is checked. A null list counts as
                // none.
                m_buttonCreate.IsEnabled = (checkedItems != null && checkedItems.Count > 0);
            }
            else
            {
                m_buttonCreate.IsEnabled = false;
            }
        }

        private void button_Create_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string outputDir = string.Empty;

                // On success, outputDir holds the checked folder, which then replaces the typed
                // text and is saved as the PCF output folder.
                bool validateRet = ISOUIHelper.validatePCFOutputDirectory(textBox_OutputDir.Text, out outputDir);

                if (!validateRet)
                {
                    MessageBox.Show(Properties.Resources.ISO_OUTPUTDIRECTORY_INVALID, Properties.Resources.ISO_TITLE_ERROR, MessageBoxButton.OK, MessageBoxImage.Warning);
                    textBox_OutputDir.SelectAll();
                    textBox_OutputDir.Focus();
                    return;
                }

                textBox_OutputDir.Text = outputDir;
                IsoUserSettings.PCFOutputDir = outputDir;

                // Get the display names and PnP IDs of the checked pipelines
                List<string> pipelines = new List<string>();
                List<string> pipelineIds = new List<string>();
                // If the control is not a LineNumberControl, the cast gives null. Reading Count
                // then throws, and the catch block unlocks.
                List<CheckableItem> checkedItems = (UpPanel_LineNumberControl as LineNumberControl).getAllCheckedItems();
                if (checkedItems.Count > 0)
                {
                    foreach (CheckableItem item in checkedItems)
                    {
                        string displayName = item.Name;
                        // A name that is not in the map, or that has a null ID, is exported under
                        // its display name (see the next lines), so both lists always stay the
                        // same length and order.
                        string pnpId = m_LineIds.ContainsKey(displayName) ? m_LineIds[displayName] : null;
                        
                        pipelines.Add(displayName);
                        pipelineIds.Add(pnpId ?? displayName); // Fall back to display name if no PnP ID
                    }
                }

                // The settings are stored before the window closes and the export starts, so the
                // export call can read them.
                IsoUserSettings.PipelinesPnPIDs = pipelineIds;
                IsoUserSettings.PipelinesNames = pipelines;
                IsoUserSettings.IssueDWGs = false;
                // The dialog closes before the export begins, so it is not on screen while the
                // export runs.
                this.Close();

                // Once this call returns, the per-run options are reset so the next export starts
                // from defaults.
                Commands.callArx_StartPCF(pipelines, pipelineIds);

                // reset settings
                IsoUserSettings.RunCurrentDrawingOnly = false;
                // Reset the break attributes as well.
                IsoUserSettings.BreakAttributes.Clear();

            }
            catch
            {
                // The exception is not reported or rethrown. The only handling is to unlock.
                Commands.unLockIso();
            }
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void m_buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void button_Browse_Click(object sender, RoutedEventArgs e)
        {
            // Open File Browser
            string output = string.Empty;
            // Allows choosing a folder instead of a file, and opens at the given default folder.
            OpenFileDialog.OpenFileDialogFlags flgs = OpenFileDialog.OpenFileDialogFlags.AllowFoldersSelection |
                                                      OpenFileDialog.OpenFileDialogFlags.ForceDefaultFolder |
                                                      OpenFileDialog.OpenFileDialogFlags.NoMyPlacesShortCuts;

            OpenFileDialog op = new OpenFileDialog(Properties.Resources.ISO_ExportPCFDialogName, GetProjectLocation(), null, "ExportPCF", flgs);

            // This is the WinForms DialogResult type, not the WPF result, so it is compared with
            // its own OK value.
            System.Windows.Forms.DialogResult dRet = op.ShowDialog();
            if (dRet == System.Windows.Forms.DialogResult.OK)
            {
                output = op.Filename;
                // The chosen path is not checked here. It is checked only when Create is pressed.
                textBox_OutputDir.Text = output;
            }
        }

    }
}
