/*
 * Hosts a two-column grid of row conflicts for one category and keeps the category's acceptance in
 * step with its rows. Grid selection goes to a Selection object owned by this control. The accept
 * button toggles the selected rows and the accept-all button toggles every row; each path updates
 * the category and raises AllAccepted so that bindings refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.ProjectManager;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
    using DataGrid = System.Windows.Controls.DataGrid;

  /// <summary>
  /// Interaction logic for NameValueControl.xaml
  /// </summary>
  public partial class NameValueControl : UserControl, INotifyPropertyChanged {
    public class RowConflict : ConflictSource {
      public string Value { get; set; } = string.Empty;

      public RowConflict(Conflict c, CompareWindow parent) : base(c, parent) {
      }
    }

    private CompareWindow MainWindow { get; set; }
    public ConflictSource CurrentCategory { get; set; }
    public List<RowConflict> CurrentItems { get; set; }
    public Selection CurrentSelection { get; set; } = new Selection();

    public bool AllAccepted {
      // With no item list this reads false, but an empty list reads true, because All over nothing
      // is true.
      get {
        if (CurrentItems != null)
          return CurrentItems.All(x => x.Accepted);
        return false;
      }
      // Setting pushes the value to every item and to the category before notifying.
      set {
        if (CurrentItems != null)
          CurrentItems.ForEach(x => { x.Accepted = value; });
        if (CurrentCategory != null)
          CurrentCategory.Accepted = value;
        OnPropertyChanged("AllAccepted");
      }
    }

    public NameValueControl(CompareWindow mainWnd, ConflictSource category, List<RowConflict> conflicts) {
      MainWindow = mainWnd;
      CurrentCategory = category;
      CurrentItems = conflicts;
      InitializeComponent();
      DataContext = this;
    }

    public void ChangeHeaders(string name, string value) {
      // Looks up the grid named Table and relabels its first two columns; a null or empty argument
      // keeps the current header.
      if(FindName("Table") is DataGrid table) {
        if(!string.IsNullOrEmpty(name))
          table.Columns[0].Header = name;
        if (!string.IsNullOrEmpty(value))
          table.Columns[1].Header = value;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnItemSelectionChanged(object sender, SelectionChangedEventArgs e) {
      CurrentSelection.OnSelectionChanged(sender, e);
    }

    private void OnAcceptClick(object sender, RoutedEventArgs e) {
      // After an un-accept, the category stays accepted while any item is still accepted. With two
      // items, one of them accepted elsewhere, clearing the selected one leaves the category true.
      bool newState = !CurrentSelection.Accepted;
      CurrentSelection.Accepted = newState;
      OnPropertyChanged("AllAccepted");
      if (CurrentCategory != null) {
        if(!newState) {
          if(CurrentItems != null)
            newState = CurrentItems.Any(x => x.Accepted);
        }
        CurrentCategory.Accepted = newState;
      }
    }

    private void OnAcceptAllClick(object sender, RoutedEventArgs e) {
      // Does nothing without a category; otherwise it flips every item based on whether all of
      // them were accepted.
      if (CurrentCategory != null) {
        bool newState = !AllAccepted;
        AllAccepted = newState;
        CurrentCategory.Accepted = newState;
        OnPropertyChanged("AllAccepted");
      }
    }
  }
}
