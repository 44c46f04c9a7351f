using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Attached behaviour of the theme page's settings area: with IsEnableButtonClick set, a click anywhere in a tree item
    /// (also on a button or box inside it) selects that item.
    /// </summary>
    public static class TreeViewItemClickEventBehaviour
    {
        public static readonly DependencyProperty IsEnableButtonClickProperty = DependencyProperty.RegisterAttached(
            "IsEnableButtonClick", typeof(bool), typeof(TreeViewItemClickEventBehaviour), new PropertyMetadata(false, OnIsEnableButtonClickChanged));

        public static bool GetIsEnableButtonClick(DependencyObject obj) => (bool)obj.GetValue(IsEnableButtonClickProperty);

        public static void SetIsEnableButtonClick(DependencyObject obj, bool value) => obj.SetValue(IsEnableButtonClickProperty, value);

        private static void OnIsEnableButtonClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
                return;
            element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            if ((bool)e.NewValue)
                element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject current = e.OriginalSource as DependencyObject;
            while (current != null && !(current is TreeViewItem))
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            if (current is TreeViewItem item)
                item.IsSelected = true;
        }
    }
}
