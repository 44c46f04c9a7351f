namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    ///  Represents a property of a project or a drawing.
    /// </summary>
    public class EntityProperty
    {
        private readonly string m_name;
        private readonly string m_displayName;
        private readonly string m_category;
        private readonly string m_columnName;
        /// <summary>
        /// Unlike the other fields, this stays settable, so callers can lock or unlock editing
        /// after construction.
        /// </summary>
        private bool m_readOnly;
        private string m_description;

        /// <summary>
        /// Constructs a new instance of the class.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="displayName">Display name of the property.</param>
        /// <param name="category">Name of the catgeory to which the property belongs.</param>
        /// <param name="columnName">Name of the entity in the database storing the property value.</param>
        /// <param name="readOnly">True if property can not be changed.</param>
        public EntityProperty(string name, string displayName, string category, string columnName, bool readOnly)
        {
            m_name = name;
            m_displayName = displayName;
            m_category = category;
            m_columnName = columnName;
            m_readOnly = readOnly;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the display name of the property.
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
        }

        /// <summary>
        /// Gets the name of category to which property belongs.
        /// </summary>
        public string Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// Gets the column name in database table that stores the property
        /// value.
        /// </summary>
        public string ColumnName
        {
            get { return m_columnName; }
        }

        /// <summary>
        /// Controls whether the user can edit this property.
        /// </summary>
        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        /// <summary>
        /// Description of the property.
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Gets a combination of category and property name in the form
        /// CATEGORY_PROPERTYNAME.
        /// </summary>
        public string QualifiedName
        {
            // For example, with Category "General" and Name "Area" the result is "General_Area".
            // Without a category it is just "Area".
            get
            {
                if (string.IsNullOrEmpty(Category))
                {
                    return Name;
                }
                return Category + "_" + Name;
            }
        }
    }
}
