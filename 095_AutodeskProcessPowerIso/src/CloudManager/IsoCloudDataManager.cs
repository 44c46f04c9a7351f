/*
 * Keeps an in-memory registry of cloud jobs in progress. Each CloudData pairs a queue entry with
 * its job item and is keyed by JobItem.Id in a concurrent dictionary. Entries are added only when
 * the job item is present and its id is new. Lookups by id ignore case, while adds and removals
 * match the id exactly. Dispose empties the registry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Common;

namespace Autodesk.ProcessPower.Iso.CloudManager
{
    public class CloudData
    {
        public JobQueueItem JobQueueItem { get; set; }

        public JobItem JobItem { get; set; }

    }



    public class IsoCloudDataManager : IDisposable
    {

        private readonly ConcurrentDictionary<string, CloudData> _processingJobs = new ConcurrentDictionary<string, CloudData>();

        /// <summary>
        /// Add job id to processing jobs
        /// </summary>
        /// <returns>true - added, false - not added</returns>
        public bool AddCloudData(CloudData data)
        {
            if (data?.JobItem == null)
            {
                return false;
            }

            // TryAdd returns false when the id is already registered. A null Id throws from the
            // dictionary.
            return _processingJobs.TryAdd(data.JobItem.Id, data);
        }

        /// <summary>
        /// Remove job id from processing jobs
        /// </summary>
        public bool RemoveCloudData(string id)
        {
            return _processingJobs.TryRemove(id, out _);
        }

        public CloudData GetCloudData(string id)
        {
            // Scans every entry instead of doing a hashed lookup so that keys can match regardless
            // of case. With no match, the default pair's Value is null.
            return _processingJobs.FirstOrDefault(c => String.Compare(c.Key, id, StringComparison.OrdinalIgnoreCase) == 0).Value;
        }

        public JobItem GetJobItem(string id)
        {
            return GetCloudData(id)?.JobItem;
        }

        public int DataCount => _processingJobs.Count();



        public void Dispose()
        {
            _processingJobs?.Clear();
        }
    }
}
