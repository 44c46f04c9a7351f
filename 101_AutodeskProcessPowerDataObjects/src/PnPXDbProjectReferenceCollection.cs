using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The project references of a definition file, one per project part.</summary>
    public class PnPXDbProjectReferenceCollection : Collection<PnPXDbProjectReference>
    {
    }
}
