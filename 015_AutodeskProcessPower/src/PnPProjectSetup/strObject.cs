namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// A property listed in the report dialog's grid: shown by its full name (part.class.property) or its short
    /// name, and known to the query by its database name.
    /// </summary>
    public class strObject
    {
        private readonly string m_fullName;
        private readonly string m_dbName;

        public strObject(string fullName, string displayName, string dbName)
        {
            m_fullName = fullName;
            strDisplayName = displayName;
            m_dbName = dbName;
        }

        public strObject(string displayName, string dbName)
            : this(displayName, displayName, dbName)
        {
        }

        public string strDisplayName { get; set; }

        /// <summary>Whether the grid shows the full name.</summary>
        public bool isDisplayFullName { get; set; } = true;

        /// <summary>The tree node the property was taken from.</summary>
        public object bindObject { get; set; }

        public string dbName()
        {
            return m_dbName;
        }

        public override string ToString()
        {
            return isDisplayFullName ? m_fullName : strDisplayName;
        }
    }
}
