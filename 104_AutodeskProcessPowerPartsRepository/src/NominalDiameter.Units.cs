namespace Autodesk.ProcessPower.PartsRepository
{
    public partial struct NominalDiameter
    {
        private const double MillimetresPerInch = 25.4;

        /// <summary>The diameter's units as the Units family ("mm" Metric, "in" Imperial, else Other); setting a family sets its units.</summary>
        public Units EUnits
        {
            get { return UnitsOf(Units); }
            set
            {
                if (value == global::Autodesk.ProcessPower.PartsRepository.Units.Metric)
                    Units = Metric;
                else if (value == global::Autodesk.ProcessPower.PartsRepository.Units.Imperial)
                    Units = Imperial;
            }
        }

        /// <summary>What a length in one unit family is multiplied by to give it in the other (1 when either is neither).</summary>
        public static double GetScale(Units from, Units to)
        {
            if (from == global::Autodesk.ProcessPower.PartsRepository.Units.Metric && to == global::Autodesk.ProcessPower.PartsRepository.Units.Imperial)
                return 1 / MillimetresPerInch;
            if (from == global::Autodesk.ProcessPower.PartsRepository.Units.Imperial && to == global::Autodesk.ProcessPower.PartsRepository.Units.Metric)
                return MillimetresPerInch;
            return 1;
        }

        internal static Units UnitsOf(string units)
        {
            if (string.Equals(units, Metric, StringComparison.OrdinalIgnoreCase))
                return global::Autodesk.ProcessPower.PartsRepository.Units.Metric;
            if (string.Equals(units, Imperial, StringComparison.OrdinalIgnoreCase))
                return global::Autodesk.ProcessPower.PartsRepository.Units.Imperial;
            return global::Autodesk.ProcessPower.PartsRepository.Units.Other;
        }
    }
}
