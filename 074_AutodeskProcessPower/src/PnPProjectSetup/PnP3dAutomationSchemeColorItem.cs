using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Use for class SchemeColorItem colors lists
    /// color is robj string
    /// </summary>
    internal class PnP3dAutomationSchemeColorItem
    {
        private string m_value;
        private string m_dispName;
        /// <summary>
        /// Color value
        /// </summary>
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
        /// <summary>
        /// Display Name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return m_dispName;
            }
            set
            {
                m_dispName = value;
            }
        }

        /// <summary>
        /// Stays empty for items built from a value and a display name, so their ToString always
        /// returns the value.
        /// </summary>
        private string m_pickListName = string.Empty;

        /// <summary>
        /// Creates SchemeColorItem
        /// </summary>
        /// <param name="value">Color value</param>
        /// <param name="dispName">display name</param>
        public PnP3dAutomationSchemeColorItem(string value, string dispName)
        {
            m_value = value;
            m_dispName = dispName;
        }

        /// <summary>
        /// Create PnP3dAutomationSchemeColorItem
        /// </summary>
        /// <param name="pickListItem">Picklist</param>
        public PnP3dAutomationSchemeColorItem(PnPPicklistItem pickListItem)
        {
            // Owner must be set. Its name decides in ToString whether the description or the value
            // is shown.
            m_pickListName = pickListItem.Owner.Name;
            m_value = pickListItem.Value;
            m_dispName = pickListItem.Description;
        }

        /// <summary>
        /// Returns the string representation of this item
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            // Check for nominal diameter
            if (string.IsNullOrEmpty(m_pickListName)==false
                && string.Compare("NominalDiameters", m_pickListName, System.StringComparison.Ordinal) == 0
                && string.IsNullOrEmpty(m_dispName)==false)
            {
                // Only items from the "NominalDiameters" picklist show their description, and only
                // when it is not empty. The match is ordinal, so case must agree.
                return m_dispName;
            }
            return m_value;
        }

    }
    
}
