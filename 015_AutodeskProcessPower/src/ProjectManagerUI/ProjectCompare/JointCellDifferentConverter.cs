/*
 * Three WPF converters turn a DataGrid cell from the joints table into display state: whether the
 * cell has conflicts, whether those conflicts are all accepted, and the text of its tooltip. Each
 * converter asks JointsTableControl.FindCellConflicts for the conflicts behind the cell's row and
 * column. Input that is not a cell yields false, or null for the tooltip, and none of the
 * converters converts back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
  public class JointCellDifferentConverter : IMultiValueConverter {
    /// <summary>
    /// Only value[0] is read, and it must be the DataGridCell; any other entries in the array are
    /// ignored.
    /// </summary>
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture) {
      DataGridCell cell = value[0] as DataGridCell;
      if (cell == null)
        return false;
      List<JointsControl.JointConflictSource> items = JointsTableControl.FindCellConflicts(cell);
      return items.Count > 0;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }

  public class JointCellAcceptedConverter : IMultiValueConverter {
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture) {
      DataGridCell cell = value[0] as DataGridCell;
      if (cell == null)
        return false;
      List<JointsControl.JointConflictSource> items = JointsTableControl.FindCellConflicts(cell);
      // All on an empty list is true, so a cell with no conflicts counts as accepted.
      return items.All(x => x.Accepted);
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }

  public class JointCellTooltipConverter : IValueConverter {
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      DataGridCell cell = value as DataGridCell;
      if (cell == null)
        return null;
      List<JointsControl.JointConflictSource> items = JointsTableControl.FindCellConflicts(cell);
      if (items.Count == 0)
        return null;

      // Non-null tooltips are joined with newlines and null ones are skipped, so conflicts with
      // tooltips "A", null and "B" give "A\nB".
      StringBuilder builder = new StringBuilder();
      foreach(var x in items) {
        string tooltip = x.Tooltip;
        if(tooltip != null) {
          if (builder.Length > 0)
            builder.Append("\n");
          builder.Append(tooltip);
        }
      }
      return builder.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
