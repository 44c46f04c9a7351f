/*
 * Value converter that turns a CollapsiblePanelRightButtonStyle into one of four Style objects set
 * on the converter, for binding the header's right button style.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class CollapsiblePanelRightButtonStyleConvert : IValueConverter
    {

        public Style PlusButtonStyle { get; set; }
        public Style EditButtonStyle { get; set; }
        public Style PropertyButtonStyle { get; set; }
        public Style DefaultStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Style style = null;

            // Default and any value outside the named cases fall to DefaultStyle; a style property
            // left unset yields null.
            switch ((CollapsiblePanelRightButtonStyle)value)
            {
                case CollapsiblePanelRightButtonStyle.Plus:
                    style = PlusButtonStyle;
                    break;
                case CollapsiblePanelRightButtonStyle.Editor:
                    style = EditButtonStyle;
                    break;
                case CollapsiblePanelRightButtonStyle.Property:
                    style = PropertyButtonStyle;
                    break;
                default:
                    style = DefaultStyle;
                    break;
            }

            return style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: mapping a style back to the enum is not supported.
            throw new NotSupportedException();
        }
    }
}
