/*
 * Hosts an audit workflow in one window whose MainControl shows one of several views, picked by
 * the constructor used: a start view, a progress view with a fixed maximum, or a result view that
 * is either cancelled or successful. Win32 calls change the native title bar once the window
 * handle exists. For the start view, the ContentRendered handler reads the project's document
 * service to set the Vault, cloud, admin, database-audit and auto-checkin flags. It then builds
 * one ProjectPart per project part, skipping "Misc", and passes the list to the start control.
 * While the progress view is shown, callers push text and a value through UpdateProgress, and the
 * control's cancel button raises the dialog's Cancel event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using AcadGeo = Autodesk.AutoCAD.Geometry;
using AcadOpt = Autodesk.AutoCAD.EditorInput;
using DbObject = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManagerUI.AuditUI
{
    /// <summary>
    /// Interaction logic for AuditDialog.xaml
    /// </summary>
    public partial class AuditDialog : Window
    {
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window style bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// The maximize and minimize box style bits, 0x10000 and 0x20000, which the
        /// SourceInitialized handlers clear.
        /// </summary>
        private const int WS_MAXIMIZEBOX = 65536;
        private const int WS_MINIMIZEBOX = 131072;
        /// <summary>
        /// SC_CLOSE (0xF060) is the system-menu Close command, and MF_BYCOMMAND with MF_GRAYED
        /// greys it by command ID rather than by position.
        /// </summary>
        private const uint MF_BYCOMMAND = 0U;
        private const uint MF_GRAYED = 1U;
        private const uint SC_CLOSE = 61536U;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// Replacing Content swaps the whole view, so code that needs a particular view casts this
        /// value and checks the result.
        /// </summary>
        private object CurrentControl
        {
            get => MainControl.Content;
            set => MainControl.Content = value;
        }

        public delegate void CancelEventHandler();
        /// <summary>
        /// Raised from OnCancel when the progress control's cancel button is pressed, so the code
        /// running the audit can stop its work.
        /// </summary>
        public event CancelEventHandler? Cancel;

        /// <summary>
        /// Defaults to true, and only a signed-in cloud project replaces it with the result of the
        /// admin check.
        /// </summary>
        public bool Admin { get; set; } = true;
        public bool IsVaultProject {get; set; }
        public bool IsCloudProject { get; set; }
        public Autodesk.ProcessPower.ProjectManager.DocumentServer? DocumentService { get; set; }
        public Autodesk.ProcessPower.ProjectManager.PlantProject Project { get; set; }
        private bool Cancelled { get; set; } = false;
        public bool AuditDatabase { get; set; } = false;
        public bool AutoCheckin { get; set; } = false;
        /// <summary>
        /// The start view fills this in ContentRendered, while the result-view constructor replaces
        /// it with the list it is given.
        /// </summary>
        public List<ProjectPart> ProjectParts { get; set; } = new List<ProjectPart>();

        public string LogFileName { get; set; } = string.Empty;

        /// <summary>
        /// Holds per-part audit state. DwgCount is only counted for the PnId and Piping parts, and
        /// Accesible is false when the part's database has pending changes or cannot be read.
        /// </summary>
        public class ProjectPart
        {
            public string? Name { get; set; }
            public string? DisplayName { get; set; }
            public bool Accesible { get; set; } = true;
            public int DwgCount { get; set; } = 0;

            public Dictionary<ProjectManager.PnPProjectDrawing, string> AccesibleDrawings { get; set; } = new Dictionary<ProjectManager.PnPProjectDrawing, string>();

            public Dictionary<ProjectManager.PnPProjectDrawing, string> InaccesibleDrawings { get; set; } = new Dictionary<ProjectManager.PnPProjectDrawing, string> ();
        }

        /// <summary>
        /// Start view constructor. Project must be set before ContentRendered fires, because that
        /// handler reads Project.DocumentService and Project.ProjectParts.
        /// </summary>
        public AuditDialog(Autodesk.ProcessPower.ProjectManager.PlantProject project)
        {
            this.Project = project;
            this.InitializeComponent();
            
            // Runs after InitializeComponent, because MainControl only exists once the XAML has
            // been loaded.
            CurrentControl = new AuditStartControl(this);
            this.SourceInitialized += new EventHandler(AuditDialog_SourceInitialized);
            this.ContentRendered += new EventHandler(AuditDialog_ContentRendered);
        }

        /// <summary>
        /// Progress view constructor. It does not subscribe to ContentRendered, so project parts
        /// are not rebuilt, and it uses the handler that keeps minimize but disables Close.
        /// </summary>
        public AuditDialog(Autodesk.ProcessPower.ProjectManager.PlantProject project, int maxRange)
        {
            this.Project = project;
            this.InitializeComponent();

            CurrentControl = new AuditProgressControl(this,maxRange);
            this.SourceInitialized += new EventHandler(AuditDialog_SourceInitialized2);
        }

        /// <summary>
        /// Result view constructor; the parts and log name are stored before the result control is
        /// constructed with this dialog.
        /// </summary>
        public AuditDialog(Autodesk.ProcessPower.ProjectManager.PlantProject project, List<ProjectPart> projectParts, bool bCancelled, string logFileName)
        {
            this.Project = project;

            this.ProjectParts = projectParts;
            this.LogFileName = logFileName;

            this.InitializeComponent();
            if (bCancelled)
                CurrentControl = new AuditCancelledControl(this);
            else
                CurrentControl = new AuditSuccessControl(this);

            this.SourceInitialized += new EventHandler(AuditDialog_SourceInitialized);
        }

        /// <summary>
        /// SourceInitialized is the first point where the native handle exists. Clearing both bits
        /// removes the minimize and maximize boxes and leaves every other style bit as it was. Any
        /// failure is swallowed, so the window keeps its default buttons.
        /// </summary>
        private void AuditDialog_SourceInitialized(object? sender, EventArgs e)
        {
            try
            {
                Window? window = sender as Window;

                if (window == null)
                    return;

                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                int nOldStyle = GetWindowLong(hwnd, GWL_STYLE);
                int nNewStyle = (nOldStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
                SetWindowLong(hwnd, GWL_STYLE, nNewStyle);
            }
            catch
            {
            }
        }

        private void AuditDialog_SourceInitialized2(object? sender, EventArgs e)
        {
            try
            {
                Window? window = sender as Window;

                if (window == null)
                    return;

                IntPtr hWnd = new WindowInteropHelper(window).Handle;

                int style = GetWindowLong(hWnd, GWL_STYLE);
                // Only the maximize bit is cleared here, so the progress window can still be
                // minimized.
                int style_new = (style & ~WS_MAXIMIZEBOX);
                SetWindowLong(hWnd, GWL_STYLE, style_new);

                // Passing false gets the window's own system menu. Greying SC_CLOSE also disables
                // the title-bar close button, leaving the progress control's cancel button as the
                // way to stop the audit.
                IntPtr hMenu = GetSystemMenu(hWnd, false);
                if (hMenu != IntPtr.Zero)
                {
                    _ = EnableMenuItem(hMenu, SC_CLOSE, MF_BYCOMMAND | MF_GRAYED);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fires once the start view has rendered; only the first constructor subscribes it.
        /// </summary>
        private void AuditDialog_ContentRendered(object? sender, EventArgs e)
        {
            DocumentService = Project.DocumentService;
            // The flags are only evaluated for a signed-in service whose name is not "Default".
            // Otherwise IsVaultProject, IsCloudProject and AuditDatabase keep their false
            // defaults.
            if (DocumentService != null && string.Compare(DocumentService.Name, "Default", StringComparison.OrdinalIgnoreCase) != 0 && DocumentService.SignedIn)
            {
                IsVaultProject = String.Compare(DocumentService.Name, "Vault", StringComparison.OrdinalIgnoreCase) == 0;
                IsCloudProject = String.Compare(DocumentService.Name, "Cloud", StringComparison.OrdinalIgnoreCase) == 0;
                AuditDatabase = true;
                // For a cloud project, a user who is not a project admin cannot audit the
                // database.
                if(IsCloudProject)
                {
                    Admin = DocumentServerUtils.IsA360ProjectAdmin(DocumentService);
                    if (!Admin)
                    {
                        AuditDatabase = false;
                    }
                    AutoCheckin = false;

                    try
                    {
                        // The system variable is read as a short and any non-zero value turns
                        // auto-checkin on. If the read or the cast throws, AutoCheckin stays
                        // false.
                        AutoCheckin = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTP360AUTOCHECKIN") != 0;
                    }
                    catch
                    {
                    }
                }
            }

            foreach (ProjectManager.Project projPart in Project.ProjectParts)
            {
                // "Misc" parts are left out of the audit list completely, compared
                // case-insensitively.
                if(string.Compare(projPart.PartName,"Misc",StringComparison.OrdinalIgnoreCase) != 0)
                {
                    ProjectPart part = new ProjectPart() { Name = projPart.PartName };
                    // Only four part names get a localized DisplayName; any other part keeps a
                    // null DisplayName.
                    if (string.Compare(projPart.PartName, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        part.DisplayName = LocalResources.IDS_PROJECTTYPE_PID;
                    }
                    else if(string.Compare(projPart.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        part.DisplayName= LocalResources.IDS_PROJECTTYPE_PIPING;
                    }
                    else if(string.Compare(projPart.PartName, "Iso", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        part.DisplayName = LocalResources.IDS_PROJECTTYPE_ISO;
                    }
                    else if(string.Compare(projPart.PartName, "Ortho", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        part.DisplayName = LocalResources.IDS_PROJECTTYPE_ORTHO;
                    }

                    try
                    {
                        // An exception from getting the database or enumerating files lands in the
                        // catch below and marks the part inaccessible.
                        DbObject.PnPDatabase db = projPart.DataLinksManager.GetPnPDatabase();
                        if (string.Compare(projPart.PartName, "PnId", StringComparison.OrdinalIgnoreCase) == 0 ||
                            string.Compare(projPart.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            foreach (ProjectManager.PnPProjectFile projFile in projPart.ProjectFiles)
                            {
                                if (projFile is ProjectManager.PnPProjectDrawing)
                                    part.DwgCount++;
                            }
                        }

                        // A database with unsaved changes marks the part inaccessible, whether or
                        // not its drawings were counted.
                        part.Accesible = !db.HasChanges();
                    }
                    catch
                    {
                        part.Accesible = false;
                    }

                    ProjectParts.Add(part);
                }
            }

            (CurrentControl as AuditStartControl).SetupParts(ProjectParts);
        }

        public void OnClose()
        { 
            // Setting DialogResult reports the choice to the caller of ShowDialog: false here for
            // close, true in OnAudit for audit.
            this.DialogResult = false;
            this.Close();
        }

        public void OnAudit()
         {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The Cancelled flag means repeated cancel clicks raise Cancel only the first time.
        /// </summary>
        public void OnCancel()
        {
            if (!Cancelled)
            {
                Cancelled = true;
                Cancel?.Invoke();
            }             
        }

        #region handle progress
        /// <summary>
        /// Only the progress view accepts updates; with any other view the call does nothing.
        /// </summary>
        public void UpdateProgress(string mainMsg, string dwgMsg, string operMsg, int progressValue)
        {
            AuditProgressControl? progressControl = CurrentControl as AuditProgressControl;
            progressControl?.UpdateProgress(mainMsg, dwgMsg, operMsg, progressValue);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for AuditProgressControl.xaml
    /// </summary>
    public partial class AuditProgressControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Kept so the cancel button can reach the dialog's OnCancel.
        /// </summary>
        private AuditDialog ParentDialog { get; set; }

        /// <summary>
        /// Set once in the constructor without raising a change notification, so bindings read it
        /// when they first load.
        /// </summary>
        public int ProgressMax { get; set; }
        public int ProgressValue { get; set; }
        public string MainMsg { get; set; } = String.Empty;
        public string DwgMsg { get; set; } = String.Empty;
        public string OperMsg { get; set; } = String.Empty;

        #region notify property change
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public AuditProgressControl(AuditDialog parent, int maxRange)
        {
            this.ParentDialog = parent;
            this.ProgressMax = maxRange;
            InitializeComponent();
            // Makes this control the binding source, so the XAML can bind to its message and
            // progress properties.
            this.DataContext = this;
        }

        //Update all progress tags, refresh text and update progress indicator
        public void UpdateProgress(string mainMsg, string dwgMsg, string operMsg, int progressValue)
        {
            // A null argument keeps the previous text, while an empty string clears it. For
            // example, passing null for dwgMsg and "Checking" for operMsg changes only OperMsg.
            if (mainMsg != null)
            {
                MainMsg = mainMsg;
                OnPropertyChanged(nameof(MainMsg));
            }
            if (dwgMsg != null)
            {
                DwgMsg = dwgMsg;
                OnPropertyChanged(nameof(DwgMsg));
            }
            if (operMsg != null)
            {
                OperMsg = operMsg;
                OnPropertyChanged(nameof(OperMsg));
            }
            // Notifies only on an actual change, so repeating the same value does not raise a
            // change notification.
            if (ProgressValue != progressValue)
            {
                ProgressValue = progressValue;
                OnPropertyChanged(nameof(ProgressValue));
            }
            //force notify changes and execute any pending operations
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate { }));
        }

        /// <summary>
        /// Handler for the control's cancel button; it forwards to the dialog, which raises Cancel.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnCancel();
        }

    }
}
