/*
 * Builds a name/value table for the variables of one joint conflict and forwards grid selection to
 * that conflict's shared selection. The constructor fills TableRows from each object conflict in
 * Conflict.Joints before InitializeComponent, so the grid binds to a complete list. A plain List
 * raises no change notifications, so rows added later would not appear. Each row subscribes to its
 * source conflict, so acceptance changes reach the row's Accepted binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerConflict;
using Autodesk.ProcessPower.Common;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
  /// <summary>
  /// Interaction logic for JointVariablesControl.xaml
  /// </summary>
  public partial class JointVariablesControl : UserControl, INotifyPropertyChanged {
    /// <summary>
    /// One grid row tied to a single joint conflict; Accepted and Tooltip read through to that
    /// conflict and fall back to false and null when it is absent.
    /// </summary>
    public class TableRow : INotifyPropertyChanged {
      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Attached in FillTable: re-raises the source's Accepted or AllAccepted change as this row's
      /// Accepted, because the getter reads the conflict's AllAccepted and has no stored value of
      /// its own to notify from.
      /// </summary>
      internal void Base_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == "Accepted" || e.PropertyName == "AllAccepted")
          OnPropertyChanged("Accepted");
      }
      internal JointsTableControl Parent { get; set; }
      public string Name { get; set; } = string.Empty;
      public string Value { get; set; } = string.Empty;
      public bool Accepted {
        get {
          if (JointConflict == null)
            return false;
          return JointConflict.AllAccepted;
        }
      }
      internal JointsControl.JointConflictSource JointConflict { get; set; }
      public string Tooltip {
        get {
          if (JointConflict != null)
            return JointConflict.Tooltip;
          return null;
        }
      }
      public event PropertyChangedEventHandler PropertyChanged;
    }

    internal JointsControl ParentControl { get; set; }
    internal JointsControl.JointConflictSource Conflict { get; set; }
    public List<TableRow> TableRows { get; set; } = new List<TableRow>();

    public JointVariablesControl(JointsControl parent, JointsControl.JointConflictSource c) {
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
      foreach(var x in Conflict.Joints) {
        // Only object conflicts produce rows. A SourceObject that is not a string leaves Value
        // null, and TRUE or FALSE in any letter case becomes the localized yes or no text.
        if (x._conflict is ObjectConflict c) {
          string s = c.SourceObject as string;
          if (string.Compare(s, "TRUE", StringComparison.OrdinalIgnoreCase) == 0)
            s = LocalResources.IDS_PROJECT_COMPARE_YES;
          else if (string.Compare(s, "FALSE", StringComparison.OrdinalIgnoreCase) == 0)
            s = LocalResources.IDS_PROJECT_COMPARE_NO;
          TableRow row = new TableRow() { Name = x.DisplayName, Value = s, JointConflict = x };
          TableRows.Add(row);
          x.PropertyChanged += row.Base_PropertyChanged;
        }
      }
    }

    private void JointsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Each newly selected row maps to its joint conflict followed by that conflict's property
      // conflicts. Removed rows are listed only if they carry a conflict, and both sets are passed
      // in a single call.
      Dictionary<object, List<ConflictSource>> select = new();
      List<object> unselect = new();
      foreach (var x in e.AddedItems) {
        JointVariablesControl.TableRow row = x as JointVariablesControl.TableRow;
        if(row != null) {
          if (row.JointConflict != null) {
            List<ConflictSource> items = new() { row.JointConflict };
            items.AddRange(row.JointConflict.Properties);
            select[x] = items;
          }
        }
      }
      foreach(var x in e.RemovedItems) {
        JointVariablesControl.TableRow row = x as JointVariablesControl.TableRow;
        if(row != null) {
          if (row.JointConflict != null) {
            unselect.Add(x);
          }
        }
      }
      Conflict.CurrentSelection.OnSelectionChanged(select, unselect);
    }
  }
}
