/*
 * Shows a modal dialog with a header, a message, an optional warning, error or information image,
 * and a list of options. The index of the chosen option is reported through SelectedOption.
 * Options are drawn either as bordered bullet rows or as buttons, and each one stores its index in
 * Tag. The click handlers copy that index into m_iSelectedOption and then close the dialog with
 * DialogResult true. An option starting with "*" becomes the default, which Enter selects.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IsoConfigEditor.Properties;


namespace IsoConfigEditor.CustomControls
{
    public partial class TaskDialog_Enhanced : Window
    {
        /// <summary>
        /// Gets the selected option.
        /// </summary>
        /// <value>
        /// The selected option.
        /// </value>
        public int SelectedOption => m_iSelectedOption;


        #region Local properties

        /// <summary>
        /// The value -1 means nothing was chosen. It stays -1 when the dialog is closed by the
        /// Close button, by Escape, or by the window frame.
        /// </summary>
        private int m_iSelectedOption = -1;
        /// <summary>
        /// Only the row style sets this, and if several options are starred the last one wins. In
        /// button style it stays -1, so Enter does nothing there.
        /// </summary>
        private int m_defaultOption = -1;

        #endregion


        #region Constructor

        public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options)
        {
            // InitializeComponent must run first because the extra setup writes to named XAML
            // elements.
            InitializeComponent();
            // The defaults are a visible bottom panel, the row style and no descriptions.
            ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, null, true, false);
        }

        public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions)
        {
            InitializeComponent();
            ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, true, false);
        }

        public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions, bool bShowBottomPanel)
        {
            InitializeComponent();
            ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, bShowBottomPanel, false);
        }

        public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions, bool bShowBottomPanel, bool buttonStyle)
        {
            InitializeComponent();
            ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, bShowBottomPanel, buttonStyle);
        }

        /// <summary>
        /// With null or empty Options, the Close button becomes the default and the bottom panel is
        /// forced visible, so the dialog can still be dismissed. When OptionDescriptions is
        /// non-empty, it is indexed by the option index, so it needs at least as many entries as
        /// Options.
        /// </summary>
        private void ExtraInitializeComponent(string DialogTitle, string HeaderText, string MessageText, MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions, bool bShowBottomPanel, bool buttonStyle)
        {
            Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/PnPAcExeBrandRes;component/Resources/PLNT3D.ico"));

            Title = DialogTitle;
            HeaderTextBlock.Text = HeaderText;
            MessageTextBlock.Text = MessageText;

            // Reset the images
            WarningImage.Visibility = Visibility.Collapsed;
            ErrorImage.Visibility = Visibility.Collapsed;

            // Set the image if one was requested
            if (ImageType == MessageBoxImage.Warning || ImageType == MessageBoxImage.Exclamation)
                WarningImage.Visibility = Visibility.Visible;
            else if (ImageType == MessageBoxImage.Error)
                ErrorImage.Visibility = Visibility.Visible;
            else if (ImageType == MessageBoxImage.Information)
                InformationImage.Visibility = Visibility.Visible;

            // Set up the options panel
            if (Options != null && Options.Count > 0)
            {
                // Legacy option style
                if (!buttonStyle)
                {
                    // Loop through all of the options and add them to the panel
                    for (int i = 0; i < Options.Count; i++)
                    {
                        TextBlock txtOption = new TextBlock();

                        var option = Options[i];
                        var isDefaultOption = false;
                        if (option.StartsWith("*", StringComparison.Ordinal))
                        {
                            option = option.Substring(1);
                            isDefaultOption = true;
                            m_defaultOption = i;
                        }

                        Border border = new Border();
                        border.Margin = new Thickness(10, 0, 0, 5);
                        border.CornerRadius = new CornerRadius(5);
                        border.BorderThickness = new Thickness(1);
                        border.Cursor = Cursors.Hand;
                        border.Tag = i;
                        border.MouseDown += Border_MouseDown;
                        border.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        border.Style = (Style)FindResource("NewFocusGlow");

                        Image imgBullet = new Image();
                        imgBullet.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/Bullet.ico"));
                        imgBullet.Margin = new Thickness(0, 0, 0, 0);
                        imgBullet.VerticalAlignment = VerticalAlignment.Top;
                        imgBullet.HorizontalAlignment = HorizontalAlignment.Left;
                        imgBullet.Width = 24;
                        imgBullet.Height = 24;
                        DockPanel.SetDock(imgBullet, Dock.Left);

                        txtOption.Text = option;
                        txtOption.Margin = new Thickness(5, 0, 0, 0);
                        txtOption.VerticalAlignment = VerticalAlignment.Top;
                        txtOption.HorizontalAlignment = HorizontalAlignment.Left;
                        txtOption.FontSize = 14;
                        txtOption.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#227de3"));
                        if (isDefaultOption)
                            txtOption.FontWeight = FontWeights.Bold;
                        txtOption.TextWrapping = TextWrapping.Wrap;
                        DockPanel.SetDock(txtOption, Dock.Right);

                        TextBlock txtDescription = new TextBlock();
                        txtDescription.Margin = new Thickness(5, 5, 0, 0);
                        txtDescription.VerticalAlignment = VerticalAlignment.Top;
                        txtDescription.HorizontalAlignment = HorizontalAlignment.Left;
                        txtDescription.FontSize = 12;
                        txtDescription.TextWrapping = TextWrapping.Wrap;
                        txtDescription.Visibility = Visibility.Collapsed;
                        txtDescription.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#227de3"));
                        if (OptionDescriptions != null && OptionDescriptions.Count > 0)
                        {
                            txtDescription.Text = OptionDescriptions[i];
                            txtDescription.Visibility = Visibility.Visible;
                        }

                        DockPanel dock = new DockPanel();
                        dock.Margin = new Thickness(5);
                        dock.LastChildFill = true;
                        dock.Children.Add(imgBullet);
                        dock.Children.Add(txtOption);
                        dock.Children.Add(txtDescription);

                        border.Child = dock;
                        OptionsStackPanel.Children.Add(border);
                    }
                }
                // Modern option style
                else
                {
                    DockPanel dock = new DockPanel();
                    dock.LastChildFill = false;
                    for (int i = 0; i < Options.Count; i++)
                    {
                        // Button style where a large button with no corner radius is placed on the bottom right of the dialog
                        Button btn = new Button();
                        btn.MinWidth = 80;
                        btn.MinHeight = 30;
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        btn.Tag = i;
                        btn.Content = Options[i];
                        btn.Click += btn_Click;
                        btn.HorizontalAlignment = HorizontalAlignment.Right;
                        DockPanel.SetDock(btn, Dock.Right);
                        dock.Children.Add(btn);
                    }
                    OptionsStackPanel.Children.Add(dock);
                }
            }
            else
            {
                // Add a button to close the dialog
                CloseButton.Content = Properties.Resources.IDS_ISO_BUTTON_CLOSE_NAME;
                CloseButton.IsCancel = false;
                CloseButton.IsDefault = true;

                // If we don't have any buttons to click, we must show the close button
                bShowBottomPanel = true;
            }

            // Hide the bottom panel if asked
            if (!bShowBottomPanel)
                BottomGrid.Visibility = Visibility.Collapsed;
        }

        #endregion


        #region Control event handlers

        /// <summary>
        /// Handles clicks on the buttons created in button style.
        /// </summary>
        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
                return;

            // Update the selected option
            if (btn.Tag != null)
                m_iSelectedOption = (int)btn.Tag;

            // Close the window
            DialogResult = true;
            Close();
        }

        void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
                return;


            if (border.Tag != null)
                m_iSelectedOption = (int)border.Tag;

            // Close the window
            DialogResult = true;
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set here, so m_iSelectedOption keeps -1.
            Close();
        }


        private void base_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter acts only when a starred default exists. For example, with options {"Save",
            // "*Discard"}, Enter selects 1.
            if (e.Key == System.Windows.Input.Key.Enter && m_defaultOption > -1)
            {
                m_iSelectedOption = m_defaultOption;
                DialogResult = true;
                Close();
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Escape closes without choosing an option, exactly as the Close button does.
                Close();
            }
        }

        #endregion
    }
}
