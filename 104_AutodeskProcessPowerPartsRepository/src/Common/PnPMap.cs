using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// A named set of class maps (class to external object, with property pairs), kept as an XML
    /// file.
    /// </summary>
    [Serializable]
    public class PnPMap : PnPCollectionItem
    {
        private static XmlSerializer s_serializer = new XmlSerializer(typeof(PnPMap));

        private PnPClassMapCollection m_classPropertyMaps = new PnPClassMapCollection();

        public PnPClassMapCollection ClassPropertyMaps
        {
            get { return m_classPropertyMaps; }
            set { m_classPropertyMaps = value; }
        }

        /// <summary>What the map is for, as its author wrote it.</summary>
        public string Description { get; set; }

        /// <summary>
        /// The map of the class to the external object, or null.
        /// </summary>
        public PnPClassMap FindClassPropertyMap(string className, string externalObjectName)
        {
            return m_classPropertyMaps.FirstOrDefault(map => string.Compare(map.Name, className, StringComparison.OrdinalIgnoreCase) == 0
                && string.Compare(map.ExternalObjectName, externalObjectName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// The first map of the class, or null.
        /// </summary>
        public PnPClassMap FindClassPropertyMapByClassName(string className)
        {
            return m_classPropertyMaps[className];
        }

        /// <summary>
        /// Every map to the external object.
        /// </summary>
        public List<PnPClassMap> FindClassPropertyMapByExternalObjectName(string externalObjectName)
        {
            return m_classPropertyMaps.Where(map => string.Compare(map.ExternalObjectName, externalObjectName, StringComparison.OrdinalIgnoreCase) == 0).ToList();
        }

        public static PnPMap FromXmlFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
                return (PnPMap)s_serializer.Deserialize(reader);
        }

        public void ToXmlFile(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
                s_serializer.Serialize(writer, this);
        }
    }
}
