using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    /// <summary>
    /// Stores column filter information
    /// </summary>
    public class ColumnInfo
    {
        private string m_columnName;
        private string m_filter;
        private SortOrderType m_sortOrder;

        /// <summary>
        /// Returns the filter expression applied to the column (eg. "= 'Canada'")
        /// </summary>
        public string Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        /// <summary>
        /// returns the sort order
        /// </summary>
        public SortOrderType SortOrder
        {
            get { return m_sortOrder; }
            set { m_sortOrder = value; }
        }

        /// <summary>
        /// Returns the column name
        /// </summary>
        public string ColumnName
        {
            get { return m_columnName; }
            set { m_columnName = value; }
        }

        /// <summary>
        /// Build the filter string of the specified column
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="filterString"></param>
        /// <param name="parens">specifies whether to include parenthesis.</param>
        /// <returns></returns>
        public static string BuildColumnFilterString(string columnName, string filterString, bool parens)
        {

            // The column name is quoted as an identifier, but filterString is inserted as written.
            // For example, the column Country with the filter "= 'Canada'" gives "Country =
            // 'Canada'", or "(Country = 'Canada')" when parens is set.
            string result = string.Format("{0} {1}", PnPDatabase.ToSQLIdentifier(columnName), filterString);
            if(parens)
            {
                // Parentheses keep each clause intact when it is joined with others by "and".
                result = string.Format("({0})", result);
            }

            return result;
        }
    }
}
