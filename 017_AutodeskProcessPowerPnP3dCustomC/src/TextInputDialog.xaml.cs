/*
 * A small WPF window that asks for one line of text, checks it as it is typed and shows a
 * formatted preview of it. The text-changed handler disables Save and turns the text red for input
 * that can't be used as a file name or is longer than 32 characters. Otherwise it fills the
 * preview from EchoFormat. Save and Cancel set DialogResult and close, and F1 opens the help topic
 * named by HelpTopicId when one is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using System.IO;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Input;


namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Interaction logic for TextInputDialog.xaml
    /// Generic dialog to get a new text line input from the user.
    /// </summary>
    public partial class TextInputDialog : Window
    {
        /// <summary>
        /// A composite format string in which {0} stands for the typed text, used for the preview.
        /// It must be set before the user types, since String.Format throws on a null format.
        /// Example: "Copy of {0}" with input Pipes shows "Copy of Pipes".
        /// </summary>
        public string EchoFormat { get; set; }
        public bool bShowButton { get; set; }
        public string TextInput
        {
            get
            {
                return TextInputTextBox.Text;
            }
        }

        public string TextInputEcho
        {
            get
            {
                return TextInputEchoText.Text;
            }
        }
        /// <summary>
        /// Anchor string for the help topics
        /// </summary>
        public string HelpTopicId { get; set; }

        public TextInputDialog()
            : base()
        {
            InitializeComponent();
            ExtraInitializeComponent();
        }

        /// <summary>
        /// To be called if InitializeComponent() is called manually
        /// </summary>
        private void ExtraInitializeComponent()
        {
            Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
        }

        private void TextInputBrowseButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TextInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SaveButton.IsEnabled = true;
            // The early return leaves the preview showing the last accepted value while the input
            // is rejected.
            if (TextInputTextBox.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1 ||
                TextInputTextBox.Text.Length > 32)
            {
                TextInputTextBox.Foreground = System.Windows.Media.Brushes.Red;
                SaveButton.IsEnabled = false;
                return;
            }
            else
            {
                TextInputTextBox.Foreground = SystemColors.WindowTextBrush;
            }

            // Empty text passes the checks above, so it is rejected here instead: the preview is
            // cleared and Save, enabled at the top of the handler, is disabled again.
            if (!String.IsNullOrEmpty(TextInputTextBox.Text))
            {
                TextInputEchoText.Text = GetFormattedString(TextInputTextBox.Text);
            }
            else
            {
                TextInputEchoText.Text = String.Empty;
                SaveButton.IsEnabled = false;
            }

        }

        /// <summary>
        /// Fixes the minimum size at the size first laid out, so the user can enlarge the window
        /// but not shrink it below that.
        /// </summary>
        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            MinHeight   = ActualHeight;
            MinWidth = ActualWidth;
            UIHelperUtils.DisableMaxmizeAndMinimizBox( this );
        }

        private string GetFormattedString(string TextToFormat)
        {
            return String.Format(EchoFormat, TextToFormat);
        }

        private void InvokeHelp()
        {
            if (!String.IsNullOrEmpty(HelpTopicId))
            {
                // Get the help page
                HelpHookup.InvokeHelpTopic(HelpTopicId);
            }
        }

        /// <summary>
        /// Handles the KeyUp event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                InvokeHelp();
            }
        }
    }
}
