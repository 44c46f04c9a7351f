namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// Represents the result of an engine operation with log file path and output log file path, i.e. PCFReader.LogSummary.log
    /// </summary>
    public class OperationResult
    {
        /// <summary>
        /// Gets or sets the status of the operation.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the log file path associated with the operation.
        /// </summary>
        public string LogFilePath { get; set; }
        /// <summary>
        /// Passed through as the controller reports it, whereas LogFilePath may already be joined
        /// to the working directory.
        /// </summary>
        public string OutputLogFilePath { get; set; }

        public OperationResult()
        {
        }
        public OperationResult(bool status, string logFilePath, string outputLogFilePath)
        {
            Status = status;
            LogFilePath = logFilePath;
            OutputLogFilePath = outputLogFilePath;
        }
    }
}
