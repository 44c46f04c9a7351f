/*
 * Shows the file conflicts of one project-compare category in a grouped list, lets the user accept
 * them one at a time or all at once, and offers an external diff program for text files. The
 * constructor wraps each category conflict in a ConflictSource, puts true conflicts ahead of the
 * other entries, and subscribes to the shared Selection. Each change of the current conflict then
 * rewrites DetailsText and DiffButtonEnabled. DiffButtonText is derived from DiffButtonEnabled and
 * DiffSetup, so code that changes either of those also raises a notification for it. RunDiff may
 * first open a setup dialog to choose the diff program, saves that choice in the PlantExternalDiff
 * system variable, and then starts the program on the two files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.DatabaseServices;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Data;
using System.IO;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for FilesControl.xaml
    /// </summary>
    public partial class FilesControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner window: it supplies the project names for the setup dialog and owns that dialog
        /// and any error message box.
        /// </summary>
        private CompareWindow MainWindow { get; set; }
        private CompareWindow.ProjectCategory Category { get; set; }

        public string Title { get { return Category.DisplayName; } }

        /// <summary>
        /// Items bound to the list view. After construction, all Conflict-type entries come first
        /// and every other entry follows, each keeping the category's original order.
        /// </summary>
        public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();

        /// <summary>
        /// Shared selection state. Its PropertyChanged event drives OnCurrentConflictChanged, which
        /// updates the details text and diff button.
        /// </summary>
        public Selection CurrentSelection { get; set; } = new Selection();

        /// <summary>
        /// True only when every entry is accepted, and also true for an empty list, because All
        /// returns true when there are no elements. The setter raises no notification, so callers
        /// must raise AllAccepted themselves.
        /// </summary>
        public bool AllAccepted
        {
            get { return Conflicts.All(x => x.Accepted); }
            set
            {
                Conflicts.ForEach(x => { x.Accepted = value; });
            }
        }

        /// <summary>
        /// Hands the list view's selection to Selection, which updates CurrentConflict and so
        /// triggers OnCurrentConflictChanged.
        /// </summary>
        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Hides the diff area for the EquipmentTemplateConflicts, OrthocubeConflicts and Specs
        /// categories and shows it for every other category name.
        /// </summary>
        public System.Windows.Visibility DiffVisibility
        {
            get
            {
                switch (Category.Name)
                {
                    case "EquipmentTemplateConflicts":
                    case "OrthocubeConflicts":
                    case "Specs":
                        return System.Windows.Visibility.Hidden;
                    default:
                        return System.Windows.Visibility.Visible;
                }
            }
        }

        private string _detailsText = string.Empty;
        /// <summary>
        /// Through CallerMemberName, raises PropertyChanged with this property's name, and only
        /// when the value actually changes.
        /// </summary>
        public string DetailsText 
        {
            get { return _detailsText; }
            set
            {
                if (_detailsText != value)
                {
                    _detailsText = value;
                    OnPropertyChanged();
                }
            }
        }

        private void OnCurrentConflictChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a CurrentConflict change is handled; other Selection property changes are
            // ignored.
            if (e.PropertyName == "CurrentConflict")
            {
                ConflictSource sc = CurrentSelection.CurrentConflict;
                // With no current conflict, the details are cleared and the diff button is
                // disabled.
                if (sc == null)
                {
                    DetailsText = string.Empty;
                    DiffButtonEnabled = false;
                    return;
                }

                string sText = string.Empty;
               
                string sFile = string.Empty;
                string sExt = string.Empty;
                // A conflict that is not a FileConflict leaves sFile and sExt empty. No file-name
                // or extension rule can then match, and a Conflict-type entry falls into the
                // binary branch further down.
                FileConflict file = sc._conflict as FileConflict;
                if (file != null)
                {
                    sFile = Path.GetFileName(file.SourceName);
                    sExt = Path.GetExtension(sFile);
                }
                // Category-specific text is chosen first and may stay empty, so that the fallbacks
                // further down can fill it. The ReportConflicts test stands outside the else-if
                // chain, but its text survives because no later branch matches that category name.
                if (string.Compare(Category.Name, "ReportConflicts", StringComparison.OrdinalIgnoreCase) == 0)
                    sText = LocalResources.IDS_PROJECT_COMPARE_PID_REPORT_DETAILS;
                if (string.Compare(Category.Name, "ImportExportSettingConflicts", StringComparison.OrdinalIgnoreCase) == 0)
                    sText = LocalResources.IDS_PROJECT_COMPARE_IMPORT_EXPORT_DETAILS;
                else if (string.Compare(Category.Name, "EquipmentTemplateConflicts", StringComparison.OrdinalIgnoreCase) == 0)
                    sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_EQP_TEMPLATE_DETAILS;
                else if (string.Compare(Category.Name, "OrthocubeConflicts", StringComparison.OrdinalIgnoreCase) == 0)
                    sText = LocalResources.IDS_PROJECT_COMPARE_ORTHO_QRY_DETAILS;
                else if (string.Compare(Category.Name, "Specs", StringComparison.OrdinalIgnoreCase) == 0)
                    sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_SPEC_DETAILS;
                else if (string.Compare(Category.Name, "SupportFileConflicts", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // For support files, the text depends on the parent category and on the file
                    // name or extension. Exact file names are tested before the general extension
                    // rule. Under PnId, for example, SubstitutionPalettes.xml gets the palette
                    // text, while any other .xml file gets the string-table text.
                    switch (Category.Parent.Name)
                    {
                        case "PnId":
                            if (string.Compare(sExt, ".dwt", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PID_DWT_DETAILS;
                            else if (string.Compare(sFile, "SubstitutionPalettes.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PID_SUBST_PALETTE_DETAILS;
                            else if (string.Compare(sFile, "PIDToSpecClassMapping.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_SPEC_MAPPING_DETAILS;
                            else if (string.Compare(sExt, ".xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PID_STRING_TABLE_DETAILS;
                            break;
                        case "Piping":
                            if (string.Compare(sExt, ".dwt", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_DWT_DETAILS;
                            else if (string.Compare(sFile, "PIDTo3dClassMapping.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_CLASS_MAPPING_DETAILS;
                            else if (string.Compare(sFile, "ProjectSetupSpecUpdateSettings.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_SPEC_UPDATE_DETAILS;
                            else if (string.Compare(sExt, ".txt", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_PIPING_BEND_CONFIG_DETAILS;
                            break;
                        case "Iso":
                            if (string.Compare(sFile, "PropertyTranslationMapping.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_ISO_PROPERTY_TRANS_DETAILS;
                            else if (string.Compare(sFile, "BoltSizeMappings.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_ISO_BOLTS_MAPPING_DETAILS;
                            else if (string.Compare(sFile, "Plant3dIsoSymbols.dwg", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_ISO_DWG_SYMBOLS_DETAILS;
                            else if (string.Compare(sFile, "IsoSkeyAcadBlockMap.xml", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_ISO_SKEY_DETAILS;
                            break;
                        case "Ortho":
                            if (string.Compare(sFile, "orthoTemp.dwt", StringComparison.OrdinalIgnoreCase) == 0)
                                sText = LocalResources.IDS_PROJECT_COMPARE_ORTHO_TEMP_DWT_DETAILS;
                            break;
                        default:
                            break;
                    }
                }

                // Entries of any type other than Conflict are never diffed. They keep their
                // category text or fall back to the missing-file text.
                if(sc.Type != ConflictType.Conflict)
                {
                    if (string.IsNullOrEmpty(sText))
                        sText = LocalResources.IDS_PROJECT_COMPARE_MISSING_FILE_DETAILS;
                    DiffButtonEnabled = false;
                }
                else
                {
                    // Only .txt, .xml, .isf and .atr count as text. Example: a Piping support file
                    // bend.txt of type Conflict keeps its bend-config text and enables diff. A
                    // .dwg conflict with no category text gets the binary text, and diff stays
                    // disabled.
                    bool bText = false;
                    if (string.Compare(sExt, ".txt", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(sExt, ".xml", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(sExt, ".isf", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(sExt, ".atr", StringComparison.OrdinalIgnoreCase) == 0)
                        bText = true;
                    if (bText)
                    {
                        if (string.IsNullOrEmpty(sText))
                            sText = LocalResources.IDS_PROJECT_COMPARE_TEXT_FILE_DETAILS;
                        DiffButtonEnabled = true;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(sText))
                            sText = LocalResources.IDS_PROJECT_COMPARE_BINARY_FILE_DETAILS;
                        DiffButtonEnabled = false;
                    }
                }

                // Assigned once at the end, so bindings get a single notification.
                DetailsText = sText;
            }
        }

        private void OnDiffButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            RunDiff(false);
        }

        private void OnSetupDiffClick(object sender, System.Windows.RoutedEventArgs e)
        {
            RunDiff(true);
        }

        private string DiffExe { get; set; }
        /// <summary>
        /// Counts as configured once a program path is known, either read from the system variable
        /// at construction or chosen in the setup dialog.
        /// </summary>
        public bool DiffSetup { get { return !string.IsNullOrEmpty(DiffExe); } }

        /// <summary>
        /// Has three states: unavailable when diff is disabled, setup when no program is known, and
        /// run otherwise.
        /// </summary>
        public string DiffButtonText
        {
            get
            {
                if (!DiffButtonEnabled)
                    return LocalResources.IDS_PROJECT_COMPARE_DIFF_UNAVAILABLE;
                else if (!DiffSetup)
                    return LocalResources.IDS_PROJECT_COMPARE_DIFF_SETUP;
                else
                    return LocalResources.IDS_PROJECT_COMPARE_DIFF_RUN;
            }
        }

        private bool _diffButtonEnabled;
        public bool DiffButtonEnabled
        {
            get { return _diffButtonEnabled; }
            set
            {
                if (_diffButtonEnabled != value)
                {
                    _diffButtonEnabled = value;
                    OnPropertyChanged();
                    // DiffButtonText reads this value, so its notification has to be raised here
                    // as well.
                    OnPropertyChanged("DiffButtonText");
                }
            }
        }

        /// <summary>
        /// bForseSetup is true from the setup button and always shows the dialog. When it is false,
        /// the dialog appears only if no program is configured yet.
        /// </summary>
        private void RunDiff(bool bForseSetup)
        {
            ConflictSource sc = CurrentSelection.CurrentConflict;
            // Only Conflict-type file conflicts have two files to compare; anything else returns
            // quietly.
            if (sc == null || sc.Type != ConflictType.Conflict)
                return;
            FileConflict file = sc._conflict as FileConflict;
            if (file == null)
                return;

            if (bForseSetup || !DiffSetup)
            {
                SetupDiffWindow win = new SetupDiffWindow(DiffExe, MainWindow.SourceProjectName, MainWindow.TargetProjectName, file.SourceName, file.TargetName);
                win.Owner = MainWindow;
                // Cancelling the dialog ends without starting anything. Accepting with an empty
                // program keeps the previous DiffExe, so after a forced setup the earlier program
                // still runs.
                if (win.ShowDialog() == true)
                {
                    if (!string.IsNullOrEmpty(win.DiffExe))
                    {
                        DiffExe = win.DiffExe;
                        try
                        {
                            // Saving the choice lets later controls read it in their constructor.
                            // A failed write is ignored, and the choice still applies to this
                            // control.
                            Application.SetSystemVariable("PlantExternalDiff", DiffExe);
                        }
                        catch { }

                        // Both properties are computed, so their notifications are raised by name.
                        OnPropertyChanged("DiffSetup");
                        OnPropertyChanged("DiffButtonText");
                    }
                }
                else
                {
                    return;
                }
            }

            if (DiffSetup)
            {
                try
                {
                    // The target path is passed first and the source path second, each in quotes
                    // so that paths with spaces stay whole.
                    string sArgs = "\"" + file.TargetName + "\" \"" + file.SourceName + "\"";
                    System.Diagnostics.Process.Start(DiffExe, sArgs);
                }
                catch (Exception ex)
                {
                    // Any failure to start the program is reported in a message box owned by the
                    // main window.
                    System.Windows.MessageBox.Show(MainWindow, ex.Message);
                }
            }
        }

        public FilesControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category)
        {
            MainWindow = mainWnd;
            Category = category;

            List<ConflictSource> missing = new List<ConflictSource>();
            category.Conflicts.ForEach(x =>
            {
                ConflictSource s = new ConflictSource(x, mainWnd);
                if (x.Type == ConflictType.Conflict)
                    Conflicts.Add(s);
                else
                    missing.Add(s);
            });
            // Missing entries are appended after every true conflict.
            Conflicts.AddRange(missing);
            CurrentSelection.PropertyChanged += OnCurrentConflictChanged;


            try
            {
                // Picks up a previously saved program. If reading fails, DiffExe stays null and
                // DiffSetup is false.
                DiffExe = Application.GetSystemVariable("PlantExternalDiff").ToString();
            }
            catch { }

            // Runs after Conflicts and DiffExe are ready, so the first bindings already see their
            // values.
            InitializeComponent();

            DataContext = this;
            try
            {
                // Groups the list items by each ConflictSource's GroupName. Any failure here is
                // swallowed and leaves the list ungrouped.
                ItemsControl ListView = this.FindName("ConflictsListView") as ListView;
                ListView.ItemsSource = Conflicts;
                CollectionView view = CollectionViewSource.GetDefaultView(ListView.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                view.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }

        // implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnAcceptClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Toggles the current entry, then raises AllAccepted because the overall value may
            // have changed.
            CurrentSelection.Accepted = !CurrentSelection.Accepted;
            OnPropertyChanged("AllAccepted");
        }

        private void OnAcceptAllClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // If every entry is accepted, all become unaccepted; otherwise all become accepted.
            // The notification is raised here because the setter raises none.
            AllAccepted = !AllAccepted;
            OnPropertyChanged("AllAccepted");
        }
    }
}
