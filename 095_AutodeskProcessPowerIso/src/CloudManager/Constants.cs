/*
 * Holds fixed settings for the cloud manager: folder names, retry counts, and paired default and
 * limit values for polling parallelism, polling period and polling timeout.
 */
namespace Autodesk.ProcessPower.Iso.CloudManager
{
    public static class Constants
    {
        public static readonly string ProdIsosFolderName = "ProdIsos";

        public static readonly string DrawingFolderName = "Drawings";

        public static readonly int DownloadFileRetryCount = 3;

        public static readonly int PollingRetryCount = 3;

        public static readonly int DefaultMaxParallelPolling = 50;
        public static readonly int MaxParallelPollingUpLimit = 50;

        public static readonly int PollingPeriodInSecondsDownLimit = 30;
        public static readonly int DefaultPollingPeriodInSeconds = 30;

        public static readonly int PollingTimeoutInHoursUpLimit = 2;
        public static readonly int DefaultPollingTimeoutInHours = 2;

        /// <summary>
        /// Unlike the fields above, this one is not readonly; IsoRetrys uses it both as its retry
        /// count and inside its wait caps.
        /// </summary>
        public static int GenericRetryCount = 10;
    }
}
