/*
 * Converts a value's text to the width it takes when drawn bold at size 12, in a font family
 * referenced by a relative path, for sizing buttons to their captions. An optional positive
 * numeric converter parameter is added as fixed extra space, and null input gives 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    [ValueConversion(typeof(string), typeof(double))]
    public class StringLengthConvert : IValueConverter
    {
        /// <summary>
        /// value is a string length of button( text+image + padding)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width = 0;
            if (value == null)
            {
                return width;
            }

            // This is the font size in device-independent units; the measured width scales with
            // it.
            const double _LENGTH = 12; // button Fontsize value
            var button = new System.Windows.Controls.Button();
            // A new, unattached button is created only to supply a DPI scale for FormattedText.
            var dpi = VisualTreeHelper.GetDpi(button);       
            var ft=new FormattedText(value.ToString(),
                        System.Globalization.CultureInfo.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight,
                        new Typeface(new System.Windows.Media.FontFamily("/Fonts/#Artifakt Element"),
                                                 System.Windows.FontStyles.Normal,
                                                 System.Windows.FontWeights.Bold,
                                                 System.Windows.FontStretches.Normal),
                    _LENGTH,
                        System.Windows.Media.Brushes.Black,
                    dpi.PixelsPerDip
                    ).Width;


            // Example: a caption width of 40 with parameter "16" returns 56. A missing,
            // non-numeric, zero or negative parameter leaves the width at 40.
            if (double.TryParse(parameter?.ToString(), out double val1) && val1>0)
                ft = ft + val1;
            return ft;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
