using System.Collections;
using System.Windows;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public partial class CheckableListBox
    {
        /// <summary>
        /// The items of the inner list (018's SizeRangeDlg sets it in XAML; the inner list otherwise takes the DataContext).
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CheckableListBox),
            new PropertyMetadata(null, (d, e) => ((CheckableListBox)d).Checkable_ListBox.ItemsSource = (IEnumerable)e.NewValue));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }
}
