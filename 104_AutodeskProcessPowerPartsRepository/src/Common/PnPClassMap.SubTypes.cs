using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    public partial class PnPClassMap
    {
        /// <summary>The subtypes of the external class the map is limited to (the P&amp;ID-to-3D class mapping); empty: all of them.</summary>
        public StringCollection SubTypes { get; set; } = new StringCollection();
    }
}
