/*
 * Shows the row-level conflicts of one picklist in a compare view and lets each row, or all rows
 * at once, be accepted. The control binds to itself. Each acceptance toggle first updates the rows
 * and then reports the resulting state to the owning PicklistsControl through OnAcceptionChanged,
 * so the parent passed to the constructor must be set. SetCurrentPickList copies the parent's
 * current picklist for display, and a converter picks out grid cells to mark.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// PickListItemsControl.xaml 的交互逻辑
    /// </summary>
    public partial class PickListItemsControl : UserControl, INotifyPropertyChanged
    {
        PicklistsControl ParentControl { get; set; } = null;

        public PickListConflictSource CurrentPicklist { get; set; } = null;

        public List<RowConflict> CurrentItems { get; set; } = null;

        /// <summary>
        /// A null row list reads as false, while an empty list reads as true because All holds when
        /// there is nothing to check; the setter writes the same flag to every row.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                if (this.CurrentItems != null)
                {
                    return this.CurrentItems.All(x => x.Accepted);
                }
                return false;
            }

            set
            {
                if (this.CurrentItems != null)
                {
                    this.CurrentItems.ForEach(x => x.Accepted = value);
                }
                OnPropertyChanged();
            }
        }

        public Selection CurrentSelection { get; set; } = new Selection();

        public event PropertyChangedEventHandler PropertyChanged;

        public PickListItemsControl(PicklistsControl parent, List<RowConflict> rows)
        {
            InitializeComponent();
            ParentControl = parent;
            // The list is kept by reference, so flags written to these rows by the parent's
            // shared-data sync are what AllAccepted reads afterwards.
            CurrentItems = rows;
            DataContext = this;
        }

        protected virtual void OnPropertyChanged(
           [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(
               this,
               new PropertyChangedEventArgs(propertyName));
        }

        public void OnNotifyPorpertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            // Toggles from the aggregate: if any row is unaccepted every row becomes accepted, and
            // only when all were accepted are they all cleared.
            var status = !AllAccepted;
            AllAccepted = status;
            OnPropertyChanged("AllAccepted");
            ParentControl.OnAcceptionChanged(status);
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            var status = !CurrentSelection.Accepted;
            CurrentSelection.Accepted = status;
            // Clearing one row does not by itself report the list as unaccepted: with three rows
            // and one still ticked, the parent is told true.
            if (!status)
            {
                status = CurrentItems.Any(x => x.Accepted);
            }
            OnPropertyChanged("AllAccepted");
            ParentControl.OnAcceptionChanged(status);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection tracking is handed to CurrentSelection, whose Accepted flag OnAcceptClick
            // toggles.
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        public void SetCurrentPickList()
        {
            this.CurrentPicklist = this.ParentControl.CurrentPicklist;
            OnPropertyChanged("CurrentPicklist");
        }
    }

    /// <summary>
    /// Marks every Description column cell, plus any cell whose row holds a RowConflict of type
    /// Missing; a non-cell value, a cell outside a row or a row with another item type yields
    /// false.
    /// </summary>
    public class RowCellDifferentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(
                    object value,
                    Type targetType,
                    object parameter,
                    System.Globalization.CultureInfo culture)
        {
            if (!(value is DataGridCell cell))
            {
                return false;
            }
            if (cell.Column.SortMemberPath == "Description")
            {
                return true;
            }
            var row = DataGridRow.GetRowContainingElement(cell);
            if (row == null)
            {
                return false;
            }
            var plia = row.Item as RowConflict;
            if (plia == null)
            {
                return false;
            }
            return plia._conflict.Type == ConflictType.Missing;
        }

        public object ConvertBack(
                    object value,
                    Type targetType,
                    object parameter,
                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException(); // not required
        }

        #endregion
    }
}
