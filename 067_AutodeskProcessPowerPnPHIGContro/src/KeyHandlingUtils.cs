using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// Contains helper methods for higPriority key preview handling 
    /// </summary>
    internal class KeyHandlingUtils
    {
        /// <summary>
        /// Provides higher priority Esc key handler for TextBox keydown event.        
        /// In the default WPF behavior, the event handler is in focused text box child and that Esc event bubbles up until reaches grid's handler.
        /// So, we need to handle the event from the shell with higher priority to avoid model context switch.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void TextBoxEscHandler(object sender, KeyEventArgs e)
        {
            // Senders that are not a TextBox are ignored.
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            if (e.Key == Key.Escape)
            {
                try
                {
                    // Clears the logical focus in the scope as well as keyboard focus, so the
                    // scope does not hand focus back to the box. e.Handled stays false, so Esc
                    // still reaches later handlers.
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
                    Keyboard.ClearFocus();
                }
                catch { }
            }
        }

        /// <summary>
        /// Provides higher priority Esc key handler for ComboBox keydown event.        
        /// In the default WPF behavior, the event handler is in focused text box child and that Esc event bubbles up until reaches grid's handler.
        /// So, we need to handle the event from the shell with higher priority to avoid model context switch.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void ComboBoxEscHandler(object sender, KeyEventArgs e)
        {
            // Senders that are not a ComboBox, and keys other than Esc, are ignored.
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }
            if (e.Key != Key.Escape)
            {
                return;
            }
            try
            {
                //close combo drop if it's open
                if (comboBox.IsDropDownOpen)
                {
                    // The first Esc only closes the drop-down and keeps focus on the combo box. A
                    // second Esc clears focus.
                    comboBox.IsDropDownOpen = false;
                    comboBox.Focus();
                }
                else
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(comboBox), null);
                    Keyboard.ClearFocus();
                }
                // Unlike the text box handler, this one marks Esc handled, so ancestor Esc
                // handlers do not run.
                e.Handled = true;
            }
            catch { }
        }

    }
}
