/*
 * WPF multi-value converter that yields true when the first bound value, cast to a ScrollViewer,
 * has its horizontal offset equal to its scrollable width; other values are ignored and
 * ConvertBack throws.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class IsScrolledToEndConverter : IMultiValueConverter
    {
        public object Convert(object[] sender, Type targetType, object parameter, CultureInfo culture)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender[0];
            return (scrollViewer.HorizontalOffset == scrollViewer.ScrollableWidth);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
