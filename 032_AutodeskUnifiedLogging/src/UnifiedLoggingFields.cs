namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// Logging fields used within the UL framework.
    /// </summary>
    public static class UnifiedLoggingFields {
        /// <summary>
        /// The caller span id
        /// </summary>
        public static readonly string CtxCallerSpanId = "ul-ctx-caller-span-id";

        /// <summary>
        /// The head span id
        /// </summary>
        public static readonly string CtxHeadSpanId = "ul-ctx-head-span-id";

        /// <summary>
        /// The Oxygen id
        /// </summary>
        public static readonly string CtxOxygenId = "ul-ctx-oxygen-id";

        /// <summary>
        /// The UL scope
        /// </summary>
        public static readonly string CtxScope = "ul-ctx-scope";

        /// <summary>
        /// The UL source
        /// </summary>
        public static readonly string CtxSource = "ul-ctx-source";

        /// <summary>
        /// The workflow id
        /// </summary>
        public static readonly string CtxWorkflowId = "ul-ctx-workflow-id";

        /// <summary>
        /// The log data
        /// </summary>
        public static readonly string LogData = "ul-log-data";

        /// <summary>
        /// The UL operation
        /// </summary>
        public static readonly string Operation = "ul-operation";

        /// <summary>
        /// The span duration
        /// </summary>
        public static readonly string SpanDuration = "ul-span-duration";

        /// <summary>
        /// The span id
        /// </summary>
        public static readonly string SpanId = "ul-span-id";

        /// <summary>
        /// The span start time
        /// </summary>
        public static readonly string SpanStart = "ul-span-start";

        /// <summary>
        /// The UL tag status
        /// </summary>
        public static readonly string TagStatus = "ul-tag-status";

        /// <summary>
        /// The UL version
        /// </summary>
        public static readonly string TagUlVersion = "ul-tag-ul-version";

        /// <summary>
        /// Time stamp of when the log should be stored
        /// </summary>
        public static readonly string TimestampEpoch = "ul-timestamp-epoch";
    }
}
