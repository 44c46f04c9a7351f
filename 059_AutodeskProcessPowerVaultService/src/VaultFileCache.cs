/*
 * Keeps an in-memory snapshot of a Vault project folder tree: folders by id and by path, and the
 * latest files by id, by path and by master id. Every lookup first calls RebuildIfExpired, which
 * rebuilds synchronously whenever Built reports false. Built also adopts a newer cache made by an
 * optional background task. That task sleeps in 2-second steps until 60 seconds pass or until
 * Expire, or a Built check on an unbuilt cache, wakes it. It then builds a fresh VaultFileCache
 * through a cloned service manager and publishes it in m_BackgroundCache for Built to pick up.
 */
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using System.Globalization;

namespace Autodesk.ProcessPower.VaultService
{
  class VaultFileCache
  {
    /// <summary>
    /// Only the background loop uses this limit, as its longest idle wait in milliseconds before
    /// rebuilding. Foreground lookups never compare it with elapsed time.
    /// </summary>
    private const long ExpiredInterval = 60000; // 1 minute

    private VaultDocumentServer m_service;
    private WebServiceManager m_VaultManager;
    /// <summary>
    /// Environment.TickCount taken when the last successful build started, or when Expire ran.
    /// Built compares it against the background cache's stamp to decide which cache is newer.
    /// </summary>
    private long m_timeBuild;
    private string m_rootFolder;
    /// <summary>
    /// Set to true only when Build finishes without an exception. Build resets it at its start, and
    /// Expire clears it.
    /// </summary>
    private bool m_bCacheBuild;
    private Dictionary<long, Folder> m_foldersById = new Dictionary<long, Folder>();
    private Dictionary<String, Folder> m_foldersByPath = new Dictionary<String, Folder>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<long, Autodesk.Connectivity.WebServices.File> m_filesById = new Dictionary<long, Autodesk.Connectivity.WebServices.File>();
    /// <summary>
    /// Keys are "folderFullName/fileName" and are matched without case.
    /// </summary>
    private Dictionary<String, Autodesk.Connectivity.WebServices.File> m_filesByPath = new Dictionary<String, Autodesk.Connectivity.WebServices.File>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds one entry per master id. When two files share a master id, the one added later wins.
    /// </summary>
    private Dictionary<long, Autodesk.Connectivity.WebServices.File> m_filesByMid = new Dictionary<long, Autodesk.Connectivity.WebServices.File>();

    //
    //These are only used for background build
    //
    private System.Threading.Tasks.Task m_BackgroundCacheBuilder;
    /// <summary>
    /// The most recent successful background build. Built reads it and copies its dictionary
    /// references into this cache.
    /// </summary>
    private VaultFileCache m_BackgroundCache;
    private long m_BackgroundWaitInterval;
    private Boolean m_BackgroundBuilderCancelled;
    /// <summary>
    /// Set by Expire, and by Built when the cache is not built, to cut the background wait short.
    /// </summary>
    private Boolean m_BackgroundBuilderAwoken;

    /// <summary>
    /// Builds at once from the service's project folder.
    /// </summary>
    internal VaultFileCache(VaultDocumentServer service)
    {
      m_service = service;
      m_VaultManager = m_service.ServiceManager;
      Build();
    }
    /// <summary>
    /// Used by the background loop. A null folder leaves the cache empty and unbuilt.
    /// </summary>
    internal VaultFileCache(WebServiceManager manager, VaultDocFolder prjFolder)
    {
      m_VaultManager = manager;
      if (null != prjFolder)
      {
        Build(prjFolder.Folder);
      }
    }
    internal DocumentService DocumentService
    {
      get { return m_VaultManager.DocumentService;  }
    }

    internal String RootFolder
    {
      get { return m_rootFolder;  }
    }

