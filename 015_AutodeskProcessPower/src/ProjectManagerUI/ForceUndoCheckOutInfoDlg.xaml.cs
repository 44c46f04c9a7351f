/*
 * Confirms a forced undo of another user's checkout, showing who holds the file and, in a tooltip,
 * when they checked it out. A small view model is the window's data context. Its setters report
 * changes through a shared base class, so bindings update. The Next and Cancel buttons return true
 * or false as the dialog result.
 */
using Autodesk.ProcessPower.ProjectManager;

using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  /// <summary>
  /// Interaction logic for ForceUndoCheckOutInfoDlg.xaml
  /// </summary>
  public partial class ForceUndoCheckoutInfoDlg : Window
  {
    public ForceUndoCheckoutInfoDlg(DocFile dFile = null)
    {
      InitializeComponent();

      if (dFile != null)
      {
        // A data context is set only when the checkout time is known; with no file or no time, the
        // bound fields stay empty.
        if (dFile.CheckedOutTime.HasValue)
        {
          var d = new ForceUndoCheckOutInfoDlgViewModel() { CheckOutBy = dFile.CheckedOutBy };
          // The tooltip is filled with the file name, the user, and the date and time in the
          // current culture's short formats.
          d.CheckOutByTooltip = string.Format(LocalResources.IDS_CALGARY_FORCE_UNDO_CHECKOUT_DLG_TOOLTIP,
                                              dFile.Name, dFile.CheckedOutBy, dFile.CheckedOutTime.Value.ToShortDateString(), dFile.CheckedOutTime.Value.ToShortTimeString());

          this.DataContext = d;
        }
      }
    }

    private void helpText_Click(object sender, RoutedEventArgs e)
    {
      HelpHookup.InvokeHelp("PlantCalgaryAdminForceUndoCheckOutConfirm");
    }

    private void btn_cancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }

    private void btn_next_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
    }
  }

  public abstract class CommonViewModel : System.ComponentModel.INotifyPropertyChanged
  {
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Does nothing when no one has subscribed to PropertyChanged.
    /// </summary>
    protected void RaisePropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
  }

  public class ForceUndoCheckOutInfoDlgViewModel : CommonViewModel
  {
    private string m_checkOutBy;
    private string m_checkOutByTooltip;

    public ForceUndoCheckOutInfoDlgViewModel()
    {
      m_checkOutBy = null;
      m_checkOutByTooltip = null;
    }

    public string CheckOutBy
    {
      get
      {
        return m_checkOutBy;
      }
      set
      {
        m_checkOutBy = value;
        // Raises the change event even when the new value equals the old one.
        RaisePropertyChanged("CheckOutBy");
      }
    }

    public string CheckOutByTooltip
    {
      get
      {
        return m_checkOutByTooltip;
      }
      set
      {
        m_checkOutByTooltip = value;
        RaisePropertyChanged("CheckOutByTooltip");
      }
    }
  }
}
