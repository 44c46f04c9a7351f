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

namespace Autodesk.Plant.Notification.Client
{
	/// <summary>
	/// Helper class containing Autodesk.Plant.Notification.Client service registration helpers.
	/// </summary>
	public static class IServiceCollectionExtensions
	{
		/// <summary>
		/// Adds IPlantNotificationClientFactory to the given <paramref name="serviceCollection"/>
		/// </summary>
		/// <param name="serviceCollection">
		/// Service collection to add to.
		/// </param>
		/// <returns>
		/// <paramref name="serviceCollection"/>, with the factory added.
		/// </returns>
		public static IServiceCollection AddPlantNotificationClient(this IServiceCollection serviceCollection)
		{
			// Registers the shared REST client infrastructure first, because the factory below is
			// built from its client factory.
			serviceCollection.AddRestClient();
			// TryAdd keeps any factory the caller registered earlier, so calling this method more
			// than once adds no duplicate.
			serviceCollection.TryAddTransient<IPlantNotificationClientFactory, PlantNotificationFactory>();
			return serviceCollection;
		}

		/// <summary>
		/// Adds IPlantNotificationClient and IPlantNotificationClientFactory to the given <paramref name="services"/> with
		/// default configuration for two-legged authorization scenarios.
		/// </summary>
		/// <param name="services">
		/// Service collection to add to.
		/// </param>
		/// <returns>
		/// <paramref name="services"/>, with PlantNotificationClient added.
		/// </returns>
		public static IServiceCollection AddPlantNotificationClientTwoLegged(this IServiceCollection services)
		{
			return services.AddPlantNotificationClientDefault(sp =>
			{
				// Reads the bound options at resolve time, so configuration applied after
				// registration still takes effect.
				var options = sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<PlantNotificationTwoLeggedOptions>>().Value;
				return GetDefaultOptions(options.RestClientOptions, options.OAuth2Options, options.Retries, options.CircuitBreaker, options.RetryAfter);
			});
		}

		/// <summary>
		/// Adds IPlantNotificationClient and IPlantNotificationClientFactory to the given <paramref name="services"/> with
		/// default configuration for three-legged authorization scenarios.
		/// </summary>
		/// <param name="services">
		/// Service collection to add to.
		/// </param>
		/// <returns>
		/// <paramref name="services"/>, with PlantNotificationClient added.
		/// </returns>
		public static IServiceCollection AddPlantNotificationClientThreeLegged(this IServiceCollection services)
		{
			return services.AddPlantNotificationClientDefault(sp =>
			{
				var options = sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<PlantNotificationThreeLoggedOptions>>().Value;
				// Three-legged calls are signed by the desktop token delegates, which is why no
				// OAuth2 pipeline options are passed on the next line.
				options.RestClientOptions.Authorization.CustomSigner = new DesktopRequestSigner(options.DesktopTokenProvider, options.DesktopTokenInvalidate);
				return GetDefaultOptions(options.RestClientOptions, null, options.Retries, options.CircuitBreaker, options.RetryAfter);
			});
		}


		/// <summary>
		/// Both public registration paths share this, differing only in how the client defaults are
		/// produced from the service provider.
		/// </summary>
		private static IServiceCollection AddPlantNotificationClientDefault(this IServiceCollection services, Func<IServiceProvider, ClientDefaultsOptions> gettor)
		{
			var s = services.AddPlantNotificationClient();
			return s.AddOAuth2ClientWithDefaults<IPlantNotificationClient, IPlantNotificationClientFactory>(gettor);
		}

		/// <summary>
		/// A null breakerConfig leaves no circuit-breaker policy set; a false addRetryAfterSupport
		/// leaves RetryAfter null, so no retry-after breaker is configured.
		/// </summary>
		private static ClientDefaultsOptions GetDefaultOptions(RestClientOptions restClientOptions, PipelineOptions oauthOptions, int retries, CircuitBreakerConfig breakerConfig, bool addRetryAfterSupport)
		{
			var options = new ClientDefaultsOptions
			{
				RestClientOptions = restClientOptions,
				OAuth2Options = oauthOptions,
				Retry = new ClientDefaultsRetryOptions
				{
					Delta = RetryConstants.DefaultClientBackoff,
					Min = RetryConstants.DefaultMinBackoff,
					Max = RetryConstants.DefaultMaxBackoff,
					Retries = retries,

					GetStrategy = sp => new HttpRetryDetectionStrategy(),

					HandlerName = "IPlantNotificationClient-RetryHandler",
					RetryAfterHandlerName = "IPlantNotificationClient-RetryAfterHandler",
					LinkName = "IPlantNotificationClient-RetryLink"
				},
				RetryAfter = !addRetryAfterSupport ? null : new ClientDefaultsRetryAfterOptions
				{
					BreakerName = "IPlantNotificationClient-RetryAfterCircuitBreaker",
					Tolerance = RetryConstants.DefaultMaxBackoff,
				},

			};

			// Callers can turn the circuit breaker off by setting the CircuitBreaker option to
			// null.
			if (breakerConfig != null)
			{
				options.GetCircuitBreakerPolicy = sp =>
				{
					var factory = sp.GetRequiredService<ICircuitBreakerPolicyFactory>();
					// The cast assumes every FluentRestException reaching this filter is an
					// HttpResponseException; any other subtype would throw here instead of being
					// classified.
					return factory.CreatePolicy<FluentRestException>(breakerConfig, ex => CircuitBreakerPolicyFactory.DefaultBreakCodes.Contains(((HttpResponseException)ex).Response.StatusCode));
				};
			}

			return options;
		}
	}

}
