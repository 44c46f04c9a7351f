// Stand-in for the host UI layer's task dialog (Autodesk.Windows.TaskDialog): a dialog defined under a key in a XAML
// resource dictionary, its texts filled from named values (%Name% in the text), shown as a message box.
using System.Windows.Forms;

namespace Autodesk.Windows
{
    public class TaskDialog
    {
        public string WindowTitle { get; set; } = string.Empty;
        public string MainInstruction { get; set; } = string.Empty;
        public string ContentText { get; set; } = string.Empty;
        public bool EnableVerificationHandler { get; set; }
        public System.Drawing.Icon WindowIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }

        /// <summary>The dialog stored under key in the resource dictionary at uri, its texts filled from attributes.</summary>
        public static TaskDialog CreateFromFile(Uri uri, string key, IDictionary<string, string> attributes)
        {
            var dictionary = (System.Windows.ResourceDictionary)System.Windows.Application.LoadComponent(uri);
            if (!(dictionary[key] is TaskDialog source))
                throw new KeyNotFoundException(key);
            string Fill(string text)
            {
                foreach (var pair in attributes ?? new Dictionary<string, string>())
                    text = text.Replace("%" + pair.Key + "%", pair.Value);
                return text;
            }
            return new TaskDialog { WindowTitle = Fill(source.WindowTitle), MainInstruction = Fill(source.MainInstruction), ContentText = Fill(source.ContentText) };
        }

        public DialogResult Show(IWin32Window owner) =>
            MessageBox.Show(owner, MainInstruction + (string.IsNullOrEmpty(ContentText) ? string.Empty : "\n" + ContentText), WindowTitle);

        /// <summary>Shows the dialog with its common buttons; returns the id of the button pressed (as DialogResult numbers it).</summary>
        public int Show(IntPtr owner, ref bool verificationChecked, ref int radioButton)
        {
            MessageBoxButtons buttons = (CommonButtons & TaskDialogCommonButtons.Yes) != 0
                ? ((CommonButtons & TaskDialogCommonButtons.Cancel) != 0 ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo)
                : ((CommonButtons & TaskDialogCommonButtons.Cancel) != 0 ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK);
            return (int)MessageBox.Show(MainInstruction + (string.IsNullOrEmpty(ContentText) ? string.Empty : "\n" + ContentText), WindowTitle, buttons);
        }
    }
}

namespace Autodesk.Windows
{
    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32,
    }
}
