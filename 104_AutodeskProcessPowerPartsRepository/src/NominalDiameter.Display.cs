using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.PartsRepository
{
    public partial struct NominalDiameter : IComparable<NominalDiameter>
    {
        /// <summary>What joins the sizes of a multi-port size ("6x4").</summary>
        public static readonly char[] Separators = { 'x' };

        /// <summary>A diameter with no units (the default value): no size.</summary>
        public bool IsNull
        {
            get { return string.IsNullOrEmpty(Units); }
        }

        /// <summary>The size as shown: inches with a trailing " (2", 0.5"), millimetres with "mm" (50mm); empty when null.</summary>
        public string ToDisplayString()
        {
            if (IsNull)
                return string.Empty;
            string value = Value.ToString("0.####", CultureInfo.CurrentCulture);
            return string.Equals(Units, Imperial, StringComparison.OrdinalIgnoreCase) ? value + "\"" : value + Units;
        }

        public string ToDisplayString(NominalDiameterMap map)
        {
            return ToDisplayString();
        }

        /// <summary>
        /// The size in the sheet's units (converted through the map when they differ), unless the native
        /// size is asked for; other units show the size as it is.
        /// </summary>
        public string ToDisplayString(NominalDiameterMap map, Units units, bool displayNativeSize)
        {
            string target = units == global::Autodesk.ProcessPower.PartsRepository.Units.Imperial ? Imperial : units == global::Autodesk.ProcessPower.PartsRepository.Units.Metric ? Metric : null;
            if (displayNativeSize || IsNull || target == null || string.Equals(Units, target, StringComparison.OrdinalIgnoreCase))
                return ToDisplayString();
            return GetAlternativeND(map).ToDisplayString();
        }

        /// <summary>The size a display string gives (see TryParse, inches when it names no units); a null diameter when it is no size.</summary>
        public static NominalDiameter FromDisplayString(NominalDiameterMap map, string text)
        {
            NominalDiameter nd = default(NominalDiameter);
            TryParse(text, map, ref nd);
            return nd;
        }

        public static bool TryParse(string text, NominalDiameterMap map, ref NominalDiameter nd)
        {
            return TryParse(text, map, ref nd, false);
        }

        /// <summary>
        /// Reads a size: a number, a fraction ("1/2") or both ("1 1/2"), then its units: " or in for inches,
        /// mm for millimetres; without units, millimetres when isMetric, else inches. False when it is no size
        /// (nd is then left as it was).
        /// </summary>
        public static bool TryParse(string text, NominalDiameterMap map, ref NominalDiameter nd, bool isMetric)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            Match match = Regex.Match(text.Trim(), @"^(?:(\d+(?:[.,]\d+)?)(?:\s+(\d+)/(\d+))?|(\d+)/(\d+))\s*(""|in|inch|mm)?$", RegexOptions.IgnoreCase);
            if (!match.Success)
                return false;
            double value;
            if (match.Groups[4].Success)
            {
                value = double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture) / double.Parse(match.Groups[5].Value, CultureInfo.InvariantCulture);
            }
            else
            {
                value = double.Parse(match.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                if (match.Groups[2].Success)
                    value += double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) / double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            }
            if (double.IsInfinity(value) || double.IsNaN(value))
                return false;
            string unit = match.Groups[6].Value.ToLowerInvariant();
            nd = new NominalDiameter(unit == "mm" ? Metric : unit.Length > 0 ? Imperial : isMetric ? Metric : Imperial, value);
            return true;
        }

        /// <summary>
        /// Orders sizes: a null size first; sizes in other units are compared after converting the other
        /// one through the default map.
        /// </summary>
        public int CompareTo(NominalDiameter other)
        {
            if (IsNull || other.IsNull)
                return IsNull == other.IsNull ? 0 : IsNull ? -1 : 1;
            NominalDiameter same = string.Equals(Units, other.Units, StringComparison.OrdinalIgnoreCase) ? other : other.GetAlternativeND(null);
            return Value.CompareTo(same.Value);
        }

        public override string ToString()
        {
            return ToDisplayString();
        }
    }
}