    /// <summary>
    /// Does nothing when GetProjectFolder(false) yields no VaultDocFolder, so the cache keeps its
    /// previous state.
    /// </summary>
    internal void Build()
    {
      var vaultFolder = m_service.GetProjectFolder(false) as VaultDocFolder;
      if (null == vaultFolder)
      {
        return;
      }
      Build(vaultFolder.Folder);
    }
    /// <summary>
    /// Each map is replaced with an empty one before the service calls. If any call throws, the
    /// exception is swallowed, the maps may be partly filled, and m_bCacheBuild stays false, so the
    /// next lookup tries again.
    /// </summary>
    internal void Build(Folder folder)
    {
      using (new Timer("Build File Cache"))
      {
        m_bCacheBuild = false;
        m_foldersById = new Dictionary<long, Folder>();
        m_foldersByPath = new Dictionary<String, Folder>(StringComparer.OrdinalIgnoreCase);
        m_filesById = new Dictionary<long,Autodesk.Connectivity.WebServices.File>();
        m_filesByPath = new Dictionary<String, Autodesk.Connectivity.WebServices.File>(StringComparer.OrdinalIgnoreCase);
        m_filesByMid = new Dictionary<long, Autodesk.Connectivity.WebServices.File>();
        // The stamp is taken before the service calls, so a background cache whose build started
        // later compares as newer.
        var buildStart = Environment.TickCount;
        try
        {
          m_rootFolder = folder.FullName;
          //get all folders recursively and putin a list, then get files for all the folders
          Folder[] subfolders = DocumentService.GetFoldersByParentId(folder.Id, true);
          var folders = new List<Folder>();
          var folderIds = new List<long>();
          folders.Add(folder);
          folderIds.Add(folder.Id);
          if (null != subfolders)
          {
            foreach (var f in subfolders)
            {
              //only need to get files in the folders
              folderIds.Add(f.Id);
              folders.Add(f);
            }
          }
          // The root comes first, followed by its descendants, in the same order as folderIds. The
          // loop below reads folderfiles[fidx] as the files of subfolders[fidx].
          subfolders = folders.ToArray();
          FileArray[] folderfiles = DocumentService.GetLatestFilesByFolderIds(folderIds.ToArray(), true);
          for (int fidx = 0; fidx < subfolders.Length; ++fidx)
          {
            var vf = subfolders[fidx];
            m_foldersById[vf.Id] = vf;
            m_foldersByPath[vf.FullName] = vf;
            var fileset = folderfiles[fidx];
            if (null != fileset && (null != fileset.Files))
            {
              foreach (var fl in fileset.Files)
              {
                // For example, folder "$/P1" with file "a.dwg" is stored under "$/P1/a.dwg".
                var flpath = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", vf.FullName, fl.Name);
                m_filesById[fl.Id] = fl;
                m_filesByMid[fl.MasterId] = fl;
                m_filesByPath[flpath] = fl;
              }
            }
          }
          m_timeBuild = buildStart;
          m_bCacheBuild = true;
        }
        catch (Exception)
        {
        }
      }
    }
    /// <summary>
    /// Sums over the master-id map, so each master counts once, using its latest version. Returns 0
    /// when the cache is not built.
    /// </summary>
    internal long FilesSize
    {
      get
      {
        long size = 0;
        if (Built)
        {
          foreach (var f in m_filesByMid.Values)
          {
            size += f.FileSize;
          }
        }
        return size;
      }
    }
    /// <summary>
    /// Returns null for an unknown path, and also when the rebuild failed and the map is empty.
    /// </summary>
    internal Folder GetFolderByPath(String fpath)
    {
      RebuildIfExpired();
      Folder f = null;
      m_foldersByPath.TryGetValue(fpath, out f);
      return f;
    }
    internal Folder GetFolderById(long id)
    {
      RebuildIfExpired();
      Folder f = null;
      m_foldersById.TryGetValue(id, out f);
      return f;
    }
    /// <summary>
    /// Keeps one slot per requested path, with null for a missing path, so result[i] answers
    /// fpaths[i]. Returns an empty array if the cache is still not built after the rebuild attempt.
    /// </summary>
    internal Autodesk.Connectivity.WebServices.File[] FindLatestFilesByPaths(String[] fpaths)
    {
      RebuildIfExpired();
      var files = new List<Autodesk.Connectivity.WebServices.File>();
      if (Built)
      {
        foreach (var fpath in fpaths)
        {
          Autodesk.Connectivity.WebServices.File f = null;
          m_filesByPath.TryGetValue(fpath, out f);
          files.Add(f);
        }
      }
      return files.ToArray();
    }
    internal Autodesk.Connectivity.WebServices.File GetFileById (long fid)
    {
      RebuildIfExpired();
      Autodesk.Connectivity.WebServices.File f = null;
      m_filesById.TryGetValue(fid, out f);
      return f;
    }
    internal Autodesk.Connectivity.WebServices.File GetLatestFileByMasterId(long fid)
    {
      RebuildIfExpired();
      Autodesk.Connectivity.WebServices.File f = null;
      m_filesByMid.TryGetValue(fid, out f);
      return f;
    }
    /// <summary>
    /// Only the master-id map is changed. The id and path maps and the build stamp stay as they are
    /// until the next rebuild or adoption replaces them.
    /// </summary>
    internal void CleanLatestFileByMasterId(long mid)
    {
      if (m_filesByMid.ContainsKey(mid))
      {
        m_filesByMid.Remove(mid);
      }
    }
    internal void AddLatestFileByMasterId(Autodesk.Connectivity.WebServices.File f)
    {
      m_filesByMid[f.MasterId] = f;
    }
    /// <summary>
    /// Adopts the background cache's dictionaries by reference when its build started later than
    /// this cache's stamp. After that, both caches share the same maps.
    /// </summary>
    internal Boolean Built
    {
      get
      {
        //Update immediately if background cache is built
        var cache = m_BackgroundCache;
        if (null != cache && cache.m_bCacheBuild && cache.m_timeBuild > m_timeBuild)
        {
          m_bCacheBuild = true;
          m_timeBuild = cache.m_timeBuild;
          m_foldersById = cache.m_foldersById;
          m_foldersByPath = cache.m_foldersByPath;
          m_filesById = cache.m_filesById;
          m_filesByPath = cache.m_filesByPath;
          m_filesByMid = cache.m_filesByMid;
        }
        if (!m_bCacheBuild)
        {
          m_BackgroundBuilderAwoken = true;
        }
        return m_bCacheBuild;
      }
    }
    /// <summary>
    /// The stamp is set to now, so only a background cache whose build starts after this call can
    /// be adopted. Until then, the next lookup rebuilds synchronously.
    /// </summary>
    internal void Expire()
    {
      m_timeBuild = Environment.TickCount;
      m_bCacheBuild = false;
      m_BackgroundBuilderAwoken = true;
    }
    internal void RebuildIfExpired()
    {
      if (!Built)
        Build();
    }

