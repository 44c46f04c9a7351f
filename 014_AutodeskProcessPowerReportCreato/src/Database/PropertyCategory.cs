/*
 * Pairs a category's internal name with an optional display label, both fixed at construction.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
    public class PropertyCategory
    {
        #region fields

        private string m_name;
        private string m_displayName;

        #endregion fields

        #region constructors

        public PropertyCategory(string name, string displayName)
        {
            m_name = name;
            m_displayName = displayName;
        }

        #endregion constructors

        #region properties

        #region public properties

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Falls back to Name when the label is null or empty: a category built as ("Gen", "")
        /// displays "Gen", while ("Gen", "General") displays "General".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_displayName))
                {
                    return m_displayName;
                }
                return m_name;
            }
        }
        #endregion public properties
        #endregion properties
    }
}
