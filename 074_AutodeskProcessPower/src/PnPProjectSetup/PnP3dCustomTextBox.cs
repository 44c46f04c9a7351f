using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Customized textBox
    /// Add a capability to override isInputKey, anc pass ESC key to parent dialog form
    /// </summary>
    public class Pnp3dCustomTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// Customized Constructor
        /// </summary>
        public Pnp3dCustomTextBox()
        {

        }

        /// <summary>
        /// Override the text input method so that key Escape is not a input character
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Escape is not taken as input, so it reaches ProcessDialogKey below.
            if (keyData == Keys.Escape)
            {
                return false;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Override the method to intercept Escape key and pass it to parent dialog,
        /// When pressed escape, this dialog close.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            //if keydata is escape,close the dialog.
            if (keyData == Keys.Escape && Parent != null)
            {
                // Only a Form that is the direct parent is closed.
                Form dialog = Parent as Form;

                if (dialog != null)
                {
                    dialog.Close();
                }
                // Escape is consumed here even when the parent is not a Form and nothing closes.
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }
    }
}
