using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// Provides hight priority ESC key handler for ComboBox control
    /// </summary>
    public class HIGComboBox : ComboBox
    {

        public HIGComboBox()
        {
            // PreviewKeyDown tunnels, so Esc is handled here before any ancestor's bubbling
            // KeyDown handler sees it.
            PreviewKeyDown += HIGComboBox_PreviewKeyDown;
        }

        private void HIGComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            KeyHandlingUtils.ComboBoxEscHandler(sender, e);
        }
    }
}
