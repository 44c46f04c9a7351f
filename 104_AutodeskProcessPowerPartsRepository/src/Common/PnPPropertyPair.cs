namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Maps a class property (Name) to a property of the other side (ExternalPropertyName). Used
    /// tells whether the pair takes part in the mapping.
    /// </summary>
    [Serializable]
    public partial class PnPPropertyPair : PnPCollectionItem
    {
        private string m_externalPropertyName = string.Empty;
        private bool m_used = true;

        public string ExternalPropertyName
        {
            get { return m_externalPropertyName; }
            set { m_externalPropertyName = value; }
        }

        public bool Used
        {
            get { return m_used; }
            set { m_used = value; }
        }

        /// <summary>Whether the other side's property is kept in step with the class property.</summary>
        public bool SyncExtProperty { get; set; }

        /// <summary>How values of the class property (Name) are written on the other side (ExternalValueName).</summary>
        public PnPValueMapCollection ValueMaps { get; set; } = new PnPValueMapCollection();

        /// <summary>The value map of the class property's value, or null.</summary>
        public PnPValueMap FindValueMapByName(string value)
        {
            return ValueMaps.Contains(value) ? ValueMaps[value] : null;
        }
    }

    /// <summary>Maps a value of a class property (Name) to the value the other side uses (ExternalValueName).</summary>
    [Serializable]
    public class PnPValueMap : PnPCollectionItem
    {
        public string ExternalValueName { get; set; } = string.Empty;
    }

    [Serializable]
    public class PnPValueMapCollection : PnPGenericNamedCollection<PnPValueMap>
    {
    }

    [Serializable]
    public class PnPPropertyPairCollection : PnPGenericNamedCollection<PnPPropertyPair>
    {
        /// <summary>Removes the pair of the class property; false when there is none.</summary>
        public bool Remove(string name)
        {
            PnPPropertyPair pair = this[name];
            return pair != null && Remove(pair);
        }
    }
}
