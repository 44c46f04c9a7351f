/*
 * Describes the drawings table as a class definition, with a second table that supplies the
 * drawing property categories. EntityProperties and Categories build fresh collections on each
 * read, for the drawing property grid. The two display-name overrides share one rule: a
 * DRAWINGCATEGORY of exactly "General" counts as no category, and any other category becomes a
 * prefix joined with "_". Localized text from the database's string tables manager is tried first.
 * If it is missing, the column's display-name attribute is used, then the DRAWINGPROPERTY
 * attribute, and finally the property name.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// The Drawings class representing the Drawings table
    /// </summary>
    public class DrawingsClassDefinition : ClassDefinition
    {
        /// <summary>
        /// Rows of this table are read by Categories, through their CategoryName and DisplayName
        /// columns.
        /// </summary>
        private readonly PnPTable m_dwgCategoriesTable;
        /// <summary>
        /// These keys are compared with "==" against the DRAWINGPROPERTY value, or the column name
        /// when that is empty, so a match must have the same case.
        /// </summary>
        private const string GuidProperty = "PnPDrawingGuid";
        private const string TitleProperty = @"Title";
        private const string PathProperty = @"Path";
        private const string RevisionProperty = @"Revision";
        private const string AuthorProperty = @"Author";
        private const string PnIDProperty = @"PnID";
        private const string DwgNameProperty = @"Dwg Name";
        private const string CategoryNameColumn = "CategoryName";
        private const string DisplayNameColumn = "DisplayName";
        private const string DrawingCategoryAttribute = "DRAWINGCATEGORY";
        private const string DrawingPropertyAttribute = "DRAWINGPROPERTY";
        private const string GeneralCategory = "General";
        private const string DrawingsTableDisplayName = "Drawings";

        /// <summary>
        /// The base constructor builds the property list from dwgTable and the base class; the
        /// categories table is only stored here and read later by Categories.
        /// </summary>
        internal DrawingsClassDefinition(PlantDatabase db, PnPTable dwgCategoriesTable, PnPTable dwgTable, ClassDefinition baseClass) : base(db, dwgTable, baseClass)
        {
            m_dwgCategoriesTable = dwgCategoriesTable;
        }

        /// <summary>
        /// Gets the display name of the class (the one seen by the user)
        /// </summary>
        public override string DisplayName
        {
            // Only the getter is overridden, so this constant is returned whatever display-name
            // attribute the table holds.
            get
            {
                return DrawingsTableDisplayName;
            }
        }
        
        /// <summary>
        /// Returns the collections of drawing properties.
        /// </summary>
        public Collection<EntityProperty> EntityProperties
        {
            get
            {
                // A new collection is built on every access, so it reflects the table's current
                // columns.
                Collection<EntityProperty> properties = new Collection<EntityProperty>();
                foreach (PnPColumn column in m_pnpTable.Columns)
                {
                    // Only the columns which are not system columns and have the DISPLAYNAME attribute should be shown in the drawing property grid.
                    if (PlantDatabase.IsColumnUserVisible(m_pnpTable, column))
                    {
                        // A column with no category attribute is grouped under "General".
                        string category = m_pnpTable.GetColumnAttribute(column.Name, DrawingCategoryAttribute);
                        if (string.IsNullOrEmpty(category))
                        {
                            category = GeneralCategory;
                        }
                        // This key serves both as the string-table lookup key and as the
                        // property's identifier, and it falls back to the column name.
                        string drwPropString = m_pnpTable.GetColumnAttribute(column.Name, DrawingPropertyAttribute);
                        if (string.IsNullOrEmpty(drwPropString))
                        {
                            drwPropString = column.Name;
                        }

                        string localizedDrwProp = null;
                        if (m_db.StringTablesManager != null)
                        {
                            localizedDrwProp = m_db.StringTablesManager.GetDrawingProperty(category, drwPropString);
                        }

                        // When neither the string table nor the display-name attribute gives text,
                        // the display name stays null or empty.
                        if (string.IsNullOrEmpty(localizedDrwProp))
                        {
                            localizedDrwProp = m_pnpTable.GetColumnAttribute(column.Name, PnPDatabase.DisplayNameAttribute);
                        }

                        string drwDescription = m_pnpTable.GetColumnAttribute(column.Name, "DESCRIPTION");

                        // The guid, title, path, revision, author, PnID and drawing name columns are read-only.
                        bool isReadOnly = drwPropString == GuidProperty || drwPropString == TitleProperty
                                          || drwPropString == PathProperty || drwPropString == RevisionProperty
                                          || drwPropString == AuthorProperty || drwPropString == PnIDProperty
                                          || drwPropString == DwgNameProperty;

                        // For example, a column whose DRAWINGPROPERTY is "Title" is read-only,
                        // while "title" or a column with a different key is editable.
                        EntityProperty prop = new EntityProperty(drwPropString, localizedDrwProp, category, column.Name, isReadOnly);
                        prop.Description = drwDescription;
                        properties.Add(prop);
                    }
                }
                return properties;
            }
        }

        /// <summary>
        /// Returns the collection of Categories on drawing properties.
        /// </summary>
        public Collection<PropertyCategory> Categories
        {
            get
            {
                Collection<PropertyCategory> categories = new Collection<PropertyCategory>();
                // Every row of the categories table becomes one category, in the order the data
                // view yields them.
                foreach (PnPRowView row in new PnPDataView(m_dwgCategoriesTable))
                {
                    // If the cell does not hold a string, the "as" cast yields null instead of
                    // throwing.
                    string catName = row[CategoryNameColumn] as string;
                    string localizedCatProp = null;
                    if (m_db.StringTablesManager != null)
                    {
                        // A null property name asks the string tables for the category's own
                        // label, not for a property inside it.
                        localizedCatProp = m_db.StringTablesManager.GetDrawingProperty(catName, null);
                    }

                    if (string.IsNullOrEmpty(localizedCatProp))
                    {
                        localizedCatProp = row[DisplayNameColumn] as string;
                    }
                    PropertyCategory category = new PropertyCategory(catName, localizedCatProp);
                    categories.Add(category);
                }
                return categories;
            }
        }

        /// <summary>
        /// Returns display name for a given property, prefixed with its category unless the category is "General".
        /// If no display name is defined, the property name is returned.
        /// </summary>
        /// <param name="propDef"></param>
        /// <returns></returns>
        internal override string GetPropertyDisplayName(PropertyDefinition propDef)
        {
            // Equals is case-sensitive, so only "General" exactly is dropped as a prefix. For
            // example, category "Title Block" with display name "Sheet" gives "Title Block_Sheet",
            // and "General" with "Sheet" gives "Sheet".
            string category = m_pnpTable.GetColumnAttribute(propDef.Name, DrawingCategoryAttribute);
            if (!string.IsNullOrEmpty(category) && category.Equals(GeneralCategory))
                category = null;

            string displayName = m_pnpTable.GetColumnAttribute(propDef.Name, PnPDatabase.DisplayNameAttribute);
            if (string.IsNullOrEmpty(displayName))
            {
                displayName = m_pnpTable.GetColumnAttribute(propDef.Name, DrawingPropertyAttribute);
            }

            if (!string.IsNullOrEmpty(displayName))
            {
                if (!string.IsNullOrEmpty(category))
                {
                    return category + "_" + displayName;
                }

                return displayName;
            }

            // Reached only when both the display-name and DRAWINGPROPERTY attributes are empty.
            return propDef.Name;
        }

        /// <summary>
        /// Gets the localized display name of a given property. If no localized name is found, the display name is returned.
        /// </summary>
        /// <param name="propDef"></param>
        /// <returns></returns>
        internal override string GetPropertyLocalizedDisplayName(PropertyDefinition propDef)
        {
            // The category rule matches GetPropertyDisplayName, so the localized and unlocalized
            // names have the same shape.
            string category = m_pnpTable.GetColumnAttribute(propDef.Name, DrawingCategoryAttribute);
            if (!string.IsNullOrEmpty(category) && category.Equals(GeneralCategory))
                category = null;

            string localizedCategory = null;
            string localizedProperty = null;
            if (m_db.StringTablesManager != null)
            {
                if (!string.IsNullOrEmpty(category))
                {
                    localizedCategory = m_db.StringTablesManager.GetDrawingProperty(category, null);
                }

                string drwPropString = m_pnpTable.GetColumnAttribute(propDef.Name, DrawingPropertyAttribute);
                if (string.IsNullOrEmpty(drwPropString))
                {
                    drwPropString = propDef.Name;
                }

                // With no category, "General" is passed, which is the same category/key pair
                // EntityProperties uses, so both find the same string-table entry.
                localizedProperty = m_db.StringTablesManager.GetDrawingProperty(string.IsNullOrEmpty(category) ? GeneralCategory : category, drwPropString);
            }

            // The localized category is used only when the property itself was localized. A
            // localized category with an unlocalized property falls through to the unlocalized
            // name, prefix included.
            if (!string.IsNullOrEmpty(localizedProperty))
            {
                if (!string.IsNullOrEmpty(localizedCategory))
                {
                    return localizedCategory + "_" + localizedProperty;
                }
                return localizedProperty;
            }

            // This call can dispatch to a further override, since GetPropertyDisplayName is
            // virtual.
            return GetPropertyDisplayName(propDef);
        }
    }
}
