using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>How a file entry came back from the projects service: made or checked in (TRANSACTION_OK), or removed (AUTH_FROM_TOKEN).</summary>
    public enum Result
    {
        TRANSACTION_OK,
        AUTH_FROM_TOKEN
    }

    public partial class ProjectFile
    {
        /// <summary>Set by the caller on an answered entry; not sent.</summary>
        [JsonIgnore]
        public Result ResultType { get; set; }

        /// <summary>The name the entry is reported under; not sent.</summary>
        [JsonIgnore]
        public string NewName { get; set; }
    }

    public partial class ProjectFileDetail
    {
        public ProjectFileDetail()
        {
        }

        /// <summary>The detail of an answered file entry: its fields, its parent folder, its result as Status and the query that found it as StatusMessage.</summary>
        public ProjectFileDetail(ProjectFile file, string parentFolderUrn, string query)
        {
            FileHidden = file.FileHidden;
            FileName = file.NewName ?? file.FileName;
            FileSize = file.FileSize;
            FileStorageObject = file.FileStorageObject;
            FileUrn = file.FileUrn;
            VersionUrn = file.VersionUrn;
            VersionComment = file.VersionComment;
            ParentFolderUrn = parentFolderUrn;
            Status = file.ResultType.ToString();
            StatusMessage = query;
        }
    }
}
