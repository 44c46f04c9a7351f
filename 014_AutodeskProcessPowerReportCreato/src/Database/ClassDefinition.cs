using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Resources;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    ///  This class provides information about a class of the plant database.
    /// </summary>
    public class ClassDefinition
    {
        private const string IsHiddenAttribute = "ISHIDDEN";
        private const string IsReadOnlyAttribute = "ISREADONLY";
        private const string DescriptionAttribute = "DESCRIPTION";
        private const string DefaultValueAttribute = "VALUE";
        private const string TypeAttribute = @"Type";
        private const string PickListNameAttribute = "PickListName";
        private const string AnnotationStyleNameAttribute = "AnnotationStyleName";
        private const string GraphicalStyleNameAttribute = "GraphicalStyleName";
        private const string TagFormatNameAttribute = "TagFormatName";
        private const string BitwiseFlagValueAttribute = "BitwiseFlagValue";
        private const string HasFlowDirectionAttribute = "HasFlowDirection";
        private const string AcquisitionPropertyName = "AcquisitionProperties";
        private const string PnPFlagType = "PnPFlagType";
        private const string PicklistRegular = "Regular";
        private const string PicklistSymbol = "SymbolSelect";

        /// <summary>
        /// The base class of the derived class
        /// </summary>
        private readonly ClassDefinition m_baseClass;

        private readonly List<ClassDefinition> m_derivedClasses = new List<ClassDefinition>();

        private bool m_derivedClassesLoaded;

        private readonly List<PropertyDefinition> m_properties = new List<PropertyDefinition>();

        /// <summary>
        /// Contains pip table that represent the class.
        /// </summary>
        protected readonly PnPTable m_pnpTable;

        /// <summary>
        /// contains the plant database.
        /// </summary>
        protected readonly PlantDatabase m_db;

        internal ClassDefinition(PlantDatabase db, PnPTable table, ClassDefinition baseClass)
        {
            m_db = db;
            m_pnpTable = table;
            m_baseClass = baseClass;

            // Copy properties from base class
            if (m_baseClass != null)
            {
                // Inherited properties are added first, so the list holds base-class properties in
                // base order followed by this table's own columns. Each copy is rebuilt against
                // this class, so its attributes are read from this table rather than the base one.
                foreach (PropertyDefinition basePropery in m_baseClass.Properties)
                {
                    // Construct definition field from column name.
                    PropertyDefinition prop = new PropertyDefinition(this, basePropery.Column, true);
                    m_properties.Add(prop);
                }
            }

            // Create properties collection
            foreach (PnPColumn column in m_pnpTable.Columns)
            {
                // don't add the system properties
                if ((column.Name == PnPDatabase.PnPID) || (column.Name == PlantDatabase.PnPGuid) || (!column.IsSystem && !string.IsNullOrEmpty(column.Name) && String.Compare(column.Name, AcquisitionPropertyName, StringComparison.OrdinalIgnoreCase) != 0))
                {
                    // don't add the flags that represent the bitwise properties since we don't need to show them
                    string columnType = m_pnpTable.GetColumnAttribute(column.Name, TypeAttribute);
                    // Columns whose Type is PnPFlagType are dropped; a missing or empty Type keeps
                    // the column.
                    if (string.IsNullOrEmpty(columnType) || string.Compare(columnType, PnPFlagType, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Construct definition field from column name.
                        PropertyDefinition prop = new PropertyDefinition(this, column, false);
                        m_properties.Add(prop);
                    }
                }
            }
        }

        /// <summary>
        /// Get the collection of the properties
        /// </summary>
        public ReadOnlyCollection<PropertyDefinition> Properties
        {
            // Returns a read-only wrapper over the live list rather than a snapshot, so callers
            // see the list but cannot change it.
            get { return m_properties.AsReadOnly(); }
        }

        /// <summary>
        /// Get the base class of this class
        /// </summary>
        public ClassDefinition BaseClass
        {
            get { return m_baseClass; }
        }

        /// <summary>
        /// The name of this class. 
        /// </summary>
        public string Name
        {
            get { return m_pnpTable.Name; }
        }

        /// <summary>
        /// Get or set the display name of the class (the one seen by the user)
        /// </summary>
        public virtual string DisplayName
        {
            // Reads the raw table attribute. The localized form is served by LocalizedDisplayName.
            get { return m_pnpTable.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute); }
            set
            {
                // The attribute's existing type is read first and passed back when writing, so
                // setting the value leaves its declared type unchanged.
                string attrType = m_pnpTable.GetTableAttributeType(PnPDatabase.DisplayNameAttribute);
                m_pnpTable.SetTableAttribute(PnPDatabase.DisplayNameAttribute, value, attrType);
            }
        }

        /// <summary>
        /// Get the display name of the class (the one seen by the user) in the current user interface language. Return null if the name can't be localized.
        /// </summary>
        public virtual string LocalizedDisplayName
        {
            get { return m_db.GetLocalizedClassDisplayName(m_pnpTable); }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        public override bool Equals(object obj)
        {
            // Exact runtime type match is required, so a ClassDefinition never equals a
            // DrawingsClassDefinition, even with the same name.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ClassDefinition other = obj as ClassDefinition;
            // Equality rests only on the table name, which keeps it consistent with GetHashCode.
            return (Name == other.Name);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            string name = Name;
            // A null name hashes to 0, matching Equals, where two null names compare equal.
            return name == null ? 0 : name.GetHashCode();
        }

        /// <summary>
        /// Gets the collection of the derived classes.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<ClassDefinition> GetDerivedClasses()
        {
            // Derived classes are built once and cached. Later changes to the database's derived
            // tables are not picked up by this instance.
            if (m_derivedClassesLoaded)
            {
                return m_derivedClasses.AsReadOnly();
            }

            if (m_pnpTable.HasDerivedTables)
            {
                foreach (string derivedTableName in m_pnpTable.DerivedTables)
                {
                    PnPTable derivedTable = m_pnpTable.Database.Tables[derivedTableName];

                    // do not show system classes and tables that start with PnP such as PnPBaseClass
                    if ((m_pnpTable.IsPrincipalBase == false || !derivedTable.Name.StartsWith("PnP", StringComparison.OrdinalIgnoreCase)))
                    {
                        string tableIsSystem = derivedTable.GetTableAttributeValue("ISSYSTEM");
                        // A table is hidden only when ISSYSTEM equals "True" ignoring case. A
                        // missing or any other value keeps it.
                        if (string.IsNullOrEmpty(tableIsSystem) || string.Compare(tableIsSystem, bool.TrueString, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // construct the ClassDefinition for the derived Table and its derived properties
                            ClassDefinition derivedClass = new ClassDefinition(m_db, derivedTable, this);

                            // add the subclass to the collection.
                            m_derivedClasses.Add(derivedClass);
                        }
                    }
                }
            }

            // The flag is set even when nothing was added, so an empty result is also cached.
            m_derivedClassesLoaded = true;

            return m_derivedClasses.AsReadOnly();
        }

        /// <summary>
        /// Gets a copy of all the Property names of this class definition.
        /// </summary>
        public StringCollection PropertiesNames
        {
            get
            {
                // A new collection is built on each call, so callers may change it freely.
                StringCollection list = new StringCollection();
                foreach (PropertyDefinition prop in m_properties)
                {
                    list.Add(prop.Name);
                }
                return list;
            }
        }

        /// <summary>
        /// Recursively search the derived tables for a particular one.
        /// </summary>
        /// <param name="className">Name of the derived class sought.</param>
        /// <returns>The sought class definition. It returns null if the class is not found.</returns>
        public ClassDefinition GetDerivedClassDefinition(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                // The guard runs at every recursion level, but only the caller's argument can
                // trigger it.
                throw new ArgumentException(Resources.ReportCreatorUtils.NullOrEmptyParameter, "className");
            }

            // The name test is exact and case-sensitive, and a match on this class returns itself,
            // not only descendants.
            if (Name == className)
            {
                return this;
            }

            // This recursion loads and caches derived classes down the whole subtree as it
            // searches.
            ReadOnlyCollection<ClassDefinition> derivedNames = GetDerivedClasses();
            if (derivedNames != null)
            {
                // Loop through the derived tables and
                // search for a class definition with the correct name.
                foreach (ClassDefinition definition in derivedNames)
                {
                    // Depth-first search: the first match in child order wins if names repeat.
                    ClassDefinition foundedDefinition = definition.GetDerivedClassDefinition(className);
                    if (foundedDefinition != null)
                    {
                        return foundedDefinition;
                    }
                }
            }

            // return null because the collection is null or empty 
            // or the derived table was not found in the list
            return null;
        }


        /// <summary>
        /// Gets the property definition from its name.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns></returns>
        public PropertyDefinition GetProperty(string name)
        {
            foreach (PropertyDefinition property in m_properties)
            {
                // Exact, case-sensitive name match. The first matching property wins, so an
                // inherited property shadows a local one of the same name. Returns null if none
                // matches.
                if (property.Name == name)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a value indicating whether the property is PickListType and PickListType is Regular.
        /// </summary>
        /// <param name="propDef">The prop def.</param>
        /// <returns>
        /// 	<c>true</c> if [is regular pick list column] [the specified prop def]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsRegularPickListColumn(PropertyDefinition propDef)
        {
            if (string.Compare(m_pnpTable.GetColumnAttribute(propDef.Name, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string pickListType = m_pnpTable.GetColumnAttribute(propDef.Name, "pickListType");
                // A picklist column with no pickListType attribute counts as Regular.
                if ((string.IsNullOrEmpty(pickListType)) || (string.Compare(pickListType, PicklistRegular, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the property is PickListType and PickListType is SymbolSelect.
        /// </summary>
        /// <param name="propDef">The prop def.</param>
        /// <returns>
        /// 	<c>true</c> if [is symbol pick list column] [the specified prop def]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSymbolPickListColumn(PropertyDefinition propDef)
        {
            if (string.Compare(m_pnpTable.GetColumnAttribute(propDef.Name, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string pickListType = m_pnpTable.GetColumnAttribute(propDef.Name, "pickListType");
                // Unlike the Regular check, a missing pickListType never counts as SymbolSelect.
                if (!string.IsNullOrEmpty(pickListType) && (string.Compare(pickListType, PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the name of the selection list that the column property is a member of
        /// </summary>
        /// <param name="propDef"></param>
        /// <returns></returns>
        public string GetPicklistName(PropertyDefinition propDef)
        {
            if (IsRegularPickListColumn(propDef) || IsSymbolPickListColumn(propDef))
            {
                // Returns the PickListName attribute as stored, which may be null or empty even
                // for picklist columns.
                return m_pnpTable.GetColumnAttribute(propDef.Name, PickListNameAttribute);
            }

            return null;
        }

        internal virtual string GetPropertyDisplayName(PropertyDefinition prop)
        {
            string propDisplayName = m_pnpTable.GetColumnAttribute(prop.Name, PnPDatabase.DisplayNameAttribute);

            return propDisplayName;
        }

        internal virtual string GetPropertyLocalizedDisplayName(PropertyDefinition propDef)
        {
            string propDisplayName = null;
            if (m_db.StringTablesManager != null)
            {
                // Localized lookup is keyed by class name and property name. An empty or null
                // result falls back to the raw display-name attribute.
                propDisplayName = m_db.StringTablesManager.GetClassPropertyLocalizedString(this.Name, propDef.Name);
            }

            if (string.IsNullOrEmpty(propDisplayName))
            {
                // Goes through the virtual method, so subclasses such as the drawings class apply
                // their own fallback here.
                propDisplayName = GetPropertyDisplayName(propDef);
            }

            return propDisplayName;
        }

        internal string GetPropertyType(PropertyDefinition propDef)
        {
            return m_pnpTable.GetColumnAttribute(propDef.Name, TypeAttribute);
        }

        internal bool GetPropertyReadOnlyFlag(PropertyDefinition propDef)
        {
            // Only the string "True" (ignoring case) counts as set. A missing or malformed value
            // reads as false.
            if (string.Equals(m_pnpTable.GetColumnAttribute(propDef.Name, IsReadOnlyAttribute), bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal void SetPropertyReadOnlyFlag(PropertyDefinition propDef, bool readOnly)
        {
            // Writes bool.TrueString/FalseString, which the ignoring-case getter reads back
            // correctly.
            string readOnlyValue = readOnly ? bool.TrueString : bool.FalseString;
            m_pnpTable.SetColumnAttribute(propDef.Name, IsReadOnlyAttribute, readOnlyValue);
        }

        internal bool GetPropertyHiddenFlag(PropertyDefinition propDef)
        {
            if (string.Equals(m_pnpTable.GetColumnAttribute(propDef.Name, IsHiddenAttribute), bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal void SetPropertyHiddenFlag(PropertyDefinition propDef, bool hidden)
        {
            string hiddenValue = hidden ? bool.TrueString : bool.FalseString;
            m_pnpTable.SetColumnAttribute(propDef.Name, IsHiddenAttribute, hiddenValue);
        }

        internal void SetPropertyDisplayName(PropertyDefinition propDef, string displayName)
        {
            m_pnpTable.SetColumnAttribute(propDef.Name, PnPDatabase.DisplayNameAttribute, displayName);
        }

        internal string GetPropertyDescription(PropertyDefinition propDef)
        {
            return m_pnpTable.GetColumnAttribute(propDef.Name, DescriptionAttribute);
        }

        internal void SetPropertyDescription(PropertyDefinition propDef, string description)
        {
            m_pnpTable.SetColumnAttribute(propDef.Name, DescriptionAttribute, description);
        }

        internal string GetPropertyDefaultValue(PropertyDefinition propDef)
        {
            return m_pnpTable.GetColumnAttribute(propDef.Name, DefaultValueAttribute);
        }

        internal void SetPropertyDefaultValue(PropertyDefinition propDef, string value)
        {
            m_pnpTable.SetColumnAttribute(propDef.Name, DefaultValueAttribute, value);
        }

        internal bool IsPropertyDescriptionInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, DescriptionAttribute);
        }

        internal bool IsPropertyHiddenAttributeInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, IsHiddenAttribute);
        }

        internal bool IsPropertyReadOnlyInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, IsReadOnlyAttribute);
        }

        internal bool IsPropertyDefaultValueInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, DefaultValueAttribute);
        }

        internal bool IsPropertySelectionListInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, PickListNameAttribute);
        }

        internal bool IsPropertyDisplayNameAttributeInherited(PropertyDefinition propDef)
        {
            return IsColumnAttributeInherited(propDef.Name, PnPDatabase.DisplayNameAttribute);
        }

        internal bool IsPropertyUserVisible(PropertyDefinition propertyDefinition)
        {
            return PlantDatabase.IsColumnUserVisible(m_pnpTable, propertyDefinition.Column);
        }

        private bool IsColumnAttributeInherited(string colName, string attr)
        {
            // Only attributes stored locally on this table's column are listed. An attribute not
            // stored locally is reported as inherited, even if no ancestor defines it either.
            string[] attributes = m_pnpTable.GetColumnAttributeNamesLocal(colName);
            foreach (string attribute in attributes)
            {
                if (string.Compare(attribute, attr, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
