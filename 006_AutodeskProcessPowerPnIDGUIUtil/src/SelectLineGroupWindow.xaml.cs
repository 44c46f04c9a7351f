/*
 * Code-behind for a WPF line-group picker that supplies the handlers for its Close, Help and Save
 * commands. Save is enabled only while LineGroupList has a selected item, and it sets DialogResult
 * to true before closing. Help is enabled only with a non-empty topic, and any failure while
 * opening help is ignored. The handlers act on sender, the element that owns the command binding,
 * so they do nothing unless that element is the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Interaction logic for SelectLineGroupWindow
    /// </summary>
    public partial class SelectLineGroupWindow : Window
    {
        String m_helpTopic = null;

        public SelectLineGroupWindow(String helpTopic)
        {
            InitializeComponent();
            m_helpTopic = helpTopic;
        }

        #region Command handlers
        public void CloseCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        public void CloseExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Window window = sender as Window;
            if (window != null)
                window.Close();
        }

        public void HelpCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // A null or empty topic disables Help, and HelpExecuted checks the topic again before
            // using it.
            args.CanExecute = (string.IsNullOrEmpty(m_helpTopic) == false);
        }
        public void HelpExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (string.IsNullOrEmpty(m_helpTopic))
                return;

            try
            {
                Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(m_helpTopic);
            }
            catch { }
        }

        public void SaveCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            bool canExecute = false;
            // Save stays disabled unless sender is this window type with a LineGroupList that has
            // a selection.
            SelectLineGroupWindow window = sender as SelectLineGroupWindow;
            if ((window != null) && (null != window.LineGroupList))
            {
                canExecute = (null != window.LineGroupList.SelectedItem);
            }
            args.CanExecute = canExecute;
        }
        public void SaveExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            Window window = sender as Window;
            if (window == null)
                return;

            // Setting DialogResult to true reports the choice to ShowDialog's caller before the
            // shared close path runs.
            window.DialogResult = true;
            CloseExecuted(sender, args);
        }
        #endregion
    }
}
