namespace Autodesk.ProcessPower.P360.Data
{
    /// <summary>
    /// One check-in or check-out of project items: the project, the part (PnId, Piping, ...), the folder
    /// and the items with their cloud ids.
    /// </summary>
    public class SyncMetadataV2
    {
        public string ProjectId { get; set; }

        public string ProjectPartType { get; set; }

        public string ProjectFolderId { get; set; }

        public string ClientId { get; set; }

        public string BackupId { get; set; }

        public string HeliumEventTime { get; set; }

        public List<SyncItemInfoV2> Items { get; set; } = new List<SyncItemInfoV2>();

        /// <summary>The database entries of the items checked in, which the service keeps as the part's entries.</summary>
        public List<ProjectItemDbEntry> DbEntries { get; set; } = new List<ProjectItemDbEntry>();
    }

    /// <summary>
    /// One item of a sync. CloudId is empty (or the all-zero guid) for an item the service has not seen.
    /// ItemType "DATABASE" items have no storage object of their own.
    /// </summary>
    public class SyncItemInfoV2
    {
        public Guid Id { get; set; }

        public string CloudId { get; set; }

        public string FullName { get; set; }

        public string ItemType { get; set; }

        public string OpType { get; set; }

        public DateTime ModifiedAt { get; set; }

        public bool KeepCheckedOut { get; set; }

        public string Comments { get; set; }

        public long Sequence { get; set; }

        public string StorageUrn { get; set; }

        public string ItemUrn { get; set; }

        public string VersionUrn { get; set; }

        public string ParentFolderUrn { get; set; }
    }

    /// <summary>
    /// The service's view of one project item after a sync.
    /// </summary>
    public class ProjectItemInfo
    {
        public string Id { get; set; }

        public string ProjectId { get; set; }

        public string A360Link { get; set; }

        /// <summary>The URN of the folder the item lies in on the host project.</summary>
        public string ParentFolderUrn { get; set; }

        public string A360Id { get; set; }

        public string VersionId { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public int Length { get; set; }

        public long Sequence { get; set; }

        public bool Deleted { get; set; }

        public string Creator { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public string ModifiedBy { get; set; }

        public DateTimeOffset? ModifiedAt { get; set; }

        public string CheckedInBy { get; set; }

        public DateTimeOffset? CheckedInAt { get; set; }

        public string CheckedOutClient { get; set; }

        public DateTimeOffset? CheckedOutAt { get; set; }

        public string CheckedOutBy { get; set; }

        public string Comments { get; set; }
    }

    /// <summary>
    /// A conflict the service found on check-in; Type "DUPL_TAG" carries ROWGUID, TABLE_NAME,
    /// COLUMN_NAME and COLUMN_VALUE in Attributes.
    /// </summary>
    public class SyncConflictInfo
    {
        public string Type { get; set; }

        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }

    public class CheckInResultV2
    {
        /// <summary>The id of the job that merges the checked-in databases, if any.</summary>
        public string Id { get; set; }

        public CheckInResult Result { get; set; }
    }

    public class CheckInResult
    {
        public List<ProjectItemInfo> ItemsInfo { get; set; } = new List<ProjectItemInfo>();

        public List<SyncConflictInfo> ConflictsInfo { get; set; } = new List<SyncConflictInfo>();
    }

    public class CheckOutProjectItemsInfo
    {
        /// <summary>The id of the job that prepares the project database, empty when there is none.</summary>
        public string Id { get; set; }

        public List<ProjectItemInfo> Items { get; set; } = new List<ProjectItemInfo>();
    }

    /// <summary>
    /// A row of a part database that a checked-in drawing owns.
    /// </summary>
    public class ProjectItemDbEntry
    {
        public string PartName { get; set; }

        public Guid PnPGuid { get; set; }

        public string PnPDrawingGuid { get; set; }

        public int PnPId { get; set; }

        public string PnPType { get; set; }

        public string Name { get; set; }

        public string PnPRelativePath { get; set; }

        public string PnPParentGuid { get; set; }

        public Guid CloudMasterId { get; set; }
    }

    /// <summary>
    /// ItemId depends on DependsOn (an xref, a spec ...) through RefId, of kind DependencyType.
    /// </summary>
    public class ProjectItemDependencyInfo
    {
        public string ItemId { get; set; }

        public string DependsOn { get; set; }

        public string RefId { get; set; }

        public string DependencyType { get; set; }
    }
}
