using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Autodesk.Extensions;
using Microsoft.Extensions.Logging;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// Tracks the stack of spans for the current asynchronous flow.
    /// </summary>
    public class SpanContext : ISpanContext {
        /// <summary>
        /// Version of the Trace Identifier. Should only be updated when Trace Identifer itself is updated.
        /// </summary>
        public static readonly string TraceIdVersion = "1";
        /// <summary>
        /// Static, so every SpanContext instance shares one stack per async flow. Changes made in a
        /// child flow do not flow back to the caller.
        /// </summary>
        private static readonly AsyncLocal<ImmutableStack<Span>> Data = new AsyncLocal<ImmutableStack<Span>>();
        private readonly ILogger<SpanContext> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpanContext"/> class.
        /// </summary>
        /// <param name="loggerFactory">The factory used to create the logger of the spans.</param>
        public SpanContext(ILoggerFactory loggerFactory) : this(loggerFactory, null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpanContext"/> class.
        /// </summary>
        /// <param name="loggerFactory">The factory used to create the logger of the spans.</param>
        /// <param name="globalSpanLogData">The log data added to every span.</param>
        public SpanContext(ILoggerFactory loggerFactory, IDictionary<string, object> globalSpanLogData) {
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            _logger = loggerFactory.CreateLogger<SpanContext>();
            // The given dictionary is wrapped, not copied, so later changes by the caller show
            // through; null becomes empty.
            GlobalSpanLogData =
                new ReadOnlyDictionary<string, object>(globalSpanLogData ?? new Dictionary<string, object>());
        }

        /// <summary>
        /// Gets the current span.
        /// </summary>
        public Span CurrentSpan => GetOrCreateSpanStack().Top;

        /// <inheritdoc />
        public Span Push(string headSpanId, string callerSpanId) {
            // Ensures Spans is non-null before the new span keeps it as its bookmark.
            var stack = GetOrCreateSpanStack();
            var now = DateTimeOffset.UtcNow;
            var span = new Span(this, stack, _logger) {
                CtxHeadSpanId = string.IsNullOrWhiteSpace(headSpanId)
                    ? SpanIdUtility.GenerateHeadSpanId(now)
                    : headSpanId,
                CtxCallerSpanId = callerSpanId,
                SpanId = SpanIdUtility.GenerateSpanId(),
                SpanStart = now.ToUnixTimeMilliseconds()
            };
            // Global entries only fill gaps, so keys the span already has are kept; a fresh span
            // starts empty, so in practice all are copied.
            foreach (var kvp in GlobalSpanLogData) {
                if (!span.LogData.ContainsKey(kvp.Key)) {
                    span.LogData.Add(kvp.Key, kvp.Value);
                }
            }

            Spans = stack.Push(span);
            return span;
        }

        /// <inheritdoc />
        public Span Push() {
            // With an empty stack Top is default, so the first span in a flow starts a new head id
            // and has no caller.
            var parentSpan = CurrentSpan;
            if (parentSpan == null) {
                return Push(null, null);
            }

            // A child keeps the parent's head id and records the parent's span id as its caller,
            // linking the trace.
            return Push(
                parentSpan.CtxHeadSpanId,
                parentSpan.SpanId);
        }

        /// <summary>
        /// Gets or sets the stack of spans of the current asynchronous flow.
        /// </summary>
        public ImmutableStack<Span> Spans {
            get => Data.Value;
            set => Data.Value = value;
        }

        /// <summary>
        /// Gets the log data added to every span.
        /// </summary>
        public IReadOnlyDictionary<string, object> GlobalSpanLogData { get; }

        /// <summary>
        /// AsyncLocal starts as null in a new flow, so the first access installs the shared Empty
        /// stack.
        /// </summary>
        private ImmutableStack<Span> GetOrCreateSpanStack() {
            var stack = Spans;
            if (stack != null) {
                return stack;
            }

            stack = ImmutableStack<Span>.Empty;
            Spans = stack;
            return stack;
        }
    }
}
