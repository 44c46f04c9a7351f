using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The edits of the project setup's P&amp;ID object mapping page (074): a P&amp;ID class maps to one or more 3D classes (one
    /// class map each), each limited to some of its subtypes; the class's property pairs are kept on its first class map, and a
    /// P&amp;ID class without pairs of its own takes those of its base class.
    /// </summary>
    public partial class PnPInteropMapping
    {
        /// <summary>Whether the mapping has been read from its file (or made, when the file doesn't exist yet).</summary>
        public bool IsLoaded()
        {
            return m_map != null;
        }

        /// <summary>Removes the P&amp;ID class's mapping to the 3D class with its subtypes; the property pairs stay with the class.</summary>
        public bool ClearPIDTo3dClassMap(string pidClass, string class3d)
        {
            PnPClassMap classMap = m_map.FindClassPropertyMap(pidClass, class3d);
            if (classMap == null)
                return false;
            PnPClassMap other = m_map.ClassPropertyMaps.FirstOrDefault(m => m != classMap && string.Equals(m.Name, pidClass, System.StringComparison.OrdinalIgnoreCase));
            if (other == null)
            {
                classMap.ExternalObjectName = string.Empty;
                classMap.SubTypes.Clear();
                return true;
            }
            if (m_map.ClassPropertyMaps[pidClass] == classMap)
                other.PropertyPairCollection = classMap.PropertyPairCollection;
            m_map.ClassPropertyMaps.Remove(classMap);
            return true;
        }

        /// <summary>Limits the P&amp;ID class's mapping to the 3D class to the subtype too (the class is mapped when it isn't yet).</summary>
        public bool MapPIDClassToSubType(string pidClass, string class3d, string subType)
        {
            if (string.IsNullOrEmpty(subType) || !MapPIDClassTo3dClass(pidClass, class3d))
                return false;
            PnPClassMap classMap = m_map.FindClassPropertyMap(pidClass, class3d);
            if (!classMap.SubTypes.Contains(subType))
                classMap.SubTypes.Add(subType);
            return true;
        }

        public bool UnMapPIDClassToSubType(string pidClass, string class3d, string subType)
        {
            PnPClassMap classMap = m_map.FindClassPropertyMap(pidClass, class3d);
            if (classMap == null || !classMap.SubTypes.Contains(subType))
                return false;
            classMap.SubTypes.Remove(subType);
            return true;
        }

        /// <summary>Whether the P&amp;ID class has a pair of its own for the property (not one taken from its base class).</summary>
        public bool IsPIDPropertyMapped(string pidClass, string pidProperty)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            return classMap != null && classMap.FindPairByClassPropertyName(pidProperty) != null;
        }

        /// <summary>The 3D property the P&amp;ID property maps to: the class's own pair, else its nearest base class's; empty when none.</summary>
        public string GetMappedProperty(string pidClass, string pidProperty)
        {
            for (PnPTable table = GetPIDTable(pidClass); ; table = table.BaseTable)
            {
                PnPClassMap classMap = m_map.ClassPropertyMaps[table == null ? pidClass : table.Name];
                PnPPropertyPair pair = classMap == null ? null : classMap.FindPairByClassPropertyName(pidProperty);
                if (pair != null)
                    return pair.ExternalPropertyName ?? string.Empty;
                if (table == null || table.BaseTable == null)
                    return string.Empty;
            }
        }

        /// <summary>Removes the class's own pair of the property (its base class's pair applies again); false when it has none.</summary>
        public bool UnMapPIDPropertyTo3dProperty(string pidClass, string pidProperty)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            PnPPropertyPair pair = classMap == null ? null : classMap.FindPairByClassPropertyName(pidProperty);
            return pair != null && classMap.PropertyPairCollection.Remove(pair);
        }

        /// <summary>Drops the class's pairs of P&amp;ID properties the class no longer has.</summary>
        public void ValidatePIDProperties(string pidClass, StringCollection pidProperties)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            if (classMap == null)
                return;
            foreach (PnPPropertyPair pair in classMap.PropertyPairCollection.Where(p => !pidProperties.Contains(p.Name)).ToList())
                classMap.PropertyPairCollection.Remove(pair);
        }

        /// <summary>The 3D classes of the P&amp;ID class, else of its nearest mapped base class; empty when none is mapped.</summary>
        public StringCollection GetFirstMapped3dClasses(string pidClass)
        {
            for (PnPTable table = GetPIDTable(pidClass); ; table = table.BaseTable)
            {
                StringCollection classes = GetMapped3dClasses(table == null ? pidClass : table.Name);
                if (classes.Count > 0 || table == null || table.BaseTable == null)
                    return classes;
            }
        }

        private static PnPTable GetPIDTable(string pidClass)
        {
            PnPDatabase db = PnPInterop.GetPIDLinksManager()?.GetPnPDatabase();
            return db == null || string.IsNullOrEmpty(pidClass) || !db.Tables.Contains(pidClass) ? null : db.Tables[pidClass];
        }
    }
}
