/*
 * Maps a property type name to a combo box position and back: 0 is string, 1 integer, 2 double, 3
 * bool and 4 Guid. Convert resolves the text through CatalogBuilder.ConvertStringToType.
 * ConvertBack returns one canonical Type per index, and AddPropertyButton_Click uses it to turn
 * the selected index into the stored type name.
 */
using System;
using System.Windows.Data;

namespace CatalogBuilderUI
{
    public class ConvertPropertyTypeToSelectedIndex : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string sPropertyType = (string)value;
            Type tPropertyType;
            CatalogBuilder.ConvertStringToType(out tPropertyType, value.ToString());

            if (tPropertyType.Equals(typeof(string)))
            {
                return 0;
            }
            else if (tPropertyType.Equals(typeof(int)) || tPropertyType.Equals(typeof(Int16)) ||
                tPropertyType.Equals(typeof(Int32)) || tPropertyType.Equals(typeof(Int64)))
            {
                // Several integer widths share index 1, so a round trip narrows them: an Int64
                // name gives 1, and ConvertBack(1) gives typeof(int).
                return 1;
            }
            else if (tPropertyType.Equals(typeof(double)) || tPropertyType.Equals(typeof(float)))
            {
                return 2;
            }
            else if (tPropertyType.Equals(typeof(bool)) || tPropertyType.Equals(typeof(Boolean)))
            {
                return 3;
            }
            else if (tPropertyType.Equals(typeof(Guid)))
            {
                return 4;
            }
            else
            {
                // Any type not matched above gives -1, which on a combo box means no item is
                // selected.
                return -1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int iSelectedIndex = (int)value;

            if (iSelectedIndex == 0)
            {
                return typeof(string);
            }
            else if (iSelectedIndex == 1)
            {
                return typeof(int);
            }
            else if (iSelectedIndex == 2)
            {
                return typeof(double);
            }
            else if (iSelectedIndex == 3)
            {
                return typeof(bool);
            }
            else if (iSelectedIndex == 4)
            {
                return typeof(Guid);
            }
            else
            {
                // Indexes outside 0 to 4, including -1 for no selection, return null, and the add
                // handler reports that as a type error.
                return null;
            }
        }
    }
}
