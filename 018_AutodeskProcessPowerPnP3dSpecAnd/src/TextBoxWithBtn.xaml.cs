/*
 * User control showing a text box with an embedded button. Clicking the button raises the bubbling
 * Clicked routed event, with the control's PropertyDisplaySetting DataContext as the event source,
 * so an ancestor handler can tell which property row was clicked. Nothing is raised if the
 * DataContext is anything else.
 */
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
	public partial class TextBoxWithBtn : UserControl
	{
        //
        // Summary:
        //     Identifies the Clicked routed event.
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Clicked", 
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBoxWithBtn));

        public TextBoxWithBtn()
		{
            InitializeComponent();
		}

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            PropertyDisplaySetting setting = DataContext as PropertyDisplaySetting;
            if(setting != null)
            {
                RaiseEvent(new RoutedEventArgs(TextBoxWithBtn.ClickedEvent, setting));
            }
        }
    }
}
