/*
 * A WPF dialog lets the user choose a standard view type and a name for a new adjacent view. The
 * constructor checks, disables and labels the radio button for the caller's current view, then
 * prefills the name box. Each radio click recomputes m_viewType from the checked button and
 * rewrites the name, which triggers TextChanged validation. Only a name that passes validation is
 * stored in m_viewName. OK closes with DialogResult true only when a name has been stored, after
 * which callers read StandardViewType and AdjacentViewName.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.ProcessPower.PnP3dOrthoDrawings;
using Autodesk.ProcessPower.PnP3dOrthoUtils;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  /// <summary>
  /// Interaction logic for AdjacentViewDlg.xaml
  /// </summary>
  public partial class AdjacentViewDlg : Window
  {
    /// <summary>
    /// Stays Front unless GetSelectedViewType finds a checked radio button.
    /// </summary>
    string m_viewType = UIUtils.s_FrontView;
    /// <summary>
    /// Written only by ViewName_TextChanged, and only with a trimmed, truncated name that passed
    /// validation.
    /// </summary>
    string m_viewName = string.Empty;
    string m_orthoDwgName = string.Empty;

    /// <summary>
    /// The name box's original brushes, captured in the constructor before any validation recolors
    /// the box, so a valid name can restore them.
    /// </summary>
    private System.Windows.Media.Brush bBrush;
    private System.Windows.Media.Brush fBrush;

    /// <summary>
    /// Returns standard view type when dialog closed
    /// </summary>
    public string StandardViewType
    {
      get { return m_viewType; }
    }

    /// <summary>
    /// Returns view name when dialog closed
    /// </summary>
    public string AdjacentViewName
    {
      get { return m_viewName; }
    }
    /// <summary>
    /// Constructor
    /// </summary>   
    public AdjacentViewDlg(string currentView, string orthoDwgName)
    {
      InitializeComponent();
      ExtraInitializeComponent(currentView);
      bBrush = ViewName.Background;
      fBrush = ViewName.Foreground;
      // Must be set before the next line, because setting ViewName.Text raises TextChanged, which
      // checks the name against this drawing.
      m_orthoDwgName = orthoDwgName;
      // The prefill is the current view's display name plus the localized "view" suffix, so it
      // clashes if a view of that name already exists in the drawing.
      ViewName.Text = UIUtils.GetDisplayViewName(currentView) + " " + LocalResources.IDS_View;
    }
    /// <summary>
    /// Disable the standard view which is the current view
    /// </summary>
    private void ExtraInitializeComponent(string currentView)
    {
      Commands.ViewType curViewType = UIUtils.GetViewTypeFromName(currentView);

      switch (curViewType)
      {
        case Commands.ViewType.Top:
          

          TopRadio.IsChecked = true;
          TopRadio.IsEnabled = false;
          TopLabel.IsEnabled = false;
          TopLabel.Content = TopLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;        


        case Commands.ViewType.Bottom:

          BottomRadio.IsChecked = true;
          BottomRadio.IsEnabled = false;
          BottomLabel.IsEnabled = false;
          BottomLabel.Content = BottomLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.Front:
          

          FrontRadio.IsChecked = true;
          FrontRadio.IsEnabled = false;
          FrontLabel.IsEnabled = false;
          FrontLabel.Content = FrontLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.Back:
          

          BackRadio.IsChecked = true;
          BackRadio.IsEnabled = false;
          BackLabel.IsEnabled = false;
          BackLabel.Content = BackLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.Left:
          

          LeftRadio.IsChecked = true;
          LeftRadio.IsEnabled = false;
          LeftLabel.IsEnabled = false;
          LeftLabel.Content = LeftLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.Right:
         

          RightRadio.IsChecked = true;
          RightRadio.IsEnabled = false;
          RightLabel.IsEnabled = false;
          RightLabel.Content = RightLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.NW:
          

          NWRadio.IsChecked = true;
          NWRadio.IsEnabled = false;
          NWLabel.IsEnabled = false;
          NWLabel.Content = NWLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.NE:
         

          NERadio.IsChecked = true;
          NERadio.IsEnabled = false;
          NELabel.IsEnabled = false;
          NELabel.Content = NELabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.SW:
          

          SWRadio.IsChecked = true;
          SWRadio.IsEnabled = false;
          SWLabel.IsEnabled = false;
          SWLabel.Content = SWLabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        case Commands.ViewType.SE:
         

          SERadio.IsChecked = true;
          SERadio.IsEnabled = false;
          SELabel.IsEnabled = false;
          SELabel.Content = SELabel.Content.ToString() + " " + LocalResources.IDS_OrthoAdjacent_CurrentView;
          break;

        default:
          break;
      }
    }


    /// <summary>
    /// If user clicks Cancel button, return false value to UI
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }

    /// <summary>
    /// help is available from this dialog
    /// </summary>
    private void Help_Click(object sender, RoutedEventArgs e)
    {
      InvokeHelp();
    }

    /// <summary>
    /// Provides functionality to OK bttuon
    /// </summary>
    private void OK_Click(object sender, RoutedEventArgs e)
    {
      GetSelectedViewType();
      // Empty only when TextChanged has never accepted a name; the box is then flagged red and the
      // dialog stays open.
      if (String.IsNullOrEmpty(m_viewName))
      {
        ViewName.Background = System.Windows.Media.Brushes.Red;
        ViewName.Foreground = System.Windows.Media.Brushes.White;
      }
      else
      {
        this.DialogResult = true;
        this.Close();
      }
    }
    /// <summary>
    /// Checks if view name is not exist and does not contain illegal characters and lenght is less than 255 characters.
    /// If lenght is greater than 255 characters it gets first 255 characters for view name.
    /// </summary>
    private void ViewName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      // The text is trimmed before truncation, so leading and trailing spaces never count toward
      // the 255-character limit.
      string viewName = LimitsViewName(ViewName.Text.Trim());    //Backup string value  

      // A name is rejected if it is empty, contains illegal characters, or already exists in the
      // drawing m_orthoDwgName.
      if (string.IsNullOrEmpty(viewName) || UIUtils.DoesContainIllegalChars(viewName) || UIUtils.DoesViewNameExist(viewName, m_orthoDwgName))
      {
        OK.IsEnabled = false;
        ViewName.Background = System.Windows.Media.Brushes.Red;
        ViewName.Foreground = System.Windows.Media.Brushes.White;
        ViewName.ToolTip = LocalResources.IDS_VIEW_NAME_EXIST;
        ViewName.Focus();
      }
      else
      {
        OK.IsEnabled = true;
        ViewName.ToolTip = null;
        ViewName.Background = bBrush;
        ViewName.Foreground = fBrush;
        m_viewName = viewName;
      }
    }
    /// <summary>
    /// Limits Old View Name to 255 characters
    /// </summary>
    private string LimitsViewName(string name)
    {
      // For example, a 300-character name keeps its first 255 characters; a null or empty name is
      // returned unchanged.
      if (!string.IsNullOrEmpty(name) && name.Length > 255)
      {
        name = name.Substring(0, 255);
      }
      return name;
    }
    /// <summary>
    /// This is invoked when F1 key is pressed
    /// </summary>
    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
      // F1 opens the same help topic as the Help button.
      if (e.Key == Key.F1)
        InvokeHelp();
    }
    /// <summary>
    /// This will bring up the right online help page
    /// </summary>
    private void InvokeHelp()
    {
      HelpHookup.InvokeHelp("CreateAdjacentViewDialog");
    }

    private void ViewList_Click(object sender, RoutedEventArgs e)
    {
      GetSelectedViewType();
      // Only radio buttons replace the typed name with the default name for the newly chosen view
      // type.
      if (sender is System.Windows.Controls.RadioButton)
      {
        ViewName.Text = UIUtils.GetDisplayViewName(m_viewType) + " " + LocalResources.IDS_View;
      }
    }

    /// <summary>
    /// Gets selected view type from user interface
    /// </summary>
    private void GetSelectedViewType()
    {
      // The checks run in a fixed order and the first checked button wins; if no button is
      // checked, m_viewType keeps its previous value.
      if (TopRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_TopView;
      }
      else if (BottomRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_BottomView;
      }
      else if (LeftRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_LeftView;
      }
      else if (RightRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_RightView;
      }
      else if (FrontRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_FrontView;
      }
      else if (BackRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_BackView;
      }
      else if (NWRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_NWView;
      }
      else if (NERadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_NEView;
      }
      else if (SWRadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_SWView;
      }
      else if (SERadio.IsChecked == true)
      {
        m_viewType = UIUtils.s_SEView;
      }
    }
  }
}
