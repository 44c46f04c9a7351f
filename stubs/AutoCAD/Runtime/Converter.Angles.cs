// Stand-in for the host's angle conversions in a unit format (Autodesk.AutoCAD.Runtime.AngularUnitFormat,
// Converter.AngleToString/StringToAngle with a format): angles in radians shown as degrees, radians or gradians.
using System.Globalization;

namespace Autodesk.AutoCAD.Runtime
{
    public enum AngularUnitFormat
    {
        Current = -1,
        Degrees = 0,
        DegreesMinutesSeconds = 1,
        Gradians = 2,
        Radians = 3,
        Surveyors = 4,
    }

    public static partial class Converter
    {
        /// <summary>Degrees for the current, degree and other formats; precision -1 takes 4 places.</summary>
        public static string AngleToString(double value, AngularUnitFormat format, int precision)
        {
            double shown = format == AngularUnitFormat.Radians ? value : format == AngularUnitFormat.Gradians ? value * 200 / Math.PI : value * 180 / Math.PI;
            return Math.Round(shown, precision < 0 ? 4 : precision).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>An angle typed in the format (a trailing ° or d is allowed), in radians; throws FormatException for other text.</summary>
        public static double StringToAngle(string value, AngularUnitFormat format)
        {
            if (format != AngularUnitFormat.Radians && format != AngularUnitFormat.Gradians)
                return StringToAngle(value);
            double d;
            if (!double.TryParse((value ?? string.Empty).Trim().TrimEnd('r', 'g'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("Invalid angle: " + value);
            return format == AngularUnitFormat.Radians ? d : d * Math.PI / 200;
        }
    }
}
