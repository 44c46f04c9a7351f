// Stands in for the maker's realtime notification client (Autodesk.Notification.Client and .PubnubWrapper):
// a channel is subscribed by long polling GET v2/subscribe/{subscribeKey}/{channel}/0?tt={timetoken} under the
// client's address; each message is handed on as the raw JSON [{"message": [message]}]. Messages are not
// encrypted here (the cipher key is kept, not used); SSLOn follows the address given.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Notification.Client.PubnubWrapper;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Autodesk.Notification.Client.PubnubWrapper
{
    public class PubnubConfiguration
    {
        public string SubscribeKey { get; set; }

        public string CipherKey { get; set; }

        public bool SSLOn { get; set; }
    }
}

namespace Autodesk.Notification.Client
{
    public interface INotificationClient : IDisposable
    {
        // True once the channel is subscribed; onMessage then gets each message published to it, as raw JSON.
        Task<bool> SubscribeAsync(string channelName, Action<string> onMessage);
    }

    public sealed class NotificationClient : INotificationClient
    {
        private readonly IFluentRestClient _client;
        private readonly PubnubConfiguration _configuration;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public NotificationClient(IFluentRestClient client, PubnubConfiguration configuration)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public async Task<bool> SubscribeAsync(string channelName, Action<string> onMessage)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException(nameof(channelName));
            var first = await PollAsync(channelName, "0", _stop.Token).ConfigureAwait(false);
            if (first == null) return false;
            _ = Task.Run(() => ListenAsync(channelName, (string)first["t"]["t"], onMessage));
            return true;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _client.Dispose();
        }

        private async Task ListenAsync(string channelName, string timetoken, Action<string> onMessage)
        {
            while (!_stop.IsCancellationRequested)
            {
                JObject answer;
                try
                {
                    answer = await PollAsync(channelName, timetoken, _stop.Token).ConfigureAwait(false);
                }
                catch (Exception) when (!_stop.IsCancellationRequested)
                {
                    await Task.Delay(500).ConfigureAwait(false);
                    continue;
                }
                catch (Exception)
                {
                    return;
                }

                if (answer == null)
                {
                    await Task.Delay(500).ConfigureAwait(false);
                    continue;
                }

                timetoken = (string)answer["t"]["t"];
                foreach (var message in (JArray)answer["m"] ?? new JArray())
                {
                    onMessage?.Invoke(new JArray(new JObject { ["message"] = new JArray(message["d"]) }).ToString(Newtonsoft.Json.Formatting.None));
                }
            }
        }

        // The answer {"t": {"t": timetoken}, "m": [{"d": message}, ...]}, or null when the service refuses the subscription.
        private async Task<JObject> PollAsync(string channelName, string timetoken, CancellationToken cancellationToken)
        {
            var response = await _client.BuildRequest("Subscribe").GET
                .AddPathFragment("v2").AddPathFragment("subscribe").AddPathFragment(_configuration.SubscribeKey ?? string.Empty)
                .AddPathFragment(channelName).AddPathFragment("0")
                .QueryItem("tt", timetoken)
                .SendingNoBody
                .GetResponseAsStringAsync(cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? JObject.Parse(response.Body) : null;
        }
    }

    public static class NotificationServiceCollectionExtensions
    {
        // One INotificationClient for the container, on the given address (a later call's client replaces an earlier one).
        // The two-legged sign-in settings are not stood in for (see PipelineOptions).
        public static IServiceCollection AddNotification(this IServiceCollection services, RestClientOptions restClientOptions, PipelineOptions oauthOptions, PubnubConfiguration pubnubConfiguration)
        {
            if (restClientOptions == null) throw new ArgumentNullException(nameof(restClientOptions));
            services.AddRestClient();
            services.AddSingleton<INotificationClient>(sp => new NotificationClient(
                sp.GetRequiredService<IFluentRestClientFactory>().Create(null, new RestClientOptions
                {
                    BaseAddress = restClientOptions.BaseAddress,
                    Timeout = TimeSpan.FromSeconds(30),
                    UseProxy = restClientOptions.UseProxy,
                    Authorization = restClientOptions.Authorization,
                    DefaultHeaders = new Dictionary<string, string>(restClientOptions.DefaultHeaders ?? new Dictionary<string, string>()),
                }),
                pubnubConfiguration));
            return services;
        }
    }
}
