/*
 * Constructors for the class map and the property pair, and the map's Owner. Each type has a
 * parameterless constructor and one that sets all of its fields at once, putting empty values
 * where a name or collection argument is null.
 */
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    public partial class PnPClassMap
    {
        public PnPClassMap()
        {
        }

        public PnPClassMap(string name, string externalObjectName, PnPPropertyPairCollection propertyPairs, StringCollection uidPropertyNames)
            : base(name)
        {
            // Null arguments are replaced with empty values, so after this constructor these three
            // fields are not null.
            m_externalObjectName = externalObjectName ?? string.Empty;
            m_propertyPairCollection = propertyPairs ?? new PnPPropertyPairCollection();
            m_uidPropertyNames = uidPropertyNames ?? new StringCollection();
        }

        /// <summary>Who the class map is of (the side that made it), as the map file keeps it.</summary>
        public string Owner { get; set; }
    }

    public partial class PnPPropertyPair
    {
        public PnPPropertyPair()
        {
        }

        public PnPPropertyPair(string name, string externalPropertyName, bool used, bool syncExtProperty, PnPValueMapCollection valueMaps)
            : base(name)
        {
            // A null external name becomes empty as well, so FindPairByExternalPropertyName
            // compares against an empty string rather than null.
            m_externalPropertyName = externalPropertyName ?? string.Empty;
            m_used = used;
            SyncExtProperty = syncExtProperty;
            ValueMaps = valueMaps ?? new PnPValueMapCollection();
        }
    }
}
