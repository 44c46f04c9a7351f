using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /**
    This class is the conversion for the CollapsablePanel's style (IsCollapsable).
    in a CollapsablePanel, there is a button placed on the top right that can
    have 3 styles: Plus (+), Editor, Property.
     **/
    public class  CollapsiblePanelRightButtonStyleConvert : IValueConverter
    {
        public Style PlusButtonStyle { get; set; }
        public Style EditButtonStyle { get; set; }
        public Style PropertyButtonStyle { get; set; }

        public Style DefaultStyle { get; set; }

        /// <summary>
        /// Converts a right button style value into the matching button Style.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Style style = null;
            // The value must be a CollapsiblePanelRightButtonStyle. A null value or another type
            // throws on this unboxing cast. Unlisted enum values get DefaultStyle, and a style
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

        /// <summary>
        /// One-way only. Bindings that write back will throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
