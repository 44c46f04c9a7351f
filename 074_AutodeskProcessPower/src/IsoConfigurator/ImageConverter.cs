/*
 * Converts a bound image file name into a BitmapImage loaded through a pack URI from the Resources
 * folder of the PnP3dProjectManagerUI assembly; any failure yields an empty BitmapImage instead of
 * throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Autodesk.ProcessPower.IsoConfigurator
{
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string imageName = value as string;
                return new BitmapImage(new Uri("pack://application:,,,/PnP3dProjectManagerUI;component/Resources/" + imageName));
            }
            catch
            {
                return new BitmapImage();
            }
        }

        /// <summary>
        /// The binding is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
