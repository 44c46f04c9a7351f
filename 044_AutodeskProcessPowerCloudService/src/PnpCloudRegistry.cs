using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// The XML root element is named PnPCloudConfig rather than the class name, so files written by
    /// ToXmlFile carry that element and CanDeserialize only accepts that root.
    /// </summary>
    [Serializable, XmlType("PnPCloudConfig", IncludeInSchema = false)]
    public class PnpCloudRegistry
    {
        /// <summary>
        /// Starts empty rather than null so a default-constructed or partly deserialized object
        /// still returns a string.
        /// </summary>
        private string m_P360APiRoot = string.Empty;

        /// <summary>
        /// The parameterless constructor is required by XmlSerializer for deserialization.
        /// </summary>
        public PnpCloudRegistry() { }

        public PnpCloudRegistry(string p360root)
        {
            m_P360APiRoot = p360root;
        }

        public string P360ApiRoot
        {
            get { return m_P360APiRoot; }
            set { m_P360APiRoot = value; }
        }

        /// <summary>
        /// Serializes this object's properties to an XML file, restoring using calling <see cref="FromXmlFile" /> method.
        /// </summary>
        /// <param name="filename">Name of file to write</param>
        public void ToXmlFile(string filename)
        {
            // The writer is not in a using block, so an exception from serialization leaves the
            // file handle open until collection.
            StreamWriter writer = new StreamWriter(filename);
            ToXmlStreamWriter(writer);
            writer.Close();
        }

        private void ToXmlStream(Stream stream)
        {
            // Closing this writer also closes the caller's stream.
            StreamWriter writer = new StreamWriter(stream);
            ToXmlStreamWriter(writer);
            writer.Close();
        }

        private void ToXmlStreamWriter(StreamWriter writer)
        {
            s_serializer.Serialize(writer, this);
        }

        /// <summary>
        /// Tests to see if this filename can be deserialized into an PnpCloudRegistry object.
        /// </summary>
        /// <param name="filename">Name of file containing PnpCloudRegistry object.</param>
        /// <returns>True if serialized object can be deserialized using the FromXmlFile method</returns>
        public static bool CanDeserialize(string filename)
        {
            // Any failure, such as a missing file or unreadable content, is reported as false
            // instead of throwing.
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(filename);
                return CanDeserialize(reader);
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return false;
        }

        private static bool CanDeserialize(Stream stream)
        {
            // The stream is closed only when the check throws; on success the caller's stream
            // stays open.
            StreamReader reader = new StreamReader(stream);
            try
            {
                return CanDeserialize(reader);
            }
            catch
            {
                reader.Close();
            }
            return false;
        }

        /// <summary>
        /// Tests to verify if this is a valid serialized PnpCloudRegistry object
        /// </summary>
        /// <param name="reader">Opened stream reader to test</param>
        /// <returns>True if serialized object can be deserialized using the FromXmlFile method</returns>
        public static bool CanDeserialize(StreamReader reader)
        {
            XmlTextReader xmlReader = new XmlTextReader(reader);
            // Clearing the resolver stops the reader from fetching external DTDs or entities while
            // probing the file.
            xmlReader.XmlResolver = null;
            return s_serializer.CanDeserialize(xmlReader);
        }

        /// <summary>
        /// Restores a configuration object from an XML file.
        /// </summary>
        /// <param name="filename">Name of file to restore object</param>
        /// <returns>PnpCloudRegistry object read from file</returns>
        public static PnpCloudRegistry FromXmlFile(string filename)
        {
            // Opening the file is outside the try, so a missing file throws before any reader
            // exists to close.
            StreamReader reader = new StreamReader(filename);
            PnpCloudRegistry p = null;
            try
            {
                p = FromXmlStreamReader(reader);
            }
            catch (Exception)
            {
                reader.Close();
                // Rethrow after closing so the caller still sees the original deserialization
                // error.
                throw;
            }
            reader.Close();
            return p;
        }

        private static PnpCloudRegistry FromXmlStreamReader(StreamReader reader)
        {
            return (PnpCloudRegistry)s_serializer.Deserialize(reader);
        }

        /// <summary>
        /// A single shared serializer avoids rebuilding the XML serialization code on every read
        /// and write.
        /// </summary>
        internal static XmlSerializer s_serializer = new XmlSerializer(typeof(PnpCloudRegistry));
    }
}
