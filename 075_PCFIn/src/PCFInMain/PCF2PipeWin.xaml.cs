/*
 * Drives a dialog with two modes, chosen by the constructor flag. In status mode the user reviews
 * the chosen PCF files and their spec status, adds or removes files, and edits spec substitutions.
 * In process mode it shows per-file progress and an overall bar, fed by events from the shared
 * event manager. Status mode works on local copies of the caller's file list and per-file
 * dictionaries. Only the create button publishes these copies and the edited mappings to the
 * Reference properties and PCFSetting, then raises the start-importing event. Each row's status
 * comes from comparing the file's spec names with the existing specs and the substitution mapping.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.Specialized;

using PCFIn;
using Autodesk.ProcessPower.PCFIn;

namespace PCFInMain
{ 
    /// <summary>
    /// Interaction logic for PCF2PipeWin.xaml
    /// </summary>
    public partial class PCF2PipeWin : Window
    {
        /// <summary>
        /// Shared event manager. The constructor registers PCF2PipeWin_EventHandler with it, the
        /// window raises start-importing and command-completed events through it, and it gets its
        /// BeCanceled flag set when the user cancels a running import.
        /// </summary>
        private PCFINEventManager               m_manager;

        /// <summary>
        /// Working copies of the caller's file list and per-file data, filled by CopyLocalData.
        /// Adding or removing files edits only these until WriteBackData publishes them. The
        /// dictionaries are new, but the list values copied in are the same objects the caller's
        /// dictionaries hold.
        /// </summary>
        private StringCollection                m_LocalInputFiles = new StringCollection();
        private Dictionary<string, List<string>>  m_LocalSpecsPerPCF = new Dictionary<string, List<string>>();
        private Dictionary<string, List<PCFModel>>     m_LocalModelsPerPCF = new Dictionary<string, List<PCFModel>>();
        private Dictionary<string, ReadPCFFileResult> m_LocalReadPCFFileResults = new Dictionary<string, ReadPCFFileResult>();

        /// <summary>
        /// Fixes the mode for the window's lifetime. False shows the status and setting panels;
        /// true shows the progress panels and makes Window_Closed raise eCommandCompleted.
        /// </summary>
        private Boolean                         m_bForProcess = false;

        #region References

        /// <summary>
        /// Caller's collections, stored by the constructor and read by CopyLocalData and the
        /// progress view. WriteBackData rebinds these properties to the local collections rather
        /// than changing the objects first passed in.
        /// </summary>
        public StringCollection InputFilesReference
        {
            get;
            set;
        }

        public Dictionary<string, List<string>> SpecsPerPCFReference
        {
            get;
            set;
        }

        public Dictionary<string, List<PCFModel>> ModelsPerPCFReference
        {
            get;
            set;
        }

        public Dictionary<string, ReadPCFFileResult> ReadPerFileResultsReference
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Spec names that exist, fetched once in the constructor. A PCF spec missing from this
        /// collection needs a substitute mapping.
        /// </summary>
        private StringCollection AllExistingSpecs
        {
            get;
            set;
        }

        /// <summary>
        /// Maps a spec name found in a PCF to the existing spec that replaces it. Entries for
        /// unknown specs start as the placeholder spec name, which IsSpecMapped counts as not
        /// mapped.
        /// </summary>
        private Dictionary<string, string> SpecMappingDic
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by PCF file path rather than by spec name. It holds the spec to use for files
        /// whose read result is eMissingSpec and that have no spec list; the starting value is the
        /// placeholder spec name.
        /// </summary>
        private Dictionary<string, string> MissingSpecInfoDic
        {
            get;
            set;
        }

        public PCF2PipeWin(PCFINEventManager manager, StringCollection inputFiles, Dictionary<string, List<string>> specsPerPCF, Dictionary<string, List<PCFModel>> modelsPerPCF, Dictionary<string, ReadPCFFileResult> readPCFFileResults, Boolean bForProcess)
        {
            InitializeComponent();

            m_manager = manager;
            // The handler stays registered for the window's life, so progress events reach it in
            // process mode.
            m_manager.AddHandler(PCF2PipeWin_EventHandler);
            InputFilesReference        = inputFiles;
            SpecsPerPCFReference       = specsPerPCF;
            ModelsPerPCFReference      = modelsPerPCF;
            ReadPerFileResultsReference = readPCFFileResults;
            m_bForProcess              = bForProcess;

            // Must run before InitialMappingDic and the UI setup, which iterate the local copies
            // rather than the references.
            CopyLocalData();

            // AllExistingSpecs has to be set before InitialMappingDic and GetStatusFlag, because
            // both test spec names against it.
            AllExistingSpecs           = SpecPartHelper.GetAllSpecs();
            // Builds filtered copies of the saved mappings, dropping entries whose value is a
            // placeholder or custom-parts spec part. The window edits these copies, and PCFSetting
            // sees them again only in WriteBackData.
            SpecMappingDic             = new Dictionary<string, string>(PCFSetting.SpecMapping.Where(o => !SpecPartHelper.IsPlaceHolderSpecPart(o.Value) && !SpecPartHelper.IsCustomPartsSpecPart(o.Value)).ToDictionary(o => o.Key, o => o.Value));
            MissingSpecInfoDic         = new Dictionary<string, string>(PCFSetting.MissingSpecInfoMapping.Where(o => !SpecPartHelper.IsPlaceHolderSpecPart(o.Value) && !SpecPartHelper.IsCustomPartsSpecPart(o.Value)).ToDictionary(o => o.Key, o => o.Value));
            // Adds placeholder entries for each unknown spec and each missing-spec file among the
            // loaded files, keeping any saved mapping already present.
            InitialMappingDic(SpecMappingDic, MissingSpecInfoDic);
            if(!m_bForProcess)
                InitializeFileStatusUI();
            else
                InitializeFileProcessUI();
        }

        /// <summary>
        /// Initialize the local data with given reference for Cancel option
        /// </summary>
        private void CopyLocalData()
        {
            // A file repeated in the caller's list is copied once. Per-file data is copied only
            // where the caller's dictionaries have a key, so a file can be listed with no spec,
            // model or result entry.
            foreach(string pcf in InputFilesReference)
            {
                if (!m_LocalInputFiles.Contains(pcf))
                {
                    m_LocalInputFiles.Add(pcf);

                    if(SpecsPerPCFReference.ContainsKey(pcf))
                        m_LocalSpecsPerPCF.Add(pcf, SpecsPerPCFReference[pcf]);

                    if (ModelsPerPCFReference.ContainsKey(pcf))
                        m_LocalModelsPerPCF.Add(pcf, ModelsPerPCFReference[pcf]);

                    if (ReadPerFileResultsReference.ContainsKey(pcf))
                        m_LocalReadPCFFileResults.Add(pcf, ReadPerFileResultsReference[pcf]);
                }
            }
        }


        /// <summary>
        /// Write back the data for OK option,if cancel does nothing
        /// </summary>
        private void WriteBackData()
        {
            // Only the property references change here; the window's local collections become the
            // published data.
            InputFilesReference         = m_LocalInputFiles;
            SpecsPerPCFReference        = m_LocalSpecsPerPCF;
            ModelsPerPCFReference       = m_LocalModelsPerPCF;
            ReadPerFileResultsReference = m_LocalReadPCFFileResults;

            // Replaces the global mappings with the window's edited dictionaries, including the
            // placeholder entries added for unresolved specs.
            PCFSetting.SpecMapping             = SpecMappingDic;
            PCFSetting.MissingSpecInfoMapping  = MissingSpecInfoDic; 

            // Each file without saved per-file settings gets a default PCFWholePageSetting; a file
            // that already has one keeps it.
            foreach (string pcf in m_LocalInputFiles)
            {
                if (!PCFSetting.SettingPerPCF.ContainsKey(pcf))
                {
                    PCFWholePageSetting wholePageSetting = new PCFWholePageSetting();
                    PCFSetting.SettingPerPCF.Add(pcf, wholePageSetting);
                }
            }
        }

        /// <summary>
        /// Initialize the pcf information panel with the local file names
        /// </summary>
        private void InitializePCFInfoPanelForStatus()
        {
            // The panel is rebuilt from scratch on every call, so each row's status is computed
            // again after a file is added or removed.
            PCFFileInfoPanel.Children.Clear();
            foreach (string aFile in m_LocalInputFiles)
            {
                // Add control
                PCFStatusUserControl pcfControl = new PCFStatusUserControl();
                // The Delete key on the row and the delete image both remove the file named in the
                // Tag.
                pcfControl.KeyDown += new KeyEventHandler(StatusUserControl_KeyDown);
                // The full path is kept in Tag, and UpdatePCFStatus and the delete handlers match
                // against it. Only the name without extension is displayed.
                pcfControl.Tag = aFile;

                string fileName = System.IO.Path.GetFileNameWithoutExtension(aFile);
                pcfControl.FileNameTB.Text = fileName;

                PCFStatus eStatusFlag = GetStatusFlag(aFile);
                SetStatusFlag(pcfControl, eStatusFlag);

                // Add Handler
                pcfControl.DeleteImage.Tag = aFile;
                pcfControl.DeleteImage.MouseDown += new MouseButtonEventHandler(DeleteImage_MouseDown);

                PCFFileInfoPanel.Children.Add(pcfControl);
            }
        }

        private void InitializeFileStatusUI()
        {
            InitializePCFInfoPanelForStatus();
            SettingControlPanel.Visibility = System.Windows.Visibility.Visible;
            ProgressControlPanel.Visibility = System.Windows.Visibility.Collapsed;
            StatusFootPanel.Visibility = System.Windows.Visibility.Visible;
            ProcessFootPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void InitializePCFInfoPanelForProgress()
        {
            PCFFileInfoPanel.Children.Clear();
            // Unlike the status view, progress rows come from the reference collections rather
            // than the local copies.
            foreach (string aFile in InputFilesReference)
            {
                // Add control
                PCFProcessUserControl pcfControl = new PCFProcessUserControl();
                pcfControl.Tag = aFile;

                string fileName = System.IO.Path.GetFileNameWithoutExtension(aFile);
                pcfControl.FileNameTB.Text = fileName;
                pcfControl.FileNameTB.ToolTip = fileName;
                
                ProgressType eFlag = ProgressType.eWaiting;
                // A file with no key, a null list or an empty model list starts marked as error;
                // every other file starts as waiting.
                if (!ModelsPerPCFReference.ContainsKey(aFile) || ModelsPerPCFReference[aFile] == null || ModelsPerPCFReference[aFile].Count == 0)
                    eFlag = ProgressType.eError;

                SetProcessFlag(pcfControl, eFlag);
                PCFFileInfoPanel.Children.Add(pcfControl);
            }
        }

        private void InitializeFileProcessUI()
        {
            InitializePCFInfoPanelForProgress();
            SettingControlPanel.Visibility = System.Windows.Visibility.Collapsed;
            ProgressControlPanel.Visibility = System.Windows.Visibility.Visible;
            StatusFootPanel.Visibility = System.Windows.Visibility.Collapsed;
            ProcessFootPanel.Visibility = System.Windows.Visibility.Visible;
            
            // The bar starts empty. eUpdateFileProgress events raise it and eImportingCompleted
            // fills it.
            OverallProgressBar.Value = 0.0f;
        }

        /// <summary>
        /// Derives one row's status from the local data. With no spec list, a file whose read
        /// result is eMissingSpec is eSubstitution and any other file is eError. With specs, each
        /// unknown but mapped spec gives eSubstitution, and the first unmapped one gives
        /// eUnavailable and stops the scan. Example: specs A (exists) and B (mapped to C) give
        /// eSubstitution; adding D, unknown and unmapped, gives eUnavailable.
        /// </summary>
        private PCFStatus GetStatusFlag(string pcfFile)
        {
            PCFStatus status = PCFStatus.eOk;

            // First, check if any error for PCF reading
            if (!m_LocalSpecsPerPCF.ContainsKey(pcfFile) || m_LocalSpecsPerPCF[pcfFile] == null || m_LocalSpecsPerPCF[pcfFile].Count == 0)
            {
                // A missing-spec file shows as a substitution whatever its MissingSpecInfoDic
                // entry holds, placeholder included.
                if (m_LocalReadPCFFileResults.ContainsKey(pcfFile) && m_LocalReadPCFFileResults[pcfFile] == ReadPCFFileResult.eMissingSpec)
                    status = PCFStatus.eSubstitution;
                else
                    status = PCFStatus.eError;
            }
            else
            {
                foreach (string spec in m_LocalSpecsPerPCF[pcfFile])
                {
                    if (!AllExistingSpecs.Contains(spec))
                    {
                        // The scan continues after a substitution so that a later unmapped spec
                        // can still turn the result into eUnavailable.
                        if (IsSpecMapped(spec))
                        {
                            status = PCFStatus.eSubstitution;
                        }
                        else
                        {
                            status = PCFStatus.eUnavailable;
                            break;
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// True only when the spec has a mapping whose value differs from the placeholder name. The
        /// placeholder entries added by InitialMappingDic therefore still count as unmapped.
        /// </summary>
        private bool IsSpecMapped(string spec)
        {
            string placeHolderSpecName = SpecPartHelper.GetPlaceHolderSpecName();
            return SpecMappingDic.ContainsKey(spec) && SpecMappingDic[spec] != placeHolderSpecName;
        }

        /// <summary>
        /// Translates the status into a lowercase tag string on StatusLabel. A value outside the
        /// four handled cases leaves the previous tag in place.
        /// </summary>
        private void SetStatusFlag(PCFStatusUserControl userControl, PCFStatus eStatusFlag)
        {
            switch (eStatusFlag)
            {
                case PCFStatus.eOk:
                    {
                        userControl.StatusLabel.Tag = "ok";
                    }
                    break;
                case PCFStatus.eSubstitution:
                    {
                        userControl.StatusLabel.Tag = "substitution";
                    }
                    break;
                case PCFStatus.eUnavailable:
                    {
                        userControl.StatusLabel.Tag = "unavailable";
                    }
                    break;
                case PCFStatus.eError:
                    {
                        userControl.StatusLabel.Tag = "error";
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Sets the same tag string on both the file name text and the image. eConnecting, eNone
        /// and any other unhandled value leave both tags unchanged.
        /// </summary>
        private void SetProcessFlag(PCFProcessUserControl userControl, ProgressType eFlag)
        {
            switch (eFlag)
            {
                case ProgressType.eDone:
                    {
                        userControl.FileNameTB.Tag = "done";
                        userControl.ProcessImage.Tag = "done";
                    }
                    break;
                case ProgressType.eDoing:
                    {
                        userControl.FileNameTB.Tag = "doing";
                        userControl.ProcessImage.Tag = "doing";
                    }
                    break;
                case ProgressType.eWaiting:
                    {
                        userControl.FileNameTB.Tag = "waiting";
                        userControl.ProcessImage.Tag = "waiting";
                    }
                    break;
                case ProgressType.eError:
                    {
                        userControl.FileNameTB.Tag = "error";
                        userControl.ProcessImage.Tag = "error";
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Refreshes every row after mappings change, matching rows to files by the path in Tag. It
        /// expects each panel child to be a PCFStatusUserControl, which holds while the window is
        /// in status mode.
        /// </summary>
        private void UpdatePCFStatus()
        {
            foreach (string file in m_LocalInputFiles)
            {
                foreach (Object obj in PCFFileInfoPanel.Children)
                {
                    PCFStatusUserControl pcfControl = obj as PCFStatusUserControl;
                    if (pcfControl.Tag.ToString() == file)
                    {
                        PCFStatus eStatusFlag = GetStatusFlag(file);
                        SetStatusFlag(pcfControl, eStatusFlag);
                    }
                }
            }
        }

        /// <summary>
        /// Tags the row for pcfFile, then rewrites the progress label. A child that is not a
        /// progress row ends the whole method, label included. Only eDoing, eConnecting and eDone
        /// change the label. For example, eDoing with 42 for line1.pcf gives "(42%) " followed by
        /// the making prompt, a space, "line1" and the period symbol. eWaiting or eError change
        /// only the row.
        /// </summary>
        private void UpdatePCFProgress(string pcfFile, ProgressType eProgress, double wholeProcessValue)
        {
            foreach (Object obj in PCFFileInfoPanel.Children)
            {
                if (!(obj is PCFProcessUserControl))
                    return;

                PCFProcessUserControl pcfControl = obj as PCFProcessUserControl;
                if (pcfControl.Tag.ToString() == pcfFile)
                {
                    SetProcessFlag(pcfControl, eProgress);
                }
            }

            // The percentage shown is the bar value passed in by the event handler, which equals a
            // percent only when the bar's Maximum is 100.
            string strWholePercent = @"(" + wholeProcessValue.ToString() + @"%) ";
            string fileName = System.IO.Path.GetFileNameWithoutExtension(pcfFile);

            if (ProgressType.eNone == eProgress)
                return;
            else if (ProgressType.eDoing == eProgress)
                FileProgressLabel.Content = strWholePercent + Resource.MakingPCFPrompt + @" " + fileName + Resource.PeriodSymbol;
            else if (ProgressType.eConnecting == eProgress)
                FileProgressLabel.Content = strWholePercent + Resource.ConnectingPCFPrompt + @" " + fileName + Resource.PeriodSymbol;
            else if (ProgressType.eDone == eProgress)
                FileProgressLabel.Content = strWholePercent + fileName + @" " + Resource.PCFCompletePrompt;
        }

        private void UpdateProgressBar(double progressValue)
        {
            Action<DependencyProperty, double> action = new Action<DependencyProperty, double>((dp, value) =>
                                                                                                {
                                                                                                    OverallProgressBar.SetValue(dp, value);
                                                                                                }
                                                       );

            // Dispatcher.Invoke runs the setter on the window's dispatcher at Background priority
            // and returns only after it has run.
            this.Dispatcher.Invoke(action, System.Windows.Threading.DispatcherPriority.Background, System.Windows.Controls.Primitives.RangeBase.ValueProperty, progressValue);
        }

        /// <summary>
        /// Receives every event the manager raises. eImportingCompleted fills the bar, turns it
        /// green, relabels the cancel button as Close and shows the log panel. eUpdateFileProgress
        /// moves the bar; when the event names a file with a progress state other than eNone, it
        /// also updates that file's row and the label.
        /// </summary>
        private void PCF2PipeWin_EventHandler(object sender, PCFIN_EventArgs e)
        {
            RootEventArgsData data = e.Data;
            switch (e.EventType)
            {
                case PCFINEventType.eNoEvent:
                    break;
                case PCFINEventType.eImportingCompleted:
                    UpdateProgressBar(OverallProgressBar.Maximum);
                    OverallProgressBar.Foreground = Brushes.Green;
                    FileProgressLabel.Content = Resource.ProgressCompleteLabel;
					ProgressCancelBtn.Content = Resource.CloseButtonText;
                    LogPanel.Visibility = System.Windows.Visibility.Visible;
                    break;
                case PCFINEventType.eUpdateFileProgress:
                    {
                        if (data is FileProgressData)
                        {
                            FileProgressData eventData = data as FileProgressData;
                            // WholeProgressValue is scaled from a percentage to the bar's range
                            // and rounded. The result is then held at 99 so the bar reaches its
                            // end only on eImportingCompleted; a rounded value of 100, for
                            // instance, is shown as 99.
                            double progressValue = ( eventData.WholeProgressValue / 100) * OverallProgressBar.Maximum;
                            progressValue = Math.Round(progressValue, 0);
                            double progressBarValue = progressValue > 99 ? 99 : progressValue;
                            UpdateProgressBar(progressBarValue);
                            if (!String.IsNullOrEmpty(eventData.FileName) && ProgressType.eNone != eventData.FileProgress)
                                UpdatePCFProgress(eventData.FileName, eventData.FileProgress, progressBarValue);
                        }
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Drops the file from all four local collections; Dictionary.Remove ignores a key that is
        /// absent. The mapping dictionaries keep any entries added for the file's specs.
        /// </summary>
        private void RemoveFile(string pcfFile)
        {
            m_LocalInputFiles.Remove(pcfFile);
            m_LocalSpecsPerPCF.Remove(pcfFile);
            m_LocalModelsPerPCF.Remove(pcfFile);
            m_LocalReadPCFFileResults.Remove(pcfFile);
	    }

        #region UserControl Handler
        /// <summary>
        /// Handles Delete pressed while a status row receives keys. The panel is rebuilt afterwards
        /// so the removed row disappears.
        /// </summary>
        private void StatusUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            PCFStatusUserControl pcfControl = sender as PCFStatusUserControl;
            if (pcfControl == null)
                return;

            if (e.Key == Key.Delete)
            {
                string filePath = pcfControl.Tag.ToString();
                if (String.IsNullOrEmpty(filePath))
                    return;

                RemoveFile(filePath);
                InitializePCFInfoPanelForStatus();
            }
        }

        /// <summary>
        /// Performs the same removal as the Delete key, triggered by a mouse press on the row's
        /// delete image, whose Tag holds the same path as the row.
        /// </summary>
        private void DeleteImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image imageControl = sender as Image;
            if (imageControl == null)
                return;

            string pcfFileName = imageControl.Tag.ToString();
            if (String.IsNullOrEmpty(pcfFileName))
                return;

            RemoveFile(pcfFileName);
            InitializePCFInfoPanelForStatus();
        }
        #endregion

        /// <summary>
        /// Fills the fresh dictionaries shown by the settings dialog, limited to the files loaded
        /// now. Each unknown spec appears once, with its current mapping or the placeholder. A file
        /// without a spec-list key whose read result is eMissingSpec appears with its current
        /// missing-spec entry or the placeholder. A file whose key holds a null or empty list falls
        /// into neither branch.
        /// </summary>
        private void GetInitialMappingDic(Dictionary<string, string> toBeMappedDic, Dictionary<string, string> missingSpecInfoDic)
        {
            string placeHolderSpecName = SpecPartHelper.GetPlaceHolderSpecName();

            foreach (string file in m_LocalInputFiles)
            {
                if (m_LocalSpecsPerPCF.ContainsKey(file))
                {
                    List<string> specList = m_LocalSpecsPerPCF[file];
                    if (specList != null && specList.Count > 0)
                    {
                        foreach (string spec in specList)
                        {
                            // The ContainsKey check keeps a spec used by several files to a single
                            // entry.
                            if (!AllExistingSpecs.Contains(spec) && !toBeMappedDic.ContainsKey(spec))
                            {
                                if (SpecMappingDic.ContainsKey(spec))
                                    toBeMappedDic.Add(spec, SpecMappingDic[spec]);
                                else
                                    toBeMappedDic.Add(spec, placeHolderSpecName);
                            }
                        }
                    }
                }
                else
                {
                    if (m_LocalReadPCFFileResults.ContainsKey(file) && 
                        m_LocalReadPCFFileResults[file] == ReadPCFFileResult.eMissingSpec &&
                        !missingSpecInfoDic.ContainsKey(file))
                    {
                        if (MissingSpecInfoDic.ContainsKey(file))
                            missingSpecInfoDic.Add(file, MissingSpecInfoDic[file]);
                        else
                            missingSpecInfoDic.Add(file, placeHolderSpecName);
                    }

                }
            }
        }

        /// <summary>
        /// Merges edited entries into the window's mapping dictionaries, overwriting existing keys
        /// and adding new ones. A null argument is skipped.
        /// </summary>
        private void UpdateMappingDic(Dictionary<string, string> updatedMappedDic, Dictionary<string, string> updatedMissingSpecInfoDic)
        {
            if (updatedMappedDic != null)
            {
                foreach (KeyValuePair<string, string> kvp in updatedMappedDic)
                {
                    if (SpecMappingDic.ContainsKey(kvp.Key))
                        SpecMappingDic[kvp.Key] = kvp.Value;
                    else
                        SpecMappingDic.Add(kvp.Key, kvp.Value);
                }
            }

            if(updatedMissingSpecInfoDic != null)
            {
                foreach (string file in updatedMissingSpecInfoDic.Keys)
                {
                    if (MissingSpecInfoDic.ContainsKey(file))
                        MissingSpecInfoDic[file] = updatedMissingSpecInfoDic[file];
                    else
                        MissingSpecInfoDic.Add(file, updatedMissingSpecInfoDic[file]);
                }
            }
        }

        /// <summary>
        /// Seeds the given dictionaries with the placeholder spec name for unknown specs and
        /// missing-spec files among the loaded files. Existing keys are never overwritten, so saved
        /// and user-chosen mappings survive repeated calls, such as the one after files are added.
        /// </summary>
        private void InitialMappingDic(Dictionary<string, string> specMappingDic, Dictionary<string, string> missingSpecInfoDic)
        {
            string placeHolderSpecName = SpecPartHelper.GetPlaceHolderSpecName();

            foreach (string file in m_LocalInputFiles)
            {
                if (m_LocalSpecsPerPCF.ContainsKey(file))
                {
                    List<string> specList = m_LocalSpecsPerPCF[file];
                    if (specList != null && specList.Count > 0)
                    {
                        foreach (string spec in specList)
                        {
                            if (!AllExistingSpecs.Contains(spec) && !specMappingDic.ContainsKey(spec))
                            {
                                specMappingDic.Add(spec, placeHolderSpecName);
                            }
                        }
                    }
                }
                else
                {
                    if (m_LocalReadPCFFileResults.ContainsKey(file) &&
                        m_LocalReadPCFFileResults[file] == ReadPCFFileResult.eMissingSpec &&
                        !missingSpecInfoDic.ContainsKey(file))
                    {
                        missingSpecInfoDic.Add(file, placeHolderSpecName);
                    }
                }
            }
        }
        #region Button Handler
        /// <summary>
        /// Opens the settings dialog modally over AutoCAD with the mappings for the current files.
        /// Only a true result hands the window's mapping dictionaries to GetSpecMappingDic, but the
        /// status rows are refreshed either way.
        /// </summary>
        private void SettingBtn_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> toBeMappedDic = new Dictionary<string, string>();
            Dictionary<string, string> missingSpecInfoDic = new Dictionary<string, string>();
            GetInitialMappingDic(toBeMappedDic, missingSpecInfoDic);
            SettingsWin settingDialog = new SettingsWin(toBeMappedDic, missingSpecInfoDic);
            if(Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(null, settingDialog, true) == true)
                settingDialog.GetSpecMappingDic(SpecMappingDic, MissingSpecInfoDic);

            UpdatePCFStatus();
        }

        /// <summary>
        /// Reads each chosen file with a reader built for the project's length unit and merges new
        /// files into the local data. Results eWithoutRequiredSpecs and eMissingSpec keep the spec
        /// names and parsed models. Any other result keeps only the read result, so that file shows
        /// as eError: it has no spec list and its result is not eMissingSpec.
        /// </summary>
        private void AddFileBtn_Click(object sender, RoutedEventArgs e)
        {
            StringCollection stringColl = PCFIn.Utils.SelectPCFFiles();
            if (stringColl == null || stringColl.Count == 0)
                return;

            Dictionary<string, bool> needAddFileDic = new Dictionary<string, bool>();
            Dictionary<string, List<string>> specsPerPCF = new Dictionary<string, List<string>>();
            Dictionary<string, List<PCFModel>> modelsPerPCF = new Dictionary<string, List<PCFModel>>();

            Dictionary<string, ReadPCFFileResult> readPCFFileResults = new Dictionary<string, ReadPCFFileResult>();

            PCFInReader pcfInReader = new PCFInReader(PCFIn.Utils.CurrentProjectLengthUnit);
            foreach (string inputFile in stringColl)
            {
                ReadPCFFileResult readResult = pcfInReader.Read(inputFile);
                readPCFFileResults.Add(inputFile, readResult);
                switch (readResult)
                {
                    case ReadPCFFileResult.eWithoutRequiredSpecs:
                    case ReadPCFFileResult.eMissingSpec:
                        {
                            List<string> specParts = new List<string>();
                            // The reader's spec names and models are copied into new lists before
                            // the same reader reads the next file. Empty lists are not stored.
                            specParts.AddRange(pcfInReader.SpecNames);
                            if (specParts.Count > 0)
                                specsPerPCF.Add(inputFile, specParts);

                            List<PCFModel> pcfModels = new List<PCFModel>();
                            pcfModels.AddRange(pcfInReader.ParsedModels);
                            if (pcfModels.Count > 0)
                                modelsPerPCF.Add(inputFile, pcfModels);

                            needAddFileDic.Add(inputFile, true);
                        }
                        break;
                    default:
                        needAddFileDic.Add(inputFile, false);
                        break;
                }

            }

            // The count taken before merging shows whether any file was new. Files already loaded
            // are skipped, and their fresh read results are discarded.
            int nCount = m_LocalInputFiles.Count;
            foreach (string file in stringColl)
            {
                if (!m_LocalInputFiles.Contains(file))
                {
                    if (m_LocalReadPCFFileResults.ContainsKey(file))
                        m_LocalReadPCFFileResults[file] = readPCFFileResults[file];
                    else
                        m_LocalReadPCFFileResults.Add(file, readPCFFileResults[file]);
                    
                    m_LocalInputFiles.Add(file);
                    if (specsPerPCF.ContainsKey(file))
                        m_LocalSpecsPerPCF.Add(file, specsPerPCF[file]);

                    if (modelsPerPCF.ContainsKey(file))
                        m_LocalModelsPerPCF.Add(file, modelsPerPCF[file]);
                }
            }
            // If add new file, then update controls
            if (nCount != m_LocalInputFiles.Count)
            {
                InitializePCFInfoPanelForStatus();
                // The rows are built before the placeholder entries are added. This order changes
                // no status, because a placeholder entry and a missing key both count as unmapped.
                InitialMappingDic(SpecMappingDic, MissingSpecInfoDic);
            }

        }

        /// <summary>
        /// Publishes the local data and mappings before raising eStartImporting, then closes with a
        /// true dialog result.
        /// </summary>
        private void CreatPipingBtn_Click(object sender, RoutedEventArgs e)
        {
            WriteBackData();
            m_manager.RaiseEvent(this, new PCFIN_EventArgs(PCFINEventType.eStartImporting, null));
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                InvokeHelp();
            }
        }

        /// <summary>
        /// Opens the help topic for this dialog; the Help button and F1 both call it.
        /// </summary>
        private void InvokeHelp()
        {
            PCFIn.HelpHookup.InvokeHelp("PcfToPipeDialog");
        }

        /// <summary>
        /// Sets the manager's cancel flag for the running import and closes the window. Closing
        /// then raises eCommandCompleted through Window_Closed.
        /// </summary>
        private void ProcessCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            m_manager.BeCanceled = true;
            Close();
        }

        private void LogHyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(PCFSetting.LogFile))
            {
#pragma warning disable CA1416 // Validate platform compatibility
                // UseShellExecute opens the log file with the program the shell associates with
                // it, instead of starting it as an executable.
                Process.Start(new ProcessStartInfo { FileName = PCFSetting.LogFile, UseShellExecute = true });
#pragma warning restore CA1416 // Validate platform compatibility
            }
        }

        #endregion

        /// <summary>
        /// Only process mode reports completion; in status mode, closing raises nothing here.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (m_bForProcess)
                m_manager.RaiseEvent(this, new PCFIN_EventArgs(PCFINEventType.eCommandCompleted, null));
        }
    }
}
