using System.Windows;
using System.Windows.Controls;

namespace PnPCommonUI
{
    /// <summary>
    /// A borderless window showing one tooltip text; the caller places it (Left/Top, centred by its Width/Height) and
    /// shows it with ShowWindow without taking the focus.
    /// </summary>
    public class TooltipWindow : Window
    {
        public TooltipWindow(string text)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = text, Margin = new Thickness(6, 3, 6, 3) };
        }

        public void ShowWindow()
        {
            Show();
        }
    }
}
