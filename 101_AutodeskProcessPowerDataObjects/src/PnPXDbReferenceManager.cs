using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The XDb references of one database with the outside data sources they read from, kept in a definition
    /// file (.edf, XML) beside the project: a part's own file, or the project's XDB.edf holding one project
    /// reference per project part.
    /// </summary>
    [XmlRoot("XDbReferences")]
    public class PnPXDbReferenceManager
    {
        private PnPXDbReferenceCollection m_references = new PnPXDbReferenceCollection();
        private PnPXDbDatasourceCollection m_datasources = new PnPXDbDatasourceCollection();
        private PnPXDbProjectReferenceCollection m_projectReferences = new PnPXDbProjectReferenceCollection();

        public PnPXDbReferenceManager()
        {
            Own();
        }

        internal PnPXDbReferenceManager(PnPDatabase database)
        {
            Database = database;
            Own();
        }

        /// <summary>A copy of another manager (its references and data sources copied), to restore it later.</summary>
        public PnPXDbReferenceManager(PnPXDbReferenceManager other)
        {
            Database = other.Database;
            ProjectPart = other.ProjectPart;
            IsNewXDb = other.IsNewXDb;
            CopyFrom(other);
        }

        [XmlIgnore]
        public PnPDatabase Database { get; set; }

        /// <summary>The project part whose project reference this manager uses.</summary>
        [XmlIgnore]
        public string ProjectPart { get; set; }

        /// <summary>True when the references came from the project's definition file (XDB.edf).</summary>
        [XmlIgnore]
        public bool IsNewXDb { get; set; }

        [XmlElement("XDbReference")]
        public PnPXDbReferenceCollection References
        {
            get { return m_references; }
        }

        [XmlElement("XDbDatasource")]
        public PnPXDbDatasourceCollection Datasources
        {
            get { return m_datasources; }
        }

        [XmlElement("XDbProjectReference")]
        public PnPXDbProjectReferenceCollection ProjectReferences
        {
            get { return m_projectReferences; }
        }

        /// <summary>The project reference of this manager's project part, null when the file holds none.</summary>
        public PnPXDbProjectReference ProjectReference
        {
            get { return m_projectReferences.FirstOrDefault(reference => string.Equals(reference.ProjectPart, ProjectPart, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Replaces the references, data sources and project references with those of the definition file.</summary>
        public void LoadXmlFile(string fileName)
        {
            CopyFrom(Read(fileName));
        }

        /// <summary>Writes the references, data sources and project references to the definition file, replacing it.</summary>
        public void ToXmlFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(PnPXDbReferenceManager)).Serialize(stream, this);
            }
        }

        /// <summary>A manager read from a definition file; null when the file can't be read.</summary>
        public static PnPXDbReferenceManager FromXmlFile(string fileName)
        {
            try
            {
                return Read(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static PnPXDbReferenceManager Read(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (PnPXDbReferenceManager)new XmlSerializer(typeof(PnPXDbReferenceManager)).Deserialize(stream);
            }
        }

        private void CopyFrom(PnPXDbReferenceManager other)
        {
            m_references = new PnPXDbReferenceCollection();
            foreach (PnPXDbReference reference in other.References)
                m_references.Add((PnPXDbReference)reference.Clone());
            m_datasources = new PnPXDbDatasourceCollection();
            foreach (PnPXDbDatasource datasource in other.Datasources)
                m_datasources.Add(new PnPXDbDatasource(datasource.Name) { ConnectionString = datasource.ConnectionString });
            m_projectReferences = new PnPXDbProjectReferenceCollection();
            foreach (PnPXDbProjectReference projectReference in other.ProjectReferences)
            {
                PnPXDbProjectReference copy = new PnPXDbProjectReference { ProjectPart = projectReference.ProjectPart };
                foreach (PnPXDbReference reference in projectReference.References)
                    copy.References.Add((PnPXDbReference)reference.Clone());
                m_projectReferences.Add(copy);
            }
            Own();
        }

        private void Own()
        {
            m_references.Manager = this;
            m_projectReferences.Manager = this;
        }
    }
}
