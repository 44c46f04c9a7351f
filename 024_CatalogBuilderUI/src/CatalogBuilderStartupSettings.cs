using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Specialized;

using System.Windows;
using System.Windows.Controls;



namespace CatalogBuilderUI
{
    /// <summary>
    /// serialize/deserialize class
    /// </summary>
    /// 
    [Serializable]
    public class CatalogBuilderStartupSettings
    {
        /// <summary>
        /// A public parameterless constructor is needed by XmlSerializer.
        /// </summary>
        public CatalogBuilderStartupSettings()
        {
        }
        
        /// <summary>
        /// for XML Serialzation
        /// </summary>
        public StringCollection RecentTemplateNames
        {
            // These get-only collections are still filled on deserialization, because
            // XmlSerializer adds items to the existing collection.
            get { return m_TemplateNames; }
        }

        /// <summary>
        /// for XML Serialzation
        /// </summary>
        public StringCollection RecentTemplateFiles
        {
            get { return m_TemplateFiles; }
        }

        internal void CopyFrom(CatalogBuilderStartupSettings other)
        {
            // The other object's collections are shared rather than copied, so later changes on
            // either side show on both.
            m_TemplateNames = other.RecentTemplateNames;
            m_TemplateFiles = other.RecentTemplateFiles;
        }

        /// <summary>
        /// Serializes the settings to an Xml file
        /// </summary>
        /// <param name="filename"></param>
        public void ToXmlFile(string filename)
        {
            XmlSerializer Serializer = new XmlSerializer(typeof(CatalogBuilderStartupSettings));
            // The file is written as UTF-16 and replaced if it exists; an exception here leaves
            // the writer open.
            XmlWriter writer = new XmlTextWriter(filename, System.Text.Encoding.Unicode);
            Serializer.Serialize(writer, this);
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Deserialize the settings from Xml file, if the file doesn't exist then it return null
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static CatalogBuilderStartupSettings FromXmlFile(string filename)
        {
            // Returns null when the file is missing, the root element doesn't match, or reading
            // fails, because all exceptions are swallowed.
            CatalogBuilderStartupSettings Settings = null;

            try
            {
                if (File.Exists(filename))
                {
                    XmlTextReader reader = new XmlTextReader(filename);
                    // DTDs are refused so a settings file can't pull in external entities.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    XmlSerializer Serializer = new XmlSerializer(typeof(CatalogBuilderStartupSettings));
                    if (Serializer.CanDeserialize(reader))
                    {
                        Settings = (CatalogBuilderStartupSettings)Serializer.Deserialize(reader);
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
            }

            return Settings;
        }

        /// <summary>
        /// Add a most recent Catalog Template file to the list
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Path"></param>
        public void AddRecentFile(string Name, string Path)
        {
            AddRecentFile(Name, Path, ref m_TemplateNames, ref m_TemplateFiles);
        }

        /// <summary>
        /// Remove a Most recent file from the list of Most recently used templates
        /// </summary>
        /// <param name="Path"></param>
        public void RemoveRecentFile(string Path)
        {
            RemoveRecentFile(Path, ref m_TemplateNames, ref m_TemplateFiles);
        }

        /// <summary>
        /// Clear all Most recently used files from the list
        /// </summary>
        public void ClearRecentFiles()
        {
            m_TemplateNames.Clear();
            m_TemplateFiles.Clear();
        }

        private void AddRecentFile(string NewName, string NewFile, 
                                    ref StringCollection Names, ref StringCollection Files)
        {
            // A pair is moved to the front only when both the name and the file are already
            // present. The two lists stay aligned only if each name matches its own file index.
            if (Names.Contains(NewName) && Files.Contains(NewFile))
            {
                Names.Remove(NewName);
                Files.Remove(NewFile);
            }

           Names.Insert(0, NewName);
           Files.Insert(0, NewFile);


           // Each list is trimmed to four entries by dropping the oldest, which is the last one.
           if (Names.Count > m_NumOfRecentDisplayed)
               Names.RemoveAt(m_NumOfRecentDisplayed);

           if (Files.Count > m_NumOfRecentDisplayed)
               Files.RemoveAt(m_NumOfRecentDisplayed);
           
        }

        private void RemoveRecentFile(string FilePath,
                              ref StringCollection Names, ref StringCollection Files)
        {
            // The file path decides the index, and the name at that same index is removed, which
            // assumes both lists are kept parallel.
            if (Files.Contains(FilePath))
            {
                int idx = Files.IndexOf(FilePath);
                Names.RemoveAt(idx);
                Files.RemoveAt(idx);
            }
        }

        private const int m_NumOfRecentDisplayed = 4;

        //Template Name, Template File Name
        private StringCollection m_TemplateNames = new StringCollection();
        private StringCollection m_TemplateFiles = new StringCollection(); 
    }
}
