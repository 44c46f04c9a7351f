using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;
/// <summary>
/// Interaction logic for TaskDialog_Enhanced.xaml
/// </summary>
public partial class TaskDialog_Enhanced : Window
{
    #region Member Variables

    /// <summary>
    /// Get index (position) of the selected option. -1 if nothing of the options has been selected.
    /// </summary>
    public int SelectedOption
    {
        get { return m_iSelectedOption; }
    }

    // Selected index (position)
    private int m_iSelectedOption = -1;

    // Default option is defined with * char
    private int m_defaultOption = -1;

    #endregion


    #region Window constructors

    /// <summary>
    /// Constructor for buttons based dialog usually used in Message Box replacement solutions.
    /// </summary>
    /// <param name="DialogTitle">Title of the dialog</param>
    /// <param name="HeaderText">Header text written with bold font at the top of the dialog.</param>
    /// <param name="MessageText">Main message text to dislay user. Message text can be defined multiple lines. Use \n to break line.</param>
    /// <param name="ImageType">Message type defines icon and color area on the top of the dialog.</param>
    /// <param name="Options">List of options (buttons).</param>
    public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText,
        MessageBoxImage ImageType, StringCollection Options)
    {
        // InitializeComponent must run first so the named elements exist before
        // ExtraInitializeComponent fills them in.
        InitializeComponent();
        // Bottom panel shown and options laid out as clickable entries rather than buttons.
        ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, null, true, false);// bShowBottomPanel
    }

    /// <summary>
    /// Constructor for dialog which shows options in more detailed form with option descriptions.
    /// </summary>
    /// <param name="DialogTitle">Title of the dialog</param>
    /// <param name="HeaderText">Header text written with bold font at the top of the dialog.</param>
    /// <param name="MessageText">Main message text to dislay user. Message text can be defined multiple lines. Use \n to break line.</param>
    /// <param name="ImageType">Message type defines icon and color area on the top of the dialog.</param>
    /// <param name="Options">List of options.</param>
    /// <param name="OptionDescriptions">List of option descriptions. Can be null. If it is null, no descriptions are shown.</param>
    public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText,
                    MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions)
    {
        InitializeComponent();
        ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, true, false);// bShowBottomPanel
    }

    /// <summary>
    /// Constructor for dialog which shows options in more detailed form with option descriptions.
    /// </summary>
    /// <param name="DialogTitle">Title of the dialog</param>
    /// <param name="HeaderText">Header text written with bold font at the top of the dialog.</param>
    /// <param name="MessageText">Main message text to dislay user. Message text can be defined multiple lines. Use \n to break line.</param>
    /// <param name="ImageType">Message type defines icon and color area on the top of the dialog.</param>
    /// <param name="Options">List of options.</param>
    /// <param name="OptionDescriptions">List of option descriptions. Can be null. If it is null, no descriptions are shown.</param>
    /// <param name="bShowBottomPanel">Show or hide bottom panel where Cancel button is.</param>
    public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText,
        MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions,
        Boolean bShowBottomPanel)
    {
        InitializeComponent();
        ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, bShowBottomPanel, false);
    }
    /// <summary>
    /// Constructor for dialog which shows options in more detailed form with option descriptions.
    /// </summary>
    /// <param name="DialogTitle">Title of the dialog</param>
    /// <param name="HeaderText">Header text written with bold font at the top of the dialog.</param>
    /// <param name="MessageText">Main message text to dislay user. Message text can be defined multiple lines. Use \n to break line.</param>
    /// <param name="ImageType">Message type defines icon and color area on the top of the dialog.</param>
    /// <param name="Options">List of options.</param>
    /// <param name="OptionDescriptions">List of option descriptions. Can be null. If it is null, no descriptions are shown.</param>
    /// <param name="bShowBottomPanel">Show or hide bottom panel where Cancel button is.</param>
    /// <param name="buttonStyle">Show button style</param>
    public TaskDialog_Enhanced(string DialogTitle, string HeaderText, string MessageText,
        MessageBoxImage ImageType,
        StringCollection Options,
        StringCollection OptionDescriptions,
        bool bShowBottomPanel, bool buttonStyle)
    {
        InitializeComponent();
        ExtraInitializeComponent(DialogTitle, HeaderText, MessageText, ImageType, Options, OptionDescriptions, bShowBottomPanel, buttonStyle);
    }
    #endregion

    #region Initialize window

    /// <summary>
    /// Extra initializations to Window.
    /// </summary>
    /// <param name="DialogTitle">Title of the dialog</param>
    /// <param name="HeaderText">Header text written with bold font at the top of the dialog.</param>
    /// <param name="MessageText">Main message text to dislay user. Message text can be defined multiple lines. Use \n to break line.</param>
    /// <param name="ImageType">Message type defines icon and color area on the top of the dialog.</param>
    /// <param name="Options">List of options</param>
    /// <param name="OptionDescriptions">List of option descriptions. Can be null. If it is null, no descriptions are shown.</param>
    /// <param name="bShowBottomPanel">Show or hide bottom panel where Cancel button is.</param>
    /// <param name="buttonStyle">Show buttons or radio buttons based on flag value.</param>
    private void ExtraInitializeComponent(string DialogTitle, string HeaderText, string MessageText,
        MessageBoxImage ImageType, StringCollection Options, StringCollection OptionDescriptions,
        Boolean bShowBottomPanel, bool buttonStyle)
    {
        Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.SEAppIco);

        Title = DialogTitle;
        HeaderTextBlock.Text = HeaderText;
        MessageTextBlock.Text = MessageText;
        // Hide warning and error images by default and
        // show them (if needed) based on ImageType param.
        WarningImage.Visibility = System.Windows.Visibility.Hidden;
        ErrorImage.Visibility = System.Windows.Visibility.Hidden;

        if (ImageType == MessageBoxImage.Warning || ImageType == MessageBoxImage.Exclamation)
        {
            WarningImage.Visibility = System.Windows.Visibility.Visible;
        }
        else if (ImageType == MessageBoxImage.Error)
        {
            ErrorImage.Visibility = System.Windows.Visibility.Visible;
        }
        else if (ImageType == MessageBoxImage.Information)
        {
            InformationImage.Visibility = System.Windows.Visibility.Visible;
        }

        // Set list of options below message text
        if (Options != null && Options.Count > 0)
        {
            // Options without buttons
            if (!buttonStyle)
            {
                for (int i = 0; i < Options.Count; i++)
                {
                    // Create text block for single option
                    TextBlock txtBlockOption = new TextBlock();

                    string strOption = Options[i];

                    bool bIsDefault = false;
                    if (strOption.StartsWith("*"))
                    {
                        strOption = strOption.Substring(1);
                        bIsDefault = true;
                        m_defaultOption = i;
                    }

                    Border bdr = new Border();
                    bdr.Margin = new Thickness(10, 0, 0, 5);
                    bdr.CornerRadius = new CornerRadius(5);
                    bdr.BorderThickness = new Thickness(1);
                    bdr.Cursor = System.Windows.Input.Cursors.Hand;
                    bdr.Tag = i; // Store index position to Tag property
                    bdr.MouseDown += new MouseButtonEventHandler(Border_MouseDown);
                    bdr.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
                    bdr.Style = (Style)FindResource("NewFocusGlow");


                    // Create 'bullet' for single option
                    Image img = new Image();
                    img.Source = HelperUtils.loadIcon(Properties.Resources.Bullet);
                    img.Margin = new Thickness(0, 0, 0, 0);
                    img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    img.Width = 24;
                    img.Height = 24;
                    DockPanel.SetDock(img, Dock.Left);

                    txtBlockOption.Text = strOption;
                    txtBlockOption.Margin = new Thickness(5, 0, 0, 0);
                    txtBlockOption.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    txtBlockOption.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    txtBlockOption.FontSize = 14;

                    if (bIsDefault)
                    {
                        txtBlockOption.FontWeight = FontWeights.Bold;
                    }

                    txtBlockOption.TextWrapping = TextWrapping.Wrap;
                    DockPanel.SetDock(txtBlockOption, Dock.Top);


                    // Create text block for single option description
                    TextBlock txtBlockOptionDesc = new TextBlock();
                    txtBlockOptionDesc.Margin = new Thickness(5, 5, 0, 0);
                    txtBlockOptionDesc.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    txtBlockOptionDesc.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    txtBlockOptionDesc.FontSize = 12;
                    txtBlockOptionDesc.TextWrapping = TextWrapping.Wrap;
                    txtBlockOptionDesc.Visibility = System.Windows.Visibility.Hidden;
                    if (OptionDescriptions != null && OptionDescriptions.Count > 0)
                    {
                        txtBlockOptionDesc.Text = OptionDescriptions[i];
                        txtBlockOptionDesc.Visibility = System.Windows.Visibility.Visible;
                    }


                    DockPanel dock_panel = new DockPanel();
                    dock_panel.Margin = new Thickness(5);
                    dock_panel.LastChildFill = true;

                    dock_panel.Children.Add(img);
                    dock_panel.Children.Add(txtBlockOption);
                    dock_panel.Children.Add(txtBlockOptionDesc);

                    bdr.Child = dock_panel;
                    OptionsStackPanel.Children.Add(bdr);
                }
            }
            // Options with buttons
            else
            {
                DockPanel panel = new DockPanel()
                {
                    LastChildFill = false
                };
                for (int i = 0; i < Options.Count; i++)
                {
                    Button btn = new Button()
                    {
                        MinWidth = 80,
                        MinHeight = 30,
                        Margin = new Thickness(10, 0, 0, 0),
                        Tag = i, // Store index position to Tag property
                    };
                    btn.Content = Options[i];
                    btn.Click += new System.Windows.RoutedEventHandler(btn_Click);
                    btn.HorizontalAlignment = HorizontalAlignment.Right;
                    DockPanel.SetDock(btn, Dock.Right);
                    panel.Children.Add(btn);
                }
                OptionsStackPanel.Children.Add(panel);
            }
        }
        // No options defined, add default OK button to bottom
        else
        {
            CloseButton.Content = Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources.IDS_MSFC_TASKDIALOG_BUTTON_OK;
            CloseButton.IsCancel = false;
            CloseButton.IsDefault = true;
            bShowBottomPanel = true;
        }

        // Hide bottom panel if wished
        if (!bShowBottomPanel)
        {
            BottomGrid.Visibility = System.Windows.Visibility.Hidden;
        }
    }

    #endregion


    #region Event handlers

    /// <summary>
    /// Option button click event raised.
    /// Stores index of clicked button.
    /// </summary>
    /// <param name="sender">Button dynamically created that triggers this event.</param>
    /// <param name="e">Event args.</param>
    void btn_Click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        if (btn == null)
        {
            return;
        }

        // Tag holds the option index set when the button was built; if it were missing,
        // SelectedOption would stay -1 while DialogResult is still true.
        if (btn.Tag != null)
        {
            m_iSelectedOption = (int)btn.Tag;
        }

        // Setting DialogResult on a window shown with ShowDialog also ends the dialog; Close
        // follows for the same effect.
        this.DialogResult = true;
        this.Close();
    }

    /// <summary>
    /// Option border mouse down -event raised.
    /// Stores index of clicked option.
    /// </summary>
    /// <param name="sender">Message box option.</param>
    /// <param name="e">Event args.</param>
    void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        Border bdr = sender as Border;
        if (bdr == null)
        {
            return;
        }
        // Tag holds the index set when the border was built, matching the position in Options.
        if (bdr.Tag != null)
        {
            // A mouse down with any button picks the option, not only the left button.
            m_iSelectedOption = (int)bdr.Tag;
        }

        this.DialogResult = true;
        this.Close();
    }

    /// <summary>
    /// Close button (at the bottom of the dialog) clicked.
    /// </summary>
    /// <param name="sender">Close button at the bottom of the dialog.</param>
    /// <param name="e">Event args.</param>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // Close without DialogResult, so a dialog shown modally reports a non-true result and
        // SelectedOption stays -1, even when this button reads OK because no options were given.
        Close();
    }

    /// <summary>
    /// Radio button key up event.
    /// </summary>
    /// <param name="sender">Radio button</param>
    /// <param name="e">Key variables</param>
    private void base_KeyUp(object sender, KeyEventArgs e)
    {
        // Enter only picks an option when one was marked default with a leading "*", which happens
        // only in the non-button layout; otherwise Enter does nothing here.
        if (e.Key == Key.Enter && m_defaultOption > -1)
        {
            {
                // Goes through the same path as a click, so SelectedOption reads the default index
                // and DialogResult is true.
                m_iSelectedOption = m_defaultOption;
                this.DialogResult = true;
                this.Close();
            }
        }
        else if (e.Key == Key.Escape)
        {
            // Escape closes without setting DialogResult, so the caller sees a non-true result and
            // SelectedOption stays -1.
            this.Close();
        }
    }
    #endregion
}
