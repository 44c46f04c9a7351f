/*
 * Holds the settings that the registration helpers read to set up retries, Retry-After handling
 * and circuit breaking, with one subclass for each authorization style. Defaults are three
 * retries, Retry-After on, and a breaker with a 15-second break, failure threshold 0.6, minimum
 * throughput 16 and a 13-second sampling window.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;

namespace Autodesk.Plant.Notification.Client
{
	public abstract class PlantNotificationSharedOptions
	{
		protected PlantNotificationSharedOptions()
		{
			CircuitBreaker = new CircuitBreakerConfig
			{
				DurationOfBreak = TimeSpan.FromSeconds(15.0),
				FailureThreshold = 0.6,
				MinimumThroughput = 16,
				Name = "PlantNotificationCircuitBreader",
				SamplingWindow = TimeSpan.FromSeconds(13.0)
			};
		}

		/// <summary>
		/// This has no default and stays null until configured, yet three-legged registration
		/// writes a custom signer into it.
		/// </summary>
		public RestClientOptions RestClientOptions { get; set; }

		public int Retries { get; set; } = 3;

		public bool RetryAfter { get; set; } = true;

		public CircuitBreakerConfig CircuitBreaker { get; set; }
	}

	public class PlantNotificationThreeLoggedOptions : PlantNotificationSharedOptions
	{
		public Func<CancellationToken, Task<string>> DesktopTokenProvider { get; set; }
		public Action DesktopTokenInvalidate { get; set; }

	}

	public class PlantNotificationTwoLeggedOptions : PlantNotificationSharedOptions
	{
		public PipelineOptions OAuth2Options { get; set; }

	}

}
