/*
 * Holds small data types and shared column-name strings used when assigning valve operators in the
 * spec editor. OperatorBasicInfo carries plain values, VavleFamilyMappingInfo keeps a private copy
 * of a size mapping table for one family GUID together with a modified flag, and
 * SpecModificationCollection owns a string-keyed dictionary of those mapping records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.ProcessPower.PartsRepository;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class OperatorBasicInfo
    {
        public string ActuatorType
        {
            get; set;
        }

        public string OperatorType
        {
            get; set;
        }
        
        public Boolean BeControlValve
        {
            get; set;
        }

        public string ActuatorHeight
        {
            get; set;
        }

        public string ActuatorWidth
        {
            get; set;
        }
    }

    public class SpecModificationCollection
    {
        Dictionary<string, VavleFamilyMappingInfo> m_dic = null;
        public SpecModificationCollection()
        {
            m_dic = new Dictionary<string, VavleFamilyMappingInfo>();
        }

        /// <summary>
        /// Empties the dictionary but keeps the same instance.
        /// </summary>
        public void Clear()
        {
            if (m_dic != null)
            {
                m_dic.Clear();
            }
        }
    }

    public class VavleFamilyMappingInfo
    {
        DataTable m_SizeMappingTable = null;
        public VavleFamilyMappingInfo(string guid)
        {
            FamilyGuid = guid;
            IsModified = false;
        }
        public string FamilyGuid { get; set; }
        public bool IsModified { get; set; }

        public DataTable SizeMappingTable
        {
            set
            {
                DataTable table = value as DataTable;
                // The setter copies the caller's table instead of keeping it. Clone copies only
                // the columns and constraints, then ImportRow adds each row with its values and
                // row state, so later edits to the source table do not show here. Assigning null
                // throws at Clone.
                m_SizeMappingTable = table.Clone();
                foreach (DataRow row in table.Rows)
                {
                    m_SizeMappingTable.ImportRow(row);
                }
            }
            get { return m_SizeMappingTable;}
        }
    }

    public class OperatorHelperUtils
    {
        public static string ValvePartGuidColName = "GUID";
        public static string SizeColName = "Size";
        public static string ActuatorGeometryDefinition = "ContentGeometryParamDefinition";
        public static string ActuatorTypeColName = "Operator";
        public static string RepositoryColName = "From";
        public static string ActuatorFamilyGuidColName = "AFGUID";
        public static string GROUP = "Group";
        public static string TYPE = "Type";
        public static string VARIES = "*VARIES*";
    }
}
