/*
 * Holds four page margins, each defaulting to 20.0, and writes or reads them as XML. Both the save
 * and the load methods use a single XmlSerializer that is created lazily in a static field. The
 * FromXml methods build a new instance from XML, while CopyFrom moves all four values into an
 * existing one.
 */
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Serialized class for the Page Setup Settings
    /// </summary>
    /// 
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class PageSetupSettings 
    {

        public double LeftMargin
        {
            get { return m_LeftMargin; }
            set { m_LeftMargin = value; }
        }
        private double m_LeftMargin = 20.0;

        public double TopMargin
        {
            get { return m_TopMargin; }
            set { m_TopMargin = value; }
        }
        private double m_TopMargin = 20.0;

        public double RightMargin
        {
            get { return m_RightMargin; }
            set { m_RightMargin = value; }
        }
        private double m_RightMargin = 20.0;

        public double BottomMargin
        {
            get { return m_BottomMargin; }
            set { m_BottomMargin = value; }
        }
        private double m_BottomMargin = 20.0;
        
        #region ICopy Members

        /// <summary>
        /// Copies the four margin values, so the two instances stay independent afterwards.
        /// </summary>
        internal void CopyFrom(PageSetupSettings other)
        {
            m_LeftMargin = other.LeftMargin;
            m_TopMargin = other.TopMargin;
            m_RightMargin = other.RightMargin;
            m_BottomMargin = other.BottomMargin;
        }

        #endregion

        public void ToXmlFile(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            ToXmlStreamWriter(sw);
            sw.Close();
        }

        /// <summary>
        /// Writes through a StreamWriter on the caller's stream and does not close it, so the
        /// stream stays open for the caller.
        /// </summary>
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
                    new XmlSerializer(typeof(PageSetupSettings));
            }
            s_serializer.Serialize(writer, this);
        }

        static public PageSetupSettings FromXmlFile(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            PageSetupSettings settings = null;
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
        /// Closing the StreamReader in the finally block also closes the stream passed in, so the
        /// caller can't read from it afterwards.
        /// </summary>
        static public PageSetupSettings FromXmlStream(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            PageSetupSettings settings = null;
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
        /// Throws if the XML does not match this type's shape. A margin element missing from the
        /// XML keeps its 20.0 default, because the field initializers run when the serializer
        /// constructs the instance, before any values are read.
        /// </summary>
        static public PageSetupSettings FromXmlStreamReader(StreamReader reader)
        {
        	if (null == s_serializer)
            {
                s_serializer =
                    new XmlSerializer(typeof(PageSetupSettings));
            }

            return (PageSetupSettings)(s_serializer.Deserialize(reader));
        }
    }
}
