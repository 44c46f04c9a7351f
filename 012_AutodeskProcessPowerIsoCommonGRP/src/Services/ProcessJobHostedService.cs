/*
 * Runs in the background as one consumer of the job queue, taking one job at a time and generating
 * each of its items through a new IsoEngine. For each item, StartIsoEngineProcess applies the
 * item's language and registry root, loads the config with the job's overrides, processes the
 * input and returns a non-null result. The loop files each input path under Skipped, Success or
 * Failed and collects the log paths. It then aggregates the logs and calls back the subscriber
 * that queued the job.
 */
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Config;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.Services
{
    public class ProcessJobHostedService : BackgroundService
    {
        private readonly IJobQueue _jobQueue;

        public ProcessJobHostedService(IJobQueue jobQueue)
        {
            _jobQueue = jobQueue;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Jobs are handled strictly one after another: the next dequeue starts only once the
            // current job's items and callback are done.
            while (!stoppingToken.IsCancellationRequested)
            {
                var jobTuple = await _jobQueue.DequeueAsync(stoppingToken);
                var subcriber = jobTuple.Item1;
                var jobQueueItem = jobTuple.Item2;
                
                if (jobQueueItem != null)
                {
                    // StartTime is stamped even for jobs already marked Generated, which are then
                    // dropped without a completion callback.
                    jobQueueItem.StartTime = DateTime.Now;
                }
                
                if (jobQueueItem != null && !jobQueueItem.Job.Generated) { 
                    string configPath = jobQueueItem.Job.ConfigFilePath;
                    // The overrides are cloned once per job, and that same copy is passed to every
                    // item; Files is filled in when null, so the copy handed to SetConfig always
                    // has a file section.
                    IsoConfigOverrides overrides = jobQueueItem.Job.Overrides?.Clone() ?? new IsoConfigOverrides();
                    if (overrides.Files == null)
                    {
                        overrides.Files = new IsoFileConfig();
                    }
                    // Ends up holding the last item's OutputLogFilePath: with items A and B, B's
                    // path wins, and with no items it stays empty.
                    string aggregatedLogger = string.Empty;

                    foreach (var jobItem in jobQueueItem.Job.Items)
                    {
                        var result = await StartIsoEngineProcess(jobItem, configPath, overrides);

                        // An item with no output files counts as Skipped even if the engine
                        // reported success. For example, Status true with zero outputs gives
                        // Skipped, and Status false with two outputs gives Failed.
                        OperationStatus status = OperationStatus.Skipped;
                        if (result != null && result.OutputFilePaths != null && result.OutputFilePaths.Count > 0)
                        {
                            status = (result.Status ? OperationStatus.Success : OperationStatus.Failed);
                        }

                        jobQueueItem[status].Add(jobItem.InputFilePath);
                        // result is never null here because StartIsoEngineProcess returns an
                        // instance on every path.
                        jobQueueItem.LogFiles.Add(result.LogFilePath);
                        aggregatedLogger = result.OutputLogFilePath;
                    }

                    jobQueueItem.EndTime = DateTime.Now;

                    // Runs after EndTime is set and before the path is stored on the Job, so the
                    // callback sees the aggregated log path.
                    LogHelper.AggregateLogFiles(jobQueueItem, aggregatedLogger, true, false);

                    jobQueueItem.Job.LogFilePath = aggregatedLogger;
                    // Notifies only the subscriber that queued this job, taken from the tuple's
                    // first element.
                    subcriber.CallJobCompleted(jobQueueItem.Job);
                }
            }
        }

        /// <summary>
        /// Builds one item's GenerationResult; every path returns a non-null result that carries
        /// the config step's log paths when SetConfig gave any.
        /// </summary>
        private async Task<GenerationResult> StartIsoEngineProcess(JobItem jobItem, string configPath, IsoConfigOverrides overrides)
        {
            GenerationResult result = null;

            // Empty values leave in place whatever language code or registry root an earlier item
            // set.
            if (!string.IsNullOrEmpty(jobItem.LanguageCode))
            {
                PnPIsoHost.LanguageCode = jobItem.LanguageCode;
            }
            if (!string.IsNullOrEmpty(jobItem.ProductRegroot))
            {
                PnPIsoHost.ProductRegRoot = jobItem.ProductRegroot;
            }

            // A new engine is created per item, so one item's engine state does not carry into the
            // next.
            var isoEngine = new IsoEngine();
            isoEngine.Init();

            var opResult = isoEngine.SetConfig(configPath, overrides);
            string loggerPath = opResult?.LogFilePath;
            string outputLoggerPath = opResult?.OutputLogFilePath;

            // When SetConfig fails, this returns before processing with no output files, which the
            // caller records as Skipped; ErrorsEncountered is left untouched on this path.
            if (opResult == null || !opResult.Status)
            {
                result = new GenerationResult();
                if (opResult != null)
                {
                    result.LogFilePath = loggerPath;
                    result.OutputLogFilePath = outputLoggerPath;
                }
                return result;
            }

            // Timeouts and other exceptions are written to the config log and swallowed, leaving
            // result null for the finally block to replace.
            try
            {
                result = await isoEngine.ProcessInput(jobItem.InputFilePath, jobItem.OutputFolderPath);
            }
            catch (TimeoutException)
            {
                string message = string.Empty;

                var logMsg = string.Format("timeout", message);
                LogHelper.SafeAppendAllText(loggerPath, logMsg);
            }
            catch (Exception ex)
            {
                LogHelper.SafeAppendAllText(loggerPath, ex.Message);
            }
            finally
            {
                // Guarantees a result object and overwrites its log paths with the ones from
                // SetConfig.
                if (result == null)
                {
                    result = new GenerationResult();
                }
                result.LogFilePath = loggerPath;
                result.OutputLogFilePath = outputLoggerPath;

                // No outputs always marks the item as errored; otherwise the error flag mirrors
                // the engine's Status and the output paths are recorded on the item.
                if (result.OutputFilePaths == null || result.OutputFilePaths.Count == 0)
                {
                    jobItem.ErrorsEncountered = true;
                }
                else if (result.OutputFilePaths.Count > 0)
                {
                    jobItem.ErrorsEncountered = !result.Status;
                    jobItem.GeneratedFiles = result.OutputFilePaths;
                }

                // Terminate runs here whether processing succeeded or threw.
                isoEngine.Terminate();
            }

            return result;
        }
    }
}
