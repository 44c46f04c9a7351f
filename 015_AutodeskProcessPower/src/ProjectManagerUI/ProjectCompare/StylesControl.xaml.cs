/*
 * Drives the compare page for one project category. Its conflicts are listed with Different
 * entries first and grouped by GroupName. Choosing an entry loads that entry's child files into
 * CurrentFiles, and choosing one of those files fills DetailsText and decides whether an external
 * diff can run. Acceptance toggles work at three levels: the whole list, the selected entry's
 * files, and a single file; each raises PropertyChanged for the bound totals. The diff tool path
 * is read from, and written back to, the PlantExternalDiff system variable, and RunDiff opens a
 * setup dialog first when no tool is set.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for StylesControl.xaml
    /// </summary>
    public partial class StylesControl : UserControl, INotifyPropertyChanged
    {
        #region Controls' Bindings
        /// <summary>
        /// Passed to every ConflictSource wrapper, supplies the project names for the diff setup
        /// dialog, and owns the dialogs and message boxes.
        /// </summary>
        private CompareWindow MainWindow { get; set; }

        private CompareWindow.ProjectCategory Category { get; set; }

        public string Title
        {
            get { return Category.DisplayName; }
        }

        /// <summary>
        /// Null until the first list selection, which keeps ButtonsVisibility collapsed and makes
        /// the accept-all and per-file accept handlers do nothing.
        /// </summary>
        public ConflictSource CurrentStyle { get; set; }

        public Visibility ButtonsVisibility
        {
            get
            {
                if (CurrentStyle != null)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilt on each list selection from the chosen entry's ChildConflicts, and empty rather
        /// than null when that entry has no children.
        /// </summary>
        public List<ConflictSource> CurrentFiles { get; set; }

        /// <summary>
        /// True only when every file is accepted, so two of three accepted gives false; an empty
        /// list gives true (LINQ All), and a null list gives false while the setter does nothing.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                if (CurrentFiles != null)
                {
                    return (CurrentFiles
                        .All(x => x.Accepted));
                }
                return false;
            }
            set
            {
                if (CurrentFiles != null)
                {
                    CurrentFiles.ForEach(x => x.Accepted = value);
                }
            }
        }

        /// <summary>
        /// A fresh instance is created per list selection, and file selections are forwarded to it.
        /// </summary>
        public Selection CurrentSelection { get; set; }

        public ConflictSource CurrentFile { get; set; }
        #endregion

        #region DIFF methods

        /// <summary>
        /// Null or empty means no external diff tool is configured, which drives DiffSetup and the
        /// button text.
        /// </summary>
        private string DiffExe { get; set; }
        public bool DiffSetup
        {
            get { return !String.IsNullOrEmpty(DiffExe); }
        }
        /// <summary>
        /// Priority runs unavailable, then setup, then run: an enabled button with no tool set
        /// shows the setup text.
        /// </summary>
        public string DiffButtonText
        {
            get
            {
                if (!DiffButtonEnabled)
                    return LocalResources.IDS_PROJECT_COMPARE_DIFF_UNAVAILABLE;
                if (!DiffSetup)
                    return LocalResources.IDS_PROJECT_COMPARE_DIFF_SETUP;
                return LocalResources.IDS_PROJECT_COMPARE_DIFF_RUN;
            }
        }

        private bool _diffButtonEnabled = false;
        /// <summary>
        /// DiffButtonText depends on this value, so it is raised too, and only when the value
        /// actually changes.
        /// </summary>
        public bool DiffButtonEnabled
        {
            get
            {
                return _diffButtonEnabled;
            }
            set
            {
                if (_diffButtonEnabled != value)
                {
                    _diffButtonEnabled = value;
                    OnPropertyChanged();
                    OnPropertyChanged("DiffButtonText");
                }
            }
        }

        private string _detailsText = String.Empty;

        public string DetailsText
        {
            get
            {
                return _detailsText;
            }
            set
            {
                if (_detailsText != value)
                {
                    _detailsText = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Visible only while a file of type Missing is selected; it is re-raised after every
        /// CurrentConflict change.
        /// </summary>
        public Visibility MissingFileVisible
        {
            get
            {
                if (CurrentFile == null || CurrentFile.Type != ConflictType.Missing)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion //DIFF methods

        /// <summary>
        /// Items source of ConflictsListView, filled once by the constructor.
        /// </summary>
        public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();  

        /// <summary>
        /// The getter returns false as soon as any category conflict, Identical ones included, is
        /// not Selected, or any wrapper built for its children is not Accepted; with no conflicts
        /// it returns true.
        /// </summary>
        public bool ListAccepted
        {
            get
            {
                foreach(var s in Category.Conflicts)
                {
                    if (!s.Selected)
                        return false;
                    if (s.ChildConflicts != null)
                    {
                        List<ConflictSource> children = new List<ConflictSource>();
                        foreach (var c in s.ChildConflicts.Values)
                        {
                            children.Add(new ConflictSource(c, MainWindow));
                        }
                        if (children.Any(y => !y.Accepted))
                            return false;
                    }
                }
                return true;
            }
            set
            {
                // Sets Accepted on every listed wrapper, then Selected on each non-Identical
                // category conflict and Accepted on wrappers built for its children, and finally
                // raises ListAccepted.
                Conflicts.ForEach(x => x.Accepted = value);
                Category.Conflicts.ForEach(x =>
                {
                    if (x.Type != ConflictType.Identical)
                    {
                        x.Selected = value;
                        if (x.ChildConflicts != null)
                        {
                            List<ConflictSource> children = new List<ConflictSource>();
                            foreach (var c in x.ChildConflicts.Values)
                            {
                                children.Add(new ConflictSource(c, MainWindow));
                            }
                            children.ForEach(y => y.Accepted = value);
                        }
                    }
                });

                OnPropertyChanged("ListAccepted");
            }
        }

        #region Constructor
        public StylesControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category)
        {
            MainWindow = mainWnd;
            Category = category;
            List<ConflictSource> missing = new List<ConflictSource>();
            // Wraps each category conflict and appends Different ones directly while holding the
            // rest back, so [Missing A, Different B, Missing C] is listed as [B, A, C].
            category.Conflicts.ForEach(x =>
            {
                ConflictSource conflict = new ConflictSource(x, mainWnd);
                if (x.Type == ConflictType.Different)
                    Conflicts.Add(conflict);
                else
                    missing.Add(conflict);
            });
            Conflicts.AddRange(missing);

            try
            {
                // If reading the variable fails, DiffExe stays null and DiffSetup reports false.
                DiffExe = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantExternalDiff").ToString();
            }
            catch { };
            
            // FindName below needs the loaded XAML, and setting DataContext afterwards makes the
            // bindings read this control.
            InitializeComponent();
            DataContext = this;
            try
            {
                // Grouping goes through the default collection view; if the list view is not
                // found, the cast yields null and the exception is swallowed, leaving the list
                // ungrouped.
                ItemsControl itemsControl = FindName("ConflictsListView") as ListView;
                itemsControl.ItemsSource = Conflicts;
                ICollectionView view = CollectionViewSource.GetDefaultView(itemsControl.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                view.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Events with no added item, such as a pure deselection, are ignored so the previous entry
        /// stays current; only the first added item is used.
        /// </summary>
        private void OnStyleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var added = e.AddedItems;
            if (added.Count == 0)
                return;
            ConflictSource conflict = added[0] as ConflictSource;

            CurrentStyle = conflict;

            // Children are wrapped with the same parent window the entry itself was wrapped with.
            CurrentFiles = conflict._conflict.ChildConflicts == null ? new List<ConflictSource>() :
                          (from x in conflict._conflict.ChildConflicts
                          select new ConflictSource(x.Value, conflict._parent)).ToList();

            // Resets all file-level state for the new entry; the new Selection gets its own change
            // handler.
            CurrentSelection = new Selection();
            CurrentFile = null;
            DetailsText = String.Empty;
            DiffButtonEnabled = false;

            CurrentSelection.PropertyChanged += OnCurrentConflictChanged;

            // These are plain auto-properties, so bindings only re-read them when notified here.
            OnPropertyChanged("CurrentStyle");
            OnPropertyChanged("CurrentFiles");
            OnPropertyChanged("CurrentSelection");
            OnPropertyChanged("ButtonsVisibility");
            OnPropertyChanged("AllAccepted");
        }

        /// <summary>
        /// CurrentSelection is only set by a list selection, so a file selection must follow an
        /// entry selection.
        /// </summary>
        private void OnFileSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Only CurrentConflict changes matter; a null conflict clears the details and disables
        /// diff.
        /// </summary>
        private void OnCurrentConflictChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentConflict")
            {
                CurrentFile = CurrentSelection.CurrentConflict;
                if (CurrentFile == null)
                {
                    DetailsText = String.Empty;
                    DiffButtonEnabled = false;
                }
                else
                {
                    // compose file details
                    string str = String.Empty;
                    string fileName = String.Empty;
                    string fileExt = String.Empty;
                    // The name and extension are only taken from FileConflict; for other conflict
                    // types both stay empty, so no named file or extension below matches.
                    var fileConf = CurrentFile._conflict as FileConflict;
                    if (fileConf != null)
                    {
                        fileName = Path.GetFileName(fileConf.SourceName);
                        fileExt = Path.GetExtension(fileName);
                    }
                    // Category-specific text is matched case-insensitively by file name; any other
                    // category leaves str empty for the generic fallbacks below.
                    switch (Category.Parent.Name)
                    {
                        case "Iso":
                            if (String.Compare(fileName, "IsoConfig.xml", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ISO_CONFIG_DETAILS;
                            }
                            else if (String.Compare(fileName, "Iso.atr", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ISO_ATTR_DETAILS;
                            }
                            else if (String.Compare(fileName, "ClientConfig.isf", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ISO_CLIENT_CONFIG_DETAILS;
                            }
                            else if (String.Compare(fileName, "PipelinesSettings.xml", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ISO_PIPELINES_DETAILS;
                            }
                            else if (String.Compare(fileName, "Iso.dwt", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ISO_DWT_DETAILS;
                            }
                            break;
                        case "Ortho":
                            if (String.Compare(fileName, "OrthoConfig.xml", StringComparison.OrdinalIgnoreCase) == 0 ||
                                String.Compare(fileName, "OrthoBOMConfig.xml", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ORTHO_CONFIG_DETAILS;
                            }
                            else if (String.Compare(fileExt, ".dwt", StringComparison.OrdinalIgnoreCase) == 0
                               )
                            {
                                str = LocalResources.IDS_PROJECT_COMPARE_ORTHO_DWT_DETAILS;
                            }
                            break;
                    }
                    // Non-Different files, such as Missing ones, fall back to the missing-file
                    // text and can never be diffed.
                    if (CurrentFile.Type != ConflictType.Different)
                    {
                        if (String.IsNullOrEmpty(str))
                            str = LocalResources.IDS_PROJECT_COMPARE_MISSING_FILE_DETAILS;
                        DiffButtonEnabled = false;
                    }
                    else
                    {
                        bool text = false;
                        // Only these text extensions enable diff: a Different "Iso.atr" keeps its
                        // Iso text and enables diff, while a Different "Iso.dwt" keeps its
                        // template text but stays disabled.
                        if (String.Compare(fileExt, ".txt", StringComparison.OrdinalIgnoreCase) == 0 ||
                            String.Compare(fileExt, ".xml", StringComparison.OrdinalIgnoreCase) == 0 ||
                            String.Compare(fileExt, ".isf", StringComparison.OrdinalIgnoreCase) == 0 ||
                            String.Compare(fileExt, ".atr", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            text = true;
                        }
                        if (text)
                        {
                            if (String.IsNullOrEmpty(str))
                                str = LocalResources.IDS_PROJECT_COMPARE_TEXT_FILE_DETAILS;
                            DiffButtonEnabled = true;
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(str))
                                str = LocalResources.IDS_PROJECT_COMPARE_BINARY_FILE_DETAILS;
                            DiffButtonEnabled = false;
                        }
                    }
                    DetailsText = str;
                }
                OnPropertyChanged("MissingFileVisible");
            }
        }

        /// <summary>
        /// Toggles the selected file's acceptance. The entry then takes the new value, or, when
        /// un-accepting, stays accepted if any other file still is. So with three files of which
        /// one other is accepted, un-accepting the current file leaves the entry accepted.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            if (CurrentSelection != null)
            {
                bool acc = !CurrentSelection.Accepted;
                CurrentSelection.Accepted = acc;

                OnPropertyChanged("AllAccepted");
                OnPropertyChanged("ListAccepted");

                if (CurrentStyle != null)
                {
                    if (!acc && CurrentFiles != null)
                    {
                        acc = CurrentFiles
                            .Any(x => x.Accepted);
                    }
                    CurrentStyle.Accepted = acc;
                }
            }
        }

        /// <summary>
        /// Toggles based on the current total: if every file is accepted, all files and the entry
        /// are un-accepted; if two of three are, all become accepted.
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            if (CurrentStyle != null)
            {
                bool acc = !AllAccepted;
                AllAccepted = acc;
                CurrentStyle.Accepted = acc;
                OnPropertyChanged("AllAccepted");
                OnPropertyChanged("ListAccepted");
            }
        }

        /// <summary>
        /// The selected entry's files and the entry are synced to the new list value before the
        /// list itself is set; any exception is swallowed.
        /// </summary>
        private void OnAcceptListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                bool acc = !ListAccepted;
                if (CurrentStyle != null)
                {
                    AllAccepted = acc;
                    CurrentStyle.Accepted = acc;
                    OnPropertyChanged("AllAccepted");
                }
                ListAccepted = acc;
            }
            catch { };
        }

        private void OnDiffButtonClick(object sender, RoutedEventArgs e)
        {
            RunDiff();
        }

        private void OnSetupDiffClick(object sender, RoutedEventArgs e)
        {
            RunDiff(true);
        }

        /// <summary>
        /// Runs only for a Different FileConflict. A forced setup, or having no tool, opens the
        /// setup dialog, and cancelling it stops here. Accepting it with an empty path keeps the
        /// earlier tool, so the diff then runs only if one was already set.
        /// </summary>
        private void RunDiff(bool bForseSetup = false)
        {
            if (CurrentFile == null || CurrentFile.Type != ConflictType.Different)
                return;
            var fileConf = CurrentFile._conflict as FileConflict;
            if (fileConf == null)
                return;

            if (bForseSetup || !DiffSetup)
            {
                SetupDiffWindow setup = new SetupDiffWindow(
                    DiffExe,
                    MainWindow.SourceProjectName,
                    MainWindow.TargetProjectName,
                    fileConf.SourceName,
                    fileConf.TargetName);

                setup.Owner = MainWindow;
                if (setup.ShowDialog() == true)
                {
                    string exe = setup.DiffExe;
                    if (!String.IsNullOrEmpty(exe))
                    {
                        DiffExe = exe;
                        try
                        {
                            // Stores the chosen tool for later sessions; a failure to store is
                            // ignored and the tool is still used now.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PlantExternalDiff", DiffExe);
                        }
                        catch { };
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
                    // Each path is wrapped in double quotes so paths with spaces stay single
                    // arguments; the target is passed first, then the source.
                    string arguments = "\"" + fileConf.TargetName + "\" "
                                        + "\"" + fileConf.SourceName + "\"";

                    Process.Start(DiffExe, arguments);
                }
                catch(Exception ex)
                {
                    // A failed launch, such as a missing executable, is reported in a message box
                    // owned by the compare window.
                    MessageBox.Show(MainWindow, ex.Message);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when a setter calls this without
        /// an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
