using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Maps a class (Name) to an object of the other side (ExternalObjectName), with the pairs of
    /// their properties and the names of the properties that identify an object.
    /// </summary>
    [Serializable]
    public partial class PnPClassMap : PnPCollectionItem
    {
        private string m_externalObjectName = string.Empty;
        private StringCollection m_uidPropertyNames = new StringCollection();
        private PnPPropertyPairCollection m_propertyPairCollection = new PnPPropertyPairCollection();

        public string ExternalObjectName
        {
            get { return m_externalObjectName; }
            set { m_externalObjectName = value; }
        }

        public StringCollection UIDPropertyNames
        {
            get { return m_uidPropertyNames; }
            set { m_uidPropertyNames = value; }
        }

        public PnPPropertyPairCollection PropertyPairCollection
        {
            get { return m_propertyPairCollection; }
            set { m_propertyPairCollection = value; }
        }

        /// <summary>
        /// The pair of the class property, or null.
        /// </summary>
        public PnPPropertyPair FindPairByClassPropertyName(string propertyName)
        {
            return m_propertyPairCollection[propertyName];
        }

        /// <summary>
        /// The first pair mapped to the external property (names compare without case), or null.
        /// </summary>
        public PnPPropertyPair FindPairByExternalPropertyName(string externalPropertyName)
        {
            return m_propertyPairCollection.FirstOrDefault(pair => string.Compare(pair.ExternalPropertyName, externalPropertyName, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }

    [Serializable]
    public class PnPClassMapCollection : PnPGenericNamedCollection<PnPClassMap>
    {
    }
}
