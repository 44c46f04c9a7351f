/*
 * Shows the joint definitions of one joint conflict as a read-only grid and feeds cell and row
 * selection to the conflict's shared selection. FillTable turns each joint in an object conflict
 * into a TableRow of comma-joined, localized texts. It also records in VisibleColumns every column
 * that holds data for at least one joint or names a property conflict. FillTable runs before
 * InitializeComponent, so the dictionary is complete when the grid auto-generates columns;
 * AutoGeneratingColumn then cancels the rest and swaps in localized headers. FindCellConflicts
 * maps a cell to the conflicts behind it and also serves the cell converters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerConflict;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
  /// <summary>
  /// Interaction logic for JointsTableControl.xaml
  /// </summary>
  public partial class JointsTableControl : UserControl, INotifyPropertyChanged {
    /// <summary>
    /// Display texts for one joint. Every string defaults to empty, so a column the joint lacks
    /// shows blank, and Accepted and Tooltip read through to the linked conflict.
    /// </summary>
    public class TableRow : INotifyPropertyChanged {
      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Subscribed in FillTable; turns the conflict's Accepted or AllAccepted change into this
      /// row's Accepted, so bound cells refresh.
      /// </summary>
      internal void Base_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == "Accepted" || e.PropertyName == "AllAccepted")
          OnPropertyChanged("Accepted");
      }

      internal JointsTableControl Parent { get; set; }
      public bool Accepted {
        get {
          if (JointConflict == null)
            return false;
          return JointConflict.AllAccepted;
        }
      }
      public double SlopeTolerance { get; set; }
      public double OffsetTolerance { get; set; }
      internal JointsControl.JointConflictSource JointConflict { get; set; }
      public string Tooltip {
        get {
          if (JointConflict != null)
            return JointConflict.Tooltip;
          return null;
        }
      }
      public event PropertyChangedEventHandler PropertyChanged;
      public string Description { get; set; } = string.Empty;
      public string EndConditions1 { get; set; } = string.Empty;
      public string EndConditions2 { get; set; } = string.Empty;
      public string PartTypes1 { get; set; } = string.Empty;
      public string PartTypes2 { get; set; } = string.Empty;
      public string JointElements { get; set; } = string.Empty;
      public string FittingElements { get; set; } = string.Empty;
      public string MatchCondition { get; set; } = string.Empty;
      public string OptionalMatchCondition { get; set; } = string.Empty;
      public string IsImperialMetric { get; set; } = string.Empty;
    }

    internal JointsControl ParentControl { get; set; }
    internal JointsControl.JointConflictSource Conflict { get; set; }
    public List<TableRow> TableRows { get; set; } = new List<TableRow>();
    /// <summary>
    /// Keyed by TableRow property name. Only presence matters, since every write stores true, and a
    /// column flagged by any one joint shows for all rows.
    /// </summary>
    private Dictionary<string, bool> VisibleColumns { get; set; } = new Dictionary<string, bool>();

    public JointsTableControl(JointsControl parent, JointsControl.JointConflictSource c) {
      ParentControl = parent;
      Conflict = c;
      FillTable();
      InitializeComponent();
      DataContext = this;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void FillTable() {
      // The string table of the main window's source project translates part type codes below.
      // This line dereferences ParentControl and its MainWindow, so both must be set before
      // FillTable runs.
      AppStringTableReader localizer = ParentControl.MainWindow.SourceProject.GetStringTableReader();
      // One builder is reused for every list and cleared before each, so no text carries over from
      // one column into the next.
      StringBuilder s = new StringBuilder();
      foreach (var x in Conflict.Joints) {
        if (x._conflict is ObjectConflict c) {
          if (c.SourceObject is P3dJoint joint) {
            // A column named by a property conflict is shown even when no joint gives it a value.
            x.Properties.ForEach(x => { VisibleColumns[x.Name] = true; });
            TableRow row = new TableRow();
            row.Description = string.IsNullOrEmpty(joint.Description) ? joint.Name : joint.Description;
            VisibleColumns["Description"] = true;
            // Lists are joined with commas and no spaces, so end conditions A and B become "A,B";
            // an empty list leaves the column unflagged and the text empty.
            if(joint.EndConditions1.Count > 0) {
              VisibleColumns["EndConditions1"] = true;
              s.Clear();
              foreach (string x2 in joint.EndConditions1) {
                if (s.Length > 0)
                  s.Append(",");
                s.Append(x2);
              }
              row.EndConditions1 = s.ToString();
            }
            if (joint.EndConditions2.Count > 0) {
              VisibleColumns["EndConditions2"] = true;
              s.Clear();
              foreach (string x2 in joint.EndConditions2) {
                if (s.Length > 0)
                  s.Append(",");
                s.Append(x2);
              }
              row.EndConditions2 = s.ToString();
            }
            if (joint.PartTypes1.Count > 0) {
              VisibleColumns["PartTypes1"] = true;
              s.Clear();
              foreach (string x2 in joint.PartTypes1) {
                // Each code is looked up in the part table and kept unchanged when no entry
                // exists.
                string code = string.Empty;
                if (!localizer.FindLocalizedString(AppStringTableReader.StringTableType.ANODE_PART, x2, ref code))
                  code = x2;
                if (s.Length > 0)
                  s.Append(",");
                s.Append(code);
              }
              row.PartTypes1 = s.ToString();
            }
            if (joint.PartTypes2.Count > 0) {
              VisibleColumns["PartTypes2"] = true;
              s.Clear();
              foreach (string x2 in joint.PartTypes2) {
                string code = string.Empty;
                if (!localizer.FindLocalizedString(AppStringTableReader.StringTableType.ANODE_PART, x2, ref code))
                  code = x2;
                if (s.Length > 0)
                  s.Append(",");
                s.Append(code);
              }
              row.PartTypes2 = s.ToString();
            }
            if (joint.JointElements.Count > 0) {
              VisibleColumns["JointElements"] = true;
              s.Clear();
              // Joint and fitting elements are shown by their part type, translated the same way
              // as the part type lists.
              foreach (P3dJointElement x2 in joint.JointElements) {
                string item = x2.PartType;
                string code = string.Empty;
                if (!localizer.FindLocalizedString(AppStringTableReader.StringTableType.ANODE_PART, item, ref code))
                  code = item;
                if (s.Length > 0)
                  s.Append(",");
                s.Append(code);
              }
              row.JointElements = s.ToString();
            }
            if (joint.FittingElements.Count > 0) {
              VisibleColumns["FittingElements"] = true;
              s.Clear();
              foreach (P3dJointElement x2 in joint.FittingElements) {
                string item = x2.PartType;
                string code = string.Empty;
                if (!localizer.FindLocalizedString(AppStringTableReader.StringTableType.ANODE_PART, item, ref code))
                  code = item;
                if (s.Length > 0)
                  s.Append(",");
                s.Append(code);
              }
              row.FittingElements = s.ToString();
            }
            if (!string.IsNullOrEmpty(joint.MatchCondition)) {
              VisibleColumns["MatchCondition"] = true;
              row.MatchCondition = joint.MatchCondition;
            }
            if (!string.IsNullOrEmpty(joint.OptionalMatchCondition)) {
              VisibleColumns["OptionalMatchCondition"] = true;
              row.OptionalMatchCondition = joint.OptionalMatchCondition;
            }
            // The imperial/metric and slope tolerance columns are always flagged. The offset
            // tolerance column appears only if some joint has a nonzero offset; a zero offset
            // leaves the row at its default 0.
            row.IsImperialMetric = joint.IsImperialMetric ? LocalResources.IDS_PROJECT_COMPARE_YES : LocalResources.IDS_PROJECT_COMPARE_NO;
            VisibleColumns["IsImperialMetric"] = true;
            row.SlopeTolerance = joint.SlopeTolerance;
            VisibleColumns["SlopeTolerance"] = true;
            if (joint.OffsetTolerance != 0) {
              row.OffsetTolerance = joint.OffsetTolerance;
              VisibleColumns["OffsetTolerance"] = true;
            }
            TableRows.Add(row);
            // Linking the conflict lets FindCellConflicts, Accepted and Tooltip reach the source,
            // and the subscription means the conflict's event holds a reference to the row.
            row.JointConflict = x;
            x.PropertyChanged += row.Base_PropertyChanged;
          }
        }
      }
    }
    /// <summary>
    /// Runs once per public TableRow property while the grid builds its columns; the header still
    /// holds the property name at this point, so it can be matched against VisibleColumns.
    /// </summary>
    private void JointsGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
      string name = e.Column.Header.ToString();
      // Properties never flagged, such as Accepted and Tooltip unless a property conflict carries
      // that name, are cancelled and get no column.
      if (!VisibleColumns.ContainsKey(name)) {
        e.Cancel = true;
        return;
      }
      e.Column.IsReadOnly = true;
      // Flagged columns get localized headers; a flagged name outside this chain keeps its
      // property name as the header.
      if(name == "Description") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_NAME;
      } else if (name == "EndConditions1") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_END1;
      } else if (name == "EndConditions2") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_END2;
      } else if (name == "PartTypes1") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_PART1;
      } else if (name == "PartTypes2") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_PART2;
      } else if (name == "JointElements") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_FASTENERS;
      } else if (name == "FittingElements") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_CONNECTION_PART;
      } else if (name == "MatchCondition") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_REQUIRED_MATCHES;
      } else if (name == "OptionalMatchCondition") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_OPTIONAL_MATCHES;
      } else if (name == "IsImperialMetric") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_IMPERIAL_METRIC;
      } else if (name == "SlopeTolerance") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_SLOPE_TOLERANCE;
      } else if (name == "OffsetTolerance") {
        e.Column.Header = LocalResources.IDS_PROJECT_COMPARE_JOINT_COLUMN_OFFSET_TOLERANCE;
      }
    }
    /// <summary>
    /// Finds the conflicts behind a cell through its row container; a cell not inside a row yields
    /// an empty list, never null.
    /// </summary>
    internal static List<JointsControl.JointConflictSource> FindCellConflicts(DataGridCell cell) {
      DataGridRow rowContainer = DataGridRow.GetRowContainingElement(cell);
      if (rowContainer == null)
        return new List<JointsControl.JointConflictSource>();
      return FindCellConflicts(rowContainer.Item as JointsTableControl.TableRow, cell.Column);
    }
    /// <summary>
    /// A row whose conflict is not property-level reports that conflict for every cell. Otherwise
    /// only the property conflict whose name equals the column's SortMemberPath, ignoring case, is
    /// returned. For example, with property conflicts named slopetolerance and offsettolerance, the
    /// SlopeTolerance column yields only the first, and the Description column yields nothing. A
    /// null row, or a row without a conflict, gives an empty list.
    /// </summary>
    internal static List<JointsControl.JointConflictSource> FindCellConflicts(JointsTableControl.TableRow trow, DataGridColumn col) {
      List<JointsControl.JointConflictSource> items = new List<JointsControl.JointConflictSource>();
      if (trow == null)
        return items;
      if (trow.JointConflict == null)
        return items;
      if (trow.JointConflict.Type != ConflictType.PROPERTY) {
        items.Add(trow.JointConflict);
      } else {
        // Matching stops at the first hit, so duplicate names contribute at most one conflict.
        string name = col.SortMemberPath;
        foreach (var ck in trow.JointConflict.Properties) {
          if (string.Compare(name, ck.Name, StringComparison.OrdinalIgnoreCase) == 0) {
            items.Add(ck);
            break;
          }
        }
      }
      return items;
    }

    private void JointsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Same row mapping as the variables grid: each added row brings its joint conflict plus all
      // of its property conflicts, and removed rows are listed only when they carry a conflict.
      Dictionary<object, List<ConflictSource>> select = new();
      List<object> unselect = new();
      foreach (var x in e.AddedItems) {
        JointsTableControl.TableRow row = x as JointsTableControl.TableRow;
        if(row != null) {
          if (row.JointConflict != null) {
            List<ConflictSource> items = new() { row.JointConflict };
            items.AddRange(row.JointConflict.Properties);
            select[x] = items;
          }
        }
      }
      foreach(var x in e.RemovedItems) {
        JointsTableControl.TableRow row = x as JointsTableControl.TableRow;
        if(row != null) {
          if (row.JointConflict != null) {
            unselect.Add(x);
          }
        }
      }
      Conflict.CurrentSelection.OnSelectionChanged(select, unselect);
    }

    private void JointsGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
      // Cell selection is finer. The key is the cell info and the list holds only that cell's
      // conflicts, so a cell without conflicts is left out of the selection, while every removed
      // cell of a table row is passed for unselection.
      Dictionary<object, List<ConflictSource>> select = new();
      List<object> unselect = new();
      foreach (var x in e.AddedCells) {
        JointsTableControl.TableRow row = x.Item as JointsTableControl.TableRow;
        if (row != null) {
          List<ConflictSource> items = new();
          items.AddRange(FindCellConflicts(row, x.Column));
          if (items.Count > 0) {
            select[x] = items;
          }
        }
      }
      foreach (var x in e.RemovedCells) {
        JointsTableControl.TableRow row = x.Item as JointsTableControl.TableRow;
        if (row != null) {
            unselect.Add(x);
        }
      }
      Conflict.CurrentSelection.OnSelectionChanged(select, unselect);
    }
  }
}
