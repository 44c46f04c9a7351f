using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;
using Autodesk.Windows;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// This class is used to implement various task dialogs for the PnP Common Util and Common SCGUI project
    /// </summary>
    public sealed class PnPCommonTaskDialogs
    {
        #region Enumerations

        /// <summary>
        /// The dialog return value indicates the user's choice of button.  Note that not all buttons
        /// are enabled on some dialogs i.e. the DM version upgrade dialog which only allows OK or CANCEL
        /// </summary>
        public enum DialogReturnValue
        {
            eCancel = 0,
            eClose = 1,
            eReplace = 2,
            eReenter = 3

        };

        #endregion

        /// <summary>
        /// The specific Resource Dictionary URI for the UI
        /// </summary>
        public static Uri ResourceDictUri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().FullName
                    + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative);

        private const string PNIDINTEROPERABILITYDUPLICATESIZEMAPPING = "PnPInteropUI.PnIDInteroperabilityDuplicateSizeMapping"; //NOXLATE
        private const string PNIDINTEROPERABILITYINVALIDSIZEMAPPING = "PnPInteropUI.PnIDInteroperabilityInvalidSizeMapping"; //NOXLATE
        private const string PNIDINTERPERABILITYDELETEROW = "PnPInteropUI.PnIDInteroperabilityDeleteRow"; //NOXLATE

        private const int ReplaceButtonId = 1313;
        private const int ReenterButtonId = 1513;
        private const int CancelResult = 2;
        private const int YesResult = 6;
        private const int CloseResult = 8;

        #region Methods

        /// <summary>
        /// A task dialog prompting the user when a size has already been mapped and allowing the user to chose whether to replace or not.
        /// </summary>
        /// <param name="strPnIdSize">The specified pn&id size</param>
        /// <param name="strPnP3dSize">The specified pn3d size</param>
        /// <param name="strSizeUnit">The specified unit</param>
        /// <param name="parentWindow">The parent window</param>
        /// <returns>The chosen option</returns>
        public static DialogReturnValue ShowDuplicateSizeMappingDialog(string strPnIdSize, string strPnP3dSize, string strSizeUnit, Control parentWindow)
        {
            // The dialog layout and its default strings come from the XAML resource dictionary
            // under this key; only the instruction text and buttons are filled in here.
            TaskDialog taskDlg = CreateTaskDialog(PNIDINTEROPERABILITYDUPLICATESIZEMAPPING);
            taskDlg.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_4, strPnIdSize, strPnP3dSize, strSizeUnit);
            // Button ids 1313 and 1513 must stay distinct from each other and from CancelResult,
            // or the result checks below could not tell the choices apart.
            TaskDialogButton taskDlgReplaceButton = new TaskDialogButton(ReplaceButtonId, string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_5, strPnIdSize, strPnP3dSize));
            TaskDialogButton taskDlgCancelButton = new TaskDialogButton(ReenterButtonId, Resources.IDS_TASK_DIALOG_MESSAGE_6);
            taskDlg.Buttons.Add(taskDlgReplaceButton);
            taskDlg.Buttons.Add(taskDlgCancelButton);
            // Re-enter is the default, so pressing Enter keeps the existing mapping instead of
            // replacing it.
            taskDlg.DefaultButton = taskDlgCancelButton.ButtonId;
            int result = taskDlg.Show(parentWindow);

            // Any result not matched below falls back to eCancel.
            DialogReturnValue dialogReturnValue = DialogReturnValue.eCancel;

            if (result == taskDlgReplaceButton.ButtonId)
            {
                dialogReturnValue = DialogReturnValue.eReplace;
            }

            if (result == taskDlgCancelButton.ButtonId)
            {
                dialogReturnValue = DialogReturnValue.eReenter;
            }

            // This check runs last, so dismissing the dialog always yields eClose, whatever was
            // set above.
            if (CancelResult == result)
            {
                dialogReturnValue = DialogReturnValue.eClose;
            }

            return dialogReturnValue;
        }

        /// <summary>
        /// A ok-grayed out dialog prompting the user when the specified size is an invalid pn&id size(an empty string or string defined in the constants list)
        /// </summary>
        /// <param name="parentWindow">The parent window</param>
        /// <returns>The chosen option</returns>
        public static DialogReturnValue ShowInvalidSizeMappingDialog(Control parentWindow)
        {
            TaskDialog taskDlg = CreateTaskDialog(PNIDINTEROPERABILITYINVALIDSIZEMAPPING);

            // The dialog defines no extra buttons, so it can only return eCancel or eClose.
            int result = taskDlg.Show(parentWindow);

            DialogReturnValue dialogReturnValue = DialogReturnValue.eCancel;

            // This branch assigns the default value again; it is kept explicit so the mapping
            // reads clearly next to the close case.
            if (CancelResult == result)
            {
                dialogReturnValue = DialogReturnValue.eCancel;
            }

            if (CloseResult == result)
            {
                dialogReturnValue = DialogReturnValue.eClose;
            }

            return dialogReturnValue;
        }

        /// <summary>
        /// A task dialog prompting the user whether to delete the row with the specified pn&id size.
        /// </summary>
        /// <param name="strPnIDSize">The specified pn&id size</param>
        /// <param name="parentWindow">The parent window</param>
        /// <returns>Whether the user selects yes option</returns>
        public static bool ShowDeleteRowDialog(string strPnIDSize, Control parentWindow)
        {
            TaskDialog taskDlg = CreateTaskDialog(PNIDINTERPERABILITYDELETEROW);
            taskDlg.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_10, strPnIDSize);

            int result = taskDlg.Show(parentWindow);

            // Only YesResult means the row is deleted; closing or cancelling the dialog counts as
            // "no".
            if ((YesResult == result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create a task dialog from the given dictionary string
        /// </summary>
        /// <param name="dictionaryKey">The key to get the specified task dialog resources</param>
        /// <returns>The constructed task dialog</returns>
        private static TaskDialog CreateTaskDialog(string dictionaryKey)
        {
            TaskDialog taskDlg = TaskDialog.CreateFromFile(ResourceDictUri, dictionaryKey, null);
            // Verification-checkbox handling is turned off for every dialog built here.
            taskDlg.EnableVerificationHandler = false;
            // Uses the host application's main window icon, so the dialog matches the application.
            taskDlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
            // Allows Esc and the close button to dismiss the dialog, which produces CancelResult
            // in the methods above.
            taskDlg.AllowDialogCancellation = true;
            return taskDlg;
        }

        #endregion
    }
}
