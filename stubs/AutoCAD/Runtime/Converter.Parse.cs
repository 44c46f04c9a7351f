// Stand-in for the host's text-to-value conversions (Autodesk.AutoCAD.Runtime.Converter.StringToDistance,
// StringToAngle, AngleToString): decimal numbers, feet and inches (1'-2 1/2"), angles in degrees.
using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class Converter
    {
        private static readonly Regex s_feetInches = new Regex(@"^\s*(-)?\s*(?:(\d+(?:\.\d+)?)')?\s*-?\s*(?:(\d+(?:\.\d+)?)?(?:\s*(\d+)/(\d+))?\s*""?)?\s*$");

        public static double StringToDistance(string value)
        {
            return StringToDistance(value, DistanceUnitFormat.Current);
        }

        /// <summary>A distance typed as a number or in feet and inches; throws FormatException for other text.</summary>
        public static double StringToDistance(string value, DistanceUnitFormat format)
        {
            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            Match m = s_feetInches.Match(value ?? string.Empty);
            if (!m.Success || string.IsNullOrWhiteSpace(value) || (!m.Groups[2].Success && !m.Groups[3].Success && !m.Groups[4].Success))
                throw new FormatException("Invalid distance: " + value);
            double feet = m.Groups[2].Success ? double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            double inches = m.Groups[3].Success ? double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
            if (m.Groups[4].Success)
                inches += double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
            double result = feet * 12 + inches;
            return m.Groups[1].Success ? -result : result;
        }

        /// <summary>An angle typed in degrees, in radians; throws FormatException for other text.</summary>
        public static double StringToAngle(string value)
        {
            double d;
            if (!double.TryParse((value ?? string.Empty).Trim().TrimEnd('d', '°'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("Invalid angle: " + value);
            return d * Math.PI / 180;
        }

        /// <summary>An angle in radians as degrees text (precision 4).</summary>
        public static string AngleToString(double value)
        {
            return Math.Round(value * 180 / Math.PI, 4).ToString(CultureInfo.InvariantCulture);
        }
    }
}
