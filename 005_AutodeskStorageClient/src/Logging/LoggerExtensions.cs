using Autodesk.Extensions;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client.Logging
{
    /// <summary>Provides basic and useful extension methods for <see cref="ILogger"/>s.</summary>
    public static class LoggerExtensions
    {

        /// <summary>Sends an <see cref="LogLevel.Debug"/> log to the logger.</summary>
        /// <param name="logger">The logger impacted by this operation.</param>
        /// <param name="id">The ID of the event, so it can be easily filtered in production environments.</param>
        /// <param name="message">The message template string describing what is happening.</param>
        /// <param name="args">Any additional structured logging values, should not be object graphs.</param>
        public static void LogDebug(this ILogger logger, LogId id, string message, params object[] args)
        {
            Check.IsNotNull(logger, nameof(logger));
            // Both the numeric id and the name come from the LogId value's attributes, so events
            // can be filtered by either one.
            logger.LogDebug(new EventId(EventIdEnum<LogId>.GetId(id), EventIdEnum<LogId>.GetName(id)), message, args);
        }
    }
}
