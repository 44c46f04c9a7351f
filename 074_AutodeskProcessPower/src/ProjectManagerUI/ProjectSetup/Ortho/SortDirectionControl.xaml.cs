/*
 * Acts as its own binding source: the control sets itself as DataContext and exposes
 * SelectedIndex, raising PropertyChanged on each real change so XAML bindings to it refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
    /// <summary>
    /// Interaction logic for SortDirectionControl.xaml
    /// </summary>
    public partial class SortDirectionControl : UserControl, INotifyPropertyChanged
    {
        private int _index;

        public int SelectedIndex
        {
            get => _index;
            set
            {
                // Equal values return early, so setting the same index again raises no
                // notification.
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        public SortDirectionControl()
        {
            InitializeComponent();
            DataContext = this;

            // The field already starts at zero, so this assignment raises no event.
            SelectedIndex = 0;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
