/*
 * A WPF window that shows five numbered steps and a status message, and binds to itself through
 * DataContext. Start clears every step and sets the message. SetCurrentStep then moves the current
 * marker forward, marking the step before it complete. Once the handle exists, the window's
 * minimize box is turned on and its system-menu Close item is grayed. Any close request is refused
 * unless End has set IsClosing first. The Cancel button changes the message, sets Cancelled and
 * raises the Cancel event only once.
 */
using Autodesk.ProcessPower.P3dOrthoUtil;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;


namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  public partial class OrthoProgressDialog : Window, INotifyPropertyChanged
  {
    //-------------------------------------------------------------------------
    public string Message { get; set; }

    //-------------------------------------------------------------------------
    public string ViewName { get; set; }

    //-------------------------------------------------------------------------
    public bool Cancelled { get; set; }

    //-------------------------------------------------------------------------
    public bool IsClosing { get; set; }

    //-------------------------------------------------------------------------
    public List<Step> Steps { get; set; } = new List<Step>();

    //-------------------------------------------------------------------------
    public OrthoProgressDialog()
    {
      // The list is filled before InitializeComponent so the bindings see all five steps. List<T>
      // does not report additions, so steps added later would not appear in the window.
      Steps.Add(new Step(1));
      Steps.Add(new Step(2));
      Steps.Add(new Step(3));
      Steps.Add(new Step(4));
      Steps.Add(new Step(5));
      InitializeComponent();
      // Bindings in the window's markup resolve against this instance's Message, ViewName and
      // Steps.
      DataContext = this;

      // SourceInitialized fires once the HWND exists, which the Win32 style and menu calls below
      // require.
      this.SourceInitialized += OrthoProgressDialog_SourceInitialized;
      Closing += OrthoProgressDialog_Closing;
    }


    // PLANTDESIGN-10325: Disable close button on Ortho Progress window
    #region User32
    const int WS_MINIMIZEBOX = 0x00020000;
    /// <summary>
    /// GWL_STYLE tells GetWindowLong and SetWindowLong to read or write the window style bits.
    /// </summary>
    const int GWL_STYLE = -16;

    /// <summary>
    /// MF_BYCOMMAND is zero, so SC_CLOSE is read as a command id and not as a menu position.
    /// MF_GRAYED disables the item and shows it grayed.
    /// </summary>
    const UInt32 MF_BYCOMMAND = 0x00000000;
    const UInt32 MF_GRAYED = 0x00000001;
    const UInt32 SC_CLOSE = 0xF060;

    [DllImport("user32.dll")]
    static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32.dll")]
    static extern bool EnableMenuItem(IntPtr hMenu, UInt32 uIDEnableItem, UInt32 uEnable);

    #endregion

    //-------------------------------------------------------------------------
    // PLANTDESIGN-10325: Disable close button on Ortho Progress window
    private void OrthoProgressDialog_SourceInitialized(Object? sender, EventArgs e)
    {
      try
      {
        var helper = new System.Windows.Interop.WindowInteropHelper((Window)sender);
        var hwnd = helper.Handle;
        // The existing style is read and then OR-ed with WS_MINIMIZEBOX, so every other style bit
        // is kept.
        var val = GetWindowLong(hwnd, GWL_STYLE);
        SetWindowLong(hwnd, GWL_STYLE, val | WS_MINIMIZEBOX);

        // https://stackoverflow.com/questions/743906/how-to-hide-close-button-in-wpf-window
        IntPtr hMenu = GetSystemMenu(hwnd, false);
        // Graying SC_CLOSE in the system menu also disables the title-bar close button. A zero
        // menu handle skips this step. If any of these calls throws, the empty catch leaves the
        // window with its default buttons.
        if (hMenu != IntPtr.Zero)
          EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
      }
      catch { }
    }

    // https://stackoverflow.com/questions/743906/how-to-hide-close-button-in-wpf-window
    private void OrthoProgressDialog_Closing(object? sender, CancelEventArgs e)
    {
      // This refuses Alt+F4 and any other close request until End sets IsClosing.
      if (!IsClosing)
        e.Cancel = true;
    }


    //-------------------------------------------------------------------------
    /// <summary>
    /// Multicast event for property change notifications.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    //-------------------------------------------------------------------------
    /// <summary>
    /// Notifies subscribers of the property change.
    /// </summary>
    /// <param name="propertyName">Name of the property used to notify listeners.  This
    /// value is optional and can be provided automatically when invoked from compilers that
    /// support <see cref="CallerMemberNameAttribute"/>.</param>
    protected virtual void OnPropertyChanged([CallerMemberName] string ?propertyName = null)
    {
      // The null check skips raising the event when nothing is subscribed.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    //-------------------------------------------------------------------------
    public void Start(string viewName, bool bUpdate)
    {
      // All steps are cleared on each Start, so one dialog can be reused for several views.
      foreach (var step in Steps)
      {
        step.IsComplete = false;
        step.IsCurrent = false;
      }
      // After a cancel, the "cancelling" message stays on screen and is not replaced by a new view
      // name.
      if (!Cancelled)
      {
        Message = string.Format(bUpdate ? LocalResources.IDS_PROGRESS_UPDATING : LocalResources.IDS_PROGRESS_CREATING, viewName);
        // Message is a plain auto-property, so the change has to be announced by hand.
        OnPropertyChanged("Message");
      }
    }

    //-------------------------------------------------------------------------
    public void SetCurrentStep(int idx)
    {
      // SetCurrentStep(3) marks step 2 complete and makes step 3 current. SetCurrentStep(1) finds
      // no step 0 and only sets step 1 current. SetCurrentStep(6) completes step 5 and sets no
      // current step. A skipped step is not completed: going from 1 straight to 4 leaves step 1
      // current.
      var step = Steps.FirstOrDefault(step => step.Index == idx - 1);
      if (step != null)
      {
        step.IsCurrent = false;
        step.IsComplete = true;
      }

      step = Steps.FirstOrDefault(step => step.Index == idx);
      if(step != null)
        step.IsCurrent = true;
    }

    //-------------------------------------------------------------------------
    public void End()
    {
      // IsClosing is set before Close so the Closing handler lets this close through.
      IsClosing = true;
      this.Close();
    }

    //-------------------------------------------------------------------------
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      // This guard means repeated clicks raise Cancel only once.
      if (!Cancelled)
      {
        Message = LocalResources.IDS_PROGRESS_CANCELLING;
        OnPropertyChanged("Message");
        Cancelled = true;
        // The event is raised on the dialog thread, so subscribers such as OrthoProgress.Cancel
        // run there.
        if (Cancel != null)
          Cancel();
      }
    }

    //-------------------------------------------------------------------------
    public delegate void CancelEventHandler();
    public event CancelEventHandler? Cancel;
    //-------------------------------------------------------------------------
    // Inner Classes

    // Represent a step.
    //-------------------------------------------------------------------------
    public class Step : INotifyPropertyChanged
    {
      //-------------------------------------------------------------------------
      private bool _current = false;
      /// <summary>
      /// The backing fields allow each setter to raise a notification only when the value actually
      /// changes.
      /// </summary>
      private bool _complete = false;

      //-------------------------------------------------------------------------
      public int Index { get; set; }

      //-------------------------------------------------------------------------
      public bool IsCurrent
      {
        get
        {
          return _current;
        }
        set
        {
          if (value != _current)
          {
            _current = value;
            OnPropertyChanged("IsCurrent");
            // IsPending is derived from both flags, so it is announced whenever either flag
            // changes.
            OnPropertyChanged("IsPending");
          }
        }
      }

      //-------------------------------------------------------------------------
      public bool IsComplete
      {
        get
        {
          return _complete;
        }
        set
        {
          if (value != _complete)
          {
            _complete = value;
            OnPropertyChanged("IsComplete");
            OnPropertyChanged("IsPending");
          }
        }
      }

      //-------------------------------------------------------------------------
      public bool IsPending
      {
        get
        {
          // A step is pending only when it is neither current nor complete.
          return !IsCurrent && !IsComplete;
        }
      }

      //-------------------------------------------------------------------------
      public Step(int index)
      {
        // The index is the number that SetCurrentStep matches against: 1 to 5 for the steps the
        // dialog creates.
        Index = index;
      }

      //-------------------------------------------------------------------------
      /// <summary>
      /// Multicast event for property change notifications.
      /// </summary>
      public event PropertyChangedEventHandler? PropertyChanged;

      //-------------------------------------------------------------------------
      /// <summary>
      /// Notifies subscribers of the property change.
      /// </summary>
      /// <param name="propertyName">Name of the property used to notify listeners.  This
      /// value is optional and can be provided automatically when invoked from compilers that
      /// support <see cref="CallerMemberNameAttribute"/>.</param>
      protected virtual void OnPropertyChanged([CallerMemberName] string ?propertyName = null)
      {
        // The null check skips raising the event when nothing is subscribed.
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
