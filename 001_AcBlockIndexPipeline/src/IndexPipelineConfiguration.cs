using AcDasLocalLauncherLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AcBlockIndexPipeline
{
    /// <summary>
    /// How the pipeline drives the servers; read from a JSON file such as AcDasLocalLauncher.ConfigFile.
    /// </summary>
    public class IndexPipelineConfiguration
    {
        public enum BlockIndexMode
        {
            /// <summary>
            /// Every drawing is exported, then the representations are encoded in batches of several drawings.
            /// </summary>
            BatchedDrawing,
            /// <summary>
            /// Each drawing is exported and then encoded on its own.
            /// </summary>
            PerDrawing
        }

        /// <summary>
        /// The server settings for the two steps.
        /// </summary>
        public class DasLocalServerConfigurations
        {
            public DasLocalConfiguration Exporter { get; set; } = new DasLocalConfiguration();
            public DasLocalConfiguration Encoder { get; set; } = new DasLocalConfiguration();
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public BlockIndexMode Mode { get; set; } = BlockIndexMode.BatchedDrawing;

        public DasLocalServerConfigurations DasLocal { get; set; } = new DasLocalServerConfigurations();

        /// <summary>
        /// Export with the engine's CRX module rather than its script.
        /// </summary>
        public bool CRXExporter { get; set; }

        /// <summary>
        /// Number of representations after which a batch is sent to the encoder.
        /// </summary>
        public int EncodeBatchSize { get; set; } = 100;
    }
}
