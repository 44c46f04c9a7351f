using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Reads the number a text starts with, as sizes are written: "4", "100 mm", "2.5in", "3/4\"",
    /// "1 1/2\"" (a whole number and a fraction), with an optional sign; decimal point as in the
    /// invariant culture.
    /// </summary>
    public static class NumberExtractor
    {
        private static readonly Regex s_number = new Regex(@"^\s*([-+]?)(?:(\d+)\s+(\d+)\s*/\s*(\d+)|(\d+)\s*/\s*(\d+)|(\d*\.?\d+))");

        /// <summary>False (value 0) when the text does not start with a number.</summary>
        public static bool GetDoubleValue(out double value, string text)
        {
            value = 0;
            if (string.IsNullOrEmpty(text))
                return false;
            Match match = s_number.Match(text);
            if (!match.Success)
                return false;
            if (match.Groups[2].Success)
                value = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) + Fraction(match.Groups[3].Value, match.Groups[4].Value);
            else if (match.Groups[5].Success)
                value = Fraction(match.Groups[5].Value, match.Groups[6].Value);
            else
                value = double.Parse(match.Groups[7].Value, CultureInfo.InvariantCulture);
            if (double.IsInfinity(value) || double.IsNaN(value))
            {
                value = 0;
                return false;
            }
            if (match.Groups[1].Value == "-")
                value = -value;
            return true;
        }

        private static double Fraction(string numerator, string denominator)
        {
            return double.Parse(numerator, CultureInfo.InvariantCulture) / double.Parse(denominator, CultureInfo.InvariantCulture);
        }
    }
}
