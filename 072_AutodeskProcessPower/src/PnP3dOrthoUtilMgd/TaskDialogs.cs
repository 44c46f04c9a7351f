/*
 * Shows two warnings about a drawing: one when it cannot be accessed, one when its content cannot
 * be processed. Each dialog is built from a XAML resource dictionary by key, with the drawing name
 * passed in. Any failure to build or show a dialog is swallowed, so the user then sees nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnP3dOrthoUtilMgd
{
    public sealed class TaskDialogs
    {
        /// <summary>
        /// Keys of the dialog definitions inside the TaskDialogs.xaml resource dictionary.
        /// </summary>
        public const String CANNOT_ACCESS_DWG_ERROR_KEY  = "PnP3dOrthoUtilMgd.CannotAccessDwg";
        public const String CANNOT_PROCESS_DWG_ERROR_KEY = "PnP3dOrthoUtilMgd.CannotProcessDwgContent";

        public const String VIEW_CONFIG_NAME = "ViewConfigName";
        /// <summary>
        /// Key under which the drawing name is handed to CreateFromFile.
        /// </summary>
        public const String DWG_NAME = "DrawingName";

        /// <summary>
        /// The assembly's full name followed by ";component/" addresses a resource compiled into
        /// this assembly.
        /// </summary>
        public static Uri ResourceDictUri = new Uri(
            Assembly.GetExecutingAssembly().FullName
            + ";component/Resources/TaskDialogs.xaml"
            , UriKind.Relative);

        /// <summary>
        /// The values match the standard Windows dialog result codes IDOK, IDCANCEL, IDYES and
        /// IDNO.
        /// </summary>
        public enum TaskDialogResult
        {
            OK = 1,
            Cancel = 2,
            Yes = 6,
            No = 7
        }


        public static void ShowOrthoDwgAccessWarningDialog(Control owner, string sDwgName)
        {
            try
            {
                Dictionary<String, String> attMap = new Dictionary<string, string>();
                attMap[DWG_NAME] = sDwgName;

                Autodesk.Windows.TaskDialog edg = Autodesk.Windows.TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_ACCESS_DWG_ERROR_KEY, attMap);
                edg.EnableVerificationHandler = false;
                // The icon is taken from the host application's main window.
                edg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
                edg.Show(owner);
            }
            catch (Exception)
            {
                
            }
        }

        public static void ShowOrthoDwgContentWarningDialog(Control owner, string sDwgName)
        {
            try
            {
                Dictionary<String, String> attMap = new Dictionary<string, string>();
                attMap[DWG_NAME] = sDwgName;

                Autodesk.Windows.TaskDialog tedg = Autodesk.Windows.TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_PROCESS_DWG_ERROR_KEY, attMap);
                tedg.EnableVerificationHandler = false;
                tedg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
                tedg.Show(owner);
            }
            catch (Exception)
            {
                
            }
        }
    }
}
