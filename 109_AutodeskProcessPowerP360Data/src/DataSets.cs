namespace Autodesk.ProcessPower.P360.Data
{
    /// <summary>
    /// A part database of a project as the OData service publishes it; Id is the part name.
    /// </summary>
    public class DataSetInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public DateTimeOffset? ModifiedAt { get; set; }
    }

    public class Table
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A table row: its id and its column values by column name.
    /// </summary>
    public class Row
    {
        public string Id { get; set; }

        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// A project document (drawing, folder, database ...) with its lock and revisions.
    /// </summary>
    public class Document
    {
        public string Id { get; set; }

        public string ProjectId { get; set; }

        public string A360Link { get; set; }

        public string StorageUrn { get; set; }

        public string VersionUrn { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public long Length { get; set; }

        public long Sequence { get; set; }

        public bool Deleted { get; set; }

        public DocumentLock Lock { get; set; }

        public List<Revision> Revisions { get; set; } = new List<Revision>();
    }

    public class DocumentLock
    {
        public string Client { get; set; }

        public DateTimeOffset? Date { get; set; }

        public UserInfo User { get; set; }
    }

    public class Revision
    {
        public UserInfo User { get; set; }

        public DateTimeOffset? DateModified { get; set; }

        public DateTimeOffset? DateSubmitted { get; set; }

        public string Comments { get; set; }
    }

    public class UserInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The P&amp;ID view of a data set: how many line groups it has.
    /// </summary>
    public class PnIdDataSetInfo
    {
        public string Id { get; set; }

        public int LineGroupCount { get; set; }
    }

    public class PnIdLineGroup
    {
        public string Id { get; set; }

        public string Tag { get; set; }
    }

    public class PnIdLine
    {
        public string Id { get; set; }

        public string LineGroupId { get; set; }
    }

    public class PnIdPart
    {
        public string Id { get; set; }

        public string ClassName { get; set; }

        public string Tag { get; set; }
    }
}
