// Stands in for the maker's document management SDK entities (Autodesk.Forge.Dm.Client.Entities.*): the requests 068 sends
// and the projects and folders it reads; a typed project or folder is its own subtype.
using System.Collections.Generic;

namespace Autodesk.Forge.Dm.Client.Entities.Requests
{
    public class GetHubProjectRequest
    {
        public string HubId { get; set; }

        public string ProjectId { get; set; }
    }

    public class GetHubProjectsRequest
    {
        public string HubId { get; set; }

        // Pages count from 0.
        public int PageNumber { get; set; }

        public int PageLimit { get; set; }

        // Sent as x-user-id: the answer is what that user may see.
        public string ImpersonatedUserId { get; set; }
    }

    public class GetHubProjectTopFoldersRequest
    {
        public string HubId { get; set; }

        public string ProjectId { get; set; }

        public bool ExcludeDeleted { get; set; }

        public string ImpersonatedUserId { get; set; }
    }
}

namespace Autodesk.Forge.Dm.Client.Entities.Generic
{
    public class Project
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<string> Scopes { get; set; }
    }

    public class Folder
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool Hidden { get; set; }

        public string ParentFolderUrn { get; set; }
    }
}

namespace Autodesk.Forge.Dm.Client.Entities.Bim360
{
    using Autodesk.Forge.Dm.Client.Entities.Generic;

    public enum Bim360ProjectType
    {
        BIM360,
        ACC,
    }

    public class Bim360Project : Project
    {
        public Bim360ProjectType BimProjectType { get; set; }
    }

    public class Bim360Folder : Folder
    {
        // The item and folder types the folder may hold, e.g. "items:autodesk.bim360:File".
        public List<string> AllowedTypes { get; set; }
    }
}
