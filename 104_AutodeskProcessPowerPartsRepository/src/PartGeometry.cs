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
        public string Name { get; private set; }
    }
}
