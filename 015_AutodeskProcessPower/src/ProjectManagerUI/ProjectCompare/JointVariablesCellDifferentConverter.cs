/*
 * Marks a cell in the joint variables grid as different: the Value column always counts as
 * different, and any other column only when its row's joint conflict is an object-level conflict.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
  public class JointVariablesCellDifferentConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      DataGridCell cell = value as DataGridCell;
      if (cell == null)
        return false;
      if (cell.Column.SortMemberPath == "Value")
        return true;
      // A cell outside a row container, a row of another type and a row without a conflict all
      // read as unchanged.
      DataGridRow rowContainer = DataGridRow.GetRowContainingElement(cell);
      if (rowContainer == null)
        return false;
      JointVariablesControl.TableRow row = rowContainer.Item as JointVariablesControl.TableRow;
      if (row == null || row.JointConflict == null)
        return false;
      return row.JointConflict._conflict.Type == ProjectManager.ConflictType.OBJECT;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }

}
