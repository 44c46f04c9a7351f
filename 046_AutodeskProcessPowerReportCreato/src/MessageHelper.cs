using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Shows the report creator's messages, titled with the product's name. Errors that carry an
    /// exception show it in the exception form, with its trace behind Details.
    /// </summary>
    internal static class MessageHelper
    {
        internal static void ShowError(Exception exception)
        {
            using (ExceptionMessageForm form = new ExceptionMessageForm(ReportCreatorConstants.ProductTitle, exception))
            {
                form.ShowDialog();
            }
        }

        internal static void ShowError(string message, Exception exception)
        {
            using (ExceptionMessageForm form = new ExceptionMessageForm(ReportCreatorConstants.ProductTitle, message, exception))
            {
                form.ShowDialog();
            }
        }

        internal static void ShowError(string message)
        {
            MessageBox.Show(message, ReportCreatorConstants.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal static void ShowWarning(string message)
        {
            MessageBox.Show(message, ReportCreatorConstants.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        internal static DialogResult ShowYNQuestion(string message)
        {
            return MessageBox.Show(message, ReportCreatorConstants.ProductTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
