using System;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// A file of the cloud project as the collaboration service lists it (its item info); checked out while the
    /// service names a user holding it.
    /// </summary>
    public class CloudDocFile : DocFile, CloudDocItem
    {
        private readonly ProjectItemInfo m_pinfo;

        internal CloudDocFile(ProjectItemInfo pinfo)
        {
            m_pinfo = pinfo;
        }

        /// <summary>The file's path relative to the project folder.</summary>
        public string Name => m_pinfo.Name;

        public bool IsCloaked => false;

        public bool IsLocked => CheckedOut;

        public bool CheckedOut => !string.IsNullOrEmpty(m_pinfo.CheckedOutBy);

        public string CheckedOutBy => m_pinfo.CheckedOutBy;

        /// <summary>The workspace (client id) the file is checked out to.</summary>
        public string CheckOutMachine => m_pinfo.CheckedOutClient;

        public DateTime? CheckedOutTime => m_pinfo.CheckedOutAt?.LocalDateTime;

        public DateTime CheckedInTime => m_pinfo.CheckedInAt.GetValueOrDefault().LocalDateTime;

        public DocVersion Version => new CloudDocVersion(m_pinfo);

        public virtual ProjectItemInfo ItemInfo => m_pinfo;
    }

    /// <summary>A folder of the cloud project; its item info's A360Link is the folder's URN.</summary>
    public class CloudDocFolder : DocFolder, CloudDocItem
    {
        private readonly ProjectItemInfo m_pinfo;

        internal CloudDocFolder(ProjectItemInfo pinfo)
        {
            m_pinfo = pinfo;
        }

        public string Name => System.IO.Path.GetFileName(m_pinfo.Name);

        public bool IsCloaked => false;

        public bool IsLocked => false;

        /// <summary>The folder's path relative to the project folder.</summary>
        public string Path => m_pinfo.Name;

        public virtual ProjectItemInfo ItemInfo => m_pinfo;

        /// <summary>The local project folder the cloud folder stands for, where known.</summary>
        public PnPProjectFolder PFolder { get; set; }
    }

    /// <summary>The projects service's names of a cloud item: its file urn, version urn and file name.</summary>
    public static class CloudDocItemUrns
    {
        extension(CloudDocItem item)
        {
            public string FileUrn => item.ItemInfo?.A360Link;

            public string VersionUrn => item.ItemInfo?.VersionId;

            public string FileName => System.IO.Path.GetFileName(item.ItemInfo?.Name);
        }
    }

    /// <summary>
    /// A plant project shared on the cloud: Id is the plant project's id on the collaboration service, ProjectId the
    /// host project it lives in, and the project folder the root of its files there.
    /// </summary>
    public class CloudDocProject : DocProject
    {
        internal CloudDocProject(ProjectInfo info)
        {
            ProjectInfo = info;
        }

        public ProjectInfo ProjectInfo { get; }

        public string Name => ProjectInfo.Name;

        /// <summary>The service keeps no description of a project.</summary>
        public string Description => string.Empty;

        public string Id => ProjectInfo.Id;

        public string ProjectId => ProjectInfo.A360_Link?.Link;

        /// <summary>The plant project's id on the projects service ("plant.&lt;id&gt;").</summary>
        public string DocProjectId => "plant." + ProjectInfo.Id;

        public string ProjectFolderUrn => ProjectInfo.ProjectFolderUrn;

        public string ProjectFolderPath => string.Empty;

        /// <summary>The service keeps no checkin of a project as a whole.</summary>
        public DateTime CheckedInTime => default(DateTime);

        public string CheckedInBy => string.Empty;

        public DocFolder ProjectFolder => new CloudDocFolder(new ProjectItemInfo
        {
            Id = CloudDocumentService.ROOTFOLDERID,
            ProjectId = ProjectInfo.Id,
            Type = CloudDocumentService.FOLDERITEM,
            Name = string.Empty,
            A360Link = ProjectInfo.ProjectFolderUrn
        });
    }

    public partial class CloudDocumentService
    {
        internal static DocFile MakeCloudDocFile(ProjectItemInfo pinfo)
        {
            return new CloudDocFile(pinfo);
        }

        internal static DocFolder MakeCloudDocFolder(ProjectItemInfo pinfo)
        {
            return new CloudDocFolder(pinfo);
        }
    }
}
