/*
 * Shows a warning task dialog from a XAML resource in this assembly, filling its placeholders from
 * a dictionary and parenting it to the AutoCAD main window.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class TaskDialogs
    {
        /// <summary>
        /// A relative component URI built from the assembly's full name, so it resolves to
        /// TaskDialogs.xaml inside this same assembly.
        /// </summary>
        public static Uri ResourceDictUri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/TaskDialogs.xaml", UriKind.Relative);
        public static void ShowMessageWarningOK(string sMainInstruction, string sWindowTitle)
        {
            // Any exception while loading or showing the dialog is swallowed, so the caller
            // carries on and no message appears.
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("MainInstruction", sMainInstruction);
                dict.Add("WindowTitle", sWindowTitle);

                TaskDialog task = TaskDialog.CreateFromFile(ResourceDictUri, "PpDwgValidation.ShowMessageWarningOK", dict);
                task.EnableVerificationHandler = false;
                task.WindowIcon = Application.MainWindow.GetIcon();
                task.Show(Application.MainWindow.Handle);
            }
            catch (Exception)
            {
            }
        }
    }
}
