using System.Linq;
using System.Net;
using System.Text;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.CommonGRPC.model;
using Autodesk.ProcessPower.Iso.CommonGRPC.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Autodesk.ProcessPower.Iso.CommonGRPC
{
    /// <summary>
    /// Starts the iso job service: the queue, its worker and the endpoint clients post jobs to
    /// (settings IsoService:Url and :TimeOut, appsettings.json).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // 030's PnPIsoService starts the service as "/port:<n> /language:.. /regroot:.. /timeout:<ms>";
            // the iso host's language and product root (for items that name none) come from them.
            var options = new ApplicationArgs(args);
            PnPIsoHost.LanguageCode = options.CurrentLanguageCode;
            PnPIsoHost.ProductRegRoot = options.RegRoot;
            args = args.Select(a => a.StartsWith("/port:", StringComparison.OrdinalIgnoreCase) ? "--IsoService:Url=http://localhost:" + a.Substring(6) + "/"
                : a.StartsWith("/timeout:", StringComparison.OrdinalIgnoreCase) && a.Length > 9 ? "--IsoService:TimeOut=" + a.Substring(9)
                : a).Where(a => !a.StartsWith("/", StringComparison.Ordinal)).ToArray();
            var host = Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .ConfigureServices(services =>
                {
                    services.AddSingleton<IJobQueue, JobQueue>();
                    services.AddSingleton<IIsoServiceSubcriberFactory, IsoServiceSubcriberFactory>();
                    services.AddHostedService<ProcessJobHostedService>();
                    services.AddHostedService<JobEndpoint>();
                })
                .Build();
            // The engine waits this long (ms) for each input; nothing else sets it.
            PnPIsoHost.TimeOut = host.Services.GetRequiredService<IConfiguration>().GetValue("IsoService:TimeOut", 1800000);
            host.Run();
        }
    }

    /// <summary>
    /// POST a job (JSON) to the service's URL: it is queued through a subscriber and the reply is
    /// the completed job (JSON) that the subscriber's JobComplete carries.
    /// </summary>
    public class JobEndpoint : BackgroundService
    {
        private readonly IIsoServiceSubcriberFactory _factory;
        private readonly string _url;
        private readonly IHostApplicationLifetime _lifetime;

        public JobEndpoint(IIsoServiceSubcriberFactory factory, IConfiguration configuration, IHostApplicationLifetime lifetime)
        {
            _factory = factory;
            _lifetime = lifetime;
            _url = configuration["IsoService:Url"];
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(_url);
            listener.Start();
            Console.WriteLine("Iso job service listening on " + _url);
            using (stoppingToken.Register(listener.Stop))
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) when (stoppingToken.IsCancellationRequested) { break; }
                    _ = Task.Run(() => Handle(context));
                }
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            // the client's other calls: a new time-out (ms) for each input, and the service's end
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (path == "timeout")
            {
                int timeOut;
                if (int.TryParse(body, out timeOut))
                    PnPIsoHost.TimeOut = timeOut;
                await Reply(context, 200, string.Empty);
                return;
            }
            if (path == "terminate")
            {
                await Reply(context, 200, string.Empty);
                _lifetime.StopApplication();
                return;
            }

            var subscriber = (IsoServiceSubcriber)_factory.GetSubsciber();
            var completed = new TaskCompletionSource<string>();
            subscriber.JobComplete += (s, e) => completed.TrySetResult(e.Job);
            try
            {
                await subscriber.EnqueueJob(body);
                await Reply(context, 200, await completed.Task);
            }
            catch (Exception ex)
            {
                await Reply(context, 400, ex.Message);
            }
        }

        private static async Task Reply(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
