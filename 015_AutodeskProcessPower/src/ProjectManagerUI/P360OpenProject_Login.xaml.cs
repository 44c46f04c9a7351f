/*
 * Code-behind for a sign-in screen that hosts a browser control. When the browser is loaded, it
 * navigates to the view model's login address. When a page whose address contains "Allow" finishes
 * loading, it runs the view model's next-screen command to move on. Both browser handlers need the
 * DataContext to be a P360OpenProject_LoginViewModel; otherwise the as-cast yields null and the
 * handler throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_Login.xaml
    /// </summary>
    public partial class P360OpenProject_Login : UserControl
    {
        public P360OpenProject_Login()
        {
            InitializeComponent();
        }

        private void m_browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The ordinal match is case-sensitive, so only "Allow" with exactly this casing
            // counts; IndexOf returns -1 when it is absent.
            if (m_browser.Source.AbsoluteUri.IndexOf("Allow", StringComparison.Ordinal) > -1)
            {
                //We need to make sure post loading of Allow page, the view moves ot the final next screen
                P360OpenProject_LoginViewModel vm = (this as UserControl).DataContext as P360OpenProject_LoginViewModel;

                vm.NextScreenCommand.Execute(null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void m_browser_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigate returns before the page loads, so the wait cursor covers only the start of
            // navigation before the old cursor is put back.
            Cursor temp_cursor = this.Cursor;
            this.Cursor = Cursors.Wait;

            P360OpenProject_LoginViewModel vm = (this as UserControl).DataContext as P360OpenProject_LoginViewModel;
            // With no login address set, the browser is not navigated and does not take focus.
            if (vm.LoginURL != null)
            {
                m_browser.Navigate(vm.LoginURL);
                m_browser.Focus();
            }

            this.Cursor = temp_cursor;
        }
    }
}
