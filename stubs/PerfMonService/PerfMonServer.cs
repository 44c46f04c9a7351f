// Stands in for the two web services PerfMonAgent reports to, on one loopback HTTP listener:
// the intake site (logger settings at /Xperf/Args, the report form at /Report/Create, the terms
// at /Home/Terms) and the error-report service (/api/v1/cpr: create a report, get an upload URL
// per part, take the parts, complete or delete the report). What it is sent is kept in the data folder it is given
// (PerfMonService.json, written after each change and at stop, read back at start); without one, in memory only.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace PerfMonService
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PerfMonServer
    {
        public const long PartSize = 5 * 1024 * 1024;
        public const long MaxFileSize = 50 * 1024 * 1024;

        public class Report
        {
            public JObject Request;
            public SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>();
            public bool Completed;
        }

        readonly HttpListener listener = new HttpListener();
        readonly string prefix;
        [JsonProperty] int lastReportId;

        /// <summary>The logger settings the intake site hands out, as JSON; PUT /Xperf/Args replaces them.</summary>
        [JsonProperty] public string XperfArgs { get; set; }
        [JsonProperty] public Dictionary<string, Report> Reports { get; } = new Dictionary<string, Report>();

        /// <summary>The folder the state is kept in (null: in memory only).</summary>
        public string DataFolder { get; }

        public PerfMonServer(int port, string dataFolder = null)
        {
            prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            if (dataFolder == null) return;
            DataFolder = Directory.CreateDirectory(dataFolder).FullName;
            if (File.Exists(StateFile)) JsonConvert.PopulateObject(File.ReadAllText(StateFile), this);
        }

        string StateFile => Path.Combine(DataFolder, "PerfMonService.json");

        void Save()
        {
            if (DataFolder != null) File.WriteAllText(StateFile, JsonConvert.SerializeObject(this));
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    try { Answer(context); }
                    catch (Exception e) { Send(context, 500, "text/plain", e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
            lock (Reports) Save();
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string text = Encoding.UTF8.GetString(body);

            lock (Reports)
            {
                switch (request.HttpMethod + " " + (path[0] == "upload" || path[0] == "payload" ? path[0] : string.Join("/", path.Take(2))))
                {
                    case "GET Xperf/Args":
                        if (XperfArgs == null) Send(context, 404, "text/plain", "no logger settings");
                        else Send(context, 200, "application/json", XperfArgs);
                        return;
                    case "PUT Xperf/Args":
                        XperfArgs = text;
                        Send(context, 200, "text/plain", "");
                        return;
                    case "GET Report/Create":
                        Send(context, 200, "text/html", FormPage);
                        return;
                    case "GET Home/Terms":
                        Send(context, 200, "text/html", "<html><body><p>Performance data you send is used to improve the product.</p></body></html>");
                        return;
                    case "PUT upload":
                        UploadPart(context, path, body);
                        return;
                    case "GET payload":
                        Report done;
                        if (path.Length < 2 || !Reports.TryGetValue(path[1], out done) || !done.Completed) Send(context, 404, "text/plain", "no such report");
                        else SendBytes(context, 200, "application/zip", done.Parts.Values.SelectMany(part => part).ToArray());
                        return;
                }
                if (path.Length >= 3 && path[0] == "api" && path[1] == "v1" && path[2] == "cpr")
                {
                    if (string.IsNullOrEmpty(request.Headers["Authorization"]) || request.Headers["Authorization"].Trim() == "Bearer")
                    {
                        Send(context, 401, "text/plain", "no token");
                        return;
                    }
                    AnswerReport(context, request.HttpMethod, path.Skip(3).ToArray(), text);
                    return;
                }
            }
            Send(context, 404, "text/plain", "not found");
        }

        void AnswerReport(HttpListenerContext context, string method, string[] rest, string text)
        {
            Report report = null;
            if (rest.Length > 0 && !Reports.TryGetValue(rest[0], out report))
            {
                Send(context, 404, "text/plain", "no such report");
                return;
            }
            if (method == "POST" && rest.Length == 0)
            {
                string id = (++lastReportId).ToString();
                Reports[id] = new Report { Request = JObject.Parse(text) };
                SendJson(context, new { data = new { cpr_id = id, max_file_size_limit_bytes = MaxFileSize, min_part_file_size_limit_bytes = PartSize, max_part_number_limit_count = MaxFileSize / PartSize, reference = "report " + id } });
            }
            else if (method == "PUT" && rest.Length == 3 && rest[1] == "parts")
            {
                long size = (long)JObject.Parse(text)["part_size"];
                if (size <= 0 || size > PartSize)
                {
                    Send(context, 400, "text/plain", "bad part size");
                    return;
                }
                SendJson(context, new { data = new { presigned_url = prefix + "upload/" + rest[0] + "/" + rest[2] + "/" + size, expire_after_seconds = 3600 } });
            }
            else if (method == "PUT" && rest.Length == 2 && rest[1] == "complete")
            {
                var parts = (JArray)JObject.Parse(text)["parts"];
                bool allMatch = parts.Count == report.Parts.Count && parts.All(part =>
                {
                    byte[] data;
                    return report.Parts.TryGetValue((int)part["part_number"], out data) && (string)part["etag"] == Etag(data);
                });
                if (!allMatch)
                {
                    Send(context, 400, "text/plain", "parts do not match");
                    return;
                }
                report.Completed = true;
                Send(context, 200, "application/json", "{}");
            }
            else if (method == "DELETE" && rest.Length == 1)
            {
                Reports.Remove(rest[0]);
                Send(context, 200, "application/json", "{}");
            }
            else if (method == "GET" && rest.Length == 1)
            {
                SendJson(context, new { data = new { payload_download_url = report.Completed ? prefix + "payload/" + rest[0] : null } });
            }
            else
            {
                Send(context, 404, "text/plain", "not found");
            }
        }

        // upload/<report>/<part>/<size>: the size is the one the URL was handed out for.
        void UploadPart(HttpListenerContext context, string[] path, byte[] body)
        {
            Report report;
            if (path.Length != 4 || !Reports.TryGetValue(path[1], out report) || body.Length != long.Parse(path[3]))
            {
                Send(context, 400, "text/plain", "bad upload");
                return;
            }
            report.Parts[int.Parse(path[2])] = body;
            context.Response.AddHeader("ETag", JsonConvert.ToString(Etag(body)));
            Send(context, 200, "text/plain", "");
        }

        static string Etag(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        void SendJson(HttpListenerContext context, object value)
        {
            Send(context, 200, "application/json", JsonConvert.SerializeObject(value));
        }

        void Send(HttpListenerContext context, int status, string contentType, string text)
        {
            SendBytes(context, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        // What a request changed is kept before it is answered.
        void SendBytes(HttpListenerContext context, int status, string contentType, byte[] data)
        {
            if (context.Request.HttpMethod != "GET") lock (Reports) Save();
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + status);
            context.Response.KeepAlive = false;
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        // The fields BrowserForm.ReadFormData reads; Send and Cancel call the agent's ScriptInterface.
        const string FormPage = @"<html><body>
<h3>Performance feedback</h3>
<p>Title <input id=""Title"" type=""text""></p>
<p><input id=""Reproducible"" type=""checkbox""> I can reproduce it</p>
<p>Description <textarea id=""Description""></textarea></p>
<p><input id=""NatureSlow"" type=""checkbox""> Slow <input id=""NatureLaggy"" type=""checkbox""> Lagging <input id=""NatureJumpy"" type=""checkbox""> Jumpy Other <input id=""NatureOther"" type=""text""></p>
<p><input name=""Frequency"" type=""radio"" value=""0""> First time <input name=""Frequency"" type=""radio"" value=""1""> Occasionally <input name=""Frequency"" type=""radio"" value=""2""> Most of the time <input name=""Frequency"" type=""radio"" value=""3""> Every time</p>
<p><input name=""Regression"" type=""radio"" value=""0""> Don't know <input name=""Regression"" type=""radio"" value=""1""> New <input name=""Regression"" type=""radio"" value=""2""> Better since <input id=""ReleaseBetter"" type=""text""> <input name=""Regression"" type=""radio"" value=""3""> Worse since <input id=""ReleaseWorse"" type=""text""> <input name=""Regression"" type=""radio"" value=""4""> Never used a previous release</p>
<p><input id=""AffectUnusable"" type=""checkbox""> Unusable <input id=""AffectSpeed"" type=""checkbox""> Speed <input id=""AffectFeature"" type=""checkbox""> Feature <input id=""AffectFeel"" type=""checkbox""> Feel</p>
<p>Workaround <input id=""Workaround"" type=""text""></p>
<p>Drawing <input id=""DrawingDescription"" type=""text""></p>
<p>Contributing factors <input id=""ContributingFactors"" type=""text""></p>
<p><a href=""#"" onclick=""window.external.ShowTermsPopup()"">Terms</a></p>
<button onclick=""window.external.UrsaPlusClient('');window.external.Close()"">Send</button>
<button onclick=""window.external.Cancel()"">Cancel</button>
</body></html>";
    }
}
