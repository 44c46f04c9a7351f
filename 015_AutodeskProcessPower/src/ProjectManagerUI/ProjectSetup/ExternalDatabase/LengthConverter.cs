using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// Subtracts the numeric parameter from the bound width. Example: a ListBox ActualWidth of 300
    /// with parameter 40 gives a TextBox width of 260.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class LengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            double length = 220;
            //The parameter is the length of elements outside of the location component, such as "browse" button and so on.
            //We need consider this length and adjust the available length of the location component.
            if (double.TryParse(value.ToString(), out length))
            {
                double l = 0;
                // If the parameter does not parse, the parsed width is returned unchanged. Both
                // values are parsed with the current culture.
                if (double.TryParse(parameter.ToString(), out l))
                {
                    length = length - l;
                }
            }

            return length;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
