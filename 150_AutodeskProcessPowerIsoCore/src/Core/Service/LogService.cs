using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core.Service
{
    /// <summary>
    /// The controller's log: messages are kept until FlushLogEvents writes them to the settings'
    /// log file (relative to the working directory), appended or replacing it by AppendToFile.
    /// </summary>
    public class LogService : ControlledService
    {
        private readonly List<string> m_events = new List<string>();

        public LogService(Controller controller)
            : base(controller)
        {
        }

        public bool AppendToFile { get; set; }

        public string LogFilePath => Controller.Config.Settings.Files.LogFile;

        /// <summary>
        /// The log a caller gathers its runs' logs into (the iso job service: the job's summary and
        /// each run's log, handed back as the job's log): set, else beside the run's log, named
        /// after it with ".Output" before its extension (IsoLog.Output.txt).
        /// </summary>
        public string OutputLogFilePath
        {
            get
            {
                string path = RunLogPath;
                if (m_outputLogFilePath != null || string.IsNullOrEmpty(path))
                    return m_outputLogFilePath;
                return Path.ChangeExtension(path, ".Output" + Path.GetExtension(path));
            }
            set => m_outputLogFilePath = value;
        }

        private string m_outputLogFilePath;

        // the log file, taken from the working directory when relative
        private string RunLogPath
        {
            get
            {
                string path = LogFilePath;
                if (!string.IsNullOrEmpty(path) && !Path.IsPathRooted(path) && !string.IsNullOrEmpty(Controller.WorkingDirectory))
                    path = Path.Combine(Controller.WorkingDirectory, path);
                return path;
            }
        }

        public IEnumerable<string> Events => m_events;

        public ILogger GetLogger(Type type) => new Logger(this, type);

        public void Add(LogLevel level, Type type, object message)
        {
            if (level == LogLevel.Error)
                Controller.ErrorsEncountered = true;
            lock (m_events)
                m_events.Add(string.Format(CultureInfo.InvariantCulture, "{0:s} {1} {2}: {3}", DateTime.Now, level, type?.Name, message));
        }

        public void FlushLogEvents()
        {
            string path = RunLogPath;
            if (string.IsNullOrEmpty(path))
                return;
            lock (m_events)
            {
                if (AppendToFile)
                    File.AppendAllLines(path, m_events);
                else
                    File.WriteAllLines(path, m_events);
                m_events.Clear();
            }
        }

        private class Logger : ILogger
        {
            private readonly LogService m_log;
            private readonly Type m_type;

            public Logger(LogService log, Type type)
            {
                m_log = log;
                m_type = type;
            }

            public void Message(LogLevel level, object message) => m_log.Add(level, m_type, message);

            public void MessageFormat(LogLevel level, string format, params object[] args) => m_log.Add(level, m_type, string.Format(CultureInfo.CurrentCulture, format, args));

            // The log keeps messages of every level.
            public bool IsEnabled(LogLevel level) => true;
        }
    }
}
