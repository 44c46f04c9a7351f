namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// Logging Header names shared used to get/populate values into/from HTTP calls.
    /// </summary>
    public static class LoggingHeaderNames {
        /// <summary>
        /// The header UL prefix
        /// </summary>
        public static readonly string HeaderUlPrefix = "x-ads-ul-";

        /// <summary>
        /// The header UL context prefix
        /// </summary>
        public static readonly string HeaderUlCtxPrefix = $"{HeaderUlPrefix}ctx-";

        /// <summary>
        /// The header UL TAG prefix
        /// </summary>
        public static readonly string HeaderUlTagPrefix = $"{HeaderUlPrefix}tag-";

        /// <summary>
        /// HTTP header name used to transfer the Head span ID
        /// </summary>
        public static readonly string HeadSpanId = $"{HeaderUlCtxPrefix}head-span-id";

        /// <summary>
        /// HTTP header name used to transfer the Caller span ID
        /// </summary>
        public static readonly string CallerSpanId = $"{HeaderUlCtxPrefix}caller-span-id";

        /// <summary>
        /// HTTP header name used to transfer the Oxygen ID
        /// </summary>
        public static readonly string OxygenId = $"{HeaderUlCtxPrefix}oxygen-id";

        /// <summary>
        /// HTTP header name used to transfer the Source
        /// </summary>
        public static readonly string Source = $"{HeaderUlTagPrefix}source";
        
        /// <summary>
        /// HTTP header name used to transfer the Workflow id
        /// </summary>
        public static readonly string WorkFlowId = $"{HeaderUlCtxPrefix}workflow-id";

    }
}
