using System;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Logs the message with the exception that caused it.
        /// </summary>
        public static void Message(this ILogger log, LogLevel level, string message, Exception exception) =>
            log.Message(level, exception == null ? message : message + Environment.NewLine + exception);
    }
}
