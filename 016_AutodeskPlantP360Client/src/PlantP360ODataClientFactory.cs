/*
 * Creates OData clients for the dependency container. CreateBare receives rest client options and
 * a pipeline builder, builds a fluent REST client from them and wraps it in a PlantP360ODataClient
 * with its own typed logger.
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
    public class PlantP360ODataClientFactory : OAuth2ClientFactoryBase<IPlantP360ODataClient>, IPlantP360ODataClientFactory
    {
        /// <summary>
        /// Supplies the typed logger given to each created client.
        /// </summary>
        private readonly ILoggerFactory _loggerFactory;
        private readonly IFluentRestClientFactory _fluentRestClientFactory;
        private readonly IJsonSerializationSettingsProvider _serializationSettingsProvider;

        /// <inheritdoc />
        public PlantP360ODataClientFactory(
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
        public override IPlantP360ODataClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
        {
            // A new REST client is made on every call, and the factory caches nothing between
            // calls.
            IFluentRestClient restClient = _fluentRestClientFactory.Create(builder, options);

            ILogger<PlantP360ODataClient> logger = _loggerFactory.CreateLogger<PlantP360ODataClient>();

            // The created client receives only the REST client and the logger.
            return new PlantP360ODataClient(restClient, logger);
        }
    }
}
