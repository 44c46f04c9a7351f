using System;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;

namespace Autodesk.Plant.Projects.Client;


/// <summary>
/// Intended to make it easier to do 2-legged and 3-legged in a similar way, though we currently need slightly different properties.
/// </summary>
public class PlantProjectsSharedOptions
{
    public RestClientOptions RestClientOptions { get; set; }
    public CircuitBreakerConfig CircuitBreaker { get; set; }

    /// <summary>
    /// Default 3, matching Retrys.RetryCount.
    /// </summary>
    public int Retries { get; set; } = 3;
    public bool RetryAfter { get; set; } = true;

    // Default TTL for caching folder contents
    public TimeSpan FolderCacheTtl { get; set; } = TimeSpan.FromMinutes(120);
    public bool EnableFolderCache { get; set; } = true;

    /// <summary>
    /// Protected so only the two- or three-legged subclasses are created; each gets its own circuit
    /// breaker settings.
    /// </summary>
    protected PlantProjectsSharedOptions()
    {
        // The breaker opens for 15s once at least 16 calls in a 13s window fail at a rate of 60%
        // or more.
        CircuitBreaker = new CircuitBreakerConfig()
        {
            DurationOfBreak = TimeSpan.FromSeconds(15),
            FailureThreshold = 0.6,
            MinimumThroughput = 16,
            Name = $"{nameof(IPlantProjectsClient)}-{nameof(CircuitBreaker)}",
            SamplingWindow = TimeSpan.FromSeconds(13),
        };
    }
}

/// <summary>
/// Mostly same as shared, but is 3-legged
/// </summary>
public class PlantProjectsThreeLeggedOptions : PlantProjectsSharedOptions
{
    public Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<string>> DesktopTokenProvider { get; set; }
    public Action DesktopTokenInvalidate { get; set; }

    public PlantProjectsThreeLeggedOptions() : base()
    {
    }
}

/// <summary>
/// Mostly same as shared, but is 2-legged
/// </summary>
public class PlantProjectsTwoLeggedOptions : PlantProjectsSharedOptions
{
    public PipelineOptions OAuth2Options { get; set; }
    public PlantProjectsTwoLeggedOptions() : base()
    {
    }
}
