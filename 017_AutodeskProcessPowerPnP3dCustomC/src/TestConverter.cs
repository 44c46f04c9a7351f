using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// The spec viewer's cell converter (Helper_SpecViewer): shows the property value, the first binding; the
    /// second, the search box text, only makes the cell re-evaluate as the search changes.
    /// </summary>
    public class TestConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.Length > 0 && values[0] != null ? values[0].ToString() : string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
