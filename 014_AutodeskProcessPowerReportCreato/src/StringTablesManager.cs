namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    /// <summary>
    /// A manager class for main and custom string tables implemented in StringTableReader
    /// </summary>
    public class StringTablesManager
    {
        /// <summary>
        /// Either table may be null when its file is missing or fails to load; the lookups then
        /// fall back or return null.
        /// </summary>
        private readonly StringTableReader m_mainStringTable;
        private readonly StringTableReader m_custStringTable;

        /// <summary>
        /// Create an instance of StringTableManager class
        /// </summary>
        /// <param name="stdType">The <see cref="Autodesk.ProcessPower.ReportCreatorUtils.StandardType"/> for the project.</param>
        /// <param name="mainFile">Main string table file path</param>
        /// <param name="customFile">Custom string table file path</param>
        public StringTablesManager(StandardType stdType, string mainFile, string customFile)
        {
            if (!string.IsNullOrEmpty(mainFile) && System.IO.File.Exists(mainFile))
            {
                // Load failures are swallowed, so a corrupt table file behaves like a missing one
                // and gives no error.
                try
                {
                    m_mainStringTable = new StringTableReader(stdType, mainFile);
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(customFile) && System.IO.File.Exists(customFile))
            {
                try
                {
                    m_custStringTable = new StringTableReader(stdType, customFile);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Get the localized string for a class element name, for example DN_I-Prop
        /// </summary>
        /// <param name="className">Class name to lookup in string table</param>
        /// <returns>Localized class name</returns>
        public string GetClassLocalizedString(string className)
        {
            return GetLocalizedStringInternal(Category.ClassOrProperty, className);
        }

        /// <summary>
        /// Get the localized string for a class property element name, for example DN_I-Prop-Id
        /// </summary>
        /// <param name="className">Class name</param>
        /// <param name="propertyName">Property name to lookup in string table</param>
        /// <returns>Localized class property name</returns>
        public string GetClassPropertyLocalizedString(string className, string propertyName)
        {
            // Keys are joined with "-". For example, class "DN_I" and property "Id" give the
            // lookup key "DN_I-Id".
            return GetLocalizedStringInternal(Category.ClassOrProperty, className + "-" + propertyName);
        }

        /// <summary>
        /// Get the localized string for a report element name, for example DWG_E1929300
        /// </summary>
        /// <param name="reportName">Report name to lookup in string table</param>
        /// <returns>Localized report element name</returns>
        public string GetReportLocalizedString(string reportName)
        {
            return GetLocalizedStringInternal(Category.Report, reportName);
        }

        /// <summary>
        /// Get the localized string for a drawing navigate element.
        /// </summary>
        /// <param name="category">Drawing atrribute category name. For example TAG-056 or BODYV</param>
        /// <param name="property">Drawing atrribute property name. For example TAG-056Value or BODYSTYLE</param>
        /// <returns>Localized drawing navigate element name</returns>
        /// <remarks>If the <paramref name="property"/> is <see langword="null"/> or empty, the <paramref name="category"/> is used as lookup name in string table.</remarks>
        public string GetDrawingProperty(string category, string property)
        {
            string name = category;
            if (!string.IsNullOrEmpty(property))
            {
                name = name + "-" + property;
            }

            return GetLocalizedStringInternal(Category.DrawingProperty, name);
        }

        /// <summary>
        /// Get the localized string for an element from project.xml
        /// </summary>
        /// <param name="property">Property name to lookup in string table</param>
        /// <returns>Localized property for the element from project configuration file</returns>
        public string GetProjectProperty(string property)
        {
            return GetLocalizedStringInternal(Category.ProjectProperty, property);
        }

        /// <summary>
        /// Get the localized string for a category element from project.xml
        /// </summary>
        /// <param name="category">Category name to lookup in string table</param>
        /// <returns>Localized category name for the element from project configuration file</returns>
        public string GetProjectCategory(string category)
        {
            return GetLocalizedStringInternal(Category.ProjectCategory, category);
        }

        /// <summary>
        /// The custom table wins. An empty value in the custom table counts as not found and falls
        /// through to the main table. The result is null when neither table has the key.
        /// </summary>
        private string GetLocalizedStringInternal(Category categ, string name)
        {
            string localizedParam = null;

            // Return localized param from custom table if it exists
            if (m_custStringTable != null)
            {
                localizedParam = m_custStringTable.GetLocalizedString(categ, name);
            }

            // If localized param not found in custom table, return localized param from main table if it exists
            if (string.IsNullOrEmpty(localizedParam) && m_mainStringTable != null)
            {
                localizedParam = m_mainStringTable.GetLocalizedString(categ, name);
            }

            return localizedParam;
        }
    }
}
