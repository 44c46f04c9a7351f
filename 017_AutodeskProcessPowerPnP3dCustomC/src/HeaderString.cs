using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    [ValueConversion(typeof(string), typeof(string))]
    public class HeaderString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If we have the ListView passed in, do the padding of the header string
            //
            if (parameter != null)
            {
                // The parameter is expected to be the ListView whose width the header spans.
                ListView lv = parameter as ListView;
                // Cast the current Width to an int
                //
                int width = (int)lv.ActualWidth;
                string strValue = value.ToString();
                // ActualWidth is used directly as a character count. For example, width 20 and
                // "Pipe" (length 4) gives pad = (20 - 4) / 2 + 4 = 12, so there are 8 dashes, the
                // text, then 8 more dashes. Text at least as long as the width comes back
                // unpadded.
                int pad = (width - strValue.Length) / 2 + strValue.Length;
                return strValue.PadLeft(pad, '-').PadRight(width, '-');
            }
            else
            {
                // then don't return a padded string
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
