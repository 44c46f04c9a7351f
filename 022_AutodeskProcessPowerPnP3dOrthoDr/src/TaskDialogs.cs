using System;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;

#if (NanoCAD) || (BRX_APP)
using Teigha.DatabaseServices;
using AcDbErrorStatus = Teigha.DatabaseServices.ErrorStatus;
#else
using Autodesk.AutoCAD.DatabaseServices;
#endif
using System.Collections.Generic;

using PnP3dOrthoUtilMgd;


namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// The names of the different dialog resource entries (found in the TaskDialogs.xaml resource file)
    /// </summary>
    public sealed class TaskDialogs
	{
		#region Constants
        public const string DELETE_VIEW_CONFIGMSG_KEY       = "PnP3dOrthoDrawingsUI.DeleteViewConfigMsg";
        public const string CANNOT_GENERATE_ORTHOVIEW_KEY   = "PnP3dOrthoDrawingsUI.CannotGenerateOrthoView";
        public const string CANNOT_ACCESS_DWG_ERROR_KEY     = "PnP3dOrthoDrawingsUI.CannotAccessDwg";
        public const string CANNOT_PROCESS_DWG_ERROR_KEY    = "PnP3dOrthoDrawingsUI.CannotProcessDwgContent";
        public const string CANNOT_LOCATE_3DDWG_ERROR_KEY   = "PnP3dOrthoDrawingsUI.CannotLocate3dModel";
        public const string MISSING_REFERENCED_MODELS_ERROR_KEY = "PnP3dOrthoDrawingsUI.MissingReferencedModels";
        public const string MISSING_REFERENCED_COMPONENT_ERROR_KEY = "PnP3dOrthoDrawingsUI.MissingReferencedComponent";
        public const string ADJ_VIEW_MISSING_REFERENCED_MODELS_KEY = "PnP3dOrthoDrawingsUI.AdjViewMissingReferencedModels";
        public const string VIEW_UPTODATE_KEY = "PnP3dOrthoDrawingsUI.ViewUpToDate";
        public const string VIEW_CONFIG_NAME = "ViewConfigName";
        public const string DWG_NAME = "DrawingName";
        public const string MISSING_MODELS = "MissingModels";
        public const string ORTHO_VIEW_NAME = "OrthoViewName";  
        public const string CONTINUE_MESSAGE = "ContinueMessage";
        public const string CANCEL_MESSAGE = "CancelMessage"; 
        private const string DwgName = "DwgName";
        public const string CHANGESNOTSAVED_KEY = "PnP3dOrthoDrawingsUI.ChangesNotSaved";

        #endregion

        #region Enums
        public enum TaskDialogResult : int
        {
            OK = 1,
            Cancel = 2,
            Yes = 6,
            No = 7,
            First = 1001,
            Second = 1002,
            Third = 1003,
            Fourth = 1004,
        }
        #endregion

        #region USER MESSAGE AND DIALOG METHODS

        #region ShowDeleteViewConfigMsg
        public static TaskDialogResult DeleteViewConfigMsg(System.Windows.Forms.Control owner, string name)
        {
            TaskDialogResult res = TaskDialogResult.No;
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems[VIEW_CONFIG_NAME] = name;

                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, DELETE_VIEW_CONFIGMSG_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                res = ShowDialog(owner, dlg);
            }
            catch (SystemException)
            {
            }
            return res;
        }
        #endregion

        #region ShowOrthoViewGenerationFailedWarningDialog
        public static void ShowOrthoViewGenerationFailedWarningDialog(IntPtr owner)
        {
            try
            {
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_GENERATE_ORTHOVIEW_KEY, null);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                if (owner != IntPtr.Zero)
                {
                    dlg.Show(owner);
                }
                else
                {
                    dlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ShowOrthoDwgAccessWarningDialog
        public static void ShowOrthoDwgAccessWarningDialog(System.Windows.Forms.Control owner, string sDwgName)
        {
            try
            {
                Dictionary<string,string> substitutionItems = new Dictionary<string,string>();
                substitutionItems[DWG_NAME] = sDwgName;

                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_ACCESS_DWG_ERROR_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                ShowDialog(owner, dlg);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ShowOrthoDwgContentWarningDialog
        public static void ShowOrthoDwgContentWarningDialog(System.Windows.Forms.Control owner, string sDwgName)
        {
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems[DWG_NAME] = sDwgName;

                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_PROCESS_DWG_ERROR_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                ShowDialog(owner, dlg);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ShowLocate3dModelWarningDialog
        public static void ShowLocate3dModelWarningDialog(System.Windows.Forms.Control owner)
        {
            try
            {
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, CANNOT_LOCATE_3DDWG_ERROR_KEY, null);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                ShowDialog(owner, dlg);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Missing 3D Model warning dialogs
        #region ShowMissing3DModelsDialog
        public static TaskDialogResult ShowMissing3DModelsDialog(IntPtr owner, string viewName, string missingFiles, string continueMsg, string cancelMsg)
        {
            TaskDialogResult res = TaskDialogResult.First;
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems[MISSING_MODELS] = missingFiles;
                substitutionItems[ORTHO_VIEW_NAME] = viewName;
                substitutionItems[CONTINUE_MESSAGE] = continueMsg;
                substitutionItems[CANCEL_MESSAGE] = cancelMsg;

                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, MISSING_REFERENCED_MODELS_ERROR_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                if (owner != IntPtr.Zero)
                {
                    res = (TaskDialogResult)dlg.Show(owner);
                }
                else
                {
                    res = (TaskDialogResult)dlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                }
            }
            catch (Exception)
            {
                res = TaskDialogResult.Cancel;
            }
            return res;
        }
        #endregion

        #region ShowMissing3DComponentDialog
        public static void ShowMissing3DComponentDialog(System.Windows.Forms.Control owner)
        {
            try
            {
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, MISSING_REFERENCED_COMPONENT_ERROR_KEY, null);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                ShowDialog(owner, dlg);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion

        #region ShowChangesNotSavedDialog
        public static TaskDialogResult ShowChangesNotSavedDialog(System.Windows.Forms.Control owner, string dwgName)
        {
            TaskDialogResult res = TaskDialogResult.No;
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems[DwgName] = dwgName;
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, CHANGESNOTSAVED_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                res = ShowDialog(owner, dlg);
            }
            catch (Exception)
            {
            }
            return res;
        }
        #endregion 

        #region ShowViewUpToDateDialog
        public static TaskDialogResult ShowViewUpToDateDialog(System.IntPtr owner, string viewName)
        {
            TaskDialogResult res = TaskDialogResult.Cancel;
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems[ORTHO_VIEW_NAME] = viewName;
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, VIEW_UPTODATE_KEY, substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                res = (TaskDialogResult)dlg.Show(owner);
            }
            catch (Exception)
            {
            }
            return res;
        }
        #endregion 

        public static TaskDialogResult ShowProxyNoticeDialog (IntPtr owner, string apps, int qty) {
            TaskDialogResult res = TaskDialogResult.Cancel;
            try
            {
                Dictionary<string, string> substitutionItems = new Dictionary<string, string>();
                substitutionItems["Applications"] = apps;
                substitutionItems["Qty"] = qty.ToString();
                TaskDialog dlg = TaskDialog.CreateFromFile(ResourceDictUri, "PnP3dOrthoDrawingsUI.OrthoProxyNotice", substitutionItems);
                dlg.EnableVerificationHandler = false;
                dlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
                res = (TaskDialogResult)dlg.Show(owner);
            }
            catch (Exception)
            {
            }
            return res;
        }

        #endregion

        #region Private/Protected Methods
        private static TaskDialogResult ShowDialog(System.Windows.Forms.Control owner, TaskDialog dlg)
        {
            if (owner != null)
            {
                return (TaskDialogResult)dlg.Show(owner);
            }
            else
            {
                return (TaskDialogResult)dlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            }
        }
        #endregion

        public static Uri ResourceDictUri = new Uri(Assembly.GetExecutingAssembly().FullName.ToString() + ";component/Resources/TaskDialogs.xaml", UriKind.Relative);
    }
}
