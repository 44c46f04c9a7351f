/*
 * Registers the realtime client and the notification client through dependency injection and runs
 * them against a local CloudServer on a loopback port. A subscribed client gets the completion of
 * a job that the notification service publishes, and that completion releases the locker's wait
 * for the job's id. A wait with no job runs out, and a subscribe key that the server does not know
 * is refused. The constructor starts the server and Dispose stops it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Notification.Client;
using Autodesk.Plant.PubNub;
using Microsoft.Extensions.DependencyInjection;
using PubnubApi;
using Xunit;

namespace PlantPubNub.Tests
{
    // The realtime client registered as 044's ProjectsService registers it, against the cloud stand-in: a job the
    // notification service finishes is published on the channel and releases the locker's waiter.
    public sealed class PlantPubnubTests : IDisposable
    {
        private readonly CloudServer.CloudServer _server;

        public PlantPubnubTests()
        {
            // Binding to port 0 lets the OS pick a free port, and the listener is stopped right
            // away so the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            // The server knows only this key, and A_key_the_service_does_not_know_is_refused
            // relies on any other key failing.
            _server.Notification.SubscribeKey = "sub-plant";
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Adds the pubnub options and config to the given collection, builds a provider and
        /// resolves the client; the first test passes a collection that already holds the
        /// notification registrations.
        /// </summary>
        private IPlantPubnubClient Pubnub(ServiceCollection services, string subscribeKey)
        {
            services.Configure<PlantPubnubThreeLeggedOptions>(options =>
            {
                // A TimeSpan of -1 ms is the .NET infinite timeout, so the REST client never cuts
                // a request short.
                options.RestClientOptions = new RestClientOptions { Timeout = TimeSpan.FromMilliseconds(-1) };
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.Configure<PlantPubnubConfig>(options =>
            {
                options.PubnubConfiguration = new PNConfiguration(new UserId(Guid.NewGuid().ToString()))
                {
                    // With Secure off and Origin set to the server's host:port, the SDK sends
                    // plain HTTP to the local server.
                    Secure = false,
                    Origin = _server.BaseAddress.Authority,
                    SubscribeKey = subscribeKey,
                    CipherKey = "cipher",
                };
            });
            services.AddPlantPubnubClientThreeLegged();
            return services.BuildServiceProvider().GetService<IPlantPubnubClient>();
        }

        [Fact]
        public async Task A_finished_job_releases_the_waiter_of_its_id()
        {
            var services = new ServiceCollection();
            services.Configure<PlantNotificationThreeLoggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "plant-notification/v1/") };
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.AddPlantNotificationClientThreeLegged();
            using var pubnub = Pubnub(services, "sub-plant");
            var notification = services.BuildServiceProvider().GetRequiredService<IPlantNotificationClient>();
            // The subscription to the project channel must be in place before the job's completion
            // is published.
            Assert.True(await pubnub.SubscribeAsync("project-7"));

            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.Projects.CheckInProjectItems, "project-7");
            // The wait is started before the job exists and is limited to 20000 ms.
            var wait = PlantPubnubLocker<PlantNotificationJob>.WaitAsync(job.Id, 20000);
            Assert.True(await notification.AddJob(job));
            await Task.Delay(300);
            // After 300 ms the waiter is still pending, so adding a job does not release it; only
            // the completion update does.
            Assert.False(wait.IsCompleted);
            Assert.True(await notification.UpdateJob(job.Id, job.JobCompleted("2 files checked in")));

            var got = await wait;
            Assert.True(got.Entered);
            Assert.Equal(new[] { "COMPLETED", "2 files checked in" }, new[] { got.Return.Status, got.Return.Data });
        }

        [Fact]
        public async Task A_wait_with_no_job_runs_out()
        {
            // Nothing is ever published for a fresh GUID, so after 200 ms the result has Entered
            // false and a null Return.
            var got = await PlantPubnubLocker<PlantNotificationJob>.WaitAsync(Guid.NewGuid().ToString(), 200);
            Assert.False(got.Entered);
            Assert.Null(got.Return);
        }

        [Fact]
        public async Task A_key_the_service_does_not_know_is_refused()
        {
            using var pubnub = Pubnub(new ServiceCollection(), "sub-unknown");
            Assert.False(await pubnub.SubscribeAsync("project-7"));
        }
    }
}
