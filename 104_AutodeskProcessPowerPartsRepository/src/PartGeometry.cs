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

        public string Domain { get; private set; }
        public string Name { get; private set; }
    }
}
