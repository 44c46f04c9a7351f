/*
 * Flags every cell of a name/value grid as different except those in the DisplayName column,
 * treats input that is not a cell as unchanged, and converts one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare {
  public class NameValueCellDifferentConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      DataGridCell cell = value as DataGridCell;
      if (cell == null)
        return false;
      if (cell.Column.SortMemberPath == "DisplayName")
        return false;
      return true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
