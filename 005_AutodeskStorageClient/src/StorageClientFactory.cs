using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.Logging;
using System;

namespace Autodesk.Storage.Client
{
    /// <summary>This is the DI compatible class that builds new <see cref="IStorageClient"/> objects, of which there are two types - built with 3 or 2-legged authentication and authorization.</summary>
    public class StorageClientFactory : OAuth2ClientFactoryBase<IStorageClient>, IStorageClientFactory
    {
        private readonly IFluentRestClientFactory _fluentRestServiceClientFactory;
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>Constructs a new factory, no overrides available.</summary>
        /// <param name="serviceProvider">The DI provider, which is used to build the final <see cref="IStorageClient"/>. Note that some properties come from the framework and not all can be overridden.</param>
        /// <param name="loggerFactory">The DI resolved factor to create new loggers of this type.</param>
        /// <param name="fluentRestServiceClientFactory">This is used under the hood by the resultant <see cref="IStorageClient"/>.</param>
        public StorageClientFactory(IServiceProvider serviceProvider, ILoggerFactory loggerFactory, IFluentRestClientFactory fluentRestServiceClientFactory)
            : base(serviceProvider, false)
        {
            // Both dependencies are checked here, so a missing registration fails when the factory
            // is resolved rather than when the first client is built.
            Check.IsNotNull(loggerFactory, nameof(loggerFactory));
            Check.IsNotNull(fluentRestServiceClientFactory, nameof(fluentRestServiceClientFactory));
            _loggerFactory = loggerFactory;
            _fluentRestServiceClientFactory = fluentRestServiceClientFactory;
        }

        /// <inheritdoc />
        public override IStorageClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
        {
            // Every call builds a new client with its own logger and its own fluent REST client
            // from the given builder and options; nothing is cached between calls.
            return new StorageClient(
                _loggerFactory.CreateLogger<StorageClient>(),
                _fluentRestServiceClientFactory.Create(builder, options)
                );
        }
    }
}
