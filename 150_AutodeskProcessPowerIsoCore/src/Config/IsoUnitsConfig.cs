using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Data
{
    // Iso.Data is where 074's iso setup pages (and 030's settings interactor) name these; the second names of a
    // value are the ones those pages use.
    public enum UnitFormat
    {
        Decimal,
        Fractional,
        // feet and inches: 2'-3 1/2"
        Architectural,
        ArchitecturalStacked = Architectural,
        // inches with a fraction, no feet: 27 1/2
        ArchitecturalMod,
        // 2.75E+001
        Scientific,
        // feet and decimal inches: 2'-3.50"
        EngineeringStacked,
        // a decimal in the machine's number format
        WindowsDesktop
    }

    /// <summary>
    /// Decimal places (decimal formats) or the smallest fraction (fractional formats).
    /// </summary>
    public enum Precision
    {
        Zero,
        NoDecimal = Zero,
        ZeroDecimalDigits = Zero,
        One,
        OneDecimalDigit = One,
        Two,
        TwoDecimalDigits = Two,
        Three,
        ThreeDecimalDigits = Three,
        Four,
        FourDecimalDigits = Four,
        FiveDecimalDigits,
        SixDecimalDigits,
        SevenDecimalDigits,
        EightDecimalDigits,
        // whole units
        FractionTo1,
        Halves,
        FractionTo1Over2 = Halves,
        Quarters,
        FractionTo1Over4 = Quarters,
        Eighths,
        FractionTo1Over8 = Eighths,
        Sixteenths,
        FractionTo1Over16 = Sixteenths,
        ThirtySeconds,
        FractionTo1Over32 = ThirtySeconds,
        SixtyFourths,
        FractionTo1Over64 = SixtyFourths,
        FractionTo1Over128,
        FractionTo1Over256
    }
}

namespace Autodesk.ProcessPower.Iso.Config
{
    public partial class IsoConfigDefinition
    {
        public IsoUnitsConfig Units { get; set; } = new IsoUnitsConfig();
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
            int digits = Precision < Precision.FractionTo1 ? (int)Precision : 0;
            if (UnitFormat == UnitFormat.Scientific)
                text = value.ToString("E" + digits, CultureInfo.InvariantCulture);
            else if (UnitFormat == UnitFormat.WindowsDesktop)
                text = value.ToString("F" + digits, CultureInfo.CurrentCulture);
            else if (UnitFormat == UnitFormat.EngineeringStacked)
            {
                int feet = (int)(Math.Abs(value) / 12);
                text = (value < 0 ? "-" : string.Empty) + feet + "'-" + (Math.Abs(value) - feet * 12).ToString("F" + digits, CultureInfo.InvariantCulture) + "\"";
            }
            else if (UnitFormat == UnitFormat.Decimal || Precision < Precision.FractionTo1)
            {
                text = value.ToString("F" + digits, CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(Decimal) && Decimal != ".")
                    text = text.Replace(".", Decimal);
            }
            else
            {
                int denominator = 1 << (Precision - Precision.FractionTo1);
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
