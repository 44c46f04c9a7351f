// Stands in for the cloud services the client parts call: a loopback HTTP server on 127.0.0.1 at a port the caller picks.
// Each service adds its routes to the table (Map); what a route is sent is kept in memory and answered from.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CloudServer
{
    public sealed class CloudRequest
    {
        public string Method { get; set; }

        // The server's own address, for URLs handed back.
        public Uri BaseAddress { get; set; }

        // The {name} segments of the route, unescaped.
        public IDictionary<string, string> Route { get; } = new Dictionary<string, string>();

        public NameValueCollection Query { get; set; }

        public NameValueCollection Headers { get; set; }

        public byte[] Body { get; set; }

        // The user the request's access token names (the sign-in stand-in's token is the user's name); null without one.
        public string User
        {
            get
            {
                var token = (Headers?["Authorization"] ?? string.Empty).Split(' ').Last();
                return string.IsNullOrEmpty(token) || token == "Bearer" ? null : token;
            }
        }

        public T Json<T>() => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Body ?? new byte[0]));
    }

    public sealed class CloudResponse
    {
        public int Status { get; set; } = 200;

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public byte[] Body { get; set; }

        public static CloudResponse Json(int status, object body) => new CloudResponse
        {
            Status = status,
            Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })),
            Headers = { ["Content-Type"] = "application/json; charset=utf-8" },
        };

        // Failures carry their reason as {"reason": "..."}.
        public static CloudResponse Error(int status, string reason) => Json(status, new { reason });
    }

    public sealed class CloudServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<(string Method, string[] Template, Func<CloudRequest, CloudResponse> Handler)> _routes =
            new List<(string, string[], Func<CloudRequest, CloudResponse>)>();
        private Task _loop;

        public CloudServer(int port)
        {
            BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(BaseAddress.ToString());
            Storage = new StorageService(this);
            SignedS3 = new SignedS3Service(this);
            P360 = new P360Service(this);
            PlantProjects = new PlantProjectsService(this);
            DataManagement = new DataManagementService(this);
            Notification = new NotificationService(this);
            Misc = new MiscService(this);
            Realtime = new RealtimeService(this);
            Isometric = new IsometricService(this);
        }

        public Uri BaseAddress { get; }

        // The object storage service (buckets and objects).
        public StorageService Storage { get; }

        // The storage service's signed direct uploads and downloads.
        public SignedS3Service SignedS3 { get; }

        // The plant project-collaboration service (project API and OData API).
        public P360Service P360 { get; }

        // The plant projects service (plant projects, host project folders and files).
        public PlantProjectsService PlantProjects { get; }

        // The document management API's hubs, projects and top folders.
        public DataManagementService DataManagement { get; }

        // The plant notification service (jobs).
        public NotificationService Notification { get; }

        // The account listing and GDPR callbacks.
        public MiscService Misc { get; }

        // The realtime messaging channels (PubNub) and the cloud isometric service.
        public RealtimeService Realtime { get; }

        public IsometricService Isometric { get; }

        // Adds a route: template segments in braces ("/oss/v2/buckets/{bucketKey}") match any one segment.
        public void Map(string method, string template, Func<CloudRequest, CloudResponse> handler)
        {
            lock (_routes)
            {
                _routes.Add((method, template.Trim('/').Split('/'), handler));
            }
        }

        public CloudServer Start()
        {
            _listener.Start();
            _loop = Task.Run(ListenAsync);
            return this;
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }

                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            CloudResponse response;
            try
            {
                response = Dispatch(context.Request);
            }
            catch (JsonException ex)
            {
                response = CloudResponse.Error(400, "Malformed JSON body: " + ex.Message);
            }
            catch (Exception ex)
            {
                response = CloudResponse.Error(500, ex.Message);
            }

            try
            {
                var output = context.Response;
                output.StatusCode = response.Status;
                foreach (var header in response.Headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) output.ContentType = header.Value;
                    else output.AddHeader(header.Key, header.Value);
                }

                var body = context.Request.HttpMethod == "HEAD" ? null : response.Body;
                output.ContentLength64 = body?.Length ?? (context.Request.HttpMethod == "HEAD" && response.Body != null ? response.Body.Length : 0);
                if (body != null && body.Length > 0) output.OutputStream.Write(body, 0, body.Length);
                output.Close();
            }
            catch (Exception)
            {
                // The caller went away; nothing to answer.
            }
        }

        private CloudResponse Dispatch(HttpListenerRequest request)
        {
            var rawPath = request.RawUrl.Split('?')[0];
            var segments = rawPath.Trim('/').Split('/');
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            List<(string Method, string[] Template, Func<CloudRequest, CloudResponse> Handler)> routes;
            lock (_routes) routes = _routes.ToList();
            var pathMatched = false;
            foreach (var route in routes)
            {
                if (route.Template.Length != segments.Length) continue;
                var cloudRequest = new CloudRequest
                {
                    Method = request.HttpMethod,
                    BaseAddress = BaseAddress,
                    Query = request.QueryString,
                    Headers = request.Headers,
                    Body = body,
                };
                var matched = true;
                for (var i = 0; i < segments.Length && matched; i++)
                {
                    var part = route.Template[i];
                    if (part.StartsWith("{") && part.EndsWith("}")) cloudRequest.Route[part.Substring(1, part.Length - 2)] = Uri.UnescapeDataString(segments[i]);
                    else matched = string.Equals(part, segments[i], StringComparison.OrdinalIgnoreCase);
                }

                if (!matched) continue;
                pathMatched = true;
                // A HEAD is answered by the GET route, without its body.
                if (route.Method == request.HttpMethod || (request.HttpMethod == "HEAD" && route.Method == "GET"))
                {
                    return route.Handler(cloudRequest);
                }
            }

            return pathMatched ? CloudResponse.Error(405, "Method not allowed") : CloudResponse.Error(404, "No such route: " + rawPath);
        }
    }

    public static class Program
    {
        // CloudServer.exe [port]: serves until standard input ends (or Enter is pressed).
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5050;
            using (var server = new CloudServer(port).Start())
            {
                Console.WriteLine("Cloud stand-in listening on " + server.BaseAddress);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
