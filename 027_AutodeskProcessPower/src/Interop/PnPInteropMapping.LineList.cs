using Autodesk.ProcessPower.Common;
using System.Collections.Specialized;
using System.IO;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The mapping queries of the line list (063): the 3D classes a P&amp;ID class maps to, its mapped properties,
    /// and the P&amp;ID-to-3D size map (a class map of its own whose pairs are P&amp;ID size -> 3D size).
    /// </summary>
    public partial class PnPInteropMapping
    {
        public const string SizeMapName = "PnP_PID_To_3d_Aux_Size_Mappings";

        public StringCollection GetMapped3dClasses(string pidClass)
        {
            StringCollection classes = new StringCollection();
            foreach (PnPClassMap classMap in m_map.ClassPropertyMaps)
            {
                if (string.Equals(classMap.Name, pidClass, System.StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(classMap.ExternalObjectName) && !classes.Contains(classMap.ExternalObjectName))
                    classes.Add(classMap.ExternalObjectName);
            }
            return classes;
        }

        /// <summary>The class's mapped P&amp;ID properties and their 3D properties; false when the class is not mapped.</summary>
        public bool GetOnlyMappedProperties(string pidClass, StringCollection pidProperties, StringCollection properties3d)
        {
            if (!IsPIDClassMapped(pidClass))
                return false;
            GetMappedProperties(pidClass, pidProperties, properties3d);
            return true;
        }

        /// <summary>The class's mapped properties that take part in the comparison (used pairs).</summary>
        public void GetMappedPropertiesForValidate(string pidClass, StringCollection pidProperties, StringCollection properties3d)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            if (classMap == null)
                return;
            foreach (PnPPropertyPair pair in classMap.PropertyPairCollection)
            {
                if (!pair.Used)
                    continue;
                pidProperties.Add(pair.Name);
                properties3d.Add(pair.ExternalPropertyName);
            }
        }

        /// <summary>The size map; null when no size is mapped.</summary>
        public PnPClassMap GetSizeMap()
        {
            return m_map.ClassPropertyMaps[SizeMapName];
        }

        /// <summary>The mapping as held in memory (with the changes not yet committed).</summary>
        public PnPMap GetCurrentMap()
        {
            return m_map;
        }

        /// <summary>Drops the mapping held in memory (uncommitted changes are lost); Load reads the file again.</summary>
        public void Unload()
        {
            m_map = new PnPMap();
        }

        public void Load()
        {
            m_map = File.Exists(m_fileName) ? PnPMap.FromXmlFile(m_fileName) : new PnPMap();
        }

        internal bool UnmapSize(string pidSize)
        {
            PnPClassMap sizeMap = GetSizeMap();
            return sizeMap != null && sizeMap.PropertyPairCollection.Remove(pidSize);
        }

        internal void MapSize(string pidSize, string size3d)
        {
            PnPClassMap sizeMap = GetSizeMap();
            if (sizeMap == null)
            {
                sizeMap = new PnPClassMap { Name = SizeMapName, ExternalObjectName = SizeMapName };
                m_map.ClassPropertyMaps.Add(sizeMap);
            }
            PnPPropertyPair pair = sizeMap.FindPairByClassPropertyName(pidSize);
            if (pair == null)
            {
                pair = new PnPPropertyPair { Name = pidSize };
                sizeMap.PropertyPairCollection.Add(pair);
            }
            pair.ExternalPropertyName = size3d;
            pair.Used = true;
        }

        internal string Mapped3dSize(string pidSize)
        {
            PnPClassMap sizeMap = GetSizeMap();
            PnPPropertyPair pair = sizeMap == null ? null : sizeMap.FindPairByClassPropertyName(pidSize);
            return pair == null ? null : pair.ExternalPropertyName;
        }
    }
}
