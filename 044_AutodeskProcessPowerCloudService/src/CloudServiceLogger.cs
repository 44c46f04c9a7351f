/*
 * Records cloud-service telemetry events: PubNub subscription success or failure, PubNub restore,
 * and handled errors. Each public method builds a dictionary whose keys follow the pattern
 * "PLNT3DLOG.<waypoint>.ATTRIBUTE.<field>" and passes it to LogCIPData. LogCIPData constructs a
 * PnPCIPLogger only when PnPCIPLogger.IsADPOperational() returns true, and it swallows any
 * exception, so callers are never interrupted by logging. The subscribe and restore methods
 * replace null arguments with "N/A", while LogHandleError passes its values through unchanged.
 */
using System;
using System.Collections.Generic;

using Autodesk.ProcessPower;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// 云服务日志类，用于记录PubNub订阅成功、异常信息以及恢复
    /// </summary>
    internal static class CloudServiceLogger
    {
        #region Constants

        /// <summary>
        /// These constants are joined into attribute keys, for example PROJECT_NAME with
        /// WAYPOINT_SUBSCRIBE_PUBNUB gives "PLNT3DLOG.SUBSCRIBEPUBNUB.ATTRIBUTE.PROJECTID".
        /// </summary>
        private const string PROJECT_NAME = "PLNT3DLOG";
        private const string WAYPOINT_SUBSCRIBE_PUBNUB = "SUBSCRIBEPUBNUB";
        private const string WAYPOINT_RESTORE_PUBNUB = "RESTOREPUBNUB";
        private const string WAYPOINT_HANDLE_ERROR = "HANDLEERROR";

        #endregion

        #region Public Methods

        /// <summary>
        /// 记录PubNub订阅成功
        /// </summary>
        /// <param name="projectId">项目ID</param>
        public static void LogSubscribePubnub(string projectId)
        {
            LogCIPData(new Dictionary<string, object>
            {
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.PROJECTID", projectId ?? "N/A" },
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.STATUS", "Success" }
            });
        }

        /// <summary>
        /// 记录PubNub订阅异常
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="jobType">作业类型</param>
        /// <param name="jobStatus">作业状态</param>
        public static void LogPubnubSubscribeError(string projectId, string jobType, string jobStatus)
        {
            // A failure is logged under the same SUBSCRIBEPUBNUB waypoint as a success, so the two
            // are told apart only by STATUS being "Failed" rather than "Success".
            LogCIPData(new Dictionary<string, object>
            {
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.STATUS", "Failed" },
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.PROJECTID", projectId ?? "N/A" },
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.JOBTYPE", jobType ?? "N/A" },
                { $"{PROJECT_NAME}.{WAYPOINT_SUBSCRIBE_PUBNUB}.ATTRIBUTE.JOBSTATUS", jobStatus ?? "N/A" }
            });
        }

        /// <summary>
        /// 记录PubNub恢复
        /// </summary>
        /// <param name="projectId">项目ID</param>
        public static void LogReStorePubnub(string projectId)
        {
            // A restore event carries only the project id and has no STATUS attribute.
            LogCIPData(new Dictionary<string, object>
            {
                { $"{PROJECT_NAME}.{WAYPOINT_RESTORE_PUBNUB}.ATTRIBUTE.PROJECTID", projectId ?? "N/A" }
            });
        }

        /// <summary>
        /// 记录异常信息
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <param name="exceptionMessage">异常信息</param>
        /// <param name="stackTrace">堆栈信息</param>
        public static void LogHandleError(string errorCode, string exceptionMessage, string stackTrace)
        {
            // Null arguments are stored as null here. FULLCALLSTACK is taken at the moment of this
            // call and therefore includes the logger's own frames, unlike the stackTrace argument.
            LogCIPData(new Dictionary<string, object>
            {
                { $"{PROJECT_NAME}.{WAYPOINT_HANDLE_ERROR}.ATTRIBUTE.ERRORCODE", errorCode },
                { $"{PROJECT_NAME}.{WAYPOINT_HANDLE_ERROR}.ATTRIBUTE.EXCEPTIONMESSAGE", exceptionMessage },
                { $"{PROJECT_NAME}.{WAYPOINT_HANDLE_ERROR}.ATTRIBUTE.STACKTRACE", stackTrace },
                { $"{PROJECT_NAME}.{WAYPOINT_HANDLE_ERROR}.ATTRIBUTE.FULLCALLSTACK", Environment.StackTrace }
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 记录CIP数据
        /// </summary>
        private static void LogCIPData(Dictionary<string, object> waypointData)
        {
            // Any exception from the availability check or the logger is caught and discarded, so
            // telemetry problems never reach the caller.
            try
            {
                // When this check returns false, the event is dropped and no logger object is
                // created.
                if (!PnPCIPLogger.IsADPOperational())
                {
                    return;
                }

                PnPCIPLogger cipLogger = new PnPCIPLogger(waypointData);
                cipLogger.LogCIPData();
            }
            catch(Exception)
            {
            }
        }

        #endregion
    }
}
