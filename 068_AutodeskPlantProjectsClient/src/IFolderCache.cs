/*
 * Declares a clearable folder-detail cache whose lookup receives identifying strings and a fetch
 * delegate.
 */
using System;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;

namespace Autodesk.Plant.Projects.Client;

public interface IFolderCache
{
    Task<ProjectFolderDetail> GetOrAddAsync(string hostProjectId, string folderUrn, string userId, Func<Task<ProjectFolderDetail>> fetch);
    void Clear();
}
