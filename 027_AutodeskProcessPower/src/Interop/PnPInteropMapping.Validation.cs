using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The queries the interop validation (090, which names this class PnP3dInteropMapping) asks of the mapping.
    /// The mapping is kept per class: every subtype of the 3D class a P&amp;ID class maps to belongs to the map.
    /// A valve's subtype is its body type and alignment ("Gate_Inline"; shown as "Gate Inline").
    /// </summary>
    public partial class PnPInteropMapping
    {
        private const string SubTypeColumn = "PartSubType";
        private const string ValveClass = "Valve";

        /// <summary>Whether the P&amp;ID class's mapping is checked (every class is, until switched off).</summary>
        public bool GetPIDClassValidate(string pidClass)
        {
            return !m_unvalidatedClasses.Contains(pidClass);
        }

        /// <summary>Whether the P&amp;ID class is mapped to a 3D class.</summary>
        public bool IsPIDClassMapped(string pidClass)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            return classMap != null && !string.IsNullOrEmpty(classMap.ExternalObjectName);
        }

        /// <summary>Whether the P&amp;ID class is mapped to that 3D class.</summary>
        public bool IsPIDClassMapped(string pidClass, string class3d)
        {
            return m_map.FindClassPropertyMap(pidClass, class3d) != null;
        }

        /// <summary>Fills the P&amp;ID class's mapped properties and their 3D properties, index-aligned.</summary>
        public void GetMappedProperties(string pidClass, StringCollection pidProperties, StringCollection properties3d)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            if (classMap == null)
                return;
            foreach (PnPPropertyPair pair in classMap.PropertyPairCollection)
            {
                pidProperties.Add(pair.Name);
                properties3d.Add(pair.ExternalPropertyName);
            }
        }

        /// <summary>Whether the mapped property takes part in the comparison (its pair is used).</summary>
        public bool GetPIDPropertyValidate(string pidClass, string pidProperty)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            PnPPropertyPair pair = classMap == null ? null : classMap.FindPairByClassPropertyName(pidProperty);
            return pair != null && pair.Used;
        }

        /// <summary>
        /// The 3D subtypes the P&amp;ID class maps to (those the mapping is limited to, else all of the 3D class); null when the
        /// pair is not mapped or the 3D class has none.
        /// </summary>
        public StringCollection GetMapped3dSubTypes(string pidClass, string class3d)
        {
            if (!IsPIDClassMapped(pidClass, class3d) || !Does3dClassHaveSubTypes(class3d))
                return null;
            StringCollection subTypes = new StringCollection();
            StringCollection chosen = m_map.FindClassPropertyMap(pidClass, class3d).SubTypes;
            if (chosen != null && chosen.Count > 0)
            {
                foreach (string subType in chosen)
                    subTypes.Add(subType);
                return subTypes;
            }
            Get3dClassSubTypes(class3d, subTypes, new StringCollection());
            return subTypes;
        }

        /// <summary>Whether objects of the 3D class carry a subtype (valves carry body type and alignment).</summary>
        public static bool Does3dClassHaveSubTypes(string class3d)
        {
            PnPTable table = Get3dTable(class3d);
            if (table == null)
                return false;
            return table.IsKindOf(ValveClass) || table.AllColumns.Contains(SubTypeColumn);
        }

        /// <summary>The subtypes the 3D class's objects carry, with their display names (index-aligned, each once).</summary>
        public static void Get3dClassSubTypes(string class3d, StringCollection subTypes, StringCollection displayNames)
        {
            PnPTable table = Get3dTable(class3d);
            if (table == null)
                return;
            bool valve = table.IsKindOf(ValveClass);
            foreach (PnPRow row in table.Select())
            {
                string subType = valve ? BuildValveSubtype(Text(row, "ValveBodyType"), Text(row, "ValveAlignment"), true) : Text(row, SubTypeColumn);
                if (string.IsNullOrEmpty(subType) || subTypes.Contains(subType))
                    continue;
                subTypes.Add(subType);
                displayNames.Add(valve ? BuildValveSubtype(Text(row, "ValveBodyType"), Text(row, "ValveAlignment"), false) : subType);
            }
        }

        /// <summary>A valve's subtype from its body type and alignment: "Gate_Inline" (bInternal) or "Gate Inline".</summary>
        public static string BuildValveSubtype(string bodyType, string alignment, bool bInternal)
        {
            if (string.IsNullOrEmpty(alignment))
                return bodyType;
            return bodyType + (bInternal ? "_" : " ") + alignment;
        }

        /// <summary>The body type and alignment of a valve's subtype (as BuildValveSubtype writes it).</summary>
        public static StringCollection DecomposeValveSubtype(string subType, bool bInternal)
        {
            if (subType == null)
                return null;
            StringCollection parts = new StringCollection();
            int index = subType.LastIndexOf(bInternal ? '_' : ' ');
            if (index < 0)
            {
                parts.Add(subType);
                return parts;
            }
            parts.Add(subType.Substring(0, index));
            parts.Add(subType.Substring(index + 1));
            return parts;
        }

        private static PnPTable Get3dTable(string class3d)
        {
            Project piping = PlantApplication.ProjectPart("Piping");
            DataLinksManager dlm = piping == null ? null : piping.DataLinksManager;
            PnPDatabase db = dlm == null ? null : dlm.GetPnPDatabase();
            return db == null || string.IsNullOrEmpty(class3d) || !db.Tables.Contains(class3d) ? null : db.Tables[class3d];
        }

        private static string Text(PnPRow row, string column)
        {
            return !row.Table.AllColumns.Contains(column) || row.IsNull(column) ? string.Empty : Convert.ToString(row[column]);
        }
    }
}
