/*
 * Runs the monitor side of a capture session. It reads a one-shot config file and waits for either
 * a named event or the exit of the watched process, while a worker thread stops the loggers and
 * zips the trace. When sending is allowed and the named event was signaled, it shows a form for
 * user comments, registers a report with the CER service, uploads the zip in presigned parts and
 * then completes the upload or deletes the report. In AnalyzeOnly mode no zip is made, and the raw
 * ETL file is parsed into an XML result file when a marker file exists, then deleted. The waitDlg
 * field is shared by Invoke and parseResultFile, and the static EtlProcessor.wasCanceled flag is
 * how this thread tells the worker not to compress.
 */
using PerfMonAgent.DataContract;
using PerfMonAgent.Properties;
using PerfMonAgent.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using PerfMonAgent.Resources;
using Application = System.Windows.Forms.Application;
using Newtonsoft.Json;

namespace PerfMonAgent.Command
{
    /// <summary>
    /// Invoke returns 0 on completion or cancel, and a ReturnCode value when the config, the
    /// process lookup or the wait setup fails.
    /// </summary>
    class Monitor : ICommand
    {
        /// <summary>
        /// Progress dialog created in Invoke and closed by whichever step finishes the work,
        /// including parseResultFile; it stays null when neither analysis with a marker file nor
        /// the send path ran.
        /// </summary>
        private PleaseWait waitDlg;
        /// <summary>
        /// Shape of the "data" object returned when a report is created: cpr_id keys every later
        /// call, and the size limits decide whether the zip may be sent and how it is split into
        /// parts.
        /// </summary>
        private class CPRData
        {
            public string cpr_id { get; set; }
            public long max_file_size_limit_bytes { get; set; }
            public long min_part_file_size_limit_bytes { get; set; }
            public long max_part_number_limit_count { get; set; }
            public string reference { get; set; }
        }

        /// <summary>
        /// Matches the JSON envelope {"data": {...}}; the constructor fills data so Invoke can read
        /// cpr.data.cpr_id before any response arrives.
        /// </summary>
        private class CreateCPR
        {
            public CreateCPR()
            {
                data = new CPRData();
            }
            public CPRData data { get; set;}
        }
        /// <summary>
        /// Holds the presigned upload URL returned for one part.
        /// </summary>
        private class CPRData2
        {
            public string presigned_url { get; set; }
            public long   expire_after_seconds { get; set; }
        }
        /// <summary>
        /// Envelope for the per-part URL response read in GeneratePresignedUrl.
        /// </summary>
        private class CreateUploadUrl
        {
            public CreateUploadUrl()
            {
                data = new CPRData2();
            }
            public CPRData2 data { get; set; }
        }

        /// <summary>
        /// One uploaded part: its 1-based number and the ETag the storage service returned, both
        /// echoed back in CompleteUploadRequest.
        /// </summary>
        private class Etag
        {
            public int partNumber;
            public string etag;
        }
        private class CPRData3
        {
            public string payload_download_url { get; set; }
        }
        /// <summary>
        /// Envelope for a payload download URL, built like the other data wrappers but with a
        /// private constructor.
        /// </summary>
        private class CPRFileDownloadData
        {
            private CPRFileDownloadData()
            {
                data = new CPRData3();
            }
            public CPRData3 data { get; set; }
        }

        /// <summary>
        /// Splits the semicolon string into four named fields; any other field count, or a null
        /// input whose Split throws into the empty catch, leaves all four properties null.
        /// </summary>
        private class UPIData
        {
            public UPIData(string upiDataString)
            {
                try
                {
                    // Parse the data as Productline;Release;Master;Build
                    var buffer = upiDataString.Split(';');
                    // For example "X;1;2;3" sets Productline to "X" and Build to "3", while
                    // "X;1;2" has three fields and sets nothing.
                    if (buffer.Length == 4)
                    {
                        Productline = buffer[0];
                        Release = buffer[1];
                        Master = buffer[2];
                        Build = buffer[3];
                    }
                }
                catch (Exception ignored) { }
            }

            public string Productline { get; set; }
            public string Release { get; set; }
            public string Master { get; set; }
            public string Build { get; set; }
        }

