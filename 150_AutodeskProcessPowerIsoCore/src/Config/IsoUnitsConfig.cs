using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Config
{
    public partial class IsoConfigDefinition
    {
        public IsoUnitsConfig Units { get; set; } = new IsoUnitsConfig();
    }

    public enum UnitFormat
    {
        Decimal,
        Fractional,
        // feet and inches: 2'-3 1/2"
        Architectural,
        // inches with a fraction, no feet: 27 1/2
        ArchitecturalMod
    }

    /// <summary>
    /// Decimal places (decimal formats) or the smallest fraction (fractional formats).
    /// </summary>
    public enum Precision
    {
        Zero,
        NoDecimal = Zero,
        One,
        Two,
        Three,
        Four,
        Halves,
        Quarters,
        Eighths,
        Sixteenths,
        ThirtySeconds,
        SixtyFourths
    }

    /// <summary>
    /// How one kind of measurement is written: its format, precision, scale and the text around it.
    /// </summary>
    public class IsoUnitsStyle
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public UnitFormat UnitFormat { get; set; }
        [XmlAttribute] public Precision Precision { get; set; }
        [XmlAttribute] public double Scale { get; set; } = 1;
        [XmlAttribute] public string Prefix { get; set; } = string.Empty;
        [XmlAttribute] public string Suffix { get; set; } = string.Empty;
        // the decimal separator
        [XmlAttribute] public string Decimal { get; set; } = ".";

        public IsoUnitsStyle Clone() => (IsoUnitsStyle)MemberwiseClone();

        public void RestoreStyle(IsoUnitsStyle saved)
        {
            UnitFormat = saved.UnitFormat;
            Precision = saved.Precision;
            Scale = saved.Scale;
            Prefix = saved.Prefix;
            Suffix = saved.Suffix;
            Decimal = saved.Decimal;
        }

        /// <summary>
        /// The value (scaled when asked) in the style's format, with its prefix and suffix.
        /// </summary>
        public string Format(double value, bool scale)
        {
            if (scale)
                value *= Scale;
            string text;
            if (UnitFormat == UnitFormat.Decimal || Precision < Precision.Halves)
            {
                int digits = Precision < Precision.Halves ? (int)Precision : 0;
                text = value.ToString("F" + digits, CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(Decimal) && Decimal != ".")
                    text = text.Replace(".", Decimal);
            }
            else
            {
                int denominator = 2 << (Precision - Precision.Halves);
                bool negative = value < 0;
                double inches = Math.Abs(value);
                int feet = 0;
                if (UnitFormat == UnitFormat.Architectural)
                {
                    feet = (int)(inches / 12);
                    inches -= feet * 12;
                }
                long sixteenths = (long)Math.Round(inches * denominator);
                long whole = sixteenths / denominator, numerator = sixteenths % denominator;
                long d = denominator;
                while (numerator > 0 && numerator % 2 == 0)
                {
                    numerator /= 2;
                    d /= 2;
                }
                string fraction = numerator == 0 ? whole.ToString(CultureInfo.InvariantCulture)
                    : whole == 0 ? numerator + "/" + d : whole + " " + numerator + "/" + d;
                text = (negative ? "-" : string.Empty) + (UnitFormat == UnitFormat.Architectural ? feet + "'-" + fraction + "\"" : fraction);
            }
            return (Prefix ?? string.Empty) + text + (Suffix ?? string.Empty);
        }
    }

    /// <summary>
    /// The style names a kind of measurement takes in a metric and in an imperial drawing.
    /// </summary>
    public class IsoUnitsConfigInfo
    {
        [XmlAttribute] public string Metric { get; set; }
        [XmlAttribute] public string Imperial { get; set; }

        public string this[bool isMetric] => isMetric ? Metric : Imperial;
    }

    /// <summary>
    /// The units styles, and which style each kind of measurement is written in.
    /// </summary>
    public class IsoUnitsConfig
    {
        [XmlArrayItem("Style")]
        public Collection<IsoUnitsStyle> Styles { get; set; } = new Collection<IsoUnitsStyle>();

        public IsoUnitsConfigInfo CoordinatesStyle { get; set; } = new IsoUnitsConfigInfo();
        public IsoUnitsConfigInfo DimensionsStyle { get; set; } = new IsoUnitsConfigInfo();
        public IsoUnitsConfigInfo GeneralStyle { get; set; } = new IsoUnitsConfigInfo();
        public IsoUnitsConfigInfo AngleStyle { get; set; } = new IsoUnitsConfigInfo();

        public IsoUnitsConfigInfo this[MeasurementType type]
        {
            get
            {
                switch (type)
                {
                    case MeasurementType.Dimemsion: return DimensionsStyle;
                    case MeasurementType.Angle: return AngleStyle;
                    case MeasurementType.GENERAL: return GeneralStyle;
                    default: return CoordinatesStyle;
                }
            }
        }

        /// <summary>
        /// The style name for the kind of measurement in the units the model gives it.
        /// </summary>
        public string this[MeasurementType type, MeasurementSystems units] => this[type][units[type].IsMetric];

        public string this[MeasurementType type, MeasurementSystems units, bool isMetric] => this[type][isMetric];

        /// <summary>
        /// The style of the name (any case), or none.
        /// </summary>
        public IsoUnitsStyle FindStyle(string name, bool isMetric) =>
            string.IsNullOrEmpty(name) ? null : Styles.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
