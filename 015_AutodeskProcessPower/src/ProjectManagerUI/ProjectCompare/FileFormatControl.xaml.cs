/*
 * Lists the source project's "PnId" file name formats as grid rows, pairing each with the first
 * conflict whose name matches it ignoring case, or with none. Target-only conflicts form a removed
 * list that is not shown but counts toward AllAccepted and is set by it. The target project's
 * formats are also turned into text lines for the old-formats box. The accept and accept-all
 * handlers toggle rows and keep the category's Accepted flag in step, raising PropertyChanged for
 * AllAccepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// FileFormatControl.xaml
    /// </summary>
    public partial class FileFormatControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Both messages insert the target project name into a localized format string.
        /// </summary>
        public string SyncFormatsMsg => string.Format(ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_SYNC_FILEFORMATS_MESSAGE, MainWindow.TargetProjectName);

        public string OldFormatMsg => string.Format(ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_OLD_FILEFORMATS_MESSAGE, MainWindow.TargetProjectName);

        private CompareWindow MainWindow { get; set; }

        public ConflictSource CurrentCategory { get; set; }

        /// <summary>
        /// Reads Removed, which has no initializer, so it is valid only after the constructor has
        /// assigned it.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                // if no item is not accepted,  the category is accepted.
                if (!CurrentItems.Any(x => { return !x.Accepted; }) && !Removed.Any(x => { return !x.Accepted; }))
                    return true;
                return false;
            }
            set
            {
                // Every row and removed entry receives the value; rows without a conflict ignore
                // it.
                CurrentItems.ForEach(x => { x.Accepted = value; });
                Removed.ForEach(x => { x.Accepted = value; });
                if (CurrentCategory != null)
                    CurrentCategory.Accepted = value;

                OnPropertyChanged(nameof(AllAccepted));
            }
        }

        // Removed file name formats, it should be empty. But make sure it is under control.
        private List<ConflictSource> Removed { get; set; }

        public List<string> OldFormats { get; set; } = new List<string>();

        //items displayed in data grid
        public List<RowConflict> CurrentItems { get; set; } = new List<RowConflict>();

        //item selection handler 
        public Selection CurrentSelection { get; set; } = new Selection();

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">the Name of the PropertyChanged</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {  
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The conflicts sequence must be non-null, as it is filtered and searched here.
        /// </summary>
        public FileFormatControl(CompareWindow mainWnd, ConflictSource category, IEnumerable<Conflict> conflicts)
        {
            MainWindow = mainWnd;
            CurrentCategory = category;
            // Assigned first so that Removed is non-null before anything reads AllAccepted.
            Removed = conflicts.Where(x => x.Type == ConflictType.OldOnly)
                                .Select(x => {  return new ConflictSource(x, MainWindow); })
                                .ToList();

            // A source format that matches no conflict gets a row with a null conflict, which
            // always counts as accepted. With duplicate names, FirstOrDefault takes the first
            // match.
            foreach (FileNameFormat fmt in MainWindow.SourceProject.ProjectParts["PnId"].GetFileFormatNames())
            {
                Conflict conflict = conflicts.FirstOrDefault(x => { return string.Compare(x.Name, fmt.Name, StringComparison.OrdinalIgnoreCase) == 0; });
                CurrentItems.Add(new RowConflict(fmt, conflict, MainWindow));
            }

            // show old file name formats in textbox.
            foreach (FileNameFormat fmt in MainWindow.TargetProject.ProjectParts["PnId"].GetFileFormatNames())
            {
                // Wrapped without a conflict only to reuse the row's formatting. Each line holds
                // name, type and delimiter but not length.
                RowConflict item = new RowConflict(fmt, null, MainWindow);
                OldFormats.Add(string.Format("{0}:  {1} {2}", item.DisplayName, item.FormatType, item.FormatDelimiter));
            }
            
            // Called after all lists are built; the control is its own DataContext for the XAML
            // bindings.
            InitializeComponent();
            this.DataContext = this;
        }

        #region Class RowConflict
        /// <summary>
        /// Grid row whose columns are computed once from a FileNameFormat in the constructor.
        /// </summary>
        public class RowConflict : ConflictSource
        {
            /// <summary>
            /// the output for Display name
            /// </summary>
            public override string DisplayName { get; set; }

            public string FormatType { get; set; } = string.Empty;

            public string FormatLength { get; set; } = string.Empty;

            /// <summary>
            /// the output for delimiter
            /// </summary>
            public string FormatDelimiter { get; set; } = string.Empty;

            public override bool Accepted
            {
                get
                {
                    if (_conflict == null)
                        return true;
                    return base.Accepted;
                }

                set
                {
                    if (_conflict != null)
                        base.Accepted = value;
                }
            }

            public override string Tooltip
            {
                get
                {
                    if (_conflict != null)
                        return base.Tooltip;
                    return null;
                }
            }

            public RowConflict(FileNameFormat f, Conflict c, CompareWindow parent) : base(c, parent)
            {
                this.DisplayName = f.Name;
                // Number and Sequence map to fixed localized labels; any other type shows the raw
                // type text.
                switch (f.NameType)
                {
                    case FileNameFormatNameType.Number:
                        this.FormatType = ProjectManagerUI.LocalResources.IDS_FILE_NAME_FORMAT_TYPE_STRING;
                        break;
                    case FileNameFormatNameType.Sequence:
                        this.FormatType = ProjectManagerUI.LocalResources.IDS_FILE_NAME_FORMAT_TYPE_NUMERIC;
                        break;
                    // The raw type is kept unless the source project's reader exists and the
                    // NameFormat lookup reports a match, in which case the localized text replaces
                    // it.
                    case FileNameFormatNameType.UserDefined:
                        this.FormatType = f.Type;
                        var reader = parent.SourceProject.GetStringTableReader();
                        if (reader != null)
                        {
                            string s = string.Empty;
                            if (reader.FindLocalizedString(AppStringTableReader.StringTableType.NameFormat, f.Type, ref s))
                            {
                                this.FormatType = s;
                            }
                        }
                        break;
                    default:
                        this.FormatType = f.Type;
                        break;
                }
                // A negative length leaves the column empty; for example, -1 gives "".
                if (f.Length >= 0)
                    this.FormatLength = f.Length.ToString();

                this.FormatDelimiter = f.Delimiter;
            }
        }
        #endregion Class RowConflict

        #region EventHandlers
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion EventHandlers

        /// <summary>
        /// The Selection object keeps the selection state that OnAcceptClick later reads and
        /// writes.
        /// </summary>
        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // set the button states based upon the current selection
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Accept the selection item
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            //Toggle Current availability for the items in the datagrid
            bool accepted = !CurrentSelection.Accepted;
            // The new state is the opposite of the selection's current Accepted flag; AllAccepted
            // is then re-read by its bindings.
            CurrentSelection.Accepted = accepted;
            OnPropertyChanged(nameof(AllAccepted));

            // Clearing leaves the category accepted while any grid row still is; removed entries
            // are not checked.
            if (CurrentCategory != null)
            {
                // if accepted is false, check whether any item is still accepted
                if (!accepted && CurrentItems != null)
                    accepted = CurrentItems.Any(x => { return x.Accepted; });

                //set the category to accepted or not based on whether any item is accepted
                CurrentCategory.Accepted = accepted;
            }
        }

        /// <summary>
        /// Accept all the filename formats
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            //Accept all
            if (CurrentCategory != null)
            {
                // If everything is already accepted, this clears everything; otherwise it accepts
                // everything.
                bool accepted = !AllAccepted;
                AllAccepted = accepted;
            }
        }
    }
}
