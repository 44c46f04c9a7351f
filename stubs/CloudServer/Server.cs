// Stands in for the cloud services the client parts call: a loopback HTTP server on 127.0.0.1 at a port the caller picks.
// Each service adds its routes to the table (Map); what a route is sent is kept and answered from: in the data folder the
// server is given, read back when it starts again there (without one, in memory only).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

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
        private readonly List<KeptService> _kept = new List<KeptService>();
        private readonly ConditionalWeakTable<byte[], string> _byteNames = new ConditionalWeakTable<byte[], string>();
        private bool _stopped;
        private Task _loop;

        public CloudServer(int port, string dataFolder = null)
        {
            BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            DataFolder = dataFolder == null ? null : Directory.CreateDirectory(Path.Combine(dataFolder, "objects")).Parent.FullName;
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
            // A server on a data folder has its realtime key, made at its first start and kept with its state.
            if (DataFolder != null) Notification.SubscribeKey = Notification.SubscribeKey ?? "sub-" + Guid.NewGuid().ToString("N");
        }

        public Uri BaseAddress { get; }

        // The folder the services keep their state in (null: in memory only).
        public string DataFolder { get; }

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

        // A route that needs an access token: 401 without one.
        public void MapWithToken(string method, string template, Func<CloudRequest, CloudResponse> handler) =>
            Map(method, template, request => request.User == null ? CloudResponse.Error(401, "No access token") : handler(request));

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
            Save();
            lock (_kept) _stopped = true;
        }

        // A service's state is its own fields (not the server or its locks): read back from <DataFolder>/<name>.json now,
        // written by Save under the service's locks.
        internal void Keep(string name, object service, params object[] locks)
        {
            var kept = new KeptService { Name = name, Service = service, Locks = locks };
            _kept.Add(kept);
            var file = DataFolder == null ? null : Path.Combine(DataFolder, name + ".json");
            if (file == null || !File.Exists(file)) return;
            using (var reader = new JsonTextReader(new StringReader(kept.Saved = File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                JsonSerializer.Create(StateSettings(new HashSet<string>())).Populate(reader, service);
        }

        // Writes each service's state that changed (after each request and at the end). Byte arrays go into files under
        // objects/ named by their SHA-1; a file no state names any more is deleted.
        internal void Save()
        {
            if (DataFolder == null) return;
            lock (_kept)
            {
                if (_stopped) return;
                var names = new HashSet<string>();
                var settings = StateSettings(names);
                foreach (var kept in _kept)
                {
                    string json;
                    foreach (var gate in kept.Locks) Monitor.Enter(gate);
                    try
                    {
                        json = JsonConvert.SerializeObject(kept.Service, settings);
                    }
                    finally
                    {
                        foreach (var gate in kept.Locks) Monitor.Exit(gate);
                    }

                    if (json != kept.Saved) File.WriteAllText(Path.Combine(DataFolder, kept.Name + ".json"), kept.Saved = json);
                }

                foreach (var file in Directory.GetFiles(Path.Combine(DataFolder, "objects")).Where(file => !names.Contains(Path.GetFileName(file)))) File.Delete(file);
            }
        }

        private JsonSerializerSettings StateSettings(HashSet<string> names) => new JsonSerializerSettings
        {
            ContractResolver = new StateResolver(_kept.Select(kept => kept.Service.GetType())),
            Converters = { new KeptBytes(this, names) },
            Formatting = Formatting.Indented,
        };

        private sealed class KeptService
        {
            public string Name, Saved;
            public object Service;
            public object[] Locks;
        }

        // A service's fields as its state. The maps a service makes per entry (files and folders by URN, reserved tags)
        // compare keys ignoring case, as the services make them.
        private sealed class StateResolver : DefaultContractResolver
        {
            private readonly HashSet<Type> _services;

            public StateResolver(IEnumerable<Type> services) => _services = new HashSet<Type>(services);

            protected override JsonContract CreateContract(Type type)
            {
                var contract = base.CreateContract(type);
                if (type == typeof(Dictionary<string, JObject>)) contract.DefaultCreator = () => new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
                if (type == typeof(HashSet<string>)) contract.DefaultCreator = () => new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type type) => !_services.Contains(type) ? base.GetSerializableMembers(type)
                : type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(field => field.FieldType != typeof(CloudServer) && field.FieldType != typeof(object)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!_services.Contains(member.DeclaringType)) return property;
                property.Readable = property.Writable = true;
                property.ValueProvider = new ReflectionValueProvider(member);
                return property;
            }
        }

        // A byte array (an object's content, an upload's part) as the name of the file under objects/ that holds it.
        private sealed class KeptBytes : JsonConverter<byte[]>
        {
            private readonly CloudServer _server;
            private readonly HashSet<string> _names;

            public KeptBytes(CloudServer server, HashSet<string> names)
            {
                _server = server;
                _names = names;
            }

            public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
            {
                var name = _server._byteNames.GetValue(value, StorageService.Sha1);
                var file = Path.Combine(_server.DataFolder, "objects", name);
                if (!File.Exists(file)) File.WriteAllBytes(file, value);
                _names.Add(name);
                writer.WriteValue(name);
            }

            public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var name = (string)reader.Value;
                var value = File.ReadAllBytes(Path.Combine(_server.DataFolder, "objects", name));
                // Every empty file reads as one shared empty array, named once.
                _server._byteNames.GetValue(value, _ => name);
                return value;
            }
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
                Save();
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
        // CloudServer.exe [port] [data folder]: serves until standard input ends (or Enter is pressed), keeping its state in
        // the data folder (default: the folder PLANT_CLOUD_SERVER names, else PlantCloudServer in the user's local data).
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5050;
            var folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("PLANT_CLOUD_SERVER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlantCloudServer");
            using (var server = new CloudServer(port, folder).Start())
            {
                Console.WriteLine("Cloud stand-in listening on " + server.BaseAddress + ", its state in " + server.DataFolder);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
