/*
 * Configures the three-legged notification options with a REST base under plant-notification/v1/
 * and a fixed token, registers and resolves IPlantNotificationClient, and runs it against an
 * in-process CloudServer. Tests add, read, update and remove jobs, checking the fields that come
 * back, the change from STARTED to COMPLETED, NotFound after removal, and that a duplicate,
 * unknown, null or empty input yields false or null rather than an exception.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Notification.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace NotificationClient.Tests
{
    // The notification client as a program joins it (options, registration, resolved client), against the cloud stand-in.
    public sealed class NotificationClientTests : IDisposable
    {
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IPlantNotificationClient _client;

        public NotificationClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            var services = new ServiceCollection();
            // The options are configured before AddPlantNotificationClientThreeLegged; the token
            // provider always returns one fixed token, and invalidation does nothing.
            services.Configure<PlantNotificationThreeLoggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "plant-notification/v1/") };
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.AddPlantNotificationClientThreeLegged();
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IPlantNotificationClient>();
        }

        public void Dispose()
        {
            _provider.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task AddJob_then_GetJob_gives_back_the_job()
        {
            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.Projects.AddNewFiles, "channel-1");
            job.Data = "3 files";

            Assert.True(await _client.AddJob(job));
            var read = await _client.GetJob(job.Id);

            // A new job reads back as STARTED, and its type as category and name joined by a
            // hyphen, "Projects-AddNewFiles".
            Assert.Equal(new[] { job.Id, "STARTED", "Projects-AddNewFiles", "3 files", "channel-1" }, new[] { read.Id, read.Status, read.Type, read.Data, read.ChannelName });
        }

        [Fact]
        public async Task UpdateJob_changes_the_stored_job()
        {
            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.P360.UploadProject);
            await _client.AddJob(job);

            // JobCompleted("done") supplies the update that the stored job takes, COMPLETED status
            // with "done" as data.
            Assert.True(await _client.UpdateJob(job.Id, job.JobCompleted("done")));

            var read = await _client.GetJob(job.Id);
            Assert.Equal("COMPLETED", read.Status);
            Assert.Equal("done", read.Data);
        }

        [Fact]
        public async Task RemoveJob_deletes_it_and_GetJob_then_reports_NotFound()
        {
            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.P360.AuditProject);
            await _client.AddJob(job);

            Assert.True(await _client.RemoveJob(job.Id));

            // A removed Id still returns an object, with Status "NotFound", rather than null; the
            // server's empty JobIds confirms the deletion.
            Assert.Equal("NotFound", (await _client.GetJob(job.Id)).Status);
            Assert.Empty(_server.Notification.JobIds);
        }

        [Fact]
        public async Task Refused_or_empty_calls_report_failure()
        {
            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.P360.CheckInProject);
            await _client.AddJob(job);

            // Adding a job whose Id is already stored returns false, as do calls on unknown Ids
            // and null jobs; an empty Id gives null from GetJob.
            Assert.False(await _client.AddJob(job));
            Assert.False(await _client.UpdateJob("unknown", PlantNotificationJob.NewJob(PlantNotificationJobType.P360.CheckInProject)));
            Assert.False(await _client.RemoveJob("unknown"));
            Assert.False(await _client.AddJob(null));
            Assert.False(await _client.UpdateJob(job.Id, null));
            Assert.Null(await _client.GetJob(""));
        }
    }
}
