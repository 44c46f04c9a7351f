/*
 * Registers the realtime notification client for dependency injection: the REST client services
 * and a factory go in first, then an OAuth2 client registration whose defaults come from a
 * callback. That callback reads the three-legged options, installs a desktop request signer on
 * their REST options, and sets the retry and Retry-After behaviour. It adds a circuit breaker only
 * when the options configure one.
 */
using System;
using System.Linq;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Http.Retry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Autodesk.Plant.PubNub;

public static class IServiceCollectionExtensions
{
    /// <summary>
    /// Adds IPlantPubnubClient, signed by the desktop token callbacks of PlantPubnubThreeLeggedOptions, on the channel
    /// settings of PlantPubnubConfig (both read when the client is first resolved).
    /// </summary>
    public static IServiceCollection AddPlantPubnubClientThreeLegged(this IServiceCollection services)
    {
        services.AddRestClient();
        // TryAdd leaves any IPlantPubnubClientFactory registered earlier in place, so a caller's
        // own factory wins over PlantPubnubFactory.
        services.TryAddTransient<IPlantPubnubClientFactory, PlantPubnubFactory>();
        return services.AddOAuth2ClientWithDefaults<IPlantPubnubClient, IPlantPubnubClientFactory>(sp =>
        {
            var options = sp.GetRequiredService<IOptions<PlantPubnubThreeLeggedOptions>>().Value;
            // The signer is assigned into the options object itself, so it replaces any
            // CustomSigner already configured there.
            options.RestClientOptions.Authorization.CustomSigner = new DesktopRequestSigner(options.DesktopTokenProvider, options.DesktopTokenInvalidate);
            // The same RestClientOptions instance that now carries the signer is handed on, and
            // each retry decision uses a new HttpRetryDetectionStrategy.
            var defaults = new ClientDefaultsOptions
            {
                Name = "IPlantPubnubClient",
                RestClientOptions = options.RestClientOptions,
                Retry = new ClientDefaultsRetryOptions { Retries = options.Retries, GetStrategy = _ => new HttpRetryDetectionStrategy() },
                RetryAfter = options.RetryAfter ? new ClientDefaultsRetryAfterOptions() : null,
            };
            if (options.CircuitBreaker != null)
            {
                // Each FluentRestException is cast to HttpResponseException, and it counts towards
                // breaking only when its response status is one of DefaultBreakCodes.
                defaults.GetCircuitBreakerPolicy = p => p.GetRequiredService<ICircuitBreakerPolicyFactory>().CreatePolicy<FluentRestException>(options.CircuitBreaker,
                    ex => CircuitBreakerPolicyFactory.DefaultBreakCodes.Contains(((HttpResponseException)ex).Response.StatusCode));
            }

            return defaults;
        });
    }
}
