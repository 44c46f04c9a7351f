using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class Part
    {
        /// <summary>The properties the catalog marks as part size properties (their PartSizeProperty attribute is true).</summary>
        public StringCollection CustomPartSizePropertyNames
        {
            get
            {
                StringCollection names = new StringCollection();
                foreach (string name in PropertyNames)
                {
                    if (string.Equals(m_row.Table.GetColumnAttribute(name, "PartSizeProperty"), "true", StringComparison.OrdinalIgnoreCase))
                        names.Add(name);
                }
                return names;
            }
        }

        /// <summary>Starts an edit of the part's values; EndEdit ends it.</summary>
        public void BeginEdit()
        {
            m_row.BeginEdit();
        }

        public void EndEdit()
        {
            m_row.EndEdit();
        }

        /// <summary>
        /// A size text of one or more sizes ("6x4"), each in sizeUnits, as shown in the given units (see
        /// NominalDiameter.ToDisplayString); a piece that is no size is kept as it is.
        /// </summary>
        public static string FormatSizeDisplay(string size, Units units, bool displayNativeSize, Units sizeUnits)
        {
            if (string.IsNullOrEmpty(size))
                return string.Empty;
            string[] pieces = size.Split(NominalDiameter.Separators);
            for (int i = 0; i < pieces.Length; i++)
            {
                NominalDiameter nd = default(NominalDiameter);
                if (NominalDiameter.TryParse(pieces[i], null, ref nd, sizeUnits == Units.Metric))
                    pieces[i] = nd.ToDisplayString(null, units, displayNativeSize);
            }
            return string.Join("x", pieces);
        }
    }
}
