/*
 * Provides static helpers for the plant project UI: getting a project file lock with a retry
 * prompt, showing task dialogs about drawings and files, running two modal WinForms dialogs, and
 * converting WPF colors to GDI colors. Each task dialog is loaded by its id from one XAML resource
 * in this assembly, given the main window's icon, and shown over either the main window handle or
 * a handle the caller passes in. Some dialogs also receive key/value pairs that fill in their
 * text. For locking, the public overload finds the project's lock file path, and the private
 * overload loops, asking the user each time, until a lock is held or the user cancels. Callers own
 * the FileLock they get back.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;


namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class PnPCommonUtilClass
    {
        /// <summary>
        /// Try getting FileLock for project. If failing, show a dialog which says the project is being
        /// used by another person. Let user decide whether is try again or give up.
        /// </summary>
        public static Autodesk.ProcessPower.Common.FileLock TryGetProjectLockWithRetry(IntPtr handle, Autodesk.ProcessPower.ProjectManager.PlantProject project)
        {
            // Both arguments are checked before the lock path is looked up, so a zero window
            // handle fails the same way a null project does, with ArgumentNullException.
            if (handle == IntPtr.Zero)
            {
                throw new ArgumentNullException();
            }
                
            if (project == null)
            {
                throw new ArgumentNullException();
            }

            string strFileLockPath = Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.GetProjectLockPath(project);

            if (!string.IsNullOrEmpty(strFileLockPath))
            {
                // Hands off to the path-based loop. When the project gives no lock path, null
                // comes back, which is the same value a user cancel returns.
                return TryGetProjectLockWithRetry(handle, strFileLockPath);
            }

            return null;
        }

        /// <summary>
        /// Each pass creates a FileLock on the path. If the lock is not held, the user is asked
        /// again. Any dialog result other than Cancel, including Retry, leads to another attempt.
        /// </summary>
        private static Autodesk.ProcessPower.Common.FileLock TryGetProjectLockWithRetry(IntPtr handle, string lockFilePath)
        {
            Autodesk.ProcessPower.Common.FileLock projectLock = null;
            bool multuserRetrySuccessMessageIsChecked = false;
            // Keep trying until FileLock returns validate one or user dismisses the dialog with "cancel" option.
            do
            {                   
                //Request a lock around the project by creating file_lock_path
                projectLock = new Autodesk.ProcessPower.Common.FileLock(lockFilePath, false);
                // A lock object that failed to lock is disposed and set to null. The loop
                // condition then sees null, and the next pass creates a fresh lock.
                if (!projectLock.Locked)
                {
                    projectLock.Dispose();
                    projectLock = null;                    
                
                    //Ask the user if he/she wants to try again
                    TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                        System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.CannotUpdateProj");

                    // Avoid verification handler as it requires Structed Property Data
                    // db involvement, which runs too slow and blocks modal dialog.
                    td.EnableVerificationHandler = false;
                    // Gives the dialog the application's main window icon. The dialog itself is
                    // parented to the handle the caller passed in.
                    td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
                    int nRetCode = td.Show(handle);                   

                    //If user selected 'cancel'
                    if ((int)AcTaskDialogCommonButtonResult.Cancel == nRetCode)
                    {
                        return null;
                    }

                    // Only a Retry answer sets the success flag. The flag stays set through later
                    // failed attempts, so a lock won after any Retry shows the message once.
                    if ((int)AcTaskDialogCommonButtonResult.Retry == nRetCode)
                    {
                        //need to show message after locked by this retry
                        multuserRetrySuccessMessageIsChecked = true;
                    }
                }
            }
            while (projectLock == null);

            // pop open message after locked
            if (multuserRetrySuccessMessageIsChecked && projectLock != null)
            {
                // Shown at most once, after the loop has ended with a lock held.
                System.Windows.Forms.MessageBox.Show(Properties.Resources.IDS_MULTIUSER_MESSAGE_RETRYSUCCEED,
                    Properties.Resources.IDS_MULTIUSER_TITLE_RETRYSUCCEED, System.Windows.Forms.MessageBoxButtons.OK);
            }

            // Never null here, because the loop either ends with a held lock or returns null on
            // Cancel.
            return projectLock;
        }

        public static void acppDwgNotInCurrProjTaskDialog()
        {

            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.DrawingNotPartOfCurrProj");
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            td.Show(Application.MainWindow.Handle);
        }

        /// <summary>
        /// Returns the raw button code from Show without mapping it, so the caller decides what
        /// each button means.
        /// </summary>
        public static int acppSaveDwgToContTaskDialog()
        {
            
            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.SaveDrawingToContinue");
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            return td.Show(Application.MainWindow.Handle);
        }

        public static void acppProjectFileOpenTaskDialog(string projName, string filePath)
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            // The keys name placeholders in the XAML dialog definition. Both arguments must be
            // non-null, because ToString is called on them.
            keyValuePairs.Add("ProjectFilePath", filePath.ToString());
            keyValuePairs.Add("ProjectName", projName.ToString());
        
            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.OverwriteExistingProjectDrawing", keyValuePairs);
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            td.Show(Application.MainWindow.Handle);
        }

        public static int acppFileExistsTaskDialog(string filePath)
        {
            //The io_filename already exists.
            Dictionary<string,string> keyValuePairs = new Dictionary<string,string>();
            // The "filePath" key fills the path into the overwrite prompt. The button code is
            // returned to the caller unchanged.
            keyValuePairs.Add("filePath", filePath.ToString());
            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.OverwriteExistingFile", keyValuePairs);
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            return td.Show(Application.MainWindow.Handle);
        }

        public static void acppFileOpenTaskDialog(string filePath)
        {
            //The io_filename already exists but it is currently open.
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            keyValuePairs.Add("filePath", filePath.ToString());
            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.ExistingFileOpen", keyValuePairs);
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            td.Show(Application.MainWindow.Handle);
        }


        /// <summary>
        /// A path that does not exist returns false without consulting the project utilities.
        /// Otherwise the result is whatever IsDrawingReadOnly reports, and the document it outputs
        /// is discarded.
        /// </summary>
        public static bool acppIsFileReadOnly(string sFileName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document trustedDoc;
            bool bResult = false;
            if (System.IO.File.Exists(sFileName))
            {
                bResult = PnPProjectUtils.IsDrawingReadOnly(sFileName, out trustedDoc);
            }
            return bResult;
        }

        public static void acppDwgInCurrProjOtherParts()
        {
            //This is PnP drawing, it is not supported by this project.
            TaskDialog td = TaskDialog.CreateFromFile(new Uri(
                System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPCommonUtilTaskDialog.xaml", UriKind.Relative), "PnPCommonUtil.DrawingInPrjButInUnsupportedParts");
            td.WindowIcon = WindowExtension.GetIcon(Application.MainWindow);
            td.Show(Application.MainWindow.Handle);
        }

        public static string acppSelectClassDefinitionDialog(string defaultClassDefintion)
        {
            string strNewClassDef = "";
            SelectClassDefDlg dlg = new SelectClassDefDlg(defaultClassDefintion);
            System.Windows.Forms.DialogResult result = AcAp.ShowModalDialog(dlg);
            // Only an OK result takes the dialog's class definition. Any other result leaves the
            // empty string, which callers receive as "no choice".
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                strNewClassDef = dlg.ClassDefintion;
            }
            // The dialog is closed and disposed on every path, so its properties have to be read
            // before this point.
            dlg.Close();
            dlg.Dispose();
            return strNewClassDef;
        }

        public static bool acppSymbolSettingWarningDialog(StringCollection strCol)
        {
            bool bResult = false;
            SymbolSettingErrorMessageDlg dlg = new SymbolSettingErrorMessageDlg(strCol);
            System.Windows.Forms.DialogResult result = AcAp.ShowModalDialog(dlg);
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                // On OK, the answer is the dialog's bContinueAdd flag. Any other dialog result
                // returns false.
                bResult = dlg.bContinueAdd;
            }
            dlg.Close();
            dlg.Dispose();
            return bResult;
        }

        public static Color FromMediaColor(System.Windows.Media.Color color)
        {
            // Copies the alpha, red, green and blue bytes one for one. For example, a WPF color
            // with A=255, R=0, G=128, B=255 becomes a GDI color with the same four values.
            // ThemedStyle uses this to turn palette theme colors into WinForms colors.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
