using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// The small "i" button beside an iso setup page's heading; a click opens its tooltip (the page's information text)
    /// as a popup, a second click closes it.
    /// </summary>
    public class IsometricInfoButton : ToggleButton
    {
        public IsometricInfoButton()
        {
            Content = "i";
            Width = 20;
            Height = 20;
        }

        protected override void OnChecked(System.Windows.RoutedEventArgs e)
        {
            base.OnChecked(e);
            if (ToolTip is ToolTip tip)
            {
                tip.PlacementTarget = this;
                tip.IsOpen = true;
            }
        }

        protected override void OnUnchecked(System.Windows.RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            if (ToolTip is ToolTip tip)
                tip.IsOpen = false;
        }
    }
}
