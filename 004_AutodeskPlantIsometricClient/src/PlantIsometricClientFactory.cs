/*
 * Builds the client from the configuration plus two sets of REST options. The isometric REST
 * client is named after the interface and signed with the configuration's custom signer. The
 * storage client starts from default options with retries and retry-after, then takes the caller's
 * storage REST options and the configuration's OAuth settings. The injected factories are kept
 * from construction and used on every Create call, so one factory can build many clients.
 */
using System;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Autodesk.JsonApi.Serialization;
using Autodesk.Storage.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Plant.Isometric.Client
{
    /// <summary>
    /// Builds PlantIsometricClient: a REST client on the isometric service's options and a storage client on the
    /// storage options, both signed in with the configuration's OAuth settings.
    /// </summary>
    public class PlantIsometricClientFactory : IPlantIsometricClientFactory
    {
        private readonly IFluentRestClientFactory _fluentRestClientFactory;
        private readonly IStorageClientFactory _storageClientFactory;
        private readonly ILoggerFactory _loggerFactory;

        public PlantIsometricClientFactory(IFluentRestClientFactory fluentRestClientFactory, IStorageClientFactory storageClientFactory, ILoggerFactory loggerFactory)
        {
            _fluentRestClientFactory = fluentRestClientFactory;
            _storageClientFactory = storageClientFactory;
            _loggerFactory = loggerFactory;
        }

        public IPlantIsometricClient Create(IsometricConfiguration isoConfig, RestClientOptions ossRestClientOptions, IServiceCollection serviceCollection, RestClientOptions notificationClientOptions, ILogger logger)
        {
            // Only the configuration is checked here. Its IsometricRestOptions must also be set,
            // since the next step reads it.
            if (isoConfig == null) throw new ArgumentNullException(nameof(isoConfig));
            // When Authorization is null, the ?. passes a null signer to the pipeline.
            var restClient = _fluentRestClientFactory.Create(
                new RestClientPipelineBuilder(_loggerFactory).WithName(nameof(IPlantIsometricClient)).WithSigner(isoConfig.IsometricRestOptions.Authorization?.CustomSigner),
                isoConfig.IsometricRestOptions);
            // The defaults are built first and RestClientOptions and OAuth2Options are assigned
            // afterwards, so those two replace whatever the defaults held.
            var storageOptions = ClientDefaultsOptions.GetDefaultOptions(nameof(IStorageClient), null, withRetries: true, withRetryAfter: true);
            storageOptions.RestClientOptions = ossRestClientOptions;
            storageOptions.OAuth2Options = isoConfig.OauthConfig;
            // Each client gets a new SerializationSettingsProvider. The service collection,
            // notification options and logger are handed over as given.
            return new PlantIsometricClient(isoConfig, restClient, new SerializationSettingsProvider(),
                _storageClientFactory.Create(storageOptions), serviceCollection, notificationClientOptions, logger);
        }
    }
}
