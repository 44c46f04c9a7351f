/*
 * Shows a task dialog for an unsupported command and returns the button the user chose as a
 * WinForms DialogResult. The dialog is loaded from a XAML resource in this assembly and has OK and
 * Cancel buttons. Its content text comes from static state read on each call, so set ContentText
 * before calling Show.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnPUtilMgd
{
    class UnSupportedCommandDlg
    {
        private static readonly string UNSUPPORTED_KEY = "PnPUtilMgd.UnsupportedCommand";
        /// <summary>
        /// Relative URI that joins the executing assembly's full name with the resource path.
        /// </summary>
        private static readonly Uri ResourceDictUri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/UnsupportedCommandDlg.xaml",
                                               UriKind.Relative);

        private static string mContentText = null;
        public static string ContentText
        {
            get { return mContentText; }
            set { mContentText = value;  }
        }

        public static DialogResult Show()
        {
            var dict = new Dictionary<string, string>();

            var dlg = Autodesk.Windows
                              .TaskDialog.CreateFromFile(ResourceDictUri, UNSUPPORTED_KEY, dict);
            dlg.ContentText = mContentText;
            dlg.EnableVerificationHandler = true;
            dlg.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel ;
            dlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
            int checkState = 0;
            bool verificationChecked = false;

            // The dialog is owned by the main window handle. The verification and check-state
            // values are passed by ref, but their returned values are not read here.
            return (DialogResult)dlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, ref verificationChecked, ref checkState);  
        }
    }
}
