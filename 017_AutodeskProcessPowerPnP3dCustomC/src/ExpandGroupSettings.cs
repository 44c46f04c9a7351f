/*
 * Keeps a set of part ids for each catalog name and saves or loads that set as XML. Add merges ids
 * into any entry with the same catalog name, or appends the given entry if there is none. Remove
 * takes ids out of matching entries, and IsNotIncluded answers whether a catalog and part id pair
 * is recorded. One XmlSerializer per class is kept in a static field, built on first use by
 * whichever of the write or read paths runs first, and shared by both.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Serialized class for the Expanded Group Settings
    /// </summary>
    /// 
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ExpandGroupSettings
    {
        /// <summary>
        /// Get-only, so when reading, the XmlSerializer adds items to this existing list rather
        /// than assigning a new one.
        /// </summary>
        public List<CatalogPartIds> CatalogPartIds
        {
            get { return m_CatalogPartIds; }
        }
        private List<CatalogPartIds> m_CatalogPartIds = new List<CatalogPartIds>();

        /// <summary>
        /// The loop does not stop at the first match, so every entry with this catalog name gets
        /// the new ids. Example: an entry for "Pipe" holding 1, 2, merged with an argument for
        /// "Pipe" holding 2, 3, ends up with 1, 2, 3, because ids already present are skipped. With
        /// no match, the argument object itself is stored, so later merges change the caller's
        /// instance.
        /// </summary>
        public void Add(CatalogPartIds CatalogPartIds)
        {
            bool bFound = false;
            foreach (CatalogPartIds cpids in m_CatalogPartIds)
            {
                if (cpids.CatalogName == CatalogPartIds.CatalogName)
                {
                    System.Collections.ArrayList pids = cpids.PartIds;
                    foreach (int id in CatalogPartIds.PartIds)
                    {
                        if (!pids.Contains(id))
                        {
                            pids.Add(id);
                        }
                    }
                    cpids.PartIds = pids;
                    bFound = true;
                }
            }

            if (!bFound)
            {
                m_CatalogPartIds.Add(CatalogPartIds);
            }
        }

        /// <summary>
        /// Removes ids from every entry with the given catalog name; ids that are not present are
        /// ignored, and an entry left with no ids stays in the list. Example: "Pipe" holding 1, 2,
        /// 3, minus 2 and 5, leaves 1, 3.
        /// </summary>
        public void Remove(CatalogPartIds CatalogPartIds)
        {
            foreach (CatalogPartIds cpids in m_CatalogPartIds)
            {
                if (cpids.CatalogName == CatalogPartIds.CatalogName)
                {
                    System.Collections.ArrayList pids = cpids.PartIds;
                    foreach (int id in CatalogPartIds.PartIds)
                    {
                        if (pids.Contains(id))
                        {
                            pids.Remove(id);
                        }
                    }
                    cpids.PartIds = pids;
                }
            }
        }


        /// <summary>
        /// Returns true when the part id is listed under an entry with exactly this catalog name,
        /// using an ordinal, case-sensitive string comparison; any other pairing, or an empty list,
        /// gives false.
        /// </summary>
        public bool IsNotIncluded(string CatalogName, int PartId )
        {
            foreach (CatalogPartIds cpids in m_CatalogPartIds)
            {
                if ((cpids.CatalogName == CatalogName) && (cpids.PartIds.Contains(PartId)))
                {
                    return true;
                }
            }
            return false;
        }

        #region ICopy Members

        /// <summary>
        /// Takes over the other object's list reference rather than copying its entries, so both
        /// objects then share and change the same list.
        /// </summary>
        internal void CopyFrom(ExpandGroupSettings other)
        {
            m_CatalogPartIds = other.CatalogPartIds;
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
                    new XmlSerializer(typeof(ExpandGroupSettings));
            }
            s_serializer.Serialize(writer, this);
        }

        /// <summary>
        /// The reader is closed in the finally block even when deserialization throws; in that case
        /// the exception reaches the caller and nothing is returned.
        /// </summary>
        static public ExpandGroupSettings FromXmlFile(string filename)
        {
            StreamReader sr = new StreamReader(filename);
            ExpandGroupSettings settings = null;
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

        static public ExpandGroupSettings FromXmlStream(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            ExpandGroupSettings settings = null;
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

        static public ExpandGroupSettings FromXmlStreamReader(StreamReader reader)
        {
        	if (null == s_serializer)
            {
                s_serializer =
                    new XmlSerializer(typeof(ExpandGroupSettings));
            }

            return (ExpandGroupSettings)(s_serializer.Deserialize(reader));
        }
    }


    /// <summary>
    /// Data members, only for serialization
    /// </summary>
    /// 
    public class CatalogPartIds
    {

        #region Getter/Setters


        public string CatalogName
        {
            get { return m_CatalogName; }
            set { m_CatalogName = value; }
        }
        private string m_CatalogName = string.Empty;

        public System.Collections.ArrayList PartIds
        {
            get { return m_PartIds; }
            set { m_PartIds = value; }
        }

        private System.Collections.ArrayList m_PartIds = new System.Collections.ArrayList();

        #endregion
                
        #region ICopy Members

        internal void CopyFrom(CatalogPartIds other)
        {
            m_CatalogName = other.CatalogName;
            m_PartIds = other.PartIds;
        }

        public CatalogPartIds()
        {
        }

        public CatalogPartIds(string CatalogName, System.Collections.ArrayList PartIds)
        {
            m_CatalogName = CatalogName;
            m_PartIds = PartIds;
        }
        #endregion

    }
}
