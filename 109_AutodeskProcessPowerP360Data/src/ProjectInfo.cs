namespace Autodesk.ProcessPower.P360.Data
{
    /// <summary>
    /// A plant project as the collaboration service keeps it. A360_Link.Link is the host project id
    /// ("b.&lt;guid&gt;", older projects "a.&lt;id&gt;" or a bare id), ProjectHubId the hub it lives in.
    /// </summary>
    public class ProjectInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ProjectHubId { get; set; }

        public string ProjectFolderUrn { get; set; }

        public string Bucket { get; set; }

        public string BimProjectType { get; set; }

        public ProjectLink A360_Link { get; set; }
    }

    /// <summary>
    /// The link from a plant project to its host project.
    /// </summary>
    public class ProjectLink
    {
        public string Link { get; set; }
    }

    /// <summary>
    /// What UploadProject sends: the project to create and the part databases it starts with.
    /// </summary>
    public class CreateProjectMetadataV2
    {
        public ProjectInfo ProjectInfo { get; set; }

        public List<ProjectItemDbEntry> Items { get; set; } = new List<ProjectItemDbEntry>();
    }

    /// <summary>
    /// A job the service runs after answering (upload, audit, check-out of the databases). Data holds
    /// the job's result as JSON text once Status is "complete".
    /// </summary>
    public class ProjectServiceJob
    {
        public string Id { get; set; }

        public string Status { get; set; }

        public string Data { get; set; }
    }

    /// <summary>
    /// GetProjectData: the project with its data sets and its items.
    /// </summary>
    public class ProjectDataResponse
    {
        public ProjectInfo Project { get; set; }

        public List<DataSetInfo> DataSets { get; set; } = new List<DataSetInfo>();

        public List<ProjectItemInfo> Items { get; set; } = new List<ProjectItemInfo>();
    }
}
