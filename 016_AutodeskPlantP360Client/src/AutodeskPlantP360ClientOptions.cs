/*
 * Configuration objects for the P360 clients. PlantP360SharedOptions holds a retry count (3), a
 * retry-after flag (true), REST client options and a circuit-breaker config. The three-legged
 * variants add a delegate that yields a string asynchronously and a no-argument invalidate
 * callback. The two-legged variants add OAuth2 pipeline options. The two container classes each
 * group a project-side options object and an OData-side one.
 */
using System;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;

namespace Autodesk.Plant.P360.Client
{
  public class PlantP360SharedOptions
  {
    public int Retries { get; set; } = 3;

    public bool RetryAfter { get; set; } = true;

    /// <summary>
    /// Protected, so only derived option classes can construct it; each instance gets its own
    /// circuit-breaker config, which callers can replace through the setter.
    /// </summary>
    protected PlantP360SharedOptions()
    {
      CircuitBreaker = new CircuitBreakerConfig
      {
        DurationOfBreak = TimeSpan.FromSeconds(15),
        FailureThreshold = 0.6,
        MinimumThroughput = 16,
        Name = "IPlantP360Client-CircuitBreaker",
        SamplingWindow = TimeSpan.FromSeconds(13)
      };
    }

    /// <summary>
    /// Has no default and stays null until assigned.
    /// </summary>
    public RestClientOptions RestClientOptions { get; set; }

    public CircuitBreakerConfig CircuitBreaker { get; set; }
  }

  public class PlantP360ThreeLeggedOptions
  {
    public PlantP360ProjectThreeLeggedOptions ProjectThreeLeggedOptions { get; set; }

    public PlantP360ODataThreeLeggedOptions ODataThreeLeggedOptions { get; set; }
  }

  public sealed class PlantP360ODataThreeLeggedOptions : PlantP360ThreeLeggedSharedOptions
  {
  }

  public sealed class PlantP360ProjectThreeLeggedOptions : PlantP360ThreeLeggedSharedOptions
  {
  }

  public class PlantP360ThreeLeggedSharedOptions : PlantP360SharedOptions
  {
    public Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<string>> DesktopTokenProvider { get; set; }

    public Action DesktopTokenInvalidate { get; set; }
  }

  public class PlantP360TwoLeggedOptions
  {
    public PlantP360ProjectTwoLeggedOptions ProjectTwoLeggedOptions { get; set; }

    public PlantP360ProjectTwoLeggedOptions ODataTwoLeggedOptions { get; set; }
  }

  public sealed class PlantP360ODataTwoLeggedOptions : PlantP360TwoLeggedSharedOptions
  {
  }

  public sealed class PlantP360ProjectTwoLeggedOptions : PlantP360TwoLeggedSharedOptions
  {
  }

  public class PlantP360TwoLeggedSharedOptions : PlantP360SharedOptions
  {
    public PipelineOptions OAuth2Options { get; set; }
  }
}
