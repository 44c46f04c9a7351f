using System.Collections.Generic;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// Extensions to add log data to a <see cref="Span"/>.
    /// </summary>
    public static class SpanLogDataExtensions {
        /// <summary>
        /// Conrols the Significance property of the log
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns>The same span back.</returns>
        public static Span AsDebug(this Span span) {
            // Sets the significance entry in LogData only; the span's TagStatus, which picks the
            // log level, is unchanged.
            return span.WithValue(LogDataFields.Significance, LogDataFields.Debug);
        }

        /// <summary>
        /// Conrols the Significance property of the log
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns>The same span back.</returns>
        public static Span AsError(this Span span) {
            return span.WithValue(LogDataFields.Significance, LogDataFields.Error);
        }

        /// <summary>
        /// Conrols the Significance property of the log
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns>The same span back.</returns>
        public static Span AsInfo(this Span span) {
            return span.WithValue(LogDataFields.Significance, LogDataFields.Info);
        }

        /// <summary>
        /// Conrols the Significance property of the log
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns>The same span back.</returns>
        public static Span AsWarn(this Span span) {
            return span.WithValue(LogDataFields.Significance, LogDataFields.Warn);
        }

        /// <summary>
        /// Sets the component on the Span.
        /// </summary>
        /// <param name="span">The Span to be updated.</param>
        /// <param name="value">The value of the component found on the span.</param>
        /// <returns>The same span back.</returns>
        public static Span WithComponent(this Span span, string value) {
            // Writes the same ModuleName key as WithModuleName, so whichever runs last wins.
            return span.WithValue(LogDataFields.ModuleName, value);
        }

        /// <summary>
        /// Sets the HTTP form parameters.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithFormParameters(this Span span, IDictionary<string, string> value) {
            return span.WithValue(LogDataFields.HttpFormParams, value);
        }

        /// <summary>
        /// withes the function.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithFunction(this Span span, string value) {
            return span.WithValue(LogDataFields.Function, value);
        }

        /// <summary>
        /// withes the function parameters.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithFunctionParameters(this Span span, string value) {
            return span.WithValue(LogDataFields.FunctionParams, value);
        }

        /// <summary>
        /// withes the message.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithMessage(this Span span, string value) {
            return span.WithValue(LogDataFields.Message, value);
        }

        /// <summary>
        /// Sets the method name.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithMethodName(this Span span, string value) {
            return span.WithValue(LogDataFields.MethodName, value);
        }

        /// <summary>
        /// Sets the name of the module.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithModuleName(this Span span, string value) {
            return span.WithValue(LogDataFields.ModuleName, value);
        }

        /// <summary>
        /// withes the number of retries.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithNumRetries(this Span span, int value) {
            return span.WithValue(LogDataFields.NumRetries, value);
        }

        /// <summary>
        /// Sets the name of the operation.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithOperationName(this Span span, string value) {
            // OperationName and MethodName share the key "method_name", so this overwrites
            // WithMethodName and vice versa. It does not touch the span's Operation field.
            return span.WithValue(LogDataFields.OperationName, value);
        }

        /// <summary>
        /// Sets the Remote IP.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRemoteIp(this Span span, string value) {
            return span.WithValue(LogDataFields.HttpRequestIp, value);
        }
        
        /// <summary>
        /// withes the request headers.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRequestHeaders(this Span span, IDictionary<string, string> value) {
            return span.WithValue(LogDataFields.HttpRequestHeaders, value);
        }

        /// <summary>
        /// withes the request length.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRequestLength(this Span span, long? value) {
            // A null length is stored as 0 rather than skipped, unlike the other setters.
            return span.WithValue(LogDataFields.HttpRequestLength, value ?? 0);
        }


        /// <summary>
        /// Sets the Method name for HTTP
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRequestMethod(this Span span, string value) {
            // Writes the request verb key, not HttpRequestMethod, which has a different name.
            return span.WithValue(LogDataFields.HttpRequestVerb, value);
        }
        
        /// <summary>
        /// Sets the HTTP request query parameters.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRequestQueryParameters(this Span span, string value) {
            return span.WithValue(LogDataFields.HttpRequestQueryParameters, value);
        }
        
        /// <summary>
        /// Sets the HTTP request URL.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithRequestUrl(this Span span, string value) {
            return span.WithValue(LogDataFields.HttpRequestUrl, value);
        }
        
        /// <summary>
        /// withes the response code.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithResponseCode(this Span span, int value) {
            return span.WithValue(LogDataFields.HttpResponseCode, value);
        }

        /// <summary>
        /// withes the name of the source file.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithSourceFile(this Span span, string value) {
            return span.WithValue(LogDataFields.SourceFile, value);
        }

        /// <summary>
        /// withes the number of the source line.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithSourceLineNumber(this Span span, int value) {
            return span.WithValue(LogDataFields.SourceLineNumber, value);
        }

        /// <summary>
        /// withes the stack trace.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithStackTrace(this Span span, string value) {
            return span.WithValue(LogDataFields.StackTrace, value);
        }

        /// <summary>
        /// Withes the value.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>The same span back.</returns>
        public static Span WithValue(this Span span, string key, object value) {
            // A null value is ignored and never clears an existing entry; there is no way to
            // remove a key here.
            if (value != null) {
                // An indexer assignment, so a repeated key overwrites the earlier value and never
                // throws.
                span.LogData[key] = value;
            }

            return span;
        }

        /// <summary>
        /// Withes all the value.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="dict">The Dictionary object.</param>
        /// <returns>The same span back.</returns>
        public static Span WithValues(this Span span, IDictionary<string, object> dict) {
            // Null values in dict are skipped one by one; a null dict throws when enumerated.
            foreach (var kvp in dict) {
                span.WithValue(kvp.Key, kvp.Value);
            }

            return span;
        }
    }
}
