using Autodesk.Http.Fluent.Implementation;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Autodesk.Storage.Client
{
    /// <summary>This exception is for unexpected issues with the service.</summary>
    /// <remarks>This is not for when things go as google doesn't exist, the file hasn't been found, or general rules of business did not allow proceeding and as a result that is not an exception to be thrown, but contained within a <see cref="IStorageResponse{T}"/>.</remarks>
    [Serializable]
    public class StorageException : FluentRestException
    {
        /// <summary>Constructs a new instance of an <see cref="StorageException"/>.</summary>
        /// <param name="input">The response that lead to this problem.</param>
        /// <param name="message">The system message that briefly details why this exception occurred. Should not contain any user information and not be overly verbose, as this does not get any automated language translation and may leak information.</param>
        public StorageException(HttpResponseMessage input, string message)
            : base(input, message)
        {
        }

        /// <summary>Constructs a new instance of an <see cref="StorageException"/>.</summary>
        /// <param name="input">The response that lead to this problem.</param>
        /// <param name="message">The system message that briefly details why this exception occurred. Should not contain any user information and not be overly verbose, as this does not get any automated language translation and may leak information.</param>
        /// <param name="errorSummary">This is a short summary of the error.</param>
        public StorageException(HttpResponseMessage input, string message, string errorSummary)
            : base(input, message, errorSummary)
        {
        }

        /// <summary>Constructs a new instance of an <see cref="StorageException"/>.</summary>
        /// <param name="input">The response that lead to this problem.</param>
        /// <param name="message">The system message that briefly details why this exception occurred. Should not contain any user information and not be overly verbose, as this does not get any automated language translation and may leak information.</param>
        /// <param name="innerException">The inner exception - use this to pass along information about isolated exceptions to aid in debugging.</param>
        public StorageException(HttpResponseMessage input, string message, Exception innerException)
            : base(input, message, innerException)
        {
        }

        /// <summary>Constructs a new instance of an <see cref="StorageException"/>.</summary>
        /// <param name="info">The serialized exception that had lost its contents, so they can be added back to be identical to the exception that was sent 'over the wire'.</param>
        /// <param name="context">The context that the deserialization occurred in - or <see cref="StreamingContextStates.Remoting"/>, if unknown.</param>
        protected StorageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
