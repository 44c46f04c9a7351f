using Autodesk.Extensions;
using Autodesk.Extensions.Logging;
using Autodesk.Http.Fluent;
using Microsoft.Extensions.Logging;
using System;

namespace Autodesk.Storage.Client.Logging
{
    /// <summary>Defines some extension methods related to making more {} sections in the log output reflect that a given request or series of requests are for OSS operations.</summary>
    public static class FluentExtensions
    {
        /// <summary>This is a short way to build a request that uses log markup to help summarize what the request is about.</summary>
        /// <param name="client">Theh client being wrapped into a request.</param>
        /// <param name="logId">The log identifier that uniquely describes what this request is for.</param>
        /// <returns>A <see cref="ISelectMethod"/> that is the next step in the process.</returns>
        public static ISelectMethod BuildRequest(this IExtendableFluentRestClient client, LogId logId)
        {
            Check.IsNotNull(client, nameof(client));
            // The request name comes from the LoggingIdAttribute on the LogId value, so changing
            // that attribute's name changes how the request appears in logs.
            return client.BuildRequest(
                Enum<LogId>.ToString<LoggingIdAttribute>(logId)
                );
        }

        /// <summary>This is a shortcut for constructing requests in the Storage level, which lets you provide the ID pertain to the high level operation, while having appropriately detailed and specific fines to narrow down problems, including log markup scopes.</summary>
        /// <param name="client">The Fluent client to build a request from, in this case, OSS.</param>
        /// <param name="callerLocation">The caller location, when combined with the <paramref name="logId"/> helps narrow down what part of what class is involved in the request being built here, it is the concrete class that got called in this case.</param>
        /// <param name="logger">The logger the request is starting in, so that it can be accurately marked up with details.</param>
        /// <param name="logId">The concrete log identifier that describes the specific OSS task being performed.</param>
        /// <param name="logMessageTemplate">This is the message template to use to send an activity will begin message to the logs.</param>
        /// <param name="logArgs">The array of arguments to provide to the log message being written to provide useful context within the log file and post-filtering if you have a log aggregator in production.</param>
        /// <returns>A new Fluent select method step.</returns>
        public static ISelectMethod BuildRequest(this IExtendableFluentRestClient client, CallerLocation callerLocation, ILogger logger, LogId logId, string logMessageTemplate, params object[] logArgs)
        {
            Check.IsNotNull(client, nameof(client));
            Check.IsNotNull(callerLocation, nameof(callerLocation));
            // The caller-location scope covers only this debug message. It is disposed before the
            // request is built, so the request itself is not logged under it.
            using (logger.WithScope(callerLocation)) logger.LogDebug(logId, logMessageTemplate, logArgs);
            // Logging comes first, so the start message precedes anything the request writes.
            return BuildRequest(client, logId);
        }


    }
}
