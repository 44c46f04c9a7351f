/*
 * A WPF dialog lets the user pick one column of the piping project's PipeRunComponent or
 * P3dLineGroup table and enter or choose a value for it. The constructor reads both tables into
 * Table and Property objects with localized display names, sorted by display name. For each
 * property it also builds a bracketed string of the values Config already holds. Selecting a tree
 * node sets CurrentProperty, which loads candidate values once per property and switches between a
 * combo box and an edit box. The text and selection handlers feed Value, which drives the warning
 * state, and OK stores the "Table.Column" key and the internal value in Result.
 */
using Autodesk.ProcessPower.P3dUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DataSourceTable = Autodesk.ProcessPower.DataObjects.PnPTable;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
  /// <summary>
  /// Interaction logic for SelectPropertyWindow.xaml
  /// </summary>
  public partial class SelectPropertyWindow : Window, INotifyPropertyChanged
  {
    /// <summary>
    /// GWL_STYLE is the window-style index, and the other two are the caption-button style bits
    /// that CompareWindow_SourceInitialized clears.
    /// </summary>
    const int GWL_STYLE = -16;
    const int WS_MAXIMIZEBOX = 0x00010000;
    const int WS_MINIMIZEBOX = 0x00020000;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    private Property _currentProperty;
    public Property CurrentProperty
    {
      get { return _currentProperty; }
      // LoadValues runs before the notifications so that bindings re-reading visibility and
      // editability see the freshly loaded IsComboBox and IsEditable. Value is cleared afterwards
      // so text entered for the previous property does not carry over.
      set
      {
        if (_currentProperty != value)
        {
          _currentProperty = value;
          LoadValues();
          OnPropertyChanged();
          OnPropertyChanged(nameof(IsCurrentPropertySet));
          OnPropertyChanged(nameof(EditBoxVisibility));
          OnPropertyChanged(nameof(ComboBoxVisibility));
          OnPropertyChanged(nameof(IsComboBoxEditable));
          Value = string.Empty;
        }
      }
    }
    public bool IsCurrentPropertySet { get { return (CurrentProperty != null); } }

    public Visibility EditBoxVisibility
    {
      // The edit box and the combo box are exact complements, so exactly one of them is visible;
      // with no property selected, the combo box is the one shown.
      get { return (CurrentProperty == null || CurrentProperty.IsComboBox ? Visibility.Hidden : Visibility.Visible); }
    }

    public Visibility ComboBoxVisibility
    {
      get { return (CurrentProperty == null || CurrentProperty.IsComboBox ? Visibility.Visible : Visibility.Hidden); }
    }

    public bool IsComboBoxEditable
    {
      // LoadValues sets IsEditable only for LineNumberTag and for string columns filled from
      // distinct values, so only those combos accept typed text.
      get { return ((CurrentProperty != null && CurrentProperty.IsComboBox && CurrentProperty.IsEditable) ? true : false); }
    }

    private string _value = string.Empty;
    public string Value
    {
      get { return _value; }
      set
      {
        if (_value != value)
        {
          _value = value;
          OnPropertyChanged();
          OnPropertyChanged(nameof(IsValueSet));
          OnPropertyChanged(nameof(WarningVisibility));
        }
      }
    }
    /// <summary>
    /// Maps the displayed text back to its picklist key by position, which works only when Values
    /// and InternalValues line up one to one. For example, the display "CS - Carbon Steel" at index
    /// 3 returns InternalValues[3], "CS". Spec and size lists leave InternalValues empty, so the
    /// counts differ and the displayed text is returned unchanged. Typed text that matches no entry
    /// is also returned as is.
    /// </summary>
    private string InternalValue
    {
      get
      {
        var result = Value;
        if (!string.IsNullOrEmpty(result) && CurrentProperty != null && CurrentProperty.Values != null && CurrentProperty.InternalValues != null)
        {
          if (CurrentProperty.Values.Count == CurrentProperty.InternalValues.Count)
          {
            int i = 0;
            foreach (var display in CurrentProperty.Values)
            {
              if (display == result)
              {
                result = CurrentProperty.InternalValues[i];
                break;
              }
              i++;
            }
          }
        }
        return result;
      }
    }
    /// <summary>
    /// The config key joins table and column, as in "PipeRunComponent.Size". IsValueSet is true
    /// only for a chosen property, a non-empty value, and a pair Config does not already hold.
    /// WarningVisibility is Visible only when that pair already exists.
    /// </summary>
    public bool IsValueSet { get { return (IsCurrentPropertySet && !string.IsNullOrEmpty(Value) && !Config.HasProperty(CurrentProperty.Parent.Name + "." + CurrentProperty.Name, InternalValue)); } }
    public Visibility WarningVisibility { get { return (!IsCurrentPropertySet || string.IsNullOrEmpty(Value) || !Config.HasProperty(CurrentProperty.Parent.Name + "." + CurrentProperty.Name, InternalValue) ? Visibility.Hidden : Visibility.Visible); } }

    /// <summary>
    /// Stays null unless OK is clicked.
    /// </summary>
    public Tuple<string, string> Result { get; set; }

    private Drawings2d.PnPSingleLineConfig Config { get; set; }

    /// <summary>
    /// Holds whichever of the two tables were read before any exception in the constructor, so it
    /// can be empty.
    /// </summary>
    public List<Table> Tables { get; set; } = new List<Table>();

    public SelectPropertyWindow(Drawings2d.PnPSingleLineConfig config)
    {
      InitializeComponent();
      // Hooked before the native handle exists, so the style change runs as soon as the window
      // handle is created.
      SourceInitialized += CompareWindow_SourceInitialized;
      DataContext = this;
      // Config must be assigned before ReadTable runs, because ReadTable reads Config.Properties.
      Config = config;
      
      // A failure to reach the project, database or a table is swallowed and leaves the tree
      // partly or wholly empty.
      try
      {
        var p = PlantInstance.PlantApplication.ProjectPart("Piping");
        var database = p.DataLinksManager.GetPnPDatabase();
        var translator = p.OwnerPlantProject.GetStringTableReader();
        Tables.Add(ReadTable(database.Tables["PipeRunComponent"], translator));
        Tables.Add(ReadTable(database.Tables["P3dLineGroup"], translator));
      }
      catch { }
    }

    /// <summary>
    /// The table's display name falls back to its raw name when no localized string comes back. The
    /// same displayName variable is reused for each column lookup.
    /// </summary>
    private Table ReadTable(DataSourceTable tbl, Common.AppStringTableReader translator)
    {
      var displayName = string.Empty;
      translator.FindLocalizedString(Common.AppStringTableReader.StringTableType.DisplayName, tbl.Name, ref displayName);
      if (string.IsNullOrEmpty(displayName))
        displayName = tbl.Name;
      var result = new Table() { Name = tbl.Name, DisplayName = displayName };
      var props = new List<Property>();
      foreach (DataObjects.PnPColumn column in tbl.AllColumns)
      {
        // System columns and the AcquisitionProperties column, compared without regard to case,
        // are left out of the list.
        if (!column.IsSystem && string.Compare(column.Name, "AcquisitionProperties", StringComparison.OrdinalIgnoreCase) != 0)
        {
          translator.FindLocalizedString(Common.AppStringTableReader.StringTableType.DisplayName, tbl.Name, column.Name, ref displayName);
          if (string.IsNullOrEmpty(displayName))
            displayName = column.Name;
          var values = string.Empty;
          // A config list {"A","B"} produces "[A,B]"; a missing or empty list leaves ValuesString
          // empty.
          if (Config.Properties.TryGetValue($"{result.Name}.{column.Name}", out var list) && list.Count > 0)
          {
            var first = true;
            values += "[";
            foreach (var val in list)
            {
              if (!first) values += ","; else first = false;
              values += val;
            }
            values += "]";
          }
          var property = new Property() { Name = column.Name, DisplayName = displayName, ValuesString = values, Parent = result };
          props.Add(property);
        }
      }
      var arr = props.ToArray();
      // Sorts by Property.CompareTo, which is an ordinal comparison of display names.
      Array.Sort<Property>(arr);
      result.Properties = arr.ToList();
      return result;
    }

    private void CompareWindow_SourceInitialized(object sender, EventArgs e)
    {
      try
      {
        var hwnd = new WindowInteropHelper((Window)sender).Handle;
        var value = GetWindowLong(hwnd, GWL_STYLE);
        // Clears both bits so the window shows no maximize or minimize box; failures are ignored.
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
      // Uses InternalValue, so a picklist choice is stored as its key rather than its display
      // text.
      Result = new Tuple<string, string>(CurrentProperty.Parent.Name + "." + CurrentProperty.Name, InternalValue);
      DialogResult = true;
      Close();
    }

    private void OnCancel_Click(object sender, RoutedEventArgs e)
    {
      // Closes without setting DialogResult, so Result stays null.
      Close();
    }

    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // Table nodes and any other non-Property selection clear CurrentProperty, which hides the
      // value editing state.
      if (e.NewValue is Property p)
        CurrentProperty = p;
      else
        CurrentProperty = null;
    }

    public class Table
    {
      public string Name { get; set; }
      public string DisplayName { get; set; }
      public List<Property> Properties { get; set; } = new List<Property>();
    }

    /// <summary>
    /// Values and InternalValues stay null until LoadValues fills them; a null Values marks a
    /// property whose candidates have not been loaded.
    /// </summary>
    public class Property : IComparable
    {
      public string Name { get; set; }
      public string DisplayName { get; set; }
      public string ValuesString { get; set; }
      public Table Parent { get; set; }
      public List<string> Values { get; set; }
      public List<string> InternalValues { get; set; }
      public bool IsComboBox { get; set; }
      public bool IsEditable { get; set; }
      /// <summary>
      /// Orders by display name using an ordinal comparison; any object that is not a Property
      /// makes this instance sort first.
      /// </summary>
      public int CompareTo(object obj)
      {
        if (obj is Property p)
          return string.Compare(DisplayName, p.DisplayName, StringComparison.Ordinal);
        return -1;
      }
    }

    /// <summary>
    /// Loads candidate values at most once per Property. The lists are created before the try, so
    /// even a failure leaves empty, non-null lists and no retry happens. Candidates come from a
    /// picklist named in the column's PICKLISTNAME attribute if one exists. Otherwise they come
    /// from project specs, sizes or line numbers for the named columns, or from distinct values of
    /// a string column. When nothing is found, IsComboBox stays false and the edit box is shown.
    /// </summary>
    private void LoadValues()
    {
      if (CurrentProperty == null || CurrentProperty.Values != null)
        return;
      CurrentProperty.Values = new List<string>();
      CurrentProperty.InternalValues = new List<string>();
      var pt = default(DataSourceTable);
      try
      {
        var p = PlantInstance.PlantApplication.ProjectPart("Piping");
        pt = p.DataLinksManager.GetPnPDatabase().Tables[CurrentProperty.Parent.Name];
        var pickListName = pt.GetColumnAttribute(CurrentProperty.Name, "PICKLISTNAME");
        if (!string.IsNullOrEmpty(pickListName))
        {
          var items = p.GetCategoryDetails(ProjectManager.CategoryType.Values, pickListName);
          if (items != null && items.Count > 0)
          {
            foreach (var entry in items)
            {
              var key = entry.Key;
              var display = entry.Value;
              // Key "CS" with value "Carbon Steel" displays "CS - Carbon Steel". Key "CS" with
              // value "cs", or with an empty value, displays just "CS".
              if (string.IsNullOrEmpty(display))
                display = key;
              else if (string.Compare(key, display, StringComparison.OrdinalIgnoreCase) != 0)
                display = key + " - " + display;
              CurrentProperty.InternalValues.Add(key);
              CurrentProperty.Values.Add(display);
            }
            CurrentProperty.IsComboBox = true;
          }
        }
        else
        {
          if (string.Compare(CurrentProperty.Name, "Spec", StringComparison.Ordinal) == 0 ||
                string.Compare(CurrentProperty.Name, "Required Spec", StringComparison.Ordinal) == 0 ||
                string.Compare(CurrentProperty.Name, "NominalSpec", StringComparison.Ordinal) == 0)
          {
            // Spec and size entries fill only Values, so the chosen text is also the stored value.
            var specs = new UISettings().AllSpecs();
            if (specs != null && specs.Count > 0)
            {
              foreach (var spec in specs)
              {
                CurrentProperty.Values.Add(spec);
              }
              CurrentProperty.IsComboBox = true;
            }
          }
          else if (string.Compare(CurrentProperty.Name, "Size", StringComparison.Ordinal) == 0 ||
                      string.Compare(CurrentProperty.Name, "NominalSize", StringComparison.Ordinal) == 0)
          {
            var sizes = new UISettings().AllSizes();
            if (sizes != null && sizes.Count > 0)
            {
              foreach (var size in sizes)
              {
                CurrentProperty.Values.Add(size);
              }
              CurrentProperty.IsComboBox = true;
            }
          }
          else if (string.Compare(CurrentProperty.Name, "LineNumberTag", StringComparison.Ordinal) == 0)
          {
            var linenumbers = new UISettings().AllPipingLineNumbers(false);
            if (linenumbers != null && linenumbers.Length > 0)
            {
              foreach (var linenumber in linenumbers)
              {
                CurrentProperty.Values.Add(linenumber.Number);
              }
              CurrentProperty.IsComboBox = true;
              // Line-number combos are editable so a tag not yet in the project can be typed.
              CurrentProperty.IsEditable = true;
            }
          }
          else if (pt.AllColumns[CurrentProperty.Name].ColumnType == Type.GetType("System.String"))
          {
            var values = new System.Collections.Specialized.StringCollection();
            values.Add(CurrentProperty.Name);
            // Selects the distinct values of this single column with no filter or ordering. Null
            // and empty entries are skipped, and the rest are sorted with the default string
            // comparer.
            var result = pt.SelectDistinct(values, null, null);
            if (result != null)
            {
              foreach (System.Data.DataRow row in result.Rows)
              {
                if (!row.IsNull(CurrentProperty.Name))
                {
                  var val = row[CurrentProperty.Name].ToString();
                  if (!string.IsNullOrEmpty(val))
                  {
                    CurrentProperty.Values.Add(val);
                  }
                }
              }
              if (CurrentProperty.Values.Count > 0)
              {
                var arr = CurrentProperty.Values.ToArray();
                Array.Sort(arr);
                CurrentProperty.Values = arr.ToList();
                CurrentProperty.IsComboBox = true;
                CurrentProperty.IsEditable = true;
              }
            }
          }
        }
      }
      catch { }
    }

    #region TextBox event handlers

    /// <summary>
    /// Every keystroke updates Value, which re-evaluates IsValueSet and WarningVisibility through
    /// the Value setter.
    /// </summary>
    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (sender is TextBox tb)
        Value = tb.Text;
    }

    private void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (sender is ComboBox cb)
        Value = cb.Text;
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // A cleared selection becomes an empty string rather than null.
      if (sender is ComboBox cb)
        Value = (cb.SelectedValue == null ? string.Empty : cb.SelectedValue.ToString());
    }

    #endregion
  }
}
