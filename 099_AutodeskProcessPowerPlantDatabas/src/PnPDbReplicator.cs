using System.Diagnostics;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsDataObjects;
using Autodesk.ProcessPower.Project;
using Autodesk.ProcessPower.ConfigUtility;
using Autodesk.ProcessPower.DataObjects.AutoRelationshipObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Exceptions;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataObjects.UDL;
using Autodesk.ProcessPower.Project.PlantSchemaMapping;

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
