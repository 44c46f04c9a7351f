namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>A nominal pipe diameter: a size and its units ("in" or "mm", the values parts keep in NominalUnit).</summary>
    public partial struct NominalDiameter
    {
        public const string Imperial = "in";
        public const string Metric = "mm";

        public NominalDiameter(string units, double value)
        {
            Units = units;
            Value = value;
        }

        /// <summary>A size given by its value alone: in inches, as a size read without units (see TryParse).</summary>
        public NominalDiameter(double value)
            : this(Imperial, value)
        {
        }

        public string Units { get; set; }

        public double Value { get; set; }

        /// <summary>
        /// The same size in the other units, as the map (the default map when null) pairs them;
        /// without a pair, the size converted at 25 mm to the inch.
        /// </summary>
        public NominalDiameter GetAlternativeND(NominalDiameterMap map = null)
        {
            NominalDiameterMap pairs = map ?? NominalDiameterMap.DefaultMap;
            if (string.Equals(Units, Metric, StringComparison.OrdinalIgnoreCase))
            {
                double inches = pairs.ToImperial(Value);
                return new NominalDiameter(Imperial, double.IsNaN(inches) ? Value / 25.0 : inches);
            }
            double millimetres = pairs.ToMetric(Value);
            return new NominalDiameter(Metric, double.IsNaN(millimetres) ? Value * 25.0 : millimetres);
        }
    }
}
