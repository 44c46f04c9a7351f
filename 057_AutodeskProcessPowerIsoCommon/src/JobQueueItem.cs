using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents a job queue entry which encapsulates a single <see cref="Job"/> instance and various 
    /// metadata related to execution within an isolated processing context.
    /// </summary>
    public class JobQueueItem
    {
        /// <summary>
        /// Represents the persisted job.
        /// </summary>
        public Job Job { get; private set; }

        /// <summary>
        /// Gets or sets the enqueue time.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the dequeue time.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Represents a set of results indexed by operation status.
        /// </summary>
        private Dictionary<OperationStatus, ConcurrentBag<string>> _operationResults = new Dictionary<OperationStatus, ConcurrentBag<string>>();

        /// <summary>
        /// Gets a results collection for the job queue item indexed by operation status.
        /// </summary>
        /// <returns>A set of results for the given operation status.</returns>
        public ConcurrentBag<string> this[OperationStatus status]
        {
            // Reading an unknown status stores and returns a new empty bag, so lookups never
            // return null and each status keeps one bag.
            get
            {
                if (!_operationResults.ContainsKey(status))
                {
                    return _operationResults[status] = new ConcurrentBag<string>();
                }
                else
                {
                    return _operationResults[status];
                }
            }
        }

        /// <summary>
        /// Gets the collection of file paths to all errors items generated.
        /// </summary>
        public ConcurrentBag<string> LogFiles { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobQueueItem"/> class.
        /// </summary>
        /// <param name="job">The persisted job.</param>
        public JobQueueItem(Job job)
        {
            // A null job throws at once, so Job is never null afterwards.
            this.Job = job ?? throw new ArgumentNullException("job");

            // A bag keeps no order, so the first log file that LogHelper picks as a fallback path
            // is any one entry.
            this.LogFiles = new ConcurrentBag<string>();
        }
    }
}
