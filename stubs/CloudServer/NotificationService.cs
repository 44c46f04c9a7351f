// Stands in for the plant notification service (routes under /plant-notification/v1): jobs a client posts, reads,
// updates and removes, kept with the server's state as they were sent; with a SubscribeKey set, each job added or changed is also
// published on the realtime channel it names (ChannelName). Every route needs an access token (401 without one).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class NotificationService
    {
        public const string Root = "/plant-notification/v1";
        private const string Jobs = "notification-jobs";
        private const string JobId = "notification-job-id";
        private const string Status = "notification-status";
        private readonly Dictionary<string, JObject> _jobs = new Dictionary<string, JObject>();
        private readonly CloudServer _server;
        private string _subscribeKey;

        public NotificationService(CloudServer server)
        {
            _server = server;
            server.MapWithToken("POST", Root + "/job", AddJobs);
            server.MapWithToken("PATCH", Root + "/job", UpdateJobs);
            server.MapWithToken("GET", Root + "/job/{jobId}", GetJob);
            server.MapWithToken("DELETE", Root + "/job/{jobId}", RemoveJob);
            server.Keep("notification", this, _jobs);
        }

        // The jobs held now, by id.
        public IReadOnlyCollection<string> JobIds
        {
            get { lock (_jobs) return _jobs.Keys.ToList(); }
        }

        // The realtime key under which each job added or changed is published on its "ChannelName" channel (null: none is).
        public string SubscribeKey
        {
            get => _subscribeKey;
            set
            {
                _subscribeKey = value;
                if (value != null) _server.Realtime.RegisterKey(value);
            }
        }

        // A job another service finished (the plant projects service's file jobs): held like a posted one.
        public void Publish(JObject job)
        {
            lock (_jobs) _jobs[Id(job)] = job;
            Announce(new[] { job });
        }

        // A new job is refused (409) when one with its id exists; all are added or none.
        private CloudResponse AddJobs(CloudRequest request)
        {
            var jobs = ReadJobs(request, out var error);
            if (error != null) return error;
            lock (_jobs)
            {
                var taken = jobs.Select(Id).FirstOrDefault(_jobs.ContainsKey);
                if (taken != null) return Answer(409, false, "Job already exists: " + taken);
                foreach (var job in jobs) _jobs[Id(job)] = job;
            }

            Announce(jobs);
            return Answer(201, true, null, jobs);
        }

        // Jobs are named by the ids in the body; an unknown one is refused (404) and none is changed.
        private CloudResponse UpdateJobs(CloudRequest request)
        {
            var jobs = ReadJobs(request, out var error);
            if (error != null) return error;
            lock (_jobs)
            {
                var missing = jobs.Select(Id).FirstOrDefault(id => !_jobs.ContainsKey(id));
                if (missing != null) return Answer(404, false, "No such job: " + missing);
                foreach (var job in jobs) _jobs[Id(job)].Merge(job, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                Announce(jobs.Select(job => _jobs[Id(job)]));
                return Answer(200, true, null, jobs.Select(job => _jobs[Id(job)]));
            }
        }

        private CloudResponse GetJob(CloudRequest request)
        {
            lock (_jobs)
            {
                return _jobs.TryGetValue(request.Route["jobId"], out var job)
                    ? Answer(200, true, null, new[] { job })
                    : Answer(404, false, "No such job: " + request.Route["jobId"]);
            }
        }

        private CloudResponse RemoveJob(CloudRequest request)
        {
            lock (_jobs)
            {
                return _jobs.Remove(request.Route["jobId"])
                    ? Answer(200, true, null)
                    : Answer(404, false, "No such job: " + request.Route["jobId"]);
            }
        }

        private static List<JObject> ReadJobs(CloudRequest request, out CloudResponse error)
        {
            var jobs = (request.Json<JObject>()?[Jobs] as JArray)?.OfType<JObject>().ToList();
            error = jobs == null || jobs.Count == 0 || jobs.Any(job => string.IsNullOrEmpty(Id(job)))
                ? Answer(400, false, "A request needs \"" + Jobs + "\", each with a \"" + JobId + "\"")
                : null;
            return jobs;
        }

        private static string Id(JObject job) => (string)job[JobId];

        private void Announce(IEnumerable<JObject> jobs)
        {
            if (_subscribeKey == null) return;
            foreach (var job in jobs.Where(job => !string.IsNullOrEmpty((string)job["ChannelName"])))
                _server.Realtime.Publish(_subscribeKey, (string)job["ChannelName"], job.DeepClone());
        }

        private static CloudResponse Answer(int status, bool done, string reason, IEnumerable<JObject> jobs = null) =>
            CloudResponse.Json(status, new JObject
            {
                [Status] = done,
                [Jobs] = new JArray(jobs ?? Enumerable.Empty<JObject>()),
                ["reason"] = reason,
            });
    }
}
