/*
 * Shows a read-only, scrollable help text about the variables an export path may use, with an OK
 * button that closes the dialog.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Describes the variables an export file path may use.
    /// </summary>
    internal class VariablesInfoForm : Form
    {
        public VariablesInfoForm()
        {
            Text = Resources.ReportCreator.VariablesInfoForm_Title;
            Width = 500;
            Height = 400;

            TextBox text = new TextBox();
            text.Dock = DockStyle.Fill;
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Vertical;
            // A Windows TextBox needs CRLF to break lines, so "\r\n\r\n" leaves one blank line
            // between each of the three resource texts.
            text.Text = string.Join("\r\n\r\n", Resources.ReportCreator.VariablesInfoForm_HelpIntr,
                Resources.ReportCreator.VariablesInfoForm_VarsDescription, Resources.ReportCreator.VariablesInfoForm_Help);

            Button ok = new Button();
            ok.Dock = DockStyle.Bottom;
            ok.Text = Resources.ReportCreator.OK;
            ok.DialogResult = DialogResult.OK;

            // The Fill text box is added before the Bottom button, so the button is docked first
            // and the text takes the remaining height.
            Controls.Add(text);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
