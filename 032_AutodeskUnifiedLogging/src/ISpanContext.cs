using System.Collections.Generic;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// Tracks the stack of spans for the current asynchronous flow.
    /// </summary>
    public interface ISpanContext {
        /// <summary>
        /// Gets the current span.
        /// </summary>
        Span CurrentSpan { get; }

        /// <summary>
        /// Gets or sets the stack of spans.
        /// </summary>
        ImmutableStack<Span> Spans { get; set; }

        /// <summary>
        /// Gets the log data added to every span.
        /// </summary>
        IReadOnlyDictionary<string, object> GlobalSpanLogData { get; }

        /// <summary>
        /// Pushes the specified head span identifier.
        /// </summary>
        /// <param name="headSpanId">The head span identifier.</param>
        /// <param name="callerSpanId">The caller span identifier.</param>
        /// <returns>The new span.</returns>
        Span Push(string headSpanId, string callerSpanId);

        /// <summary>
        /// Create a child span of the current span context - headspanid and callerspanid of
        /// the parent span context will be used to create current span
        /// </summary>
        /// <returns>The new span.</returns>
        Span Push();
    }
}
