/*
 * Supplies one shared Polly retry policy that retries any exception with exponential backoff. When
 * the inner exception carries a Retry-After delta, that delta plus jitter is used instead. The
 * policy is built lazily under a lock and reused by later callers.
 */
using Autodesk.Http.Fluent.Implementation;
using System;
using Polly;
using System.Threading.Tasks;
using Polly.Retry;

namespace Autodesk.Plant.Projects.Client;

public static class Retrys
{
    public static int RetryCount = 3;
    public static int TimeBase = 3;
    
    private static readonly Random _jitter = new Random();
    private static readonly object _locker = new object();
    
    private static AsyncRetryPolicy _retryPolicy = null;

    /// <summary>
    /// Only the first call builds the policy, so its failAction is the one kept. The retry count
    /// passed to WaitAndRetryAsync is fixed then, while the lambdas reread RetryCount and TimeBase
    /// on every retry.
    /// </summary>
    public static AsyncRetryPolicy GetRetryPolicy(Action failAction = null)
    {
        if (_retryPolicy == null)
        {
            lock (_locker)
            {
                _retryPolicy ??= Policy.Handle<Exception>()
                    .WaitAndRetryAsync(RetryCount,
                        sleepDurationProvider: (retryCount, exp, context) =>
                        {
                            // With TimeBase 3, retries 1, 2 and 3 wait 3, 9 and 27 seconds.
                            TimeSpan defaultTimespan = TimeSpan.FromSeconds(Math.Pow(TimeBase, retryCount));

                            if (exp.InnerException is FluentRestException restException)
                            {
                                if (restException.Response?.Headers.RetryAfter?.Delta.HasValue == true)
                                {
                                    defaultTimespan = JitteredTime(restException.Response.Headers.RetryAfter.Delta.Value);
                                }
                            }

                            return defaultTimespan;
                        },
                        onRetryAsync: (exp, timespan, count, context) =>
                        {
                            // Polly runs this before the wait, so failAction fires as the final
                            // retry is about to start.
                            if(count >= RetryCount)
                                failAction?.Invoke();
                            
                            return Task.CompletedTask;
                        });
            }
        }
        return _retryPolicy;
    }

    private static TimeSpan JitteredTime(TimeSpan time)
    {
        // Next(1, 9) adds 1 to 8 seconds, so a 10-second Retry-After becomes 11 to 18 seconds.
        return time + TimeSpan.FromSeconds(_jitter.Next(1, 9));
    }
}
