/*
 * Hosts a stepped ortho update window whose single content area holds one of the start, progress,
 * success or cancelled controls; which one depends on the constructor used. The drawings-to-views
 * constructor reads the current project's document service state. After the first render it sorts
 * each drawing into accessible, inaccessible and to-checkout sets and passes the first two to the
 * start control. The progress constructor also greys the Close command, and cancelling raises the
 * Cancel event at most once. Three update options persist as "True"/"False" strings under the
 * per-user product registry key, with defaults that depend on server project state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.IO;
using Microsoft.Win32;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManagerUI;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI.OrthoUpdateUI
{
    /// <summary>
    /// Interaction logic for OrthoUpdateDialog.xaml
    /// </summary>
    public partial class OrthoUpdateDialog : Window
    {
        /// <summary>
        /// Handlers get no arguments; OnCancel raises it only once per dialog.
        /// </summary>
        public delegate void CancelEventHandler();
        #region Stuff to hide the close "X" button on the dialog
        /// <summary>
        /// GWL_STYLE selects the window style for GetWindowLong/SetWindowLong, and clearing the
        /// max/min box bits removes those title bar buttons.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// MF_BYCOMMAND is the zero flag, so MF_GRAYED on its own addresses the SC_CLOSE item by
        /// command id.
        /// </summary>
        private const UInt32 MF_BYCOMMAND = 0x00000000;
        private const UInt32 MF_GRAYED = 0x00000001;
        private const UInt32 SC_CLOSE = 0xF060;

        /// <summary>
        /// Drawings mapped to view names; only the keys are read here, in ContentRendered. The
        /// progress and result constructors leave it null.
        /// </summary>
        private Dictionary<PnPProjectDrawing, List<string>> DwgViews;
		
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, UInt32 uIDEnableItem, UInt32 uEnable);
        #endregion

        // Reference to the control currently being shown within the dialog
        // (start, progress, completed, or cancelled)
        private object CurrentControl
        {
            get { return this.MainControl.Content; }
            set { this.MainControl.Content = value; }
        }

        /// <summary>
        /// Set by the start constructor from the live service, and passed in by the result
        /// constructor.
        /// </summary>
        public bool IsServerProject { get; set; }
        public DocumentServer DocumentService { get; set; }

        /// <summary>
        /// Each option reads or writes the registry on every access, with no caching. The registry
        /// value name for SkipUpToDateOrthos is "SkipUpToDateOrtho".
        /// </summary>
        public bool AutoCheckin
        {
            get
            {
                return GetOption("AutoCheckin");
            }
            set
            {
                SetOption("AutoCheckin", value);
            }
        }
        public bool SkipUpToDateOrthos
        {
            get
            {
                return GetOption("SkipUpToDateOrtho");
            }
            set
            {
                SetOption("SkipUpToDateOrtho", value);
            }
        }
        public bool SkipOrthosWithMissingModels
        {
            get
            {
                return GetOption("SkipOrthosWithMissingModels");
            }
            set
            {
                SetOption("SkipOrthosWithMissingModels", value);
            }
        }
        public event CancelEventHandler Cancel;
        /// <summary>
        /// Latch that makes repeated OnCancel calls raise Cancel only on the first.
        /// </summary>
        private bool Cancelled { get; set; }

        /// <summary>
        /// For a per-user root R this gives HKEY_CURRENT_USER\R\ProcessPower\LastOrtoUpdateOptions.
        /// </summary>
        private string OptionsRegRoot
        {
            get
            {
                return String.Format(@"HKEY_CURRENT_USER\{0}\ProcessPower\LastOrtoUpdateOptions", HostApplicationServices.Current.UserRegistryProductRootKey);
            }
        }
        /// <summary>
        /// Registry.GetValue gives null for a missing key and the empty-string default for a
        /// missing value, and both take the default path. AutoCheckin on a server project uses
        /// PLANTP360AUTOCHECKIN for the "Cloud" service and is false for any other service. Every
        /// other option defaults to true. Stored text goes through bool.Parse, and text that fails
        /// to parse, or any other exception, yields false.
        /// </summary>
        private bool GetOption(string name)
        {
            try
            {
                object val = Registry.GetValue(this.OptionsRegRoot, name, string.Empty);
                if (val == null || string.IsNullOrEmpty(val.ToString()))
                {
                    if (this.IsServerProject && string.Compare(name, "AutoCheckin", System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (string.Compare(this.DocumentService.Name, "Cloud", System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The system variable is unboxed as a short, and non-zero means on. A
                            // value of any other type throws and is caught as false.
                            return (short)AcadApp.GetSystemVariable("PLANTP360AUTOCHECKIN") != 0;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return bool.Parse(val.ToString());
                }
            }
            catch
            {
                return false;
            }
        }
        private void SetOption(string name, bool value)
        {
            try
            {
                // Written as text so GetOption can read it back with bool.Parse. Write failures
                // are ignored, so the option simply does not persist.
                Registry.SetValue(this.OptionsRegRoot, name, value.ToString(), RegistryValueKind.String);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Filled in ContentRendered; the indexer assignment means a repeated drawing overwrites
        /// its entry instead of throwing.
        /// </summary>
        public Dictionary<PnPProjectDrawing, string> AccesibleDrawings { get; set; } = new Dictionary<PnPProjectDrawing, string>();

        public Dictionary<PnPProjectDrawing, string> InaccesibleDrawings { get; set; } = new Dictionary<PnPProjectDrawing, string>();

        /// <summary>
        /// Server drawings not currently checked out; each one is also added to AccesibleDrawings.
        /// </summary>
        public HashSet<PnPProjectDrawing> ToCheckoutDwgs { get; set; } = new HashSet<PnPProjectDrawing>();

        public string LogFileName { get; set; } = string.Empty;

        /// <summary>
        /// The document service is read before the start control is created because ContentRendered
        /// depends on IsServerProject and DocumentService. Sorting the drawings waits for
        /// ContentRendered, so file checks and service queries run after the window first renders.
        /// </summary>
        public OrthoUpdateDialog(Dictionary<PnPProjectDrawing, List<string>> dwgViews)
        {
            this.DwgViews = dwgViews;
            this.InitializeComponent();
            this.SourceInitialized += new EventHandler(OrthoUpdateDialog_SourceInitialized);
            this.ContentRendered += new EventHandler(this.OrthoUpdateDialog_ContentRendered);

            PlantProject activeProject = PlantApplication.CurrentProject;
            this.DocumentService = activeProject.DocumentService;
            this.IsServerProject = this.DocumentService != null &&
                                   string.Compare(this.DocumentService.Name, "Default",
                                       StringComparison.OrdinalIgnoreCase) != 0 && this.DocumentService.SignedIn;

            this.CurrentControl = new OrthoUpdateStartControl(this);
        }

        /// <summary>
        /// Progress constructor: no drawings or service are set, and its SourceInitialized handler
        /// also greys Close.
        /// </summary>
        public OrthoUpdateDialog(int maxRange)
        {
            this.InitializeComponent();
            this.SourceInitialized += new EventHandler(OrthoUpdateDialog_SourceInitialized2);
            this.CurrentControl = new OrthoUpdateProgressControl(this, maxRange);
        }

        /// <summary>
        /// bCancelled picks the cancelled or success control. LogFileName is set before either
        /// control is created so they can read it.
        /// </summary>
        public OrthoUpdateDialog(bool bCancelled, string logFileName, bool isServerProject)
        {
            this.LogFileName = logFileName;
            this.IsServerProject = isServerProject;
            this.InitializeComponent();
            this.SourceInitialized += new EventHandler(OrthoUpdateDialog_SourceInitialized);
            if (bCancelled)
                this.CurrentControl = new OrthoUpdateCancelledControl(this);
            else
                this.CurrentControl = new OrthoUpdateSuccessControl(this);
        }


        /// <summary>
        /// SourceInitialized is the first point where the HWND exists and its style can change.
        /// Masking with ~0x10000 &amp; ~0x20000 removes both boxes. Errors are ignored, so the
        /// window still shows with its default buttons.
        /// </summary>
        private void OrthoUpdateDialog_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(((System.Windows.Window)sender)).Handle;
                var value = GetWindowLong(hWnd, GWL_STYLE);
                SetWindowLong(hWnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
            catch
            {
            }
        }

        private void OrthoUpdateDialog_SourceInitialized2(object sender, EventArgs e)
        {
            try
            {
                IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(((System.Windows.Window)sender)).Handle;
                var value = GetWindowLong(hWnd, GWL_STYLE);
                SetWindowLong(hWnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX);

                // bRevert false returns the window's own system menu; greying SC_CLOSE there also
                // disables the title bar X.
                IntPtr sysMenu = GetSystemMenu(hWnd, false);
                if (sysMenu != IntPtr.Zero)
                    EnableMenuItem(sysMenu, SC_CLOSE, MF_GRAYED);
            }
            catch
            {
            }
        }

        private void OrthoUpdateDialog_ContentRendered(object sender, EventArgs e)
        {
            // A controlled server drawing checked out by another user is inaccessible. One checked
            // out by the current user is accessible. One not checked out, or with no DocFile, is
            // accessible and also queued for checkout. Every other drawing needs a resolved path
            // to an existing file.
            foreach (var kvp in this.DwgViews)
            {
                var dwg = kvp.Key;

                // Document server drawing, see if the drawing is checked out:
                if (this.IsServerProject && this.DocumentService.IsUnderDocumentControl(dwg))
                {
                    DocFile file = this.DocumentService.GetDocFile(dwg);
                    if (file != null && file.CheckedOut)
                    {
                        // checked out
                        if (!this.DocumentService.CheckedOutByMe(dwg))
                        {
                            // checked out by someone else, not eligible for update
                            this.InaccesibleDrawings[dwg] = dwg.Name;
                            continue;
                        }
                    }
                    else
                    {
                        // Not checked out, add to the list of dwgs to be checked out
                        this.ToCheckoutDwgs.Add(dwg);
                    }
                }
                else
                {
                    //File based / released file based, check availability
                    string dwgPath = dwg.ResolvedFilePath;
                    if (string.IsNullOrEmpty(dwgPath) || File.Exists(dwgPath) == false)
                    {
                        // the drawing doesn't exist or not accessible, not eligible for update
                        this.InaccesibleDrawings[dwg] = dwg.Name;
                        continue;
                    }
                }
                this.AccesibleDrawings[dwg] = dwg.Name;
            }
            (this.CurrentControl as OrthoUpdateStartControl).SetupDwgs(this.AccesibleDrawings.Keys,
                                                                       this.InaccesibleDrawings.Keys);
        }

        public void OnClose()
        {
            // Setting DialogResult requires the window to be shown with ShowDialog, which then
            // returns false here and true from OnUpdate.
            this.DialogResult = false;
            this.Close();
        }

        public void OnUpdate()
        {
            this.DialogResult = true;
            this.Close();
        }

        public void OnCancel()
        {
            // No reset exists, so a dialog instance raises Cancel at most once however often
            // Cancel is clicked.
            if (this.Cancelled == false)
            {
                this.Cancelled = true;
                if (this.Cancel != null)
                    this.Cancel();
            }
        }

        public void UpdateProgress(string dwgMsg, string operMsg, int progressValue)
        {
            // Ignored unless the progress control is current; for example, calls on a start or
            // result dialog do nothing.
            OrthoUpdateProgressControl ctrl = this.CurrentControl as OrthoUpdateProgressControl;
            if (ctrl != null)
                ctrl.UpdateProgress(dwgMsg, operMsg, progressValue);
        }
    }
}
