/*
 * Runs isometric drawing jobs through a separate PnPIsoCommonGRPC process, reached over gRPC on
 * localhost. Start reuses the tracked process while it is still running and kills other instances;
 * otherwise it launches a new one. RecieveResponse then subscribes with the job JSON and passes
 * each streamed result to OnJobComplete, which sums up every job item and reports it to the GUI
 * through Commands. The process, port and client are static fields shared by all calls.
 * CloseIsoServiceProcess clears the process and client so that the next Start launches a new
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Common.gRPC;
using Autodesk.ProcessPower.Iso.Common.gRPC.IsoService;
using Grpc.Core;
using Grpc.Net.Client;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public static class PnPIsoService
    {
        private static Process _gRpcServiceProcess;
        private static int _port;
        /// <summary>
        /// Held only while checking and starting the process; _client is set and cleared outside
        /// it.
        /// </summary>
        private static object _locker;

        private static IsoServiceClient _client;

        /// <summary>
        /// Runs once, on first use of the class, so the system variable handler is added only one
        /// time.
        /// </summary>
        static PnPIsoService()
        {
            _locker = new object();
            Application.SystemVariableChanged += AcadApp_SystemVariableChanged;
        }

        private static void AcadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // The name check ignores case. With no client yet, a new value reaches the service
            // only through the /timeout argument at the next launch.
            if(string.Compare(e.Name, "PlantIsoTimeout", StringComparison.OrdinalIgnoreCase)==0 && _client!=null)
            {
                var timeOutStr = Application.GetSystemVariable("PlantIsoTimeout");
                _client.UpdateTimeout(new TimeoutMessage { Timeout = timeOutStr.ToString() });
            }
        }



        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions. An Unavailable
        /// failure is swallowed because RecieveResponse has already closed the service. Any other
        /// failure closes the process and ends the job as one with errors.
        /// </summary>
        public static async void Start(string jobdata)
        {
            try
            {
                CheckIsoService();
                await RecieveResponse(jobdata);
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Unavailable)
            {
            }
            catch
            {
                CloseIsoServiceProcess();
                Commands.arx_results2GUI(0, false, true, false);
            }
        }

        private static void CheckIsoService()
        {
            lock (_locker)
            {
                CleanExistingServices();
                StartIsoService();
            }
        }

        private static void CleanExistingServices()
        {
            try
            {
                // GetProcessById throws when the tracked process has exited. That lands in the
                // outer catch, which clears the field so that a new process is started.
                var serviceAlive = _gRpcServiceProcess != null && Process.GetProcessById(_gRpcServiceProcess.Id) != null;
                //Clean all hanging Processes
                var clients = Process.GetProcessesByName("PnPIsoCommonGRPC");
                foreach (var client in clients)
                {
                    try
                    {
                        // Other instances are killed only while the tracked process is alive, and
                        // a failure to kill one is ignored.
                        if (serviceAlive && client.Id != _gRpcServiceProcess.Id) 
                        {
                            client.Kill();
                        }
                    }
                    catch
                    {
                    }
                }
                if (!serviceAlive)
                {
                    _gRpcServiceProcess = null;
                }
            }
            catch (Exception)
            {
                _gRpcServiceProcess = null;
            }
        }

        private static void StartIsoService()
        {
            // A process that survived CleanExistingServices is reused with the port chosen at its
            // launch.
            if (_gRpcServiceProcess != null) return;
            HandlerProxy();
            var portStr = Application.GetSystemVariable("PLANTISOPORT");
            if (portStr != null)
            {
                // A negative PLANTISOPORT asks IsoServiceClient.GetAvaibalePort for a port,
                // passing 7100. A null value keeps the previous _port.
                _port = Convert.ToInt32(portStr);
                if (_port < 0)
                    _port = IsoServiceClient.GetAvaibalePort(7100);
            }
            var timeOutStr = Application.GetSystemVariable("PLANTISOTIMEOUT");

            var language = RegUtils.ProductUILanguage;
            var regroot = RegUtils.GetMachineProductRegRoot();
            _gRpcServiceProcess = new Process();
            _gRpcServiceProcess.StartInfo.FileName = RegUtils.GetAcadVerticalPath("PnPIsoCommonGRPC.exe");
            // With port 7100 this gives "/port:7100 /language:… /regroot:… /timeout:…".
            _gRpcServiceProcess.StartInfo.Arguments = $"/port:{_port} /language:{language} /regroot:{regroot} /timeout:{timeOutStr}";
            _gRpcServiceProcess.StartInfo.UseShellExecute = false;
            _gRpcServiceProcess.StartInfo.CreateNoWindow = true;
            _gRpcServiceProcess.StartInfo.RedirectStandardOutput = true;
            _gRpcServiceProcess.StartInfo.RedirectStandardInput = true;
            _gRpcServiceProcess.Start();
        }

        private static async Task RecieveResponse(string jobdata)
        {
            // Empty job data returns without subscribing, so Start finishes without sending any
            // result to the GUI.
            if (string.IsNullOrEmpty(jobdata)) return;
            var data = JsonSerializer.Deserialize<Job>(jobdata);
            // Each call creates a new client that replaces the previous one and targets the port
            // chosen when the process was launched.
            _client = new IsoServiceClient(GrpcChannel.ForAddress($"http://localhost:{_port}"));
            // For cloud projects, the progress form is set up with each item's input file and id
            // before the job is sent.
            if (ISOUIUtils.IsCloudProject())
            {
                var inputFiles = data.Items.Select(c => c.InputFilePath).ToList();
                var jobIds =data.Items.Select(c=>c.Id).ToList();
                Commands.arx_initIsoProcessForm(inputFiles, jobIds);
                _client.CurrentJobId = data.Id;
            }
            try
            {
                // A server-streaming call: the job JSON is enqueued, and results arrive until the
                // stream ends or the 24-hour deadline passes.
                using (var call = _client.Subscribe(new ActionMessage {EnqueueJob =new EnqueueJobRequest {Job = jobdata }}, 
                    deadline: DateTime.UtcNow.AddHours(24)))
                {
                    while (await call.ResponseStream.MoveNextAsync())
                    {
                        var response = call.ResponseStream.Current;
                        if (response != null)  OnJobComplete(response.JobData, data.Id);
                    }
                }
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Unavailable)
            {
                // Unavailable is not rethrown: the service is closed and Start sees a normal
                // return.
                CloseIsoServiceProcess();
            } 
            catch
            {
                CloseIsoServiceProcess();
                // Any other failure closes the service and is passed on to Start.
                throw;
            }
        }

        private static void HandlerProxy()
        {
            // A non-null proxy for localhost is replaced by one with the same address that
            // bypasses local hosts, so local requests made through HttpClient's default proxy go
            // direct.
            var currentProxy = HttpClient.DefaultProxy.GetProxy(new Uri("http://localhost"));
            if (currentProxy != null)
            {
                HttpClient.DefaultProxy = new WebProxy()
                {
                    Address = currentProxy,
                    BypassProxyOnLocal = true,
                };
            }
        }

        private static void OnJobComplete(string jobdata, string jobId)
        {
            var jobResultList = new List<string>();

            var job = JsonSerializer.Deserialize<Job>(jobdata);

            // Results for another job are ignored unless jobId is empty.
            if (string.IsNullOrEmpty(jobId) || job.Id == jobId)
            {
                // A job with no items is reported as having errors and sends no per-item list.
                var hasErrorOrMissing = job.Items == null;
                var hasWarnings = false;
                var isUserCanceled = false;

                if (!hasErrorOrMissing)
                {
                    //统计各个文件的生成结果
                    foreach (var jobItem in job.Items)
                    {
                        // Only .dwg outputs count, and the extension match ignores case.
                        var generatedFiles = jobItem.GeneratedFiles.Where(c =>
                            string.Compare(Path.GetExtension(c), ".dwg", StringComparison.OrdinalIgnoreCase) == 0);
                        var isMissing = generatedFiles == null || !generatedFiles.Any();
                        var isCanceled = jobItem.IsCanceled;
                        var hasErrorOrWarning = !isMissing && jobItem.ErrorsEncountered;
                        jobResultList.Add("###");
                        // Precedence is canceled, then missing drawing, then errors, then success.
                        // Example: input Line1.pcf producing Line1.dwg and Line1.log without
                        // errors adds "###", the ISOJob_Succ text, "Line1" and "Line1.dwg".
                        var strResult = ISOUIUtils.GetResourceString(isCanceled ? "ISOJob_Cancel" :
                            isMissing ? "ISOJob_Err" : hasErrorOrWarning ? "ISOJob_Warn" : "ISOJob_Succ");
                        jobResultList.Add(strResult);
                        jobResultList.Add(Path.GetFileNameWithoutExtension(jobItem.InputFilePath));
                        if (!isMissing) jobResultList.AddRange(generatedFiles);

                        hasErrorOrMissing |= isMissing;
                        hasWarnings |= hasErrorOrWarning;
                        isUserCanceled |= isCanceled;
                    }

                    if (jobResultList.Count > 0)
                    {
                        // Falls back to "Iso.log" when the job names no log file.
                        var jobLog = job.LogFilePath ?? "Iso.log";
                        Commands.arx_resultsList2GUI(jobResultList, jobLog);
                    }
                    IsoUserSettings.A360IsoDrawingFolderUrn = job.Overrides.A360DrawingFolderUrn;
                }
                //ISO单线图多任务完成后
                Commands.arx_results2GUI(0, isUserCanceled, hasErrorOrMissing, hasWarnings);
            }
        }

        public static void CloseIsoServiceProcess()
        {
            if (_gRpcServiceProcess != null)
            {
                // With a client, the service is asked to terminate over gRPC; otherwise the
                // process is killed by id. Errors are ignored and both fields are cleared in every
                // case.
                try
                {
                    if (_client != null)
                    {
                        _client.Terminate(new EmptyMessage());
                    }
                    else
                        Process.GetProcessById(_gRpcServiceProcess.Id).Kill();
                }
                catch
                {

                }
                finally
                {
                    _gRpcServiceProcess = null;
                    _client = null;
                }

            }
        }
    }
}
