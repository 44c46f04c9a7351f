/*
 * Generates sample isometric drawings for the chosen PCF file and isometric style by running
 * PnPIso.exe on a BackgroundWorker, then shows the resulting drawings one sheet at a time in a
 * preview control. A run starts in InitializeForm or a UI handler: VerifyPCFUnits checks the PCF
 * against the project units, InitializeBeforeIsoCreation cancels the old worker and creates a new
 * one, and PreparePreview(true) calls CreateIsos, which backs up the style config, makes a new
 * temp output folder and starts the worker. DoWork calls ExecuteCommandSync, which watches the
 * process and kills it if cancellation is requested. BackgroundWorker_Completed collects and sorts
 * the output files, restores the config and calls PreviewIso. m_isoStatus decides the status text
 * and link label. m_workerInfoDict is shared between the UI thread and worker threads under a
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnP3dIsoDbx;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.IsometricsUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricSetupPreviewUserControl : UserControl
    {
        /// <summary>
        /// Name of the backup copy in the temp folder. CreateIsos copies the style config there
        /// before each run, and RestoreConfigFile copies it back afterwards.
        /// </summary>
        private const string TempIsoConfigFileName = "IsoConfig.xml";

        /// <summary>
        /// Key looked for in a PCF line. The text after it is compared with UNITS_INCH to decide
        /// whether the sample uses inches.
        /// </summary>
        public const string UNITS_COORDS = "UNITS-CO-ORDS";
        public const string UNITS_INCH = "INCH";
        /// <summary>
        /// Used both as the browse dialog filter and as its only allowed extension.
        /// </summary>
        static string filter = "pcf";

        /// <summary>
        /// PCF path passed to PnPIso.exe. UpdateIsoPreviewText may replace a relative value with a
        /// full path under the project.
        /// </summary>
        string m_pcf = string.Empty;
        IsoGsPreviewCtrl m_previewCtrl;
        /// <summary>
        /// Side database holding the sheet now shown. InitializePreview disposes it and builds a
        /// new one for every sheet change.
        /// </summary>
        Database m_db;
        /// <summary>
        /// Zero-based index into m_dwgs of the sheet shown. The Previous and Next buttons change
        /// it, and EnableControls disables them at either end so it stays in range.
        /// </summary>
        int m_index;
        List<string> m_dwgs;
        /// <summary>
        /// Style for which generation was last triggered. It stays null until InitializeIsoStyles
        /// selects the preferred entry, and while it is null the selection handler does nothing.
        /// </summary>
        AvailableIsoType m_oldIsoStyle;
        String m_backupConfig = string.Empty;
        String m_configPath = string.Empty;
        /// <summary>
        /// Current worker. Only its completion is processed. CancelBackgroundWorker nulls it, so a
        /// late completion from an old worker is ignored.
        /// </summary>
        BackgroundWorker m_worker;
        /// <summary>
        /// Temp folder for the current run. CreateIsos deletes the previous one and makes a new
        /// one.
        /// </summary>
        String m_outputFolder = string.Empty;
        /// <summary>
        /// Maps each worker to its process id, output folder and cancel flag. It is locked on
        /// itself because both the UI thread and worker threads change it. Dispose deletes any
        /// folders still listed.
        /// </summary>
        Dictionary<BackgroundWorker, WorkerInfo> m_workerInfoDict;
        /// <summary>
        /// True only after GeneratePreview succeeded. While true, the animation and link label stay
        /// hidden.
        /// </summary>
        bool m_showPreview = false;
        IsoStatus m_isoStatus;
        String m_samplePcfPath = string.Empty;

        /// <summary>
        /// The worker is not created here. m_worker stays null until InitializeBeforeIsoCreation
        /// runs, and CreateIsos needs it to be set.
        /// </summary>
        public IsometricSetupPreviewUserControl()
        {
            InitializeComponent();
            ExtraInitializeComponent();
            this.m_db = null;
            this.m_dwgs = new List<string>();
            this.m_previewCtrl = null;
            this.m_workerInfoDict = new Dictionary<BackgroundWorker, WorkerInfo>();
            this.m_isoStatus = IsoStatus.Default;
            // DrawItem is only raised because ExtraInitializeComponent sets the combo to
            // OwnerDrawFixed.
            this.cmbboxIsoStyle.DrawItem += new DrawItemEventHandler(cmbboxIsoStyle_DrawItem);
            // The path is fixed under the temp folder, so every instance of this control uses the
            // same backup file.
            m_backupConfig = Path.Combine(Path.GetTempPath(), TempIsoConfigFileName);

            this.toolTip.SetToolTip(this.btnPrevious, LocalResources.IDS_ISO_LIVEPREVIEW_PREV_TOOLTIP);
            this.toolTip.SetToolTip(this.btnNext, LocalResources.IDS_ISO_LIVEPREVIEW_NEXT_TOOLTIP);
            this.toolTip.SetToolTip(this.btnBrowse, LocalResources.IDS_ISO_LIVEPREVIEW_BROWSE_TOOLTIP);
            this.btnPrevious.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROWPREV");
            this.btnNext.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROWNEXT");
            this.XMLEditor_button.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");
        }

        private void cmbboxIsoStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            IsometricSetupPreviewUserControl.DrawIsoStyleItems(sender, e, this.cmbboxIsoStyle);
        }

        /// <summary>
        /// Peek returns -1 at the end of the stream. That case returns false, so the caller's skip
        /// loop stops there.
        /// </summary>
        private static bool IsNextCharWhiteSpace(StreamReader reader)
        {
            int c = reader.Peek();

            if (c == -1)
                return false;

            return Char.IsWhiteSpace((char)c);
        }

        /// <summary>
        /// Returns true without reading anything when the textbox path is empty or the file does
        /// not exist. It returns false for an empty file or one with no units line, without showing
        /// a dialog. When a units line is found, it compares inch versus non-inch with the Piping
        /// project's unit type. On a mismatch it marks the run cancelled, stops the worker and
        /// shows an error. If reading throws, unitsinScheme stays true and the project comparison
        /// still runs.
        /// </summary>
        private bool VerifyPCFUnits()
        {
            bool unitsinScheme = true;

            if (!String.IsNullOrEmpty(this.txtboxPCF.Text) && File.Exists(this.txtboxPCF.Text))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(this.txtboxPCF.Text, Encoding.Default))
                    {
                        if (reader.EndOfStream)
                            return false;

                        bool UnitsOfMeasureFound = false;
                        while (!reader.EndOfStream)
                        {
                            // Lines that start with whitespace are skipped whole, so only lines
                            // starting in the first column are searched for the units key.
                            while (!reader.EndOfStream && IsNextCharWhiteSpace(reader))
                            {
                                reader.ReadLine(); //skip this whole line.
                            }
                            if (reader.EndOfStream)
                                return false;

                            String pcfLine = reader.ReadLine();
                            // Uppercasing makes the match case-insensitive, so "units-co-ords
                            // inch" is found as well.
                            pcfLine = pcfLine.ToUpper();

                            if (pcfLine.Contains(Autodesk.ProcessPower.PnPProjectSetup.IsometricSetupPreviewUserControl.UNITS_COORDS))
                            {
                                // Keeps only the trimmed text after the key. For example,
                                // "UNITS-CO-ORDS    MM" gives "MM", which is not "INCH", so
                                // unitsinScheme becomes false.
                                pcfLine = pcfLine.Substring(pcfLine.IndexOf(Autodesk.ProcessPower.PnPProjectSetup.IsometricSetupPreviewUserControl.UNITS_COORDS, StringComparison.Ordinal) + Autodesk.ProcessPower.PnPProjectSetup.IsometricSetupPreviewUserControl.UNITS_COORDS.Length).Trim();
                                unitsinScheme = (pcfLine == Autodesk.ProcessPower.PnPProjectSetup.IsometricSetupPreviewUserControl.UNITS_INCH);
                                UnitsOfMeasureFound = true;
                               
                                break;
                            }
                        }

                        if (!UnitsOfMeasureFound)
                            return false;
                    }
                }
                catch
                {
                }

                var project = PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
                
                // A mismatch is either an Imperial project with a non-inch PCF, or a non-Imperial
                // project with an inch PCF.
                if (project.ProjectUnitsType == ProjectUnitsType.Imperial && !unitsinScheme ||
                    project.ProjectUnitsType != ProjectUnitsType.Imperial && unitsinScheme)
                {
                    m_isoStatus = IsoStatus.Cancelled;
                    CancelBackgroundWorker();
                    TaskDialogs.ShowErrorDialog(this, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TITLE, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ISO_LIVEPREVIEW_UNITTYPEMISMATCH_TEXT);

                    return false; 
                }

            }
            return true;
        }

        /// <summary>
        /// Uses the stored sample path when client iso settings exist, and falls back to the
        /// default path when that is empty. The result goes to both the textbox and m_pcf.
        /// </summary>
        private void UpdateSamplePCFFilePath()
        {
            if (PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings != null)
            {
                this.m_samplePcfPath = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.SamplePCFPath;
            }
            if (String.IsNullOrEmpty(this.m_samplePcfPath))
            {
                this.m_samplePcfPath = PnPClientIsoSettings.ConstructDefaultSamplePcfPath();
            }
            this.txtboxPCF.Text = this.m_samplePcfPath;
            m_pcf = this.m_samplePcfPath;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // ParentForm must already be set when the control is created. Closing the form then
            // cancels any running generation.
            this.ParentForm.FormClosing += new FormClosingEventHandler(ParentForm_FormClosing);
        }

        void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {    
            m_isoStatus = IsoStatus.Cancelled;
            CancelBackgroundWorker();
        }

        private void ExtraInitializeComponent()
        {
            this.cmbboxIsoStyle.DrawMode = DrawMode.OwnerDrawFixed;
            this.button_NewIsoStyle.Image = PnP3dUtils.GetNewIsoStyleButtonImage();
        }

        /// <summary>
        /// Public and static so other iso style combos can draw the same way. The background is
        /// drawn before the index check, so an empty slot is still painted. The style name is drawn
        /// in black. IsoOrSpoolDwg is drawn in light gray at an x equal to the name's measured
        /// width; for example, a name 80 px wide puts the gray text at x = 80 on the item's row.
        /// </summary>
        public static void DrawIsoStyleItems(object sender, DrawItemEventArgs e, ComboBox combobox_IsoStyle)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= combobox_IsoStyle.Items.Count)
            {
                return;
            }

            AvailableIsoType aIsoType = combobox_IsoStyle.Items[e.Index] as AvailableIsoType;

            // Draw the first line in black
            Brush brush = Brushes.Black;            
            
            e.Graphics.DrawString(aIsoType.IsoStyleName, e.Font, brush, e.Bounds, StringFormat.GenericDefault);

            // Draw the second line in gray            
            brush = Brushes.LightGray;

            SizeF stringSize = e.Graphics.MeasureString(aIsoType.IsoStyleName, e.Font);
            Point newLocation = new Point((int)stringSize.Width, e.Bounds.Y);

            e.Graphics.DrawString(aIsoType.IsoOrSpoolDwg, e.Font, brush, newLocation, StringFormat.GenericDefault);
            e.DrawFocusRectangle();
        }        

        /// <summary>
        /// Sets the worker's own CancelAsync flag. It also sets the dictionary flag, but only if
        /// the process has already registered an entry. ExecuteCommandSync's polling loop checks
        /// both flags. Nulling m_worker makes BackgroundWorker_Completed ignore this worker.
        /// </summary>
        private void CancelBackgroundWorker()
        {
            if (m_worker != null)
            {
                m_worker.CancelAsync();
                lock (m_workerInfoDict)
                {
                    if (m_workerInfoDict.ContainsKey(m_worker))
                        m_workerInfoDict[m_worker].CancellationPending = true;
                }

                m_worker = null;
            }
        }

        /// <summary>
        /// A new worker is made for every run. Setting Processing makes UpdateIsoPreviewText show
        /// the generating text and the Cancel link.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            this.m_worker = new BackgroundWorker();
            m_worker.WorkerSupportsCancellation = true;
            m_worker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_Completed);
            m_isoStatus = IsoStatus.Processing;
        }

        /// <summary>
        /// The old worker is cancelled before the new one replaces m_worker, so the old worker's
        /// completion is ignored. The sheet list is cleared before EnableControls runs, so
        /// navigation is disabled and the label reads 0 of 0 while generating.
        /// </summary>
        private void InitializeBeforeIsoCreation()
        {
            CancelBackgroundWorker();
            InitializeBackgroundWorker();

            m_showPreview = false;
            if (this.m_dwgs != null)
                this.m_dwgs.Clear();

            EnableControls();
            UpdateIsoPreviewText();
            m_index = 0;
            UpdateIndex();

        }
        public void InitializeForm()
        {
            UpdateSamplePCFFilePath();

            // Generation runs unless the dialog asked to suppress it, but a run still in progress
            // always restarts.
            bool genIsos = (!EditProjectSettingsDlg.SuppressIsoGeneration) || (m_isoStatus == IsoStatus.Processing);
            // Suppression is reset at once, so it applies to one call only.
            EditProjectSettingsDlg.SuppressIsoGeneration = false;

            if (!VerifyPCFUnits())
                return;

            if (genIsos)
            {
                InitializeBeforeIsoCreation();
                InitializeIsoStyles();
            }

            // With genIsos false, the sheets from the previous run are shown again without running
            // PnPIso.exe.
            PreparePreview(genIsos);
        }

        private void ShowAnimation(bool show)
        {
            // Once a preview is on screen, the animation is never shown over it.
            show &= !m_showPreview;

            if (show)
            {
                this.labelAnim.Show();
                VerticalAlignComponent(this.labelAnim);
                this.labelAnim.BringToFront();
            }
            else
            {
                this.labelAnim.Hide();
            }
        }

        private void ShowLinkLabel(bool show)
        {
            show &= !m_showPreview;

            if (show)
            {
                this.linkLabel.Show();
                VerticalAlignComponent(this.linkLabel);
                // Processing offers Cancel and Cancelled offers Regenerate. Any other status keeps
                // whatever text the link had before.
                if (m_isoStatus == IsoStatus.Processing)
                {
                    this.linkLabel.Text = LocalResources.IDS_ISO_CANCEL;
                    this.toolTip.SetToolTip(this.linkLabel, LocalResources.IDS_ISO_CANCEL_TOOLTIP);
                }
                else if (m_isoStatus == IsoStatus.Cancelled)
                {
                    this.linkLabel.Text = LocalResources.IDS_ISO_REGENERATE;
                    this.toolTip.SetToolTip(this.linkLabel, LocalResources.IDS_ISO_REGENERATE_TOOLTIP);
                }
                this.linkLabel.BringToFront();
            }
            else
            {
                this.linkLabel.Hide();
            }
        }

        private void PreparePreview(bool genisos)
        {
            // Without an existing PCF file there is nothing to generate or show, so the preview
            // area keeps its current text.
            if (String.IsNullOrEmpty(m_pcf) || !File.Exists(m_pcf))
                return;

            if (genisos)
                CreateIsos();
            else
            {
                PreviewIso();
            }
        }

        private void EnableControls()
        {
            // For example, with 3 sheets at index 0 Previous is disabled, and at index 2 Next is
            // disabled.
            bool enable = this.m_dwgs != null && this.m_dwgs.Count != 0;
            this.btnPrevious.Enabled = enable && m_index != 0;
            this.btnNext.Enabled = enable && m_index < this.m_dwgs.Count - 1;
            this.lblIndex.Enabled = enable;
        }

        private void UpdateIndex()
        {
            // Math.Min keeps the shown number from going past the count. An empty list at index 0
            // shows 0 of 0.
            if (this.m_dwgs != null)
                this.lblIndex.Text = String.Format(LocalResources.IDS_ISO_SHEET_NUMBER, Math.Min(this.m_dwgs.Count, (this.m_index + 1)), this.m_dwgs.Count);
            else
                this.lblIndex.Text = String.Format(LocalResources.IDS_ISO_SHEET_NUMBER, 0, 0);
        }

        /// <summary>
        /// nPref is the preferred index. If it is out of range, nothing is selected and
        /// m_oldIsoStyle stays null.
        /// </summary>
        private void InitializeIsoStyles()
        {
            int nPref;
            List<AvailableIsoType> availableIsoTypes = IsometricPaths.FetchIsoStyleItems(out nPref);
            if (availableIsoTypes == null)
                return;

            this.cmbboxIsoStyle.Items.Clear();
            m_oldIsoStyle = null;

            foreach (AvailableIsoType isoType in availableIsoTypes)
            {
                this.cmbboxIsoStyle.Items.Add(isoType);
            }
            if (this.cmbboxIsoStyle.Items.Count > nPref && nPref >= 0)
            {
                // m_oldIsoStyle is set before SelectedIndex. The SelectedIndexChanged event this
                // raises then finds the same item, loads its settings and returns without starting
                // a run.
                m_oldIsoStyle = this.cmbboxIsoStyle.Items[nPref] as AvailableIsoType;
                this.cmbboxIsoStyle.SelectedIndex = nPref;
            }
        }

        /// <summary>
        /// Runs on a worker thread. It reads m_configPath, m_pcf and m_outputFolder, which the UI
        /// thread set before RunWorkerAsync. Exceptions are swallowed; BackgroundWorker_Completed
        /// treats an empty output folder as a failure.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(m_outputFolder))
                {
                    string command = "PnPIso.exe";
                    string languageId = RegUtils.ProductUILanguage;
                    string regRoot = RegUtils.GetMachineProductRegRoot();
                    // The config path, PCF path and output folder are each quoted so paths with
                    // spaces stay single arguments.
                    string args = String.Format("/config:\"{0}\" \"{1}\" \"{2}\" /language:{3} /regroot:{4}", m_configPath, m_pcf, m_outputFolder, languageId, regRoot);
                    ExecuteCommandSync(command, args, sender as BackgroundWorker);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void OnIsoGenerationFailed()
        {
            m_isoStatus = IsoStatus.Failed;
            UpdateIsoPreviewText();
        }

        /// <summary>
        /// Copies the backup over the style config, then deletes the backup. A second call finds no
        /// backup and does nothing.
        /// </summary>
        private void RestoreConfigFile()
        {
            if (File.Exists(m_backupConfig))
            {
                try
                {
                    File.Copy(m_backupConfig, m_configPath, true);
                    File.Delete(m_backupConfig);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// After the default sort, a backward pass moves a drawing ahead of its neighbour when the
        /// neighbour's name, without ".DWG", starts with its own. For example, if "PIPE-01.dwg"
        /// sits just before "PIPE.dwg", the two swap. Because the loop then compares the moved item
        /// with the next one back, a name can move back several places in one pass. Names without
        /// ".DWG" never move.
        /// </summary>
        private static void SortDwgList(List<string> dwgs)
        {
            if (dwgs == null || dwgs.Count == 0)
                return;
            dwgs.Sort();

            for (int i = dwgs.Count - 1; i > 0; i--)
            {
                string name1 = dwgs[i].ToUpper();
                string name2 = dwgs[i - 1].ToUpper();

                int j = name1.IndexOf(".DWG", StringComparison.Ordinal);
                int k = name2.IndexOf(".DWG", StringComparison.Ordinal);

                if (j >= 0 && k >= 0)
                {
                    name1 = name1.Substring(0, j);
                    name2 = name2.Substring(0, k);
                    if (name2.IndexOf(name1, StringComparison.Ordinal) == 0)
                    {
                        string dwgName = dwgs[i];
                        dwgs.RemoveAt(i);
                        dwgs.Insert(i - 1, dwgName);
                    }
                }
            }
        }

        private void BackgroundWorker_Completed(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Completions from replaced or cancelled workers are dropped here, so only the latest
            // run fills m_dwgs.
            if (worker != m_worker)
                return;

            // An empty output folder means PnPIso.exe produced nothing, so the run is marked
            // failed. The config is restored in both branches.
            var files = Directory.EnumerateFiles(m_outputFolder);
            if (files == null || files.Count() == 0)
            {
                OnIsoGenerationFailed();
                RestoreConfigFile();
                return;
            }
            m_dwgs.Clear();
            m_dwgs.AddRange(files);
            SortDwgList(m_dwgs);
            RestoreConfigFile();
            PreviewIso();
            lock (m_workerInfoDict)
            {
                if (m_workerInfoDict.ContainsKey(worker))
                    m_workerInfoDict.Remove(worker);
            }
        }

        private BackgroundWorker FindWorkerByProcessId(int processId)
        {
            if (m_workerInfoDict == null || m_workerInfoDict.Count == 0)
                return null;

            // If no entry matches, FirstOrDefault returns a default pair whose Key is null.
            KeyValuePair<BackgroundWorker, WorkerInfo> kvp = m_workerInfoDict.FirstOrDefault(wi => wi.Value.ProcessId == processId);

            return kvp.Key;
        }

        /// <summary>
        /// Uses the current m_worker as the owner whose cancel flags are watched.
        /// </summary>
        public void ExecuteCommandSync(string command, string args)
        {
            ExecuteCommandSync(command, args, m_worker);
        }

        /// <summary>
        /// Starts the process with no window, then creates or reuses the owner's dictionary entry
        /// with the new process id and output folder. It loops on HasExited until the process ends.
        /// When either cancel flag is seen, it kills the process, waits for it to exit, deletes its
        /// output folder and drops its entry. It does the config restore and UI update only for a
        /// user cancel.
        /// </summary>
        private void ExecuteCommandSync(string command, string args, BackgroundWorker owner)
        {
            try
            {
                var procStartInfo = new ProcessStartInfo();
                procStartInfo.FileName = command;
                procStartInfo.Arguments = args;
                procStartInfo.UseShellExecute = false;

                procStartInfo.CreateNoWindow = true;

                var proc = new Process();
                proc.StartInfo = procStartInfo;
                proc.Start();

                WorkerInfo workerInfo;
                lock (m_workerInfoDict)
                {
                    if (m_workerInfoDict.ContainsKey(owner))
                    {
                        m_workerInfoDict[owner].ProcessId = proc.Id;
                        m_workerInfoDict[owner].OutputFolder = m_outputFolder;
                        m_workerInfoDict[owner].CancellationPending = false;
                    }
                    else
                    {
                        m_workerInfoDict.Add(owner, new WorkerInfo(proc.Id, m_outputFolder, false));
                    }
                    workerInfo = m_workerInfoDict[owner];
                }
                if(workerInfo != null)
                {
                    // While proc is running, check this loop
                    while (!proc.HasExited)
                    {
                        // owner.CancellationPending comes from CancelAsync;
                        // workerInfo.CancellationPending comes from CancelBackgroundWorker.
                        if (workerInfo.CancellationPending || owner.CancellationPending)
                        {
                            workerInfo.CancellationPending = false;
                            BackgroundWorker worker;
                            lock (m_workerInfoDict)
                                worker = FindWorkerByProcessId(proc.Id);
                            // WaitForExit makes sure the process has released the output folder
                            // before it is deleted.
                            proc.Kill();
                            proc.WaitForExit();
                            if (Directory.Exists(workerInfo.OutputFolder))
                            {
                                try
                                {
                                    Directory.Delete(workerInfo.OutputFolder, true);
                                }
                                catch { }
                            }
                            if (worker != null)
                            {
                                lock (m_workerInfoDict)
                                    m_workerInfoDict.Remove(worker);
                            }

                            // When a new run caused the cancel, InitializeBackgroundWorker has
                            // already set Processing again, so restoring the config and updating
                            // the text are left to the new run.
                            if(m_isoStatus == IsoStatus.Cancelled)
                            {
                                RestoreConfigFile();
                                // This runs on the worker thread, so the UI update is posted to
                                // the UI thread. BeginInvoke needs a window handle to exist.
                                if (IsHandleCreated)
                                    BeginInvoke((MethodInvoker)UpdateIsoPreviewText);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows either the text label or the preview control, never both. m_showPreview is only
        /// true after GeneratePreview ran with a preview control present, so the BringToFront call
        /// has a control to act on.
        /// </summary>
        private void ShowPreviewCtrl()
        {
            this.m_isoPreview.Visible = !m_showPreview;
            if (this.m_previewCtrl != null)
                this.m_previewCtrl.Visible = m_showPreview;
            if (m_showPreview)
                this.m_previewCtrl.BringToFront();
            else
            this.m_isoPreview.BringToFront();

            UpdateIsoPreviewText();
            this.m_isoPreview.Update();
            if (this.m_previewCtrl != null)
                this.m_previewCtrl.Update();
        }

        /// <summary>
        /// The early returns inside the try leave m_index unchanged. A swallowed exception still
        /// falls through to resetting m_index.
        /// </summary>
        private void CreateIsos()
        {
            if (m_db != null)
                ClearPreviewAndDb();

            ShowPreviewCtrl();

            try
            {
                AvailableIsoType oSelectedIsoItem = this.cmbboxIsoStyle.SelectedItem as AvailableIsoType;
                if (oSelectedIsoItem == null)
                {
                    return;
                }
                m_configPath = PnPIsoFilePathsManager.GetIsoConfigFilePath(oSelectedIsoItem.IsoStyleName);

                if (String.IsNullOrEmpty(m_configPath))
                {
                    return;
                }
                // The config is backed up before SaveIsoSettings runs for the selected style, so
                // RestoreConfigFile can put back what was there before the run.
                File.Copy(m_configPath, m_backupConfig, true);

                if (!String.IsNullOrEmpty(m_outputFolder) && Directory.Exists(m_outputFolder))
                {
                    Directory.Delete(m_outputFolder, true);
                }
                // Each run gets a new random folder, so output from a killed process never mixes
                // with the new run's files.
                m_outputFolder = CreateTempDirectory();

                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings(oSelectedIsoItem.IsoStyleName);

                // The worker was just created by InitializeBeforeIsoCreation, so it is normally
                // idle. A busy worker is reported as a failure instead of starting a second run.
                if (!m_worker.IsBusy)
                {
                    m_worker.RunWorkerAsync();
                }
                else
                {
                    OnIsoGenerationFailed();
                }
            }
            catch (Exception e)
            {
            }
            m_index = 0;
        }
        /// <summary>
        /// Public, and also called from Dispose. It clears the preview control before the database
        /// it shows is disposed.
        /// </summary>
        public void ClearPreviewAndDb()
        {
            if (this.m_previewCtrl != null)
                this.m_previewCtrl.ClearAll();

            DisposeDb();
        }

        private void DisposeDb()
        {
            if (m_db != null)
            {
                m_db.Dispose();
                m_db = null;
            }
        }

        private string GetTempName()
        {
            try
            {
                // The random name returned is under the temp folder. If building it throws, an
                // empty string is returned.
                return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            catch (Exception e)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the path whether or not the directory was created.
        /// </summary>
        private String CreateTempDirectory()
        {
            string tempDir = GetTempName();
            try
            {
                Directory.CreateDirectory(tempDir);
            }
            catch (Exception e)
            {
            }
            return tempDir;
        }
      
        /// <summary>
        /// Creates the preview control on first use, with the same location and size as the
        /// m_isoPreview label. Because ClearPreviewAndDb nulls m_db, a new database is built on
        /// every call. A ".dxf" file is loaded with DxfIn; any other existing file is read as a
        /// DWG; a missing file marks the run failed. Returns true only when the preview control's
        /// Init completes. An empty list or an out-of-range index also marks the run failed.
        /// </summary>
        private bool InitializePreview()
        {
            #region Create Iso Preview control
            if (this.m_previewCtrl == null)
            {
                this.panelIso.SuspendLayout();
                this.SuspendLayout();
                this.m_previewCtrl = new IsoGsPreviewCtrl();
                this.m_previewCtrl.Location = this.m_isoPreview.Location;
                this.m_previewCtrl.Size = this.m_isoPreview.Size;
                this.m_previewCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                this.m_previewCtrl.TabStop = false;
                this.m_previewCtrl.Visible = true;
                this.panelIso.Controls.Add(this.m_previewCtrl);
                this.panelIso.ResumeLayout(false);
                this.ResumeLayout(false);
            }
            #endregion
            bool initializeDb = false;
            if (m_db != null)
            {
                ClearPreviewAndDb();
            }
            if (m_db == null)
            {
                // Builds an empty database not tied to a document, which the file read below
                // fills.
                m_db = new Database(false, true);
                initializeDb = true;
            }

            bool initialized = false;
            if (initializeDb)
            {
                if (m_dwgs != null && m_dwgs.Count > 0 && m_index < m_dwgs.Count)
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    DocumentLock loc = null;
                    bool pushed = false;

                    try
                    {
                        string file = m_dwgs[m_index];
                        String extStr = Path.GetExtension(file);
                        if (!string.IsNullOrEmpty(extStr) && String.Compare(extStr, ".dxf", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_db.DxfIn(file, null);
                        }
                        else if (File.Exists(file))
                        {
                            m_db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
                        }
                        else
                        {
                            OnIsoGenerationFailed();
                            return false;
                        }

                        // Each PushDbmod is matched by PopDbmod in the finally block. The document
                        // lock is released before the pop, in reverse order of taking them.
                        doc.PushDbmod();
                        pushed = true;

                        loc = doc.LockDocument();

                        m_previewCtrl.Init(doc, m_db, true);

                        initialized = true;
                    }
                    catch (Exception e)
                    {
                        OnIsoGenerationFailed();
                    }
                    finally
                    {
                        if (loc != null)
                            loc.Dispose();
                        if (pushed)
                            doc.PopDbmod();
                    }
                }
                else
                {
                    OnIsoGenerationFailed();
                }
            }

            return initialized;
        }

        private void UpdateIsoPreviewText()
        {
            switch (this.m_isoStatus)
            {
                case IsoStatus.Processing:
                    // If the PCF is not found and its path is relative, it is resolved under the
                    // project folder. For example, "sample.pcf" with the project file in "Proj"
                    // becomes "Proj\Isometric\temp\sample.pcf", and m_pcf keeps the full path.
                    bool validPCF = !string.IsNullOrEmpty(m_pcf) && File.Exists(m_pcf);
                    if(!validPCF && !Path.IsPathRooted(m_pcf))
                    {
                        //this could be relative path
                        string project = Path.GetDirectoryName(PlantProject.DefaultProject);
                        m_pcf = Path.GetFullPath(Path.Combine(project, "Isometric", "temp", m_pcf));
                        validPCF = File.Exists(m_pcf);
                    }
                    // Without a valid PCF the user is asked to select one, and both the animation
                    // and the Cancel link stay hidden.
                    this.m_isoPreview.Text = validPCF ? LocalResources.IDS_ISO_GENERATING: LocalResources.IDS_ISO_SELECT_A_PCF;
                    ShowLinkLabel(validPCF);
                    ShowAnimation(validPCF);
                    if(validPCF)
                        VerticalAlignComponent(this.linkLabel);
                    break;
                case IsoStatus.Failed:
                    this.m_isoPreview.Text = String.Format(LocalResources.IDS_ISO_GENERATION_FAILED, String.Empty);
                    ShowAnimation(false);
                    ShowLinkLabel(false);
                    break;
                case IsoStatus.Cancelled:
                    this.m_isoPreview.Text = LocalResources.IDS_ISO_GENERATION_CANCELLED;
                    ShowAnimation(false);
                    ShowLinkLabel(true);
                    VerticalAlignComponent(this.linkLabel);
                    break;
                default:
                    break;
            }
        }

        private void PreviewIso()
        {            
            // Set to Default first, so a Failed status set inside InitializePreview is not
            // overwritten afterwards.
            this.m_isoStatus = IsoStatus.Default;

            bool initialized = InitializePreview();
            ShowPreview(initialized);
            EnableControls();
            UpdateIndex();
            if (this.m_previewCtrl.CanFocus)
                this.m_previewCtrl.Focus();
        }

        private void ShowPreview(bool show)
        {
            if (this.m_previewCtrl == null)
                return;

            if (!show)
                return;

            // m_showPreview becomes true only when GenerateView completed without throwing.
            m_showPreview = GeneratePreview();
            ShowPreviewCtrl();
        }

        private bool GeneratePreview()
        {
            if (this.m_previewCtrl == null)
                return false;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            bool generated = false;

            try
            {
                doc.PushDbmod();

                m_previewCtrl.GenerateView(m_db, BlockTableRecord.ModelSpace);

                generated = true;
            }
            catch (Exception e)
            {
                ShowPreview(false);
            }
            finally
            {
                doc.PopDbmod();
            }

            return generated;
        }

        /// <summary>
        /// Loads the selected style's settings even when the same style is picked again. It starts
        /// a new run only when the style differs from m_oldIsoStyle. The style is recorded even
        /// when the unit check fails, so the next selection is compared against it.
        /// </summary>
        private void cmbboxIsoStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_oldIsoStyle == null)
                return;
            
            AvailableIsoType oSelectedIsoItem = this.cmbboxIsoStyle.SelectedItem as AvailableIsoType;

            if (oSelectedIsoItem == null)
                return; 

            PnPIsoSettingsAccess.Load(oSelectedIsoItem.IsoStyleName);

            if (oSelectedIsoItem == m_oldIsoStyle)
                return;

            if (!VerifyPCFUnits())
            {
                m_oldIsoStyle = oSelectedIsoItem;
                return;
            }

            // The textbox path is stored as the sample PCF before the run, so it is kept for the
            // new style.
            PnPIsoSettingsAccess.ClientIsoSettingsInteractor.SamplePCFPath = this.txtboxPCF.Text;

            InitializeBeforeIsoCreation();
            PreparePreview(true);
            m_oldIsoStyle = oSelectedIsoItem;
        }

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            // No range check here. EnableControls disabled Previous at index 0, and PreviewIso
            // reloads the side database for the new index without running PnPIso.exe.
            m_index--;
            PreparePreview(false);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            m_index++;
            PreparePreview(false);
        }

        /// <summary>
        /// The dialog starts in the folder of the stored sample path. The chosen file is shown in
        /// the textbox even if the unit check then fails, but it is stored as the sample path only
        /// when the check passes.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            string fileName;
            StringCollection ext = new StringCollection();
            ext.Add(filter);
 
            if (Util.SelectPathFile(out fileName, LocalResources.IDS_ISO_BROWSE_PCF_DLG_TITLE,
                filter, ext, true, Path.GetDirectoryName(this.m_samplePcfPath)))
            {
                m_pcf = fileName;
                this.txtboxPCF.Text = m_pcf;

                if (!VerifyPCFUnits())
                    return;

                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.SamplePCFPath = m_pcf;

                InitializeBeforeIsoCreation();
                PreparePreview(true);
            }

        }
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's current text decides the action: Cancel stops the run, and any other text
            // starts a new run.
            if (this.linkLabel.Text == LocalResources.IDS_ISO_CANCEL)
            {                
                m_isoStatus       = IsoStatus.Cancelled;
                CancelBackgroundWorker();
            }
            else
            {
                if (!VerifyPCFUnits())
                    return;

                InitializeBeforeIsoCreation();
                PreparePreview(true);
            }
        }

        private void VerticalAlignComponent(Control control)
        {
            // Centres the control across the width of this control; for example, a width of 400
            // and a control 100 wide gives Left = 150.
            control.Left = (this.Width - control.Width) / 2;
        }

        private void grpboxPreview_Resize(object sender, EventArgs e)
        {
            VerticalAlignComponent(this.panelIndex);
            VerticalAlignComponent(this.labelAnim);
            VerticalAlignComponent(this.linkLabel);
        }

        /// <summary>
        /// Nothing happens unless the save-changes dialog returns OK. After the new type is loaded,
        /// the style list is rebuilt. Setting Text on the drop-down list selects the matching
        /// entry, which raises SelectedIndexChanged and starts a run if it differs from the entry
        /// InitializeIsoStyles preferred.
        /// </summary>
        private void button_NewIsoStyle_Click(object sender, EventArgs e)
        {
            if (PnP3dUtils.TaskDialogResult.OK == PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
            {
                CreateNewIsoType nt = new CreateNewIsoType();
                if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, nt))
                {                    
                    PnPIsoSettingsAccess.Load(nt.GetNewIsoType());
                    this.InitializeIsoStyles();
                    this.cmbboxIsoStyle.Text = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
                }
            }
        }

        private void XMLEditor_button_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the editor call runs, so it cannot be opened twice.
            // A true result saves the sample path and regenerates with the edited config.
            this.XMLEditor_button.Enabled = false;

            bool retVal = Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.PnP3dUtils.EnableXMLEditor(this.Handle);
            if (retVal == true)
            {
                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.SamplePCFPath = this.txtboxPCF.Text;

                InitializeBeforeIsoCreation();
                PreparePreview(true);
            }

            this.XMLEditor_button.Enabled = true;
        }
    }
}
