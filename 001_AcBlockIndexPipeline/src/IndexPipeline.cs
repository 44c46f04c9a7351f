/*
 * Reads a list of drawing files and folders, decides which drawings need (re)indexing by checking
 * each drawing's metadata folder, and deletes stale sibling metadata folders unless the run is
 * partial. It then has a local service, reached over a WebSocket, export block data for each
 * drawing and encode it. Export and encoding happen either per drawing or in batches through a
 * producer/consumer queue. The options and configuration given to the constructor drive every
 * step. GetDrawingMetadataFolder must give the same path during validation, cleanup and indexing,
 * because each step locates a drawing's output through it.
 */
using System.Text.Json;
using System.Collections.Concurrent;
using AcDasLocalLauncherLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;

namespace AcBlockIndexPipeline
{
    /// <summary>
    /// Every step reads the options and configuration stored here. The metadata-folder layout
    /// derived from them ties validation, cleanup and indexing together.
    /// </summary>
    public class IndexPipeline
    {
        /// <summary>
        /// Supplies the library list path, index root, engine folder, report folder and version
        /// segment of metadata paths, plus the Local, Partial, SkipCheck and Verbose switches read
        /// below.
        /// </summary>
        private Options opts;
        private IndexPipelineConfiguration config;

        public IndexPipeline(Options _opts, IndexPipelineConfiguration _config)
        {
            opts = _opts;
            config = _config;
            // Sets verbosity on the shared logger singleton, so it affects every later log call in
            // the process, not only this pipeline.
            Logger.Instance.Verb = opts.Verbose;
        }

        /// <summary>
        /// The order matters. Validation creates the metadata folders and returns them, cleanup
        /// keeps exactly those, and only files that fail validation reach indexing. If nothing
        /// needs indexing, the run ends after cleanup.
        /// </summary>
        public void Run()
        {
            // Each line is one entry, either a drawing file or a folder. A blank line matches
            // neither and is logged as skipped by ExpandLibraries.
            var libraryList = File.ReadAllLines(opts.LibraryList).ToList();

            Logger.Instance.Log("Libraries:");
            Logger.Instance.Log(string.Join("\n", libraryList));

            // Expands library folders if any
            var dwgFiles = ExpandLibraries(libraryList);

            Logger.Instance.Log($"\nFound {dwgFiles.Count} DWG Files");

            // (re-)validate those which have metadata folder already
            (var filesToIndex, var dwgMetaDataFolders) = ValidateFiles(dwgFiles);

            // Cleanup those whose source file no longer exists
            if (!opts.Partial)
            {
                CleanCache(dwgMetaDataFolders);
            }

            if (filesToIndex.Count == 0)
            {
                Logger.Instance.Log("No files to (re)index.");
                return;
            }

            Logger.Instance.Log("\nFilesToIndex:");
            Logger.Instance.Log(string.Join("\n", filesToIndex));

            IndexFiles(filesToIndex);
        }

        /// <summary>
        /// File entries are kept as given, without checking their extension. Folders contribute
        /// only their top-level files, and duplicates are not removed.
        /// </summary>
        private List<string> ExpandLibraries(List<string> libraryList)
        {
            var expanded = new List<string>();
            foreach (var lib in libraryList)
            {
                if (File.Exists(lib))
                {
                    expanded.Add(lib);
                }
                else if (Directory.Exists(lib))
                {
                    // The search pattern is only a coarse filter. The Where clause keeps just
                    // names ending in .dwg or .dwt, compared case-insensitively.
                    expanded.AddRange(Directory.EnumerateFiles(lib, "*.dw?", SearchOption.TopDirectoryOnly)
                        .Where(file => file.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".dwt", StringComparison.OrdinalIgnoreCase)));
                }
                else
                {
                    Logger.Instance.Log($"{lib} does not exist, skipped.");
                }
            }
            return expanded;
        }

