using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Pipeline;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Internals;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using System;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Static extension methods class for services features.
    /// </summary>
    public static partial class ServiceCollectionExtensions
    {
        /// <summary>
        /// Register dependant services against the <see cref="IServiceCollection"/> required for
        /// the areas of Storage API functionality.
        /// </summary>
        /// <param name="services">The services collection used for registration. Cannot be null.</param>
        /// <returns>The supplied services collection registered with the appropriate services.
        /// Cannot be null.</returns>
        public static IServiceCollection AddStorageClientCustomBuilt(this IServiceCollection services)
        {
            // Each public registration checks only the collection here; option values are read and
            // checked inside the factory delegate, so a missing option surfaces when the client is
            // first resolved, not at registration time.
            Check.IsNotNull(services, nameof(services));
            return services.AddStorageClient(
                sp =>
                {
                    // The bare client is built from a caller-supplied builder instead of the
                    // OAuth2 defaults path used by the two- and three-legged registrations.
                    var options = sp.GetRequiredService<IOptions<StorageBareOptions>>().Value;

                    Check.IsNotNull(options.RestClientOptions, nameof(options.RestClientOptions));
                    Check.IsNotNull(options.Builder, nameof(options.Builder));

                    return sp.GetRequiredService<IStorageClientFactory>().CreateBare(
                            options.RestClientOptions,
                            options.Builder);
                });
        }

        /// <summary>
        /// Register dependant services against the <see cref="IServiceCollection"/> required for
        /// the areas of Storage API functionality.
        /// </summary>
        /// <param name="services">The services collection used for registration. Cannot be null.</param>
        /// <returns>The supplied services collection registered with the appropriate services.
        /// Cannot be null.</returns>
        public static IServiceCollection AddStorageClientTwoLegged(this IServiceCollection services)
        {
            Check.IsNotNull(services, nameof(services));
            // Two-legged registration requires client credentials options; the three-legged
            // variant below requires the desktop token callbacks instead.
            return services.AddStorageDefault(sp =>
            {
                var options = sp.GetRequiredService<IOptions<StorageTwoLeggedOptions>>().Value;

                Check.IsNotNull(options.RestClientOptions, nameof(options.RestClientOptions));
                Check.IsNotNull(options.OAuth2Options, nameof(options.OAuth2Options));

                return options.GetDefaultOptions();
            });
        }

        /// <summary>
        /// Register dependant services against the <see cref="IServiceCollection"/> required for
        /// the areas of Storage API functionality.
        /// </summary>
        /// <param name="services">The services collection used for registration. Cannot be null.</param>
        /// <returns>The supplied services collection registered with the appropriate services.
        /// Cannot be null.</returns>
        public static IServiceCollection AddStorageClientThreeLegged(this IServiceCollection services)
        {
            Check.IsNotNull(services, nameof(services));
            return services.AddStorageDefault(sp =>
            {
                var options = sp.GetRequiredService<IOptions<StorageThreeLeggedOptions>>().Value;

                Check.IsNotNull(options.RestClientOptions, nameof(options.RestClientOptions));
                // Both desktop token callbacks must be present: one supplies tokens and the other
                // invalidates them.
                Check.IsNotNull(options.DesktopTokenProvider, nameof(options.DesktopTokenProvider));
                Check.IsNotNull(options.DesktopTokenInvalidate, nameof(options.DesktopTokenInvalidate));

                return options.GetDefaultOptions();
            });
        }

        private static IServiceCollection AddStorageDefault(this IServiceCollection services,
           Func<IServiceProvider, ClientDefaultsOptions> gettor)
        {
            Check.IsNotNull(services, nameof(services));
            // Shared uploader and downloader registrations are added before the OAuth2 client, and
            // both resolve IStorageClient lazily, so the order does not matter at resolution time.
            return services.AddStorageShared().AddOAuth2ClientWithDefaults<IStorageClient, IStorageClientFactory>(gettor);
        }

        private static IServiceCollection AddStorageClient(this IServiceCollection services,
            Func<IServiceProvider, IStorageClient> gettor)
        {
            Check.IsNotNull(services, nameof(services));
            // TryAddSingleton keeps any IStorageClient already registered, so calling a second
            // registration method does not replace the first client.
            services.TryAddSingleton(gettor);
            return services.AddStorageShared();
        }

        private static IServiceCollection AddStorageShared(this IServiceCollection services)
        {
            Check.IsNotNull(services, nameof(services));
            // Uploaders and downloader are singletons bound to the single IStorageClient; each is
            // built once by its factory on first resolution.
            services.TryAddSingleton(typeof(ISeekableStorageUploader), x => x.GetRequiredService<ISeekableStorageUploaderFactory>()
               .Create(x.GetRequiredService<IStorageClient>()));
            services.TryAddSingleton(typeof(INonSeekableStorageUploader), x => x.GetRequiredService<INonSeekableStorageUploaderFactory>()
               .Create(x.GetRequiredService<IStorageClient>()));
            services.TryAddSingleton(typeof(IStorageDownloader), x => x.GetRequiredService<IStorageDownloaderFactory>()
               .Create(x.GetRequiredService<IStorageClient>()));
            return services.AddStorageService();
        }
    }
}
