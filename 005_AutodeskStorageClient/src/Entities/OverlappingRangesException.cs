/*
 * A storage error for overlapping byte ranges, carrying the HTTP response. The protected
 * constructor lets the exception be rebuilt from serialized data.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Autodesk.Storage.Client.Entities
{
    [Serializable]
    public class OverlappingRangesException : StorageException
    {
        /// <summary>
        /// Takes message, reason and response, but passes them to the base with the response first.
        /// </summary>
        public OverlappingRangesException(string message, string reason, HttpResponseMessage input) : base(input, message, reason)
        {
        }

        protected OverlappingRangesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