        /// <summary>
        /// Returns the files to index together with the metadata folder of every input file, valid
        /// or not. CleanCache uses the full folder list to decide which folders survive. With
        /// SkipCheck set, every file is queued, but folders are still created and collected.
        /// </summary>
        private (List<string> filesToIndex, List<string> metaDataFolders) ValidateFiles(List<string> dwgFiles)
        {
            var dwgMetaDataFolders = new List<string>();
            var filesToIndex = new List<string>();
            foreach(var dwgFile in dwgFiles)
            {
                // Also creates the folder on disk, so every listed drawing has a metadata folder
                // after validation, even an empty one.
                var dwgMetaDataFolder = GetDrawingMetadataFolder(dwgFile);
                dwgMetaDataFolders.Add(dwgMetaDataFolder);

                // Skip valid ones
                if (!opts.SkipCheck && IsMetaDataValid(dwgMetaDataFolder, dwgFile))
                {
                    continue;
                }

                filesToIndex.Add(dwgFile);
            }
            return (filesToIndex, dwgMetaDataFolders);
        }

        /// <summary>
        /// A folder counts as valid only if result.json and encode.cbor both exist and
        /// Header.Checksum in result.json equals what Utils.SHA1Hash returns for the drawing file.
        /// Any read or parse error is logged and treated as invalid, so a corrupt result.json leads
        /// to reindexing instead of stopping the run.
        /// </summary>
        private bool IsMetaDataValid(string dwgMetaDataFolder, string dwgFile)
        {
            var resultJson = Path.Combine(dwgMetaDataFolder, "result.json");
            var blockEncode = Path.Combine(dwgMetaDataFolder, "encode.cbor");
            var resultJsonInfo = new FileInfo(resultJson);
            var blockEncodeInfo = new FileInfo(blockEncode);

            // Block metadata folder is not valid if result.json or encode.cbor is missing
            if (!resultJsonInfo.Exists || !blockEncodeInfo.Exists)
                return false;

            try
            {
                using var dwgCoreExport = JsonDocument.Parse(
                    File.ReadAllText(resultJson),
                    new JsonDocumentOptions()
                    );

                // GetProperty throws when Header or Checksum is absent, and the catch below turns
                // that into a false result.
                var checksum = dwgCoreExport.RootElement.GetProperty("Header").GetProperty("Checksum");

                // Checksum missing or mismatching requests export and encode
                var dwgChecksum = Utils.SHA1Hash(dwgFile);
                return checksum.GetString() == dwgChecksum;
            }
            catch (Exception e)
            {
                Logger.Instance.Log("DEBUG: read JSON error("+ resultJson +"): " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// In local mode the path is IndexRoot/Version/SHA-1 of the UTF-8 path bytes, so two
        /// spellings of one path get separate folders. Otherwise the folder sits beside the
        /// drawing: C:\lib\a.dwg with version v1 maps to C:\lib\.blocksMetadata\v1\a.dwg. The
        /// indexing steps call this again and get the same path.
        /// </summary>
        private string GetDrawingMetadataFolder(string dwgFile)
        {
            string dwgMetaDataFolder = null;
            // Local mode uses checksum of path as folder name
            if (opts.Local)
            {
                dwgMetaDataFolder = Path.Combine(opts.IndexRoot, opts.Version, Utils.SHA1Hash(Encoding.UTF8.GetBytes(dwgFile)));
            }
            // Cloud mode use .blocksMetadata/$version/ relative to file path
            else
            {
                dwgMetaDataFolder = Path.Combine(Path.GetDirectoryName(dwgFile), ".blocksMetadata", opts.Version, Path.GetFileName(dwgFile));
            }
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless.
            Directory.CreateDirectory(dwgMetaDataFolder);
            return dwgMetaDataFolder;
        }

        /// <summary>
        /// Groups the folders by parent, lists each parent's subfolders once, removes the ones in
        /// use, and recursively deletes the rest. For example, if parent .blocksMetadata\v1 holds
        /// a.dwg and old.dwg and only a.dwg is listed, old.dwg is deleted. Only parents holding at
        /// least one current drawing are scanned. In local mode that parent is the shared
        /// IndexRoot/Version folder.
        /// </summary>
        private void CleanCache(List<string> dwgMetaDataFolders)
        {
            var dwgRootToVersionFolders = new Dictionary<string, List<string>>();
            foreach(var dwgMetaDataFolder in dwgMetaDataFolders)
            {
                var dwgRootFolder = Path.GetDirectoryName(dwgMetaDataFolder);
                if (!dwgRootToVersionFolders.ContainsKey(dwgRootFolder))
                {
                    dwgRootToVersionFolders[dwgRootFolder] = new List<string>(Directory.GetDirectories(dwgRootFolder));
                }
                // List.Remove compares strings ordinally, so a folder survives only when
                // GetDirectories reports it with exactly the spelling of the computed path.
                dwgRootToVersionFolders[dwgRootFolder].Remove(dwgMetaDataFolder);
            }

            foreach(var excludeList in dwgRootToVersionFolders.Values)
            {
                excludeList.ForEach(folder =>
                {
                    Logger.Instance.Log("Deleting "+ folder);

                    // A failed delete is logged, and cleanup continues with the remaining folders.
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch(Exception e)
                    {
                        Logger.Instance.Log("Failed to delete "+folder+", "+e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Both branches are blocked on with Wait, so Run returns only after all exports and
        /// encodes finish. An exception escaping them surfaces wrapped in an AggregateException.
        /// </summary>
        private void IndexFiles(List<string> filesToIndex)
        {
            if (config.Mode == IndexPipelineConfiguration.BlockIndexMode.BatchedDrawing)
            {
                BatchIndex(filesToIndex).Wait();
            }
            else
            {
                PerDrawingProcess(filesToIndex).Wait();
            }
        }

        /// <summary>
        /// A background producer exports every drawing and queues its parsed representations, while
        /// this flow consumes them and sends batched encode requests. A batch is flushed when the
        /// count already gathered reaches EncodeBatchSize before the next drawing is added. With
        /// size 100 and drawings of 60, 50 and 30 representations, 60 and 50 make 110, so when the
        /// third arrives the first two are encoded together, and the third goes out as the
        /// remainder.
        /// </summary>
        private async Task BatchIndex(List<string> filesToIndex)
        {
            var eachDrawingdata = new BlockingCollection<FileBlockRepresentationData>();
            try
            {
                var producerTask = Task.Run(async () =>
                {
                    // All exports start together. A drawing whose export or parsing throws is
                    // reported on the console and never reaches a batch.
                    var indexTasks = filesToIndex.Select(async file =>
                    {
                        try
                        {
                            // Can run in parallel for throughput
                            var dwgMetaDataFolder = GetDrawingMetadataFolder(file);
                            await ExportBlocks(opts.EngineFolder, config.DasLocal.Exporter, config.CRXExporter, file, dwgMetaDataFolder, opts.ReportFolder);
                            var reprList = GetBlockRepresentations(file, GetResultJsonFile(dwgMetaDataFolder));
                            eachDrawingdata.Add(new FileBlockRepresentationData { DrawingPath = file, MetaDataFolder = dwgMetaDataFolder, Representations = reprList });
                            return Task.CompletedTask;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"extract {file} failed ({e.Message})");
                            return Task.CompletedTask;
                        }
                    });

                    await Task.WhenAll(indexTasks);

                    // Marking the queue complete only after every export has finished is what lets
                    // the consuming loop below end. Without it, the loop would wait forever.
                    eachDrawingdata.CompleteAdding();
                });

                var fileReprList = new List<FileBlockRepresentationData>();

                var count = 0;
                // Blocks while the queue is empty, and ends once adding is complete and every
                // queued item has been taken.
                foreach (var eachData in eachDrawingdata.GetConsumingEnumerable())
                {
                    // Encoding a full batch runs here while the producer keeps exporting and
                    // queueing further drawings.
                    if (count >= config.EncodeBatchSize)
                    {
                        await BlockEncoder(opts.EngineFolder, config.DasLocal.Encoder, fileReprList, opts.ReportFolder);
                        Logger.Instance.Log("Output: " + string.Join(",", fileReprList.Select(i => i.DrawingPath).ToList()));
                        fileReprList.Clear();
                        count = 0;
                    }

                    fileReprList.Add(eachData);
                    count += eachData.Representations.Count;
                }

                // Sends whatever is left after the queue closes. If no export succeeded, no encode
                // request is sent at all.
                if (fileReprList.Count > 0)
                {
                    await BlockEncoder(opts.EngineFolder, config.DasLocal.Encoder, fileReprList, opts.ReportFolder);
                    Logger.Instance.Log("Remain: " + string.Join(",", fileReprList.Select(i => i.DrawingPath).ToList()));
                }

                // Awaiting the producer last surfaces any exception it raised outside the per-file
                // handlers.
                await producerTask;
            }
            finally
            {
                eachDrawingdata?.Dispose();
            }
        }

        /// <summary>
        /// Each drawing is exported and then encoded from its own result.json. The two steps are
        /// sequential for one drawing but run in parallel across drawings. A failure in either step
        /// is printed, and the other drawings go on.
        /// </summary>
        private async Task PerDrawingProcess(List<string> fileList)
        {
            var tasks = fileList.Select(async file =>
            {
                try
                {
                    var dwgMetaDataFolder = GetDrawingMetadataFolder(file);

                    await ExportBlocks(opts.EngineFolder, config.DasLocal.Exporter, config.CRXExporter, file, dwgMetaDataFolder, opts.ReportFolder);
                    await BlockEncoder(opts.EngineFolder, config.DasLocal.Encoder, file, dwgMetaDataFolder, opts.ReportFolder);
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    Console.WriteLine($"extract {file} failed ({e.Message})");
                    return Task.CompletedTask;
                }
            });

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Copies a report into the report folder under its own file name, creating the folder when
        /// needed. Nothing happens when either path is empty or the report does not exist.
        /// File.Copy without overwrite throws if a file of that name is already there.
        /// </summary>
        private static void copyReportFile(string reportFolder, string reportFile)
        {
            if (!string.IsNullOrEmpty(reportFolder) && !string.IsNullOrEmpty(reportFile) && File.Exists(reportFile))
            {
                if (!Directory.Exists(reportFolder)) Directory.CreateDirectory(reportFolder);
                File.Copy(reportFile, Path.Combine(reportFolder, Path.GetFileName(reportFile)));
            }
        }

        /// <summary>
        /// Gets the service URL and API key from the launcher and sends a single export work item.
        /// The receive loop runs until the callback reports the item finished, and the socket is
        /// then closed.
        /// </summary>
        private static async Task ExportBlocks(string engineFolder, DasLocalConfiguration config, bool bUseCRX, string dwgFile, string dwgMetaDataFolder, string reportFolder)
        {
            (string Url, string ApiKey, var DasLocalProcess) = AcDasLocalLauncher.Instance.Launch(engineFolder, config);

            var wsUri = new Uri(Url);
            var client = new ClientWebSocket();
            await client.ConnectAsync(wsUri, CancellationToken.None);

            var workItem = new BlockExport_WorkItem(bUseCRX, ApiKey, dwgFile, dwgMetaDataFolder);
            // This dictionary, keyed by conversation id, is the state the receive callback updates
            // and checks.
            var exportBlockWorkItems = new Dictionary<string, WorkItem>() { { workItem.ConversationId, workItem } };
            var payload = workItem.Payload();
            Logger.Instance.Log(payload);
            var payloadBuf = new ArraySegment<byte>(Encoding.UTF8.GetBytes(payload));
            await client.SendAsync(payloadBuf, WebSocketMessageType.Text, true, CancellationToken.None);
            // Returns true only once every tracked item is eSuccess or eFailedInstructions. True
            // makes StartReceivingAsync close the socket and leave its loop, while a pending
            // status keeps it listening.
            await StartReceivingAsync(client, (conversationId, status, reportFile) =>
            {
                var exportBlockWorkItem = exportBlockWorkItems[conversationId];
                if (exportBlockWorkItem != null)
                    exportBlockWorkItem.Status = status;
                copyReportFile(reportFolder, reportFile);
                // returns false means the work is not done yet and don't need to close connection
                return exportBlockWorkItems.Values.All(i => (i.Status == WorkItemStatus.eSuccess) || (i.Status == WorkItemStatus.eFailedInstructions));
            });

            Console.WriteLine("ExportBlocks Done: " + dwgFile);
        }


        /// <summary>
        /// Batched overload. One work item covers every drawing of the batch, using representations
        /// already parsed by the producer. It follows the same send, receive and close protocol as
        /// ExportBlocks.
        /// </summary>
        private static async Task BlockEncoder(string engineFolder, DasLocalConfiguration config, List<FileBlockRepresentationData> fileReprList, string reportFolder)
        {
            (string Url, string ApiKey, var DasLocalProcess) = AcDasLocalLauncher.Instance.Launch(engineFolder, config);

            var wsUri = new Uri(Url);
            var client = new ClientWebSocket();
            await client.ConnectAsync(wsUri, CancellationToken.None);
            
            var encodeBlockWorkItems = new Dictionary<string, WorkItem>();
            var workItem = CreateDrawingEncodeWorkItem(fileReprList, ApiKey);
            encodeBlockWorkItems[workItem.ConversationId] = workItem;

            var payload = workItem.Payload();
            Logger.Instance.Log(payload);
            var payloadBuf = new ArraySegment<byte>(Encoding.UTF8.GetBytes(payload));
            await client.SendAsync(payloadBuf, WebSocketMessageType.Text, true, CancellationToken.None);
            await StartReceivingAsync(client, (conversationId, status, reportFile) =>
            {
                var encodeBlockWorkItem = encodeBlockWorkItems[conversationId];
                if (encodeBlockWorkItem != null)
                    encodeBlockWorkItem.Status = status;
                copyReportFile(reportFolder, reportFile);
                return encodeBlockWorkItems.Values.All(i => (i.Status == WorkItemStatus.eSuccess) || (i.Status == WorkItemStatus.eFailedInstructions));
            });

            Logger.Instance.Log("EncodeBlocks Done: " + string.Join(",", fileReprList.Select(i => i.DrawingPath).ToArray()));
        }

        /// <summary>
        /// Per-drawing overload. It reads the representations from the result.json that
        /// ExportBlocks wrote, so it must run after the export. A missing result.json yields an
        /// empty list, and the work item is still sent.
        /// </summary>
        private static async Task BlockEncoder(string engineFolder, DasLocalConfiguration config, string dwgFile, string dwgMetaDataFolder, string reportFolder)
        {
            (string Url, string ApiKey, var DasLocalProcess) = AcDasLocalLauncher.Instance.Launch(engineFolder, config);

            var wsUri = new Uri(Url);
            var client = new ClientWebSocket();
            await client.ConnectAsync(wsUri, CancellationToken.None);

            var encodeBlockWorkItems = new Dictionary<string, WorkItem>();
            string resultJson = GetResultJsonFile(dwgMetaDataFolder);
            var representations = GetBlockRepresentations(dwgFile, resultJson);
            var workItem = CreateDrawingEncodeWorkItem(dwgFile, representations, ApiKey, dwgMetaDataFolder);
            encodeBlockWorkItems[workItem.ConversationId] = workItem;

            var payload = workItem.Payload();
            Logger.Instance.Log(payload);
            var payloadBuf = new ArraySegment<byte>(Encoding.UTF8.GetBytes(payload));
            await client.SendAsync(payloadBuf, WebSocketMessageType.Text, true, CancellationToken.None);
            await StartReceivingAsync(client, (conversationId, status, reportFile) =>
            {
                var encodeBlockWorkItem = encodeBlockWorkItems[conversationId];
                if (encodeBlockWorkItem != null)
                    encodeBlockWorkItem.Status = status;
                copyReportFile(reportFolder, reportFile);
                return encodeBlockWorkItems.Values.All(i=>(i.Status == WorkItemStatus.eSuccess)||(i.Status == WorkItemStatus.eFailedInstructions));
            });

            Logger.Instance.Log("EncodeBlocks Done: " + dwgFile);
        }


        /// <summary>
        /// Both encode paths locate the export output through this helper. IsMetaDataValid builds
        /// the same path separately.
        /// </summary>
        private static string GetResultJsonFile(string dwgMetaDataFolder)
        {
            return Path.Combine(dwgMetaDataFolder, "result.json");
        }

        /// <summary>
        /// Newtonsoft leaves nested objects and arrays as JObject and JArray inside the dictionary.
        /// These helpers recursively replace them with Dictionary&lt;string, object&gt; and
        /// List&lt;object&gt;, so the 'as' casts in the parsing code below work. Scalar values are
        /// left as deserialized.
        /// </summary>
        static IDictionary<string, object> Deserialize(string data)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
            return DeserializeData(dict);
        }

        static IDictionary<string, object> DeserializeData(Dictionary<string, object> data)
        {
            // The keys are copied first so that values can be replaced while looping over them.
            var keys = data.Keys.ToArray();
            foreach (var key in keys)
            {
                var value = data[key];
                if (value is JObject)
                    data[key] = DeserializeData((JObject)value);
                else if (value is JArray)
                    data[key] = DeserializeData((JArray)value);
            }
            return data;
        }

        static IDictionary<string, object> DeserializeData(JObject data)
        {
            var dict = data.ToObject<Dictionary<string, object>>();
            return DeserializeData(dict);
        }

        /// <summary>
        /// Items of an array are converted in place, so nesting of any depth, such as arrays of
        /// arrays of objects, ends up as plain dictionaries and lists.
        /// </summary>
        static IList<object> DeserializeData(JArray data)
        {
            var list = data.ToObject<List<object>>();
            for (var i = 0; i < list.Count; ++i)
            {
                var item = list[i];
                if (item is JObject)
                    list[i] = DeserializeData((JObject)item);
                else if (item is JArray)
                    list[i] = DeserializeData((JArray)item);
            }
            return list;
        }


        private static BlockEncode_WorkItem CreateDrawingEncodeWorkItem(string dwgFileName, List<BlockRepresentationData> representations, string apiKey, string outputDir)
        {
            return new BlockEncode_WorkItem(apiKey, dwgFileName, representations, outputDir);
        }
        private static BlockEncode_WorkItem CreateDrawingEncodeWorkItem(List<FileBlockRepresentationData> fileRepresentations, string apiKey)
        {
            return new BlockEncode_WorkItem(apiKey, fileRepresentations);
        }

        /// <summary>
        /// Adds one entry per item of "represents", keyed by that item's key. Keys starting with
        /// '*' take the block's own handle as Handle, so "*U3" in a block whose handle is "1A"
        /// gives Handle "1A" while the dictionary key stays "*U3". The indexers throw when
        /// "handle", "represents", "code" or "svg" is missing. Items of tags and params that are
        /// not strings become null, and Svg is made absolute relative to the metadata folder.
        /// </summary>
        private static void GetBlockRepresentationsFromBlock(string folderPath, string blockName, Dictionary<string, object> blockValue, Dictionary<string, BlockRepresentationData> blocks)
        {
            var originHandle = blockValue["handle"] as string;
            var tags = (blockValue["tags"] as IList<object>)?.Select(t => t as string).ToList();
            var represents = blockValue["represents"] as Dictionary<string, object>;
            foreach (var rep in represents)
            {
                var key = rep.Key.StartsWith('*') ? originHandle : rep.Key;
                var repValue = rep.Value as Dictionary<string, object>;
                // The dictionary is shared across all blocks, so a later representation with the
                // same key replaces an earlier one.
                blocks[rep.Key] = new BlockRepresentationData
                {
                    BlockName = blockName,
                    Code = repValue["code"] as string,
                    Handle = key,
                    Tags = tags,
                    Params = (repValue["params"] as IList<object>)?.Select(p => p as string).ToList(),
                    Svg = Path.GetFullPath(Path.Join(folderPath, repValue["svg"] as string))
                };
            }
        }

        /// <summary>
        /// Returns an empty list when result.json is missing. Otherwise it gathers the
        /// representations of every entry under "Blocks", plus those under "Header" named after the
        /// drawing file. The result is ordered by Handle using the default string comparer.
        /// </summary>
        private static List<BlockRepresentationData> GetBlockRepresentations(string dwgFilePath, string resultJsonFile)
        {
            var blocks = new Dictionary<string, BlockRepresentationData>();
            if (!File.Exists(resultJsonFile))
                return blocks.Values.ToList();

            var data = File.ReadAllText(resultJsonFile);
            var result = Deserialize(data);
            // A null "Blocks" value gives an empty set, but a missing "Blocks" key makes the
            // indexer throw.
            var blockTypes = (result["Blocks"] != null) ? result["Blocks"] as Dictionary<string, object> : new Dictionary<string, object>();
            var dwgInfo = result["Header"] as Dictionary<string, object>;
            var embeddedBlocksPath = Path.GetDirectoryName(resultJsonFile);

            foreach (var blockReprs in blockTypes)
            {
                GetBlockRepresentationsFromBlock(embeddedBlocksPath, blockReprs.Key, blockReprs.Value as Dictionary<string, object>, blocks);
            }

            // The header is parsed like a block, so it must carry "handle", "tags" and
            // "represents" too.
            GetBlockRepresentationsFromBlock(embeddedBlocksPath, Path.GetFileName(dwgFilePath) ?? "", dwgInfo, blocks);

            return blocks.Values.OrderBy(repr => repr.Handle).ToList();
        }

        #region Websocket

        /// <summary>
        /// Reads messages until the socket has a close status. Each message is read in 8 KiB
        /// chunks, with text frames appended until EndOfMessage. Status messages are matched by
        /// regex, mapped to a WorkItemStatus and passed to the updater, and a true result from it
        /// closes the socket. A Close frame from the server sets CloseStatus, which ends the loop.
        /// </summary>
        private static async Task StartReceivingAsync(ClientWebSocket client, Func<string, WorkItemStatus, string, bool> updater)
        {
            while (!client.CloseStatus.HasValue)
            {
                string received_msg = null;

                var receiveBuffer = new byte[1024 * 8];
                var receivedResult = await client.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), CancellationToken.None);
                if (receivedResult.MessageType != WebSocketMessageType.Close)
                {
                    if (receivedResult.MessageType == WebSocketMessageType.Text)
                    {
                        // The result of each ReceiveAsync call contains the type of the message
                        // This example is extended to handle TEXT requests only
                        received_msg += Encoding.UTF8.GetString(receiveBuffer, 0, receivedResult.Count);
                    }
                    // The server can send multiple messages, so we'll loop until we get the entire payload.
                    while (!receivedResult.EndOfMessage)
                    {
                        receivedResult = await client.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), CancellationToken.None);

                        if (receivedResult.MessageType == WebSocketMessageType.Text)
                        {
                            received_msg += Encoding.UTF8.GetString(receiveBuffer, 0, receivedResult.Count);
                        }
                    }

                    // message returned from server
                    Logger.Instance.Log(received_msg);

                    // Check partial result
                    string PartialResults_Pattern = "{\"conversationId\":\"(?<conversationId>.+)\",\"action\":\"OutputFileReady\",\"data\":{\"url\":\"(?<PartialResultsOutputFile>.+)\",\"id\":\"(?<jobId>.+)\",\"name\":\"(?<PartialResultsName>.+)\"}.*}";
                    var partialResult = Regex.Match(received_msg, PartialResults_Pattern, RegexOptions.IgnoreCase);
                    if (partialResult.Success)
                    {
                        var converstionId = partialResult.Groups["conversationId"].Value;
                        var partialResultsOutputFile = partialResult.Groups["PartialResultsOutputFile"].Value;
                        var partialResultsName = partialResult.Groups["PartialResultsName"].Value;
                    }
                    // Check if final results out
                    string pattern = "{\"conversationId\":\"(?<conversationId>.+)\",\"action\":\"Status\",\"data\":{\"status\":\"(?<statusResult>\\w+)\",\".*}";
                    var matches = Regex.Match(received_msg, pattern, RegexOptions.IgnoreCase);
                    if (matches.Success)
                    {
                        var conversationId = matches.Groups["conversationId"].Value;
                        var status = matches.Groups["statusResult"].Value;

                        var reportUrl = "";
                        // Given
                        // {"conversationId":"c1","action":"Status","data":{"status":"success","reportUrl":"r.txt","x":1}},
                        // reportUrl becomes r.txt. The report pattern needs another field after
                        // reportUrl, or reportUrl stays empty.
                        if ((status == "success") || (status == "failedInstructions"))
                        {
                            var reportPattern = ".*,\"reportUrl\":\"(?<reportUrl>.+)\",.*";
                            var reportMatch = Regex.Match(received_msg, reportPattern, RegexOptions.IgnoreCase);
                            reportUrl = reportMatch.Groups["reportUrl"].Value;
                        }

                        // Defaults to eFailedInstructions, so any status value not named below
                        // also counts as finished.
                        WorkItemStatus wiStatus = WorkItemStatus.eFailedInstructions;
                        if (status == "pending")
                        {
                            wiStatus = WorkItemStatus.ePending;
                        }
                        else if (status == "success")
                        {
                            wiStatus = WorkItemStatus.eSuccess;
                        }
                        else if ((status == "failedInstructions") || (status == "cancelled"))
                        {
                            wiStatus = WorkItemStatus.eFailedInstructions;

                            // The report URL is read as a local file path and its contents
                            // printed. Read errors are swallowed, so a missing report does not
                            // stop the loop.
                            if (status == "failedInstructions")
                            {
                                //dump content
                                try
                                {
                                    var contents = File.ReadAllText(Path.GetFullPath(reportUrl));
                                    Console.WriteLine("failed workitem: " + contents);
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }

                        // A true result closes the socket normally. CloseStatus is then set, so
                        // the while condition ends the loop.
                        var bExist = updater(conversationId, wiStatus, reportUrl);
                        if (bExist)
                            await client.CloseAsync(WebSocketCloseStatus.NormalClosure, "completed", CancellationToken.None);
                    }
                }
                received_msg = null;
            }
        }
        #endregion
    }
}
