/*
 * Subscribes to a channel with a first poll from timetoken "0", then runs a background loop that
 * keeps polling with the timetoken each answer returns. Every finished job message the loop
 * receives goes to PlantPubnubLocker, so anything waiting on that job id resumes. The factory
 * builds the underlying REST client and points it at the configured origin when one is set.
 * SubscribeAsync has to succeed before the loop starts. Dispose cancels the shared stop token,
 * which ends the loop, and disposes the REST client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Autodesk.Plant.Common.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// Subscribes to a channel at the realtime service's origin by long polling
/// GET v2/subscribe/{subscribeKey}/{channel}/0?tt={timetoken}, answered {"t": {"t": timetoken}, "m": [{"d": message}, ...]}.
/// Messages are read as sent (the cipher key is not applied).
/// </summary>
public sealed class PlantPubnubClient : IPlantPubnubClient
{
    private readonly IFluentRestClient _client;
    private readonly PlantPubnubConfig _config;
    /// <summary>
    /// Cancelled only by Dispose. Its token, not the caller's, governs every background poll.
    /// </summary>
    private readonly CancellationTokenSource _stop = new();

    public PlantPubnubClient(IFluentRestClient client, PlantPubnubConfig config)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _config = config ?? throw new ArgumentNullException(nameof(config));
    }

    public async Task<bool> SubscribeAsync(string channelName, CancellationToken cancellationToken = default)
    {
        // An empty name is rejected with the same exception as null.
        if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException(nameof(channelName));
        // This first poll uses the caller's token and lets exceptions reach the caller. A refused
        // subscription returns false and starts no loop.
        var first = await PollAsync(channelName, "0", cancellationToken).ConfigureAwait(false);
        if (first == null) return false;
        // The loop is not awaited and does not observe the caller's token. It starts from the t.t
        // timetoken of the first answer.
        _ = Task.Run(() => ListenAsync(channelName, (string)first["t"]["t"]));
        return true;
    }

    public void Dispose()
    {
        // Cancelling before disposing makes an in-flight poll fail while stop is requested, so the
        // loop returns instead of retrying on a disposed client.
        _stop.Cancel();
        _client.Dispose();
    }

    private async Task ListenAsync(string channelName, string timetoken)
    {
        while (!_stop.IsCancellationRequested)
        {
            JObject answer;
            try
            {
                // Each poll passes the timetoken taken from the previous answer.
                answer = await PollAsync(channelName, timetoken, _stop.Token).ConfigureAwait(false);
            }
            catch (Exception) when (!_stop.IsCancellationRequested)
            {
                // A failure while still running counts like a refusal. The loop waits and then
                // retries with the same timetoken.
                answer = null;
            }
            catch (Exception)
            {
                // Once stop is requested, any failure ends the loop. The filter above is evaluated
                // when the exception is thrown.
                return;
            }

            if (answer == null)
            {
                // This delay takes no token, so a Dispose during it ends the loop at the next
                // while check, up to 500 ms later.
                await Task.Delay(500).ConfigureAwait(false);
                continue;
            }

            // The timetoken advances before the messages are handled.
            timetoken = (string)answer["t"]["t"];
            // An answer without "m" yields no messages.
            foreach (var message in (JArray)answer["m"] ?? new JArray())
            {
                Release(message["d"]);
            }
        }
    }

    // A finished job (any status but STARTED) releases the waiters of its id; other messages are not for the locker.
    private static void Release(JToken message)
    {
        if (message is not JObject o || o["notification-job-id"] == null) return;
        var job = o.ToObject<PlantNotificationJob>(JsonSerializer.CreateDefault());
        if (string.Equals(job.Status, PlantNotificationJob.JobStatus.Started, StringComparison.OrdinalIgnoreCase)) return;
        // Release creates the entry when nobody waits yet, so a job that finishes before WaitAsync
        // is called still reaches the first wait on its id.
        PlantPubnubLocker<PlantNotificationJob>.Release(job.Id, job);
    }

    // Null when the service refuses the subscription.
    private async Task<JObject> PollAsync(string channelName, string timetoken, CancellationToken cancellationToken)
    {
        var response = await _client.BuildRequest("Subscribe").GET
            .AddPathFragment("v2").AddPathFragment("subscribe").AddPathFragment(_config.PubnubConfiguration?.SubscribeKey ?? string.Empty)
            .AddPathFragment(channelName).AddPathFragment("0")
            .QueryItem("tt", timetoken)
            .SendingNoBody
            .GetResponseAsStringAsync(cancellationToken).ConfigureAwait(false);
        // Only a success status is parsed. Any other status gives null, which SubscribeAsync
        // reports as false and the loop retries after 500 ms.
        return response.IsSuccessStatusCode ? JObject.Parse(response.Body) : null;
    }
}

public interface IPlantPubnubClientFactory : IOAuth2ClientFactory<IPlantPubnubClient>
{
}

/// <summary>
/// Builds the client on the channel settings: the connection goes to the configuration's origin
/// (https unless Secure is off) with the rest of the given options.
/// </summary>
public class PlantPubnubFactory : OAuth2ClientFactoryBase<IPlantPubnubClient>, IPlantPubnubClientFactory
{
    private readonly IFluentRestClientFactory _fluentRestClientFactory;
    private readonly PlantPubnubConfig _config;

    public PlantPubnubFactory(IServiceProvider serviceProvider, IFluentRestClientFactory fluentRestClientFactory, Microsoft.Extensions.Options.IOptions<PlantPubnubConfig> config)
        : base(serviceProvider, returnImmediately: false)
    {
        _fluentRestClientFactory = fluentRestClientFactory;
        // The channel settings are read once, when the factory is built.
        _config = config.Value;
    }

    public override IPlantPubnubClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
    {
        var pn = _config.PubnubConfiguration;
        var connection = string.IsNullOrEmpty(pn?.Origin) ? options : new RestClientOptions
        {
            BaseAddress = new Uri((pn.Secure ? "https://" : "http://") + pn.Origin + "/"),
            Timeout = options.Timeout,
            UseProxy = options.UseProxy,
            UserAgent = options.UserAgent,
            Authorization = options.Authorization,
            DefaultHeaders = new Dictionary<string, string>(options.DefaultHeaders ?? new Dictionary<string, string>()),
        };
        // Every call builds a new REST client, and each resulting client shares this factory's
        // configuration object.
        return new PlantPubnubClient(_fluentRestClientFactory.Create(builder, connection), _config);
    }
}
