using System;
using System.Reflection;
using System.Windows.Forms;
using TaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's task dialogs: each is defined under its key in this assembly's Resources/TaskDialogs.xaml and
    /// shown owned by the calling window. Partial: each page's dialogs may stand in a file of their own.
    /// </summary>
    public static partial class TaskDialogs
    {
        /// <summary>The buttons' results: the standard ones carry the Win32 dialog result numbers, the dialogs' own buttons
        /// the ids they have in TaskDialogs.xaml.</summary>
        public enum TaskDialogResult
        {
            OK = 1,
            Cancel = 2,
            Yes = 6,
            No = 7,
            First = 1001,
            Second = 1002,
            OkButton = 1003,
            HigUpdateLayerAndColorButtonID = 1004,
            HigKeepCurrentSettingsButtonID = 1005
        }

        public enum YesOrNoChoice
        {
            Yes,
            No
        }

        public enum DialogButton
        {
            OK,
            Cancel
        }

        public static Uri ResourceDictUri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/TaskDialogs.xaml", UriKind.Relative);

        /// <summary>
        /// Tells that the value entered is not valid; afterwards the owner (a control) gets the focus back unless
        /// shouldSetFocus is false.
        /// </summary>
        public static void ShowInvalidEntry(IWin32Window owner = null, bool shouldSetFocus = true)
        {
            TaskDialog dialog = TaskDialog.CreateFromFile(ResourceDictUri, "PnPProjectManagerUI.InvalidEntry");
            dialog.Show(owner);
            if (shouldSetFocus && owner is Control control)
                control.Focus();
        }

        /// <summary>
        /// Asks whether the changed iso style is saved before its configuration opens in the XML editor: OK saves and
        /// goes on, Cancel leaves the editor closed.
        /// </summary>
        public static TaskDialogResult ShowIsoStyleEditor(IntPtr owner)
        {
            TaskDialog dialog = TaskDialog.CreateFromFile(ResourceDictUri, "PnPProjectManagerUI.SaveIsoStyleBeforeEditor");
            return dialog.Show(owner) == (int)TaskDialogResult.OK ? TaskDialogResult.OK : TaskDialogResult.Cancel;
        }
    }
}
