using System;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// Shared settings for both sign-in flows. RestClientOptions and ProjectServicePath have no default
/// and stay null unless set.
/// </summary>
public abstract class ForgeNotificationSharedOptions
{
    /// <summary>
    /// Number of times to retry a failed authentication attempt
    /// </summary>
    /// <remarks>
    /// Default is three
    /// </remarks>
    [CLSCompliant(false)]
    public int Retries { get; set; } = 3;

    /// <summary>
    /// Determines if http Retry logic respects Retry-After parameter
    /// </summary>
    /// <remarks>
    /// Default is true
    /// </remarks>
    [CLSCompliant(false)]
    public bool RetryAfter { get; set; } = true;

    /// <summary>
    /// Protected because only the two-legged and three-legged option types are meant to build this
    /// base.
    /// </summary>
    protected ForgeNotificationSharedOptions()
    {
        // Every derived options instance starts with this breaker config, so callers that set only
        // the retry or path settings still get a breaker. Assigning CircuitBreaker afterwards
        // replaces all five values, not just one.
        CircuitBreaker = new CircuitBreakerConfig
        {
            DurationOfBreak = TimeSpan.FromSeconds(15),
            FailureThreshold = 0.6,
            MinimumThroughput = 16,
            Name = "PlantNotificationCircuitBreader",
            SamplingWindow =  TimeSpan.FromSeconds(13)
        };
    }

    /// <summary>
    /// Options to setup http client pipeline
    /// </summary>        
    [CLSCompliant(false)]
    public RestClientOptions RestClientOptions { get; set; }

    /// <summary>
    /// Options to setup the Circuit Breaker pipeline delegate
    /// </summary>        
    [CLSCompliant(false)]
    public CircuitBreakerConfig CircuitBreaker { get; set; }

    /// <summary>
    /// Path to the project server
    /// Each region has its own set of project-service end points
    /// </summary>        
    [CLSCompliant(false)]
    public string ProjectServicePath { get; set; }
}
