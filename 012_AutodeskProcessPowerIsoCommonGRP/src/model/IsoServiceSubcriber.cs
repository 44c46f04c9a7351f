/*
 * Accepts jobs as JSON, places each on the shared job queue paired with this subscriber, and
 * exposes events for status and completion. The background consumer later calls CallJobCompleted
 * on the same instance it dequeued. That raises JobComplete with the job serialized back to JSON.
 * The event payload classes below carry their values read-only.
 */
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using System.Reflection.Metadata;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.CommonGRPC.Services;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.model
{
    public class IsoServiceSubcriber : IIsoServiceSubcriber
    {
        public event EventHandler<JobCompleteEvent> JobComplete;
        public event EventHandler<UpdateProcessingStatusEvent> UpdateProcessingStatus;
        public event EventHandler<UpdatePCFUploadStatusEvent> UpdatePCFUploadStatus;
        public event EventHandler<UpdateIsoDownloadedStatusEvent> UpdateIsoDownloadedStatus;

        private readonly IJobQueue _jobQueue;

        public IsoServiceSubcriber(IJobQueue jobQueue)
        {
            _jobQueue = jobQueue;
        }

        public void CancelCurrentJob()
        {
        }

        /// <summary>
        /// Deserialization or queueing errors propagate to the caller, and in that case none of the
        /// status events are raised.
        /// </summary>
        public async Task EnqueueJob(string job)
        {
            try
            {
                var jobObj = JsonSerializer.Deserialize<Job>(job);

                // Passing this with the item is what routes the completion back to this instance
                // rather than to another subscriber sharing the queue.
                await _jobQueue.QueueAsync((this, new JobQueueItem(jobObj)));
            }
            catch (Exception)
            {
                throw;
            }

            // After a successful enqueue, each status event is raised once with empty names and
            // zero counts, and only when it has handlers.
            if (UpdateProcessingStatus != null)
            {
                UpdateProcessingStatus(this, new UpdateProcessingStatusEvent("", ""));
            }
            if (UpdatePCFUploadStatus != null)
            {
                UpdatePCFUploadStatus(this, new UpdatePCFUploadStatusEvent(0, 0));
            }
            if (UpdateIsoDownloadedStatus != null)
            {
                UpdateIsoDownloadedStatus(this, new UpdateIsoDownloadedStatusEvent(""));
            }
        }

        /// <summary>
        /// Invoked by the background consumer after all of a job's items have been processed and
        /// its logs aggregated.
        /// </summary>
        public void CallJobCompleted(Job job)
        {
            if (JobComplete != null)
            {
                JobComplete(this, new JobCompleteEvent(job));
            }
        }

        public void Shutdown()
        {
        }

    }

    #region Event Classes
    public class JobCompleteEvent
    {
        private Job _job;

        public JobCompleteEvent(Job job)
        {
            _job = job;
        }

        /// <summary>
        /// Serializes on each read, so the text reflects the Job's current state, including changes
        /// made after the event was built.
        /// </summary>
        public string Job {  get { return JsonSerializer.Serialize(_job); } }
    }

    public class UpdateProcessingStatusEvent {
        
        private string _name;
        private string _status;

        public UpdateProcessingStatusEvent(string name, string status) {
            _name = name;
            _status = status;

        }

        public string Name { get { return _name; } }
        public string Status { get { return _status; } }
    }

    public class UpdatePCFUploadStatusEvent
    {
        private int _status;
        private int _successCount;

        public UpdatePCFUploadStatusEvent(int status, int successCount)
        {
            _status = status;
            _successCount = successCount;
        }

        public int Status { get { return _status; } }
        public int SuccessCount { get { return _successCount; } }

    }
    public class UpdateIsoDownloadedStatusEvent
    {
        private string _name;

        public UpdateIsoDownloadedStatusEvent(string name)
        {
            _name = name;

        }

        public string Name { get { return _name; } }
    }
    #endregion
}
