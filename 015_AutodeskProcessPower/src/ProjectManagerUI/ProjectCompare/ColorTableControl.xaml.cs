/*
 * A WPF control that lists one color conflict's rows in a grid and lets the user toggle acceptance
 * for the selected row or for every row. Each toggle updates the shared ColorsConflict object and
 * reports the new state to the parent ColorSettingsControl through OnAcceptionChanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    using DataGrid = System.Windows.Controls.DataGrid;

    public partial class ColorTableControl : UserControl, INotifyPropertyChanged
    {
        private ColorSettingsControl ParentControl { get; set; }
        public ConflictSource CurrentStyle { get; set; }
        public ColorSettingsControl.ColorsConflict Colors { get; set; }
        public Selection CurrentSelection { get; set; } = new Selection();
        public event PropertyChangedEventHandler PropertyChanged;
        public bool AllAccepted
        {
            get { return Colors.AllAccepted; }
            set 
            { 
                Colors.AllAccepted = value; 
                OnPropertyChanged(); 
            }
        }
        public ColorTableControl(ColorSettingsControl parent, ColorSettingsControl.ColorsConflict colors)
        {
            ParentControl = parent;
            CurrentStyle = parent.CurrentStyle;
            Colors = colors;
            InitializeComponent();
            // Sets the control itself as the binding source, so bindings in the markup resolve
            // against properties such as AllAccepted and CurrentSelection.
            DataContext = this;

            // For categories whose parent is named "Piping", the grid's third column (index 2) is
            // removed; FindName only finds it after InitializeComponent has run.
            if (parent.Category.Parent.Name == "Piping")
            {
                var table = FindName("ColorTable") as DataGrid;
                if (table != null)
                {
                    table.Columns.Remove(table.Columns[2]);
                }
            }
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }
        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            // When the selected row is turned off, the conflict stays accepted if any other row in
            // Colors.Data is still accepted. For example, if two rows are accepted and one is
            // cleared, Colors.Accepted stays true.
            var accepted = !CurrentSelection.Accepted;
            CurrentSelection.Accepted = accepted;
            if (accepted == false)
            {
                accepted = Colors.Data.Any(x => x.Accepted);
            }
            Colors.Accepted = accepted;
            // AllAccepted reads through to Colors, so its bound value is refreshed after a
            // single-row change.
            OnPropertyChanged("AllAccepted");
            ParentControl.OnAcceptionChanged(accepted);
        }
        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            // The setter raises PropertyChanged before the parent is notified.
            var accepted = !AllAccepted;
            AllAccepted = accepted;
            ParentControl.OnAcceptionChanged(accepted);
        }
    }
}
