// The earlier Polly call ExecuteAsync(Func<Task<TResult>>, Context) (a delegate that does not take the context), for code built on Polly 7.
using System;
using System.Threading.Tasks;

namespace Polly
{
    internal static class PollyCompat
    {
        public static Task<TResult> ExecuteAsync<TResult>(this IAsyncPolicy policy, Func<Task<TResult>> action, Context context) =>
            policy.ExecuteAsync(_ => action(), context);
    }
}
