/*
 * Shows one data-view comparison category as grid rows: a scope row, a name row when a "Name"
 * child conflict exists, and one row per level of the source view, each wrapping its matching
 * child conflict or none. The constructor fills the row list and the target-only list before
 * InitializeComponent and then binds the control to itself, so bindings see the filled lists. The
 * accept handlers toggle the selected rows or every row and keep the category's Accepted flag in
 * step, raising PropertyChanged for AllAccepted so the grid refreshes. When the target view has
 * more levels than the source, a localized listing of the target view is shown and the accept
 * controls are hidden.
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
    /// DataViewTableControl.xaml
    /// </summary>
    public partial class DataViewTableControl : UserControl, INotifyPropertyChanged
    {
        #region Methods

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

        #endregion

        #region EventHandlers

        /// <summary>
        /// The Selection object keeps the selection state that OnAcceptClick later reads and
        /// writes.
        /// </summary>
        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // set the button states based upon the current selection
            CurrentSelection.OnSelectionChanged(sender, e);
        }


        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            //Toggle Current availability for the items in the datagrid
            bool accepted = !CurrentSelection.Accepted;
            // The new state is the opposite of the selection's current Accepted flag, applied to
            // the selected rows.
            CurrentSelection.Accepted = accepted;
            // Changing any row can change whether every row is accepted, so AllAccepted is re-read
            // by its bindings.
            OnPropertyChanged("AllAccepted");

            // Accepting always marks the category accepted; clearing leaves it accepted while any
            // grid row still is. For example, clearing row 1 while row 3 is accepted makes Any
            // return true, so the category stays accepted. Removed entries are not consulted here.
            if (CurrentCategory != null)
            {
                // if accepted is false, check whether any item is still accepted
                if (!accepted && CurrentItems != null)
                    accepted = CurrentItems.Any(x => { return x.Accepted; });

                //set the category to accepted or not based on whether any item is accepted
                CurrentCategory.Accepted = accepted;
            }
        }

        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            //Accept all
            if (CurrentCategory != null)
            {
                // If every row and removed entry is already accepted, this clears them all;
                // otherwise it accepts them all.
                bool accepted = !AllAccepted;
                AllAccepted = accepted;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Owning compare window, the source of the project names, the source and target projects
        /// and their string table readers.
        /// </summary>
        private CompareWindow MainWindow { get; set; }
        
        public ConflictSource CurrentCategory { get; set; }

        /// <summary>
        /// Child conflicts that exist only in the target (OldOnly). They get no grid row but are
        /// counted by AllAccepted and set by it. The empty initializer keeps AllAccepted working
        /// when the constructor builds no rows.
        /// </summary>
        private List<ConflictSource> Removed { get; set; } = new List<ConflictSource>();

        public string SyncViewMsg
        {
            get
            {
                return string.Format(ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_SYNC_DATAVIEW_MESSAGE, MainWindow.TargetProjectName);
            }
        }

        public string OldViewMsg
        {
            get
            {
                // Reads CurrentCategory.DisplayName, so this needs a non-null category.
                return string.Format(ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_OLD_DATAVIEW_MESSAGE, MainWindow.TargetProjectName, CurrentCategory.DisplayName);
            }
        }

        /// <summary>
        /// Text lines describing the target view, filled only when the target has more levels than
        /// the source.
        /// </summary>
        public List<string> OldView { get; set; } = new List<string>();

        /// <summary>
        /// These visibilities raise no change notification; the constructor sets them before
        /// DataContext is assigned, which is why bindings pick them up.
        /// </summary>
        public System.Windows.Visibility MessageVisibility { get; set; } = Visibility.Hidden;

        public System.Windows.Visibility AcceptVisibility { get; set; } = Visibility.Visible;

        /// <summary>
        /// Grid rows in display order: scope, the optional name, then levels 1 to n.
        /// </summary>
        public List<RowConflict> CurrentItems { get; set; } = new List<RowConflict>();

        public bool AllAccepted
        {
            // True only when no row and no removed entry is unaccepted, so empty lists also give
            // true. Rows without a conflict always report accepted and never make this false.
            get
            {
                //true if all items and all removed entries are accepted
                if (!CurrentItems.Any(x => { return !x.Accepted; }) && !Removed.Any(x => { return !x.Accepted; }))
                    return true;
                return false;
            }
            set
            {
                // The value goes to every row and removed entry; rows without a conflict ignore
                // it. The category follows, and then the notification.
                CurrentItems.ForEach(x => { x.Accepted = value; });
                Removed.ForEach(x => { x.Accepted = value; });

                if (CurrentCategory != null)
                    CurrentCategory.Accepted = value;

                OnPropertyChanged("AllAccepted");
            }
        }

        public Selection CurrentSelection { get; set; } = new Selection();

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        
        public DataViewTableControl(CompareWindow mainWnd, string projectPart, ConflictSource category)
        {
            MainWindow = mainWnd;

            CurrentCategory = category;

            // The category must be non-null because its conflict is read at once. Rows are built
            // only when that conflict is an ObjectConflict with child conflicts whose source
            // object is a ProjectDataView; otherwise the grid stays empty.
            Conflict conflict = category._conflict;
            if (conflict is ObjectConflict root && conflict.ChildConflicts != null )
            {
                if (root.SourceObject is ProjectDataView sourceView)
                {
                    // Replaces the empty default with the target-only children, each wrapped so
                    // that its Accepted flag can be toggled.
                    Removed = conflict.ChildConflicts.Values.Where(x => x.Type == ConflictType.OldOnly)
                                                            .Select(x => { return new ConflictSource(x, MainWindow); })
                                                            .ToList();

                    AppStringTableReader strReader = MainWindow.SourceProject.GetStringTableReader();
                    
                    // Any part name other than "PnId" uses the isometric object-name table.
                    AppStringTableReader.StringTableType strType = projectPart == "PnId" ? AppStringTableReader.StringTableType.PnIdObjectName : AppStringTableReader.StringTableType.IsoObjectName;

                    string key = "Scope";
                    // The scope row is always added. Without a "Scope" child the row has no
                    // conflict, so it counts as accepted and shows no tooltip.
                    RowConflict item = new RowConflict(conflict.ChildConflicts.ContainsKey(key)?conflict.ChildConflicts[key]:null, MainWindow);
                    item.DisplayName = ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_SCOPE;

                    item.Value = sourceView.Scope == ProjectDataViewScope.Drawing ? ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_DRAWING : ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_PROJECT;
                    CurrentItems.Add(item);


                    key = "Name";
                    // The name row, unlike the scope row, is added only when a "Name" child
                    // conflict exists.
                    if (conflict.ChildConflicts.ContainsKey(key))
                    {
                        item = new RowConflict(conflict.ChildConflicts[key], MainWindow);
                        item.DisplayName = ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_NAME;
                        item.Value = root.Name;
                        CurrentItems.Add(item);
                    }

                    int index = 0;
                    foreach (var level in sourceView.Levels)
                    {
                        // Level keys are 1-based strings matching the child conflict keys: the
                        // first level looks up "1" and is labelled IDS_VIEWLEVEL followed by "1".
                        key = (++index).ToString();
                        item = new RowConflict(conflict.ChildConflicts.ContainsKey(key) ? conflict.ChildConflicts[key] : null, MainWindow);
                        item.DisplayName = ProjectManagerUI.LocalResources.IDS_VIEWLEVEL + key;

                        // The raw name is passed by ref as the starting value, so it stays unless
                        // the reader writes a localized one. The property lookup takes the raw
                        // object name as its context.
                        string objName = level.Object; // convert to localized string
                        strReader.FindLocalizedString(strType, level.Object, ref objName);
                        string prpName = level.Property; // convert to localized string
                        strReader.FindLocalizedString(strType, level.Object, level.Property, ref prpName);

                        // A level is shown as "Object.Property", for example a localized object
                        // name, a dot and a localized property name.
                        item.Value = objName + "." + prpName;
                        CurrentItems.Add(item);
                    }

                    // show old view in textbox
                    if (root.TargetObject is ProjectDataView destView && destView.Levels.Count > sourceView.Levels.Count)
                    {
                        // An extra target level has no source row, so the old view is listed as
                        // text and the accept controls are hidden.
                        MessageVisibility = Visibility.Visible;
                        AcceptVisibility = Visibility.Hidden;

                        // The old levels come from the target project, so their names are
                        // localized with the target's string table, using the same table type.
                        strReader = MainWindow.TargetProject.GetStringTableReader();

                        // The first old-view line is the scope; the level lines that follow are
                        // numbered from 1 again because the index is reset.
                        OldView.Add(string.Format("{0}:   {1}", ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_SCOPE, destView.Scope == ProjectDataViewScope.Drawing ? ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_DRAWING : ProjectManagerUI.LocalResources.IDS_PROJECT_COMPARE_DATAVIEW_PROJECT));
                        index = 0;
                        foreach (var level in destView.Levels)
                        {
                            key = (++index).ToString();

                            string objName = level.Object; // convert to localized string
                            strReader.FindLocalizedString(strType, level.Object, ref objName);
                            string prpName = level.Property; // convert to localized string
                            strReader.FindLocalizedString(strType, level.Object, level.Property, ref prpName);

                            OldView.Add(string.Format("{0}:  {1}", ProjectManagerUI.LocalResources.IDS_VIEWLEVEL + key, objName + "." + prpName));
                        }
                    }
                }
            }

            // Runs after every list is filled; the control is its own DataContext, so the XAML
            // binds to the properties above.
            InitializeComponent();
            this.DataContext = this;
        }
        
        #region Class RowConflict
        /// <summary>
        /// Grid row that may wrap no conflict. In that case it always reports accepted, ignores
        /// attempts to set Accepted and returns no tooltip.
        /// </summary>
        public class RowConflict : ConflictSource
        {
            public override string DisplayName { get; set; }

            public string Value { get; set; } = string.Empty;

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
            
            /// <summary>
            /// The conflict can be null; the overrides above handle that case.
            /// </summary>
            public RowConflict(Conflict c, CompareWindow parent) : base(c, parent)
            {
            }
        }
        #endregion
    }
}
