// Stand-in for the host task dialog's callback (Autodesk.Windows.TaskDialog.Callback, ActiveTaskDialog,
// TaskDialogCallbackArgs, TaskDialogNotification) and its expand control text: the callback is told of the button
// pressed when the dialog closes.
namespace Autodesk.Windows
{
    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public enum TaskDialogNotification
    {
        Created,
        ButtonClicked,
        HyperlinkClicked,
        Destroyed,
    }

    public class TaskDialogCallbackArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public int ButtonId { get; set; }
        public string Hyperlink { get; set; }
    }

    /// <summary>The dialog being shown, as its callback sees it.</summary>
    public class ActiveTaskDialog
    {
        public ActiveTaskDialog(TaskDialog dialog) { Dialog = dialog; }

        public TaskDialog Dialog { get; }
    }

    public partial class TaskDialog
    {
        public TaskDialogCallback Callback { get; set; }
        public object CallbackData { get; set; }
        public string ExpandedControlText { get; set; } = string.Empty;
    }
}
