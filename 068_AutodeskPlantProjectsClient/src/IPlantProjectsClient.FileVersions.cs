using System;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;

namespace Autodesk.Plant.Projects.Client.Api
{
    /// <summary>
    /// The file calls 044 makes in a form the projects service's routes do not take: every file route of the service
    /// names the plant project and its host project, and these forms name neither. They refuse; 044's callers treat
    /// the refusal as a failed move/delete (the file stays where it is).
    /// </summary>
    public static class PlantProjectsClientFileVersions
    {
        public static ProjectFile DeleteFileVersion(this IPlantProjectsClient client, string hostProjectId, string fileUrn, string versionUrn)
        {
            throw new NotSupportedException("The projects service deletes a file version only within its plant project: " + fileUrn);
        }

        public static ProjectFile ArchiveFile(this IPlantProjectsClient client, string hostProjectId, string fileUrn)
        {
            throw new NotSupportedException("The projects service archives a file only within its plant project: " + fileUrn);
        }

        public static Task<EditFileResponse> MoveFile(this IPlantProjectsClient client, string parentFolderUrn, string fileUrn, string newName, string targetFolderUrn)
        {
            throw new NotSupportedException("The projects service moves a file only within its plant project: " + fileUrn);
        }
    }
}
