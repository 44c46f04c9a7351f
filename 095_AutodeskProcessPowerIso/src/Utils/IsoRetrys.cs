/*
 * Builds Polly retry policies for an exception type and caches one synchronous and one
 * asynchronous policy per type, each dictionary behind its own lock. Both policies retry up to
 * Constants.GenericRetryCount times. When the callback sees the last retry count, it logs the
 * exception text and runs the optional fallAction. Later calls for the same type get the cached
 * policy, so a fallAction passed after the first call for that type is not used.
 */
using Autodesk.Plant.Isometric.Client;
using Autodesk.ProcessPower.Iso.CloudManager;
using Autodesk.ProcessPower.Iso.CloudManager.EventArg;
using Autodesk.ProcessPower.Iso.Data;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LogLevel = Autodesk.ProcessPower.Iso.Data.LogLevel;

namespace Autodesk.ProcessPower.Iso.Utils
{
    public static class IsoRetrys
    {
        private static readonly Random Jitter = new Random();
        /// <summary>
        /// Keyed by exception type; the first policy built for a type is shared by every later
        /// caller.
        /// </summary>
        private static readonly IDictionary<Type, RetryPolicy> RetryPolicyDict = new ConcurrentDictionary<Type, RetryPolicy>();
        private static readonly IDictionary<Type, RetryPolicy> RetryAsyncPolicyDict = new ConcurrentDictionary<Type, RetryPolicy>();
        /// <summary>
        /// Base of the synchronous policy's exponential wait: retry t waits TimeBase^t seconds
        /// before the cap.
        /// </summary>
        private static readonly int TimeBase = 3;
        /// <summary>
        /// When null, the final-retry message is not logged.
        /// </summary>
        public static IsoCloudManagerLogger Logger { get; set; }
        public static RetryPolicy CommonRetryPolicy<TException>(
            Action<TException> fallAction = null) where TException : Exception
        {
            var type = typeof(TException);
            // Holding the lock across the check and the store means two threads cannot both build
            // a policy for the same type.
            lock (RetryPolicyDict)
            {
                RetryPolicy polly;
                if (RetryPolicyDict.ContainsKey(type))
                {
                    polly = RetryPolicyDict[type];
                }
                else
                {
                    // Waits grow as 3^attempt seconds plus jitter, capped at the async policy's longest
                    // wait: attempt 1 waits about 3 s, attempt 3 about 27 s, attempt 10 about 60 s.
                    polly = Policy.Handle<TException>()
                        .WaitAndRetry(Constants.GenericRetryCount,
                        t => JitteredTime(TimeSpan.FromSeconds(Math.Min(Math.Pow(TimeBase, t), 10 + 5 * Constants.GenericRetryCount))), (exp, timespan, count, content) =>
                        {
                            // count runs from 1 to GenericRetryCount. This branch fires in the
                            // callback ahead of the last retry, so it runs whether or not that
                            // last attempt succeeds. Because the policy handles only TException,
                            // the cast yields the exception itself.
                            if (count >= Constants.GenericRetryCount)
                            {
                                Logger?.Message(LogLevel.Error, exp.ExtractAllMessage());
                                fallAction?.Invoke(exp as TException);
                            }
                        });
                    RetryPolicyDict[type] = polly;
                }
                return polly;
            }
        }

        public static RetryPolicy CommonRetryAsyncPolicy<TException>(
            Action<TException> fallAction = null) where TException : Exception
        {
            var type = typeof(TException);
            lock (RetryAsyncPolicyDict)
            {
                RetryPolicy polly;
                if (RetryAsyncPolicyDict.ContainsKey(type))
                {
                    polly = RetryAsyncPolicyDict[type];
                }
                else
                {
                    polly = Policy.Handle<TException>()
                        .WaitAndRetryAsync(Constants.GenericRetryCount,
                        t => TimeSpan.FromSeconds(10 + 5 * t), (exp, timespan, count, content) =>
                        {
                            // Same last-retry logging and fallAction handling as the synchronous
                            // policy.
                            if (count >= Constants.GenericRetryCount)
                            {
                                Logger?.Message(LogLevel.Error, exp.ExtractAllMessage());
                                fallAction?.Invoke(exp as TException);
                            }
                        });
                    RetryAsyncPolicyDict[type] = polly;
                }
                return polly;
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so 0 to 99 ms is added. For example, 3 s becomes a
        /// value from 3.000 to 3.099 s.
        /// </summary>
        public static TimeSpan JitteredTime(TimeSpan time)
        {
            // Add a small fraction (0.1 of a second) of jitter to avoid all requests retry at the same time.
            return time + TimeSpan.FromMilliseconds(Jitter.Next(0, 100));
        }

    }
}
