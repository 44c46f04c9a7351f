// Stand-in for the CAD host's unit conversions (Autodesk.AutoCAD.Runtime.Converter, DistanceUnitFormat): a distance in
// drawing units (inches for architectural) as text.
namespace Autodesk.AutoCAD.Runtime
{
    public enum DistanceUnitFormat
    {
        Current = -1,
        Scientific = 1,
        Decimal = 2,
        Engineering = 3,
        Architectural = 4,
        Fractional = 5,
    }

    public static partial class Converter
    {
        /// <summary>The host's default linear precision (LUPREC), taken when precision is -1.</summary>
        private const int DefaultPrecision = 4;

        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            if (precision < 0)
                precision = DefaultPrecision;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            switch (format)
            {
                case DistanceUnitFormat.Scientific:
                    return value.ToString("E" + precision, culture);
                case DistanceUnitFormat.Architectural:
                {
                    // feet and inches with the inch fraction in steps of 1/2^precision: 14.5 -> 1'-2 1/2"
                    int denominator = 1 << precision;
                    long steps = (long)Math.Round(Math.Abs(value) * denominator);
                    long feet = steps / (12 * denominator);
                    long rest = steps % (12 * denominator);
                    long inches = rest / denominator;
                    long numerator = rest % denominator;
                    int divisor = denominator;
                    while (numerator != 0 && numerator % 2 == 0) { numerator /= 2; divisor /= 2; }
                    string sign = value < 0 && steps != 0 ? "-" : string.Empty;
                    string fraction = numerator == 0 ? string.Empty : " " + numerator + "/" + divisor;
                    return sign + feet + "'-" + inches + fraction + "\"";
                }
                default:
                    return value.ToString("F" + precision, culture);
            }
        }
    }
}
