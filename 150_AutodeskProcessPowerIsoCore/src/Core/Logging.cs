namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// How much a log message matters; the parts name the same level several ways.
    /// </summary>
    public enum LogLevel
    {
        Default,
        Debug,
        DEBUG = Debug,
        Trace = Debug,
        DetailedInfo = Debug,
        Verbose = Debug,
        Info,
        INFO = Info,
        Information = Info,
        Informatics = Info,
        STATUS = Info,
        Warning,
        WARNING = Warning,
        Warn = Warning,
        WARN = Warning,
        Error,
        ERROR = Error,
        Errors = Error,
        SEV_1 = Error,
        Fatal = Error
    }
}

namespace Autodesk.ProcessPower.Iso.Core
{
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// Writes a class's messages to its controller's log.
    /// </summary>
    public interface ILogger
    {
        void Message(LogLevel level, object message);

        void MessageFormat(LogLevel level, string format, params object[] args);

        bool IsEnabled(LogLevel level);
    }
}
