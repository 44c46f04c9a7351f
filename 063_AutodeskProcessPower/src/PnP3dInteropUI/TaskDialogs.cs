/*
 * Shows modal task dialogs for P&ID and 3D interoperability problems: a part missing from a spec,
 * an equipment mismatch, duplicate or invalid size mappings, a missing drawing or content, and a
 * request to delete a row. Each public method gets a dialog template from CreateTaskDialog, fills
 * in text from formatted resource strings, and shows it. The owner is either the AutoCAD main
 * window or a control passed in by the caller. The button id that Show returns becomes a bool, a
 * DialogReturnValue, or is ignored. Apart from the resource URI, nothing is kept between calls.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dInteropUI.Properties;
using Autodesk.Windows;
using System;
using System.Reflection;
using System.Windows.Forms;
using static Autodesk.ProcessPower.PnP3dInteropUI.PnP3dInteropUiUtils;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TaskDialog = Autodesk.Windows.TaskDialog;
using TaskDialogButton = Autodesk.Windows.TaskDialogButton;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
   public sealed class TaskDialogs
   {
      private const string PNIDINTEROPERABILITYCANNOTFINDPARTINSPEC = "PnP3dInteropUI.PnIDInteroperabilityCannotFindPartInSpec";
      private const string PNIDINTEROPERABILITYEQUIPMENT = "PnP3dInteropUI.PnIDInteroperabilityEquipment";
      private const string PNIDINTEROPERABILITYDUPLICATESIZEMAPPING = "PnP3dInteropUI.PnIDInteroperabilityDuplicateSizeMapping";
      private const string PNIDINTEROPERABILITYINVALIDSIZEMAPPING = "PnP3dInteropUI.PnIDInteroperabilityInvalidSizeMapping";
      private const string PNIDINTEROPERABILITYDRAWINGNOTFOUND = "PnP3dInteropUI.PnIDInteroperabilityDrawingNotFound";
      private const string PNIDINTEROPERABILITYCONTENTNOTFOUND = "PnP3dInteropUI.PnIDInteroperabilityContentNotFound";
      private const string PNIDINTERPERABILITYDELETEROW = "PnP3dInteropUI.PnIDInteroperabilityDeleteRow";
      /// <summary>
      /// Custom button ids for the duplicate size mapping dialog. Show returns one of these when
      /// the matching button is pressed.
      /// </summary>
      private const int REPLACEBUTTONID = 1313;
      private const int REENTERBUTTONID = 1513;
      /// <summary>
      /// Standard Win32 dialog result ids. Show's result is compared against them.
      /// </summary>
      private const int IDOK = 1;
      private const int IDCANCEL = 2;
      private const int IDYES = 6;
      private const int IDCLOSE = 8;
      /// <summary>
      /// Relative component URI built from this assembly's full name. It points CreateFromFile at
      /// the TaskDialogs.xaml resource dictionary that holds every dialog template keyed by the
      /// constants above.
      /// </summary>
      public static Uri ResourceDictUri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/TaskDialogs.xaml", UriKind.Relative);

      /// Task Dialog function to show Cannot Find Part in Spec Dialog
      public static void ShowCannotFindPartInSpecDialog(string strPnp3DClassDisplayName, string strSzie, string strSpec)
      {     
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYCANNOTFINDPARTINSPEC);

         // Checks whether the spec is one of the PlaceHolders, using exact, case-sensitive ordinal
         // matching.
         bool bIsPlaceHolder = false;
         foreach (string placeHolder in PlaceHolders)
         {
            if (string.Compare(placeHolder, strSpec, StringComparison.Ordinal) == 0)
            {
               bIsPlaceHolder = true;
               break;
            }
         }

         // Both branches use the same format string and differ only in the fourth argument. A
         // placeholder spec gets an empty string, and any other spec gets the extra part text.
         string mainInstruction = string.Empty;
         if (bIsPlaceHolder)
         {           
            mainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_1, strPnp3DClassDisplayName,
                        strSzie,
                        strSpec,
                       string.Empty
                        );
         }
         else
         {            
            mainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_1, strPnp3DClassDisplayName,
                        strSzie,
                        strSpec,
                        Resources.IDS_TASK_DIALOG_MESSAGE_1_PART);
         }

         taskDialog.MainInstruction = mainInstruction;
         taskDialog.Show(Application.MainWindow.Handle);
      }

      public static void ShowEquipmentDialog(string strPnIDClassDisplayName, string PnIDItemTag, string PnP3DClassDisplayName )
      {
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYEQUIPMENT);
         taskDialog.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_2, strPnIDClassDisplayName, PnIDItemTag);
         taskDialog.ContentText = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_3, strPnIDClassDisplayName, PnP3DClassDisplayName);
         taskDialog.Show(Application.MainWindow.Handle);
      }

      public static DialogReturnValue ShowDuplicateSizeMappingDialog(string strPnIdSize, string strPnP3dSize, string strSizeUnit, Control parentWindow)
      {
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYDUPLICATESIZEMAPPING);
         taskDialog.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_4, strPnIdSize, strPnP3dSize, strSizeUnit);
         TaskDialogButton replaceButton = new TaskDialogButton(REPLACEBUTTONID, string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_5, strPnIdSize, strPnP3dSize));
         TaskDialogButton cancelButton = new TaskDialogButton(REENTERBUTTONID, Resources.IDS_TASK_DIALOG_MESSAGE_6);
         taskDialog.Buttons.Add(replaceButton);
         taskDialog.Buttons.Add(cancelButton);
         // Re-enter is the default button, so just confirming the dialog does not replace the
         // existing mapping.
         taskDialog.DefaultButton = cancelButton.ButtonId;
         int result = taskDialog.Show(parentWindow);

         // The checks are independent and each compares against a distinct id, so at most one
         // matches. A result that matches none of them, such as some other template button, stays
         // eCancel.
         DialogReturnValue drv = DialogReturnValue.eCancel;

         if (result == replaceButton.ButtonId)
         {
            drv = DialogReturnValue.eReplace;
         }
         if (result == cancelButton.ButtonId)
         {
            drv = DialogReturnValue.eReenter;
         }
         // IDCANCEL is what a cancelled dialog reports, for example when it is closed without
         // picking a button. That is possible because CreateTaskDialog sets
         // AllowDialogCancellation, and here it maps to eClose.
         if (result == IDCANCEL)
         {
            drv = DialogReturnValue.eClose;
         }
         return drv;
      }

      public static DialogReturnValue ShowInvalidSizeMappingDialog(Control parentWindow)
      {
         // Takes its buttons and text entirely from the XAML template, since no strings are
         // formatted in.
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYINVALIDSIZEMAPPING);
         int result = taskDialog.Show(parentWindow);

         // IDCANCEL gives the same eCancel as the default. Only IDCLOSE changes the result, to
         // eClose.
         DialogReturnValue drv = DialogReturnValue.eCancel;
         if (result == IDCANCEL)
         {
            drv = DialogReturnValue.eCancel;
         }
         if (result == IDCLOSE)
         {
            drv = DialogReturnValue.eClose;
         }

         return drv;
      }

      public static void ShowDrawingNotFoundDialog(string strDrawing, string strProject)
      {
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYDRAWINGNOTFOUND);
         taskDialog.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_7, strDrawing, strProject);
         taskDialog.Show(Application.MainWindow.Handle);
      }

      public static bool ShowContentNotFoundDialog(string strContent, string strDrawing)
      {
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTEROPERABILITYCONTENTNOTFOUND);
         taskDialog.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_8, strContent, strDrawing); //content not found message
         taskDialog.ContentText = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_9, strDrawing); //content not found in drawing message
         // Only IDOK returns true. Cancelling or any other button returns false.
         int result = taskDialog.Show(Application.MainWindow.Handle);
         if ( result == IDOK)
         {
            return true;
         }

         return false;
      }

      public static bool ShowDeleteRowDialog(string strPnIDSize, Control parentWindow)
      {
         TaskDialog taskDialog = CreateTaskDialog(PNIDINTERPERABILITYDELETEROW);
         taskDialog.MainInstruction = string.Format(Resources.IDS_TASK_DIALOG_MESSAGE_10, strPnIDSize);
         int result = taskDialog.Show(parentWindow);
         // Only IDYES confirms the deletion. Every other result, including cancellation, returns
         // false.
         if ( result == IDYES)
         {
            return true;
         }

         return false;
      }

      private static TaskDialog CreateTaskDialog(string dictionaryKey)
      {
         // Each call loads a fresh dialog from the shared dictionary, so settings made on one
         // dialog never carry over to the next.
         TaskDialog td = TaskDialog.CreateFromFile(ResourceDictUri, dictionaryKey, null);
         td.EnableVerificationHandler = false;
         // Uses the AutoCAD main window's icon for every dialog, including those owned by a
         // parentWindow control.
         td.WindowIcon = Application.MainWindow.GetIcon();
         // Lets the dialog be dismissed without a button, which returns IDCANCEL. The duplicate
         // and invalid size mapping methods handle that result explicitly.
         td.AllowDialogCancellation = true;
         return td;
      }

      /// <summary>
      /// Outcomes of the two size mapping dialogs. eCancel is both the fallback and the explicit
      /// result for IDCANCEL in the invalid size mapping dialog, while the duplicate dialog maps
      /// IDCANCEL to eClose.
      /// </summary>
      public enum DialogReturnValue
      {
         eCancel = 0,
         eClose = 1,
         eReplace = 2,
         eReenter = 3
      }
   }
}
