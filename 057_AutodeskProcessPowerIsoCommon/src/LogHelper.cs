/*
 * Builds a job's aggregate log: a summary of which input files succeeded, had warnings or failed,
 * followed by the text of each run log. AggregateLogFiles gathers everything into a temporary file
 * through SafeAppendAllText and copies it to the target path only at the end.
 * BuildCreationSummaryMessage formats the header and per-category file lists from the queue item's
 * times and results.
 */
using Autodesk.ProcessPower.Iso.Common.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.ProcessPower.Iso.Common
{
    public class LogHelper
    {
        /// <summary>
        /// Aggregate error log files from local or remote processing.
        /// </summary>
        /// <param name="item">JobQueueItem</param>
        /// <param name="outputlogpath">string, log file output path</param>
        /// <param name="isLocal">true if run in localhost</param>
        /// <param name="isDebugMode">true if run in debug mode; the source log files are kept</param>
        public static void AggregateLogFiles(JobQueueItem item, string outputlogpath, bool isLocal = true, bool isDebugMode = false)
        {
            Job job = item.Job;

            // When the job has no log path, one of the run logs stands in. It only decides whether
            // any log is built, since the result is written to outputlogpath.
            string iso2LogFile = item.LogFiles.FirstOrDefault();

            if (string.IsNullOrEmpty(job.LogFilePath) && !string.IsNullOrEmpty(iso2LogFile))
            {
                job.LogFilePath = iso2LogFile;
            }

            // With neither a job log path nor any run log, nothing is written.
            if (string.IsNullOrEmpty(job.LogFilePath))
            {
                return;
            }

            var tempfile = System.IO.Path.GetTempFileName();

            var firstItem = item.Job.Items.FirstOrDefault();
            var outputFolder = firstItem != null ? firstItem.OutputFolderPath : string.Empty;

            // SortedSet sorts each status list and drops duplicate names before they are counted
            // and listed.
            var message = BuildCreationSummaryMessage(item.StartTime,
                item.EndTime,
                outputFolder,
                new SortedSet<string>(item[OperationStatus.Success]),
                new SortedSet<string>(item[OperationStatus.Warnings]),
                new SortedSet<string>(item[OperationStatus.Failed]));

            // Write the Summary to the temp file

            SafeAppendAllText(tempfile, message);

            // Run logs that no longer exist are skipped. The others are appended in bag order and
            // deleted unless in debug mode, and a failure on one file does not stop the rest.
            foreach (var file in item.LogFiles)
            {
                try
                {
                    if (!System.IO.File.Exists(file))
                        continue;

                    SafeAppendAllText(tempfile, System.IO.File.ReadAllText(file));
                    if (!isDebugMode)
                    {
                        System.IO.File.Delete(file);
                    }
                }
                catch (Exception) { }
            }
            // For remote runs, a failed file with no matching run log still gets a short entry, so
            // it appears in the log body.
            if (!isLocal)
            {
                var filenames = item.LogFiles.Select(c => Path.GetFileNameWithoutExtension(c));
                var failedfiles = new SortedSet<string>(item[OperationStatus.Failed]);
                foreach (var file in failedfiles)
                {
                    string filename = Path.GetFileNameWithoutExtension(file);
                    // The match is a substring test on names without extensions: failed
                    // 'line1.pcf' counts as logged if a run log named 'line1_run.log' exists.
                    if (!filenames.Any(c => c.Contains(filename)))
                    {
                        try
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append($"Server returns error during processing file {filename}.");
                            sb.Append(Environment.NewLine);
                            sb.Append($"------------------------ End Processing {filename} ------------------------");
                            sb.Append(Environment.NewLine);

                            SafeAppendAllText(tempfile, sb.ToString());
                        }
                        catch (Exception) { }
                    }
                }
            }


            //Copy the Temp file to the log output path
            try
            {
                // Overwrites any existing file at outputlogpath, and copy or delete errors are
                // ignored.
                File.Copy(tempfile, outputlogpath, true);
                File.Delete(tempfile);
            }
            catch { }

        }

        public static void SafeAppendAllText(string path, string contents)
        {
            // An empty path or empty contents means no write, and I/O errors are swallowed, so
            // callers get no exception from logging.
            if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(contents))
            {
                return;
            }

            try
            {
                File.AppendAllText(path, contents);
            }
            catch {  }
        }

        public static string BuildCreationSummaryMessage(DateTime start,
            DateTime end,
            string outputFolder,
            IEnumerable<string> filesSuccess,
            IEnumerable<string> filesWarnings,
            IEnumerable<string> filesFailed)
        {
            StringBuilder str = new StringBuilder(1024);

            var categories = new[]
            {
                new { Files = filesSuccess, Message = Resources.LogSummaryNoError },
                new { Files = filesWarnings, Message = Resources.LogSummaryWarnings },
                new { Files = filesFailed, Message = Resources.LogSummaryFailed },
            };

            // The duration is cut to whole seconds; for example, 1:02:03.750 becomes 1:02:03.
            TimeSpan duration = (end - start);
            duration = new TimeSpan(duration.Days, duration.Hours, duration.Minutes, duration.Seconds);

            // The header format receives start, end, duration and output folder as arguments 0 to
            // 3.
            str.Append(string.Format(Resources.LogSummaryHeader, start, end, duration, outputFolder));
            str.Append(Environment.NewLine);

            foreach (var category in categories)
            {
                // Null or empty categories are left out, so a run with only successes lists just
                // the success block before the footer.
                if (category.Files == null)
                    continue;

                int count = category.Files.Count();
                if (count == 0)
                    continue;

                str.Append(string.Format(category.Message, count));
                str.Append(Environment.NewLine);

                foreach (var file in category.Files)
                {
                    // Each file name is indented by four spaces under its category's count line.
                    str.Append($"    {file}");
                    str.Append(Environment.NewLine);
                }
            }

            str.Append(Resources.LogSummaryFooter);
            str.Append(Environment.NewLine);

            return str.ToString();
        }
    }
}
