// Stand-in for the CAD host's data extraction column model (Autodesk.AutoCAD.DataExtraction.IDxColumn2 / DxColumn2,
// their flags, totals, combine modes and display formats).
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtraction
{
    public enum DxSubTotalMode
    {
        NoTotal = 0,
        Sum = 1,
        Max = 2,
        Min = 3,
        Average = 4,
    }

    public enum DxCombineMode
    {
        Separate = 0,
        Sum = 1,
    }

    [Flags]
    public enum DxColumnFlags
    {
        None = 0,
        Hidden = 1,
        FormulaCol = 2,
        ExternalCol = 4,
        CountCol = 8,
        NameCol = 16,
        HiddenByLink = 32,
    }

    /// <summary>How a column's values are shown: the data type, its unit and a .NET format string.</summary>
    public struct FormatInfo
    {
        public DataType DataType;
        public UnitType UnitType;
        public string Format;

        public FormatInfo(DataType dataType, UnitType unitType, string format)
        {
            DataType = dataType;
            UnitType = unitType;
            Format = format;
        }
    }

    public interface IDxColumn2
    {
        string GlobalName { get; }
        string DisplayName { get; set; }
        DxColumnFlags Flags { get; set; }
        DxSubTotalMode SubTotalMode { get; set; }
        DxCombineMode CombineMode { get; set; }
        string Filter { get; set; }
        FormatInfo FormatInfo { get; set; }
        FormatInfo OriginalFormatInfo { get; }
    }

    public class DxColumn2 : IDxColumn2
    {
        public DxColumn2(string globalName, string displayName, DxColumnFlags flags)
        {
            GlobalName = globalName;
            DisplayName = displayName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public string DisplayName { get; set; }
        public DxColumnFlags Flags { get; set; }
        public DxSubTotalMode SubTotalMode { get; set; }
        public DxCombineMode CombineMode { get; set; }
        public string Filter { get; set; } = string.Empty;
        public FormatInfo FormatInfo { get; set; } = new FormatInfo(DataType.General, UnitType.Unitless, string.Empty);
        public FormatInfo OriginalFormatInfo { get; } = new FormatInfo(DataType.General, UnitType.Unitless, string.Empty);

        /// <summary>For a formula column: the expression over other columns' global names, and as shown to the user.</summary>
        public string Formula { get; set; } = string.Empty;
        public string DisplayedFormula { get; set; } = string.Empty;

        public override string ToString() => DisplayName;
    }

    /// <summary>Report helpers: characters a display name may not hold, and formatting of a value.</summary>
    public static class DxReport
    {
        public static char[] GetInvalidCharsForDispName() => new[] { '[', ']', '\'', '"', '\\', '/', '*', '<', '>', '|', '?' };

        public static object ApplyFormat(object value, FormatInfo info)
        {
            if (value == null || value is DBNull || string.IsNullOrEmpty(info.Format))
                return value;
            return value is IFormattable formattable ? formattable.ToString(info.Format, System.Globalization.CultureInfo.CurrentCulture) : value;
        }
    }
}
