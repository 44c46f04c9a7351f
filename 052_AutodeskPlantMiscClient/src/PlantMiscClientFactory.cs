/*
 * Builds PlantMiscClient instances on top of the OAuth2 client factory base. CreateBare resolves
 * the storage client from the service provider and chooses storage options: the three-legged
 * options when they carry a desktop token provider, otherwise the two-legged ones. It then creates
 * two fluent REST clients, one with the caller's options and one with the storage options for the
 * direct S3 routes. Clients built after the two-argument constructor receive a null span context
 * and skip the OSS service logs.
 */
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using Autodesk.Storage.Client;
using Microsoft.Extensions.DependencyInjection;
using System;
using Autodesk.UnifiedLogging;

namespace Autodesk.Plant.MiscClient
{
    public class PlantMiscClientFactory : OAuth2ClientFactoryBase<IPlantMiscClient>, IPlantMiscClientFactory
    {
        private readonly IFluentRestClientFactory m_fluentRestClientFactory;
        private readonly ISpanContext _spanContext;

        /// <summary>
        /// Stores the span context so created clients write dependency logs.
        /// </summary>
        public PlantMiscClientFactory(IFluentRestClientFactory fluentRestClientFactory, IServiceProvider provider, ISpanContext spanContext)
            : base(provider, false)
        {
            m_fluentRestClientFactory = fluentRestClientFactory;
            _spanContext = spanContext;
        }

        public PlantMiscClientFactory(IFluentRestClientFactory fluentRestClientFactory, IServiceProvider provider)
            : base(provider, false)
        {
            m_fluentRestClientFactory = fluentRestClientFactory;
        }

        public override IPlantMiscClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder)
        {
            var storageClient = _serviceProvider.GetRequiredService<IStorageClient>();
            var storageOptions = _serviceProvider.GetService<Microsoft.Extensions.Options.IOptions<Autodesk.Storage.Client.StorageThreeLeggedOptions>>().Value as StorageSharedOptions;
            // Falls back to the two-legged options when the three-legged ones are absent or have
            // no DesktopTokenProvider.
            if (storageOptions == null || ((StorageThreeLeggedOptions)storageOptions).DesktopTokenProvider == null)
            {
                storageOptions = (StorageSharedOptions)_serviceProvider.GetService<Microsoft.Extensions.Options.IOptions<Autodesk.Storage.Client.StorageTwoLeggedOptions>>().Value;
            }
            var client = m_fluentRestClientFactory.Create(builder, options);
            // The pipeline builder is given the storage REST options, so the direct S3 client runs
            // with the storage service's settings.
            var directS3Client = m_fluentRestClientFactory.Create(builder.WithOptions(storageOptions.RestClientOptions), storageOptions.RestClientOptions);
            return new PlantMiscClient(client, storageClient, directS3Client, _spanContext);
        }
    }
}
