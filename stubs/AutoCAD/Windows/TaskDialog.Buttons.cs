// Stand-in for the host UI layer's task dialog (Autodesk.Windows.TaskDialog), the members of its default button and
// cancellation, and its showing over a control (the number of the button pressed).
using System.Windows.Forms;

namespace Autodesk.Windows
{
    public partial class TaskDialog
    {
        /// <summary>The id of the button Enter presses.</summary>
        public int DefaultButton { get; set; }

        /// <summary>Whether Esc and the close button dismiss the dialog.</summary>
        public bool AllowDialogCancellation { get; set; }

        public int Show(Control owner) => (int)Show((IWin32Window)owner);
    }
}
