/*
 * Shows a ValidationException's failures in a dialog. A two-column details list of field name and
 * message fills the form, with a description label above it and an OK button below it.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Lists the fields that failed validation, each with why.
    /// </summary>
    internal class ValidationInfoForm : Form
    {
        public ValidationInfoForm(ValidationException exception)
        {
            Text = Resources.ReportCreator.ValidationForm_Title;
            Width = 500;
            Height = 300;

            ListView list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.Columns.Add(Resources.ReportCreator.NameField, 150);
            list.Columns.Add(Resources.ReportCreator.Details, 300);
            foreach (ValidationExceptionInfo info in exception.ValidationExceptionInfos)
            {
                // The first string becomes the item's text in the name column and the second its
                // subitem in the details column.
                list.Items.Add(new ListViewItem(new[] { info.FieldName, info.Message }));
            }

            Label description = new Label();
            description.Dock = DockStyle.Top;
            description.Text = Resources.ReportCreator.ValidationForm_Description;

            Button ok = new Button();
            ok.Dock = DockStyle.Bottom;
            ok.Text = Resources.ReportCreator.OK;
            // Setting DialogResult on the button closes a modal dialog with OK when it is clicked.
            // AcceptButton also lets Enter press it.
            ok.DialogResult = DialogResult.OK;

            // Docking is laid out from the last-added control back to the first. The button and
            // label therefore take the bottom and top edges first, and the Fill list gets the
            // space left between them.
            Controls.Add(list);
            Controls.Add(description);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
