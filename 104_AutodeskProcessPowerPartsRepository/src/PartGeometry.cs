namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// Where a part's shape comes from: the content domain that draws it (ContentDomain, e.g. "P3D" for the
    /// scripted shapes, "BLK" for blocks) and the shape's name in it (ContentGeometryTemplate).
    /// </summary>
    public class PartGeometry
    {
        public PartGeometry(string domain, string name)
        {
            Domain = domain ?? string.Empty;
            Name = name ?? string.Empty;
        }

        private readonly Part m_part;
        private string m_domain;

        internal PartGeometry(Part part, string domain, string name)
            : this(domain, name)
        {
            m_part = part;
        }

        /// <summary>The content domain; set on a part's geometry, it is written to the part's ContentDomain.</summary>
        public string Domain
        {
            get { return m_domain; }
            set
            {
                m_domain = value ?? string.Empty;
                if (m_part != null)
                    m_part["ContentDomain"] = m_domain;
            }
        }
        /// <summary>The shape's name; set on a part's geometry, it is written to the part's ContentGeometryTemplate.</summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value ?? string.Empty;
                if (m_part != null)
                    m_part["ContentGeometryTemplate"] = m_name;
            }
        }
        private string m_name;

        /// <summary>The shape's parameters (the part's ContentGeometryParamDefinition); empty without a part.</summary>
        public string Definition
        {
            get { return m_part == null ? string.Empty : System.Convert.ToString(m_part["ContentGeometryParamDefinition"]); }
            set
            {
                if (m_part != null)
                    m_part["ContentGeometryParamDefinition"] = value;
            }
        }
    }
}
