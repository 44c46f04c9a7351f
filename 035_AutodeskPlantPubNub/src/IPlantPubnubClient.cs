using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// Client of the realtime notification channel of a plant project.
/// </summary>
public interface IPlantPubnubClient : IDisposable
{
    /// <summary>
    /// True once the channel is subscribed. Each finished notification job published on it from then on releases
    /// the waiters of its id in PlantPubnubLocker&lt;PlantNotificationJob&gt;.
    /// </summary>
    Task<bool> SubscribeAsync(string channelName, CancellationToken cancellationToken = default);
}
