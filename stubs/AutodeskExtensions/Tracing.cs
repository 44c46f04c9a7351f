// Stands in for the maker's Autodesk.Extensions.OpenTracing: internal spans with tags, written to the log when they end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Autodesk.Extensions.OpenTracing
{
    public abstract class OpenTag<T>
    {
        protected OpenTag(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public sealed class OpenStringTag : OpenTag<string>
    {
        public OpenStringTag(string key) : base(key) { }
    }

    public sealed class OpenDoubleTag : OpenTag<double?>
    {
        public OpenDoubleTag(string key) : base(key) { }
    }

    public interface IOpenTracingScope : IDisposable
    {
        string OperationName { get; }

        IReadOnlyDictionary<string, object> Tags { get; }

        void TagWith<T>(OpenTag<T> tag, T value);

        // Tags the span with the error; false, so it can sit in a catch filter without catching.
        bool IgnoreAndTag(Exception exception);
    }

    public interface IOpenInternalTracer
    {
        IOpenTracingScope CreateActiveInternalSpan(string operationName);
    }

    public class OpenInternalTracer : IOpenInternalTracer
    {
        private readonly ILogger _logger;

        public OpenInternalTracer(ILoggerFactory loggerFactory)
        {
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            _logger = loggerFactory.CreateLogger<OpenInternalTracer>();
        }

        public IOpenTracingScope CreateActiveInternalSpan(string operationName) => new Scope(operationName, _logger);

        private sealed class Scope : IOpenTracingScope
        {
            private readonly Dictionary<string, object> _tags = new Dictionary<string, object>();
            private readonly Stopwatch _watch = Stopwatch.StartNew();
            private readonly ILogger _logger;

            public Scope(string operationName, ILogger logger)
            {
                OperationName = operationName;
                _logger = logger;
            }

            public string OperationName { get; }

            public IReadOnlyDictionary<string, object> Tags => _tags;

            public void TagWith<T>(OpenTag<T> tag, T value) => _tags[tag.Key] = value;

            public bool IgnoreAndTag(Exception exception)
            {
                _tags["error"] = true;
                _tags["error.message"] = exception?.Message;
                return false;
            }

            public void Dispose()
            {
                _watch.Stop();
                _logger.LogDebug("Span {Operation} took {Milliseconds} ms with tags {@Tags}", OperationName, _watch.ElapsedMilliseconds, _tags);
            }
        }
    }
}
