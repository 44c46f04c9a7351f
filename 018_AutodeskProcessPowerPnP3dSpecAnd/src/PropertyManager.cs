using System;
using System.Collections;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Queue of pending property edits, one AddedProperty per entry. Entries match a PartProperty
    /// either by PartProperty.Equals or by an ordinal, case-sensitive compare of Name.
    /// </summary>
    public class PropertyManager
    {
        //contains a collection of the AddedProperty
        private ArrayList m_PartProperties;
        public PropertyManager()
        {
            m_PartProperties = new ArrayList();
        }

        //clears the inside of the added properties
        public void Clear()
        {
            m_PartProperties.Clear();
        }

        public System.Collections.ArrayList UpdatedProperties
        {
            get { return m_PartProperties; }
            set { m_PartProperties = value; }
        }

        /// <summary>
        /// Adds a partproperty to the collection
        ///If the tableName attribute is the same, then it does not do anythng
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="tableName"></param>
        /// <param name="displayName"></param>
        /// <param name="AddRemove"></param>
        public void AddProperty(PartProperty prop, string tableName, string displayName, EditProperties.eAddRemove AddRemove, bool IsInDB)
        {
            // If the property or its field name is already queued, only the first matching entry
            // is checked. If that entry already lists this table, the call changes nothing.
            if (this.ContainsIdenticalProperty(prop) || ContainsFieldName(prop))
            {
                AddedProperty temp = FindAddedProperty(prop);
                if (temp.ContainsTableName(tableName))
                    return;
            }
            // An Equals match adds this table to the existing entry instead of creating a new one.
            // That entry keeps its own action, display name and InDB flag.
            if (ContainsIdenticalProperty(prop))
            {
                AddTableName(prop, tableName);
                return;
            }
            // Same field name but not Equals gives a second entry. Both display names get table
            // qualifiers so lookups by display name can tell the entries apart.
            if (ContainsFieldName(prop))
            {
                ChangeDisplayNames(prop, tableName);
                displayName = string.Format(Properties.Resources.IDS_EDITPARTS_SIMPLEBRACKETS, displayName, tableName);
                m_PartProperties.Add(new AddedProperty(prop, AddRemove, displayName, tableName, IsInDB));
                return;
            }
            //add it if it is not in the properties list
            m_PartProperties.Add(new AddedProperty(prop, AddRemove, displayName, tableName, IsInDB));
        }

        //returns true if the prop's name and type attributes are the same
        private bool ContainsIdenticalProperty(PartProperty prop)
        {
            // Equality here is whatever PartProperty.Equals defines, not just Name.
            foreach (AddedProperty compareProp in this.m_PartProperties)
            {
                if (prop.Equals(compareProp.PartProperty))
                    return true;
            }
            return false;
        }

        //returns true if the prop's name is already in the list
        private bool ContainsFieldName(PartProperty prop)
        {
            foreach (AddedProperty compareProp in this.m_PartProperties)
            {
                // Ordinal compare, so "Size" and "size" are different field names.
                if (string.Compare(compareProp.PartProperty.Name, prop.Name, StringComparison.Ordinal) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if either the field name or the display name is already used by any entry. Both
        /// compares are ordinal and case-sensitive.
        /// </summary>
        public bool ContainsFieldorDisplayName(string FieldName, string DisplayName)
        {
            foreach (AddedProperty compareProp in this.m_PartProperties)
            {
                if (string.Compare(compareProp.PartProperty.Name, FieldName, StringComparison.Ordinal) == 0 || string.Compare(compareProp.DisplayName, DisplayName, StringComparison.Ordinal) == 0)
                    return true;
            }
            return false;
        }

        //finds the property that has the same field name as prop
        private AddedProperty FindAddedProperty(PartProperty prop)
        {
            // Returns the first entry matching by Equals or by field name. With no match it
            // returns a new empty AddedProperty, never null, so ContainsTableName on the result is
            // false.
            foreach (var addedProperty in m_PartProperties)
            {
                if (prop.Equals(((AddedProperty)addedProperty).PartProperty) ||
                    string.Compare(prop.Name, ((AddedProperty)addedProperty).PartProperty.Name, StringComparison.Ordinal) == 0)
                    return ((AddedProperty)addedProperty);
            }
            //added property if not found
            return new AddedProperty();
        }

        //adds a table to the list of tables that share the same property name
        private void AddTableName(PartProperty prop, string tableName)
        {
            // Updates every matching entry, not only the first. A table already listed is skipped
            // so Tables holds no duplicates.
            foreach (var addedProperty in m_PartProperties)
            {
                if (prop.Equals(((AddedProperty)addedProperty).PartProperty) ||
                    string.Compare(prop.Name, ((AddedProperty)addedProperty).PartProperty.Name, StringComparison.Ordinal) == 0)
                {
                    if(!((AddedProperty)addedProperty).ContainsTableName(tableName))
                        ((AddedProperty)addedProperty).AddTableName(tableName);
                }
            }
        }

        //sets the display name of properties that have the same field name
        private void SetDisplayName(PartProperty prop, string displayName)
        {
            // Applies the display name to every entry matching by Equals or field name.
            foreach (var addedProperty in m_PartProperties)
            {
                if (prop.Equals(((AddedProperty)addedProperty).PartProperty) ||
                    string.Compare(prop.Name, ((AddedProperty)addedProperty).PartProperty.Name, StringComparison.Ordinal) == 0)
                {
                    ((AddedProperty)addedProperty).DisplayName = displayName;
                }
            }
        }

        //if we are adding a property that has the same field name then we have to changed the display names of both
        //the property already added and the property being added
        private void ChangeDisplayNames(PartProperty prop, string tableName)
        {
            //when we find the property with the same field name
            //if it does not have the same tablename, if it has only one, then add the tablename to its displayname
            //else if it has multiple add the sequence to it
            foreach (var addedProperty in m_PartProperties)
            {
                // Entries that already list the new table are left as they are. This can run again
                // on each later add of the same field name, wrapping an entry's display name once
                // more each time.
                if (string.Compare(((AddedProperty)addedProperty).PartProperty.Name, prop.Name, StringComparison.Ordinal) == 0)
                {
                    if (((AddedProperty)addedProperty).Tables.Contains(tableName))
                        continue;
                    // With exactly one table, e.g. Tables = {T}, the name becomes
                    // SIMPLEBRACKETS(name, T). Any other count, including zero, uses the MULTIPLE
                    // format.
                    if (((AddedProperty)addedProperty).Tables.Count == 1)
                    {
                        // Count is 1 here, so MoveNext succeeds and Current is the single table
                        // name.
                        var enumerator = ((AddedProperty)addedProperty).Tables.GetEnumerator();

                        if (enumerator.MoveNext())
                        {
                            ((AddedProperty)addedProperty).DisplayName =
                                string.Format(Properties.Resources.IDS_EDITPARTS_SIMPLEBRACKETS,
                                    ((AddedProperty)addedProperty).DisplayName, enumerator.Current);
                        }
                    }
                    else
                    {
                        ((AddedProperty)addedProperty).DisplayName =
                            string.Format(Properties.Resources.IDS_EDITPARTS_MULTIPLE,
                                ((AddedProperty)addedProperty).DisplayName);
                    }
                }
            }
        }

        //returns true if the property manager contains a specific property
        public bool ManagerContainsProperty(PartProperty prop, string tableName)
        {
            // Only the first entry found by FindAddedProperty is tested for the table. A later
            // entry with the same field name is not consulted.
            return ContainsFieldName(prop) && (FindAddedProperty(prop).ContainsTableName(tableName));
        }
        public bool ManagerContainsProperty(string displayName)
        {
            // An unknown display name yields the empty AddedProperty, whose Tables count is 0, so
            // this returns false.
            AddedProperty addedProp = GetAddedProperty(displayName);
            if (addedProp.Tables.Count == 0)
                return false;
            return true;
        }

        //sets all property's added remove to the one specified
        public void SetAllPropertyActions(EditProperties.eAddRemove addRemove)
        {
            //loops through the property manager to set its add remove
            foreach (var addedProperty in m_PartProperties)
            {
                ((AddedProperty)addedProperty).AddRemove = addRemove;
            }
        }

        //sets the properties add remove given the property's display name
        public void SetPropertyAction(string displayName, EditProperties.eAddRemove addRemove)
        {
            //loops through the property manager to set its add remove
            foreach (var addedProperty in m_PartProperties)
            {
                // Every entry with this exact display name gets the action, not only the first.
                if (string.Compare(((AddedProperty)addedProperty).DisplayName, displayName, StringComparison.Ordinal) == 0)
                {
                    ((AddedProperty)addedProperty).AddRemove = addRemove;
                }
            }
        }

        //sets the poerty action given the field name
        public void SetPropertyAction(PartProperty prop, string tableName, EditProperties.eAddRemove addRemove)
        {
            //loops through the property manager to set its add remove
            foreach (var addedProperty in m_PartProperties)
            {
                // Every entry with this field name that lists the table gets the action.
                if (string.Compare(((AddedProperty)addedProperty).PartProperty.Name, prop.Name, StringComparison.Ordinal) == 0 && ((AddedProperty)addedProperty).ContainsTableName(tableName))
                {
                    ((AddedProperty)addedProperty).AddRemove = addRemove;
                }
            }
        }

        //gets the action associated with the given property
        public EditProperties.eAddRemove GetPropertyAction(PartProperty prop, string tableName)
        {
            // Returns the first entry matching both field name and table. With no match the result
            // is eDoNothing.
            foreach (var addedProperty in m_PartProperties)
            {
                if (string.Compare(((AddedProperty)addedProperty).PartProperty.Name, prop.Name, StringComparison.Ordinal) == 0 && ((AddedProperty)addedProperty).ContainsTableName(tableName))
                {
                    return ((AddedProperty)addedProperty).AddRemove;
                }
            }
            //set it the default
            return EditProperties.eAddRemove.eDoNothing;
        }

        //gets the added property given the displayname
        public AddedProperty GetAddedProperty(string displayName)
        {
            // With no match this returns an empty AddedProperty, never null. Callers test
            // Tables.Count == 0.
            foreach (var addedProperty in m_PartProperties)
            {
                if (string.Compare(((AddedProperty)addedProperty).DisplayName, displayName, StringComparison.Ordinal) == 0)
                {
                    return ((AddedProperty)addedProperty);
                }
            }
            //added property if not found
            return new AddedProperty();
        }

        //gets the added property given the field name and the table name
        public AddedProperty GetAddedProperty(PartProperty prop, string tableName)
        {
            // Returns the first match, or an empty AddedProperty when none.
            foreach (var addedProperty in m_PartProperties)
            {
                if (string.Compare(((AddedProperty)addedProperty).PartProperty.Name, prop.Name, StringComparison.Ordinal) == 0 && ((AddedProperty)addedProperty).ContainsTableName(tableName))
                {
                    return ((AddedProperty)addedProperty);
                }
            }
            //added property if not found
            return new AddedProperty();
        }

        /// <summary>
        /// Walks up the BaseTable chain and returns the highest ancestor reached without a gap that
        /// still has the property. Example: current C, base B has it, B's base A lacks it, so the
        /// result is B. A table with no base returns CurrentTableName. The current table itself is
        /// not checked.
        /// </summary>
        public string GetPropertyOwnerTableName(string PropertyName, string CurrentTableName, ref PartsRepository.PartsRepository PR)
        {
            string OwnerTable = CurrentTableName;

            //go up the catalog tables until we find the catalog table that owns the property
            DataObjects.PnPTable TempTable = PR.Database.Tables[CurrentTableName];
            while (TempTable.BaseTable != null)
            {
                TempTable = TempTable.BaseTable;
                if (!PR.GetPartPropertyNames(TempTable.Name, false).Contains(PropertyName))
                {
                    //if we go into a part that does not have the property, we found the owner
                    break;
                }
                else
                {
                    OwnerTable = TempTable.Name;
                }
            }
            return OwnerTable;
        }
    }
}