        /// <summary>
        /// Parses the merged ETL file and writes a compact XML summary: per-file IO times above 0.1
        /// under FileIO, then TotalTime and FileIOTime, and RegenResults when the regen time
        /// exceeds 100. It closes the shared wait dialog at the end, since that dialog was shown
        /// while this ran.
        /// </summary>
        private void parseResultFile(string etlFileName, string resultFile)
        {
            EtlParser.RegenEntry regenResult;

            var result = EtlParser.ParseEtlFile(etlFileName, out regenResult);

            // The division turns a duration of 8450 into 8.45 for the TotalTime element.
            var totalSeconds = EtlParser.duration / 1000.0;

            var settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.OmitXmlDeclaration = true;
            settings.Encoding = Encoding.UTF8;
            // en-US fixes '.' as the decimal point, and the Replace calls strip its ',' group
            // separators, so 1234.567 formatted with N2 is written as 1234.57.
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            using (XmlWriter outputWriter = XmlWriter.Create(resultFile, settings))
            {
                outputWriter.WriteStartDocument();
                outputWriter.WriteStartElement("PerfAnalyzerResults");
                outputWriter.WriteStartElement("FileIO");
                double totalIO = .0;
                foreach (var item in result)
                {
                    var d = item.Value;
                    // Files at 0.1 or less are neither written nor added to the total.
                    if (d > 0.1)
                    {
                        totalIO += d;
                        outputWriter.WriteStartElement("FileIOItem");
                        outputWriter.WriteStartElement("FileName");
                        outputWriter.WriteCData(item.Key);
                        outputWriter.WriteEndElement();
                        outputWriter.WriteStartElement("IOTime");
                        outputWriter.WriteCData(d.ToString("N2", culture).Replace(",", ""));
                        outputWriter.WriteEndElement();
                        outputWriter.WriteEndElement();
                    }
                 }
                outputWriter.WriteEndElement();

                // Caps the summed IO at the total duration, e.g. a sum of 12.3 against 10.0 is
                // written as 10.0.
                if (totalIO > totalSeconds)
                {
                    totalIO = totalSeconds;
                }
                outputWriter.WriteStartElement("TotalTime");
                // N0 rounds to a whole number, so 8.45 is written as 8, while FileIOTime keeps one
                // decimal.
                outputWriter.WriteCData(totalSeconds.ToString("N0", culture).Replace(",", ""));
                outputWriter.WriteEndElement();
                outputWriter.WriteStartElement("FileIOTime");
                outputWriter.WriteCData(totalIO.ToString("N1", culture).Replace(",", ""));
                outputWriter.WriteEndElement();

                // regenResult can come back null; the section is written only for a regen time
                // above 100.
                if (regenResult != null && regenResult.regenTime > 100)
                {
                    outputWriter.WriteStartElement("RegenResults");
                    regenResult.ToXML(outputWriter, culture);
                    outputWriter.WriteEndElement();
                }


                outputWriter.WriteEndElement();

                outputWriter.Flush();
                outputWriter.Close();
            }

            if (waitDlg != null)
                waitDlg.Close();
        }

        /// <summary>
        /// Analysis output is produced only when a marker file named _acperf_res.tmp sits in the
        /// same folder as the requested result file.
        /// </summary>
        private bool doParseResults(string resultFile)
        {
            return File.Exists(Path.Combine(Path.GetDirectoryName(resultFile), "_acperf_res.tmp"));
        }
        /// <summary>
        /// Sends a JSON body to the configured CER host, appending apiPathParameter to the base API
        /// path when given. It returns the response, or null when anything throws, including the
        /// WebException GetResponse raises for error status codes, so callers treat null as
        /// failure.
        /// </summary>
        private HttpWebResponse SendToCER(string apiPathParameter, string httpMethod, string parameters, string authorizationToken)
        {
            try
            {
                var builder = new UriBuilder(Settings.Default.CERHost);
                string apiPath = Settings.Default.CERApiPath;
                if (apiPathParameter != null)
                {
                    apiPath += "/" + apiPathParameter;
                }
                builder.Path = apiPath;
                // Sets the process-wide protocol to TLS 1.2 before each request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(builder.Uri);
                request.Method = httpMethod;
                request.ContentType = "application/json";
                // The caller's token goes in a Bearer Authorization header on every call,
                // including the DELETE from DeleteCprReport, which also carries a body.
                request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + authorizationToken);

                var encoding = new UTF8Encoding(false);
                // UTF-8 encoding keeps non-ASCII characters in the JSON intact.
                var postData = encoding.GetBytes(parameters);
                request.ContentLength = postData.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(postData, 0, postData.Length);
                dataStream.Close();
                return (HttpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                 Logging.ReportException(e);
            }
            return null;
        }

