using System;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// One queued edit: the property, the tables it applies to, its display name, the add/remove
    /// action, and whether it already exists in the database.
    /// </summary>
    public class AddedProperty
    {
        private PartProperty m_PartProperty;
        private StringCollection m_Tables;
        private string m_DisplayName;
        private EditProperties.eAddRemove m_AddRemove;

        //true if the added property is already present in the database
        //false if it is not present
        private Boolean IsInDB;

        public AddedProperty(PartProperty partProp, EditProperties.eAddRemove AddRemove, string displayName, string tableName, Boolean InDB)
        {
            m_PartProperty = partProp;
            m_AddRemove = AddRemove;
            // The PartProperty's own DisplayName is set to the same value so the two never differ.
            m_DisplayName = displayName;

            //just in case that the passed in thing was not in sync
            m_PartProperty.DisplayName = displayName;

            m_Tables = new StringCollection();
            m_Tables.Add(tableName);
            IsInDB = InDB;
        }

        /// <summary>
        /// Empty instance returned by lookups in place of null. It has no tables, its action is
        /// eDoNothing and InDB is false.
        /// </summary>
        public AddedProperty()
        {
            m_PartProperty = new PartProperty();
            m_Tables = new StringCollection();
            m_DisplayName = string.Empty;
            m_AddRemove = EditProperties.eAddRemove.eDoNothing;
            IsInDB = false;
        }

        //adds a table name to the list of tables that contain
        //the Partproperty with the same field name
        public void AddTableName(string tableName)
        {
            // No duplicate check here. Callers test ContainsTableName first.
            this.m_Tables.Add(tableName);
        }

        //returns true of the StringCollection table contains a certain table
        public bool ContainsTableName(string tableName)
        {
            // StringCollection.Contains compares strings case-sensitively.
            return m_Tables.Contains(tableName);
        }

        /// <summary>
        /// GetAddedPropertyAttr
        /// 
        /// Returns the current Attribute Value for the Added Property
        /// 
        /// </summary>
        /// <param name="attrname"> - the name of the attribute </param>
        /// <returns></returns>
        public string GetAddedPropertyAttr(string attrname)
        {
            return m_PartProperty.GetAttributeValue(attrname);
        }

        public PartProperty PartProperty
        {
            get { return m_PartProperty; }
            set { m_PartProperty = value; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            // Keeps the PartProperty's DisplayName in step with this entry's.
            set
            {
                m_DisplayName = value;
                m_PartProperty.DisplayName = value;
            }
        }

        public StringCollection Tables
        {
            get { return m_Tables; }
            set { m_Tables = value; }
        }

        public EditProperties.eAddRemove AddRemove
        {
            get { return m_AddRemove; }
            set { m_AddRemove = value; }
        }

        public Boolean InDB
        {
            get { return IsInDB; }
            set { IsInDB = value; }
        }
    }
}
