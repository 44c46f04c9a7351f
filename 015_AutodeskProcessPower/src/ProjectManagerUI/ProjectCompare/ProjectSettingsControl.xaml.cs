/*
 * Builds the WPF panel for the project-settings category of a project comparison. The constructor
 * turns the category's file-format and work-history conflicts into parent ConflictSource entries,
 * each backed by its own sub-control, and lists those entries in a ListView grouped by GroupName.
 * Selecting an entry swaps its sub-control into the TableControl content host. ListAccepted reads
 * and sets acceptance across the sub-controls, and their change notifications are re-raised as
 * ListAccepted. Selection tracks a set of selected ConflictSource lists, keeps a current conflict,
 * and raises NotEmpty and Accepted changes by comparing before and after values.
 */
using Autodesk.ProcessPower.ProjectManager;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for ProjectSettingsControl.xaml
    /// </summary>
    public partial class ProjectSettingsControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Sub-control now shown for the selected entry; the setter pushes it into the content host
        /// only when the value changes.
        /// </summary>
        private UserControl _currentControl;
        private UserControl CurrentControl
        {
            get { return _currentControl; }
            set
            {
                if (_currentControl != value)
                {
                    _currentControl = value;

                    // If the named host is not found, the field still updates but nothing is
                    // displayed.
                    var tableControl = FindName("TableControl") as ContentControl;

                    if (tableControl != null)
                    {
                        tableControl.Content = _currentControl;
                    }
                }
            }
        }

        /// <summary>
        /// Sub-controls and Conflicts are prepared before InitializeComponent, and the list is
        /// bound only afterwards, because FindName needs the loaded XAML.
        /// </summary>
        public ProjectSettingsControl(CompareWindow mainWnd, CompareWindow.ProjectCategory category)
        {
            MainWindow = mainWnd;
            Category = category;

            if (category.Conflicts.Any(x => x.Category == ConflictCategory.ProjectSettingsFileFormat))
            {
                // A synthetic parent conflict stands for the whole file-format group;
                // OnCategorySelectionChanged matches the Name "FileFormat" to pick FileFormatCtrl,
                // so the two strings must agree.
                ConflictSource fileFormatConflict = new ConflictSource(
                    new Conflict 
                    {
                        Name = "FileFormat",
                        Type = ConflictType.Parent
                    },
                    MainWindow);
                fileFormatConflict.DisplayName = LocalResources.IDS_PROJECT_COMPARE_CATEGORY_FILEFORMATS;
                Conflicts.Add(fileFormatConflict);
                // The sub-control gets every file-format conflict of the category, not just the
                // first.
                FileFormatCtrl = new FileFormatControl(MainWindow, 
                                                       fileFormatConflict, 
                                                       Category.Conflicts.Where(x => x.Category == ConflictCategory.ProjectSettingsFileFormat));
                // Lets a change inside the sub-control refresh ListAccepted bindings on this
                // panel.
                FileFormatCtrl.PropertyChanged += new PropertyChangedEventHandler(Ctrl_PropertyChanged);
            }

            if (category.Conflicts.Any(x => x.Category == ConflictCategory.ProjectSettingsWorkHistoryPromptType))
            {
                // Parent entry for work history; any selected entry whose Name is not "FileFormat"
                // shows WorkHistoryCtrl.
                ConflictSource workHistoryConflict = new ConflictSource(
                    new Conflict 
                    {
                        Name = "WorkHistory",
                        Type = ConflictType.Parent
                    },
                    MainWindow);
                workHistoryConflict.DisplayName = LocalResources.IDS_PROJECT_COMPARE_WORK_HISTORY;
                Conflicts.Add(workHistoryConflict);

                // Rows for the name/value grid; at most one row is added here.
                var controlData = new List<NameValueControl.RowConflict>();

                //Assume each category has 1 work history conflict at most
                var historyConflict = Category.Conflicts.FirstOrDefault(x => x.Category == ConflictCategory.ProjectSettingsWorkHistoryPromptType);

                if (historyConflict != null)
                {
                    NameValueControl.RowConflict myConflict = new NameValueControl.RowConflict(historyConflict, MainWindow);
                    myConflict.DisplayName = LocalResources.IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE;
                    controlData.Add(myConflict);

                    var objectConflict = historyConflict as ObjectConflict;
                    if (objectConflict != null)
                    {
                        // Only a string source object is mapped to a localized label; otherwise
                        // the row's Value is left as RowConflict set it.
                        var sourceObjString = objectConflict.SourceObject as string;
                        if (sourceObjString != null)
                        {
                            WorkHistoryPromptType wpType = Autodesk.ProcessPower.ProjectManager.Project.GetWorkHistoryPromptTypeEnumFromString(sourceObjString);

                            switch (wpType)
                            {
                                case (WorkHistoryPromptType.AlwaysOnOpen):
                                    myConflict.Value = LocalResources.IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_OPEN;
                                    break;
                                case (WorkHistoryPromptType.AlwaysOnClose):
                                    myConflict.Value = LocalResources.IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_CLOSE;
                                    break;
                                case (WorkHistoryPromptType.Never):
                                    myConflict.Value = LocalResources.IDS_PROJECT_COMPARE_WORK_HISTORY_VALUE_NEVER;
                                    break;
                                // An enum value not listed above also leaves Value unchanged.
                                default:
                                    break;
                            }
                        }
                    }

                    // WorkHistoryCtrl is created only inside this branch, so it stays null without
                    // a work-history conflict and ListAccepted then skips it.
                    WorkHistoryCtrl = new NameValueControl(MainWindow, workHistoryConflict, controlData);
                    WorkHistoryCtrl.PropertyChanged += new PropertyChangedEventHandler(Ctrl_PropertyChanged);
                }
            }

            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties, such as Title,
            // ListAccepted and CurrentCategory.
            DataContext = this;

            // Any failure here, such as a missing named element or a default view that is not a
            // ListCollectionView, is swallowed and leaves the list unbound or ungrouped.
            try
            {
                ItemsControl listView = FindName("ConflictsListView") as ListView;
                listView.ItemsSource = Conflicts;

                var listCollection = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;
                // Groups the entries by each ConflictSource's GroupName property.
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupName");
                listCollection.GroupDescriptions.Add(groupDescription);
            }
            catch { }
        }

        private CompareWindow MainWindow { get; set; }
        private CompareWindow.ProjectCategory Category { get; set; }
        public string Title
        {
            get
            {
                return Category.DisplayName;
            }
        }
        public ConflictSource CurrentCategory { get; set; }


        internal FileFormatControl FileFormatCtrl { get; set; }
        internal NameValueControl WorkHistoryCtrl { get; set; }

        /// <summary>
        /// True only when every sub-control that exists is fully accepted; an absent control counts
        /// as accepted, so with neither control the result is true.
        /// </summary>
        public bool ListAccepted
        {
            get
            {
                if (FileFormatCtrl != null && !FileFormatCtrl.AllAccepted) return false;
                if (WorkHistoryCtrl != null && !WorkHistoryCtrl.AllAccepted) return false;

                return true;
            }
            // Pushes the same value to both sub-controls and notifies even if nothing changed.
            set
            {
                if (FileFormatCtrl != null) FileFormatCtrl.AllAccepted = value;
                if (WorkHistoryCtrl != null) WorkHistoryCtrl.AllAccepted = value;
                OnPropertyChanged("ListAccepted");
            }
        }

        /// <summary>
        /// The inline initializer runs before the constructor body, so the constructor can Add to
        /// the list.
        /// </summary>
        public List<ConflictSource> Conflicts { get; set; } = new List<ConflictSource>();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only the first added item is used; a pure deselection (no added items) keeps the current
        /// sub-control on screen.
        /// </summary>
        private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList list = e.AddedItems;
            if (list.Count == 0) return;

            ConflictSource category = list[0] as ConflictSource;
            CurrentCategory = category;

            if (category.Name == "FileFormat")
            {
                CurrentControl = FileFormatCtrl;
            }
            else
            {
                CurrentControl = WorkHistoryCtrl;
            }

            // CurrentCategory is an auto-property, so its change is raised by hand.
            OnPropertyChanged("CurrentCategory");
        }

        /// <summary>
        /// Any property change from a sub-control, whatever its name, is re-raised as ListAccepted.
        /// </summary>
        private void Ctrl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("ListAccepted");
        }

        /// <summary>
        /// Toggles acceptance: if file formats are fully accepted but work history is not,
        /// ListAccepted reads false, so both are set to true; if both are accepted, both are set to
        /// false.
        /// </summary>
        private void OnAcceptListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                bool listAccepted = !ListAccepted;
                ListAccepted = listAccepted;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Tracks selected conflict sources keyed by object and reports whether all of them are
    /// accepted.
    /// </summary>
    public class Selection : INotifyPropertyChanged
    {
        /// <summary>
        /// A deselected key keeps its entry with a null value instead of being removed, so every
        /// check here skips null lists.
        /// </summary>
        internal Dictionary<object, List<ConflictSource>> Conflicts = new Dictionary<object, List<ConflictSource>>();
        public ConflictSource CurrentConflict { get; set; }
        public bool NotEmpty
        {
            get
            {
                // True when at least one key still holds a non-null list.
                return Conflicts.Any(x => x.Value != null);
            }
        }
        /// <summary>
        /// False when nothing is selected; otherwise true only if every source in every non-null
        /// list is AllAccepted.
        /// </summary>
        public bool Accepted
        {
            get
            {
                if (NotEmpty)
                {
                    return Conflicts.All(x => x.Value == null || x.Value.All(y => y.AllAccepted));
                }

                return false;
            }
            set
            {
                // Acts only when the value differs from the current state: if Accepted is false
                // and false is assigned, nothing changes even when some sources are accepted.
                if (NotEmpty && Accepted != value)
                {
                    foreach (var conflictCategories in Conflicts)
                    {
                        if (conflictCategories.Value != null)
                        {
                            conflictCategories.Value.ForEach(x => x.AllAccepted = value);
                        }
                    }

                    OnPropertyChanged("Accepted");
                }
            }
        }

        /// <summary>
        /// Converts the WPF event into dictionary form: each added ConflictSource becomes a key
        /// mapped to a one-item list of itself, and items of other types are ignored.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dictionary<object, List<ConflictSource>> addedItems = new Dictionary<object, List<ConflictSource>>();
            List<object> removedKeys = new List<object>();

            foreach (object item in e.AddedItems)
            {
                ConflictSource conflictSourceObj = item as ConflictSource;
                if (conflictSourceObj != null)
                {
                    addedItems[conflictSourceObj] = new List<ConflictSource> { conflictSourceObj };
                }
            }

            foreach (object item in e.RemovedItems)
            {
                ConflictSource conflictSourceObj = item as ConflictSource;
                if (conflictSourceObj != null)
                {
                    removedKeys.Add(conflictSourceObj);
                }
            }

            OnSelectionChanged(addedItems, removedKeys);
        }
        public void OnSelectionChanged(Dictionary<object, List<ConflictSource>> addedItems, List<object> removedItems)
        {
            // Snapshots taken before any change so that notifications below fire only for real
            // transitions.
            bool notEmpty = NotEmpty;
            bool accepted = Accepted;

            bool currentChanged = false;

            foreach (var kvp in addedItems)
            {
                // Null or empty lists are never stored, so a stored list always has at least one
                // source.
                if (kvp.Value != null && kvp.Value.Count > 0)
                {
                    Conflicts[kvp.Key] = kvp.Value;
                    // Each added source reports acceptance changes back through
                    // OnAcceptionChanged.
                    kvp.Value.ForEach(x => x.PropertyChanged += new PropertyChangedEventHandler(OnAcceptionChanged));
                }
            }

            foreach (var item in removedItems)
            {
                if (Conflicts.ContainsKey(item))
                {
                    Conflicts[item] = null;

                    // Clearing the current conflict when it is deselected makes the fallback below
                    // choose a new one.
                    if (item == CurrentConflict)
                    {
                        CurrentConflict = null;
                        currentChanged = true;
                    }
                }
            }

            // Picks the first added ConflictSource key; failing that, the first key with a
            // non-null list in dictionary enumeration order; if neither exists, CurrentConflict
            // stays null.
            if (CurrentConflict == null)
            {
                //add first
                foreach (object item in addedItems.Keys)
                {
                    ConflictSource conflictSourceObj = item as ConflictSource;

                    if (conflictSourceObj != null)
                    {
                        CurrentConflict = conflictSourceObj;
                        currentChanged = true;
                        break;
                    }
                }

                //no first added item, try set to first source
                if (CurrentConflict == null)
                {
                    //set current to first non-null item
                    foreach (var kvp in Conflicts)
                    {
                        if (kvp.Value != null)
                        {
                            ConflictSource conflictSourceObj = kvp.Key as ConflictSource;

                            if (conflictSourceObj != null)
                            {
                                CurrentConflict = conflictSourceObj;
                                currentChanged = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (currentChanged)
            {
                OnPropertyChanged("CurrentConflict");
            }

            // NotEmpty and Accepted are computed properties, so their changes are detected by
            // comparing them with the snapshots.
            if (NotEmpty != notEmpty)
            {
                OnPropertyChanged("NotEmpty");
            }

            if (Accepted != accepted)
            {
                OnPropertyChanged("Accepted");
            }
        }
        /// <summary>
        /// Forwards a source's Accepted or AllAccepted change as this selection's Accepted change;
        /// other property names are ignored.
        /// </summary>
        private void OnAcceptionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Accepted" || e.PropertyName == "AllAccepted")
            {
                OnPropertyChanged("Accepted");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
