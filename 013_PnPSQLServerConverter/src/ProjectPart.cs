namespace PnPSQLServerConverter
{
    /// <summary>
    /// Represents a project part.
    /// </summary>
    public class ProjectPart
    {
        private string m_partName;
        private string m_projectPath;
        /// <summary>
        /// Derived from the part file, never set directly.
        /// </summary>
        private string m_dcfPath;
        private DatabaseParams m_targetDb;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="partName">The project part name</param>
        public ProjectPart(string partName)
        {
            m_partName = partName;
            m_projectPath = string.Empty;
            m_dcfPath = string.Empty;
            // Stays null until a target is chosen; RevertChanges skips parts whose target is still
            // null.
            m_targetDb = null;
        }

        /// <summary>
        /// Gets the project part name
        /// </summary>
        public string Name
        {
            get { return m_partName; }
        }

        /// <summary>
        /// Gets full path of the project part file
        /// </summary>
        public string ProjectPartFilePath
        {
            get { return m_projectPath; }
            set
            {
                m_projectPath = value;
                // Setting the path reads the part file at once to find its data cache file, so the
                // value must point at a readable XML part file; a missing DataCacheFile node
                // leaves the cache path empty.
                m_dcfPath = ConvertUtils.ParseDataCachePath(value);
            }
        }

        /// <summary>
        /// Gets full path of the data cache file (*.dcf)
        /// </summary>
        public string DataCacheFilePath
        {
            get { return m_dcfPath; }
        }

        /// <summary>
        /// Gets the data cache file name
        /// </summary>
        public string DataCacheFileName
        {
            // Returns an empty name while no part file path has been set.
            get { return System.IO.Path.GetFileName(m_dcfPath); }
        }

        /// <summary>
        /// Gets the target database params
        /// </summary>
        public DatabaseParams TargetDatabase
        {
            get { return m_targetDb; }
            set { m_targetDb = value; }
        }
    }

    /// <summary>
    /// Represents Microsoft SQL Server database connection parameters
    /// </summary>
    public class DatabaseParams
    {
        /// <summary>
        /// Gets or sets server name
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets database name
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets or sets if Windows integrated security is used
        /// </summary>
        public bool Security { get; set; }

        /// <summary>
        /// Gets or sets the user ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string Password { get; set; }
    }
}