    /// <summary>
    /// Starts at most one task. The task field is never cleared, so later calls do nothing, even
    /// after StopBackgroundCacheBuilder.
    /// </summary>
    internal void StartBackgroundCacheBuilder(VaultDocFolder prjFolder)
    {
      if (null == m_BackgroundCacheBuilder)
      {
        m_BackgroundWaitInterval = 0;
        m_BackgroundBuilderCancelled = false;
        m_BackgroundCacheBuilder = System.Threading.Tasks.Task.Run(() => {
        BuildCacheOnBackground(prjFolder);
        });
      }
    }
    /// <summary>
    /// Stopping is cooperative: the loop sees the flag on its next check, at most about 2 seconds
    /// later.
    /// </summary>
    internal void StopBackgroundCacheBuilder()
    {
      if (null != m_BackgroundCacheBuilder)
      {
        m_BackgroundBuilderCancelled = true;
      }
    }
    /// <summary>
    /// The cloned manager is disposed when the loop returns on cancellation.
    /// </summary>
    internal void BuildCacheOnBackground(VaultDocFolder prjFolder)
      {
        using (var vltManager = m_VaultManager.Clone())
        {
          while (true)
          {
            if (m_BackgroundBuilderCancelled)
            {
              return;
            }
            // With no wake-up, the loop makes 30 sleeps of 2000 ms to reach the 60000 ms limit
            // before it builds.
            if (m_BackgroundWaitInterval < ExpiredInterval && !m_BackgroundBuilderAwoken)
            {
              System.Threading.Thread.Sleep(2000); // 2 second
              m_BackgroundWaitInterval += 2000; // milliseconds
            }
            else
            {
              if (m_BackgroundBuilderCancelled)
              {
                return;
              }
              // When the service is not signed in, no build happens, but the wait and the wake
              // flag are still reset.
              if (m_service.SignedIn)
              {
                var cache = new VaultFileCache(vltManager, prjFolder);
                // A failed build is dropped, and the previously published cache stays in place.
                if (cache.m_bCacheBuild)
                {
                  m_BackgroundCache = cache;
                }
              }
              m_BackgroundWaitInterval = 0;
              m_BackgroundBuilderAwoken = false;
            }
          }
        }
      }
  }
}
