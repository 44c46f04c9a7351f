using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.PnP3dUtilities.ACPAccess
{
    /// <summary>
    /// The properties a property grid shows, in order.
    /// </summary>
    public class PropertyCollection : ObservableCollection<Property>
    {
    }
}
