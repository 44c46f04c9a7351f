/*
 * Pairs a property's internal name with its display name, plus flags for custom properties and
 * separators. ToString returns DisplayName, so list controls show that text, and Self returns the
 * object itself.
 */
using System.Windows.Forms;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class PropertyPair
    {
        public PropertyPair Self
        {
            get { return this; }
        }
        public string PropertyName { get; set; }
        public string DisplayName { get; set; }

        public bool IsCustom { get; set; }

        public bool NeedSeparator { get; set; }

        public PropertyPair()
        {
            PropertyName = string.Empty;
            DisplayName = string.Empty;

            IsCustom = false;
            NeedSeparator = false;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

}
