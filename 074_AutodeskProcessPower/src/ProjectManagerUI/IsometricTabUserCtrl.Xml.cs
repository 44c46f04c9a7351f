using System.Diagnostics;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class IsometricTabUserCtrl
    {
        /// <summary>
        /// Opens the current iso style's configuration file in the iso configuration editor; when the editor changed the
        /// file, the style is read again and the pages are rebuilt from it.
        /// </summary>
        private void XML_Button_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectSetup.PnP3dUtils.EnableXMLEditor(Process.GetCurrentProcess().MainWindowHandle))
                InitializeDataContent();
        }
    }
}
