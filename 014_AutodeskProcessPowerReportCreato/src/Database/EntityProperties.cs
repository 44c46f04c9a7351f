using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Represents a set of properties of a single project or drawing.
    /// </summary>
    public abstract class EntityProperties : IDisposable
    {
        /// <summary>
        /// Subclasses build m_pnpDataView lazily in PreparePnPDataView. Dispose releases it.
        /// </summary>
        protected PlantDatabase m_database;
        protected PnPDataView m_pnpDataView;

        /// <summary>
        /// Returns a list of categories for the entity.
        /// </summary>
        /// <returns>List of categories.</returns>
        public abstract Collection<PropertyCategory> GetCategories();

        /// <summary>
        /// Returns a list of properties for the entity.
        /// </summary>
        /// <returns>List of properties.</returns>
        public abstract Collection<EntityProperty> GetProperties();

        /// <summary>
        /// Prepares the PnP Data View object for single entity.
        /// </summary>
        protected abstract void PreparePnPDataView();

        /// <summary>
        /// The database is kept, not owned, and is never disposed here.
        /// </summary>
        protected EntityProperties(PlantDatabase database)
        {
            m_database = database;
        }

        /// <summary>
        /// Returns the value of a specified property for the entity.
        /// </summary>
        /// <param name="property">Property whose value is to be retrieved.</param>
        /// <returns>The value of the property.</returns>
        public string GetPropertyValue(EntityProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (m_pnpDataView == null)
            {
                PreparePnPDataView();
            }

            if (m_pnpDataView != null)
            {
                IEnumerator enumerator = m_pnpDataView.GetEnumerator();

                if (enumerator.MoveNext())
                {
                    return (((PnPRowView)enumerator.Current)[property.ColumnName] as string);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the value of a specified property for the entity.
        /// </summary>
        /// <param name="columnName">Name of the column whose value is to be retrieved.</param>
        /// <returns>The value of the property.</returns>
        public string GetPropertyValue(string columnName)
        {
            if (columnName == null)
            {
                throw new ArgumentNullException("columnName");
            }

            if (m_pnpDataView == null)
            {
                PreparePnPDataView();
            }

            if (m_pnpDataView != null)
            {
                IEnumerator enumerator = m_pnpDataView.GetEnumerator();

                if (enumerator.MoveNext())
                {
                    return (((PnPRowView)enumerator.Current)[columnName] as string);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the value of a specified property for the entity.
        /// </summary>
        /// <param name="property">Property whose value is to be set.</param>
        /// <param name="newValue">New value for the property.</param>
        public void SetPropertyValue(EntityProperty property, string newValue)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (m_pnpDataView == null)
            {
                PreparePnPDataView();
            }

            // Unlike the getters, there is no null check here. PreparePnPDataView must always
            // assign m_pnpDataView.
            IEnumerator enumerator = m_pnpDataView.GetEnumerator();

            if (enumerator.MoveNext())
            {
                // move to the last state because there might be equipment
                // added in the same session.
                m_database.PnPDatabase.RegetRow(((PnPRowView)enumerator.Current).RowId);

                ((PnPRowView)enumerator.Current).BeginEdit();
                ((PnPRowView)enumerator.Current)[property.ColumnName] = newValue;
                ((PnPRowView)enumerator.Current).EndEdit();

                // Only this one row is committed, leaving other pending changes in the database
                // untouched.
                PnPRowIdArray rowIdList = new PnPRowIdArray();
                rowIdList.AddLast(((PnPRowView)enumerator.Current).RowId);

                m_database.PnPDatabase.AcceptChanges(rowIdList);
            }
        }

        /// <summary>
        /// Returns list of property-category pairs.
        /// </summary>
        /// <returns>List of property-category pairs.</returns>
        public List<KeyValuePair<PropertyCategory, EntityProperty>> GetPairedProperties()
        {
            Collection<PropertyCategory> categories = GetCategories();
            Collection<EntityProperty> properties = GetProperties();

            List<KeyValuePair<PropertyCategory, EntityProperty>> propertyCategoryPairs =
                new List<KeyValuePair<PropertyCategory, EntityProperty>>();

            foreach (EntityProperty property in properties)
            {
                PropertyCategory propertyCategory = GetCategory(categories, property.Category);

                if (propertyCategory != null)
                {
                    KeyValuePair<PropertyCategory, EntityProperty> pair =
                        new KeyValuePair<PropertyCategory, EntityProperty>(propertyCategory, property);

                    propertyCategoryPairs.Add(pair);
                }
            }

            return propertyCategoryPairs;
        }

        /// <summary>
        /// The data view is released only on an explicit Dispose, never from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (m_pnpDataView != null))
            {
                m_pnpDataView.Dispose();
            }
        }

        /// <summary>
        /// This is an exact, case-sensitive name match. The first match wins, and null is returned
        /// when there is none.
        /// </summary>
        private static PropertyCategory GetCategory(Collection<PropertyCategory> categories, string name)
        {
            foreach (PropertyCategory cat in categories)
            {
                if (cat.Name == name)
                {
                    return cat;
                }
            }

            return null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
