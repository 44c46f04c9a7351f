/*
 * Shows or hides a row's reducer checkbox from two bound values: a part type string at index 0 and
 * a special-row flag at index 1. The checkbox is hidden for special rows and for the Pipe type,
 * which is compared ordinally and ignoring case. It is visible otherwise, and converting back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class AddReducerVisConverter : IMultiValueConverter
    {
        public object Convert(object[] sender, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (sender == null)
            {
                return null;
            }
            string strPartType = sender[0] as string;
            // The unboxing cast requires index 1 to hold a bool.
            bool isSpccialRow = (bool)sender[1];
            // for special row, hide the checkbox
            if (isSpccialRow)
            {
                return Visibility.Hidden;
            }
            // for pipe part type, hide the checkbox 
            if ( String.Compare(strPartType, "Pipe", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
