/*
 * Caches resolved folder details that a caller-supplied delegate fetches, keeping them in memory
 * and in a per-user JSON file on disk. GetOrAddAsync loads the disk file once, returns an
 * unexpired memory entry if there is one, and otherwise shares a single in-flight fetch among
 * concurrent callers for the same key. FetchAndStoreAsync stores the fetched value with an expiry
 * of now plus the TTL, then rewrites the file with every unexpired entry. All expiry checks use
 * the injected clock. When the cache is disabled, each call goes straight to the fetch delegate.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Projects.Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Threading.Tasks;
    using Autodesk.Plant.Common.Entities;

    /// <summary>
    /// Process-wide cache for resolved named-folder details, keyed by
    /// <c>hostProjectId + folderUrn + userId</c>. Stores the fully-resolved
    /// <see cref="ProjectFolderDetail"/> (contents + breadcrumbs). Entries are kept in memory
    /// and persisted to a per-user file on disk (TTL-bounded, written through a temporary file).
    /// </summary>
    public sealed class FolderCache : IFolderCache
    {
        /// <summary>
        /// Every expiry comparison reads this clock, which defaults to UTC now.
        /// </summary>
        private readonly Func<DateTimeOffset> _now;
        private readonly string _folderPath; // default: %LOCALAPPDATA%\Autodesk\AutoCAD Plant 3D\CollaborationCache

        /// <summary>
        /// Expiry is fixed when an entry is stored, so changing the TTL through Configure affects
        /// only entries stored afterwards.
        /// </summary>
        private TimeSpan _ttl;
        private bool _enabled;
        /// <summary>
        /// Becomes true after the first load attempt, even when reading the file fails, so the file
        /// is read at most once per instance.
        /// </summary>
        private bool _diskLoaded;

        private readonly ConcurrentDictionary<string, FolderCacheEntry> _memory =
            new ConcurrentDictionary<string, FolderCacheEntry>();

        /// <summary>
        /// Lazy makes sure only the stored task's fetch runs, even if GetOrAdd builds more than one
        /// wrapper for racing callers.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<Task<ProjectFolderDetail>>> _inflight =
            new ConcurrentDictionary<string, Lazy<Task<ProjectFolderDetail>>>();

        /// <summary>
        /// Serialises the one-time disk load and each file write.
        /// </summary>
        private readonly object _fileLock = new object();

        public FolderCache(
            TimeSpan? ttl = null,
            bool enabled = true,
            string? folderPath = null,
            Func<DateTimeOffset>? nowProvider = null)
        {
            _ttl = ttl ?? TimeSpan.FromMinutes(120);
            _enabled = enabled;
            _folderPath = folderPath ?? GetDefaultFolderPath();
            _now = nowProvider ?? (() => DateTimeOffset.UtcNow);
        }

        public void Configure(TimeSpan ttl, bool enabled)
        {
            _ttl = ttl;
            _enabled = enabled;
        }

        private static string GetDefaultFolderPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Autodesk", "AutoCAD Plant 3D", "CollaborationCache");
        }

        /// <summary>
        /// For example, project "p1", folder "f9" and user "u1" give the key "p1|f9|u1".
        /// </summary>
        private static string Key(string hostProjectId, string folderUrn, string userId)
            => $"{hostProjectId}|{folderUrn}|{userId}";

        public async Task<ProjectFolderDetail> GetOrAddAsync(
            string hostProjectId,
            string folderUrn,
            string userId,
            Func<Task<ProjectFolderDetail>> fetch)
        {
            if (!_enabled)
                return await fetch().ConfigureAwait(false);

            EnsureDiskLoaded(userId);

            var key = Key(hostProjectId, folderUrn, userId);

            if (TryGetFresh(key, out var cached))
                return cached;

            // Concurrent callers that miss on the same key await the same task, so the fetch runs
            // once for all of them.
            var lazy = _inflight.GetOrAdd(key, k => new Lazy<Task<ProjectFolderDetail>>(() => FetchAndStoreAsync(k, userId, fetch)));
            try
            {
                return await lazy.Value.ConfigureAwait(false);
            }
            finally
            {
                // The result now lives in _memory. Removing the task lets a later miss start a new
                // fetch, and a failed fetch is retried on the next call instead of being cached.
                _inflight.TryRemove(key, out _);
            }
        }

        private async Task<ProjectFolderDetail> FetchAndStoreAsync(
            string key,
            string userId,
            Func<Task<ProjectFolderDetail>> fetch)
        {
            // Another caller's fetch may have stored the value after this caller's own check, so
            // the cache is checked again before fetching.
            if (TryGetFresh(key, out var again))
                return again;

            // If the fetch throws, nothing is stored and every awaiting caller sees the exception.
            var value = await fetch().ConfigureAwait(false);

            // With the clock at 10:00 and a TTL of 120 minutes, the entry expires at 12:00.
            _memory[key] = new FolderCacheEntry
            {
                Value = value,
                ExpiresAtUtc = _now().Add(_ttl)
            };
            Persist(userId);

            return value;
        }

        private bool TryGetFresh(string key, out ProjectFolderDetail? value)
        {
            value = null;
            // The comparison is strict, so an entry whose expiry equals the current time counts as
            // stale.
            if (_memory.TryGetValue(key, out var entry) &&
                entry.ExpiresAtUtc > _now())
            {
                value = entry.Value;
                return true;
            }

            // Drops a stale entry so it is neither returned nor persisted again.
            _memory.TryRemove(key, out _);
            return false;
        }

        /// <summary>
        /// Empties only the memory map; the file on disk is not touched.
        /// </summary>
        public void Clear()
        {
            _memory.Clear();
        }

        // -----------------------
        // Persistence
        // -----------------------
        private void EnsureDiskLoaded(string userId)
        {
            // Double-checked: the check outside the lock skips the lock once loading is done.
            if (_diskLoaded) return;
            lock (_fileLock)
            {
                if (_diskLoaded) return;
                LoadFromDisk(userId);
                _diskLoaded = true;
            }
        }

        private void LoadFromDisk(string userId)
        {
            try
            {
                var path = Path.Combine(_folderPath, userId + ".project.folder.cache");
                if (!File.Exists(path)) return;

                var file = JsonConvert.DeserializeObject<FolderCacheFile>(File.ReadAllText(path));
                if (file?.Entries == null) return;

                var now = _now();
                foreach (var kvp in file.Entries)
                {
                    // Null and already-expired entries from the file are skipped.
                    if (kvp.Value != null && kvp.Value.ExpiresAtUtc > now)
                        _memory[kvp.Key] = kvp.Value;
                }
            }
            catch
            {
                // Swallow: disk cache is best-effort by design.
            }
        }

        private void Persist(string userId)
        {
            try
            {
                var now = _now();
                var file = new FolderCacheFile
                {
                    Entries = _memory
                        .Where(kvp => kvp.Value.ExpiresAtUtc > now)
                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                };

                // Serialisation runs outside the lock, and only the file operations hold it.
                var json = JsonConvert.SerializeObject(file);

                lock (_fileLock)
                {
                    var dir = _folderPath;
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    // The GUID gives each write its own temporary file name.
                    var tmp = _folderPath + "." + Guid.NewGuid().ToString("N") + ".tmp";
                    try
                    {
                        File.WriteAllText(tmp, json);
                        var target = Path.Combine(_folderPath, userId + ".project.folder.cache");
                        // The target is replaced by a fully written file rather than being written
                        // in place.
                        File.Move(tmp, target, overwrite: true);
                    }
                    finally
                    {
                        // Removes the temporary file if the write or the move failed.
                        if (File.Exists(tmp)) File.Delete(tmp);
                    }
                }
            }
            catch
            {
                // Swallow: disk cache is best-effort by design.
            }
        }
    }

    /// <summary>
    /// One cached value with its absolute expiry, serialised as-is into the disk file.
    /// </summary>
    internal sealed class FolderCacheEntry
    {
        public ProjectFolderDetail Value { get; set; } = null!;
        public DateTimeOffset ExpiresAtUtc { get; set; }
    }

    internal sealed class FolderCacheFile
    {
        public int Version { get; set; }
        public Dictionary<string, FolderCacheEntry> Entries { get; set; } = null!;
    }
}
