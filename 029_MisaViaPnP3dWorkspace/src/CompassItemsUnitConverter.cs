/*
 * WPF value converters that show compass angle strings in the current angular units with a
 * trailing degree sign. CompassItemsUnitConverter maps a whole item list one way only.
 * CompassItemUnitConverter maps a single value and strips the sign again on the way back. Both
 * pass the value through untouched when Utils.IsZeroDoc() is true.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Runtime;

namespace MisaVia.PnP3dWorkspace
{
    class CompassItemsUnitConverter : IValueConverter
    {
        /// <summary>
        /// Returns null for anything that is not a non-empty ObservableCollection&lt;string&gt;.
        /// Empty entries are skipped, and entries that format to the same text are kept once, so
        /// two inputs naming the same angle yield one item.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Utils.IsZeroDoc())
            {
                return value;
            }
            else
            {
                ObservableCollection<string> ary = value as ObservableCollection<string>;
                if (null == ary || ary.Count <= 0)
                {
                    return null;
                }
                ObservableCollection<string> newAry = new ObservableCollection<string>();
                foreach (var sItem in ary)
                {
                    if (!string.IsNullOrEmpty(sItem))
                    {
                        string val = Converter.AngleToString(
                            Converter.StringToAngle(sItem, AngularUnitFormat.Current),
                            AngularUnitFormat.Current, (short)(-1)) + "°";
                        if (!newAry.Contains(val))
                        {
                            newAry.Add(val);
                        }
                    }
                }
                return newAry;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }

    class CompassItemUnitConverter : IValueConverter
    {
        /// <summary>
        /// A null or empty value gives null; otherwise the angle is reformatted in the current
        /// units and "°" is appended.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Utils.IsZeroDoc())
            {
                return value;
            }
            else
            {
                string val = value as string;
                if (string.IsNullOrEmpty(val))
                {
                    return null;
                }
                return Converter.AngleToString(
                    Converter.StringToAngle(val, AngularUnitFormat.Current),
                    AngularUnitFormat.Current, (short)(-1)) + "°";
            }
        }
        /// <summary>
        /// Removes a trailing degree sign and trims, so "15 °" gives "15". The text stays in
        /// display units, and text without the sign is returned as is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (text.EndsWith("°", StringComparison.Ordinal))
            {
                return text.Substring(0, text.Length - 1).Trim();
            }
            return text;
        }
    }
}
