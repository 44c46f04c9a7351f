using System.Windows;
using Autodesk.Extensions;
using mshtml;

namespace Autodesk.WebServicesMgd
{
    /// <summary>
    ///     Login Dialog handles displaying the log in dialog and authenticating the user. Currently uses the
    ///     Oauth2 "Authorization Code" flow to the Autodesk 360 services
    /// </summary>
    public partial class LoginDialog
    {
        /// <summary>
        /// Both credentials must be non-null for auto-fill; supplying only one leaves the login
        /// page to the user.
        /// </summary>
        private readonly string m_user;
        private readonly string m_password;

        public LoginDialog(string user = null, string passwd = null)
        {
            InitializeComponent();
            m_user = user;
            m_password = passwd;
        }

        /// <summary>
        ///     Called everytime the browser gets redirected. The intial redirection will login the user using the
        ///     provided credentials and a second login page to the Autodesk 360 services is navigated to (which we resuse)
        /// </summary>
        private void m_browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // if we are at the Allow Page, we are done
            if (m_browser.Source.AbsoluteUri.IndexOf("Allow") > -1)
            {
                // Any address containing "Allow" counts as success and ends the dialog with a true
                // result.
                this.DialogResult = true;
                this.Close();
            }

            // if we have particular arguments, try to log in the user if we can find the correct 
            // place in the HTML
            if (m_user != null && m_password != null)
            {
                if (m_browser.Source.AbsoluteUri.StartsWith("https://accounts", System.StringComparison.Ordinal))
                {
                    HTMLDocument htmldoc = m_browser.Document as HTMLDocument;

                    IHTMLElement userInput = htmldoc.getElementById("userName_str");
                    IHTMLElement passwdInput = htmldoc.getElementById("password_str");

                    // hack the buttons
                    dynamic button = htmldoc.getElementsByTagName("button").item(index: 0);

                    // Fills and submits only when both fields and a button are found; otherwise
                    // the user signs in by hand.
                    dynamic go = userInput != null && passwdInput != null && button != null;
                    if (go)
                    {
                        // Flag 1 makes the attribute name match case-sensitively.
                        userInput.setAttribute("value", m_user, 1);
                        passwdInput.setAttribute("value", m_password, 1);
                        button.click();
                    }
                }
            }
        }

        /// <summary>
        ///     Window loaded, navigate to the login or refresh token page
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigate returns before the page loads, so the wait cursor covers only InitiateLogin
            // and the start of navigation.
            System.Windows.Input.Cursor formerCursor = Cursor;
            Cursor = System.Windows.Input.Cursors.Wait;

            // load the browser
            WebServicesManager wsm = WebServicesManager.Instance;
            string uri = wsm.InitiateLogin();

            m_browser.Navigate(uri);
            Activate();
            Cursor = formerCursor;
        }
    }

}
