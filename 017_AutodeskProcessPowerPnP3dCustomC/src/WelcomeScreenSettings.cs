/*
 * Keeps the welcome screen's do-not-show flag and two most-recent lists, one for specs and one for
 * catalogs. Each list is stored as a pair of parallel StringCollections whose entries at the same
 * index describe one file. New entries go to the front and each collection is trimmed to m_count
 * items, while removal looks up the path and drops the same index from both collections. The whole
 * object is saved and loaded as XML through a static XmlSerializer created on first use.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Serialized class for the Welcome Screen Settings
    /// </summary>
    /// 
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class WelcomeScreenSettings 
    {
        /// <summary>
        /// The upper bound on entries kept in each names and files collection. XmlSerializer writes
        /// only public members, so this private field is not saved.
        /// </summary>
        private int m_count = 10;




        public bool DoNotShow
        {
            get { return m_DoNotShow; }
            set { m_DoNotShow = value; }
        }
        private bool m_DoNotShow = false;
        

        /// <summary>
        /// Get-only, so when reading, the serializer adds the loaded items to this existing
        /// collection instead of assigning a new one.
        /// </summary>
        public StringCollection RecentSpecNames
        {
            get { return m_SpecNames; }
        }
        private StringCollection m_SpecNames = new StringCollection();

        public StringCollection RecentSpecFiles
        {
            get { return m_SpecFiles; }
        }
        private StringCollection m_SpecFiles = new StringCollection();

        public StringCollection RecentCatalogNames
        {
            get { return m_CatalogNames; }
        }
        private StringCollection m_CatalogNames = new StringCollection();

        public StringCollection RecentCatalogFiles
        {
            get { return m_CatalogFiles; }
        }
        private StringCollection m_CatalogFiles = new StringCollection();



        #region ICopy Members

        /// <summary>
        /// Shares the other object's collections rather than copying their items, so later
        /// additions through either object change the same lists.
        /// </summary>
        internal void CopyFrom(WelcomeScreenSettings other)
        {
            m_DoNotShow = other.DoNotShow;
            m_SpecNames = other.RecentSpecNames;
            m_SpecFiles = other.RecentSpecFiles;
            m_CatalogNames = other.RecentCatalogNames;
            m_CatalogFiles = other.RecentCatalogFiles;
        }

        #endregion

        public void ToXmlFile(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            ToXmlStreamWriter(sw);
            sw.Close();
        }

        public void ToXmlStream(Stream stream)
        {
            StreamWriter sw = new StreamWriter(stream);
            ToXmlStreamWriter(sw);
        }

        static XmlSerializer s_serializer = null;
        public void ToXmlStreamWriter(StreamWriter writer)
        {
            if (null == s_serializer)
            {
                s_serializer =
                    new XmlSerializer(typeof(WelcomeScreenSettings));
            }
            s_serializer.Serialize(writer, this);
        }

        static public WelcomeScreenSettings FromXmlFile(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            WelcomeScreenSettings settings = null;
            try
            {
                settings = FromXmlStreamReader(sr);
            }
            finally
            {
                sr.Close();
            }
            return settings;
        }

        static public WelcomeScreenSettings FromXmlStream(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            WelcomeScreenSettings settings = null;
            try
            {
                settings = FromXmlStreamReader(sr);
            }
            finally
            {
                sr.Close();
            }
            return settings;
        }

        static public WelcomeScreenSettings FromXmlStreamReader(StreamReader reader)
        {
        	if (null == s_serializer)
            {
                s_serializer =
                    new XmlSerializer(typeof(WelcomeScreenSettings));
            }

            return (WelcomeScreenSettings)(s_serializer.Deserialize(reader));
        }

        public void AddRecentSpecFile(string SpecName, string SpecFile)
        {
            AddRecentFile(true, SpecName, SpecFile);
        }

        public void AddRecentCatalogFile(string CatalogName, string CatalogFile)
        {
            AddRecentFile(false, CatalogName, CatalogFile);
        }

        /// <summary>
        /// When bIsSpec is true the spec pair of collections is used, otherwise the catalog pair;
        /// the collections are changed in place.
        /// </summary>
        private void AddRecentFile(bool bIsSpec, string Name, string Path)
        {
            if(bIsSpec)
            {
                AddRecentFile(Name, Path, ref m_SpecNames, ref m_SpecFiles);
            }
            else
            {
                AddRecentFile(Name, Path, ref m_CatalogNames, ref m_CatalogFiles);
            }
        }
        public void RemoveRecentFile(bool bIsSpec, string Path)
        {

            if (bIsSpec)
            {
                RemoveRecentFile(Path, ref m_SpecNames, ref m_SpecFiles);
            }
            else
            {
                RemoveRecentFile(Path, 
                    ref m_CatalogNames, ref m_CatalogFiles);
            }
        }

        /// <summary>
        /// Clears both recent lists but leaves DoNotShow as it is.
        /// </summary>
        public void ClearRecentFiles()
        {
            m_SpecNames.Clear();
            m_SpecFiles.Clear();
            m_CatalogNames.Clear();
            m_CatalogFiles.Clear();

        }

        private void AddRecentFile(string NewName, string NewFile, ref StringCollection Names, ref StringCollection Files)
        {
            // Old copies are removed only when both the name and the path already appear, and each
            // Remove takes the first matching item in its own collection. If only one of the two
            // is present, nothing is removed and the pair is added again.
            if (Names.Contains(NewName) && Files.Contains(NewFile))
            {
                Names.Remove(NewName);
                Files.Remove(NewFile);
            }
            
            Names.Insert(0, NewName);
            Files.Insert(0, NewFile);
            
            // With m_count at 10, index m_count is the eleventh item: when ten entries are
            // present, the insert makes eleven, and the oldest one, now last, is dropped.
            if (Names.Count > m_count)
            {
                Names.RemoveAt(m_count);
            }

            if (Files.Count > m_count)
            {
                Files.RemoveAt(m_count);
            }
        }

        private void RemoveRecentFile(string FilePath, ref StringCollection Names, 
            ref StringCollection Files)
        {
            // Relies on the two collections being index-aligned, since the path's position is also
            // used to remove the matching name. A path that isn't listed leaves both collections
            // untouched.
            if (Files.Contains(FilePath))
            {
                int index = Files.IndexOf(FilePath);
                Names.RemoveAt(index);
                Files.RemoveAt(index);
            }
        }
    }
}
