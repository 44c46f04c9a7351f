/*
 * Shows a document service error that opens in a basic view, with a heading and instruction built
 * from the exception, and switches to a detail view on demand. A copy button puts the detail text
 * on the clipboard. For a service-unavailable DocumentServiceException, the help text embeds a
 * link text that HelpLink_OnLoaded turns into a clickable hyperlink. On SourceInitialized, Win32
 * calls remove minimize and maximize, give a dialog frame and clear the icons.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace Autodesk.ProcessPower.ProjectManagerUI.P360Login
{
    /// <summary>
    /// Interaction logic for P360ErrorWindow.xaml
    /// </summary>
    public partial class P360ErrorWindow : Window
    {
        /// <summary>
        /// Kept so the detail message can be built later, when the user asks for it.
        /// </summary>
        private Exception _ex;
        /// <summary>
        /// -16 is the GWL_STYLE index; 65536 and 131072 are the 0x10000 maximize and 0x20000
        /// minimize box bits.
        /// </summary>
        private const int GWL_STYLE_SIZEBOX = -16;
        private const int WS_MAXIMIZEBOX = 65536;
        private const int WS_MINIMIZEBOX = 131072;
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 1;
        private const int SWP_NOSIZE = 1;
        private const int SWP_NOMOVE = 2;
        private const int SWP_NOZORDER = 4;
        private const int SWP_FRAMECHANGED = 32;
        private const uint WM_SETICON = 128U; // 0x00000080
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        public string ErrorHeading { get; private set; }
        public string ErrorInstruction { get; private set; }
        public string HelpLink { get; set; }
        /// <summary>
        /// Empty for any other DocumentServiceException, and left null for exceptions of other
        /// types.
        /// </summary>
        private string _linkText { get; set; }
        public ViewMode CurrentViewMode { get; private set; }
        public ErrorWindowBindingSource ErrorDataSource { get; private set; }


        /// <summary>
        /// The new styles only show once SetWindowPos sends SWP_FRAMECHANGED;
        /// NOSIZE|NOMOVE|NOZORDER (1|2|4) keep size, place and z-order. WS_EX_DLGMODALFRAME gives a
        /// dialog border. The two WM_SETICON calls pass null to clear the big (wParam 1) and small
        /// (wParam 0) icons.
        /// </summary>
        internal static void HideMinimizeAndMaximizeButtonsAndIcon(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;

            int style = GetWindowLong(hwnd, GWL_STYLE_SIZEBOX);
            SetWindowLong(hwnd, GWL_STYLE_SIZEBOX, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);

            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_DLGMODALFRAME);
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE
                    | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);

            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
        }

        public P360ErrorWindow(Exception ex)
        {
            string instruction;
            string heading = DocumentServerUtils.CalgaryDocumentExceptionMessage(ex, out instruction, true, false);
            ErrorHeading = heading;
            ErrorInstruction = instruction;
            _ex = ex;
            ErrorDataSource = new ErrorWindowBindingSource();
            ErrorDataSource.CurrentViewMode = ViewMode.BasicView;
            ErrorDataSource.Heading = heading;
            ErrorDataSource.Instruction = instruction;
            // Only service-unavailable errors get a help link. A non-DocumentServiceException
            // leaves ErrorDataSource.HelpLink untouched.
            if (ex is Autodesk.ProcessPower.ProjectManager.DocumentServiceException)
            {
                if ((((Autodesk.ProcessPower.ProjectManager.DocumentServiceException)ex).Error == Autodesk.ProcessPower.ProjectManager.ErrorCode.DocumentServiceUnavailable))
                {
                    _linkText = LocalResources.IDS_HELPLINK_CALGARY_SERVICE_UNAVAILABLE;
                    // The link text is placed in the help template so HelpLink_OnLoaded can find
                    // it again as a word.
                    ErrorDataSource.HelpLink = string.Format(LocalResources.IDS_HELPTEXT_CALGARY_SERVICE_UNAVAILABLE, _linkText);
                }
                else
                {
                    ErrorDataSource.HelpLink = "";
                    _linkText = "";
                }
            }
            InitializeComponent();
            // The HWND does not exist until SourceInitialized, so the style changes are deferred
            // until then.
            SourceInitialized += (x, y) => HideMinimizeAndMaximizeButtonsAndIcon(this);
            // The window itself is the binding source, so XAML reaches ErrorDataSource through
            // this property.
            DataContext = this;
        }
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Copy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the detail text that Button_Click fills in.
            System.Windows.Clipboard.SetText(this.ErrorDataSource.DetailInstruction);
        }
        /// <summary>
        /// Each click switches to the detail view and rebuilds the detail heading and instruction
        /// from the stored exception.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ErrorDataSource.CurrentViewMode = ViewMode.DetailView;
            string instruction;
            string heading = DocumentServerUtils.CalgaryDocumentExceptionDetailMessage(_ex, out instruction, true);
            ErrorDataSource.DetailHeading = heading;
            ErrorDataSource.DetailInstruction = instruction;
        }
        /// <summary>
        /// Splits the text on single spaces and rebuilds it as inlines, making the word equal to
        /// _linkText a hyperlink. For example, "See X now" with link text X becomes "See ", link "X
        /// ", "now ". Contains needs an exact match, and new Uri requires the link text to be an
        /// absolute URI.
        /// </summary>
        private void HelpLink_OnLoaded(object sender, RoutedEventArgs e)
        {
            TextBlock block = sender as TextBlock;
            if (block == null || block.Text.Length == 0) return;
            var inlines = block.Text.Split(' ');
            if (inlines.Contains(_linkText))
            {
                // Clearing Text first drops the original run so the rebuilt inlines are not added
                // after it.
                block.Text = string.Empty;
                foreach (var item in inlines)
                {
                    if (string.Compare(item, _linkText, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        Hyperlink hyperLink = new Hyperlink(new Run(_linkText + " "));
                        hyperLink.NavigateUri = new Uri(_linkText);
                        hyperLink.Click += (ss, ee) =>
                        {
                            Hyperlink sender1 = (Hyperlink)ss;
                            // UseShellExecute lets the shell open the URI in the default browser.
                            if (sender1 != null) Process.Start(new ProcessStartInfo(sender1.NavigateUri.AbsoluteUri) { UseShellExecute = true });
                        };
                        block.Inlines.Add(hyperLink);
                    }
                    else
                    {
                        block.Inlines.Add(item + " ");
                    }
                }
                block.Text.TrimEnd();
            }
        }
    }
}
