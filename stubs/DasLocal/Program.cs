// Stands in for the engine's local Design Automation server (Das.Local.exe in the engine's "Design Automation\Bin"
// folder), which AcDasLocalLauncher starts and the block index pipeline posts work items to over a web socket.
// Not the engine: it takes the command line the launcher writes, listens on the --urls port, runs each posted
// BlockExport / BlockEncode work item on the files it names (a drawing is read as opaque bytes: its checksum and
// its model space are all the export gives), answers with Status messages and a report file, and exits once no
// connection has been open for --IdleTimeout.
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DasLocal
{
    internal static class Program
    {
        private static string apiKey;
        private static SemaphoreSlim jobs;
        private static int openConnections;
        private static DateTime lastActivity = DateTime.Now;

        private static int Main(string[] args)
        {
            // Started by the launcher under Mono, the server's path keeps the Windows separators of
            // "Design Automation\Bin", so the runtime looks for the libraries in the engine folder: they are loaded
            // from the folder the server is really in.
            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var library = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(library) ? Assembly.LoadFrom(library) : null;
            };

            var options = ParseArguments(args);
            apiKey = options["ApiKey"];
            var idleTimeout = TimeSpan.Parse(options["IdleTimeout"]);
            jobs = new SemaphoreSlim(int.Parse(options["MaxParallelism"]));
            var url = new Uri(options["urls"]);
            foreach (var address in Dns.GetHostAddresses(url.Host))
            {
                var listener = new TcpListener(address, url.Port);
                listener.Start();
                AcceptConnections(listener);
            }
            Console.WriteLine($"Das.Local listening on {url}");

            while (Volatile.Read(ref openConnections) > 0 || DateTime.Now - lastActivity < idleTimeout)
                Thread.Sleep(100);
            return 0;
        }

        // --Name=value or --Name value; the first argument (the server's dll) is skipped.
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 1; i < args.Length; ++i)
            {
                var name = args[i].TrimStart('-');
                var equals = name.IndexOf('=');
                if (equals >= 0)
                    options[name.Substring(0, equals)] = name.Substring(equals + 1).Trim('"');
                else if (i + 1 < args.Length)
                    options[name] = args[++i];
            }
            return options;
        }

        private static async void AcceptConnections(TcpListener listener)
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        private static async Task Serve(TcpClient client)
        {
            Interlocked.Increment(ref openConnections);
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    if (!await Handshake(stream))
                        return;
                    using (var socket = WebSocketProtocol.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30)))
                    {
                        string message;
                        while ((message = await ReceiveText(socket)) != null)
                            await RunWorkItem(socket, message);
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection ended: " + e.Message);
            }
            finally
            {
                lastActivity = DateTime.Now;
                Interlocked.Decrement(ref openConnections);
            }
        }

        private static async Task<bool> Handshake(NetworkStream stream)
        {
            var request = new StringBuilder();
            var one = new byte[1];
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one, 0, 1) == 0)
                    return false;
                request.Append((char)one[0]);
            }
            var key = Regex.Match(request.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string response;
            if (key.Length == 0)
            {
                response = "HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\n\r\n";
            }
            else
            {
                using (var sha1 = SHA1.Create())
                {
                    var accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    response = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n";
                }
            }
            var bytes = Encoding.ASCII.GetBytes(response);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            return key.Length > 0;
        }

        // The next whole text message, or null once the client closes.
        private static async Task<string> ReceiveText(WebSocket socket)
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                    return null;
                message.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            return Encoding.UTF8.GetString(message.ToArray());
        }

        private static Task Send(WebSocket socket, string conversationId, string status, string jobId, string reportUrl)
        {
            var text = JsonConvert.SerializeObject(new { conversationId, action = "Status", data = new { status, reportUrl, id = jobId } });
            return socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        private static async Task RunWorkItem(WebSocket socket, string message)
        {
            var request = JObject.Parse(message);
            var conversationId = (string)request["conversationId"];
            var data = request["data"];
            var jobId = Guid.NewGuid().ToString("N");
            await Send(socket, conversationId, "pending", jobId, null);

            var report = new StringBuilder();
            string status;
            await jobs.WaitAsync();
            try
            {
                if ((string)data["apiKey"] != apiKey)
                {
                    status = "failedAuthentication";
                    report.AppendLine("the work item's key is not this server's");
                }
                else
                {
                    var activity = (string)data["activityId"];
                    if (activity == "BlockExport")
                        Export(data["arguments"], report);
                    else if (activity == "BlockEncode")
                        Encode(data["arguments"], report);
                    else
                        throw new InvalidOperationException("unknown activity " + activity);
                    status = "success";
                }
            }
            catch (Exception e)
            {
                status = "failedInstructions";
                report.AppendLine(e.Message);
            }
            finally
            {
                jobs.Release();
            }

            var reportFile = Path.Combine(Path.GetTempPath(), "das.local", "report_" + jobId + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(reportFile));
            File.WriteAllText(reportFile, report.ToString());
            await Send(socket, conversationId, status, jobId, reportFile);
        }

        // result.json: the drawing's checksum and its model space as the header's one representation.
        private static void Export(JToken arguments, StringBuilder report)
        {
            var drawing = (string)arguments["drawing"];
            var outputFolder = (string)arguments["outputFolder"];
            var bytes = File.ReadAllBytes(drawing);
            string checksum;
            using (var sha1 = SHA1.Create())
                checksum = BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();

            Directory.CreateDirectory(outputFolder);
            var svg = Path.GetFileNameWithoutExtension(drawing) + ".svg";
            File.WriteAllText(Path.Combine(outputFolder, svg), "<svg xmlns=\"http://www.w3.org/2000/svg\"/>");
            var result = new JObject
            {
                ["Header"] = new JObject
                {
                    ["Checksum"] = checksum,
                    ["handle"] = checksum.Substring(0, 8).ToUpperInvariant(),
                    ["tags"] = new JArray(),
                    ["represents"] = new JObject { ["*Model_Space"] = new JObject { ["code"] = "ModelSpace", ["params"] = new JArray(), ["svg"] = svg } }
                },
                ["Blocks"] = new JObject()
            };
            File.WriteAllText(Path.Combine(outputFolder, "result.json"), result.ToString());
            report.AppendLine($"exported {drawing} ({bytes.Length} bytes, {((bool)arguments["useCRX"] ? "crx" : "script")} exporter) to {outputFolder}");
        }

        // encode.cbor in each drawing's metadata folder: its representations as CBOR.
        private static void Encode(JToken arguments, StringBuilder report)
        {
            foreach (var drawing in arguments["drawings"])
            {
                var outputFolder = (string)drawing["outputFolder"];
                if (!Directory.Exists(outputFolder))
                    throw new DirectoryNotFoundException(outputFolder);
                var representations = drawing["representations"];
                using (var file = File.Create(Path.Combine(outputFolder, "encode.cbor")))
                    WriteCbor(file, representations);
                report.AppendLine($"encoded {representations.Count()} representations of {drawing["drawing"]}");
            }
        }

        private static void WriteCbor(Stream stream, JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var properties = ((JObject)token).Properties().ToList();
                    WriteCborHead(stream, 5, properties.Count);
                    foreach (var property in properties)
                    {
                        WriteCbor(stream, property.Name);
                        WriteCbor(stream, property.Value);
                    }
                    break;
                case JTokenType.Array:
                    WriteCborHead(stream, 4, token.Count());
                    foreach (var item in token)
                        WriteCbor(stream, item);
                    break;
                case JTokenType.Null:
                    stream.WriteByte(0xf6);
                    break;
                case JTokenType.Boolean:
                    stream.WriteByte((bool)token ? (byte)0xf5 : (byte)0xf4);
                    break;
                default:
                    var text = Encoding.UTF8.GetBytes(token.ToString());
                    WriteCborHead(stream, 3, text.Length);
                    stream.Write(text, 0, text.Length);
                    break;
            }
        }

        private static void WriteCborHead(Stream stream, int majorType, int length)
        {
            var major = (byte)(majorType << 5);
            if (length < 24)
            {
                stream.WriteByte((byte)(major | length));
                return;
            }
            var size = length < 0x100 ? 1 : length < 0x10000 ? 2 : 4;
            stream.WriteByte((byte)(major | (size == 1 ? 24 : size == 2 ? 25 : 26)));
            for (var shift = (size - 1) * 8; shift >= 0; shift -= 8)
                stream.WriteByte((byte)(length >> shift));
        }
    }
}
