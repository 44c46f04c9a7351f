/*
 * Talks to the iso job service with HTTP POSTs of JSON text, but hands callers gRPC call shapes.
 * Subscribe starts posting the job at once, retrying while the service can't be reached. It wraps
 * the pending reply in a one-message stream, and the returned call reports that stream's status.
 * Post turns transport failures into RpcException codes: a failed connection becomes Unavailable,
 * which is the only failure the retry loop waits out; cancellation becomes DeadlineExceeded; an
 * error reply becomes InvalidArgument. UpdateTimeout and Terminate post to sub-paths of the same
 * address and block until the reply arrives.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;

namespace Autodesk.ProcessPower.Iso.Common.gRPC.IsoService
{
    /// <summary>
    /// The client of the iso job service at the channel's address. Subscribe posts the job and streams back the
    /// completed job, waiting for the service (just started with it) to take calls, as a gRPC call with wait-for-ready
    /// does; a service still unreachable at the end gives an RpcException with StatusCode.Unavailable.
    /// </summary>
    public class IsoServiceClient
    {
        /// <summary>
        /// Shared by every client. Its infinite timeout means only the subscription's deadline or
        /// cancellation token limits how long a job may take.
        /// </summary>
        private static readonly HttpClient s_http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly Uri m_address;

        public IsoServiceClient(GrpcChannel channel)
        {
            m_address = new Uri(channel.Target.Contains("://") ? channel.Target : "http://" + channel.Target);
        }

        /// <summary>The id of the job this client waits for.</summary>
        public string CurrentJobId { get; set; }

        /// <summary>The first free loopback port from <paramref name="startPort"/> on.</summary>
        public static int GetAvaibalePort(int startPort)
        {
            // A port in use makes Start throw SocketException and the loop tries the next one. The
            // listener is stopped before the port is returned, so the caller can bind it.
            for (int port = startPort; port < IPEndPoint.MaxPort; port++)
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    listener.Stop();
                }
            }
            throw new InvalidOperationException("No free port from " + startPort);
        }

        public AsyncServerStreamingCall<JobMessage> Subscribe(ActionMessage request, Metadata headers = null, DateTime? deadline = null, CancellationToken cancellationToken = default)
        {
            // Linked so that either the caller's token or the deadline cancels the post. Disposing
            // the returned call disposes this source.
            var cancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (deadline.HasValue)
                cancel.CancelAfter(deadline.Value.ToUniversalTime() - DateTime.UtcNow);
            // The post starts here, before any read of the stream; without an EnqueueJob the body
            // is empty.
            Task<string> reply = PostWhenReady(request.EnqueueJob?.Job ?? "", cancel.Token);
            var stream = new ReplyStream(reply);
            return new AsyncServerStreamingCall<JobMessage>(stream, Task.FromResult(new Metadata()),
                () => stream.Status, () => new Metadata(), cancel.Dispose);
        }

        public EmptyMessage UpdateTimeout(TimeoutMessage request)
        {
            Post("timeout", request.Timeout ?? "", CancellationToken.None).GetAwaiter().GetResult();
            return new EmptyMessage();
        }

        public EmptyMessage Terminate(EmptyMessage request)
        {
            Post("terminate", "", CancellationToken.None).GetAwaiter().GetResult();
            return new EmptyMessage();
        }

        /// <summary>How long a subscription waits for the service to take calls.</summary>
        public static TimeSpan ReadyTimeout { get; set; } = TimeSpan.FromMinutes(1);

        private async Task<string> PostWhenReady(string body, CancellationToken cancel)
        {
            // The end is fixed once, from ReadyTimeout at the start. With the default of one
            // minute, there are at most 240 pauses of 250 ms between attempts.
            DateTime end = DateTime.UtcNow + ReadyTimeout;
            while (true)
            {
                try
                {
                    return await Post("", body, cancel).ConfigureAwait(false);
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Unavailable && DateTime.UtcNow < end)
                {
                    // Once the time is up the filter no longer matches, and the Unavailable
                    // exception reaches whoever reads the stream.
                    await Task.Delay(250, cancel).ConfigureAwait(false);
                }
            }
        }

        private async Task<string> Post(string path, string body, CancellationToken cancel)
        {
            HttpResponseMessage response;
            try
            {
                response = await s_http.PostAsync(new Uri(m_address, path), new StringContent(body, Encoding.UTF8, "application/json"), cancel).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                throw new RpcException(new Status(StatusCode.Unavailable, ex.Message));
            }
            catch (OperationCanceledException)
            {
                throw new RpcException(new Status(StatusCode.DeadlineExceeded, "Deadline exceeded"));
            }
            // The body is read before the status check so that an error reply's text becomes the
            // RpcException detail.
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new RpcException(new Status(StatusCode.InvalidArgument, text));
            return text;
        }

        /// <summary>The reply stream: the one completed job the service answers with.</summary>
        private sealed class ReplyStream : IAsyncStreamReader<JobMessage>
        {
            private readonly Task<string> m_reply;
            private bool m_read;

            public ReplyStream(Task<string> reply) { m_reply = reply; }

            public Status Status { get; private set; } = Status.DefaultSuccess;

            public JobMessage Current { get; private set; }

            public async Task<bool> MoveNext(CancellationToken cancellationToken)
            {
                // Any later call returns false, because the service answers with one job.
                if (m_read)
                    return false;
                m_read = true;
                try
                {
                    Current = new JobMessage { JobData = await m_reply.ConfigureAwait(false) };
                }
                catch (RpcException ex)
                {
                    // Stored so that the call's status getter reports the failure after the
                    // rethrow.
                    Status = ex.Status;
                    throw;
                }
                return true;
            }
        }
    }
}
