/*
 * Keeps an in-memory index of a cloud project's files and folders, each keyed both by cloud id and
 * by backslash-separated path, plus the project info, for quick lookups. Callers record what
 * changed as impact flags, and a build then fetches only the affected parts from the cloud
 * service. Each build fills a copy of the cache and swaps it in only when every fetch succeeds. A
 * single-permit semaphore lets one build or incremental update run at a time, and a spin lock
 * guards the pending-flag integer that builds consume and failed builds restore.
 */
using Autodesk.Plant.Common.Entities;
using Autodesk.ProcessPower.CloudService.Helper;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.P360.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService
{
    partial class CloudItemsCache
    {
        /// <summary>
        /// Result of a build: Successed is the only value that makes Built true and makes FilesSize
        /// non-zero.
        /// </summary>
        internal enum BuildStatus
        {
            Successed = 1,
            Failed = 2,
            Skipped = 3,
            None = 4
        }
        /// <summary>
        /// Normal fetches only what the pending impact flags name, OnlyProjectInfo always refetches
        /// the project info, and All refetches both the item list and the project info.
        /// </summary>
        internal enum BuildPath
        {
            Normal = 1,
            OnlyProjectInfo = 2,
            All = 3
        }
        /// <summary>
        /// One snapshot of the cache: the four dictionaries hold the same item objects, indexed by
        /// id and by path and split into files and folders.
        /// </summary>
        private class CacheData
        {
            public ProjectInfo projectInfo;
            public Dictionary<string, ProjectItemInfo> foldersById;
            public Dictionary<string, ProjectItemInfo> filesById;
            public Dictionary<string, ProjectItemInfo> foldersByPath;
            public Dictionary<string, ProjectItemInfo> filesByPath;
            public BuildStatus buildStatus = BuildStatus.None;
            public CacheData()
            {
                foldersById = new System.Collections.Generic.Dictionary<string, ProjectItemInfo>();
                foldersByPath = new System.Collections.Generic.Dictionary<string, ProjectItemInfo>();
                filesById = new System.Collections.Generic.Dictionary<string, ProjectItemInfo>();
                filesByPath = new System.Collections.Generic.Dictionary<string, ProjectItemInfo>();
            }
            /// <summary>
            /// Shares the source's dictionary instances rather than copying them, and leaves
            /// buildStatus at None unless the caller sets it.
            /// </summary>
            public CacheData(CacheData data)
            {
                projectInfo = data.projectInfo;
                foldersById = data.foldersById;
                filesById = data.filesById;
                foldersByPath = data.foldersByPath;
                filesByPath = data.filesByPath;
            }
        };
        internal CloudItemsCache(CloudDocumentService service)
        {
            m_service = service;
            m_cacheData = new CacheData();
        }
        /// <summary>
        /// Adds this change to the pending flags before building, so the flags still wait for a
        /// later build if this one is skipped.
        /// </summary>
        internal Task<BuildStatus> BuildAsync(PlantNotificationJob.DBImpact impact,CancellationToken ct = default(CancellationToken))
        {
            bool bLocked = false;
            try
            {
                // The spin lock tracks its owner, so entering it again on the same thread throws
                // LockRecursionException, which is passed on unchanged.
                m_spinLock.Enter(ref bLocked);
                m_Status |= (int)impact;
            }
            catch (LockRecursionException)
            {
                throw;
            }
            finally
            {
                if (bLocked) m_spinLock.Exit(false); 
            }
            return BuildAsync(ct);
        }
        internal Task<BuildStatus> BuildAsync(CancellationToken ct = default(CancellationToken))
        {
            // If a build or update holds the semaphore, this returns at once instead of waiting:
            // Skipped when no flags are pending, Failed when flags are still queued for a later
            // build.
            if (m_syncSlim.CurrentCount == 0){
                return Task.FromResult(m_Status==0?BuildStatus.Skipped:BuildStatus.Failed);
            }
            return SyncCacheAsync(m_service.ProjectId, BuildPath.Normal, ct);
        }
        /// <summary>
        /// Rebuilds everything for the given project, whatever flags are pending.
        /// </summary>
        internal Task<BuildStatus> ForceBuildAsync(string projectId, CancellationToken ct = default(CancellationToken))
        {
            return SyncCacheAsync(projectId, BuildPath.All, ct);
        }
        internal Task<BuildStatus> ForceBuildAsync(CancellationToken ct = default(CancellationToken))
        {
            return ForceBuildAsync(m_service.ProjectId,ct);
        }
        /// <summary>
        /// Total of Length over all cached files, or 0 while the cache is not built.
        /// </summary>
        internal long FilesSize { 
            get 
            {
                return m_cacheData.buildStatus==BuildStatus.Successed ? m_cacheData.filesById.Values.Sum(c => c.Length):0;
            } 
        }
        internal ProjectItemInfo GetItemByPath(string itempath, CancellationToken ct = default(CancellationToken))
        {
            ProjectItemInfo result = GetFileByPath(itempath,ct);
            if (result == null) result = GetFolderByPath(itempath,ct);
            return result;
        }
        internal ProjectItemInfo GetFolderByPath(string fpath, CancellationToken ct = default(CancellationToken))
        {
            // Trailing backslashes, then slashes, then dots are removed before the lookup, so
            // "A\B\" finds the key "A\B".
            fpath = fpath.TrimEnd('\\').TrimEnd('/');
            fpath = fpath.TrimEnd('.');
            ProjectItemInfo result;
            m_cacheData.foldersByPath.TryGetValue(fpath, out result);
            return result;
        }
        internal ProjectItemInfo GetFolderById(string id, CancellationToken ct = default(CancellationToken))
        {
            ProjectItemInfo result;
            m_cacheData.foldersById.TryGetValue(id, out result);
            return result;
        }
        internal ProjectItemInfo GetFileByPath(string fpath, CancellationToken ct = default(CancellationToken))
        {
            ProjectItemInfo result;
            m_cacheData.filesByPath.TryGetValue(fpath, out result);
            return result;
        }
        internal ProjectItemInfo GetFileById(string fid, CancellationToken ct = default(CancellationToken))
        {
            ProjectItemInfo result;
            m_cacheData.filesById.TryGetValue(fid, out result);
            return result;
        }

        /// <summary>
        /// Does a linear scan over all files comparing A360Link, and returns null when no file
        /// matches because the default pair's Value is null.
        /// </summary>
        internal ProjectItemInfo FindFileByFileUrn(string urn, CancellationToken ct = default(CancellationToken))
        {
            return m_cacheData.filesById.FirstOrDefault(c => c.Value.A360Link == urn).Value;
        }
        /// <summary>
        /// The result has the same length and order as fids, with null wherever an id is not
        /// cached.
        /// </summary>
        internal ProjectItemInfo[] GetFilesByIds(string[] fids, CancellationToken ct = default(CancellationToken))
        {
            ProjectItemInfo[] result = new ProjectItemInfo[fids.Length];
            for (int i = 0; i < fids.Length; i++)
            {
                result[i] = GetFileById(fids[i], ct);
            }
            return result;
        }
        /// <summary>
        /// Looks up the parent directory of the path, so "A\B\c.dwg" resolves to the folder "A\B".
        /// </summary>
        internal ProjectItemInfo GetFileFolder(string fpath, CancellationToken ct = default(CancellationToken))
        {
            return GetFolderByPath(Path.GetDirectoryName(fpath), ct);
        }

        internal ProjectItemInfo[] GetItemsInFolder(string fpath, bool bRecursive, CancellationToken ct = default(CancellationToken))
        {
            List<ProjectItemInfo> files = new List<ProjectItemInfo>();
            // An empty fpath means the project root, where every key matches; otherwise the
            // trailing backslash keeps "A" from matching a sibling such as "AB".
            string prefix = fpath.Length == 0 ? fpath : fpath + "\\";
            foreach (var path in m_cacheData.foldersByPath)
            {
                // The inequality only matters at the root, where it leaves out a folder whose key
                // is the empty string.
                if (path.Key.StartsWith(prefix, StringComparison.Ordinal)
                        && string.Compare(path.Key, fpath, StringComparison.Ordinal) != 0)
                {
                    // Without recursion only direct children pass: for fpath "A", "A\B" has no
                    // backslash after the prefix and is kept, but "A\B\C" is dropped.
                    if (bRecursive || path.Key.Substring(prefix.Length).IndexOf("\\", StringComparison.Ordinal) < 0)
                    {
                        files.Add(path.Value);
                    }
                }
            }
            foreach (var path in m_cacheData.filesByPath)
            {
                if (path.Key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    if (bRecursive || path.Key.Substring(prefix.Length).IndexOf("\\", StringComparison.Ordinal) < 0)
                    {
                        files.Add(path.Value);
                    }
                }
            }
            return files.ToArray();
        }

        /// <summary>
        /// Blocks the caller until the project info is fetched. When the cache is not built yet,
        /// SyncCacheAsync turns this into a full rebuild.
        /// </summary>
        internal ProjectInfo GetProjectInfo(bool reget = false, CancellationToken ct = default(CancellationToken))
        {
            if ((m_cacheData.projectInfo == null) || reget)
            {
                // Runs the async sync on a thread-pool thread, so its continuations do not need
                // the blocked caller's synchronization context.
                Task.Run(async () =>
                {
                    return await SyncCacheAsync(m_service.ProjectId, BuildPath.OnlyProjectInfo, ct).ConfigureAwait(false);
                }).GetAwaiter().GetResult();  
            }
            return m_cacheData.projectInfo;
        }
        /// <summary>
        /// Applies an incremental change to the live dictionaries in place: entries named by the
        /// input are removed first, then the output items are added back under their new id and
        /// name.
        /// </summary>
        internal async Task Update(ICollection<SyncItemInfoV2> input,ICollection<ProjectItemInfo> output)
        {
            // Does nothing unless a full build has succeeded, since there is no complete index to
            // patch.
            if ((m_cacheData == null) || (m_cacheData.buildStatus!=BuildStatus.Successed))
            {
                return;
            }
            await m_syncSlim.WaitAsync();
            try
            {
                // Removal uses CloudId and FullName, while re-adding below uses Id and Name, so a
                // renamed item leaves its old path key.
                foreach(var item in input)
                {
                    if (string.IsNullOrEmpty(item.CloudId))
                    {
                        continue;
                    }
                    if (string.Compare(item.ItemType,CloudDocumentService.FILEITEM,StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_cacheData.filesById.Remove(item.CloudId);
                        m_cacheData.filesByPath.Remove(item.FullName);
                    }else if (string.Compare(item.ItemType, CloudDocumentService.FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_cacheData.foldersById.Remove(item.CloudId);
                        m_cacheData.foldersByPath.Remove(item.FullName);
                    }
                }
                // Deleted items and items without an id are only removed, never re-added.
                foreach(var item in output)
                {
                    if (item.Deleted || string.IsNullOrEmpty(item.Id))
                    {
                        continue;
                    }
                    if (string.Compare(item.Type, CloudDocumentService.FILEITEM, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_cacheData.filesById[item.Id] = item;
                        m_cacheData.filesByPath[item.Name] = item;
                    }
                    else if (string.Compare(item.Type, CloudDocumentService.FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_cacheData.foldersById[item.Id] = item;
                        m_cacheData.foldersByPath[item.Name] = item;
                    }
                }
            }
            catch (Exception ){}
            finally
            {
                // Released even when an exception is swallowed, so later builds and updates are
                // not blocked.
                m_syncSlim.Release();
            }
        }

        internal bool Built
        {
            get
            {
                return m_cacheData.buildStatus == BuildStatus.Successed;
            }
        }
        /// <summary>
        /// The fresh CacheData has status None, so Built becomes false and the next sync fetches
        /// everything.
        /// </summary>
        internal void ClearCache()
        {
            m_cacheData = new CacheData();
        }

        /// <summary>
        /// Fetches the parts selected by the impact flags and the build path, then publishes the
        /// result. The semaphore is held for the whole fetch.
        /// </summary>
        private async Task<BuildStatus> SyncCacheAsync(string projectId,BuildPath forceGetAll = BuildPath.All, CancellationToken ct = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(projectId))
            {
                return BuildStatus.Skipped;
            }
            // Waiting here can throw OperationCanceledException, which leaves the pending flags
            // untouched.
            await m_syncSlim.WaitAsync(ct);
            // Takes all pending flags and resets them to zero in one atomic step, so flags added
            // during this build wait for the next one.
            if (!Enum.TryParse(Interlocked.Exchange(ref m_Status,0).ToString(),true,out PlantNotificationJob.DBImpact impact))
            {
                return BuildStatus.Skipped;
            }
            // An unbuilt cache has no item index that could be patched, so it is always rebuilt in
            // full.
            if (!Built)
            {
                forceGetAll = BuildPath.All;
            }
            // This copy starts with the same dictionary instances as the current cache; an item
            // fetch below replaces them with new ones before filling. It starts as Successed and
            // only a caught exception downgrades it.
            CacheData internalCache = new CacheData(m_cacheData){buildStatus=BuildStatus.Successed};
            try
            {
                // The dictionaries are replaced rather than cleared, so readers of the current
                // cache keep a complete index until the swap.
                if ((impact & PlantNotificationJob.DBImpact.FilesTable) == PlantNotificationJob.DBImpact.FilesTable || (forceGetAll == BuildPath.All))
                {
                    internalCache.foldersById = new Dictionary<string, ProjectItemInfo>();
                    internalCache.filesById = new Dictionary<string, ProjectItemInfo>();
                    internalCache.foldersByPath = new Dictionary<string, ProjectItemInfo>();
                    internalCache.filesByPath = new Dictionary<string, ProjectItemInfo>();
                    try
                    {
                        foreach(var item in (await P360Service.GetProjectItemsInfo(m_service.Region, null, projectId, null, null, ct).ConfigureAwait(false)))
                        {
                            if (string.Compare(item.Type, CloudDocumentService.FILEITEM, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                internalCache.filesById[item.Id] = internalCache.filesByPath[item.Name] = item;
                            }
                            else if (string.Compare(item.Type, CloudDocumentService.FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                internalCache.foldersById[item.Id] = internalCache.foldersByPath[item.Name] = item;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        internalCache.buildStatus = BuildStatus.Failed;
                        throw;
                    }
                }
                // A null project info leaves the previous one in place.
                if ((impact & PlantNotificationJob.DBImpact.AppletsTable) == PlantNotificationJob.DBImpact.AppletsTable || (forceGetAll == BuildPath.All) || (forceGetAll == BuildPath.OnlyProjectInfo))
                {
                    try
                    {
                        var hubProjectr = await P360Service.GetProjectInfo(m_service.Region, null, projectId,m_service.A360BimProjectType, ct).ConfigureAwait(false);
                        if (hubProjectr != null)
                        {
                            internalCache.projectInfo = hubProjectr;
                        }
                    }
                    catch (Exception)
                    {
                        internalCache.buildStatus = BuildStatus.Failed; 
                        throw;
                    }
                }
                // Publishes the new snapshot atomically; readers switch from the old dictionaries
                // to the new ones in one step.
                if (internalCache.buildStatus == BuildStatus.Successed)
                {
                    Interlocked.Exchange(ref m_cacheData, internalCache);
                }
            }
            catch (Exception)
            {
                // Puts the consumed flags back under the spin lock, so the next build retries the
                // same tables, then rethrows the error.
                bool bLocked = false;
                try
                {
                    m_spinLock.Enter(ref bLocked);
                    m_Status |= (int)impact;
                }
                finally
                {
                    if (bLocked) m_spinLock.Exit(false);
                }
                throw;
            }
            finally
            {
                m_syncSlim.Release();
            }
            // Reads the published cache, so a Normal build with no pending flags on a built cache
            // still returns Successed.
            return m_cacheData.buildStatus;
        }

        /// <summary>
        /// Pending PlantNotificationJob.DBImpact flags stored as an int. They are set under
        /// m_spinLock and taken atomically by SyncCacheAsync.
        /// </summary>
        private int m_Status = 0;
        private CacheData m_cacheData = null;
        private CloudDocumentService m_service = null;
        /// <summary>
        /// A single permit serializes SyncCacheAsync and Update, and its CurrentCount tells
        /// BuildAsync whether one of them is running.
        /// </summary>
        private SemaphoreSlim m_syncSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards only the read-modify-write of m_Status. The constructor argument turns on owner
        /// tracking, which is what makes recursive entry throw.
        /// </summary>
        private SpinLock m_spinLock = new SpinLock(true);
    }
}
