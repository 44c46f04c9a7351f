/*
 * Adapts a Core.ILogger to Microsoft.Extensions.Logging.ILogger so callers written against the
 * newer interface can log through the wrapped logger. Each call first turns the incoming level
 * into a Data.LogLevel with MapLogLevel, so IsEnabled and Log agree on which levels pass.
 * BeginScope returns null, so scopes add nothing to messages.
 */
using System;

namespace Autodesk.ProcessPower.Iso.CloudManager
{
    // wraps old logger, let new code can use new ILogger interface
    internal class DesktopLoggerWrapper : Microsoft.Extensions.Logging.ILogger
    {
        private readonly Core.ILogger _logger;

        public DesktopLoggerWrapper(Core.ILogger log)
        {
            _logger = log;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            return _logger.IsEnabled(MapLogLevel(logLevel));
        }

        /// <summary>
        /// Trace and Debug both become Verbose, and Critical becomes Fatal. None and any unknown
        /// value also become Verbose, so None is treated as the lowest level rather than as off.
        /// </summary>
        private static Data.LogLevel MapLogLevel(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Microsoft.Extensions.Logging.LogLevel.Trace:
                    return Data.LogLevel.Verbose;
                case Microsoft.Extensions.Logging.LogLevel.Debug:
                    return Data.LogLevel.Verbose;
                case Microsoft.Extensions.Logging.LogLevel.Information:
                    return Data.LogLevel.Info;
                case Microsoft.Extensions.Logging.LogLevel.Warning:
                    return Data.LogLevel.Warning;
                case Microsoft.Extensions.Logging.LogLevel.Error:
                    return Data.LogLevel.Error;
                case Microsoft.Extensions.Logging.LogLevel.Critical:
                    return Data.LogLevel.Fatal;
                case Microsoft.Extensions.Logging.LogLevel.None:
                    return Data.LogLevel.Verbose;
                default:
                    return Data.LogLevel.Verbose;
            }
        }
        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The raw state object is handed to Message, not the formatter's text. The exception
            // and eventId are not forwarded, so they do not reach the wrapped logger.
            _logger.Message(MapLogLevel(logLevel), state);
        }
    }
}