        /// <summary>
        /// Asks the CER service for one part's upload URL with a PUT to
        /// "&lt;cpr_id&gt;/parts/&lt;partNum&gt;", e.g. "abc/parts/2" with {"part_size": 5242880};
        /// returns "" on any failure so Invoke can stop its loop.
        /// </summary>
        private string GeneratePresignedUrl(string cpr_id, long partNum, long partSize, string token)
        {
            try
            {
                string apiPathParameter = cpr_id + "/parts/" + partNum.ToString();
                string parameters = "{\"part_size\": " + partSize.ToString() + "}";

                var response = SendToCER(apiPathParameter, "PUT", parameters, token);
                if (response == null)
                    return "";

                var readStream = new StreamReader(response.GetResponseStream());
                var binData = readStream.ReadToEnd();

                CreateUploadUrl data = JsonConvert.DeserializeObject<CreateUploadUrl>(binData);
                return data.data.presigned_url;
            }
            catch (Exception e)
            {
                 Logging.ReportException(e);
            }
            return "";
        }

        /// <summary>
        /// PUTs the first length bytes of buffer to the presigned URL; only a 200 reply yields a
        /// result, the ETag header that CompleteUploadRequest needs, while any other status or
        /// exception returns "".
        /// </summary>
        private string UploadPartData(string awsUrl, byte[] buffer, int length)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(awsUrl);
                request.Method = "PUT";
                request.ContentType = "multipart/form-data";
                // length rather than buffer.Length, because the last part usually fills only part
                // of the reused buffer.
                request.ContentLength = length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(buffer, 0, length);
                dataStream.Close();

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if(response.StatusCode != HttpStatusCode.OK)
                        return "";

