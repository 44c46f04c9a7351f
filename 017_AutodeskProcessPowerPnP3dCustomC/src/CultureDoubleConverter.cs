/*
 * Formats doubles for display and parses edited text back, using GlobalizationService's
 * NumberDisplayCultrulInfo number format both ways and ignoring the binding's culture argument.
 * Convert shows null or DBNull as an empty string, and ConvertBack returns the raw input unchanged
 * whenever the text is empty, unfinished or holds the other separator.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CultureDoubleConverter : IValueConverter
    {
        public object Convert(
            object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            else
            {
                // Only boxed doubles are formatted; an int, decimal or string falls through and is
                // returned as it came.
                if (value is double)
                {
                    double val = (double)value;
                    return GlobalizationService.Format(val, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);
                }
            }

            return value;
        }

        public object ConvertBack(
            object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            string str = value.ToString();
            if (string.IsNullOrWhiteSpace(str))
            {
                return value;
            }

            try
            {
                // Parsing uses the app's display culture, the same culture used in Convert.
                NumberFormatInfo ni = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat;
                string decimalSep = ni.NumberDecimalSeparator;
                // Text such as "3." (with '.' as separator) is returned unparsed, so the separator
                // the user just typed is not lost by a round trip.
                if (str.TrimEnd().EndsWith(decimalSep, StringComparison.Ordinal))
                    return value;

                // The other of '.' and ',' counts as foreign: with '.' as decimal separator "1,5"
                // is returned unparsed. Any other decimal separator makes "." the foreign one.
                string swapSep = decimalSep == "." ? "," : ".";
                if (str.Contains(swapSep))
                    return value;

                return GlobalizationService.Parse(str, ni);
            }
            catch
            {
                // Any exception from parsing leaves the original input in place.
                return value;
            }
        }

    }
}
