/*
 * WPF one-way value converter that turns a GraphicsThumbnail into its SizeImage; any other value,
 * including null, becomes null, and ConvertBack throws NotImplementedException.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class GraphicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GraphicsThumbnail gt)
            {
                return gt.SizeImage;
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
