// The use status file of a project part (which extension references are attached), taken from 061's copy
// (XDbReferenceManagerArx), which is not built: 009's XDbReferencePersistManager is the fuller one.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;

namespace XDbReferenceUI
{
    [XmlRoot("XDbReferenceUseStatus", IsNullable = false)]
    public class XDbRefUseStatusPersist
    {
        private string m_prjPartName;

        private StringCollection m_useRefNames;

        /// <summary>
        /// The parameterless constructor is required by XmlSerializer.
        /// </summary>
        public XDbRefUseStatusPersist()
        {
            m_prjPartName = string.Empty;
            m_useRefNames = new StringCollection();
        }

        public XDbRefUseStatusPersist(string sPartName)
        {
            m_prjPartName = sPartName;
            m_useRefNames = new StringCollection();
        }
  
        [XmlAttribute("ProjectPartName")]
        public string PartName
        {
            get { return m_prjPartName; }
            set { m_prjPartName = value; }
        }


        /// <summary>
        /// Getter only: XmlSerializer fills the existing collection on load, which is why both
        /// constructors must create it.
        /// </summary>
        [XmlArray("UsedReferenceNames"), XmlArrayItem("UsedReferenceName", typeof(System.String))]
        public StringCollection UsedReferenceNames
        {
            get { return m_useRefNames; }
        }

        /// <summary>
        /// Derived from the name list, so it is not serialized.
        /// </summary>
        [XmlIgnore]
        public Int32 RefCount 
        { 
            get { return m_useRefNames.Count; } 
        }

        public void AddRefName(string sRefName)
        {
            // Names are kept unique so a reference is recorded once however many times it is
            // found.
            if (!m_useRefNames.Contains(sRefName))
            {
                m_useRefNames.Add(sRefName);
            }
        }

        public void ToXmlFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            StreamWriter sr = null;
            try
            {
                // StreamWriter overwrites an existing file rather than appending.
                sr = new StreamWriter(fileName);
                XmlSerializer serializer = new XmlSerializer(typeof(XDbRefUseStatusPersist));
 
                serializer.Serialize(sr, this );
                sr.Close();
            }				
            finally
            {
                // Close is repeated here so the file is released when serialization throws;
                // closing twice is harmless.
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        public static XDbRefUseStatusPersist FromXmlFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // A null result is only possible for an empty name; callers pass a path they
                // already checked exists.
                return null;
            }

            StreamReader reader = null;
            XmlSerializer ser = null;
            XDbRefUseStatusPersist statusObj = null;            
            try
            {
                reader = new StreamReader(fileName);
                ser = new XmlSerializer(typeof(XDbRefUseStatusPersist));
                // Exceptions from reading or deserializing are not caught here; the caller handles
                // them.
                statusObj = (XDbRefUseStatusPersist)ser.Deserialize(reader);
            }				
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return statusObj;
        }
    }
}
