using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;

using Autodesk.ProcessPower.PlantInstance;
using static Autodesk.ProcessPower.PnP3dIsoUI.PnPIsoSettingsAccess;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ProductionIsoCreate : System.Windows.Window
    {
        private ContextDependentIsoUserSettings m_ContextualIsoUserSettings = new ContextDependentIsoUserSettings();
        private System.Collections.Generic.List<string> m_LineNames = null;
        /// <summary>
        /// Filled by setFullLines; it stays null until then, and the create handler reads it for
        /// every checked line.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> m_LineIds = null; // first string is full name; the second string is its PnP db id if exists, otherwise null
        private ObservableCollection<string> m_isoTypes = new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// These delegate types let the Arx-facing progress methods marshal onto the dispatcher
        /// thread.
        /// </summary>
        public delegate void SetTextInvoker(string Text);
        public delegate void StepUpInvoker();
        public delegate void StepToInvoker(double val);

        // interval by which the progress bar steps up for each processed line
        private double m_iProgressStep = 1.0;
        /// <summary>
        /// Set by the create handler to 100 divided by the number of checked lines. For example, 4
        /// lines give 25 per step.
        /// </summary>
        public double ProgressIncrement
        { 
            get { return m_iProgressStep; }
            set { m_iProgressStep = value;}
        }

        public ProductionIsoCreate()
        {
            InitializeComponent();
            ExtraInitialize();

            // wire the event which tells us the item status changes (check changed)
            if (null != LeftPanel_LineNumberControl)
            {
                LeftPanel_LineNumberControl.NotifyParentOnItemChanged += OnLineNumberControlItemChanged;
            }
        }
    
        private void ExtraInitialize()
        {
            // Reads the current project only for its side effect; the value is discarded.
            _ = PlantApplication.CurrentProject;
        
            // progress bar text is invisible by default
            m_labelCancelInfo.Visibility = System.Windows.Visibility.Hidden;

            // add two different creation modes
            m_combobox_creation_type.Items.Add(Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE);
            // The order and text of these two items are compared against the resource strings
            // elsewhere, so both places must use the same resources.
            m_combobox_creation_type.Items.Add(Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_SHEET);

            // set source for l eftside combo box with iso styles
            comboBox_IsoType.ItemsSource = m_isoTypes;
        }

        /// <summary>
        /// An empty array leaves the combo box with no selection; selecting index 0 also runs the
        /// selection-changed handler, which loads that style.
        /// </summary>
        public void setAvailableIsoTypes(string[] isoTypes)
        {
            // clear list before
            if (m_isoTypes != null)
            {
                m_isoTypes.Clear();
            }

            // move them into the combo box of the left dialog side
            foreach (string Type in isoTypes)
            {
                m_isoTypes.Add(Type);
            }

            // select first one
            if (m_isoTypes.Count > 0)
            {
                comboBox_IsoType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Names that are not in the list are ignored, so the current selection stays as it is.
        /// </summary>
        public void setSelectedIsoType(string isoType_Name)
        {
            if (m_isoTypes.Contains(isoType_Name))
            {
                comboBox_IsoType.SelectedItem = isoType_Name;
            }                      
        }

        /// <summary>
        /// Each entry is "lineName;pnpId" or just "lineName". Text after a second ';' is ignored. A
        /// repeated name keeps its last ID but is listed twice. For example, "A-100;42" maps A-100
        /// to 42, and "B-7" maps B-7 to null.
        /// </summary>
        public void setFullLines(System.Collections.Generic.List<string> list)
        {
            m_LineNames = new List<string>();
            m_LineIds = new Dictionary<string, string>();

            // convert decorated string into component of line number and PnP ID
            foreach (string sLine in list)
            {
                string[] parts = sLine.Split(';');
                if (parts != null && parts.Length >= 1)
                {
                    m_LineNames.Add(parts[0]);
                    string sId = (parts.Length > 1) ? parts[1] : null;
                    m_LineIds[parts[0]] = sId;
                }
            }

            // Sorted so that, for example, "L2" comes before "L10".
            m_LineNames.Sort(AlphaNumericSorting.CompareAlphaNumericStrings);

            // populate all center lines to left and center list
            if (null != LeftPanel_LineNumberControl)
            {
                LeftPanel_LineNumberControl.setFullLines(m_LineNames);
            }
        }
          
        public void setCheckedListBox_Lines(System.Collections.Generic.List<string> list)
        {
            if (null != LeftPanel_LineNumberControl)
            {
                LeftPanel_LineNumberControl.setCheckedListBox_Lines(list);
            }
        }

        public void setUnCheckedListBox_Lines(System.Collections.Generic.List<string> list)
        {
            if (null != LeftPanel_LineNumberControl)
            {
                LeftPanel_LineNumberControl.setUnCheckedListBox_Lines(list);
            }
        }

        public void setFilterOnlyChecked(bool bChecked)
        {
            if (null != LeftPanel_LineNumberControl)
            {
                LeftPanel_LineNumberControl.setFilterOnlyChecked(bChecked);
            }
        }

        //Display help
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("CreateProductionIsoDialog");
        }

        /// <summary>
        /// Create is enabled only while at least one line is checked.
        /// </summary>
        private void OnLineNumberControlItemChanged(object sender, System.EventArgs e)
        {
            if (null != LeftPanel_LineNumberControl)
            {
                System.Collections.Generic.List<CheckableItem> checkedItems = LeftPanel_LineNumberControl.getAllCheckedItems();

                if ((null == checkedItems) || (checkedItems.Count <= 0))
                {
                    m_buttonCreate.IsEnabled = false;
                }
                else
                {
                    m_buttonCreate.IsEnabled = true;
                }
            }
        }

        private void UpdateOutputDir(string NewOutputDir)
        {
            m_labelIsometricsPath.Content = NewOutputDir;
        }

        /// <summary>
        /// The button stays disabled after a failed lock or an exception; only the
        /// invalid-directory path and a full run turn it back on.
        /// </summary>
        private async void button_Create_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // disable button until finished
            m_buttonCreate.IsEnabled = false;

            try
            {
                // Check if the directory can be created
                string createdDir = String.Empty;
                // An empty result means the directory could not be validated or created; otherwise
                // the returned path replaces the shown one.
                ISOUIHelper.validateIsoOutputDirectory(m_labelIsometricsPath.Content.ToString(), out createdDir);

                // show message box if status
                if (string.IsNullOrEmpty(createdDir))
                {
                    MessageBox.Show(Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_OUTPUTDIRECTORY_INVALID,
                                    Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_TITLE_ERROR,
                                    System.Windows.MessageBoxButton.OK,
                                    System.Windows.MessageBoxImage.Warning);
                    m_buttonCreate.IsEnabled = true;
                    return;
                }

                // check if createdDirfromvalidation is different to the already configured directory, update the display
                m_labelIsometricsPath.Content = createdDir;
                
                // collect user inputs
                System.Collections.Generic.List<string> checkedLinesNames = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> checkedLinesIDs = new System.Collections.Generic.List<string>();

                // iterate through the list and exact the checked items to be processed
                if (null != LeftPanel_LineNumberControl)
                {
                    System.Collections.Generic.List<CheckableItem> checkedLines = LeftPanel_LineNumberControl.getAllCheckedItems();
                    if ((null != checkedLines) && (checkedLines.Count > 0))
                    {
                        foreach (CheckableItem item in checkedLines)
                        {
                            string sLineName = item.Name;
                            // A line with no PnP ID is passed on by its name instead, so both
                            // lists always have the same length and order.
                            string sLineId = m_LineIds.ContainsKey(sLineName) ? m_LineIds[sLineName] : null;
                            checkedLinesNames.Add(sLineName);
                            checkedLinesIDs.Add((null != sLineId) ? sLineId : sLineName);
                        }
                    }
                }

                // store all in the settings class as a singelton
                IsoUserSettings.PipelinesNames = checkedLinesNames;
                IsoUserSettings.PipelinesPnPIDs = checkedLinesIDs;

                // Throws if no style is selected; the catch then releases the lock.
                IsoUserSettings.IsoType = comboBox_IsoType.SelectedItem.ToString();
                m_ContextualIsoUserSettings.RevisionNumber = textBox_RevisionNumber.Text;
                m_ContextualIsoUserSettings.OutputDir = m_labelIsometricsPath.Content.ToString();
                m_ContextualIsoUserSettings.IssueDWGs = false;   // automatic publish not supported in production iso
                m_ContextualIsoUserSettings.CreateDWF = ISOUIHelper.IsCreateDWFEnabled(); // value from menu command, user interface only provides options for this in quick iso.
                m_ContextualIsoUserSettings.OverwriteExisting = checkBox_OverwriteExisting.IsChecked ?? false;
                // Taken from the current combo text, not from the value cached by the selection
                // handler, so what is on screen wins.
                m_ContextualIsoUserSettings.IsoInOneDWG = (m_combobox_creation_type.Text == Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE);
                IsoUserSettings.ContextDependentSettings = m_ContextualIsoUserSettings;

                // indicate to Pcf2Dwg plugin that we are using the production iso commands
                ISOUIUtils.IsQuickIso = false;

                // proceed with reserving a file number, as CREATEISO needs this
                if (false == Commands.LockIso())
                {
                    return;
                }

                // clear the local model files, before going on with the creation
                if (m_ContextualIsoUserSettings.OverwriteExisting)
                {
                    try
                    {
                        // Runs only with overwrite on. Failures here are swallowed so creation
                        // still goes ahead.
                        CleanupLocalFiles(IsoUserSettings.IsoType, checkedLinesNames);
                    }
                    catch { }
                }

                // show progress indicator
                ProgressBarGrid.Visibility = System.Windows.Visibility.Visible;
                // checkedLinesNames is never empty here, since Create is enabled only with a
                // checked line; an empty list would throw.
                UpdateProgressText(checkedLinesNames[0]);
                // Each Arx ProgressStep adds this, so the bar reaches 100 after the last line.
                m_iProgressStep = (double)100.0 / checkedLinesNames.Count;

                // Yields at render priority so the progress grid is drawn before the Arx call
                // blocks the UI thread.
                await Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Render);

                // call Arx to start iso creation
                Commands.callArx_StartProductionIso();

                // write also in the Project part setting in myLastIsoTypes section
                ISOUIUtils.WriteISOConfigContentToMlt("PRODISO", comboBox_IsoType.SelectedItem.ToString(), m_ContextualIsoUserSettings.IsoInOneDWG);

                // The pause lets the progress display be seen before DialogResult closes the
                // window.
                await System.Threading.Tasks.Task.Delay(2000);

                // close the dialog and leave the veto list
                this.DialogResult = true;

                // finished, enable dialog again
                m_buttonCreate.IsEnabled = true;
            }
            catch
            {
                Commands.unLockIso();
            }
        }

        /// <summary>
        /// Only runs when signed in to the document server. Local copies of controlled drawings
        /// that are not checked out by this user are made writable and deleted; drawings checked
        /// out by this user are kept.
        /// </summary>
        private void CleanupLocalFiles(string style, List<string> pipelines)
        {
            DocumentServer dServer = PlantApplication.CurrentProject.DocumentService;
            if ((null != dServer) && (dServer.SignedIn))
            {
                IsoProject IProject = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Iso"] as IsoProject;
                if (null != IProject)
                {
                    foreach (string pipeline in pipelines)
                    {
                        List<PnPProjectDrawing> drawings = IProject.SelectDrawingsByLinenumberType(style, pipeline);
                        if (null != drawings)
                        {
                            foreach (PnPProjectDrawing drawing in drawings)
                            {
                                if (dServer.IsUnderDocumentControl(drawing) &&
                                    !dServer.CheckedOutByMe(drawing))
                                {
                                    string SourcePath = dServer.LocalResolvedFilePath(drawing);
                                    if (File.Exists(SourcePath))
                                    {
                                        try
                                        {
                                            // Clears read-only so that Delete can remove the file;
                                            // per-file failures are ignored.
                                            File.SetAttributes(SourcePath, FileAttributes.Normal);
                                            File.Delete(SourcePath);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void CloudMgr_UpdateProcessingStatusEvent(string id, string status)
        {
            IsoCloudInformationDlg.UpdateIsoCloudInformation(id, status);
        }
        
         private void CloudMgr_UpdatePCFUploadStatusEvent(int status, int successCount)
        {
            IsoCloudInformationDlg.Update_Uploading(status, successCount);
        }
       
        private void CloudMgr_UpdateIsoDownloadedStatusEvent(string requestId)
        {
            IsoCloudInformationDlg.Update_Downloaded(requestId);
        }

        private void button_Cancel_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loading the style first lets InitializeDisplay show that style's saved overwrite,
        /// revision and split mode.
        /// </summary>
        private void m_isoTypeCombBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            LoadStyleSetting(comboBox_IsoType.SelectedItem.ToString());
            InitializeDisplay();

            // show outputpath to user for curretn production iso style
            string ProductionIsoPath = PnPIsoFilePathsManager.GetProductionIsoDrawingsPath(comboBox_IsoType.SelectedItem.ToString());
            UpdateOutputDir(ProductionIsoPath);
        }

        private void m_combobox_creation_type_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // store selection in settings class, Single Dwg for each production iso, or iso per line/sheet
            if (m_combobox_creation_type.Text == Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE)
            {
                m_ContextualIsoUserSettings.IsoInOneDWG = true;
            }
            else
            {
                m_ContextualIsoUserSettings.IsoInOneDWG = false;
            }
        }

        private void m_buttonHelp_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void button_Options_Click(object sender, RoutedEventArgs e)
        {
            // The options dialog gets the shared settings object, so any edits it makes go into
            // the settings Create uses.
            if (null == comboBox_IsoType.SelectedItem)
            {
                return;
            }
            QuickIsoOptions quickIsoOptions = new QuickIsoOptions(ref m_ContextualIsoUserSettings, comboBox_IsoType.SelectedItem.ToString());
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new WindowInteropHelper(this).Handle, quickIsoOptions);
        }

        /// <summary>
        /// load the settings, make sure that configuration options, changed since last time around, are read, and
        /// stored in the settings class
        /// </summary>
        /// <param name="isoStyleName"></param>
        private void LoadStyleSetting(string isoStyleName)
        {
            // The cache is cleared so that config changes made since the last load are read again.
            IsoSettingsManager.ClearIsoSettings();
            PnPIsoTypeSettings IsoTypeSettings = IsoSettingsManager.LoadIsoSettings(isoStyleName);
            if ((null != IsoTypeSettings) && (null != IsoTypeSettings.IsoConfigSettings))
            {
                m_ContextualIsoUserSettings.UserSettingsFromConfigDefinition(IsoTypeSettings.IsoConfigSettings);
            }
        }
        private void InitializeDisplay()
        {
            checkBox_OverwriteExisting.IsChecked = m_ContextualIsoUserSettings.OverwriteExisting;
            textBox_RevisionNumber.Text = m_ContextualIsoUserSettings.RevisionNumber;
            // ISO creation in one or several files in a production iso?
            if (m_ContextualIsoUserSettings.IsoInOneDWG)
            {
                m_combobox_creation_type.SelectedItem = Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_LINE;
            }
            else
            {
                m_combobox_creation_type.SelectedItem = Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PROD_ISO_CREATE_TYPE_SHEET;
            }
        }

        #region Progress information

        private void m_labelIsometricsPath_MouseEnter(object sender, MouseEventArgs e)
        {
            // if sth is longer than the available space of the control, there should be mouse over for display of full path.
            m_labelIsometricsPath.ToolTip = m_labelIsometricsPath.Content;
        }

        /// <summary>
        /// async void: callers do not wait for the delay, so the bar moves on at once and the next
        /// step is not held back.
        /// </summary>
        private async void Progress()
        {
            m_isoProgressBar.Value += m_iProgressStep;

            await Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Render);

            // provide enough time for user to read
            await System.Threading.Tasks.Task.Delay(5000);
        }

        private async void ProgressComplete()
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
            m_isoProgressBar.Value = 100.0;

            // show message about completion
            m_isoProgressBarText.Text = Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PCF_CREATION_COMPLETE;

            // let now the dispatcher handle the progress changed, such that the user can see it sooner.
            await Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Render);
        }

        private async void MainOperationText(string Text)
        {
            m_isoProgressBarText.Text = Text;

            // let now the dispatcher handle the progress changed, such that the user can see it sooner.
            await Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Render);
        }

        // Interface to Arx
        public void ProgressStep()
        {
            // Invoke blocks the Arx caller until the dispatcher starts Progress, running at render
            // priority.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ProductionIsoCreate.StepUpInvoker(Progress));
        }

        // progress setting when reaching the last pipeline
        public void ProgressStepComplete()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ProductionIsoCreate.StepUpInvoker(ProgressComplete));
        }

        // changes the main operation text which displays the status of the overall pcf generation process
        public void SetMainOperationText(string Text)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ProductionIsoCreate.SetTextInvoker(MainOperationText), Text);
        }

        /// <summary>
        /// Unlike ProgressStep, this runs on the calling thread with no dispatcher marshalling.
        /// Floating-point steps can sum to just under 100, and then the bar is not completed here.
        /// </summary>
        public void UpdateProgress()
        {
            Progress();
            if (m_isoProgressBar.Value >= 100.0)
            {
                ProgressComplete();
            }
        }

        public void UpdateProgressText(string lineNumber)
        {
            // The resource is a format string whose {0} receives the line number.
            string ProgressMessage = String.Format(Autodesk.ProcessPower.PnP3dIsoUI.Properties.Resources.ISO_PCF_CREATION_PROGRESS, lineNumber);
            SetMainOperationText(ProgressMessage);
        }
        #endregion
    }
}
