/*
 * XML-serializable list of project item dependencies, each holding a file id, a master id, a
 * dependency type, an item GUID and a project part name. Every read and write path funnels into
 * one static XmlSerializer for the ProjectItemDependencies type. The file and stream variants wrap
 * their target in a StreamWriter or StreamReader and then call ToXmlStreamWriter or
 * FromXmlStreamReader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.VaultService
{
    [Serializable()]
    public class ProjectItemDependencies
    {
        private List<ProjectItemDependency> m_dependencies;

        public ProjectItemDependencies()
        {
            m_dependencies = new List<ProjectItemDependency>();
        }

        /// <summary>
        /// Get-only, yet XmlSerializer still fills it on load by adding items to the list the
        /// constructor created.
        /// </summary>
        public List<ProjectItemDependency> Dependencies
        {
            get
            {
                return m_dependencies;
            }
        }

        public void Add(ProjectItemDependency d)
        {
            m_dependencies.Add(d);
        }

        public void ToXmlFile(string filename)
        {
            StreamWriter writer = new StreamWriter(filename);
            ToXmlStreamWriter(writer);
            // Closing the writer flushes the serialized XML to the file and releases the file.
            writer.Close();
        }
        public void ToXmlStream(Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            ToXmlStreamWriter(writer);
        }
        public void ToXmlStreamWriter(StreamWriter writer)
        {
            s_serializer.Serialize(writer, this);
        }
        public static ProjectItemDependencies FromXmlFile(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            ProjectItemDependencies items= null;
            try
            {
                items = FromXmlStreamReader(reader);
            }
            catch(Exception)
            {
                // The reader is closed before rethrowing so a failed parse does not keep the file
                // open, and the plain throw keeps the original stack.
                reader.Close();
                throw;
            }
            reader.Close();
            return items;
        }
        public static ProjectItemDependencies FromXmlStream(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            ProjectItemDependencies items = null;
            try
            {
                items = FromXmlStreamReader(reader);
            }
            catch (Exception)
            {
                // Closing the StreamReader also closes the caller's stream, on success and on
                // failure alike.
                reader.Close();
                throw;
            }
            reader.Close();
            return items;
        }
        public static ProjectItemDependencies FromXmlStreamReader(StreamReader reader)
        {
            return (ProjectItemDependencies)s_serializer.Deserialize(reader);
        }
        /// <summary>
        /// Shared by all calls; its type argument makes ProjectItemDependencies the root element.
        /// </summary>
        private static XmlSerializer s_serializer = new XmlSerializer(typeof(ProjectItemDependencies));

    }

    [Serializable()]
    public class ProjectItemDependency
    {
        private long m_fileId;
        private long m_masterId;
        private string m_deptype;
        private string m_guid;
        private string m_partname;

        public ProjectItemDependency()
        {
            m_guid = String.Empty;
            // -1 marks an id not yet assigned, so a serialized dependency with no FileId or
            // MasterId element reads back as -1.
            m_fileId = -1;
            m_masterId = -1;
            m_deptype =  String.Empty;
            m_partname =  String.Empty;
        }
        public long FileId
        {
            get { return m_fileId; }
            set { m_fileId = value; }
        }
        public long MasterId
        {
            get { return m_masterId; }
            set { m_masterId = value; }
        }
        /// <summary>
        /// Written as an XML attribute of the dependency element rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public string DependencyType
        {
            get { return m_deptype; }
            set { m_deptype = value; }
        }
        public string ItemGuid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }
        public string ProjectPartName
        {
            get { return m_partname; }
            set { m_partname = value; }
        }
    }
}
