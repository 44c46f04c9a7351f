using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The column map of an XDb reference, in order.</summary>
    public class PnPXDbColumnMapCollection : Collection<PnPXDbColumnMapEntry>
    {
    }
}
