namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    ///  Represents project property category.
    /// </summary>
    public class EntityPropertyCategory
    {
        private string m_Name;
        private string m_DisplayName;

        /// <summary>
        /// Constructs a new instance of the class.
        /// </summary>
        /// <param name="name">Name of the category.</param>
        /// <param name="displayName">Display name of the category.</param>
        public EntityPropertyCategory(string name, string displayName)
        {
            m_Name = name;
            m_DisplayName = displayName;
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Gets the display name of the category.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Falls back to the internal name when no display name was given, so the result is
                // never empty unless the name is.
                if (!string.IsNullOrEmpty(m_DisplayName))
                {
                    return m_DisplayName;
                }
                else
                {
                    return m_Name;
                }
            }
        }
    }
}
