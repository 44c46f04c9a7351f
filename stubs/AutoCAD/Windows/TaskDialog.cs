// Stand-in for the host UI layer's task dialog (Autodesk.Windows.TaskDialog): a dialog defined under a key in a XAML
// resource dictionary, its texts filled from named values (%Name% in the text), shown as a plain WinForms dialog.
// The dictionary is read as XML from the assembly's resources (a XAML file built as a Resource), so no WPF is needed.
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        public string WindowTitle { get; set; } = string.Empty;
        public string MainInstruction { get; set; } = string.Empty;
        public string ContentText { get; set; } = string.Empty;
        public bool EnableVerificationHandler { get; set; }
        public System.Drawing.Icon WindowIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        /// <summary>Buttons of the caller's own, shown before the common ones; pressing one returns its ButtonId.</summary>
        public List<TaskDialogButton> Buttons { get; } = new List<TaskDialogButton>();

        /// <summary>The dialog stored under key in the resource dictionary at uri, its texts filled from attributes.</summary>
        public static TaskDialog CreateFromFile(Uri uri, string key, IDictionary<string, string> attributes)
        {
            // uri: "<assembly full name>;component/<path>", the path kept lower case in <assembly>.g.resources.
            string[] parts = uri.OriginalString.Split(new[] { ";component/" }, 2, StringSplitOptions.None);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == parts[0]) ?? Assembly.Load(parts[0]);
            XElement source;
            using (Stream resources = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources") ?? throw new FileNotFoundException(uri.OriginalString))
            using (var set = new ResourceSet(resources))
            using (Stream xaml = set.GetObject(parts[1].ToLowerInvariant()) as Stream ?? throw new FileNotFoundException(uri.OriginalString))
                source = XDocument.Load(xaml).Root.Elements().FirstOrDefault(e => (string)e.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")) == key)
                    ?? throw new KeyNotFoundException(key);
            string Fill(string name)
            {
                string text = (string)source.Attribute(name) ?? string.Empty;
                foreach (var pair in attributes ?? new Dictionary<string, string>())
                    text = text.Replace("%" + pair.Key + "%", pair.Value);
                return text;
            }
            var dialog = new TaskDialog { WindowTitle = Fill("WindowTitle"), MainInstruction = Fill("MainInstruction"), ContentText = Fill("ContentText") };
            // The dialog's own buttons (<TaskDialog.Buttons><TaskDialogButton ButtonId=".." ButtonText=".."/>).
            foreach (XElement button in source.Descendants().Where(e => e.Name.LocalName == "TaskDialogButton"))
                dialog.Buttons.Add(new TaskDialogButton { ButtonId = (int)button.Attribute("ButtonId"), ButtonText = (string)button.Attribute("ButtonText") ?? string.Empty });
            return dialog;
        }

        public static TaskDialog CreateFromFile(Uri uri, string key) => CreateFromFile(uri, key, null);

        public DialogResult Show(IWin32Window owner) => ShowDialog(owner, TaskDialogCommonButtons.Ok);

        /// <summary>Shows the dialog with its common buttons; returns the id of the button pressed (as DialogResult numbers it).</summary>
        public int Show(IntPtr owner, ref bool verificationChecked, ref int radioButton) => (int)ShowDialog(null, CommonButtons);

        public int Show(IntPtr owner) => (int)ShowDialog(null, CommonButtons);

        private DialogResult ShowDialog(IWin32Window owner, TaskDialogCommonButtons buttons)
        {
            using (var form = new Form { Text = WindowTitle, FormBorderStyle = FormBorderStyle.FixedDialog, AutoSize = true, StartPosition = FormStartPosition.CenterScreen })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                // A custom id is no DialogResult a form accepts: the button closes the form and its id is returned.
                DialogResult? pressed = null;
                foreach (TaskDialogButton custom in Buttons)
                {
                    var button = new Button { Text = custom.ButtonText, AutoSize = true };
                    int id = custom.ButtonId;
                    button.Click += (sender, e) => { pressed = (DialogResult)id; form.Close(); };
                    panel.Controls.Add(button);
                }
                foreach (var pair in new[] { (TaskDialogCommonButtons.Cancel, DialogResult.Cancel), (TaskDialogCommonButtons.No, DialogResult.No),
                    (TaskDialogCommonButtons.Yes, DialogResult.Yes), (TaskDialogCommonButtons.Ok, DialogResult.OK) })
                    if ((buttons & pair.Item1) != 0 || (buttons == TaskDialogCommonButtons.None && pair.Item2 == DialogResult.OK))
                        panel.Controls.Add(new Button { Text = pair.Item1.ToString(), DialogResult = pair.Item2 });
                form.Controls.Add(new Label { Text = MainInstruction + (string.IsNullOrEmpty(ContentText) ? string.Empty : "\n" + ContentText), Dock = DockStyle.Fill, AutoSize = true, MaximumSize = new System.Drawing.Size(480, 0) });
                form.Controls.Add(panel);
                form.CancelButton = panel.Controls.Cast<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.Cancel);
                DialogResult result = form.ShowDialog(owner);
                DialogResult answer = pressed ?? result;
                Callback?.Invoke(new ActiveTaskDialog(this), new TaskDialogCallbackArgs { Notification = TaskDialogNotification.ButtonClicked, ButtonId = (int)answer }, CallbackData);
                return answer;
            }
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
