/*
 * A WPF multi-binding converter that reports whether a ScrollViewer is scrolled fully right. It is
 * one-way only.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace CatalogBuilderUI
{
    public class IsScrolledToEndConverter : IMultiValueConverter
    {
        public object Convert(object[] sender, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first value is read, and it must be a ScrollViewer. Content with no
            // horizontal scroll has both values at 0, so it counts as at the end.
            ScrollViewer scrollViewer = (ScrollViewer)sender[0];
            return scrollViewer.HorizontalOffset == scrollViewer.ScrollableWidth;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
