/*
 * Shows the spec-update-available task dialog and turns its button result into
 * SpecCheckUpdateAvailableDlgResult. The dialog's content comes from a XAML resource dictionary in
 * this assembly, looked up by key. No replacement strings are passed, verification handling is
 * off, and the AutoCAD main window serves as both icon source and owner.
 */
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Autodesk.ProcessPower.PnIDSpecUI
{
    /// <summary>
    /// Values are compared with the integer the task dialog returns; any other result maps to
    /// eCancel.
    /// </summary>
    public enum SpecCheckUpdateAvailableDlgResult
    {
        eApplyUpdate = 1001,
        eNotApplyUpdate = 1002,
        eCancel = 0
    }
}

namespace Autodesk.ProcessPower.PnIDSpecUI
{
    public class SpecCheckUpdateAvailableDlg
    {
        private static readonly string SPECUPDATEAVAILABLE_KEY = "PnIDSpecUI.SpecUpdateAvailable";
        /// <summary>
        /// A relative URI built from the assembly's full name, pointing at the resource dictionary
        /// compiled into this assembly.
        /// </summary>
        private static readonly Uri ResourceDictUri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPSpecUITaskDialog.xaml", UriKind.Relative);

        public static SpecCheckUpdateAvailableDlgResult Show()
        {
            Dictionary<string, string> replacementStrings = new Dictionary<string, string>();
         
            TaskDialog pnidTaskDlg = TaskDialog.CreateFromFile(ResourceDictUri, SPECUPDATEAVAILABLE_KEY, replacementStrings);
            pnidTaskDlg.EnableVerificationHandler = false;

            pnidTaskDlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
            int linkIndex = 0;
            bool bVerificationChecked = false;
            int taskDlgResult = pnidTaskDlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, ref bVerificationChecked, ref linkIndex);
            // A result not defined in the enum, say 1003, becomes eCancel rather than an undefined
            // enum value.
            if (Enum.IsDefined(typeof(SpecCheckUpdateAvailableDlgResult), taskDlgResult))
            {
                return (SpecCheckUpdateAvailableDlgResult)taskDlgResult;
            }
            else
                return SpecCheckUpdateAvailableDlgResult.eCancel;
        }
    }
}
