using Newtonsoft.Json;

namespace AcBlockIndexPipeline
{
    internal enum WorkItemStatus
    {
        ePending,
        eSuccess,
        eFailedInstructions
    }

    /// <summary>
    /// A job posted to a server over its web socket; the server's Status messages name it by ConversationId.
    /// </summary>
    internal abstract class WorkItem
    {
        protected WorkItem(string activityId, string apiKey)
        {
            ActivityId = activityId;
            ApiKey = apiKey;
        }

        public string ConversationId { get; } = Guid.NewGuid().ToString();
        public WorkItemStatus Status { get; set; } = WorkItemStatus.ePending;
        public string ActivityId { get; }
        public string ApiKey { get; }

        protected abstract object Arguments();

        /// <summary>
        /// The text message that posts this work item.
        /// </summary>
        public string Payload()
        {
            return JsonConvert.SerializeObject(new
            {
                conversationId = ConversationId,
                action = "post-workitem",
                data = new { activityId = ActivityId, apiKey = ApiKey, arguments = Arguments() }
            });
        }
    }

    /// <summary>
    /// Exports a drawing's blocks: result.json and the representations' svg files into its metadata folder.
    /// </summary>
    internal class BlockExport_WorkItem : WorkItem
    {
        private readonly bool useCRX;
        private readonly string dwgFile;
        private readonly string outputFolder;

        public BlockExport_WorkItem(bool useCRX, string apiKey, string dwgFile, string outputFolder)
            : base("BlockExport", apiKey)
        {
            this.useCRX = useCRX;
            this.dwgFile = dwgFile;
            this.outputFolder = outputFolder;
        }

        protected override object Arguments()
        {
            return new { useCRX, drawing = dwgFile, outputFolder };
        }
    }

    /// <summary>
    /// Encodes the representations of one or more drawings: encode.cbor into each drawing's metadata folder.
    /// </summary>
    internal class BlockEncode_WorkItem : WorkItem
    {
        private readonly List<FileBlockRepresentationData> fileRepresentations;

        public BlockEncode_WorkItem(string apiKey, string dwgFile, List<BlockRepresentationData> representations, string outputFolder)
            : this(apiKey, new List<FileBlockRepresentationData> { new FileBlockRepresentationData { DrawingPath = dwgFile, MetaDataFolder = outputFolder, Representations = representations } })
        {
        }

        public BlockEncode_WorkItem(string apiKey, List<FileBlockRepresentationData> fileRepresentations)
            : base("BlockEncode", apiKey)
        {
            this.fileRepresentations = fileRepresentations;
        }

        protected override object Arguments()
        {
            return new
            {
                drawings = fileRepresentations.Select(file => new { drawing = file.DrawingPath, outputFolder = file.MetaDataFolder, representations = file.Representations })
            };
        }
    }
}
