/*
 * A WPF dialog lists the project's nominal diameters as checkable, ascending Size items in inches
 * for US-unit projects and millimeters otherwise. Sizes that fall inside the ranges passed in
 * start checked. Shift-clicking a checkbox applies the same state to every size between the last
 * plain-clicked size and the clicked one. OK collapses runs of consecutive checked sizes into
 * (start, end) pairs in Result. Size items reach back into the window for the anchor, the range
 * flag and AnythingChanged.
 */
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
  /// <summary>
  /// Interaction logic for SelectSizeWindow.xaml
  /// </summary>
  public partial class SelectSizeWindow : Window, INotifyPropertyChanged
  {
    const int GWL_STYLE = -16;
    const int WS_MAXIMIZEBOX = 0x00010000;
    const int WS_MINIMIZEBOX = 0x00020000;

    /// <summary>
    /// Set while a shift-range is applied, so the nested Checked setters neither start another
    /// range nor move the anchor.
    /// </summary>
    bool m_InternalSelect;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// Anchor for shift ranges: the last size whose check box changed outside a range operation.
    /// </summary>
    private Size CurrentSize { get; set; }
    public bool AnythingChanged { get; set; }

    public List<Size> Sizes { get; set; } = new List<Size>();

    /// <summary>
    /// Filled only by OK; each tuple is an inclusive range of checked sizes.
    /// </summary>
    public List<Tuple<double, double>> Result { get; set; } = new List<Tuple<double, double>>();

    /// <summary>
    /// A null selected list leaves every size unchecked.
    /// </summary>
    public SelectSizeWindow(List<Tuple<double, double>> selected)    
    {
      InitializeComponent();
      SourceInitialized += CompareWindow_SourceInitialized;
      DataContext = this;
      try
      {
        var project = PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
        if (project != null)
        {
          var units = (project.ProjectUnitsType == ProjectUnitsType.US ? Units.Inch : Units.Millimeter);
          var map = NominalDiameterMap.DefaultMap;
          if (map != null)
          {
            foreach (var entry in map)
            {
              var ND = entry.ND;
              if (!ND.IsNull && ND.EUnits == units)
              {
                // Diameters whose GetAlternativeND result is null are left out of the list.
                if (!ND.GetAlternativeND(map).IsNull)
                {
                  var check = false;
                  if (selected != null)
                  {
                    foreach (var range in selected)
                    {
                      // Applies a 0.01 tolerance on both ends, so the range (2, 4) checks values
                      // strictly between 1.99 and 4.01.
                      if (ND.Value < range.Item2 + 0.01 && ND.Value > range.Item1 - 0.01)
                      {
                        check = true;
                        break;
                      }
                    }
                  }
                  Sizes.Add(new Size() { Owner = this, Value = ND.Value, Display = ND.ToDisplayString(map), Checked = check });
                }
              }
            }
          }
          var arr = Sizes.ToArray();
          // Sorts ascending by Value through Size.CompareTo, which OK_Click and the shift-range
          // indices rely on.
          Array.Sort(arr);
          Sizes = arr.ToList();
        }
      }
      catch { }
    }

    private void CompareWindow_SourceInitialized(object sender, EventArgs e)
    {
      try
      {
        var hwnd = new WindowInteropHelper((Window)sender).Handle;
        var value = GetWindowLong(hwnd, GWL_STYLE);
        SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
      }
      catch { }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnOK_Click(object sender, RoutedEventArgs e)
    {
      // A start of -1 means no run is open. Checked sizes extend the run, the first unchecked size
      // closes it, and the last open run is closed after the loop. For example, checked 1 and 1.5,
      // unchecked 2, and checked 3 give (1, 1.5) and (3, 3).
      double start = -1.0;
      double end = -1.0;
      foreach (var size in Sizes)
      {
        if (size.Checked)
        {
          if (start < 0)
            start = size.Value;
          end = size.Value;
        }
        else if (start > 0)
        {
          Result.Add(new Tuple<double, double>(start, end));
          start = -1;
        }
      }
      if (start > 0)
      {
        Result.Add(new Tuple<double, double>(start, end));
      }
      DialogResult = true;
      Close();
    }

    private void OnCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    public class Size : INotifyPropertyChanged, IComparable
    {
      public SelectSizeWindow Owner { get; set; }
      public double Value { get; set; }
      public string Display { get; set; }
      private bool m_Checked;
      public bool Checked
      {
        get { return m_Checked; }
        set
        {
          if (m_Checked != value)
          {
            m_Checked = value;
            // Dereferences Owner, so Owner must be assigned before Checked, as the constructor's
            // initializer does. AnythingChanged is raised on the first change only.
            if (!Owner.AnythingChanged)
            {
              Owner.AnythingChanged = true;
              Owner.OnPropertyChanged(nameof(AnythingChanged));
            }
            OnPropertyChanged();
            if (!Owner.m_InternalSelect)
            {
              if (Owner.CurrentSize != null)
              {
                // Looks up the anchor and this item by Value, orders the two indices, and sets
                // every size in between to this item's new state. For example, anchor index 2 and
                // clicked index 5 set indices 2 through 5. The early return leaves the anchor in
                // place, so further shift-clicks extend from the same size.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                  var first = Owner.Sizes.FindIndex(x => x.Value == Owner.CurrentSize.Value);
                  var last = Owner.Sizes.FindIndex(x => x.Value == Value);
                  if (first < 0 || last < 0)
                    return;
                  Owner.m_InternalSelect = true;
                  if (first > last)
                  {
                    var tmp = first;
                    first = last;
                    last = tmp;
                  }
                  for (int i = first; i <= last; i++)
                  {
                    Owner.Sizes[i].Checked = m_Checked;
                  }
                  Owner.m_InternalSelect = false;
                  return;
                }
              }
              // A click without Shift, or with no anchor yet, makes this size the new anchor.
              Owner.CurrentSize = this;
            }
          }
        }
      }
      public int CompareTo(object obj)
      {
        // Orders by Value; any object that is not a Size makes this instance sort first.
        if (obj is Size size)
          return Value.CompareTo(size.Value);
        return -1;
      }
      public event PropertyChangedEventHandler PropertyChanged;
      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
