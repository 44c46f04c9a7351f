/*
 * Loads a class mapping document, and optionally a table of AecbEnumsType entries, and answers
 * lookups over it: class maps by name, the properties they map, and enum values for mapped
 * properties. A class map can name a parent as the first entry of UIDPropertyNames, and the
 * hierarchy methods follow that link upward, so expanded lookups return a class's own mappings
 * followed by those of each ancestor. FindPropMappingListByClassName then turns each mapped
 * property into the Value of the enum entry whose Context equals the external property name. The
 * mapping data lives in m_pnpMap from the PnP3dClassMapping base, which every constructor fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ObjectManager;

namespace Autodesk.ProcessPower.PnP3dContentMigration
{
    public class PnPPlant3dToMEPSchemaMapping : PnP3dClassMapping
    {
        #region AecEnumColl
        /// <summary>
        /// Stays null when built from a mapping file alone; the enum-based lookup then returns an
        /// empty list.
        /// </summary>
        private AecbEnumsTypeCollection m_AecbEnumCollection;
        public AecbEnumsTypeCollection AecEnumColl
        {
            get { return m_AecbEnumCollection; }
            set { m_AecbEnumCollection = value; }
        }
        #endregion
        

        #region Member Variables (2)

        /// <summary>
        /// File names that the parameterless constructor resolves through
        /// RegUtils.GetAcadVerticalPath.
        /// </summary>
        private readonly string P3dToMEPMappingFile = "Plant3dToMEPSchemaMapping.xml";
        private readonly string AecbEnumXmlFileName = "AecbEnums.xml";

        #endregion Member Variables

        #region Constructors (3)

        public PnPPlant3dToMEPSchemaMapping()
        {
            try
            {
                m_pnpMap = PnPMap.FromXmlFile(RegUtils.GetAcadVerticalPath(P3dToMEPMappingFile));
                m_AecbEnumCollection = AecbEnumsTypeCollection.FromXmlFile(RegUtils.GetAcadVerticalPath(AecbEnumXmlFileName));
            }
            catch (Exception ex)
            {
                // Loading failures come back as a plain Exception carrying only the original
                // message, so callers cannot catch them by IO or XML exception type and the inner
                // stack trace is not kept.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Loads only the mapping; AecEnumColl must be set separately before enum lookups can
        /// return anything.
        /// </summary>
        public PnPPlant3dToMEPSchemaMapping(string MappingFileName)
        {
            try
            {
                m_pnpMap = PnPMap.FromXmlFile(MappingFileName);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        public PnPPlant3dToMEPSchemaMapping(string MappingFileName,string EnumFileName)
        {
            try
            {
                m_pnpMap = PnPMap.FromXmlFile(MappingFileName);
                m_AecbEnumCollection= AecbEnumsTypeCollection.FromXmlFile(EnumFileName);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion Constructors

        #region Methods

 

        public PnPClassMap CreateClassMapping(string srcClass, string desClass)
        {
            // Only builds the map; adding it to m_pnpMap is up to the caller.
            PnPClassMap pair = new PnPClassMap();
            pair.Name = srcClass;
            pair.ExternalObjectName = desClass;
            return pair;
        }

        public PnPClassMap CreateClassMappingWithParentClass(string srcClass, string desClass, string ParentClassName)
        {
            PnPClassMap pair = new PnPClassMap();
            pair.Name = srcClass;
            pair.ExternalObjectName = desClass;
            StringCollection tempStrCol = new StringCollection();
            tempStrCol.Add(ParentClassName);
            // The parent class name becomes the only UIDPropertyNames entry, which is the link
            // FindClassMapHierarchyByClassName follows.
            pair.UIDPropertyNames = tempStrCol;
            return pair;
        }


        public PnPPropertyPair CreatePropertyMappingPair(string srcpProperty, string desProperty)
        {
            PnPPropertyPair pair = new PnPPropertyPair();
            pair.Name = srcpProperty;
            pair.ExternalPropertyName = desProperty;
            return pair;
        }

        public PnPClassMap FindClassPropertyMap(string srcClassName, string desClassName)
        {
            return m_pnpMap.FindClassPropertyMap(srcClassName, desClassName);
        }

        public PnPClassMap FindClassMapByClassName(string ClassName)
        {
            return m_pnpMap.FindClassPropertyMapByClassName(ClassName);
        }

        public List<KeyValuePair<string, string>> FindPropertyMappingListByClassName(string ClassName)
        {
            // Only the named class's own pairs, as (Name, ExternalPropertyName); an unknown class
            // gives an empty list.
            PnPClassMap SrcClassMap = FindClassMapByClassName(ClassName);
            List<KeyValuePair<string, string>> PropertyMappinList = new List<KeyValuePair<string, string>>();

            if (SrcClassMap != null)
            {
                foreach (PnPPropertyPair Pair in SrcClassMap.PropertyPairCollection)
                {
                    PropertyMappinList.Add(new KeyValuePair<string, string>(Pair.Name, Pair.ExternalPropertyName));
                }
            }
            return PropertyMappinList;
        }

        public List<KeyValuePair<string, string>> FindExpandedPropertyMappingListByClassName(string ClassName)
        {

            List<KeyValuePair<string, string>> PropertyMappinList = new List<KeyValuePair<string, string>>();
            List<PnPClassMap> ClassMapList = new List<PnPClassMap>();
            // The same pairs for the class and then each ancestor in turn, child first; a property
            // mapped at several levels appears once per level.
            FindClassMapHierarchyByClassName(ClassName, ref ClassMapList);
            if (ClassMapList.Count > 0)
            {
                foreach (PnPClassMap SrcClassMap in ClassMapList)
                {
                    foreach (PnPPropertyPair Pair in SrcClassMap.PropertyPairCollection)
                    {
                        PropertyMappinList.Add(new KeyValuePair<string, string>(Pair.Name, Pair.ExternalPropertyName));
                    }
                }
            }
            return PropertyMappinList;
        }

        public List<KeyValuePair<string, int>> FindPropMappingListByClassName(string ClassName, Boolean bCleanMapping)
        {
            List<KeyValuePair<string, int>> PropertyMappinList = new List<KeyValuePair<string, int>>();
            
            // A missing class name, or an absent or empty enum table, returns an empty list before
            // any lookup.
            if (string.IsNullOrEmpty(ClassName) || AecEnumColl==null || AecEnumColl.Count ==0)
                return PropertyMappinList;
            List<KeyValuePair<string, string>> PropMappingList = FindExpandedPropertyMappingListByClassName(ClassName);
            if (PropMappingList.Count == 0)
                return PropertyMappinList;

            foreach (KeyValuePair<string, string> Pair in PropMappingList)
            {
                // External names are trimmed and matched case-insensitively against enum contexts.
                // Example: pairs ("Size", " NominalDiameter ") and ("Tag", "") with an enum
                // NominalDiameter of Value 12 give [("Size", 12), ("Tag", -1)], or just [("Size",
                // 12)] when bCleanMapping is true.
                if (string.IsNullOrEmpty(Pair.Value) || !AecEnumColl.Contains(Pair.Value.Trim()))
                {
                    if (!bCleanMapping)
                        PropertyMappinList.Add(new KeyValuePair<string, int>(Pair.Key, -1));
                }
                else
                {
                    AecbEnumsType mAecbEnums = AecEnumColl[Pair.Value.Trim()];
                    if (mAecbEnums != null)
                        PropertyMappinList.Add(new KeyValuePair<string, int>(Pair.Key, mAecbEnums.Value));

                }
            }
            return PropertyMappinList;
        }

        /// <summary>
        /// Appends the map for ClassName, then recurses on its first UIDPropertyNames entry until a
        /// name has no map, so a class with one parent and no grandparent yields two maps. The
        /// caller's list is appended to, not cleared.
        /// </summary>
        public void FindClassMapHierarchyByClassName(string ClassName,ref List<PnPClassMap> ClassMapList)
        {
            PnPClassMap Map = FindClassMapByClassName(ClassName);
            if (Map == null)
            {
                return;
            }
            ClassMapList.Add(Map);
            if (Map.UIDPropertyNames.Count > 0)
            {
                //Recursive
                FindClassMapHierarchyByClassName(Map.UIDPropertyNames[0], ref ClassMapList);
            }
        }

        public void FindExtendsClassMaps(string MepClassName, ref  List<PnPClassMap> ClassMapList)
        {
            

            // Adds every class map whose first UIDPropertyNames entry equals MepClassName exactly,
            // case included, which gives the direct children by the parent link; matches are
            // appended to the caller's list.
            List<string> SrcNameList = GetAllClassMappingName();

            foreach (string SrcName in SrcNameList)
            {
                PnPClassMap Map = FindClassMapByClassName(SrcName);
                if (Map!=null && Map.UIDPropertyNames !=null
                    && Map.UIDPropertyNames.Count > 0 && Map.UIDPropertyNames[0].Equals(MepClassName))
                {
                    ClassMapList.Add(Map);
                }
            }

        }


        public List<PnPClassMap> FindClassPropertyMapByExternalObjectName(string ClassName)
        {
            return m_pnpMap.FindClassPropertyMapByExternalObjectName(ClassName);
        }

        public List<KeyValuePair<string, bool>> FindP3dPropStatusByClassName(string ClassName)
        {

            // Walks the same hierarchy as the expanded lookup and returns each pair's Name with
            // its Used flag, child class first.
            List<KeyValuePair<string, bool>> PropertyStatusList = new List<KeyValuePair<string, bool>>();

            List<PnPClassMap> ClassMapList = new List<PnPClassMap>();
            FindClassMapHierarchyByClassName(ClassName, ref ClassMapList);

            foreach (PnPClassMap SrcClassMap in ClassMapList)
            {
                foreach (PnPPropertyPair Pair in SrcClassMap.PropertyPairCollection)
                {
                    KeyValuePair<string, bool> PropertyStatus = new KeyValuePair<string, bool>(Pair.Name, Pair.Used);
                    PropertyStatusList.Add(PropertyStatus);
                }
            }

            return PropertyStatusList;
        }

        public List<string> GetAllClassMappingName()
        {
            // Names in the order of m_pnpMap.ClassPropertyMaps, duplicates kept.
            List<string> SrcNameList = new List<string>();

            foreach (PnPClassMap Map in m_pnpMap.ClassPropertyMaps)
            {
                SrcNameList.Add(Map.Name);
            }
            return SrcNameList;
        }


        public override void Clear()
        {
            // Empties the base mapping data, then the enum table if one is loaded; the table
            // object itself is kept, so AecEnumColl stays non-null but empty and enum lookups
            // return nothing.
            base.Clear();
            if (m_AecbEnumCollection!= null && m_AecbEnumCollection.Count > 0)
            {
                m_AecbEnumCollection.Clear();
            }
        }
#endregion
    }
}
