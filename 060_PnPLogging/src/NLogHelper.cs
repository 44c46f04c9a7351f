/*
 * Sets up NLog once, when the class is first used, and hands Info and Error calls to a single
 * logger behind a singleton. Defaults are a "logs" folder and levels Debug through Fatal. An
 * optional PnPLogging.json in the application base directory can replace each setting, but only
 * when it holds a usable value. The configuration must be assigned before the logger is fetched so
 * that the logger picks it up.
 */
using Newtonsoft.Json.Linq;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PnPLogging
{
    internal class NLogHelper
    {
        private static readonly NLogHelper instance = new NLogHelper();
        private static Logger logger;

        public static NLogHelper Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Runs once, before Instance or any logging call is first used, so the whole configuration
        /// is fixed for the life of the process.
        /// </summary>
        static NLogHelper()
        {
            var logFolderPath = "logs";
            var minLogLevel = NLog.LogLevel.Debug;
            var maxLogLevel = NLog.LogLevel.Fatal;

            // PnPLogging.json 파일 읽기
            var pnpLoggingFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PnPLogging.json");

            if (File.Exists(pnpLoggingFilePath))
            {
                try
                {
                    var fileContent = File.ReadAllText(pnpLoggingFilePath);
                    var fileObj = JObject.Parse(fileContent);
                    if (fileObj != null)
                    {
                        // 로그 경로
                        var parsedLogFolderPath = (string)fileObj.GetValue("logFolderPath");
                        if (!string.IsNullOrWhiteSpace(parsedLogFolderPath))
                        {
                            // Environment variables written as %NAME% in the path are expanded
                            // here.
                            logFolderPath = Environment.ExpandEnvironmentVariables(parsedLogFolderPath);
                        }

                        // 최소 로그 레벨
                        var parsedMinLogLevel = LogLevel.AllLevels.FirstOrDefault(p => p.Name == (string)fileObj.GetValue("minLogLevel"));
                        if (parsedMinLogLevel != null)
                        {
                            minLogLevel = parsedMinLogLevel;
                        }

                        // 최대 로그 레벨
                        var parsedMaxLogLevel = LogLevel.AllLevels.FirstOrDefault(p => p.Name == (string)fileObj.GetValue("maxLogLevel"));
                        if (parsedMaxLogLevel != null)
                        {
                            maxLogLevel = parsedMaxLogLevel;
                        }
                    }
                }
                catch { }
            }

            // Errors in the configuration are thrown, while errors during logging are suppressed.
            LogManager.ThrowConfigExceptions = true;
            LogManager.ThrowExceptions = false;
            var config = new LoggingConfiguration();

            var logFile = new FileTarget("logfile")
            {
                FileName = logFolderPath + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt",
                Encoding = Encoding.UTF8,
                ArchiveEvery = FileArchivePeriod.Day,
                Layout = new JsonLayout
                {
                    Attributes =
                    {
                        new JsonAttribute("time", "${longdate}"),
                        new JsonAttribute("level", "${level}"),
                        new JsonAttribute("message", "${message}"),
                        new JsonAttribute("properties", new JsonLayout {IncludeEventProperties = true}, false),
                        new JsonAttribute("exception", new JsonLayout{
                            Attributes =
                            {
                                new JsonAttribute("type", "${exception:format=type}"),
                                new JsonAttribute("message", "${exception:format=message}"),
                                new JsonAttribute("stacktrace", "${exception:format=tostring}")
                            }},  false)
                    }
                }
            };

            // The "*" pattern applies the rule to every logger name, and it covers the levels from
            // min to max inclusive.
            config.AddRule(minLogLevel, maxLogLevel, logFile, "*");
            LogManager.Configuration = config;
            logger = LogManager.GetCurrentClassLogger();
        }

        public void Info(string message)
        {
            logger.Info(message);
        }

        public void Error(Exception ex, string message)
        {
            logger.Error(ex, message);
        }
    }
}
