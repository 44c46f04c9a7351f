namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// The available logging fields name
    /// </summary>
    public static class LogDataFields {
        /// <summary>
        /// Defines the significance of the log Message
        /// </summary>
        public static readonly string Debug = "DEBUG";

        /// <summary>
        /// Defines the significance of the log Message
        /// </summary>
        public static readonly string Error = "ERROR";

        /// <summary>
        /// Defines the significance of the log Message
        /// </summary>
        public static readonly string Info = "INFO";

        /// <summary>
        /// The method name of the calling function
        /// </summary>
        public static readonly string MethodName = "method_name";

        /// <summary>
        /// Defines the significance of the log Message
        /// </summary>
        public static readonly string Significance = "significance";

        /// <summary>
        /// Defines the significance of the log Message
        /// </summary>
        public static readonly string Warn = "WARN";

        /// <summary>
        /// The method name of the calling function
        /// </summary>
        public static readonly string OperationName = "method_name";

        /// <summary>
        /// The retry count
        /// </summary>
        public static readonly string NumRetries = "num_retries";

        /// <summary>
        /// The stack trace string for an error
        /// </summary>
        public static readonly string StackTrace = "stack_trace";

        /// <summary>
        /// The source file name
        /// </summary>
        public static readonly string SourceFile = "source_file";

        /// <summary>
        /// The source line number
        /// </summary>
        public static readonly string SourceLineNumber = "source_line_number";

        /// <summary>
        /// The function name. If anonymous, refer to module_name and source_line_number
        /// </summary>
        public static readonly string Function = "function";

        /// <summary>
        /// The function params stringified and separated by a space
        /// </summary>
        public static readonly string FunctionParams = "function_parameters";

        /// <summary>
        /// The 'class name' associated with a module, mixin, function etc.
        /// </summary>
        public static readonly string ModuleName = "module_name";

        /// <summary>
        /// The log message
        /// </summary>
        public static readonly string Message = "message";

        /// <summary>
        /// The prefix of the HTTP fields
        /// </summary>
        public static readonly string HttpFacetPrefix = "http_";

        /// <summary>
        /// HTTP Url
        /// </summary>
        public static readonly string HttpRequestUrl = $"{HttpFacetPrefix}url";

        /// <summary>
        /// HTTP Request Length
        /// </summary>
        public static readonly string HttpRequestLength = $"{HttpFacetPrefix}request_len";

        /// <summary>
        /// HTTP Request Verb
        /// </summary>
        public static readonly string HttpRequestMethod = $"{HttpFacetPrefix}method";

        /// <summary>
        /// (Only in Access logger) HTTP Request IP
        /// </summary>
        public static readonly string HttpRequestIp = $"{HttpFacetPrefix}remoteip";

        /// <summary>
        /// HTTP Response Code
        /// </summary>
        public static readonly string HttpResponseCode = $"{HttpFacetPrefix}response_code";

        /// <summary>
        /// HTTP Request Headers
        /// </summary>
        public static readonly string HttpRequestHeaders = $"{HttpFacetPrefix}request_headers";

        /// <summary>
        /// HTTP Form Params
        /// </summary>
        public static readonly string HttpFormParams = $"{HttpFacetPrefix}form_params";
        
        /// <summary>
        /// HTTP Request Verb
        /// </summary>
        public static readonly string HttpRequestVerb = $"{HttpFacetPrefix}request_verb";
        
        /// <summary>
        /// HTTP Request Query Parameters
        /// </summary>
        public static readonly string HttpRequestQueryParameters = $"{HttpFacetPrefix}request_query_parameters";
    }
}
