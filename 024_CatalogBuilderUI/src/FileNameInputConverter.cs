using System;
using System.Windows.Data;
using System.IO;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Returns true only for a name that is not blank after trimming and has no characters invalid
    /// in a file name; a null value throws on Trim.
    /// </summary>
    public class FileNameInputConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strFileName = (string)value;
            bool result = true;

            if (String.IsNullOrEmpty(strFileName.Trim()) || strFileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                result = false;
            }
            return result;

            //no need to check Path.GetInvalidPathChars check
                //if path does not exist, then a new folder will be created

        }

        /// <summary>
        /// One-way converter; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
