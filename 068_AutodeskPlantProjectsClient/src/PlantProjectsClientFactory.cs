/*
 * Builds IPlantProjectsClient instances for an OAuth2 client factory base. The main REST client is
 * created from the supplied pipeline builder and options. Storage and data-management clients are
 * resolved from the service provider. A second REST client is created from the same builder but
 * reconfigured with storage REST options. Those options are the three-legged ones when a desktop
 * token provider is set; otherwise the two-legged ones are used. All of these are handed to a new
 * PlantProjectsClient.
 */
using System;

using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Autodesk.Extensions.Json.Serialization;
using Autodesk.Forge.Dm.Client;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.Storage.Client;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging.Abstractions;

namespace Autodesk.Plant.Projects.Client;

public class PlantProjectsClientFactory : OAuth2ClientFactoryBase<IPlantProjectsClient>, IPlantProjectsClientFactory
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly IFluentRestClientFactory _fluentRestClientFactory;
    private readonly IJsonSerializationSettingsProvider _serializationSettingsProvider;

    public PlantProjectsClientFactory(IServiceProvider serviceProvider,
        ILoggerFactory loggerFactory,
        IFluentRestClientFactory fluentRestClientFactory,
        IJsonSerializationSettingsProvider serializationSettingsProvider) 
        : base(serviceProvider, skipAuth: false)
    {
        _loggerFactory = loggerFactory;
        _fluentRestClientFactory = fluentRestClientFactory;
        _serializationSettingsProvider = serializationSettingsProvider;
    }

    public override IPlantProjectsClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
    {
        var fluentRestClient = _fluentRestClientFactory.Create(builder, options);
        var logger = _loggerFactory.CreateLogger<PlantProjectsClient>();
        // GetRequiredService throws if IStorageClient or IForgeDmClient is not registered, so
        // CreateBare fails before any client is built.
        var storageClient = _serviceProvider.GetRequiredService<IStorageClient>();
        var dmClient = _serviceProvider.GetRequiredService<IForgeDmClient>();
        
        // The three-legged options are kept only when present and carrying a DesktopTokenProvider.
        // Otherwise two-legged options replace them. The cast holds because the condition is
        // evaluated while options2L still holds the three-legged value.
        StorageSharedOptions options2L = _serviceProvider.GetRequiredService<IOptions<StorageThreeLeggedOptions>>().Value;
        if (options2L == null || ((StorageThreeLeggedOptions)options2L).DesktopTokenProvider == null)
        {
            options2L = _serviceProvider.GetRequiredService<IOptions<StorageTwoLeggedOptions>>().Value;
        }
        
        // builder.WithOptions applies the storage REST options to the pipeline, so this client's
        // configuration follows storage settings rather than the options passed in.
        var httpClient = _fluentRestClientFactory.Create(builder.WithOptions(options2L.RestClientOptions), options2L.RestClientOptions);
        
        return new PlantProjectsClient(fluentRestClient, storageClient, httpClient, dmClient, logger);
    }
}
