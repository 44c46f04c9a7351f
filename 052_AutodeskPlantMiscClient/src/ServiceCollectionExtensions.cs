/*
 * Registers a storage client interface with the dependency injection container in a two-legged and
 * a three-legged variant, and defines the option classes those variants read. Both variants first
 * run a shared registration that adds the REST client, a transient factory and an OAuth2 V2-only
 * setting. They then add the matching storage client and register the client with a callback that
 * builds its defaults from the configured options. The three-legged options extend the two-legged
 * ones, so both share the retry and circuit-breaker defaults.
 */
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Storage.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using Autodesk.Extensions;

namespace Autodesk.Plant.MiscClient
{
  public class PlantMiscTwoLeggedOptions
  {
    /// <summary>
    /// A value of 0 or less turns retries off in both registrations, and a positive value also
    /// replaces the default retry count.
    /// </summary>
    public int Retries { get; set; } = 3;
    public bool RetryAfter { get; set; } = true;
    public PlantMiscTwoLeggedOptions()
    {
      // Default breaker settings are a 15-second break, a 0.6 failure threshold, at least 16 calls
      // and a 13-second sampling window; configuration replaces them only by assigning a new
      // object.
      this.CircuitBreaker = new ()
      {
        DurationOfBreak = TimeSpan.FromSeconds(15),
        FailureThreshold = 0.6,
        MinimumThroughput = 16,
        Name = "PlantMiscClientBreader",
        SamplingWindow = TimeSpan.FromSeconds(13)
      };
    }
    public PipelineOptions OAuth2Options { get; set; }
    public RestClientOptions RestClientOptions { get; set; }
    public Http.CircuitBreaker.CircuitBreakerConfig CircuitBreaker { get; set; }
  }
  public class PlantMiscThreeLeggedOptions : PlantMiscTwoLeggedOptions
  {
    public Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<string>> DesktopTokenProvider { get; set; }
    public Action DesktopTokenInvalidate { get; set; }
  }

  public static class ServiceCollectionExtensions
  {
    public static IServiceCollection AddPlantSingedOSSClient(this IServiceCollection collection)
    {
      collection.AddRestClient();
      collection.AddTransient<IPlantMiscClientFactory, PlantMiscClientFactory>();
      collection.Configure<DependencyOptions>(dependencyOptions =>
      {
        // Forces the shared DependencyOptions to OAuth2 V2 only.
        dependencyOptions.OAuth2Version = Http.OAuth.OAuth2Version.V2Only;
      });
      return collection;
    }
    public static IServiceCollection AddPlantSingedOSSClientTwoLegged(this IServiceCollection collection)
    {
      return
      collection
      .AddPlantSingedOSSClient()
      .AddStorageClientTwoLegged()
      .AddOAuth2ClientWithDefaults<IPlantMiscClient, IPlantMiscClientFactory>(sp =>
      {
        var so = sp.GetRequiredService<IOptions<StorageTwoLeggedOptions>>().Value;
        var po = sp.GetRequiredService<IOptions<PlantMiscTwoLeggedOptions>>().Value;

        // The storage and the client RestClientOptions must both be configured, and these checks
        // reject a null one when the callback runs.
        Check.IsNotNull(so.RestClientOptions, nameof(so.RestClientOptions));
        Check.IsNotNull(po.RestClientOptions, nameof(po.RestClientOptions));
        var cdo = ClientDefaultsOptions.GetDefaultOptions(
          nameof(IPlantMiscClient),
          po.CircuitBreaker,
          withRetries: po.Retries > 0,
          withRetryAfter: po.RetryAfter);

        // For example, Retries = 5 gives withRetries true and sets the count to 5, while Retries =
        // 0 leaves the retry settings from GetDefaultOptions untouched.
        if (po.Retries > 0)
        {
          cdo.Retry.Retries = po.Retries;
        }
        cdo.RestClientOptions = po.RestClientOptions;
        cdo.OAuth2Options = po.OAuth2Options;
        return cdo;
      });
    }
    public static IServiceCollection AddPlantSingedOSSClientThreeLegged(this IServiceCollection collection)
    {
      return
        collection
        .AddPlantSingedOSSClient()
        .AddStorageClientThreeLegged()
        .AddOAuth2ClientWithDefaults<IPlantMiscClient, IPlantMiscClientFactory>(sp =>
        {
          // Only RestClientOptions is copied onto the defaults here, and it is not checked for
          // null, unlike the two-legged path.
          var po = sp.GetRequiredService<IOptions<PlantMiscThreeLeggedOptions>>().Value;
          var cdo = ClientDefaultsOptions.GetDefaultOptions(
            nameof(IPlantMiscClient),
            po.CircuitBreaker,
            withRetries: po.Retries > 0,
            withRetryAfter: po.RetryAfter);

          if (po.Retries > 0)
          {
            cdo.Retry.Retries = po.Retries;
          }
          cdo.RestClientOptions = po.RestClientOptions;
          return cdo;
        });
    }
  }
}
