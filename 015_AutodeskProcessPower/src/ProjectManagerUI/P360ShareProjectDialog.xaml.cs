/*
 * Share-project dialog window that stays open while a project conversion is running. Once it has
 * loaded with a P360ShareProjectDialogViewModel as DataContext, it subscribes to its own Closing
 * event. On a close attempt, if the view model reports a conversion in progress, the close is
 * cancelled and a task dialog loaded from a resource file is shown. Picking the button with id
 * 1002 there calls HaltProjectConversion. With no conversion running, the window closes normally.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360ShareProjectDialog.xaml
    /// </summary>
    public partial class P360ShareProjectDialog : Window
    {
        public P360ShareProjectDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is not P360ShareProjectDialogViewModel vm)
                return;
            // The closing guard is attached only when the DataContext has the expected type;
            // otherwise closing is never intercepted.
            this.Closing += new CancelEventHandler(P360ShareProjectDialog_Closing);
        }

        private void P360ShareProjectDialog_Closing(object sender, CancelEventArgs e)
        {
            //While the conversion is in progress, on clicking the "X" button should not close the window.
            //It should enable the user to cancel the conversion if he/she wishes.
            P360ShareProjectDialogViewModel viewModel = this.DataContext as P360ShareProjectDialogViewModel;
            if (viewModel == null)
                return;
            if (viewModel.IsProjectConversionInProgress())
            {
                // Cancelled before the prompt is shown, so this close attempt never goes through,
                // whatever the user picks.
                e.Cancel = true;

                TaskDialog taskDialog = TaskDialog.CreateFromFile(TaskDialogs.ResourceDictUri, "PnPProjectManagerUI.CancelShareProject", null);
                taskDialog.EnableVerificationHandler = false;
                // Gives the prompt the AutoCAD main window's icon.
                taskDialog.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(AutoCAD.ApplicationServices.Core.Application.MainWindow);
                taskDialog.Callback = (ActiveTaskDialog tpActiveTaskDialog, TaskDialogCallbackArgs tpArgs, object mpCallbackData) =>
                {
                    switch (tpArgs.ButtonId)
                    {
                        case 1002: //Yes (Cancel Project Conversion)
                            viewModel.HaltProjectConversion();
                            break;
                        default:
                            break;
                    }
                    return false;
                };
                // The dialog's native handle is passed as the owner, so the prompt is parented to
                // this window.
                IntPtr ownerHandle = new WindowInteropHelper(this).Handle;
                taskDialog.Show(ownerHandle);
            }
        }
    }
}
