/*
 * Runs queued generation jobs on one background worker thread. EnqueueJob stores each job with the
 * caller's WCF callback channel and signals an AutoResetEvent, and ProcessQueue dequeues and
 * processes one job at a time. A job's items run in parallel, each in a newly started engine
 * process of this same executable. Each engine is reached through an IsoEngineClient over a named
 * pipe, configured with SetConfig, run with ProcessInput and then shut down. Outcomes are sorted
 * into success, warning and failed lists, logs are aggregated and the callback is notified. Init
 * must run before jobs are processed, and Terminate stops the worker between jobs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Proxy;
using Autodesk.ProcessPower.Iso.Runtime.Properties;
using Autodesk.ProcessPower.Iso.Service.Runtime;
using GenerationResult = Autodesk.ProcessPower.Iso.Proxy.GenerationResult;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    /// <summary>
    /// A single instance means every client shares one queue and one worker thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IsoService : HostedService, IIsoService
    {
        /// <summary>
        /// Per-item outcome: Failed when no output files came back, and Warnings when files came
        /// back but Status is false.
        /// </summary>
        enum OperationStatus
        {
            Success = 0,
            Warnings,
            Failed
        }

        /// <summary>
        /// Shared by WCF callers and the worker; every access takes a lock on the queue itself.
        /// </summary>
        private Queue<JobQueueItem> _jobQueue;
        private Thread _worker;
        private AutoResetEvent _trigger;
        /// <summary>
        /// Set only by Terminate. It is volatile so the worker sees the change when it reads the
        /// flag outside the lock.
        /// </summary>
        private volatile bool _terminateThread;

        /// <summary>
        /// Path of the running executable, used to relaunch it as an engine process.
        /// </summary>
        private static string _mainModulePath;

        static IsoService()
        {
            Process currentProcess = Process.GetCurrentProcess();
            _mainModulePath = currentProcess.MainModule.FileName;
        }

        public IsoService()
        {
            _jobQueue = new Queue<JobQueueItem>();
            _trigger = new AutoResetEvent(false);
            _worker = new Thread(ProcessQueue);
        }

        /// <summary>
        /// The thread is started here rather than in the constructor, so no jobs are processed
        /// until Init runs.
        /// </summary>
        public override void Init()
        {
            _worker.Start();
            base.Init();
        }

        public override void Terminate()
        {
            if (!IsInitialized)
                return;

            base.Terminate();

            // Pending jobs are dropped and the worker is woken so it sees the flag and exits. A
            // job that is already running is not interrupted, because the worker checks the flag
            // only between jobs.
            lock (_jobQueue)
            {
                _jobQueue.Clear();
                _terminateThread = true;
                _trigger.Set();
            }
        }

        public bool EnqueueJob(Job job)
        {
            if (!_isInitialized)
                throw new ServiceNotInitializedException();

            IIsoServiceCallbackContract callback = null;

            // Outside a WCF operation there is no context, so the job runs without a callback.
            if (OperationContext.Current != null)
            {
                callback = OperationContext.Current.GetCallbackChannel<IIsoServiceCallbackContract>();
            }

            lock (_jobQueue)
            {
                var queueItem = new JobQueueItem(job, callback);
                _jobQueue.Enqueue(queueItem);
                _trigger.Set();
            }
            return true;
        }

        public void CancelCurrentJob()
        {
            if (!_isInitialized)
                throw new ServiceNotInitializedException();
        }

        private static Process StartIsoEngineProcess(string guid, string languageCode)
        {
            Process processIsoEngine = new Process();
            processIsoEngine.StartInfo.FileName = _mainModulePath;
            // /e:guid makes the child parse as IsoEngine in ApplicationArgs, and the service
            // builds the engine's pipe address from the same GUID.
            processIsoEngine.StartInfo.Arguments = string.Format("/e:{0} /language:{1} /regroot:{2}",
                                                                 guid, languageCode, PnPIsoHost.ProductRegRoot);
                                                                 
            // Standard output is redirected so that the Read below blocks until the engine writes
            // its first character or its output closes.
            processIsoEngine.StartInfo.UseShellExecute = false;
            processIsoEngine.StartInfo.RedirectStandardOutput = true;
            processIsoEngine.StartInfo.CreateNoWindow = true;
            processIsoEngine.Start();

            // Wait for the engine process to launch or die
            processIsoEngine.StandardOutput.Read();

            // Check if engine has died
            if (processIsoEngine.HasExited)
            {
                processIsoEngine.Close();
                processIsoEngine = null;
            }

            return processIsoEngine;
        }

        private static IsoEngineClient CreateIsoEngineClient(TimeSpan? timeout, string guid, IIsoServiceCallbackContract callback)
        {
            var baseAddress = PnPIso.BuildAddress(guid, "isoengine");

            IsoEngineClient client;

            // ProcessJobItem always passes null, so the binding comes from the IsoEngineService
            // endpoint configuration. A timeout value builds a transport-secured named-pipe
            // binding instead.
            if (timeout != null)
            {
                var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport) { SendTimeout = timeout.Value };
                var endpoint = new EndpointAddress(baseAddress.OriginalString);
                client = new IsoEngineClient(binding, endpoint);
            }
            else
            {
                client = new IsoEngineClient("IsoEngineService", new EndpointAddress(baseAddress.OriginalString));
            }

            return client;
        }

        /// <summary>
        /// Runs one job item in its own engine process, and whatever it returns is non-null. The
        /// finally block records the item's ErrorsEncountered and GeneratedFiles.
        /// </summary>
        private GenerationResult ProcessJobItem(JobItem item, string configFilePath, IsoConfigOverrides overrides, IIsoServiceCallbackContract callback, bool forceLocalLogPath = false)
        {
            string guid = Guid.NewGuid().ToString();
            Process process = StartIsoEngineProcess(guid, item.LanguageCode);

            IsoEngineClient engine = CreateIsoEngineClient(null, guid, callback);
            string logPath = null;
            GenerationResult result = null;

            try
            {
                if (forceLocalLogPath)
                {
                    // The overrides are cloned, or created, because every parallel item shares the
                    // same object. Each forced item gets its own temp log file.
                    overrides = overrides == null ? new IsoConfigOverrides() : overrides.Clone();
                    if (overrides.Files == null)
                    {
                        overrides.Files = new IsoFileConfig();
                    }
                    overrides.Files.LogFile = Path.GetTempFileName();
                }

                var cfgResult = engine.SetConfig(configFilePath, overrides);

                logPath = cfgResult.LogFilePath;
                // Returning here still runs the finally block. There result is still null, so the
                // item is marked with errors and the engine is terminated, while the caller
                // receives failResult.
                if (cfgResult == null || !cfgResult.Status)
                {
                    GenerationResult failResult = new GenerationResult();

                    if (cfgResult != null)
                        failResult.LogFilePath = logPath;

                    return failResult;
                }

                result = engine.ProcessInput(item.InputFilePath, item.OutputFolderPath);
            }
            catch (TimeoutException)
            {
                // The configured send timeout is read only to put it into the log message.
                TimeSpan timeout = engine == null ? new TimeSpan() : engine.Endpoint.Binding.SendTimeout;
                SafeTerminateIsoEngine(process, engine);

                string message = string.Format(Properties.Resources.IsoTimeout, timeout);
                LogHelper.SafeAppendAllText(logPath, message);
            }
            catch (Exception x)
            {
                SafeTerminateIsoEngine(process, engine);

                LogHelper.SafeAppendAllText(logPath, x.Message);
            }
            finally
            {
                if (result == null)
                {
                    result = new GenerationResult();
                }

                result.LogFilePath = logPath;

                // No output files counts as a failure whatever Status says; with files, a false
                // Status only marks errors. Example: two files with Status false give
                // ErrorsEncountered true, and both paths go into GeneratedFiles.
                if (result.OutputFilePaths == null || result.OutputFilePaths.Count() == 0)
                {
                    item.ErrorsEncountered = true;
                    SafeTerminateIsoEngine(process, engine);
                }
                else if (result.OutputFilePaths.Count() > 0)
                {
                    item.ErrorsEncountered = !result.Status;
                    item.GeneratedFiles = new Collection<string>(result.OutputFilePaths);
                }
            }

            try
            {
                // Shuts the engine down after every item, including on success. If the engine was
                // already terminated, this call finds the client no longer open and the process
                // already exited.
                SafeTerminateIsoEngine(process, engine);
            }
            catch
            {
            }

            return result;
        }

        private void ProcessQueueItem(JobQueueItem item)
        {
            if (item.Job.Overrides != null && item.Job.Overrides.GenerateInCloud)
            {
                ProcessQueueCloudItem(item);
            }
            else
            {
                ProcessQueueLocalItem(item);
            }
        }

        private void ProcessQueueCloudItem(JobQueueItem item)
        {
        }

        private void ProcessQueueLocalItem(JobQueueItem item)
        {
            Job queueJob = item.Job;
            string config = queueJob.ConfigFilePath;

            IsoConfigOverrides overrides = queueJob.Overrides == null ? new IsoConfigOverrides() : queueJob.Overrides;

            var results = new Tuple<OperationStatus, string, string>[queueJob.Items.Count];

            // Get number of isoEngine instances to use.
            // We'll parallelize all generations, but limit the isoEngine instances
            int maxInstances = Properties.Settings.Default.MaxIsoEngineInstances;
            // A setting below 1 means one engine per processor minus one, and Math.Max keeps at
            // least one. Example: a setting of 0 gives 3 on 4 processors, and 0 raised to 1 on a
            // single processor.
            if (maxInstances < 1)
            {
                maxInstances = System.Environment.ProcessorCount - 1;
            }
            var options = new ParallelOptions();
            options.MaxDegreeOfParallelism = Math.Max(1, maxInstances);

            item.StartTime = DateTime.Now;

            // i is the item's index. Item 0 keeps the configured log path, and every other item is
            // forced to a temp log. Each iteration writes only its own results slot, so no lock is
            // needed.
            Parallel.ForEach(queueJob.Items, options, (input, state, i) =>
            {
                GenerationResult result = ProcessJobItem(input, config, overrides, item.Callback, i != 0);

                var status = OperationStatus.Success;

                if (result == null || result.OutputFilePaths == null || result.OutputFilePaths.Count() == 0)
                {
                    status = OperationStatus.Failed;
                }
                else if (result.OutputFilePaths.Count() > 0 && !result.Status)
                {
                    status = OperationStatus.Warnings;
                }

                results[i] = Tuple.Create(status, input.InputFilePath, result.LogFilePath);
            });

            item.EndTime = DateTime.Now;

            // Input paths are sorted in the job's item order, not in completion order.
            foreach (var queueResult in results)
            {
                switch (queueResult.Item1)
                {
                    case OperationStatus.Success:
                        item.Success.Add(queueResult.Item2);
                        break;
                    case OperationStatus.Warnings:
                        item.Warnings.Add(queueResult.Item2);
                        break;
                    default:
                        item.Failed.Add(queueResult.Item2);
                        break;
                };
            }

            try
            {
                // Errors while merging logs are ignored so the callback still runs.
                LogHelper.AggregateLogFiles(item, results.Select(t => t.Item3), true, false);
            }
            catch (Exception)
            {
            }

            if (item.Callback != null)
            {
                try
                {
                    // Exceptions from the callback are ignored so the worker thread goes on to the
                    // next job.
                    item.Callback.OnJobComplete(queueJob);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sends the one-way Shutdown only over an open channel, gives the process up to one second
        /// to exit, then kills it if it is still running. Every exception is swallowed.
        /// </summary>
        private static void SafeTerminateIsoEngine(Process process, IsoEngineClient client)
        {
            try
            {
                if (client != null && client.State == CommunicationState.Opened)
                {
                    client.Shutdown();
                    client.Close();
                }

                process.WaitForExit(1000);

                SafeKillProcess(process);

            }
            catch
            {
            }
        }

        private static void SafeKillProcess(Process p)
        {
            if (p == null)
                return;

            try
            {
                if (p.HasExited)
                    return;

                p.Kill();
                // Waits without a time limit for the killed process to end.
                p.WaitForExit();
            }
            catch
            {
            }
        }

        private void ProcessQueue()
        {
            do
            {
                bool wait = false;
                lock (_jobQueue)
                {
                    // Resetting under the lock drops any signal left over from jobs already
                    // dequeued, so WaitOne really blocks. An EnqueueJob after this check also
                    // takes the lock, so its Set cannot be lost.
                    wait = _jobQueue.Count == 0 && !_terminateThread;
                    if (wait)
                    {
                        _trigger.Reset();
                    }
                }

                if (wait)
                {
                    _trigger.WaitOne();
                }


                // Checked after waking, so the signal from Terminate ends the loop before another
                // dequeue.
                if (_terminateThread)
                    break;


                JobQueueItem item;
                lock (_jobQueue)
                {
                    if (_jobQueue.Count == 0)
                        break;

                    item = _jobQueue.Dequeue();
                }

                // Runs outside the lock so EnqueueJob can add jobs while this one is processed.
                ProcessQueueItem(item);

            } while (!_terminateThread);
        }

        void IIsoService.Shutdown()
        {
            Shutdown();
        }
    }
}
