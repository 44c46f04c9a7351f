/*
 * Defines list entries that pair a user-visible display name with one format setting: a
 * measurement type string, a decimal delimiter, a date style plus year length, a precision, or a
 * unit format. Each subclass constructor sets the name through the inherited DisplayName property
 * and stores its own setting. ToString returns only that name, so code that renders an item as
 * text shows the label, not the setting.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class DataFormatItem
    {
        private string m_displayName;
        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        /// <summary>
        /// Leaves the name null, so subclasses assign it through the DisplayName property instead
        /// of passing it to a base constructor.
        /// </summary>
        public DataFormatItem()
        {
        }

        /// <summary>
        /// Returns null when no display name was ever assigned.
        /// </summary>
        override public string ToString()
        {
            return m_displayName;
        }
    }

    /// <summary>
    /// CachedInfo keeps one of these as its current measurement item.
    /// </summary>
    public class MeasurementItem : DataFormatItem
    {
        private string m_MeasurementType;
        public string MeasurementType
        {
            get { return m_MeasurementType; }
            set { m_MeasurementType = value; }
        }

        public MeasurementItem(string displayName, string measurementType)
        {
            DisplayName = displayName;
            m_MeasurementType = measurementType;
        }
    }

    public class DecimalItem : DataFormatItem
    {
        private string m_Delimiter;
        public string Delimiter
        {
            get { return m_Delimiter; }
            set { m_Delimiter = value; }
        }

        public DecimalItem(string displayName, string delimiter)
        {
            DisplayName = displayName;
            m_Delimiter = delimiter;
        }
    }

    public class DateItem : DataFormatItem
    {
        /// <summary>
        /// Year length is stored apart from the date style, so the two can be combined freely.
        /// </summary>
        bool m_bIsFourDigitYear;
        Autodesk.ProcessPower.PnP3dIsoDbx.PnPClientIsoSettings.DateStyle m_dateStyle;

        public bool IsFourDigitYear
        {
            get { return m_bIsFourDigitYear; }
            set { m_bIsFourDigitYear = value; }
        }

        public Autodesk.ProcessPower.PnP3dIsoDbx.PnPClientIsoSettings.DateStyle DateStyle
        {
            get { return m_dateStyle; }
            set { m_dateStyle = value; }
        }

        public DateItem(string displayName, bool bIsFourDigitYear, Autodesk.ProcessPower.PnP3dIsoDbx.PnPClientIsoSettings.DateStyle style)
        {
            DisplayName = displayName;
            m_bIsFourDigitYear = bIsFourDigitYear;
            m_dateStyle = style;
        }
    }

    /// <summary>
    /// Precision and unit format values come from the Iso.Data types and are stored as given,
    /// without checks.
    /// </summary>
    public class PrecisionItem : DataFormatItem
    {
        Autodesk.ProcessPower.Iso.Data.Precision m_precision;
        public Autodesk.ProcessPower.Iso.Data.Precision Precision
        {
            get { return m_precision; }
            set { m_precision = value; }
        }

        public PrecisionItem(string displayName, Autodesk.ProcessPower.Iso.Data.Precision precision)
        {
            DisplayName = displayName;
            m_precision = precision;
        }
    }

    public class UnitFormatItem : DataFormatItem
    {
        Autodesk.ProcessPower.Iso.Data.UnitFormat m_formatType;
        public Autodesk.ProcessPower.Iso.Data.UnitFormat FormatType
        {
            get { return m_formatType; }
            set { m_formatType = value; }
        }

        public UnitFormatItem(string displayName, Autodesk.ProcessPower.Iso.Data.UnitFormat formatType)
        {
            DisplayName = displayName;
            m_formatType = formatType;
        }
    }
}
