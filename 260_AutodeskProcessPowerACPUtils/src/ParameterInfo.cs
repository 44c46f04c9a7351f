using System.Globalization;

namespace Autodesk.ProcessPower.ACPUtils
{
    /// <summary>
    /// A shape or nozzle dimension: a property with a value type (one of the mgdType codes), a display name and
    /// tooltip, the name of the value it is taken from (Source), whether it is acquired (valueMode) and a mark (Tag).
    /// </summary>
    public class ParameterInfo : PropertyInfo
    {
        public const string mgdTypeLength = "L";
        public const string mgdTypeLengthAllowZero = "L0";
        public const string mgdTypeLinearOffset = "O";
        public const string mgdTypeAngle = "A";
        public const string mgdTypeNumeric = "N";
        public const string mgdTypeBool = "B";
        public const string mgdTypeComboBox = "C";
        public const string mgdTypeHidden = "H";

        public ParameterInfo() { }

        public ParameterInfo(string name, string type, string value)
            : base(name, value)
        {
            Type = type;
        }

        public string Type { get; set; }
        public string DisplayName { get; set; }
        public string Tooltip { get; set; }
        public string Source { get; set; }
        public string Data { get; set; }
        public bool Tag { get; set; }
        public bool? valueMode { get; set; }

        public bool isTypeLength() { return Type == mgdTypeLength; }
        public bool isTypeLengthAllowZero() { return Type == mgdTypeLengthAllowZero; }
        public bool isTypeLinearOffset() { return Type == mgdTypeLinearOffset; }
        public bool isTypeAngle() { return Type == mgdTypeAngle; }
        public bool isTypeNumeric() { return Type == mgdTypeNumeric; }
        public bool isTypeBool() { return Type == mgdTypeBool; }
        public bool isTypeComboBox() { return Type == mgdTypeComboBox; }
        public bool IsHidden() { return Type == mgdTypeHidden; }

        /// <summary>The parameter as the command line lists it: name, type and value ("D:L=1000").</summary>
        public string ToDefinitionString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}={2}", Name, Type, Value);
        }
    }

    /// <summary>Parameters in order, looked up by name (ignoring case); a name not held gives null.</summary>
    public partial class ParameterList : List<ParameterInfo>
    {
        public ParameterInfo this[string name]
        {
            get { return Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Multiplies the value and default of each length parameter by the factor (a unit change).</summary>
        public void Scale(double factor)
        {
            foreach (ParameterInfo pi in this)
            {
                if (!(pi.isTypeLength() || pi.isTypeLengthAllowZero() || pi.isTypeLinearOffset()))
                    continue;
                pi.Value = ScaleValue(pi.Value, factor);
                pi.DefaultValue = ScaleValue(pi.DefaultValue, factor);
            }
        }

        private static string ScaleValue(string value, double factor)
        {
            double d;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return value;
            return (d * factor).ToString("R", CultureInfo.InvariantCulture);
        }

        public ParameterList Copy()
        {
            ParameterList copy = new ParameterList();
            foreach (ParameterInfo pi in this)
                copy.Add((ParameterInfo)pi.Clone());
            return copy;
        }
    }

    /// <summary>What equipment, shapes and nozzles share: a name, a display name, parameters and a mark (Tag).</summary>
    public class BaseInfo : ICloneable
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool Tag { get; set; }
        public ParameterList Parameters { get; set; } = new ParameterList();

        public virtual object Clone()
        {
            BaseInfo copy = (BaseInfo)MemberwiseClone();
            copy.Parameters = Parameters.Copy();
            return copy;
        }

        /// <summary>Gives each parameter without a tooltip its display name (or name) as tooltip.</summary>
        public void InitTooltips()
        {
            foreach (ParameterInfo pi in Parameters)
            {
                if (string.IsNullOrEmpty(pi.Tooltip))
                    pi.Tooltip = string.IsNullOrEmpty(pi.DisplayName) ? pi.Name : pi.DisplayName;
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
        }
    }
}
