/*
 * Wraps an Autodesk.Windows.TaskDialog that is loaded from a XAML resource in this assembly and
 * filled in with a title, heading, message, icon, standard buttons and optional custom buttons.
 * Every constructor passes its arguments to CreateTaskDialog. Constructors that take no buttons
 * supply TaskDialogCommonButtons.Close, and those that take no option lists pass null for them.
 * The Show overloads then choose an owner window handle and return the dialog's result cast to
 * int.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Interop;
using System.Reflection;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Markup;
using Autodesk.Windows;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class TaskDialog
    {
        public TaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType)
        {
            CreateTaskDialog(DialogTitle, HeaderText, MessageText, ImageType, TaskDialogCommonButtons.Close, null, null);
        }

        public TaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, TaskDialogCommonButtons btns)
        {
            CreateTaskDialog(DialogTitle, HeaderText, MessageText, ImageType, btns, null, null);
        }
        public TaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, TaskDialogCommonButtons btns, StringCollection Options)
        {
            CreateTaskDialog(DialogTitle, HeaderText, MessageText, ImageType, btns, Options, null);
        }
        public TaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, TaskDialogCommonButtons btns, StringCollection Options, StringCollection OptionDescriptions)
        {
            CreateTaskDialog(DialogTitle, HeaderText, MessageText, ImageType, btns, Options, OptionDescriptions);
        }
        public TaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions)
        {
            CreateTaskDialog(DialogTitle, HeaderText, MessageText, ImageType, TaskDialogCommonButtons.Close, Options, OptionDescriptions);
        }

        private void CreateTaskDialog(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, TaskDialogCommonButtons btns, StringCollection Options, StringCollection OptionDescriptions)
        {
            // Builds a relative component URI from the executing assembly's full name, so
            // Resources/TaskDialog.xaml is looked up inside this assembly; a null result is turned
            // into an InvalidOperationException just below.
            Uri mainUri = new Uri(Assembly.GetExecutingAssembly().FullName + ";component/Resources/TaskDialog.xaml", UriKind.Relative);  
            m_taskdialog = Autodesk.Windows.TaskDialog.CreateFromFile(mainUri, "TaskDialog_Placeholder", null);

            if (m_taskdialog == null)
            {
                throw new InvalidOperationException("Failed to create TaskDialog from file.");
            }

            m_taskdialog.WindowTitle = DialogTitle;
            m_taskdialog.MainInstruction = HeaderText;
            m_taskdialog.ContentText = MessageText;
            // Only three image types change the icon. Error, which shares its value with Hand and
            // Stop, maps to Error. Exclamation, which shares its value with Warning, maps to
            // Warning. None maps to None. Information, Question and any other value leave MainIcon
            // as it was loaded.
            if (ImageType == MessageBoxImage.Error)
            {
                m_taskdialog.MainIcon = TaskDialogIcon.Error;
            }
            else if (ImageType == MessageBoxImage.Exclamation)
            {
                m_taskdialog.MainIcon = TaskDialogIcon.Warning;
            }
            else if (ImageType == MessageBoxImage.None)
            {
                m_taskdialog.MainIcon = TaskDialogIcon.None;
            }
            m_taskdialog.CommonButtons = btns;

            // Each option becomes a button with id 1001 plus its index, so options Save and
            // Discard get ids 1001 and 1002. A description at the same index is appended on a new
            // line of the button text. Descriptions beyond the number of options are ignored, and
            // options without a description show just their own text.
            if ( ( Options != null ) && ( Options.Count > 0 ) )
            {
                // add the custom buttons
                for (int iOption = 0; iOption < Options.Count; iOption++)
                {
                    TaskDialogButton custombutton = new TaskDialogButton();
                    custombutton.ButtonId = 1001 + iOption;
                    custombutton.ButtonText = Options[iOption];
                    if ((OptionDescriptions != null ) && (OptionDescriptions.Count > iOption))
                    {
                        custombutton.ButtonText = Options[iOption] + "\n" + OptionDescriptions[iOption];
                    }
                    m_taskdialog.Buttons.Add(custombutton);
                }
            }

        }


        /// <summary>
        /// WindowInteropHelper supplies the Win32 handle of the WPF owner window, which the
        /// library's Show takes in place of a Window.
        /// </summary>
        public int Show(Window owner)
        {
            if (m_taskdialog == null)
            {
                throw new InvalidOperationException("TaskDialog is not initialized.");
            }
            // Convert the WPF window owner to an HWND using WindowInteropHelper,
            // and invoke the dialog.
            //
            WindowInteropHelper helper = new WindowInteropHelper(owner);
            return (int)m_taskdialog.Show(helper.Handle);
        }
        public int Show(IntPtr window)
        {
            if (m_taskdialog == null)
            {
                throw new InvalidOperationException("TaskDialog is not initialized.");
            }

            return (int)m_taskdialog.Show(window);
        }
        /// <summary>
        /// Uses the application's main window as the owner when there is one; otherwise it passes
        /// IntPtr.Zero, so the dialog opens with no owner window.
        /// </summary>
        public int Show()
        {
            if (m_taskdialog == null)
            {
                throw new InvalidOperationException("TaskDialog is not initialized.");
            }
            // Convert the WPF window owner to an HWND using WindowInteropHelper,
            // and invoke the dialog.
            //
            if ( Application.Current?.MainWindow != null )
            {
                WindowInteropHelper helper = new WindowInteropHelper(Application.Current.MainWindow);
                return (int)m_taskdialog.Show(helper.Handle);
            }
            else
            {
                return (int)m_taskdialog.Show(IntPtr.Zero);
            }
        }
        private Autodesk.Windows.TaskDialog m_taskdialog;
    }
}
