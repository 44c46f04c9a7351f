/*
 * Serves a WPF multi-binding: takes a sequence of doubles and a lower bound, and yields only the
 * values at or above that bound; conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;



namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class MaxSourceConverter : IMultiValueConverter
    {
        #region "Methods"
        public object? Convert(object[] sender, Type targetType, object parameter, CultureInfo culture)
        {
            if (sender == null)
                return null;

            if (!(sender[0] is IEnumerable<double> array) || !(sender[1] is double min_val))
                return DependencyProperty.UnsetValue;

            // The filter is inclusive and runs lazily: for 1, 5, 9 with bound 5, the result is 5
            // and 9.
            return array.Where(s => s >= min_val);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
} // namespace
