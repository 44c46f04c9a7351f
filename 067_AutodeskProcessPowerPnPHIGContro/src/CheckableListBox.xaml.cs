/*
 * Drives a list box of CheckableItem rows, where clicking or selecting a row toggles its check
 * mark. A preview left-click on a row that is already selected toggles that row directly. With
 * Shift held, the row's new state is copied to every enabled selected row; without Shift, the
 * selection is reduced to that row. A plain selection change toggles a single row, or aligns a
 * multi-selection to its first enabled row. Handlers tell the parent through
 * NotifyParentOnItemChanged, and the context menu sets every item before raising
 * NotifyParentOnContextMenuClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;





namespace Autodesk.ProcessPower.PnPHIGControls
{
    public partial class CheckableListBox : UserControl
    {
        /// <summary>
        /// Set after a click has toggled a selected row. The next SelectionChanged consumes and
        /// clears it so the row is not toggled twice, and a queued dispatcher call clears it if no
        /// selection change follows.
        /// </summary>
        private bool m_handledByMouseClick;

        public CheckableListBox()
        {
            InitializeComponent();
        }

        public event EventHandler NotifyParentOnItemChanged;
        public event EventHandler NotifyParentOnContextMenuClick;

        public static readonly DependencyProperty IsContextMenuEnabledProperty = DependencyProperty.Register("IsContextMenuEnabled", typeof(bool), typeof(CheckableListBox), new PropertyMetadata(true));
        public bool IsContextMenuEnabled
        {
            get { return (bool)GetValue(IsContextMenuEnabledProperty); }
            set { SetValue(IsContextMenuEnabledProperty, value); }
        }

        private void Checkable_ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_handledByMouseClick = false;
            // The click source may be a child element of a row, so the visual tree is walked up to
            // the containing row; null means the click hit no row.
            ListBoxItem item = UIUtils.FindVisualParent<ListBoxItem>((DependencyObject)e.OriginalSource);
            if (item != null)
            {
                ListBoxItem listBoxItem = item;
                if (listBoxItem.IsSelected)
                {
                    
                    //previously selected item... check/uncheck
                    if ((listBoxItem.DataContext as CheckableItem) is not CheckableItem selectedItem || !selectedItem.IsEnabled)
                    {
                        return;
                    }

                    selectedItem.IsChecked = !selectedItem.IsChecked;
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        var val = selectedItem.IsChecked;
                        foreach (CheckableItem checkableItem in Checkable_ListBox.SelectedItems)
                        {
                            if (checkableItem.IsEnabled)
                            {
                                checkableItem.IsChecked = val;
                            }
                        }
                    }
                    else
                    {
                        // The handler is detached while the selection is reduced, so clearing and
                        // re-adding items does not fire SelectionChanged and toggle the row again.
                        Checkable_ListBox.SelectionChanged -= Checkable_ListBox_SelectionChanged;
                        Checkable_ListBox.SelectedItems.Clear();
                        Checkable_ListBox.SelectedItems.Add(selectedItem);
                        Checkable_ListBox.SelectionChanged += Checkable_ListBox_SelectionChanged;
                    }
                    m_handledByMouseClick = true;
                    Dispatcher.BeginInvoke(new Action(() => m_handledByMouseClick = false));
                }
            }
            else
            {
                Checkable_ListBox.SelectedIndex = -1;
            }
            NotifyParent();
            // Leaving Handled false lets the list box still process the click and update its
            // selection.
            e.Handled = false;
        }


        private void Checkable_ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_handledByMouseClick)
            {
                m_handledByMouseClick = false;
                return;
            }

            // Example: three rows are selected, the first disabled and the second checked. Every
            // enabled row becomes checked, and the disabled first row keeps its own state.
            if (Checkable_ListBox?.SelectedItems?.Count > 1)
            {
                var firstItemAvailable = Checkable_ListBox.SelectedItems.Cast<CheckableItem>().FirstOrDefault(item => item.IsEnabled);
                if (firstItemAvailable == null)
                {
                    return;
                }
                var val = firstItemAvailable?.IsChecked ?? false;
                
                foreach (CheckableItem item in Checkable_ListBox.SelectedItems)
                {
                    if (item.IsEnabled)
                    {
                        item.IsChecked = val;
                    }
                }
            }
            else
            {
                var item = (Checkable_ListBox.SelectedItem as CheckableItem);
                if (item == null || !item.IsEnabled)
                {
                    return;
                }
                item.IsChecked = !item.IsChecked;
            }
            NotifyParent();
        }

        private void click_menuSelectAll(object sender, RoutedEventArgs e)
        {
            SetAllItemsChecked(true);
        }

        private void click_menuClearAll(object sender, RoutedEventArgs e)
        {
            SetAllItemsChecked(false);
        }

        /// <summary>
        /// Handles the NotifyParent event.
        /// </summary>
        private void NotifyParent()
        {
            NotifyParentOnItemChanged?.Invoke(this, EventArgs.Empty);
        }


        public List<CheckableItem> getAllCheckedItems()
        {
            // Returns null, not an empty list, when DataContext is not an ObservableCollection of
            // CheckableItem.
            var items = base.DataContext as ObservableCollection<CheckableItem>;
            if (items != null)
            {
                return items.Where(item => item.IsChecked).ToList();

            }
            return null;
        }

        private void SetAllItemsChecked(bool chk)
        {
            var items = base.DataContext as ObservableCollection<CheckableItem>;
            if (items != null)
            {
                foreach (CheckableItem item in items) item.IsChecked = chk;
            }
            // This event is raised even when DataContext holds no collection;
            // NotifyParentOnItemChanged is not raised here.
            NotifyParentOnContextMenuClick?.Invoke(this, EventArgs.Empty);
        }

    }
}
