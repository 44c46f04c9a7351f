/*
 * Reads an XML list of block descriptions into memory and looks entries up by position or by name.
 * FromXml deserializes the whole file with XmlSerializer. The XmlType attributes set the element
 * names, and the XmlIgnore members keep Count and both indexers out of the XML. Every lookup
 * returns null instead of throwing when nothing fits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Each public field maps to an XML element of the same name. The parameterless constructor,
    /// which XmlSerializer requires, leaves empty strings and zero ports for elements absent from
    /// the file.
    /// </summary>
    [Serializable]
    [XmlType("block")]
    public class BlockDescription
    {
        public string name;
        public int portCnt;
        public string imageName;
        public BlockDescription()
        {
            name = string.Empty;
            portCnt = 0;
            imageName = string.Empty;
        }
    }

    [Serializable]
    [XmlType("BlockInfoCollection")]
    public class BlockInfoCollection
    {
        public List<BlockDescription> blockInfoList;
        public BlockInfoCollection()
        {
            blockInfoList = new List<BlockDescription>();
        }

        [XmlIgnore]
        public int Count
        {
            get
            {
                return this.blockInfoList.Count;
            }
        }
        [XmlIgnore]
        public BlockDescription this[int index]
        {
            get
            {
                BlockDescription desc = null;

                // An index such as -1 or Count yields null rather than an
                // ArgumentOutOfRangeException.
                if (index >= 0 && index < this.Count)
                {
                     desc = this.blockInfoList[index];
                }

                return desc;
            }
        }

        [XmlIgnore]
        public BlockDescription this[string blockName]
        {
            get
            {
                BlockDescription desc = null;

                // Linear scan using ordinal, case-insensitive comparison, so "valve" finds
                // "Valve"; if names repeat, the first match wins.
                for(int i=0; i<this.Count; i++)
                {
                    BlockDescription cur = this.blockInfoList[i];
                    if (string.Compare(blockName, cur.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        desc = cur;
                        break;
                    }
                }
                return desc;
            }
        }

        public static BlockInfoCollection FromXml(string path)
        {
            // make sure the file exists
            if (!File.Exists(path))
                return null;

            BlockInfoCollection result = null;

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(BlockInfoCollection));
                StreamReader reader = new StreamReader(path);

                result = (BlockInfoCollection)ser.Deserialize(reader);

                reader.Close();
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }
    }
}
