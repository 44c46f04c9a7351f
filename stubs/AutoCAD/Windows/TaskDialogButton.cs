// Stand-in for the host UI layer's task dialog icon and custom button (Autodesk.Windows.TaskDialogIcon,
// Autodesk.Windows.TaskDialogButton): the icon a dialog shows and a button of the caller's own with its id.
namespace Autodesk.Windows
{
    public enum TaskDialogIcon
    {
        None,
        Warning,
        Error,
        Information,
        Shield,
    }

    public class TaskDialogButton
    {
        public TaskDialogButton() { }

        public TaskDialogButton(int id, string text) { ButtonId = id; ButtonText = text; }

        public int ButtonId { get; set; }
        public string ButtonText { get; set; } = string.Empty;
    }
}
