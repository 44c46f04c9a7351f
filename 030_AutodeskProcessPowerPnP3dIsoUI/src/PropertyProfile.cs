using System.Collections.Generic;
// Class that stores data for a group of properties
// which are ANDed together
namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Properties holds values to match and PropertiesNot values to exclude, with one value per
    /// name in each.
    /// </summary>
    public class PropertyProfile
    {
        public Dictionary<string, string> Properties { get; set; }
        public Dictionary<string, string> PropertiesNot { get; set; }

        public PropertyProfile()
        {
            this.Properties = new Dictionary<string, string>();
            this.PropertiesNot = new Dictionary<string, string>();
        }
    }
}
