/*
 * Registers the Plant P360 client with dependency injection. AddPlantP360Client adds the REST
 * client services, the two per-API client factories and an OAuth2 version setting. The two-legged
 * and three-legged entry points both go through AddPlantP360ClientDefault, which wires a project
 * client and an OData client from option getters, then adds a singleton IPlantP360Client that
 * combines them. Each getter takes the service provider, reads one section of the typed options
 * and turns it into ClientDefaultsOptions through GetDefaultOptions. That helper builds the retry,
 * retry-after and circuit-breaker settings shared by every client.
 */
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.OAuth;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Http.Retry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;

namespace Autodesk.Plant.P360.Client
{
    /// <summary>
    /// Extension methods for registering <see cref="IPlantP360Client"/> with a <see cref="IServiceCollection"/>
    /// </summary>
    public static class IServiceCollectionExtensions
    {
        /// <summary>
        /// Registers an <see cref="IPlantP360Client"/> with the <see cref="IServiceCollection"/>
        /// </summary>
        /// <param name="serviceCollection">The <see cref="IServiceCollection"/> to add the services to.</param>
        /// <returns>
        /// The same <see cref="IServiceCollection"/> so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddPlantP360Client(this IServiceCollection serviceCollection)
        {
            // This runs on every call to the method. The two-legged entry point reaches it twice,
            // once directly and once through AddPlantP360ClientDefault, so the factory
            // registrations below use TryAdd to keep a single registration each.
            serviceCollection.AddRestClient();
            // TryAddTransient leaves an existing registration for the interface in place, so a
            // caller can register its own factory before this call and keep it. Otherwise a new
            // factory is created on each resolution.
            serviceCollection.TryAddTransient<IPlantP360ODataClientFactory, PlantP360ODataClientFactory>();
            serviceCollection.TryAddTransient<IPlantP360ProjectClientFactory, PlantP360ProjectClientFactory>();
            // Configure actions accumulate and run in registration order when DependencyOptions is
            // resolved. This sets V2 over any earlier configuration, and a Configure call
            // registered later can still override it.
            serviceCollection.Configure<DependencyOptions>(dependencyOptions =>
            {
                dependencyOptions.OAuth2Version = OAuth2Version.V2;
            });

            return serviceCollection;
        }

        /// <summary>
        /// Registers a Two-legged <see cref="PlantP360Client"/> with the <see cref="IServiceCollection"/>
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the services to.</param>
        /// <returns>
        /// The same <see cref="IServiceCollection"/> so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddPlantP360ClientTwoLegged(this IServiceCollection services)
        {
            // Add the Singleton that hold the default configured IPlantP360Client based on client factories.
            IServiceCollection serviceCollection = services
                        .AddPlantP360Client()
                        .AddPlantP360ClientDefault(
                            sp => {
                                // Reads the project-API section of the two-legged options and
                                // passes its OAuth2 options through, unlike the three-legged path,
                                // which passes null.
                                var twolegOptions = sp.GetRequiredService<IOptions<PlantP360TwoLeggedOptions>>().Value.ProjectTwoLeggedOptions;
                                return GetDefaultOptions(twolegOptions.RestClientOptions, twolegOptions.OAuth2Options,
                                    twolegOptions.Retries, twolegOptions.CircuitBreaker, twolegOptions.RetryAfter);
                            },
                            sp => {
                                // Mirrors the project getter for the OData section, so the two
                                // APIs can have independent retry counts, breaker configuration
                                // and retry-after support.
                                var twolegOptions = sp.GetRequiredService<IOptions<PlantP360TwoLeggedOptions>>().Value.ODataTwoLeggedOptions;
                                return GetDefaultOptions(twolegOptions.RestClientOptions, twolegOptions.OAuth2Options,
                                    twolegOptions.Retries, twolegOptions.CircuitBreaker, twolegOptions.RetryAfter);
                            });

            return serviceCollection;
        }

        /// <summary>
        /// Registers a Three-legged <see cref="PlantP360Client"/> with the <see cref="IServiceCollection"/>
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add the services to.</param>
        /// <returns>
        /// The same <see cref="IServiceCollection"/> so that multiple calls can be chained.
        /// </returns>
        public static IServiceCollection AddPlantP360ClientThreeLegged(this IServiceCollection services)
        {
            // Add the Singleton that hold the default configured IPlantP360Client based on client factories.
            IServiceCollection serviceCollection = services
                        .AddPlantP360ClientDefault(
                            sp => {
                                // IOptions returns the same options instance on each Value access,
                                // so the assignment below changes shared configuration and
                                // replaces the signer each time this getter runs.
                                var trelegOptions = sp.GetRequiredService<IOptions<PlantP360ThreeLeggedOptions>>().Value.ProjectThreeLeggedOptions;
                                // The signer is built from the desktop token provider and
                                // invalidate delegates and set on the rest client options handed
                                // to GetDefaultOptions. The OAuth2 options argument is null on
                                // this path.
                                trelegOptions.RestClientOptions.Authorization.CustomSigner =
                                    new DesktopRequestSigner(trelegOptions.DesktopTokenProvider, trelegOptions.DesktopTokenInvalidate);
                                return GetDefaultOptions(trelegOptions.RestClientOptions, null,
                                    trelegOptions.Retries, trelegOptions.CircuitBreaker, trelegOptions.RetryAfter);
                            },
                            sp => {
                                // Same signer setup as the project getter, applied to the OData
                                // section's own rest client options.
                                var trelegOptions = sp.GetRequiredService<IOptions<PlantP360ThreeLeggedOptions>>().Value.ODataThreeLeggedOptions;
                                trelegOptions.RestClientOptions.Authorization.CustomSigner =
                                    new DesktopRequestSigner(trelegOptions.DesktopTokenProvider, trelegOptions.DesktopTokenInvalidate);
                                return GetDefaultOptions(trelegOptions.RestClientOptions, null,
                                    trelegOptions.Retries, trelegOptions.CircuitBreaker, trelegOptions.RetryAfter);
                            });

            return serviceCollection;
        }

