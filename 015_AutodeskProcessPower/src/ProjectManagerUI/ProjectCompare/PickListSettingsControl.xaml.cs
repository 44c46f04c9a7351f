/*
 * Shows a picklist's setting conflicts with accept toggles and reports each change in acceptance
 * to the owning PicklistsControl through OnAcceptionChanged. Two value converters decide, per
 * DataGrid cell, whether the cell should read as different. PLSettingDifferentConverter compares
 * the target and source objects of the row's ObjectConflict. SettingCellDifferentConverter marks
 * every cell except the description column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for PickListSettingsControl.xaml
    /// </summary>
    public partial class PickListSettingsControl : UserControl, INotifyPropertyChanged
    {
        private PicklistsControl ParentControl { get; set; }
        public List<ListSettingConflictSource> Conflicts { get; set; }
        /// <summary>
        /// Created once and kept for the control's life, so OnAcceptClick can use it without a null
        /// check.
        /// </summary>
        public Selection CurrentSelection { get; set; } = new Selection();

        /// <summary>
        /// Conflicts is not a notifying property, so it is set before DataContext is assigned; the
        /// bindings then read it when the context is set.
        /// </summary>
        public PickListSettingsControl(PicklistsControl parent, List<ListSettingConflictSource> cfs)
        {
            this.InitializeComponent();

            ParentControl = parent;
            Conflicts = cfs;

            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Public entry point that lets other classes raise this control's notifications.
        /// </summary>
        public void OnNotifyPorpertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #region Events
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        /// <summary>
        /// An empty list reads true and a null list reads false. The setter raises AllAccepted
        /// itself.
        /// </summary>
        public bool AllAccepted
        {
            get
            {
                if (Conflicts != null)
                    return Conflicts.All(x => x.Accepted);
                return false;
            }
            set
            {
                if (Conflicts != null)
                    Conflicts.ForEach(x => x.Accepted = value);
                //propagate the notification to upper category level.
                OnPropertyChanged("AllAccepted");
            }
        }
        /// <summary>
        /// Turns all conflicts on unless all are already on, then passes the new value up to the
        /// parent.
        /// </summary>
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            var value = !AllAccepted;
            AllAccepted = value;

            //propagate the notification to upper category level.
            OnPropertyChanged("AllAccepted");
            ParentControl.OnAcceptionChanged(value);
        }
        /// <summary>
        /// The parent is told true while any conflict is still accepted. For example, turning off
        /// one of 2 accepted conflicts still reports true.
        /// </summary>
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            var value = !CurrentSelection.Accepted;
            CurrentSelection.Accepted = value;
            if (!value)
                value = Conflicts.Any(x => x.Accepted);
            OnPropertyChanged("AllAccepted");
            ParentControl.OnAcceptionChanged(value);
        }
        #endregion

    }

    /// <summary>
    /// Yields true for a cell whose row's target object is missing or does not equal its source
    /// object. For example, a target of "10" against a source of "10" gives false. Cells in the
    /// Name column, rows that are not ListSettingConflictSource, and rows without an ObjectConflict
    /// give false.
    /// </summary>
    public class PLSettingDifferentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DataGridCell cell = value as DataGridCell;
            if (cell == null)
                return false;
            //MUST NOT compare first column, as first column is always a text descrption
            if (cell.Column.SortMemberPath == "Name")
                return false;

            var row = DataGridRow.GetRowContainingElement(cell);
            if (row == null)
                return false;
            if (row.Item is ListSettingConflictSource)
            {
                var item = (row.Item as ListSettingConflictSource)?._conflict as ObjectConflict;
                if (item == null)
                    return false;
                if (item.TargetObject == null)
                    return true;
                if (item.TargetObject.Equals(item.SourceObject))
                    return false;
                else
                    return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Yields true for every DataGrid cell outside the DisplayName column, and false for anything
    /// that is not a cell.
    /// </summary>
    public class SettingCellDifferentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DataGridCell cell = value as DataGridCell;
            if (cell == null)
                return false;
            //MUST NOT compare first column, as first column is always a text descrption
            if (cell.Column.SortMemberPath == "DisplayName")
                return false;

            return true;
        }

        /// <summary>
        /// ConvertBack throws, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
