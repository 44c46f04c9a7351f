using Autodesk.Extensions.Logging;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Logging
{
    /// <summary>A logging scope that uses markup (extra properties) to indicate which OSS request is being serviced.</summary>
    public class PartRangeLogScope : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>The property name to tag a log file with a partial upload session ID.</summary>
        public static readonly string UploadSessionIdPropertyName = "OssUploadSessionId";
        /// <summary>The property name to tag a log file with the content range that a partial upload session is part of defining.</summary>
        public static readonly string UploadContentRangePropertyName = "OssUploadContentRange";

        private readonly string _sessionId;
        private readonly ContentRangeHeaderValue _contentRange;

        /// <summary>Constructs a new log scope that describes OSS session state.</summary>
        /// <param name="sessionId">The OSS session Id being tracked by the logstatement.</param>
        /// <param name="contentRange">The content range being tracked by the log statement.</param>
        public PartRangeLogScope(string sessionId, ContentRangeHeaderValue contentRange)
        {
            // Neither argument is checked; a scope with both missing simply enumerates nothing.
            _sessionId = sessionId;
            _contentRange = contentRange;
        }
        /// <inheritdoc />
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Only present values are emitted: a null range or a null or empty session id adds no
            // property. The range is yielded as the header object, while ExceptionMarkup stores it
            // as a string.
            if (_contentRange != null) yield return new KeyValuePair<string, object>(UploadContentRangePropertyName, _contentRange);
            if (!string.IsNullOrEmpty(_sessionId)) yield return new KeyValuePair<string, object>(UploadSessionIdPropertyName, _sessionId);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
