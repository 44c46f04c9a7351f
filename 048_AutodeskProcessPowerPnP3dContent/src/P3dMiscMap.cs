/*
 * Holds migration settings (three on/off flags, two strings, seven string lists and a hardcode
 * item collection) and saves or loads them as a single XML document. Every setting is a public
 * read-write property, which is what XmlSerializer reads and writes, so the XmlFileName path is
 * stored in the file as well. A single static serializer, built when the class is first used, is
 * shared by every save and load. The parameterless ToXmlFile writes to XmlFileName, so that path
 * must be set first, either through the string constructor or through the property.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Specialized;
using Autodesk.ProcessPower.ObjectManager;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    [Serializable]
    public class P3dMiscMap
    {
        #region Member Variables (15)

        // Class variables 
        private static System.Xml.Serialization.XmlSerializer s_serializer = new System.Xml.Serialization.XmlSerializer(typeof(P3dMiscMap));
        /// <summary>
        /// Target path of the parameterless ToXmlFile; it is set only by the string constructor or
        /// the XmlFileName property.
        /// </summary>
        private string m_xmlFileName;
        private bool m_bAutoCreateActuators;
        private bool m_bEnableHardcodeRules;
        private bool m_bFillEmptyPropertiesToMatch;
        private string m_sRunningText;
        private string m_sISOsubstituter;
        private StringCollection m_scErrorLogProperties;
        private StringCollection m_scPartSizeIdList;
        private StringCollection m_scPartFamilyIdList;
        private StringCollection m_scClassIgnoreList;
        private StringCollection m_scCascadingPortProperties;
        private StringCollection m_scCascadingPortConditions;
        private StringCollection m_scCascadingOrConditions;
        private P3dHardcodeItemCollection m_hardcodeItemCollection;

        #endregion Member Variables

        #region Constructors (2)

        /// <summary>
        /// XmlSerializer runs this constructor before filling properties, so any element missing
        /// from a loaded file keeps the value set here: false flags, empty running text and empty
        /// lists.
        /// </summary>
        public P3dMiscMap()
        {
            m_bAutoCreateActuators = false;
            m_bEnableHardcodeRules = false;
            m_bFillEmptyPropertiesToMatch = false;
            m_sRunningText = string.Empty;
            
            m_scErrorLogProperties = new StringCollection();
            m_scPartSizeIdList = new StringCollection();
            m_scPartFamilyIdList = new StringCollection();
            m_scCascadingPortProperties = new StringCollection();
            m_scCascadingPortConditions = new StringCollection();
            m_scCascadingOrConditions = new StringCollection();
            m_hardcodeItemCollection = new P3dHardcodeItemCollection();
        }
        /// <summary>
        /// Records only the path used by the parameterless ToXmlFile.
        /// </summary>
        public P3dMiscMap(string fileName)
        {
            m_xmlFileName = fileName;
        }

        #endregion Constructors

        #region Properties (14)

        public StringCollection PartSizeIdList
        {
            get { return m_scPartSizeIdList; }
            set { m_scPartSizeIdList = value; }
        }

        public StringCollection PartFamilyIdList
        {
            get { return m_scPartFamilyIdList; }
            set { m_scPartFamilyIdList = value; }
        }

        public string RunningTextProperty
        {
            get { return m_sRunningText; }
            set { m_sRunningText = value; }
        }

        public string ISOsubstituter
        {
            get { return m_sISOsubstituter; }
            set { m_sISOsubstituter = value; }
        }

        public StringCollection ErrorLogPropertyNames
        {
            get { return m_scErrorLogProperties; }
            set { m_scErrorLogProperties = value; }
        }

        public StringCollection ClassNamesIgnoreList
        {
            get { return m_scClassIgnoreList; }
            set { m_scClassIgnoreList = value; }
        }

        public StringCollection CascadingPortProperties
        {
            get { return m_scCascadingPortProperties; }
            set { m_scCascadingPortProperties = value; }
        }

        public StringCollection CascadingPortConditions
        {
            get { return m_scCascadingPortConditions; }
            set { m_scCascadingPortConditions = value; }
        }

        public StringCollection CascadingOrConditions
        {
            get { return m_scCascadingOrConditions; }
            set { m_scCascadingOrConditions = value; }
        }

        public bool AutoCreateActuators
        {
            get { return m_bAutoCreateActuators; }
            set { m_bAutoCreateActuators = value; }
        }

        public bool EnableHardcodeRules
        {
            get { return m_bEnableHardcodeRules; }
            set { m_bEnableHardcodeRules = value; }
        }

        public bool FillEmptyPropertiesToMatch
        {
            get { return m_bFillEmptyPropertiesToMatch; }
            set { m_bFillEmptyPropertiesToMatch = value; }
        }

        /// <summary>
        /// The hardcode rules themselves; they are saved and loaded as part of this object's XML.
        /// </summary>
        public P3dHardcodeItemCollection HardcodeItemCollection
        {
            get { return m_hardcodeItemCollection; }
            set { m_hardcodeItemCollection = value; }
        }

        public string XmlFileName
        {
            get { return m_xmlFileName; }
            set { m_xmlFileName = value; }
        }

        #endregion Properties

        #region Methods (8)

        // Public Methods (8) 

        public void ToXmlFile()
        {
            // Uses whatever XmlFileName holds at the time of the call.
            ToXmlFile(m_xmlFileName);
        }
        public void ToXmlFile(string filename)
        {
            try
            {
                // Creates the target folder first so that opening the StreamWriter does not fail
                // on a missing directory.
                if (!(Directory.Exists(Path.GetDirectoryName(filename))))
                    Directory.CreateDirectory(Path.GetDirectoryName(filename));

                System.IO.StreamWriter file = new System.IO.StreamWriter(filename);
                ToXmlStreamWriter(file);
                // Closing the writer flushes the XML and releases the file.
                file.Close();
            }
            catch (SystemException)
            {
                // Rethrows unchanged, so callers see the original exception and stack trace.
                throw;
            }

        }

        public void ToXmlStream(Stream stream)
        {
            // The writer is left open, so the caller's stream also stays open.
            System.IO.StreamWriter file = new System.IO.StreamWriter(stream);
            ToXmlStreamWriter(file);
        }

        public void ToXmlStreamWriter(StreamWriter writer)
        {
            // Uses the shared static serializer rather than building one per call.
            s_serializer.Serialize(writer, this);
        }


        public static P3dMiscMap FromXmlFile(string filename)
        {
            // Closes the reader whether or not deserialization succeeds, and throw; passes the
            // original exception on.
            System.IO.StreamReader file = new System.IO.StreamReader(filename);
            P3dMiscMap ret = null;

            try
            {
                ret = FromXmlStreamReader(file);
            }
            catch (Exception)
            {
                file.Close();
                throw;
            }
            file.Close();
            return ret;
        }

        public static P3dMiscMap FromXmlStream(Stream stream)
        {
            // Closing this StreamReader also closes the stream the caller passed in.
            System.IO.StreamReader file = new System.IO.StreamReader(stream);
            P3dMiscMap ret = null;

            try
            {
                ret = FromXmlStreamReader(file);

            }
            catch (Exception)
            {
                file.Close();
                throw;
            }
            file.Close();
            return ret;
        }

        public static P3dMiscMap FromXmlStreamReader(StreamReader reader)
        {
            // The cast holds because the shared serializer was built for P3dMiscMap.
            return (P3dMiscMap)s_serializer.Deserialize(reader);

        }


        #endregion Methods
    }
}
