using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// Provides hight priority ESC key handler for TextBox control
    /// </summary>
    public class HIGTextBox : TextBox
    {

        public HIGTextBox()
        {
            // PreviewKeyDown tunnels, so Esc is handled here before any ancestor's bubbling
            // KeyDown handler sees it.
            PreviewKeyDown += HIGTextBox_PreviewKeyDown;
        }

        private void HIGTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            KeyHandlingUtils.TextBoxEscHandler(sender, e);
        }

    }
}
