/*
 * Defines the zoom range 10 to 400 with 100 as its midpoint, and converts between a zoom
 * percentage and a 0 to 1 slider position. The mapping is linear on each side of 100, so 100 sits
 * at the slider's centre.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public static class SliderBarParameter
    {
        public static double Min = 10.0;
        public static double Mid = 100.0;
        public static double Max = 400.0;
        public static double SnapStep = 1.0;
        /// <summary>
        /// Step used by the zoom buttons; SnapStep is the rounding unit when the slider sets the
        /// zoom.
        /// </summary>
        public static double ButtonSnapStep = 10.0;
    }
    public class ZoomPiecewiseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double x = value is double ? (double)value : SliderBarParameter.Mid;
            x = Clamp(x, SliderBarParameter.Min, SliderBarParameter.Max);

            // For example, 55 maps to 0.25 and 250 to 0.75; input that is not a double counts as
            // 100.
            if (x <= SliderBarParameter.Mid)
                return (x - SliderBarParameter.Min) / (SliderBarParameter.Mid - SliderBarParameter.Min) * 0.5;
            else
                return 0.5 + (x - SliderBarParameter.Mid) / (SliderBarParameter.Max - SliderBarParameter.Mid) * 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double t = value is double ? (double)value : 0.5;
            double x;
            if (t <= 0.5)
                x = SliderBarParameter.Min + (t / 0.5) * (SliderBarParameter.Mid - SliderBarParameter.Min);
            else
                x = SliderBarParameter.Mid + ((t - 0.5) / 0.5) * (SliderBarParameter.Max - SliderBarParameter.Mid);

            // The inverse snaps to whole SnapStep units and clamps to the range, so 0.75 gives
            // 250.
            return Clamp(Math.Round(x / SliderBarParameter.SnapStep) * SliderBarParameter.SnapStep,
                         SliderBarParameter.Min, SliderBarParameter.Max);
        }

        private static double Clamp(double v, double min, double max)
        {
            if (v < min) return min;
            if (v > max) return max;
            return v;
        }
    }
}
