using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// Type strings are prefixed "P360-" or "Projects-", so a filter can match either group by that
    /// prefix.
    /// </summary>
    public class PlantNotificationJobType
    {
        /// <summary>
        /// Used to indicate that the user has started a job.
        /// Open to any intended notification messages.
        /// Use with PlantJobMaskFilter
        /// </summary>
        public class P360
        {
            public const string UploadProject = "P360-UploadProject";
            public const string GetProjectData = "P360-GetProjectData";
            public const string CheckInProject = "P360-CheckInProject";
            public const string CheckOutProject = "P360-CheckOutProject";
            public const string CheckInProjectItems = "P360-CheckInProjectItems";
            public const string CheckOutProjectItems = "P360-CheckOutProjectItems";
            public const string AuditProject = "P360-AuditProject";
            public const string AuditProjectPart = "P360-AuditProjectPart";
        }

        public class Projects
        {
            public const string CreatePlantProject = "Projects-CreatePlantProject";
            public const string NotifyProjectContentAvailable = "Projects-NotifyProjectContentAvailable";
            public const string GetProjectDetails = "Projects-GetProjectDetails";
            public const string CheckInProjectItems = "Projects-CheckInProjectItems";
            public const string GetHubProjects = "Projects-GetHubProjects";
            public const string AddNewFiles = "Projects-AddNewFiles";
        }
    }

    /// <summary>
    /// Created by NewJob with status STARTED, then moved to COMPLETED or FAILED by the extension
    /// methods.
    /// </summary>
    [Serializable]
    public class PlantNotificationJob
    {
        /// <summary>
        /// Some methods have varying status descriptions.
        /// Try to avoid adding more statuses until the rest of the solution
        /// can accommodate new values.
        /// </summary>
        public static class JobStatus
        {
            /// <summary>
            /// These are static readonly fields, not const, so they cannot appear in switch case
            /// labels or attribute arguments.
            /// </summary>
            public static readonly string Started = "STARTED";
            public static readonly string Completed = "COMPLETED";
            public static readonly string Failed = "FAILED";
        }

        /// <summary>
        /// Unique string identifier to keep track of the notification
        /// </summary>
        [JsonProperty(PropertyName = "notification-job-id", Required = Required.Always)]
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Optional string identifier to correlate calls to independent jobs.
        /// </summary>
        [JsonProperty(PropertyName = "notification-job-parent-id", Required = Required.Default)]
        public string ParentId { get; set; } = string.Empty;

        /// <summary>
        /// Optional string identifying the client/service initiating the notifications
        /// </summary>
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Optional string identifying the user initiating the notifications
        /// </summary>
        public string UserId { get; set; } = string.Empty;

        /// <summary>
        /// String to indicate the status of the notification, see JobStatus class for some suggested values.
        /// </summary>
        [JsonProperty(PropertyName = "notification-status", Required = Required.Always)]
        public string Status { get; set; } = string.Empty;

        /// <summary>
        /// String to indicate what the message is about, include the service string like const: Projects-CreatePlantProject.  For mask filtering, use "Projects", or "P360" to capture all the method messages.
        /// </summary>
        [JsonProperty(PropertyName = "notification-type", Required = Required.Always)]
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Either a status message string or an object serialized into a string to have more information in the notification.
        /// </summary>
        [JsonProperty(PropertyName = "notification-data", Required = Required.Always)]
        public string Data { get; set; } = string.Empty;

        /// <summary>
        /// Timeout for the notification message to stay fresh.  15 minutes is default.
        /// </summary>
        [JsonProperty(PropertyName = "notification-expiry", Required = Required.Default)]
        public TimeSpan Expiry { get; set; } = TimeSpan.FromMinutes(15);

        // Client/Server Users and local data storage may hold a copy of the project's db in an offline state until
        // the next relevant call to pull updated fresh data. If there is a break from the current call context and
        // the db is altered, then the database impact should be y marked here so the client can act accordingly
        [Flags]
        public enum DBImpact : uint
        {
            /// <summary>
            /// A flags enum. Combining both changes gives 0x3.
            /// </summary>
            None = 0x00000000,
            MasterProjectChanged = 0x00000001,
            MasterProjectItemChanged = 0x00000002,
            FilesTable = 0x00000004,
            AppletsTable = 0x00000008
        }

        /// <summary>
        /// This and DatabaseImpact have no JsonProperty, so they serialize under their C# names.
        /// </summary>
        public string ChannelName { get; set; }
        public DBImpact DatabaseImpact { get; set; }


        /// <summary>
        /// Assigns a new GUID and STARTED. Type defaults to null here, and Required.Always rejects
        /// null on serialization, so set it before sending.
        /// </summary>
        public static PlantNotificationJob NewJob(string type = null, string channelName = null, DBImpact impact = DBImpact.None)
        {
            return new PlantNotificationJob
            {
                Id = Guid.NewGuid().ToString(),
                Status = JobStatus.Started,
                Type = type,
                ChannelName = channelName,
                DatabaseImpact = impact
            };
        }

        public override string ToString()
        {
            // Example: an Id of "a1" with a Status of "STARTED" gives "a1-STARTED".
            return Id + "-" + Status;
        }
    }


    /// <summary>
    /// Both methods change the job in place and return the same instance, so calls can be chained.
    /// </summary>
    public static class PlantNotificationJobExtension
    {
        public static PlantNotificationJob JobCompleted(this PlantNotificationJob job, string data = null)
        {
            job.Status = PlantNotificationJob.JobStatus.Completed;
            // A null argument keeps the earlier Data. Pass "" to clear it.
            job.Data = data ?? job.Data;
            return job;
        }
        public static PlantNotificationJob JobFailed(this PlantNotificationJob job, string data = null)
        {
            job.Status = PlantNotificationJob.JobStatus.Failed;
            // As in JobCompleted, a null argument leaves Data unchanged.
            job.Data = data ?? job.Data;
            return job;
        }
    }

    /// <summary>
    /// A new GUID Id is set per instance. Jobs has no default and must be non-null, because of
    /// Required.Always.
    /// </summary>
    public class PlantNotificationRequest
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// List of notification objects
        /// </summary>
        [JsonProperty(PropertyName = "notification-jobs", Required = Required.Always)]
        public List<PlantNotificationJob> Jobs { get; set; }
    }

    public class PlantNotificationResponse
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Defaults to false, so a response is reported as failed unless it is set explicitly.
        /// </summary>
        [JsonProperty(PropertyName = "notification-status", Required = Required.Always)]
        public bool Status { get; set; } = false;

        /// <summary>
        /// Included job statuses of the original request
        /// </summary>
        [JsonProperty(PropertyName = "notification-jobs", NullValueHandling = NullValueHandling.Ignore)]
        public List<PlantNotificationJob> Jobs { get; set; } = new List<PlantNotificationJob>();
    }
}
