/*
 * Creates project clients for the dependency container. CreateBare receives rest client options
 * and a pipeline builder, builds a fluent REST client from them and wraps it in a
 * PlantP360ProjectClient with its own typed logger.
 */
using Autodesk.Extensions.Json.Serialization;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.Logging;
using System;

namespace Autodesk.Plant.P360.Client
{
    /// <summary>
    /// Represents the clientFactory with defaults for OAuth2 consumers
    /// </summary>
    public class PlantP360ProjectClientFactory : OAuth2ClientFactoryBase<IPlantP360ProjectClient>, IPlantP360ProjectClientFactory
    {
        /// <summary>
        /// Supplies the typed logger given to each created client.
        /// </summary>
        private readonly ILoggerFactory _loggerFactory;
        private readonly IFluentRestClientFactory _fluentRestClientFactory;
        private readonly IJsonSerializationSettingsProvider _serializationSettingsProvider;

        /// <inheritdoc />
        public PlantP360ProjectClientFactory(
            IServiceProvider serviceProvider,
            ILoggerFactory loggerFactory,
            IFluentRestClientFactory fluentRestClientFactory,
            IJsonSerializationSettingsProvider serializationSettingsProvider) : base(serviceProvider, false)
        {
            // The constructor only stores its dependencies; the service provider and false are
            // passed to the base factory.
            _loggerFactory = loggerFactory;
            _fluentRestClientFactory = fluentRestClientFactory;
            _serializationSettingsProvider = serializationSettingsProvider;
        }

        /// <inheritdoc />
        public override IPlantP360ProjectClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
        {
            // A new REST client is made on every call, and the factory caches nothing between
            // calls.
            IFluentRestClient restClient = _fluentRestClientFactory.Create(builder, options);

            ILogger<PlantP360ProjectClient> logger = _loggerFactory.CreateLogger<PlantP360ProjectClient>();

            // The created client receives only the REST client and the logger.
            return new PlantP360ProjectClient(restClient, logger);
        }
    }
}