                    return response.GetResponseHeader("ETag");
                }
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
            }

            return "";
        }

        /// <summary>
        /// Finalizes the multipart upload by listing every part's ETag and number, and returns true
        /// only for a 200 reply.
        /// </summary>
        private bool CompleteUploadRequest (string cpr_id, List<Etag> parts, string token)
        {
            try
            {
                string apiPathParameter = cpr_id + "/complete";

                // JSON is built by hand; the ETag is inserted without added quotes, and since HTTP
                // entity tags include their own double quotes the value becomes a JSON string,
                // e.g. { "parts": [{ "etag": "a1", "part_number": 1},{ "etag": "b2",
                // "part_number": 2}], "info": "upload success" }.
                string parameters = "{ \"parts\": [";
                for(int i = 0 ; i < parts.Count; i++)
                {
                    parameters += "{ \"etag\": ";
                    parameters += parts[i].etag;
                    parameters += ", \"part_number\": ";
                    parameters += parts[i].partNumber.ToString();
                    parameters += "}";

                    // The comma goes only between entries, so a single part yields no trailing
                    // comma.
                    if (i != parts.Count - 1)
                        parameters += ",";
                }

                parameters += "], \"info\": \"upload success\" }";


                HttpWebResponse response = SendToCER(apiPathParameter, "PUT", parameters, token);
                return response != null && response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
            }

            return false;
        }

        /// <summary>
        /// Deletes a created report after a failed send; the response and any exception are
        /// ignored, so this never reports an outcome.
        /// </summary>
        private void DeleteCprReport(string cpr_id, string token)
        {
            try
            {
                string apiPathParameter = cpr_id;

                string parameters = "{ \"info\": \"abort on user cancel\" }";

                HttpWebResponse response = SendToCER(apiPathParameter, "DELETE", parameters, token);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Entry point of the monitor process; args[2] must hold the config file path.
        /// </summary>
        public virtual int Invoke(Dictionary<int, object> args)
        {
            string configFile = null;
            try
            {
                configFile = (string)args[2];
            }
            catch (Exception ignored)
            {
                Logging.ReportException(ignored);
            }
            if (configFile == null)
            {
                return (int)ReturnCode.kNoConfig;
            }
            Config config = ReadConfig(configFile);
            if (config == null)
            {
                return (int)ReturnCode.kNoConfig;
            }

            // enforceFileName marks a caller-chosen output name; such a name and its zip are left
            // on disk at the end, while temp names are deleted.
            bool enforceFileName = false;
            string mergedLogFileName = null;
            if (config.MergedLogFileName == null)
            {
                // create a temp file to hold etl
                mergedLogFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                
                // if analysis is requested, the binary data of interest is the etl file, not the zipped contents
                if (config.AnalyzeOnly)
                    mergedLogFileName = Path.ChangeExtension(mergedLogFileName, ".etl");
            }
            else
            {
                mergedLogFileName = config.MergedLogFileName;
                enforceFileName = true;
            }
            // create another temp file to contain the zipped log
            string archiveFileName = mergedLogFileName + ".zip";

            Process mainProcess = Process.GetProcessById(config.ProcessId);
            if (mainProcess == null)
            {
                Logging.TraceMessage("Monitor, main process not found, exiting monitor");
                return (int)ReturnCode.kNoConfig;
            }
            // Wraps the watched process's handle without taking ownership (false); swapping it
            // into the ManualResetEvent turns that event into a wait that completes when the
            // process exits.
            var mainProcessHandle = new SafeWaitHandle(mainProcess.Handle, false);
            var watchHandle = new ManualResetEvent(false);
            watchHandle.SafeWaitHandle = mainProcessHandle;

            // Create an EventWaitHandle object.
            // The object is signaled when a user chooses to abort the capture
            string syncConstant = string.Format("AcPerfMonAgent{0}", config.ProcessId);
            // Named manual-reset event shared across processes by name; Stop opens the same name
            // and sets it. If it already exists and is set, this opens it as is and the wait
            // returns at once.
            var abortSignalEvent = new EventWaitHandle(false, EventResetMode.ManualReset, syncConstant);
            bool sendData = false;
            Thread etlProcessingThread = null;

            try
            {
                Logging.TraceMessage("Monitor is waiting for signal or for main process to exit");
                WaitHandle[] hEvents = new WaitHandle[]
                {
                    abortSignalEvent,
                    watchHandle
                };

                // Since the AnalyzeOnly flag will NOT show the capture completion form
                // the monitor will start the process flow sooner than in the sending case
                // and consequently the event parsing will be fully loaded until the main window
                // opens. To improve application startup, the monitor will wait 12x longer when 
                // parsing events only, without starting interactions with the CER
                int timeout = Settings.Default.MonitorTimeout;
                if(config.AnalyzeOnly)
                    timeout *= 12;

                // WaitAny returns 0 only when the named event is set; process exit gives 1 and a
                // timeout gives WaitHandle.WaitTimeout, both leaving sendData false, so only the
                // named event (with DoNotSend unset) leads to the form and upload.
                sendData = (WaitHandle.WaitAny(hEvents, timeout) == 0);

                // merge and compress the etl files on another thread while form is displayed if needed
                var ep = new EtlProcessor(mergedLogFileName, (!config.AnalyzeOnly)? archiveFileName: "");

                // Pass the merge as an object to the thread, and that thread will call back to the merged logger
                // to signal it to stop
                etlProcessingThread = new Thread(new ParameterizedThreadStart(ep.DoProcessEtlFiles));
                // The worker gets the config, stops the loggers into mergedLogFileName and,
                // outside analysis mode, zips it into archiveFileName; an empty archive name tells
                // it to keep the ETL file. Both later paths join this thread before using either
                // file.
                etlProcessingThread.Start(config);
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return (int)ReturnCode.kNoConfig;
            }

            // In analysis mode the wait dialog is shown early only when a result file will
            // actually be produced.
            if (config.AnalyzeOnly && doParseResults(config.ResultFile))
            {
                waitDlg = new PleaseWait(false);
                waitDlg.Show();
            }

            BrowserForm bf = null;
            // Starts with an empty cpr_id, which later code reads as "no report created"; a
            // successful POST replaces the whole object.
            CreateCPR cpr = new CreateCPR();
            cpr.data.cpr_id = "";


            // With DoNotSend set, the form, upload and upload messages are skipped; only the join,
            // the analysis and the cleanup run.
            if (!config.DoNotSend)
            {
                // form is shown on monitor thread
                Logging.TraceMessage("Monitor is showing form");
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                bf = new BrowserForm(config.UserId, config.Vernum, config.Authentication);
                bf.Shown += BrowserForm_Shown;
                // The form runs its message loop on this thread only when the named event was
                // signaled; otherwise it is built but never shown, and the wait dialog still
                // appears.
                if (sendData)
                {
                    Application.Run(bf);
                    if (bf.canceled)
                    {
                        // Setting the static flag before joining makes the worker skip compression
                        // if it has not reached it yet; the zip is then removed below unless its
                        // name was caller-chosen.
                        EtlProcessor.wasCanceled = true;

                        etlProcessingThread.Join();
                        if (!enforceFileName)
                        {
                            try
                            {
                                Logging.TraceMessage("Monitor is deleting file " + archiveFileName);
                                File.Delete(archiveFileName);
                            }
                            catch (Exception e)
                            {
                                 Logging.ReportException(e);
                            }
                        }

                        // A cancel returns 0 straight away, skipping the analysis and the final
                        // cleanup.
                        return 0;
                    }
                }

                // From here the wait dialog exists in both the send and non-send cases, so the
                // branches below close it without a null check.
                waitDlg = new PleaseWait(true);
                waitDlg.Show();
                waitDlg.SetInfoText(LocalResources.CompressFiles);
            }

            // Waits for the loggers to stop and the zip to finish, since both the upload and the
            // analysis read files the worker writes.
            etlProcessingThread.Join();

            if (!config.DoNotSend && !sendData)
            {
                // The user did not choose to send, so nothing is uploaded.
                waitDlg.Close();
            }
            else if (!config.DoNotSend)
            {
                try
                {
                    // A config.UPIData without exactly four semicolon fields leaves these
                    // properties null, so the Length checks throw, the catch below logs it, and
                    // cpr_id stays empty.
                    UPIData upiData = new UPIData(config.UPIData);

                    if(upiData.Productline.Length == 0 || upiData.Release.Length == 0 || upiData.Master.Length == 0 || upiData.Build.Length == 0)
                    {
                        // not good, do not proceed
                        Logging.TraceMessage("Incomplete or missing UPI product data.");
                        sendData = false;
                    }
                    else
                    {
                        // A null apiPath makes SendToCER POST to the base API path, which creates
                        // the report.
                        string apiPath = null;
                        string parameters = "{\"product_line\": \"";
                        parameters += upiData.Productline;
                        parameters += "\", \"release\": \"";
                        parameters += upiData.Release;
                        parameters += "\", \"master\": \"";
                        parameters += upiData.Master;
                        parameters += "\", \"build\": \"";
                        parameters += upiData.Build;
                        parameters += "\", \"user_comments\": ";
                        // user_comments is the form data serialized by Newtonsoft, so it is
                        // embedded as a JSON value; the other four fields are placed between
                        // quotes as they are.
                        parameters += JsonConvert.SerializeObject(bf.formData); ;
                        parameters += " }";


                        HttpWebResponse response = SendToCER(apiPath, "POST", parameters, config.Authentication);
                        if (response != null)
                        {
                            var readStream = new StreamReader(response.GetResponseStream());
                            var buffer = readStream.ReadToEnd();

                            // Replaces cpr with the server's answer, bringing the cpr_id and the
                            // size limits used below.
                            cpr = JsonConvert.DeserializeObject<CreateCPR>(buffer);
                        }
                     }
                }
                catch (Exception e)
                {
                     Logging.ReportException(e);
                }

                // cpr_id stays "" when the UPI data is incomplete, the POST fails or parsing
                // throws; that case skips the upload and later shows the error message without a
                // delete call.
                if (cpr.data.cpr_id != "")
                {
                    // the compressed etl file
                    long fileSize = new FileInfo(archiveFileName).Length;

                    // The zip must not exceed the server's max_file_size_limit_bytes; a larger
                    // file gets the DataTooLarge message instead.
                    if (fileSize <= cpr.data.max_file_size_limit_bytes)
                    {
                        try
                        {
                            using (var fileStream = new FileStream(archiveFileName, FileMode.Open, FileAccess.Read))
                            {
                                // The part count is the ceiling of fileSize over the minimum part
                                // size, e.g. 25 MB in 10 MB parts gives 2 whole parts plus 1 for
                                // the 5 MB remainder, so 3; the buffer is one minimum part long
                                // and reused for each read.
                                int numSegments = (int)(fileSize / cpr.data.min_part_file_size_limit_bytes);
                                byte[] buffer = new byte[cpr.data.min_part_file_size_limit_bytes];

                                if (fileSize % cpr.data.min_part_file_size_limit_bytes != 0)
                                    numSegments++;

                                List<Etag> parts = new List<Etag>();

                                // Parts are numbered from 1; any failed read, URL request or
                                // upload sets sendData false and breaks, so the completion below
                                // is skipped.
                                for (int i = 1; i <= numSegments; i++)
                                {
                                    // Integer division gives coarse steps, e.g. 3 parts show 33,
                                    // 66 and 99 percent.
                                    waitDlg.SetInfoText(string.Format(LocalResources.Upload_Progress, (100/numSegments) * i));
                                    // Each read fills at most one buffer; the last returns the
                                    // remainder, e.g. 5 MB in the example above.
                                    int bufferLength = fileStream.Read(buffer, 0, buffer.Length);
                                    if (bufferLength > 0)
                                    {
                                        string awsUrl = GeneratePresignedUrl(cpr.data.cpr_id, i, bufferLength, config.Authentication);
                                        if (awsUrl != "")
                                        {
                                            string etag = UploadPartData(awsUrl, buffer, bufferLength);
                                            if (etag != "")
                                            {
                                                parts.Add(new Etag { partNumber = i, etag = etag });
                                                continue;
                                            }

                                            Logging.TraceMessage("Error uploading binary data block");
                                        }
                                        else
                                        {
                                            Logging.TraceMessage("Internal error generating the upload URL");
                                        }
                                    }
                                    else
                                    {
                                        Logging.TraceMessage("Internal error reading a data file block");
                                    }
                                    sendData = false;
                                    break;
                                }

                                // Completion is sent only when every part produced an ETag; a
                                // failed completion is only logged and leaves sendData unchanged,
                                // so the ReportSubmitted message still shows.
                                if( parts.Count == numSegments)
                                {
                                    waitDlg.SetInfoText(LocalResources.FinishUpload);
                                    if(!CompleteUploadRequest(cpr.data.cpr_id, parts, config.Authentication))
                                        Logging.TraceMessage("Cannot complete upload request");
                                }

                            }
                        }
                        catch (Exception e)
                        {
                             // Any exception while opening or uploading the file counts as a
                             // failed send.
                             Logging.ReportException(e);
                            sendData = false;
                        }
                    }
                    else
                    {
                        Logging.TraceMessage("File size too big");
                        // The dialog is closed before the message box so it does not sit behind
                        // it; it is closed again below.
                        waitDlg.Close();
                        System.Windows.Forms.MessageBox.Show(LocalResources.DataTooLarge);
                        sendData = false;
                    }
                }
                else
                {
                    sendData = false;
                }

                // Closes the wait dialog on every send outcome before the result message.
                waitDlg.Close();

                if (sendData)
                    System.Windows.Forms.MessageBox.Show(LocalResources.ReportSubmitted, LocalResources.ThankYou);
                else
                {
                    // When a report was created but sending failed, it is deleted before the error
                    // message shows; when none was created, only the message appears.
                    if(cpr.data.cpr_id != "")
                        DeleteCprReport(cpr.data.cpr_id, config.Authentication);
                    System.Windows.Forms.MessageBox.Show(LocalResources.InternalError);
                }
            }

            // Analysis runs on the ETL file the worker kept; that file is deleted whether or not a
            // result was written, and any failure is shown in a message box.
            if (config.AnalyzeOnly)
            {
                try
                {
                    if (doParseResults(config.ResultFile))
                    {
                        parseResultFile(mergedLogFileName, config.ResultFile);
                    }

                    File.Delete(mergedLogFileName);
                }
                catch (Exception e)
                {
                    if (waitDlg != null)
                        waitDlg.Close();

                    System.Windows.Forms.MessageBox.Show(e.Message);
                }

                if (waitDlg != null)
                    waitDlg.Close();
            }
             

            // delete the archive (zip) file we created as it was enforced
            if (enforceFileName == false)
            {
                try
                {
                    Logging.TraceMessage("Monitor is deleting file " + archiveFileName);

                    File.Delete(archiveFileName);
                }
                catch (Exception e)
                {
                     Logging.ReportException(e);
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads the config and then deletes its file, so a config file is consumed once; any
        /// failure, including the delete, returns null, which Invoke maps to kNoConfig.
        /// </summary>
        private Config ReadConfig(string configFile)
        {
            var config = new DataContract.Config();

            try
            {
                Logging.TraceMessage("Monitor is reading config file " + configFile);

                // read and parse the config file   
                using (var fileStream = new FileStream(configFile, FileMode.Open))
                {
                    config = DataContract.Config.ReadFromStream(fileStream);
                }

                // delete the file
                Logging.TraceMessage("Monitor is deleting config file " + configFile);

                File.Delete(configFile);
            }
            catch (Exception e)
            {
                 Logging.ReportException(e);
                return null;
            }

            return config;
        }

        /// <summary>
        /// Toggling TopMost on and off pulls the form in front of other windows once, without
        /// leaving it pinned above them.
        /// </summary>
        private void BrowserForm_Shown(object sender, EventArgs e)
        {
            Form form = (Form)sender;
            if (form != null)
            {
                form.TopMost = true;
                form.BringToFront();
                form.TopMost = false;
            }
        }

        /// <summary>
        /// Zips the ETL as "Report.etl" plus every file under the _acperf_Symbols.NGEN folder in
        /// the temp directory, then deletes that folder. Failures are only logged; if the folder is
        /// missing the listing throws after Report.etl was added, and disposing the archive still
        /// writes that entry.
        /// </summary>
        static private void CompressFile(string fileName, string outfilename)
        {
            try
            {
                Logging.TraceMessage("Monitor is compressing etl file " + fileName + " to " + outfilename);

                string sourceDir = Path.Combine(Path.GetTempPath(), "_acperf_Symbols.NGEN").ToString();

                using (ZipArchive archive = ZipFile.Open(outfilename, ZipArchiveMode.Create))
                {
                    // first put the files of interest
                    FileInfo rawData = new FileInfo(fileName);
                    archive.CreateEntryFromFile(rawData.FullName, "Report.etl");

                    // then add NGEN symbol files
                    string[] fileSystemEntries = Directory.GetFileSystemEntries(sourceDir, "*", SearchOption.AllDirectories);
                    foreach (string entry in fileSystemEntries)
                    {
                        var item = new FileInfo(entry);
                        const FileAttributes attributes = FileAttributes.Directory;
                        const FileAttributes isDirectoryFlag = FileAttributes.Directory;
                        // The mask keeps only entries without the Directory attribute, so folders
                        // from the recursive listing are skipped and only files are added.
                        if ((item.Attributes & attributes) != isDirectoryFlag)
                        {
                            // Entry names are made relative by cutting the folder path and its
                            // separator, e.g. "<temp>\_acperf_Symbols.NGEN\sub\a.x" becomes
                            // "sub\a.x", keeping subfolders in the zip.
                            archive.CreateEntryFromFile(item.FullName, item.FullName.Substring(sourceDir.Length + 1));
                        }
                    }
                }

                // delete the folder used as a staging area for NGEN symbol files
                DirectoryInfo directory = new DirectoryInfo(sourceDir);
                directory.Delete(true);   
            }
            catch (Exception ex)
            {
                 Logging.ReportException(ex);
            }
        }

        /// <summary>
        /// wasCanceled is static, so it is shared by all instances and reset to false by each
        /// constructor.
        /// </summary>
        public class EtlProcessor
        {
            public static bool wasCanceled;

            string CompressedFileName { get; set; }
            string EtlFileName { get; set; }

            public EtlProcessor(string etlFileName, string compressedFileName)
            {
                CompressedFileName = compressedFileName;
                EtlFileName = etlFileName;
                wasCanceled = false;
            }

            /// <summary>
            /// Stops the registered loggers into EtlFileName; only when an archive name was given
            /// does it compress (unless canceled) and then delete the ETL file, so with an empty
            /// name the ETL is left for parseResultFile.
            /// </summary>
            public void DoProcessEtlFiles(object data)
            {
                DataContract.Config config = (DataContract.Config)data;

                XPerf.StopRegisteredLoggers(config, EtlFileName, 600000);

                // data collection completed, compress the content into a zip
                if (CompressedFileName != "")
                {
                    if (!wasCanceled)
                        CompressFile(EtlFileName, CompressedFileName);

                    // delete the ETL file
                    File.Delete(EtlFileName);
                }
            }
        }
    }
}
