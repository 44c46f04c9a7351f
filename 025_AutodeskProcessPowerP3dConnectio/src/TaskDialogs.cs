/*
 * Shows three Autodesk TaskDialogs for end code operations: a deletion error, a deletion
 * confirmation and a save error. Each dialog is loaded from the assembly's TaskDialogs.xaml by its
 * key constant. Placeholder values are passed in a dictionary keyed by ENDCODE_NAME and
 * JOINT_TYPE_NAME. Every failure is swallowed, so none of the methods throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using Autodesk.AutoCAD.Windows;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TaskDialog = Autodesk.Windows.TaskDialog;
using WinForms = System.Windows.Forms;

/// <summary>
/// TaskDialog Utility class. Displays custom TaskDialogs based on
/// string keys assigned in a ResourceDictionary.
/// </summary>
namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    /// <summary>
    /// Show's integer result is cast to this enum, so Delete is recognized only when the dialog
    /// returns 1001.
    /// </summary>
    public enum TaskDialogResult
    {
        Delete = 1001,
        Cancel = 1002
    }

    internal sealed class TaskDialogs
    {
        /// <summary>
        /// The relative pack-style URI is built from the executing assembly's full name, so it
        /// resolves inside this assembly.
        /// </summary>
        public static Uri ResourceDictUri =
            new Uri(Assembly.GetExecutingAssembly().FullName +
                    ";component/Resource/TaskDialogs.xaml", UriKind.Relative);

        public const string ENDCODE_DELETION_ERROR_KEY = "PipingConnections.EndcodeDeletionError";
        public const string CONFIRM_ENDCODE_DELETION_KEY = "PipingConnections.ConfirmEndcodeDeletion";
        public const string ENDCODE_SAVE_ERROR_KEY = "PipingConnections.EndcodeSaveError";
        public const string ENDCODE_NAME = "EndCodeName";
        public const string JOINT_TYPE_NAME = "JointTypeName";

        public static void ShowEndcodeDeletionErrorDialog(Control owner, string sEndCodeName, string sJointTypeName) 
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict[ENDCODE_NAME] = sEndCodeName;
                dict[JOINT_TYPE_NAME] = sJointTypeName;
                // Both names fill placeholders in the dialog text defined under the error key.
                TaskDialog td = TaskDialog.CreateFromFile(ResourceDictUri, ENDCODE_DELETION_ERROR_KEY, dict); 
                td.EnableVerificationHandler = false;
                td.WindowIcon = Application.MainWindow.GetIcon();
                td.Show(owner);
            }
            catch (Exception)
            { }
        }

        public static TaskDialogResult ShowConfirmEndcodeDeletionDialog(Control owner, string sEndCodeName)
        {
            // If loading or showing the dialog throws, Cancel is returned, so a failure never
            // confirms a deletion.
            TaskDialogResult tdr = TaskDialogResult.Cancel;
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict[ENDCODE_NAME] = sEndCodeName;
                TaskDialog td = TaskDialog.CreateFromFile(ResourceDictUri, CONFIRM_ENDCODE_DELETION_KEY, dict); 
                td.EnableVerificationHandler = false;
                td.WindowIcon = Application.MainWindow.GetIcon();
                tdr = (TaskDialogResult) td.Show(owner);
            }
            catch (Exception)
            { }
            return tdr; 
        }

        public static void ShowEndcodeSaveErrorDialog(Control owner)
        {
            try
            {
                // No placeholder values are passed, so the dialog's text is used as defined.
                TaskDialog td = TaskDialog.CreateFromFile(ResourceDictUri, ENDCODE_SAVE_ERROR_KEY, null); 
                td.EnableVerificationHandler = false;
                td.WindowIcon = Application.MainWindow.GetIcon();
                td.Show(owner);
            }
            catch (Exception)
            { }
        }

    }

}
