/*
 * Runs a data extraction from the AutoCAD command line, then optionally saves its settings as a
 * .dxe file. DXCommandLine prompts for a settings file, or "~" to browse for one, and loads it
 * into its shared ExtractionManager. It checks that every listed drawing exists. If the loaded
 * file has the template extension, it asks where to save a .dxe copy and opens that stream. It
 * then builds the type, property and report tables, writes the settings and calls Finish.
 * DxProgressMeter is a fixed progress dialog whose canceled flag is set by its Stop button or by
 * closing it, and ProgressMeterFactory builds three captioned presets of it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows.Forms;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcColor = Autodesk.AutoCAD.Colors.Color;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;
using System.IO;
namespace Autodesk.AutoCAD.DataExtractionWizard
{
	/// <summary> 
	/// Runs data extraction from the command line.
	/// </summary>
	public class DXCommandLine
	{
        /// <summary>
        /// Keyword sets for command-line prompts; within this file only KeywordsYesNo is passed to
        /// a prompt.
        /// </summary>
        internal const string KeywordsSource = "Objects Currentdwg Selectdwg Template";
        internal const string DxKeywordsSource = "Objects Selectdwg Template";
        internal const string KeywordsYesNo = "Yes No";
        internal const string KeywordsOutput = "Csv Txt Xls Mdb";
        /// <summary>
        /// One manager per instance holds the wizard data, the extraction settings and the save
        /// stream used by every step of DoDxUiAndExtract.
        /// </summary>
        internal ExtractionManager dxMan;
        internal const string NoKW = "No";
        internal const string YesKW = "Yes";
        public DXCommandLine()
        {
            dxMan = new ExtractionManager();
            // Turns off the output panel's insert-table option for every extraction run through
            // this class.
            dxMan.WizardData.OutputPanelData.IsInsertTable = false;
        }

        /// <summary>
        /// Go through the DataXtraction user interface and extract the data.
        /// </summary>
        public void DoDxUiAndExtract()
        {
            Autodesk.AutoCAD.EditorInput.Editor _editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Marks the wizard data as template-driven before anything is loaded into it.
            dxMan.WizardData.IsUsingTemplate = true;
            bool _Template_repeat = false;
            // Repeats until settings load. An empty reply, a missing file or a file that fails to
            // load prompts again; cancelling the prompt or the browse dialog ends the command.
            while (!_Template_repeat)
            {
                PromptStringOptions p5 = new PromptStringOptions(LocalResources.GetString("IDS_GETDXE_PROMPT"));
                p5.AllowSpaces = true;
                PromptResult res5 = _editor.GetString(p5);
                if (PromptStatus.OK != res5.Status)
                    return;
                else
                {
                    if (res5.StringResult.Length > 0)
                    {
                        // A lone "~" opens the file dialog instead of reading a typed path.
                        if (1 == res5.StringResult.Length && "~" == res5.StringResult)
                        {
                            if (BrowseLoadTemplate(dxMan))
                            {
                                _Template_repeat = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else if (checkFile(res5.StringResult))
                        {
                            // LoadDxFile returns null for a file it cannot read, which prints
                            // TemplateBad and repeats the prompt.
                            IDxExtractionSettings mIDxExtractionSettings = dxMan.LoadDxFile(res5.StringResult);
                            if (mIDxExtractionSettings != null)
                            {
                                dxMan.WizardData.Load(mIDxExtractionSettings);
                                // The cast requires ExtractionSettings to be a
                                // DxExtractionSettings; the loaded values are copied into it so
                                // later steps read the manager's own settings object.
                                DxExtractionSettings dxSetting = dxMan.ExtractionSettings as DxExtractionSettings;
                                dxSetting.CopyFrom(mIDxExtractionSettings);
                                _Template_repeat = true;
                            }
                            else
                                _editor.WriteMessage(LocalResources.GetString("TemplateBad"));
                        }
                    }
                }
            }
            // A single missing drawing aborts the whole command after one message, so no partial
            // extraction is ever run.
            List<string> invalidFiles = dxMan.ValidateDxDrawingList();
            if (invalidFiles.Count > 0)
            {
                _editor.WriteMessage(LocalResources.GetString("Template.FilesNotFound.CommandLine"));
                return;
            }

            if (!DxUtil.IsStringValid(dxMan.ExtractionSettings.Filename))
                return;
            bool saveDxe = false;
            FileInfo fi = new FileInfo(dxMan.ExtractionSettings.Filename);
            // The extension is compared case-insensitively; only a loaded template leads to the
            // save-as-.dxe step, and other files go straight to extraction.
            if (String.Compare(fi.Extension, Template.Extension(), true) == 0)
            {
                saveDxe = true;

                //set a default name for saving the dxe file
                string defaultDxeName = Path.ChangeExtension(fi.FullName, DxExtractionSettings.Extension());

                //keep prompting until the user bails with a Ctrl-C, enters a good File, or enters a bad file
                //five conditions- Ctrl-C (quit), file nonexistant, name only ("My File"), invalid input ("C\my:file"), or good
                string userInput = null;
                bool saveOk = false;
                // An empty reply or a name rejected by ValidateOutputFilename falls through and
                // asks again with no message. A new file, an accepted overwrite or a browsed file
                // ends the loop, and any cancelled prompt ends the command.
                while (!saveOk)
                {
                    //ask the user what they would like to save the dxe file as- 
                    //(adding a carriage return to make this prettier on the command line)
                    string savePromptFormat = LocalResources.GetString("CommandLine.SavePrompt.Format");

                    PromptStringOptions p6 = new PromptStringOptions(savePromptFormat);
                    p6.AllowSpaces = true;
                    // The proposed name is the loaded template's path with its extension swapped
                    // for the .dxe extension.
                    p6.DefaultValue = defaultDxeName;
                    PromptResult res6 = _editor.GetString(p6);
                    if (PromptStatus.OK != res6.Status)
                        return;
                    else
                    {
                        userInput = res6.StringResult;
                        if (userInput.Length > 0)
                        {
                            if (userInput == "~")
                            {
                                userInput = BrowseSaveTemplate();
                                if (userInput != null)
                                    saveOk = true;
                                else
                                    return;
                            }
                            else if (ValidateOutputFilename(userInput))
                            {
                                FileInfo fileInfo = new FileInfo(userInput);
                                //does the file exist?
                                if (!fileInfo.Exists)
                                {
                                    saveOk = true;
                                }
                                else
                                {
                                    //ask about overwriting the existing file?
                                    PromptKeywordOptions p7 = new PromptKeywordOptions(LocalResources.GetString("CommandLine.OverwritePrompt")
                                                        + LocalResources.GetString("IDS_YESNO_KEYWORDS_PROMPT"), KeywordsYesNo);
                                    // Yes is the default, so just pressing Enter at this prompt
                                    // overwrites the existing file.
                                    p7.Keywords.Default = YesKW;
                                    res6 = _editor.GetKeywords(p7);
                                    if (res6.Status != PromptStatus.OK)
                                        return;
                                    string kw6 = res6.StringResult;
                                    if (kw6 == YesKW)
                                        saveOk = true;
                                    else if (kw6 == NoKW)
                                        continue;
                                    else
                                        return;
                                }
                            }
                        }
                    }
                }
                // The stream is opened before any tables are built, so an unwritable path is
                // reported before the extraction work starts; a half-opened stream is closed on
                // failure.
                try
                {
                    dxMan.OpenStream(userInput);
                }
                catch (System.Exception)
                {
                    _editor.WriteMessage(LocalResources.GetString("CommandLine.SaveFailure"));
                    if (dxMan.Stream != null)
                        dxMan.CloseStream();
                    return;
                }
            }
            try
            {
                // setup in-memory tables.
                dxMan.PopulateTypeTable(true);
                // Tables are filled in order: types first, then properties, then the report table.
                dxMan.PopulatePropertyTable(true);
                dxMan.PopulateReportTable(true);
                // write out to file.
                if (saveDxe && dxMan.Stream != null)
                {
                    try
                    {
                        DxExtractionSettings dxSettings = dxMan.ExtractionSettings as DxExtractionSettings;
                        dxMan.WizardData.Save(dxSettings);
                        dxSettings.Save(dxMan.Stream);
                        dxMan.CloseStream();
                    }
                    catch (System.Exception)
                    {
                        _editor.WriteMessage(LocalResources.GetString("CommandLine.SaveFailure"));
                        return;
                    }
                }
                // Finish runs whether or not a .dxe file was saved.
                dxMan.Finish(true);
            }
            catch (System.Exception ex)
            {
                // The leading newline starts the message on a fresh command-line line.
                _editor.WriteMessage("\n" + ex.Message);
            }
            finally
            {
                // Closes the stream on every way out of the try block, including the early return
                // after a failed save.
                if (dxMan.Stream != null)
                    dxMan.CloseStream();
            }
        }//end of method
        /// <summary>
        /// Shows a save dialog for a .dxe file and returns the chosen path, or null on cancel or
        /// any exception; the caller treats null as ending the command.
        /// </summary>
        private string BrowseSaveTemplate()
        {
            try
            {
                SaveFileDialog.SaveFileDialogFlags mSaveFileDialogFlag = SaveFileDialog.SaveFileDialogFlags.NoPluginsInitDlg 
                    | SaveFileDialog.SaveFileDialogFlags.DefaultIsFolder
                    | SaveFileDialog.SaveFileDialogFlags.NoOpenDir;
                // Starts in the user's documents folder, with a trailing backslash added when the
                // path lacks one.
                string BeginPanel = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (!BeginPanel.EndsWith("\\"))
                {
                    BeginPanel = BeginPanel + "\\";
                }
                Autodesk.AutoCAD.Windows.SaveFileDialog templateSaveFileDialog = new Autodesk.AutoCAD.Windows.SaveFileDialog(LocalResources.GetString("SaveDataExtractionDialog"), BeginPanel, "dxe", "AcDxSaveDxDialog", mSaveFileDialogFlag);
                if (templateSaveFileDialog.ShowDialog() == DialogResult.Cancel)
                {                   
                    return null;
                }
                else
                {
                    return templateSaveFileDialog.Filename;
                }
            }
            catch (System.IO.IOException )
            {
                return null;
            }
            catch (System.Exception)
            {
                return null;
            }
        }//end of method
        /// <summary>
        /// Needs an active document for its editor; it prints InvalidName and returns false when no
        /// file exists at the path.
        /// </summary>
        internal static bool checkFile(string strFileName)
        {
            Autodesk.AutoCAD.EditorInput.Editor _editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            if (!File.Exists(strFileName))
            {
                _editor.WriteMessage(LocalResources.GetString("InvalidName"));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Loops the open dialog until a file loads or the user cancels. A file that fails to load
        /// shows a message box and reopens the dialog, so the return value is true only after the
        /// manager's wizard data and settings hold the new values.
        /// </summary>
        internal static bool BrowseLoadTemplate(ExtractionManager em)
        {
            Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags mOpenFileDialogFlag = Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.NoPluginsInitDlg|Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.NoOpenDir;
            // The filter accepts both dxe and blk files.
            Autodesk.AutoCAD.Windows.OpenFileDialog templateOpenFileDialog = new Autodesk.AutoCAD.Windows.OpenFileDialog(LocalResources.GetString("OpenDialog"), "", "dxe;blk", "AcDxBeginPanel", mOpenFileDialogFlag);
            bool keepBrowsing = true;
            while (keepBrowsing == true)
            {
                if (templateOpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    IDxExtractionSettings mIDxExtractionSettings = em.LoadDxFile(templateOpenFileDialog.Filename);
                    if (mIDxExtractionSettings != null)
                    {
                        em.WizardData.Load(mIDxExtractionSettings);
                        DxExtractionSettings dxSetting = em.ExtractionSettings as DxExtractionSettings;
                        dxSetting.CopyFrom(mIDxExtractionSettings);
                        keepBrowsing = false;
                        return true;
                    }
                    else
                        MessageBox.Show(LocalResources.GetString("TemplateBad"), string.Format(LocalResources.GetString("MsgTitle"), HostApplicationServices.Current.Product.ToString()), MessageBoxButtons.OK);
                }
                else
                    keepBrowsing = false;
            }
            return false;
        }
        /// <summary>
        /// Returns false if any character is a wildcard, if the path names no file, or if parsing
        /// the path throws. For example "parts*.dxe" fails on '*'.
        /// </summary>
        private bool ValidateOutputFilename(string sUserInput)
        {
            Autodesk.AutoCAD.EditorInput.Editor _editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                // check for invalid filename
                // is valid extension?
                string dExt = Path.GetExtension(sUserInput);

                string filename = sUserInput;
                // no wildcards allowed
                foreach (char ch in filename.ToCharArray())
                {
                    // Each character is classified by the shell and can carry several flag bits at
                    // once, so the wildcard bit is tested with a mask.
                    CharTypeFlags type = PathGetCharType(ch);
                    if ((type & CharTypeFlags.Wildcard) != 0)
                        return false;
                }
                // is not empty filename (no dir, no extension)?
                FileInfo fi = new FileInfo(filename);
                // A path ending in a separator, such as "C:\out\", has an empty Name and is
                // rejected.
                if (fi.Name.Length == 0)
                    return false;
                // add default extension if necessary
                if (dExt.Length == 0)
                    filename = sUserInput + DxExtractionSettings.Extension();
            }
            catch(PathTooLongException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies wizard state into the settings before opening the stream, so the file receives
        /// current values; the stream stays open after the write.
        /// </summary>
        private void SaveDxeFile(string filename)
        {
            DxExtractionSettings dxSettings = dxMan.ExtractionSettings as DxExtractionSettings;
            dxMan.WizardData.Save(dxSettings);
            dxMan.OpenStream(filename);
            dxSettings.Save(dxMan.Stream);
        }
        /// <summary>
        /// Native shell call that classifies one path character as a set of CharTypeFlags bits.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("shlwapi.dll")]
        private static extern CharTypeFlags PathGetCharType(char ch); 
        /// <summary>
        /// Bit values matching what PathGetCharType returns; Invalid is zero, so it can only be
        /// tested by equality.
        /// </summary>
        public enum CharTypeFlags : uint 
        {
            Invalid = 0x0000,
            LongFileName = 0x0001,
            ShortFileName = 0x0002,
            Wildcard = 0x0004,
            Separator = 0x0008
        }
    }//end of class

    /// <summary>
    /// Progress dialog shown while extraction runs.
    /// </summary>
    public class DxProgressMeter : Form
        {
            /// <summary>
            /// Controls are public so ProgressMeterFactory can set label positions directly.
            /// </summary>
            public ProgressBar DxprogressBar;
            public Button DxbuttonStop;
            public Label DxStatusText;
            public Label DxProgressText;
            public Label DxFileNameText;
            /// <summary>
            /// Becomes true once Stop is clicked or the dialog closes; nothing in this class resets
            /// it.
            /// </summary>
            public bool canceled;
            public DxProgressMeter()
            {
                InitializeComponent();
                // Set after InitializeComponent so the Location computed in SetProgressPara is
                // honored instead of a system-chosen position.
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            }

            /// <summary>
            /// After the base scaling, also passes the factor to OnScaleControl.
            /// </summary>
            protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
            {
                base.ScaleControl(factor, specified);
                //Scale the controls on the panel
                this.OnScaleControl(factor);
            }

            /// <summary>
            /// Applies sizes and texts from the form's resources. The Stop button carries
            /// DialogResult.Cancel, so in a modal dialog a click also closes the form, and both the
            /// click and the Closing event go through CancelingExtraction.
            /// </summary>
            private void InitializeComponent()
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DxProgressMeter));
                this.DxprogressBar = new System.Windows.Forms.ProgressBar();
                this.DxbuttonStop = new System.Windows.Forms.Button();
                this.DxStatusText = new System.Windows.Forms.Label();
                this.DxProgressText = new System.Windows.Forms.Label();
                this.DxFileNameText = new System.Windows.Forms.Label();
                this.Icon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
                this.SuspendLayout();

                resources.ApplyResources(this.DxprogressBar, "DxprogressBar");
                this.DxprogressBar.Name = "DxprogressBar";
                this.DxprogressBar.Step = 1;

                resources.ApplyResources(this.DxbuttonStop, "DxbuttonStop");
                this.DxbuttonStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.DxbuttonStop.Name = "DxbuttonStop";
                this.DxbuttonStop.Click += new System.EventHandler(this.CancelingExtraction);

                resources.ApplyResources(this.DxStatusText, "DxStatusText");
                this.DxStatusText.Name = "DxStatusText";

                resources.ApplyResources(this.DxProgressText, "DxProgressText");
                this.DxProgressText.Name = "DxProgressText";

                resources.ApplyResources(this.DxFileNameText, "DxFileNameText");
                this.DxFileNameText.Name = "DxFileNameText";
                resources.ApplyResources(this, "$this");
                this.Controls.Add(this.DxFileNameText);
                this.Controls.Add(this.DxProgressText);
                this.Controls.Add(this.DxStatusText);
                this.Controls.Add(this.DxbuttonStop);
                this.Controls.Add(this.DxprogressBar);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "DxProgressMeter";
                this.ShowInTaskbar = false;
                this.EnableDefaultAutoScale(AutoScaleMode.Dpi, true);
                this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressDialog_Closing);
                this.ResumeLayout(false);
                this.PerformLayout();
            }

            /// <summary>
            /// Update forces an immediate repaint so "Canceling" is visible even while the UI
            /// thread is busy.
            /// </summary>
            private void CancelingExtraction(object sender, System.EventArgs e)
            {
                DxStatusText.Text = LocalResources.GetString("Canceling");
                canceled = true;
                Update();
            }

            /// <summary>
            /// Closing counts as a cancel; e.Cancel is left unset, so the close still goes ahead.
            /// </summary>
            private void ProgressDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
            {
                CancelingExtraction(sender, e);
            }
            /// <summary>
            /// Sets the bar's range, resets it to the minimum and centers the dialog on the owner,
            /// or on the primary screen when there is no owner.
            /// </summary>
            public void SetProgressPara(System.Windows.Forms.Form owner, int max, int min)
            {
                this.Owner = owner;
                DxprogressBar.Maximum = max;
                DxprogressBar.Minimum = min;
                DxprogressBar.Value = min;
                int x = 0, y = 0;
                if (owner != null)
                {
                    // With the owner at X=100 and 800 wide and the meter 400 wide, x = 100 + (800
                    // - 400) / 2 = 300.
                    x = owner.Location.X + (owner.Width - Width) / 2;
                    y = owner.Location.Y + (owner.Height - Height) / 2;
                    this.Location = new System.Drawing.Point(x, y);
                }
                else
                {
                    Screen Scr = Screen.PrimaryScreen; 
                    x = (Scr.Bounds.Width - this.Width) / 2;
                    y = (Scr.Bounds.Height - this.Height) / 2;
                    this.Location = new System.Drawing.Point(x, y);
                }
            }

            /// <summary>
            /// Reads and writes the form's title bar text.
            /// </summary>
            public string Caption
            {
                get
                {
                    return Text;
                }
                set
                {
                    Text = value;
                }
            }

            public string Status
            {
                get
                {
                    return DxStatusText.Text;
                }
                set
                {
                    DxStatusText.Text = value;
                }
            }

            public string FileName
            {
                get
                {
                    return DxFileNameText.Text;
                }
                set
                {
                    DxFileNameText.Text = value;
                }
            }
            public string ProgressText
            {
                get
                {
                    return DxProgressText.Text;
                }
                set
                {
                    DxProgressText.Text = value;
                }
            }

            public int CurrentValue
            {
                get
                {
                    return DxprogressBar.Value;
                }
                set
                {
                    // Out-of-range values are ignored; with range 0 to 10, setting 11 leaves the
                    // bar unchanged.
                    if (value <= DxprogressBar.Maximum && value >= DxprogressBar.Minimum)
                        DxprogressBar.Value = value;
                    if (DxprogressBar.Value > DxprogressBar.Maximum)
                        this.Dispose();
                }
            }
        }

    /// <summary>
    /// Creates preset progress dialogs.
    /// </summary>
    public class ProgressMeterFactory
        {
            /// <summary>
            /// Each factory method gives a fresh meter a caption and status text, then places the
            /// file name label 3 pixels right of the status label, so the name reads as part of the
            /// status line.
            /// </summary>
            public static DxProgressMeter CreateLoadMeter()
            {
                DxProgressMeter meter = new DxProgressMeter();
                meter.Caption = LocalResources.GetString("LoadingCaption");
                meter.Status = LocalResources.GetString("LoadingStatus");
                meter.DxFileNameText.Left = meter.DxStatusText.Right + 3;
                return meter;
            }
            public static DxProgressMeter CreateUpdateMeter()
            {
                DxProgressMeter meter = new DxProgressMeter();
                meter.Caption = LocalResources.GetString("UpdatingCaption");
                meter.Status = LocalResources.GetString("UpdatingStatus");
                meter.DxFileNameText.Left = meter.DxStatusText.Right + 3;
                return meter;
            }
            public static DxProgressMeter CreateCheckMeter()
            {
                DxProgressMeter meter = new DxProgressMeter();
                meter.Caption = LocalResources.GetString("CheckingCaption");
                meter.Status = LocalResources.GetString("CheckingStatus");
                meter.DxFileNameText.Left = meter.DxStatusText.Right + 3;
                return meter;
            }
        }

}
