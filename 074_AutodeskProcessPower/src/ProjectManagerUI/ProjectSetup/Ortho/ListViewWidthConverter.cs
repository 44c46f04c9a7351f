/*
 * Narrows a width by a margin passed as the parameter, for one-way bindings only; ConvertBack
 * throws.
 */
using System;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
  public class ListViewWidthConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      double width;
      // For example, 500 with "20" gives 480; a margin of 600 is not below 500, so 500 is
      // returned; non-numeric or non-positive widths give 300.
      if (double.TryParse(value.ToString(), out width) && width > 0)
      {
        double widthMargin;
        if (double.TryParse(parameter.ToString(), out widthMargin) && widthMargin >= 0 && widthMargin < width)
        {
          return width - widthMargin;
        }
        else
        {
          return width;
        }
      }
      else
      {
        return 300;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
