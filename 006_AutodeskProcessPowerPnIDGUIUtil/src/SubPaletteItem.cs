/*
 * Holds the data for one palette entry: a class name, a display name, an image path, raw image
 * bytes and a graphical style name. The string properties ignore null or empty values, so a field
 * keeps its previous value (string.Empty at first) rather than being cleared.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class SubPaletteItem
    {
        private string m_sClassName = string.Empty;
        private string m_sImagePath = string.Empty;
        private string m_sDisplayName = string.Empty;
        /// <summary>
        /// No constructor sets this, so ImageData is null until it is assigned.
        /// </summary>
        private byte[] m_arrImagedata;

        public string GraphicalStyleName { get; set; }

        public SubPaletteItem() 
        {
            m_sClassName = string.Empty;
            m_sImagePath = string.Empty;
            m_sDisplayName = string.Empty;
        }
        /// <summary>
        /// The display name starts as the class name. A null or empty argument leaves that field at
        /// string.Empty.
        /// </summary>
        public SubPaletteItem(string sClassName, string sImagePath)
        {
            if (!string.IsNullOrEmpty(sClassName))
            {
                m_sClassName = sClassName;
                m_sDisplayName = sClassName;
            }
            if (!string.IsNullOrEmpty(sImagePath))
            {
                m_sImagePath = sImagePath;
            }
        }

        public string ClassName
        {
            get { return m_sClassName; }
            // A null or empty value is ignored. DisplayName does not follow later ClassName
            // changes.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_sClassName = value;
                }
            }

        }

        public string DisplayName
        {
            get { return m_sDisplayName; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_sDisplayName = value;
                }
            }

        }
        public string ImagePath
        {
            get { return m_sImagePath; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    m_sImagePath = value;
                }
            }
        }

        public byte[] ImageData
        {
            get { return m_arrImagedata; }
            // Unlike the string setters, this accepts null and stores the given array reference.
            set
            {
                m_arrImagedata = value;
            }
        }
    }
}
