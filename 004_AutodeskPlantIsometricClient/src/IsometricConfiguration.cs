/*
 * Holds retry, parallelism and batch-size limits with fixed defaults, plus the REST and OAuth
 * settings, which stay null until the caller sets them.
 */
using Autodesk.Http;

namespace Autodesk.Plant.Isometric.Client
{
    public class IsometricConfiguration
    {
        public IsometricConfiguration()
        {
            // Defaults are 10 upload retries, 50 parallel uploads, 3 generic retries and 50 PCF
            // files per batch.
            this.UploadFileRetryTimes = 10;
            this.MaxParallelUploadingQty = 50;
            this.GenericRetryTimes = 3;
            this.MaxPcfFileQtyInBatch = 50;
        }
        public int UploadFileRetryTimes { get; set; }

        public int MaxParallelUploadingQty { get; set; }

        public int GenericRetryTimes { get; set; }

        public int MaxPcfFileQtyInBatch { get; set; }

        public RestClientOptions IsometricRestOptions { get; set; }

        public PipelineOptions OauthConfig { get; set; }
    }
}
