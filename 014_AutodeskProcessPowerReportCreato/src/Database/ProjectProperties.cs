/*
 * Reads project-level categories and properties from the project database and caches each list
 * after its first build. Categories come from the rows of PnPProjectCategories. Properties come
 * from the columns of PnPProject, using per-column attributes for the name and category. A display
 * name from the string tables manager is preferred over the one stored in the database. The data
 * view covers the whole PnPProject table, so the base class reads and writes its first row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Provides access to the properties saved at the project database.
    /// </summary>
    public class ProjectProperties : EntityProperties
    {
        #region Fields

        /// <summary>
        /// List of project categories.
        /// </summary>
        private Collection<PropertyCategory> m_projectCategories;

        /// <summary>
        /// List of project properties.
        /// </summary>
        private Collection<EntityProperty> m_projectProperties;

        /// <summary>
        /// Column and attribute names used to read category rows and project column metadata.
        /// </summary>
        private const string CategoryNameColumn = "CategoryName";
        private const string DisplayNameColumn = "DisplayName";
        private const string ProjectCategoryAttribute = "PROJECTCATEGORY";
        private const string ProjectPropertyAttribute = "PROJECTPROPERTY";

        /// <summary>
        /// Property names that go into the read-only set below.
        /// </summary>
        private const string ProjectNameProperty = "Project_Name";
        private const string ProjectDescriptionProperty = "Project_Description";
        private const string SourceProjectProperty = "Source_Project";
        private const string VersionProperty = "Version";

        private const string ProjectStandardAttribute = "Project_Standard";

        private const string ToolPaletteGroupName = "ToolPaletteGroupName";
        private const string ToolPaletteGroupNameForPiping = "ToolPaletteGroupNameForPiping";

        #endregion

        public const string ProjectStandardProperty = "Project_Standard";

        public ProjectProperties(PlantDatabase database)
            : base(database)
        {
        }

        public override Collection<PropertyCategory> GetCategories()
        {
            // Built once and then cached, so categories added to the database after the first call
            // are not picked up by this instance.
            if (m_projectCategories == null)
            {
                m_projectCategories = new Collection<PropertyCategory>();

                PnPTable pnpProjectCategoryTable = m_database.PnPDatabase.Tables["PnPProjectCategories"];
                PnPDataView projectCategoriesView = new PnPDataView(pnpProjectCategoryTable);
                IEnumerator pnpCategories = projectCategoriesView.GetEnumerator();

                while (pnpCategories.MoveNext())
                {
                    string categoryName = (((PnPRowView)pnpCategories.Current)[CategoryNameColumn] as string);
                    string displayName = null;
                    // The string tables manager is optional; without it, or when it returns an
                    // empty name, the DisplayName column of the row is used.
                    if (m_database.StringTablesManager != null)
                    {
                        displayName = m_database.StringTablesManager.GetProjectCategory(categoryName);
                    }

                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = (((PnPRowView)pnpCategories.Current)[DisplayNameColumn] as string);
                    }

                    PropertyCategory projCategory = new PropertyCategory(categoryName, displayName);
                    m_projectCategories.Add(projCategory);
                }
            }

            return m_projectCategories;
        }

        public override Collection<EntityProperty> GetProperties()
        {
            if (m_projectProperties == null)
            {
                m_projectProperties = new Collection<EntityProperty>();

                PnPTable pnpProjectTable = m_database.PnPDatabase.Tables["PnPProject"];

                // Every column of PnPProject becomes a property, even one without the category or
                // property attributes.
                foreach (PnPColumn column in pnpProjectTable.Columns)
                {
                    // The category and property names come from column attributes rather than from
                    // the column name. The column name is kept separately so values can later be
                    // read and written.
                    string category = pnpProjectTable.GetColumnAttribute(column.Name, ProjectCategoryAttribute);
                    string propertyName = pnpProjectTable.GetColumnAttribute(column.Name, ProjectPropertyAttribute);

                    string displayName = null;
                    if (m_database.StringTablesManager != null)
                    {
                        displayName = m_database.StringTablesManager.GetProjectProperty(propertyName);

                    }

                    // Falls back to the display name attribute stored on the column when the
                    // string tables manager gives nothing.
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = pnpProjectTable.GetColumnAttribute(column.Name, PnPDatabase.DisplayNameAttribute);
                    }
                    
                    // Matching ignores case, so a property named "project_name" is marked
                    // read-only just like "Project_Name".
                    bool readOnly = m_readOnlyPropertyNames.Contains(propertyName);

                    EntityProperty property = new EntityProperty(propertyName, displayName, category, column.Name, readOnly);
                    m_projectProperties.Add(property);
                }
            }

            return m_projectProperties;
        }

        /// <summary>
        /// No filter is applied, so GetPropertyValue and SetPropertyValue act on whatever row the
        /// view enumerates first.
        /// </summary>
        protected override void PreparePnPDataView()
        {
            PnPTable pnpProjectTable = m_database.PnPDatabase.Tables["PnPProject"];
            m_pnpDataView = new PnPDataView(pnpProjectTable);
        }

        #region Known Properties
        // Limit the number of project properities will be eidited by ReportCreator because ReportCreator is not a dedicated project editor.
        private static HashSet<string> m_readOnlyPropertyNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            ProjectNameProperty,
            ProjectDescriptionProperty,
            ProjectStandardAttribute,
            SourceProjectProperty,
            VersionProperty,
            ProjectStandardAttribute,
            ToolPaletteGroupName,
            ToolPaletteGroupNameForPiping
        };
        #endregion
    }
}
