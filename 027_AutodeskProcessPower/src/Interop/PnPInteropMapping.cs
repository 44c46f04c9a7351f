using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The current project's mapping of P&amp;ID classes to 3D classes and of their properties, kept in the
    /// piping part's PIDTo3dClassMapping.xml. Changes stay in memory until CommitChanges writes them.
    /// </summary>
    public partial class PnPInteropMapping
    {
        public const string MappingFileName = "PIDTo3dClassMapping.xml";

        private static PnPInteropMapping s_mapping;

        private readonly string m_fileName;
        private PnPMap m_map;
        private readonly HashSet<string> m_unvalidatedClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private PnPInteropMapping(string fileName)
        {
            m_fileName = fileName;
            m_map = File.Exists(fileName) ? PnPMap.FromXmlFile(fileName) : new PnPMap();
        }

        /// <summary>
        /// The mapping of the current project's piping part, read once per project; null without a project or
        /// piping part.
        /// </summary>
        public static PnPInteropMapping GetInteropMapping()
        {
            PlantProject prj = PlantApplication.CurrentProject;
            Project piping = prj == null ? null : prj.ProjectParts["Piping"];
            if (piping == null)
                return null;
            string fileName = Path.Combine(piping.ProjectDirectory, MappingFileName);
            if (s_mapping == null || s_mapping.m_fileName != fileName)
                s_mapping = new PnPInteropMapping(fileName);
            return s_mapping;
        }

        /// <summary>
        /// Maps the P&amp;ID class to the 3D class too: its unmapped class map takes the 3D class, else a class map of the
        /// P&amp;ID class's name is added (a P&amp;ID class may map to several 3D classes).
        /// </summary>
        public bool MapPIDClassTo3dClass(string pidClass, string class3d)
        {
            if (string.IsNullOrEmpty(pidClass) || string.IsNullOrEmpty(class3d))
                return false;
            if (m_map.FindClassPropertyMap(pidClass, class3d) != null)
                return true;
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            if (classMap == null || !string.IsNullOrEmpty(classMap.ExternalObjectName))
            {
                classMap = new PnPClassMap { Name = pidClass };
                m_map.ClassPropertyMaps.Add(classMap);
            }
            classMap.ExternalObjectName = class3d;
            return true;
        }

        /// <summary>Whether the class's mapping is checked against the classes of both sides.</summary>
        public void SetPIDClassValidate(string pidClass, bool validate)
        {
            if (validate)
                m_unvalidatedClasses.Remove(pidClass);
            else
                m_unvalidatedClasses.Add(pidClass);
        }

        /// <summary>
        /// Maps the property of a mapped P&amp;ID class to the 3D property; an empty 3D property clears the pair.
        /// False when the class is not mapped.
        /// </summary>
        public bool MapPIDPropertyTo3dProperty(string pidClass, string pidProperty, string property3d, bool used)
        {
            PnPClassMap classMap = m_map.ClassPropertyMaps[pidClass];
            if (classMap == null || string.IsNullOrEmpty(pidProperty))
                return false;
            PnPPropertyPair pair = classMap.FindPairByClassPropertyName(pidProperty);
            if (string.IsNullOrEmpty(property3d))
            {
                if (pair != null)
                    classMap.PropertyPairCollection.Remove(pair);
                return true;
            }
            if (pair == null)
            {
                pair = new PnPPropertyPair { Name = pidProperty };
                classMap.PropertyPairCollection.Add(pair);
            }
            pair.ExternalPropertyName = property3d;
            pair.Used = used;
            return true;
        }

        /// <summary>Writes the mapping to its file.</summary>
        public void CommitChanges()
        {
            m_map.ToXmlFile(m_fileName);
        }
    }
}
