namespace Autodesk.Plant.Isometric.Client.Entities
{
    /// <summary>
    /// The outcome of downloading one result file: where it is (or would be) and what happened.
    /// </summary>
    public class DownloadPcfResultsFileResponse
    {
        public bool Success { get; set; }

        public string Path { get; set; }

        public string Message { get; set; }
    }
}
