/*
 * XML-serializable list of block descriptions, each holding a name, a port count and an image
 * name. FromXml loads the whole list, and callers look entries up by position or by name. Both
 * indexers return null instead of throwing when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    [System.SerializableAttribute()]
    [XmlType("BlockInfoCollection")]
    public class BlockInfoCollection
    {
        // Fields
        public List<BlockDescription> blockInfoList;

        // Methods
        public BlockInfoCollection()
        {
            this.blockInfoList = new List<BlockDescription>();
        }

        // Properties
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
                BlockDescription blk = null;
                if ((index >= 0) && (index < this.Count))
                {
                    blk = this.blockInfoList[index];
                }
                return blk;
            }
        }

        [XmlIgnore]
        public BlockDescription this[string blockName]
        {
            get
            {
                BlockDescription result = null;
                for (int i = 0; i < this.Count; i++)
                {
                    BlockDescription blk = this.blockInfoList[i];
                    // Names match ordinally, ignoring case, and when names repeat the first match
                    // in list order wins.
                    if (string.Compare(blockName, blk.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result = blk;
                        break;
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Returns null both when the file does not exist and when reading or deserializing fails,
        /// so callers cannot tell the two cases apart.
        /// </summary>
        public static BlockInfoCollection FromXml(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            BlockInfoCollection blockInfoColeection = null;

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(BlockInfoCollection));
                StreamReader sr = new StreamReader(path);
                blockInfoColeection = (BlockInfoCollection)ser.Deserialize(sr);
                sr.Close();
            }
            catch (Exception)
            {
                return null;
            }

            return blockInfoColeection;
        }
    }

    [System.SerializableAttribute()]
    [XmlType("block")]
    public class BlockDescription
    {
        public string name;
        public int portCnt;
        public string imageName;

        /// <summary>
        /// XmlSerializer calls this constructor before filling the fields, so an element that omits
        /// a field leaves an empty string or 0 rather than null.
        /// </summary>
        public BlockDescription()
        {
            name = string.Empty;
            portCnt = 0;
            imageName = string.Empty;
        }
    }    
}
