/*
 * Holds three on/off preferences, all false by default, and persists them as XML. A static
 * XmlSerializer is built on first use by either the save or the load path. Loading returns a new
 * instance, and CopyFrom then moves the values into an existing one.
 */
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Serialized class for the Spec Editor Settings
    /// </summary>
    /// 
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class SpecEditorSettings
    {
        public bool PromptForSave
        {
            get { return m_PromptForSave; }
            set { m_PromptForSave = value; }
        }
        private bool m_PromptForSave = false;
        public bool PrintFileDetails
        {
            get { return m_PrintFileDetails; }
            set { m_PrintFileDetails = value; }
        }
        private bool m_PrintFileDetails = false;
        public bool PrintColumnHeaders
        {
            get { return m_PrintColumnHeaders; }
            set { m_PrintColumnHeaders = value; }
        }
        private bool m_PrintColumnHeaders = false;

        #region ICopy Members

        /// <summary>
        /// Copies the three flags by value, so later changes to either instance don't affect the
        /// other.
        /// </summary>
        internal void CopyFrom(SpecEditorSettings other)
        {
            m_PromptForSave = other.PromptForSave;
            m_PrintFileDetails = other.PrintFileDetails;
            m_PrintColumnHeaders = other.PrintColumnHeaders;
        }

        #endregion

        /// <summary>
        /// Creates or overwrites the file at filename and closes it once the serializer has written
        /// the object.
        /// </summary>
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
                    new XmlSerializer(typeof(SpecEditorSettings));
            }
            s_serializer.Serialize(writer, this);
        }

        /// <summary>
        /// The reader is closed in finally whether or not deserialization succeeds; an exception
        /// from the serializer reaches the caller.
        /// </summary>
        static public SpecEditorSettings FromXmlFile(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            SpecEditorSettings settings = null;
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

        /// <summary>
        /// Closing the reader here also closes the caller's stream.
        /// </summary>
        static public SpecEditorSettings FromXmlStream(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            SpecEditorSettings settings = null;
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

        /// <summary>
        /// Flags absent from the XML keep their false default, because the serializer starts from a
        /// newly constructed instance.
        /// </summary>
        static public SpecEditorSettings FromXmlStreamReader(StreamReader reader)
        {
        	if (null == s_serializer)
            {
                s_serializer =
                    new XmlSerializer(typeof(SpecEditorSettings));
            }

            return (SpecEditorSettings)(s_serializer.Deserialize(reader));
        }
    }
}
