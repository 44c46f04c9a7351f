namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// Pairs of nominal diameters that stand for the same pipe size in inches and in millimetres
    /// (NPS and DN). The default map holds the standard pairs, from 1/8" (DN 6) to 80" (DN 2000).
    /// </summary>
    public partial class NominalDiameterMap
    {
        private readonly List<KeyValuePair<double, double>> m_pairs = new List<KeyValuePair<double, double>>();

        private static readonly NominalDiameterMap s_defaultMap = CreateDefaultMap();

        public static NominalDiameterMap DefaultMap
        {
            get { return s_defaultMap; }
        }

        /// <summary>Adds the pair: a size in inches and the same size in millimetres.</summary>
        public void Add(double inches, double millimetres)
        {
            m_pairs.Add(new KeyValuePair<double, double>(inches, millimetres));
        }

        /// <summary>The size in millimetres paired with the size in inches; NaN when the map has none.</summary>
        public double ToMetric(double inches)
        {
            foreach (KeyValuePair<double, double> pair in m_pairs)
            {
                if (Math.Abs(pair.Key - inches) < 1e-6)
                    return pair.Value;
            }
            return double.NaN;
        }

        /// <summary>The size in inches paired with the size in millimetres; NaN when the map has none.</summary>
        public double ToImperial(double millimetres)
        {
            foreach (KeyValuePair<double, double> pair in m_pairs)
            {
                if (Math.Abs(pair.Value - millimetres) < 1e-6)
                    return pair.Key;
            }
            return double.NaN;
        }

        private static NominalDiameterMap CreateDefaultMap()
        {
            NominalDiameterMap map = new NominalDiameterMap();
            double[,] pairs =
            {
                { 0.125, 6 }, { 0.25, 8 }, { 0.375, 10 }, { 0.5, 15 }, { 0.75, 20 }, { 1, 25 }, { 1.25, 32 }, { 1.5, 40 },
                { 2, 50 }, { 2.5, 65 }, { 3, 80 }, { 3.5, 90 }, { 4, 100 }, { 5, 125 }, { 6, 150 }, { 8, 200 }, { 10, 250 },
                { 12, 300 }, { 14, 350 }, { 16, 400 }, { 18, 450 }, { 20, 500 }, { 22, 550 }, { 24, 600 }, { 26, 650 },
                { 28, 700 }, { 30, 750 }, { 32, 800 }, { 34, 850 }, { 36, 900 }, { 40, 1000 }, { 42, 1050 }, { 48, 1200 },
                { 56, 1400 }, { 60, 1500 }, { 64, 1600 }, { 72, 1800 }, { 80, 2000 },
            };
            for (int i = 0; i < pairs.GetLength(0); i++)
                map.Add(pairs[i, 0], pairs[i, 1]);
            return map;
        }
    }
}
