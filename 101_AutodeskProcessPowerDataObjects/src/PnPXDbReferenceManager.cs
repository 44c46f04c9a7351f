using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The XDb references of one database, kept in a definition file (.edf, XML) beside the project.
    /// </summary>
    public class PnPXDbReferenceManager
    {
        private PnPXDbReferenceCollection m_references = new PnPXDbReferenceCollection();

        internal PnPXDbReferenceManager(PnPDatabase database)
        {
            Database = database;
        }

        public PnPDatabase Database { get; }

        public PnPXDbReferenceCollection References
        {
            get { return m_references; }
        }

        /// <summary>Replaces the references with those of the definition file.</summary>
        public void LoadXmlFile(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                m_references = (PnPXDbReferenceCollection)new XmlSerializer(typeof(PnPXDbReferenceCollection)).Deserialize(stream);
            }
        }

        /// <summary>Writes the references to the definition file, replacing it.</summary>
        public void ToXmlFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(PnPXDbReferenceCollection)).Serialize(stream, m_references);
            }
        }
    }
}
