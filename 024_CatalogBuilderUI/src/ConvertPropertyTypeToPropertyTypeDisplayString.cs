/*
 * Implements a one-way WPF value converter that turns a property data-type string into a localized
 * display name. It first maps the string to an index by calling
 * ConvertPropertyTypeToSelectedIndex, then picks the resource string that matches that index.
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Text;

using System.Windows.Data;

namespace CatalogBuilderUI
{
    public class ConvertPropertyTypeToPropertyTypeDisplayString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws InvalidCastException for any non-string value; a null value
            // passes through as a null string.
            string propertyDataType = (string)value;
            ConvertPropertyTypeToSelectedIndex convertPropertyDataType = new ConvertPropertyTypeToSelectedIndex();
            // The index is the same one the selection converter produces, so both converters must
            // agree on the order 0 string, 1 integer, 2 double, 3 boolean, 4 guid.
            int index = (int)convertPropertyDataType.Convert(propertyDataType, null, null, null);
            
            string returnString = string.Empty;
            switch (index)
            {
                // -1 gets its own "undefined" label, while any index outside -1..4 falls to
                // default and yields an empty string.
                case -1:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_UNDEFINED;
                    break;
                case 0:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_STRING;
                    break;
                case 1:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_INTEGER;
                    break;
                case 2:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_DOUBLE;
                    break;
                case 3:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_BOOLEAN;
                    break;
                case 4:
                    returnString = Properties.Resources.IDS_PROPERTYEDITOR_GUID;
                    break;
                default:
                    break;
            }
            return returnString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
