using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// What a part and its ports share: values by property name, the property names and descriptions, and the
    /// length units their values are in (those of their NominalUnit: "mm" metric, "in" imperial).
    /// </summary>
    public abstract class PropertyContainer
    {
        public abstract object this[string propertyName] { get; set; }

        public abstract StringCollection PropertyNames { get; }

        public abstract PartProperty GetPropertyDesc(string propertyName);

        public Units LinearUnit
        {
            get { return NominalDiameter.UnitsOf(PropertyNames.Contains("NominalUnit") ? this["NominalUnit"] as string : null); }
            set { this["NominalUnit"] = value == Units.Metric ? NominalDiameter.Metric : value == Units.Imperial ? NominalDiameter.Imperial : null; }
        }
    }
}
