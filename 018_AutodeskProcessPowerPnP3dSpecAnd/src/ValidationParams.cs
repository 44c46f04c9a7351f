/*
 * Holds one bindable Data value as a DependencyObject, so XAML can pass a bound parameter into a
 * ValidationRule. DoubleValueRule reads this value as its allow-empty flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class ValidationParams : DependencyObject
    {
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(ValidationParams), new PropertyMetadata(null));
    }
}
