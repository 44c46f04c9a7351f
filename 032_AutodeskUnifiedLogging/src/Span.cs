using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Extensions;
using Microsoft.Extensions.Logging;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// A span has a start/end time and an operation name.
    /// </summary>
    public sealed class Span : IDisposable {
        /// <summary>
        /// Read once per process; every span is tagged with this library's assembly version.
        /// </summary>
        private static readonly string FrameworkVersion = typeof(Span).GetTypeInfo().Assembly.GetName().Version.ToString();
        /// <summary>
        /// The stack as it was before this span was pushed; on dispose it is restored, which pops
        /// this span and anything pushed above it.
        /// </summary>
        private readonly ImmutableStack<Span> _bookmark;
        private readonly ISpanContext _context;
        private readonly ILogger _logger;
        private bool _disposed;
        private IDictionary<string, object> _logData;

        /// <summary>
        /// A dictionary of serialized properties that need to be serilized
        /// </summary>
        public IDictionary<string, object> Fields { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Span"/> class.
        /// </summary>
        /// <param name="context">The <see cref="ISpanContext"/> that is tracking this span.</param>
        /// <param name="bookmark">A snapshot of the stack of Spans, this bookmark should represent this Span.</param>
        /// <param name="logger">A logger instance that the span can use</param>
        public Span(ISpanContext context, ImmutableStack<Span> bookmark, ILogger logger) {
            // Only this constructor ties the span to a context; spans from the other constructor
            // never change a stack on dispose.
            Check.IsNotNull(context, nameof(context));
            Check.IsNotNull(bookmark, nameof(bookmark));
            _context = context;
            _bookmark = bookmark;
            _logger = logger;
            // Assigning through the property also stores the same dictionary in Fields, so entries
            // added to LogData later are part of the logged object.
            LogData = new Dictionary<string, object>();
            // Default status is Information, so a span is logged at that level unless changed.
            TagStatus = TagStatus.Information;
            TagUlVersion = FrameworkVersion;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Span"/> class.
        /// </summary>
        /// <param name="logger">A logger instance to output data to.</param>
        public Span(ILogger logger) {
            _logger = logger;
            LogData = new Dictionary<string, object>();
            TagStatus = TagStatus.Information;
            TagUlVersion = FrameworkVersion;
        }

        /// <summary>
        /// Gets or sets the Caller span id.
        /// </summary>
        public string CtxCallerSpanId {
            get {
                // A missing key yields null. The cast throws if a non-string value was stored
                // under this key directly through Fields.
                Fields.TryGetValue(UnifiedLoggingFields.CtxCallerSpanId, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxCallerSpanId] = value;
        }

        /// <summary>
        /// Gets or sets the Head span id.
        /// </summary>
        public string CtxHeadSpanId {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.CtxHeadSpanId, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxHeadSpanId] = value;
        }

        /// <summary>
        /// Gets or sets the Oxygen id.
        /// </summary>
        public string CtxOxygenId {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.CtxOxygenId, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxOxygenId] = value;
        }

        /// <summary>
        /// Gets or sets the UL Scope.
        /// </summary>
        public string CtxScope {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.CtxScope, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxScope] = value;
        }

        /// <summary>
        /// Gets or sets the UL Source.
        /// </summary>
        public string CtxSource {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.CtxSource, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxSource] = value;
        }

        /// <summary>
        /// Gets or sets the Workflow id.
        /// </summary>
        public string CtxWorkflowId {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.CtxWorkflowId, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.CtxWorkflowId] = value;
        }

        /// <summary>
        /// Gets or sets the log data.
        /// </summary>
        public IDictionary<string, object> LogData {
            get => _logData;
            // Fields and _logData always refer to the same dictionary; replacing LogData replaces
            // the logged entry too.
            set => Fields[UnifiedLoggingFields.LogData] = _logData = value;
        }

        /// <summary>
        /// Gets or sets the UL Operation.
        /// </summary>
        public string Operation {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.Operation, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.Operation] = value;
        }

        /// <summary>
        /// Gets or sets the Span duration.
        /// </summary>
        public long SpanDuration {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.SpanDuration, out var res);
                // A missing value reads as 0, so a span never given a start time reports a
                // duration equal to the full epoch time.
                return res == null ? 0 : (long) res;
            }
            set => Fields[UnifiedLoggingFields.SpanDuration] = value;
        }

        /// <summary>
        /// Gets or sets the Span Id.
        /// </summary>
        public string SpanId {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.SpanId, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.SpanId] = value;
        }

        /// <summary>
        /// Gets or sets the Span start time.
        /// </summary>
        public long SpanStart {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.SpanStart, out var res);
                return res == null ? 0 : (long) res;
            }
            set => Fields[UnifiedLoggingFields.SpanStart] = value;
        }

        /// <summary>
        /// Gets or sets the UL Tag status.
        /// </summary>
        public TagStatus TagStatus {
            get {
                // Null only when the key was removed from Fields directly; the constructors always
                // set a status.
                if (!Fields.TryGetValue(UnifiedLoggingFields.TagStatus, out var res)) {
                    return null;
                }

                // Stored as its name text; parsing a name that is not one of the known statuses
                // throws InvalidCastException.
                return (TagStatus) res.ToString();
            }
            // Setting null stores a null value, and the getter would then throw on res.ToString().
            set => Fields[UnifiedLoggingFields.TagStatus] = value?.ToString();
        }

        /// <summary>
        /// Gets or sets the UL Version.
        /// </summary>
        public string TagUlVersion {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.TagUlVersion, out var res);
                return ((string) res);
            }
            set => Fields[UnifiedLoggingFields.TagUlVersion] = value;
        }

        /// <summary>
        /// Gets or sets the Timestamp epoch.
        /// </summary>
        public long TimestampEpoch {
            get {
                Fields.TryGetValue(UnifiedLoggingFields.TimestampEpoch, out var res);
                return res == null ? 0 : (long) res;
            }
            set => Fields[UnifiedLoggingFields.TimestampEpoch] = value;
        }

        /// <summary>
        /// Allows you to explicitly skip the logging of a span
        /// </summary>
        public bool ShouldSkipLogging { get; set; }

        /// <inheritdoc />
        public void Dispose() {
            // A second Dispose neither restamps the times nor pops the stack again, so nested
            // using blocks cannot double log.
            if (_disposed) {
                return;
            }

            _disposed = true;
            // Milliseconds since the Unix epoch. For example, a start of 1000 and an end of 1250
            // give a duration of 250.
            var span = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            TimestampEpoch = span;
            SpanDuration = span - SpanStart;
            // The stack is restored before the logging checks, so even a skipped span leaves the
            // current flow.
            UpdateSpanContext();
            if (SkipLogging()) {
                return;
            }

            // The span object itself is the structured {@span} argument; a logger that honours the
            // @ prefix serialises its public properties, Fields among them.
            switch (TagStatus.LogLevel) {
                case LogLevel.None:
                    break;
                case LogLevel.Information:
                    _logger.LogInformation("{@span}", this);
                    break;
                case LogLevel.Critical:
                    _logger.LogCritical("{@span}", this);
                    break;
                case LogLevel.Debug:
                    _logger.LogDebug("{@span}", this);
                    break;
                case LogLevel.Error:
                    _logger.LogError("{@span}", this);
                    break;
                case LogLevel.Trace:
                    _logger.LogTrace("{@span}", this);
                    break;
                case LogLevel.Warning:
                    _logger.LogWarning("{@span}", this);
                    break;
            }
        }

        /// <summary>
        /// Setting the bookmark pops this span even if it was not on top, dropping any spans pushed
        /// after it in this flow.
        /// </summary>
        private void UpdateSpanContext() {
            if (_context != null) {
                _context.Spans = _bookmark;
            }
        }

        /// <summary>
        /// A null logger, an explicit opt-out or status None all suppress output; the timestamps
        /// are still written.
        /// </summary>
        private bool SkipLogging() {
            if (ShouldSkipLogging) {
                return true;
            }

            if (_logger == null) {
                return true;
            }

            if (TagStatus.LogLevel == LogLevel.None) {
                return true;
            }

            return false;
        }
    }
}