        /// <summary>
        /// Shared wiring for both entry points. Each getter is handed to
        /// AddOAuth2ClientWithDefaults together with its client interface and factory. The combined
        /// client is registered as a singleton, so the one instance, and the two inner clients
        /// resolved when it is built, live for the container's lifetime.
        /// </summary>
        private static IServiceCollection AddPlantP360ClientDefault(
            this IServiceCollection services,
            Func<IServiceProvider, ClientDefaultsOptions> projectConfigGettor,
            Func<IServiceProvider, ClientDefaultsOptions> odataConfigGettor)
        {
            // Add the Singleton that hold the default configured IPlantP360Client based on client factories.
            IServiceCollection serviceCollection = services
                        .AddPlantP360Client()
                        .AddOAuth2ClientWithDefaults<IPlantP360ProjectClient, IPlantP360ProjectClientFactory>(projectConfigGettor)
                        .AddOAuth2ClientWithDefaults<IPlantP360ODataClient, IPlantP360ODataClientFactory>(odataConfigGettor)
                        .AddSingleton<IPlantP360Client>(sp =>
                        {
                            // GetService returns null for an unregistered type, which would pass a
                            // null client to the constructor. The logger factory must be
                            // registered because CreateLogger is called on it directly.
                            var odataClient = sp.GetService<IPlantP360ODataClient>();
                            var projectClient = sp.GetService<IPlantP360ProjectClient>();
                            var logger = sp.GetService<ILoggerFactory>();
                            return new PlantP360Client(projectClient, odataClient, logger.CreateLogger<PlantP360Client>());
                        });

            return serviceCollection;
        }

        /// <summary>
        /// Builds the defaults object used by every getter. Backoff delta, minimum and maximum
        /// always come from RetryConstants, and only the retry count varies. Handler names are
        /// fixed strings such as "IPlantP360Client-RetryHandler", so the project and OData clients
        /// get identical names.
        /// </summary>
        private static ClientDefaultsOptions GetDefaultOptions(
            RestClientOptions restClientOptions, 
            PipelineOptions oauthOptions,
            int retries,
            CircuitBreakerConfig breakerConfig,
            bool addRetryAfterSupport)
            
        {
            // A null breakerConfig yields no breaker policy. Otherwise the policy counts only
            // FluentRestException failures whose response status is in
            // CircuitBreakerPolicyFactory.DefaultBreakCodes. Retry-after settings exist only when
            // addRetryAfterSupport is true, with a tolerance equal to the default maximum backoff.
            var clientDefaultsOptions = new ClientDefaultsOptions
            {
                GetCircuitBreakerPolicy = breakerConfig == null ? null
                    : (sp) => sp.GetRequiredService<ICircuitBreakerPolicyFactory>().CreatePolicy<FluentRestException>(
                        breakerConfig,
                        (FluentRestException ex) => CircuitBreakerPolicyFactory.DefaultBreakCodes.Contains(ex.Response.StatusCode),
                        null,
                        Enumerable.Empty<HttpStatusCode>()),
                RestClientOptions = restClientOptions,
                OAuth2Options = oauthOptions,
                Retry = new ClientDefaultsRetryOptions
                {
                    Delta = RetryConstants.DefaultClientBackoff,
                    Min = RetryConstants.DefaultMinBackoff,
                    Max = RetryConstants.DefaultMaxBackoff,
                    Retries = retries,
                    GetStrategy = (sp) => new HttpRetryDetectionStrategy(),
                    HandlerName = $"{nameof(IPlantP360Client)}-RetryHandler",
                    RetryAfterHandlerName = $"{nameof(IPlantP360Client)}-RetryAfterHandler",
                    LinkName = $"{nameof(IPlantP360Client)}-RetryLink"
                },
                RetryAfter = addRetryAfterSupport ? new ClientDefaultsRetryAfterOptions
                {
                    BreakerName = $"{nameof(IPlantP360Client)}-RetryAfterCircuitBreaker",
                    Tolerance = RetryConstants.DefaultMaxBackoff,
                } : null,
            };
            return clientDefaultsOptions;
        }
        }
}
