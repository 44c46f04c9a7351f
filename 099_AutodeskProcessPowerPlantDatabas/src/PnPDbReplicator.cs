using System.Diagnostics;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// The log level for coarser grain event log monitoring
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        ///  log all events, mostly for debug
        /// </summary>
        Debug = 0,
        /// <summary>
        /// log progress details, such as what a run on demand reports when verbose
        /// </summary>
        Detail,
        /// <summary>
        /// log informational events
        /// </summary>
        Info,
        /// <summary>
        /// log warnings
        /// </summary>
        Warn,
        /// <summary>
        /// log errors
        /// </summary>
        Error,
        /// <summary>
        /// log fatal errors
        /// </summary>
        Fatal
    }

    /// <summary>
    /// The reason why acquiring the synchronization lock failed.
    /// </summary>
    public enum LockFailureReason
    {
        /// <summary>
        /// The value reported when no failure was recorded. Acquired, not this value, shows whether
        /// the lock was taken.
        /// </summary>
        NoFailure,
        /// <summary>
        /// Set after one command timeout, with no retry.
        /// </summary>
        TimeoutExpired,
        /// <summary>
        /// Set after about 2 seconds of repeated deadlock retries.
        /// </summary>
        DeadLock,
        /// <summary>
        /// The tlock table was not found, for example when AddLockTable was never run on this
        /// database.
        /// </summary>
        LockTableMissing,
        GeneralFailure
    }
}
