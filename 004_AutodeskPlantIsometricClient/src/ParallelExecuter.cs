/*
 * Runs a delegate over a collection in rounds of at most maxParallel tasks, and retries failed
 * items in later rounds. A task fails when the delegate throws or returns false. The exception
 * handler then turns the entity and its previous error record into a new record, and a
 * ParallelException carries that record back to the waiting thread. After each round, shouldRetry
 * decides whether the item is queued again or passed to onExit. An optional delay runs between
 * rounds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.Isometric.Client
{
    /// <summary>
    /// Carries the entity and its error record out of a task so the waiting thread can recover them
    /// from the AggregateException.
    /// </summary>
    internal class ParallelException<TEntity, TErrorRecord> : Exception
    {
        public TEntity X { get; set; }
        public TErrorRecord Y { get; set; }

        public ParallelException(TEntity x, TErrorRecord y)
        {
            X = x;
            Y = y;
        }
    }

    public static class ParallelExecuter
    {
        public static void Execute<TEntity, TErrorRecord>(IEnumerable<TEntity> entities,
            int maxParallel,
            Func<TEntity, bool> ftr,
            Func<TEntity, TErrorRecord?, Tuple<TEntity, TErrorRecord>> exceptionHandler,
            Func<TEntity, TErrorRecord, bool> shouldRetry, Action<TEntity, TErrorRecord> onRetry, Action<TEntity, TErrorRecord> onExit,
            Func<Dictionary<TEntity, TErrorRecord>, Dictionary<TEntity, TErrorRecord>, TimeSpan> delayGenerater,
            CancellationToken ct)
            where TErrorRecord : struct
        {
            if (ftr == null)
            {
                return;
            }

            // Each entity starts with a null error record, so the exception handler can tell a
            // first failure from a repeat.
            var queue = new Queue<Tuple<TEntity, TErrorRecord?>>(entities.Select(e => new Tuple<TEntity, TErrorRecord?>(e, null)));
            var tasks = new List<Task>();
            // This dictionary is never cleared, so it keeps the latest record of every entity that
            // has failed in any round, keyed by entity.
            Dictionary<TEntity, TErrorRecord> retryEntitiesAndErrorRecords = new Dictionary<TEntity, TErrorRecord>();
            // This dictionary is cleared after each round's delay, so the delay generator sees
            // only the failures from the round just finished.
            Dictionary<TEntity, TErrorRecord> exitEntitiesAndErrorRecords = new Dictionary<TEntity, TErrorRecord>();
            do
            {
                ct.ThrowIfCancellationRequested();

                // With 120 entities and maxParallel 50, the rounds run 50, 50, then 20 items;
                // retried items are enqueued behind any that have not yet run. A maxParallel of
                // zero or less starts no tasks.
                while (queue.Any() && tasks.Count < maxParallel)
                {
                    var item = queue.Dequeue();                    
                    tasks.Add(Task.Run(() =>
                    {
                        bool ret = false;
                        try
                        {
                            ret = ftr(item.Item1);
                        }
                        catch 
                        {
                            var errorTuple = exceptionHandler?.Invoke(item.Item1, item.Item2);

                            if (errorTuple != null)
                            {
                                // This exception only reports the failure; any other exception
                                // type from a task is filtered out below and ignored.
                                throw new ParallelException<TEntity, TErrorRecord>(errorTuple.Item1, errorTuple.Item2);
                            }
                        }

                        if (!ret) //execute failed but no exception happened, need to call exception handler to determine retry or not
                        {
                            var errorTuple = exceptionHandler?.Invoke(item.Item1, item.Item2);

                            if (errorTuple != null)
                            {
                                throw new ParallelException<TEntity, TErrorRecord>(errorTuple.Item1, errorTuple.Item2);
                            }
                        }
                    }, ct));
                }

                try
                {
                    // WaitAll throws only after every task in the round has finished. Cancellation
                    // raises OperationCanceledException, which is not caught here.
                    Task.WaitAll(tasks.ToArray(), ct);
                }
                catch (AggregateException ex)
                {
                    foreach (var ie in ex.InnerExceptions.OfType<ParallelException<TEntity, TErrorRecord>>().ToArray())
                    {
                        var item = ie.X;
                        var itemErrorReord = ie.Y;
                        retryEntitiesAndErrorRecords[item] = itemErrorReord;
                        exitEntitiesAndErrorRecords[item] = itemErrorReord;

                        if (shouldRetry?.Invoke(item, itemErrorReord) == true)
                        {
                            onRetry?.Invoke(item, itemErrorReord);
                            // The record is queued with the item, so its next failure passes this
                            // record to the exception handler.
                            queue.Enqueue(new Tuple<TEntity, TErrorRecord?>(item, itemErrorReord));
                        }
                        else
                        {
                            onExit?.Invoke(item, itemErrorReord);
                        }
                    }
                }

                // The loop ends only when nothing is left to run or retry.
                if (!queue.Any())
                {
                    break;
                }

                if (delayGenerater != null)
                {
                    // The delay is computed for every round that leaves work queued, whether or
                    // not that round had failures.
                    Thread.Sleep(delayGenerater(retryEntitiesAndErrorRecords, exitEntitiesAndErrorRecords));
                }
                tasks.Clear();
                exitEntitiesAndErrorRecords.Clear();
            }
            while (true);
        }
    }
}
