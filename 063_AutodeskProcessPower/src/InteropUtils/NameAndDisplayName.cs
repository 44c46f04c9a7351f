/*
 * Pairs an internal name with a text shown to the user, and ToString returns the display name, so
 * a list or combo box that shows ToString lists the display name while code reads Name.
 */
namespace Autodesk.ProcessPower.InteropUtils
{
    public class NameAndDisplayName
    {
        private string m_strName;
        private string m_strDisplayName;

        /// <summary>
        /// Both strings start empty rather than null.
        /// </summary>
        public NameAndDisplayName()
        {
            m_strName = string.Empty;
            m_strDisplayName = string.Empty;
        }

        /// <summary>
        /// Stores the arguments as given, null included, so Name or ToString can return null.
        /// </summary>
        public NameAndDisplayName(string strName, string strDisplayName)
        {
            m_strName = strName;
            m_strDisplayName = strDisplayName;
        }

        public override string ToString()
        {
            return m_strDisplayName;
        }

        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return m_strDisplayName;
            }
            set
            {
                m_strDisplayName = value;
            }
        }
    }
}
