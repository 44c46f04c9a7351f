// Stands in for the realtime messaging service (PubNub) the notification client subscribes to:
// GET /v2/subscribe/{subscribeKey}/{channel}/0?tt={timetoken} answers {"t": {"t": timetoken}, "m": [{"d": message}, ...]}
// with the messages published after the timetoken, waiting up to 5 seconds for one (tt=0: at once, with the current
// timetoken). Only keys a service registered are accepted (403 else). Messages are kept with the server's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class RealtimeService
    {
        private static readonly TimeSpan LongPoll = TimeSpan.FromSeconds(5);
        private readonly object _lock = new object();
        private readonly HashSet<string> _keys = new HashSet<string>();
        private readonly List<(long Timetoken, string Key, string Channel, JToken Message)> _messages = new List<(long, string, string, JToken)>();
        private long _timetoken = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 10000;

        public RealtimeService(CloudServer server)
        {
            server.Map("GET", "/v2/subscribe/{subscribeKey}/{channel}/0", Subscribe);
            server.Keep("realtime", this, _lock);
        }

        public void RegisterKey(string subscribeKey)
        {
            lock (_lock) _keys.Add(subscribeKey);
        }

        public void Publish(string subscribeKey, string channel, JToken message)
        {
            lock (_lock)
            {
                _messages.Add((++_timetoken, subscribeKey, channel, message));
                Monitor.PulseAll(_lock);
            }
        }

        private CloudResponse Subscribe(CloudRequest request)
        {
            var key = request.Route["subscribeKey"];
            var channel = request.Route["channel"];
            long.TryParse(request.Query["tt"], out var after);
            lock (_lock)
            {
                if (!_keys.Contains(key)) return CloudResponse.Error(403, "Invalid subscribe key");
                if (after == 0) return Answer(_timetoken, new JToken[0]);
                var until = DateTime.UtcNow + LongPoll;
                while (true)
                {
                    var found = _messages.Where(x => x.Timetoken > after && x.Key == key && x.Channel == channel).ToList();
                    var left = until - DateTime.UtcNow;
                    if (found.Count > 0 || left <= TimeSpan.Zero) return Answer(found.Count > 0 ? found.Max(x => x.Timetoken) : Math.Max(after, _timetoken), found.Select(x => x.Message));
                    Monitor.Wait(_lock, left);
                }
            }
        }

        private static CloudResponse Answer(long timetoken, IEnumerable<JToken> messages) => CloudResponse.Json(200, new JObject
        {
            ["t"] = new JObject { ["t"] = timetoken.ToString() },
            ["m"] = new JArray(messages.Select(message => new JObject { ["d"] = message })),
        });
    }
}
