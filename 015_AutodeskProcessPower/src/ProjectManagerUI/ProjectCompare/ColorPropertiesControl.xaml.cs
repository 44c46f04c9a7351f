/*
 * A panel for one PropertiesConflict of a ColorSettingsControl, with itself as the XAML
 * DataContext. The grid's selection is forwarded to a Selection object. The Accept button toggles
 * that selection's Accepted flag, and Accept All toggles Properties.AllAccepted. Both buttons pass
 * the new state to the parent's OnAcceptionChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for ColorPropertiesControl.xaml
    /// </summary>
    public partial class ColorPropertiesControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Kept so acceptance changes can be reported back to the owning settings control.
        /// </summary>
        private ColorSettingsControl ParentControl { get; set; }

        public ConflictSource CurrentStyle { get; set; }

        public ColorSettingsControl.PropertiesConflict Properties { get; set; }

        public bool AllAccepted
        {
            // Stored in Properties; this control holds no copy, so raising PropertyChanged is what
            // makes bindings read the value again.
            get { return Properties.AllAccepted; }
            set
            {
                Properties.AllAccepted = value;
                OnPropertyChanged();
            }
        }

        public Selection CurrentSelection { get; set; } = new Selection();

        public ColorPropertiesControl(
            ColorSettingsControl parent,
            ColorSettingsControl.PropertiesConflict properties)
        {
            this.ParentControl = parent;
            // Copied once, so this control keeps the style the parent had when it was built.
            this.CurrentStyle = parent.CurrentStyle;
            this.Properties = properties;
            this.InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against this control's
            // properties.
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentSelection.OnSelectionChanged(sender, e);
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            bool accepted = !CurrentSelection.Accepted;
            CurrentSelection.Accepted = accepted;
            // Raised so the bindings read AllAccepted again from Properties after a single item
            // changes.
            this.OnPropertyChanged(nameof(AllAccepted));
            ParentControl.OnAcceptionChanged(accepted);
        }

        private void OnAcceptAllClick(object sender, RoutedEventArgs e)
        {
            // For example, if AllAccepted is false, it becomes true; the setter raises
            // PropertyChanged, and the parent then receives true.
            bool accepted = !AllAccepted;
            AllAccepted = accepted;
            ParentControl.OnAcceptionChanged(accepted);
        }
    }
}
