/*
 * Registers the Plant Projects client and its factory with dependency injection and builds the
 * default options for the OAuth2 client pipeline. AddPlantProjectsClient adds the REST client
 * services and the factory, and sets OAuth2 V2. AddPlantProjectsClientDefault chains that
 * registration with AddOAuth2ClientWithDefaults, which takes its options from a callback.
 * GetDefaultOptions builds those options: retry backoff from shared constants, named handlers, an
 * optional retry-after circuit breaker and an optional circuit-breaker policy.
 */
using System;
using System.Linq;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.OAuth;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Http.Retry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Autodesk.Plant.Projects.Client
{
    /// <summary>
    /// Provides DI extensions for registering a <see cref="IPlantProjectsClient"/>.
    /// </summary>
    public static partial class IServiceCollectionExtensions
    {
        /// <summary>
        /// Provides method to register services that can be injected.
        /// </summary>
        public static IServiceCollection AddPlantProjectsClient(this IServiceCollection serviceCollection)
        {
            AutodeskHttpServiceCollectionExtensions.AddRestClient(serviceCollection);

            // Register the factory used to produce clients by token flow
            ServiceCollectionDescriptorExtensions.TryAddTransient<IPlantProjectsClientFactory, PlantProjectsClientFactory>(serviceCollection);

            // The delegate runs when DependencyOptions is resolved and sets OAuth2 V2 on it.
            OptionsServiceCollectionExtensions.Configure<DependencyOptions>(
                serviceCollection, dependencyOptions =>
                {
                    dependencyOptions.OAuth2Version = OAuth2Version.V2;
                });

            return serviceCollection;
        }

        /// <summary>
        /// The callback receives the service provider and returns the client defaults used to build
        /// the OAuth2 client pipeline.
        /// </summary>
        private static IServiceCollection AddPlantProjectsClientDefault(this IServiceCollection services, Func<IServiceProvider, ClientDefaultsOptions> gettor)
            => services
                .AddPlantProjectsClient()
                .AddOAuth2ClientWithDefaults<IPlantProjectsClient, IPlantProjectsClientFactory>(gettor);

        private static ClientDefaultsOptions GetDefaultOptions(
            RestClientOptions restClientOptions,
            PipelineOptions oauthOptions,
            int retries,
            CircuitBreakerConfig breakerConfig,
            bool addRetryAfterSupport)
        {
            // The handler, retry-after handler and link names all start with
            // "IPlantProjectsClient", which keeps them apart from those of other clients.
            var result = new ClientDefaultsOptions
            {
                RestClientOptions = restClientOptions,
                OAuth2Options = oauthOptions,
                Retry = new ClientDefaultsRetryOptions
                {
                    Delta = RetryConstants.DefaultClientBackoff,
                    Min = RetryConstants.DefaultMinBackoff,
                    Max = RetryConstants.DefaultMaxBackoff,
                    Retries = retries,
                    GetStrategy = _ => new HttpRetryDetectionStrategy(),
                    HandlerName = "IPlantProjectsClient-RetryHandler",
                    RetryAfterHandlerName = "IPlantProjectsClient-RetryAfterHandler",
                    LinkName = "IPlantProjectsClient-RetryLink"
                },

                RetryAfter = addRetryAfterSupport
                    ? new ClientDefaultsRetryAfterOptions
                    {
                        BreakerName = "IPlantProjectsClient-RetryAfterCircuitBreaker",
                        Tolerance = RetryConstants.DefaultMaxBackoff,  // Maintain same preferred backoff ceiling for circuit too
                    }
                    : null
            };
            // A null breakerConfig leaves GetCircuitBreakerPolicy unset.
            if (breakerConfig != null)
            {
                // The policy is built from the service provider when it is requested. It is typed
                // to FluentRestException and counts only responses whose status code is in
                // DefaultBreakCodes.
                result.GetCircuitBreakerPolicy = sp => sp
                    .GetRequiredService<ICircuitBreakerPolicyFactory>()
                    .CreatePolicy<FluentRestException>(
                        breakerConfig,
                        ex => CircuitBreakerPolicyFactory.DefaultBreakCodes.Contains(ex.Response.StatusCode));
            }

            return result;
        }
    }
}
