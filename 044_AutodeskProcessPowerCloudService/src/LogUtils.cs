/*
 * Collects log entries from any thread into two concurrent queues, brief and detailed, and later
 * writes them to text files beside a Plant project. AddLog formats an entry with WrapLog and
 * routes it by LogType, while exception text always goes to the brief queue. DumpLog reads the
 * PLANTCOLLABORATIONLOG system variable to decide which queues are written, then replaces both
 * queues, so entries left unwritten are dropped.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;

namespace Autodesk.ProcessPower.CloudService
{
    public static class LogUtils
    {
        public enum LogType
        {
            brief,
            detailed
        };
        /// <summary>
        /// DumpLog replaces these queues rather than clearing them, so read them through the field
        /// each time instead of holding on to an instance.
        /// </summary>
        public static ConcurrentQueue<string> briefLogContent = new ConcurrentQueue<string>();
        public static ConcurrentQueue<string> detailedLogContent = new ConcurrentQueue<string>();

        public static string WrapLog(string action, string threadID, string itemName, string elapsedTime, string additionalInfo = null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The leading line break separates entries when many are appended to the same file.
            stringBuilder.AppendLine("\r\nLog Entry : ");
            stringBuilder.AppendLine(DateTime.Now.ToLongTimeString() + ", " + DateTime.Now.ToLongDateString());
            stringBuilder.AppendLine("ThreadID: " + threadID);
            if (!string.IsNullOrEmpty(itemName))
            {
                stringBuilder.AppendLine(action + " for " + itemName);
            }
            else
            {
                stringBuilder.AppendLine(action);
            }
            // Null values leave their line out, but an empty string still writes a line, such as
            // "Elapsed Time: ".
            if (elapsedTime != null) stringBuilder.AppendLine("Elapsed Time: " + elapsedTime);
            if (additionalInfo != null) stringBuilder.AppendLine(additionalInfo);
            stringBuilder.AppendLine("-------------------------------");
            return stringBuilder.ToString();
        }

        public static string WrapException(Exception ex)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (ex.Message != null)
            {
                stringBuilder.AppendLine("Exception Message: " + ex.Message);
            }
            // Adds one line per inner exception, so an outer error wrapping an IOException gives
            // two lines; the walk stops at the first inner exception whose Message is null.
            while (ex.InnerException != null && ex.InnerException.Message != null)
            {
                stringBuilder.AppendLine(ex.InnerException.Message);
                ex = ex.InnerException;
            }
            return stringBuilder.ToString();
        }

        public static void AddExceptionInformationIntoLog(Exception ex)
        {
            briefLogContent.Enqueue(WrapException(ex));
        }

        public static void AddLog(string action, string threadID, string itemName, string elapsedTime, LogType logtype, string additionalInfo = null)
        {
            switch (logtype)
            {
                case LogType.brief:
                    briefLogContent.Enqueue(WrapLog(action, threadID, itemName, elapsedTime, additionalInfo));
                    break;
                case LogType.detailed:
                    detailedLogContent.Enqueue(WrapLog(action, threadID, itemName, elapsedTime, additionalInfo));
                    break;
                // A value outside the enum, such as (LogType)5, is queued as detailed.
                default:
                    detailedLogContent.Enqueue(WrapLog(action, threadID, itemName, elapsedTime, additionalInfo));
                    break;
            }

        }

        public static void DumpLog(PlantProject project)
        {
            try
            {
                // 0 writes nothing, 1 writes the brief log, 2 writes brief and then detailed, 3 or
                // more writes only brief, and negatives write nothing. Any failure, including a
                // null project, is swallowed.
                int pref = Convert.ToInt32(Application.GetSystemVariable("PLANTCOLLABORATIONLOG"));

                string projectPath = project.ProjectFolderPath;
                string projectName = project.Name;

                if (pref == 0)
                {
                    return;
                }

                if (pref >= 1)
                {
                    AddBriefLog(projectPath, projectName);
                }

                if (pref == 2)
                {
                    AddDetailedLog(projectPath, projectName);
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, including the early return and failures, so queued entries
                // are discarded whether or not they reached a file.
                briefLogContent = new ConcurrentQueue<string>();
                detailedLogContent = new ConcurrentQueue<string>();
            }
        }

        private static void AddBriefLog(string projectPath, string projectName)
        {
            string briefLogFileName;

            if (Directory.Exists(projectPath))
            {
                // Picks the first unused number: with Proj_briefLog_1.txt and Proj_briefLog_2.txt
                // present, the new file is Proj_briefLog_3.txt, so each dump starts a new file.
                int i = 1;
                while (true)
                {
                    briefLogFileName = projectPath + "\\" + projectName + "_briefLog_" + i.ToString() + ".txt";
                    if (File.Exists(briefLogFileName))
                    {
                        i = i + 1;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // When the project folder does not exist, the file goes to its parent folder with
                // a timestamp suffix instead of a counter.
                briefLogFileName = Directory.GetParent(projectPath).FullName + "\\" + projectName + "_briefLog_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss_fffffff") + ".txt";
            }

            // Drains the queue, appending each entry in order; entries enqueued by other threads
            // during the loop are written too.
            while (LogUtils.briefLogContent.TryDequeue(out var logString))
            {
                File.AppendAllText(@briefLogFileName, logString);
            }
        }

        /// <summary>
        /// Uses the same naming and draining as AddBriefLog, for the detailed queue and
        /// "_detailedLog_" names.
        /// </summary>
        private static void AddDetailedLog(string projectPath, string projectName)
        {
            string detailedLogFileName;

            if (Directory.Exists(projectPath))
            {
                int i = 1;
                while (true)
                {
                    detailedLogFileName = projectPath + "\\" + projectName + "_detailedLog_" + i.ToString() + ".txt";
                    if (File.Exists(detailedLogFileName))
                    {
                        i = i + 1;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                detailedLogFileName = Directory.GetParent(projectPath).FullName + "\\" + projectName + "_detailedLog_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss_fffffff") + ".txt";
            }

            while (LogUtils.detailedLogContent.TryDequeue(out var logString))
            {
                File.AppendAllText(@detailedLogFileName, logString);
            }
        }
    }
}
