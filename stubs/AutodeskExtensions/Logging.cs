// Stands in for the maker's Autodesk.Extensions.Logging helpers: caller-location scopes and exception logging.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Autodesk.Extensions.Logging
{
    public sealed class CallerLocation
    {
        private CallerLocation(string memberName, string filePath, int lineNumber)
        {
            MemberName = memberName;
            FilePath = filePath;
            LineNumber = lineNumber;
        }

        public string MemberName { get; }

        public string FilePath { get; }

        public int LineNumber { get; }

        public static CallerLocation Here([CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0) =>
            new CallerLocation(memberName, filePath, lineNumber);

        public override string ToString() => $"{MemberName} ({System.IO.Path.GetFileName(FilePath)}:{LineNumber})";
    }

    public static class LoggerExtensions
    {
        public static IDisposable WithScope(this ILogger logger, CallerLocation location)
        {
            Check.IsNotNull(logger, nameof(logger));
            return logger.BeginScope(new Dictionary<string, object>
            {
                { "CallerMemberName", location?.MemberName },
                { "CallerFilePath", location?.FilePath },
                { "CallerLineNumber", location?.LineNumber },
            }) ?? new EmptyScope();
        }

        private sealed class EmptyScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}

namespace Autodesk.Extensions
{
    using Autodesk.Extensions.Logging;

    public static class CallSiteLoggerExtensions
    {
        // The same logger, with the calling member opened as a scope around each entry written through it.
        public static ILogger WithCallSite(this ILogger logger, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0) =>
            new CallSiteLogger(logger, CallerLocation.Here(memberName, filePath, lineNumber));

        public static void LogException(this ILogger logger, string message, Exception exception)
        {
            Check.IsNotNull(logger, nameof(logger));
            logger.LogError(exception, message);
        }

        private sealed class CallSiteLogger : ILogger
        {
            private readonly ILogger _inner;
            private readonly CallerLocation _location;

            public CallSiteLogger(ILogger inner, CallerLocation location)
            {
                Check.IsNotNull(inner, nameof(inner));
                _inner = inner;
                _location = location;
            }

            public IDisposable BeginScope<TState>(TState state) => _inner.BeginScope(state);

            public bool IsEnabled(LogLevel logLevel) => _inner.IsEnabled(logLevel);

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                using (_inner.WithScope(_location)) _inner.Log(logLevel, eventId, state, exception, formatter);
            }
        }
    }
}
