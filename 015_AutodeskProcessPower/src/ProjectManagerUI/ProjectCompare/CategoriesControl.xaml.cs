/*
 * Shows one project category's conflicts as a list grouped by GroupName and lets the user mark
 * them accepted at three levels: the selected child rows, every child row of the chosen conflict,
 * or the whole category list. Choosing a list row fills CurrentItems with RowConflict wrappers of
 * that conflict's child conflicts, and the accept buttons then raise PropertyChanged so the bound
 * check states refresh. AcceptionChanged lets a caller push a newer notification index to refresh
 * every row. The cell converters at the end answer DataGrid bindings by asking
 * ClassControl.FindCellConflicts which conflicts belong to a cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.ProcessPower.ProjectManager;
using static Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare.CompareWindow;
using static Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare.ConflictSource;
using PropertyMetadata = Autodesk.ProcessPower.ProjectManager.PropertyMetadata;
using ProjectCategory = Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare.CompareWindow.ProjectCategory;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for CategoriesControl.xaml
    /// </summary>
    public partial class CategoriesControl : UserControl, INotifyPropertyChanged, INotifyAcceptionChanged
    {

        private CompareWindow MainWindow  { get; set; }
        private ProjectCategory Category { get; set; }   
        
        public string Title => Category.DisplayName;

        /// <summary>
        /// Highest notification index this control has handled; it starts at the value given to the
        /// constructor.
        /// </summary>
        public int NotifyIdx { get; set; }

        /// <summary>
        /// Refreshes only when the incoming index is larger than the stored one, so the same or an
        /// older notification does nothing; e.g. with NotifyIdx 4, a call with 4 is ignored and a
        /// call with 5 refreshes once and stores 5.
        /// </summary>
        public void AcceptionChanged(int notifyIdx)
        {
            if (notifyIdx > NotifyIdx)
            {
                NotifyIdx = notifyIdx;
                Conflicts.ForEach(x => x.NotifyAll());
                OnPropertyChanged(nameof(ListAccepted));
            }
        }
            
        public ConflictSource CurrentCategory { get; set; }

        /// <summary>
        /// Hidden rather than Collapsed, so the buttons keep their layout space until a row is
        /// chosen.
        /// </summary>
        public Visibility ButtonsVisibility =>
            CurrentCategory is not null ? Visibility.Visible : Visibility.Hidden;

        public List<RowConflict> CurrentItems { get; set; }

        /// <summary>
        /// False while no row is chosen; with an empty child list, All yields true. Setting it
        /// writes Accepted on each current child row and does nothing when CurrentItems is null.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                if (CurrentItems != null)
                    return CurrentItems.All(x => x.Accepted);
                
                return false;
            }
            set
            {
                if (CurrentItems != null)
                    CurrentItems.ForEach(x => x.Accepted = value);
            }
        }

        /// <summary>
        /// The getter is true only when every category conflict is Selected and each child
        /// conflict, read through a new RowConflict wrapper, is Accepted; a category with no
        /// conflicts yields true.
        /// </summary>
        public bool ListAccepted
        {
            get
            {
                foreach (var categoryConflict in Category.Conflicts)
                {
                    if (!categoryConflict.Selected)
                        return false;

                    if (categoryConflict.ChildConflicts is not null)
                    {
                        var dups = new List<RowConflict>();
                        foreach (var dup in categoryConflict.ChildConflicts.Values)
                        {
                            dups.Add(new RowConflict(dup));
                        }
                        if (dups.Any(y => !y.Accepted))
                            return false;
                    }
                }
                return true;
            }
            // The setter sets Accepted on every list row, but it changes Selected and child
            // acceptance only for conflicts whose type is not Error.
            set
            {
                Conflicts.ForEach(x => x.Accepted = value);
                Category.Conflicts.ForEach(x =>
                {
                    if (x.Type != ConflictType.Error)
                    {
                        x.Selected = value;

                        if (x.ChildConflicts is not null)
                        {
                            var dups = new List<RowConflict>();
                            foreach (var dup in x.ChildConflicts.Values)
                            {
                                dups.Add(new RowConflict(dup));
                            }

                            dups.ForEach(y => y.Accepted = value);
                        }

                    }
                });
                OnPropertyChanged(nameof(ListAccepted));
            }
        }
        public Selection CurrentSelection { get; set; }
        public List<ConflictSource> Conflicts { get; set; } = new();

        /// <summary>
        /// Row wrapper for a child conflict, built with no window, that reads its label and
        /// description from PropertyMetadata when the conflict's source object is one.
        /// </summary>
        public class RowConflict : ConflictSource
        {
            /// <summary>
            /// Uses the metadata display name only when it is non-empty, otherwise falls back to
            /// Name.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    if (_conflict is ObjectConflict oc)
                    {
                        if (oc.SourceObject is PropertyMetadata p)
                        {
                            if (!string.IsNullOrEmpty(p.DisplayName))
                                return p.DisplayName;
                        }
                    }

                    return Name;
                }
            }

            /// <summary>
            /// Empty string when the conflict does not carry PropertyMetadata.
            /// </summary>
            public string Description
            {
                get
                {
                    if (_conflict is ObjectConflict oc)
                    {
                        if (oc.SourceObject is PropertyMetadata p)
                            return p.Description;
                    }

                    return string.Empty;
                }

            }

            public RowConflict(Conflict c) : base(c, null)
            {
            }
        }

        public CategoriesControl(CompareWindow mainWnd, ProjectCategory category, int notifyIdx)
        {
            MainWindow = mainWnd;
            Category = category;
            NotifyIdx = notifyIdx;
            // General conflicts are added first and all other types are collected here and
            // appended after them, so General rows lead the list while each group keeps its input
            // order.
            List<ConflictSource> missing = new();
            
            category.Conflicts.ForEach(x =>
            {
                var data = new ConflictSource(x, mainWnd);
                if (x.Type == ConflictType.General)
                    Conflicts.Add(data);
                else
                    missing.Add(data);
            });
            
            Conflicts.AddRange(missing);
            // The list is filled before InitializeComponent so it already holds every row when the
            // XAML is built and bound.
            InitializeComponent();
            DataContext = this;

            // Groups the default view of the list by GroupName; if the list or its view cannot be
            // obtained, the exception is swallowed and the list shows ungrouped.
            try
            {
                var itemsControl = ConflictsListView as ItemsControl;
                itemsControl.ItemsSource = Conflicts;
                var view = CollectionViewSource.GetDefaultView(itemsControl.ItemsSource) as CollectionView;
                PropertyGroupDescription groupDescription = new PropertyGroupDescription(nameof(ConflictSource.GroupName));
                view.GroupDescriptions.Add(groupDescription);
            }
            catch
            {
               
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs when a list row is chosen; an event with no added items, such as a deselection,
        /// leaves the current state as it is.
        /// </summary>
        private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var items = e.AddedItems;
            if (items.Count == 0)
                return;

            var row = items[0] as ConflictSource;
            CurrentCategory = row;
            // CurrentItems is null when the chosen conflict has no child conflicts, which
            // AllAccepted and the accept handlers check for.
            CurrentItems = row._conflict.ChildConflicts?.Select(x => new RowConflict(x.Value)).ToList();
            // A fresh Selection per chosen row, so child rows picked under the previous row carry
            // no state over.
            CurrentSelection = new Selection();
            OnPropertyChanged(nameof(CurrentCategory));
            OnPropertyChanged(nameof(CurrentItems));
            OnPropertyChanged(nameof(CurrentSelection));
            OnPropertyChanged(nameof(ButtonsVisibility));
            OnPropertyChanged(nameof(AllAccepted));
        }

        private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelection?.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// Toggles acceptance of the selected child rows, then derives the chosen row's state from
        /// its children.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            if (CurrentSelection is not null)
            {
                var val = !CurrentSelection.Accepted;
                CurrentSelection.Accepted = val;

                OnPropertyChanged(nameof(AllAccepted));
                OnPropertyChanged(nameof(ListAccepted));
                if(CurrentCategory is not null)
                {
                  
                    // Un-accepting keeps the parent accepted while any child is still accepted;
                    // e.g. with three children of which two are accepted, un-accepting one leaves
                    // one accepted, so val becomes true again.
                    if(!val && CurrentItems is not null)
                    {
                       val = CurrentItems.Any(x => x.Accepted);
                    }
                    CurrentCategory.Accepted = val;
                }
            }
        }

        /// <summary>
        /// The new value is the opposite of AllAccepted; with no child rows AllAccepted is false,
        /// so this marks the chosen row accepted and changes nothing else.
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            if (CurrentCategory is not null)
            {
                var val = !AllAccepted;
                AllAccepted = val;
                CurrentCategory.Accepted = val;
                OnPropertyChanged(nameof(AllAccepted));
                OnPropertyChanged(nameof(ListAccepted));
            }
        }

       

        private void OnAcceptListClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The toggle target is read before anything changes, because setting AllAccepted
                // and the chosen row can alter what ListAccepted reports.
                var val = !ListAccepted;
                if (CurrentCategory is not null)
                {
                    AllAccepted = val;
                    CurrentCategory.Accepted = val;
                    OnPropertyChanged(nameof(AllAccepted));
                }

                ListAccepted = val;
            }
            catch
            {

            }
        }
    }

    public class CellDifferentConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects the DataGridCell as the first binding value; anything else counts as no
            // difference.
            var cell = value[0] as DataGridCell;
            if (cell is null)
                return false;

            return ClassControl.FindCellConflicts(cell).Count > 0;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    public class CellErrorConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cell = value[0] as DataGridCell;
            if (cell is null)
                return false;

            var conflicts = ClassControl.FindCellConflicts(cell);
            // True when at least one of the cell's conflicts is of type Error.
            return conflicts.Any(x => x.Type == ConflictType.Error);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class CellAcceptedConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cell = value[0] as DataGridCell;
            if (cell is null)
                return false;

            var conflicts = ClassControl.FindCellConflicts(cell);

            // All is true for an empty list, so a cell without conflicts is shown as accepted.
            return conflicts.All(x => x.Accepted);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

     
    }

    public class CellTooltipConverter : IValueConverter
    {
        /// <summary>
        /// Returns null, which shows no tooltip, when the value is not a cell or the cell has no
        /// conflicts.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cell = value as DataGridCell;
            if (cell is null)
                return null;


            var conflicts = ClassControl.FindCellConflicts(cell);
            if (conflicts.Count == 0)
                return null;

            var res = new System.Text.StringBuilder();
            // Joins the non-null tooltips with newlines; if every tooltip is null, the result is
            // an empty string rather than null.
            foreach (var conflict in conflicts)
            {
                string str = conflict.Tooltip;
                if (str is not null)
                {
                    if (res.Length > 0)
                        res.Append("\n");
                    res.Append(str);
                }
            }
            return res.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
