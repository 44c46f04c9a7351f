using System.Collections;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The map's sizes one by one, each with its display text: for inches and then millimetres, first the
    /// placeholder of no size (0, "Undefined Size"), then each paired size in those units.
    /// </summary>
    public partial class NominalDiameterMap : IEnumerable<NominalDiameterMapEntry>
    {
        public const string UndefinedSize = "Undefined Size";

        public IEnumerator<NominalDiameterMapEntry> GetEnumerator()
        {
            foreach (string units in new[] { NominalDiameter.Imperial, NominalDiameter.Metric })
            {
                yield return new NominalDiameterMapEntry(new NominalDiameter(units, 0), UndefinedSize);
                foreach (KeyValuePair<double, double> pair in m_pairs)
                {
                    NominalDiameter nd = new NominalDiameter(units, units == NominalDiameter.Imperial ? pair.Key : pair.Value);
                    yield return new NominalDiameterMapEntry(nd, nd.ToDisplayString());
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One size of a nominal diameter map and the text it is shown as.</summary>
    public class NominalDiameterMapEntry
    {
        public NominalDiameterMapEntry(NominalDiameter nd, string ndDisplay)
        {
            ND = nd;
            NDDisplay = ndDisplay;
        }

        public NominalDiameter ND { get; }

        public string NDDisplay { get; }
    }
}
