using Autodesk.Extensions;
using System;
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Logging
{
    /// <summary>Offers extension methods for adding or removing logging markup specifically for <see cref="Exception"/>s that occur in a storage scope.</summary>
    public static class ExceptionMarkup
    {
        /// <summary>Attempts to get the OSS upload session identifier from the specified extended exception type.</summary>
        /// <param name="ex">The exception supplied to a callback.</param>
        public static Maybe<string> GetOssUploadSessionId(this Exception ex)
        {
            Check.IsNotNull(ex, nameof(ex));
            // A missing key gives an empty Maybe. A present value must be a string, or the cast
            // throws.
            if (ex.Data.Contains(PartRangeLogScope.UploadSessionIdPropertyName))
                return (string)ex.Data[PartRangeLogScope.UploadSessionIdPropertyName];
            else
                return null;
        }

        /// <summary>Attempts to get the OSS upload content range property from the supplied exception.</summary>
        /// <param name="ex">The exception to fetch the OSS uploadd content range from.</param>
        /// <returns>A <see cref="ContentRangeHeaderValue"/> that describes the relevant information if present, otherwise a null Maybe.</returns>
        public static Maybe<ContentRangeHeaderValue> GetOssUploadContentRange(this Exception ex)
        {
            Check.IsNotNull(ex, nameof(ex));
            // The range is stored as text and parsed back here; a stored value that is not a valid
            // content range makes Parse throw.
            if (ex.Data.Contains(PartRangeLogScope.UploadContentRangePropertyName))
                return ContentRangeHeaderValue.Parse((string)ex.Data[PartRangeLogScope.UploadContentRangePropertyName]);
            else
                return null;
        }


        /// <summary>Adds items to the exception <see cref="Exception.Data"/> to name the session and range for logging or troubleshooting.</summary>
        /// <param name="ex">The exception (in a catch block, typically) to add the session identifier and content range to..</param>
        /// <param name="sessionId">The OSS-provided multi-part upload session identifier.</param>
        /// <param name="contentRange">The <see cref="ContentRangeHeaderValue"/> used in the Data data to log the signficance of the part range that was being uploaded when the exception occurred.</param>
        /// <returns>Always returns false.</returns>
        public static bool AddOssUploadSessionIdAndRange(this Exception ex, string sessionId, ContentRangeHeaderValue contentRange)
        {
            Check.IsNotNull(ex, nameof(ex));
            // Existing entries are overwritten, so the last call to tag an exception wins.
            ex.Data[PartRangeLogScope.UploadSessionIdPropertyName] = sessionId;
            ex.Data[PartRangeLogScope.UploadContentRangePropertyName] = contentRange.ToString();
            // Returning false lets this run inside a catch filter (a when clause): the exception
            // gets tagged but is not caught, and keeps propagating.
            return false;
        }
    }
}
