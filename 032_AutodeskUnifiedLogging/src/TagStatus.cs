using System;
using Microsoft.Extensions.Logging;

namespace Autodesk.UnifiedLogging {
    /// <summary>
    /// The UL status of a span, bound to a <see cref="LogLevel"/>.
    /// </summary>
    public sealed class TagStatus {
        /// <summary>
        /// The critical status.
        /// </summary>
        public static readonly TagStatus Critical = new TagStatus(LogLevel.Critical, "CRITICAL");

        /// <summary>
        /// The debug status.
        /// </summary>
        public static readonly TagStatus Debug = new TagStatus(LogLevel.Debug, "DEBUG");

        /// <summary>
        /// The error status.
        /// </summary>
        public static readonly TagStatus Error = new TagStatus(LogLevel.Error, "ERROR");

        /// <summary>
        /// The information status.
        /// </summary>
        public static readonly TagStatus Information = new TagStatus(LogLevel.Information, "INFO");

        /// <summary>
        /// The status of a span that is not logged.
        /// </summary>
        public static readonly TagStatus None = new TagStatus(LogLevel.None, "NONE");

        /// <summary>
        /// The trace status.
        /// </summary>
        public static readonly TagStatus Trace = new TagStatus(LogLevel.Trace, "TRACE");

        /// <summary>
        /// The warning status.
        /// </summary>
        public static readonly TagStatus Warning = new TagStatus(LogLevel.Warning, "WARN");

        /// <summary>
        /// The name is both the text stored in Fields and the text that the string cast parses
        /// back.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Private, so only the seven instances below exist and reference equality compares
        /// statuses.
        /// </summary>
        private TagStatus(LogLevel value, string name) {
            LogLevel = value;
            _name = name;
        }

        /// <summary>
        /// Gets the log level of this status.
        /// </summary>
        public LogLevel LogLevel { get; }

        /// <inheritdoc />
        public override string ToString() {
            return _name;
        }

        /// <summary>
        /// Tries to parse a string as an UL TagStatus
        /// </summary>
        /// <param name="str">The string to be parsed</param>
        /// <returns>the UL TagStatus object</returns>
        /// <exception cref="InvalidCastException"></exception>
        public static explicit operator TagStatus(string str) {
            // Ordinal and case sensitive, so "info" or "Information" fails; only the exact short
            // names such as "INFO" and "WARN" are accepted.
            if (string.CompareOrdinal(str, Critical.ToString()) == 0) {
                return Critical;
            }

            if (string.CompareOrdinal(str, Debug.ToString()) == 0) {
                return Debug;
            }

            if (string.CompareOrdinal(str, Error.ToString()) == 0) {
                return Error;
            }

            if (string.CompareOrdinal(str, Information.ToString()) == 0) {
                return Information;
            }

            if (string.CompareOrdinal(str, None.ToString()) == 0) {
                return None;
            }

            if (string.CompareOrdinal(str, Trace.ToString()) == 0) {
                return Trace;
            }

            if (string.CompareOrdinal(str, Warning.ToString()) == 0) {
                return Warning;
            }

            // Null or any unknown text ends here.
            throw new InvalidCastException();
        }

        /// <summary>
        /// Converts a log level into an UL TagStatus
        /// </summary>
        /// <param name="level">The log level to be converted</param>
        /// <returns>the UL TagStatus object</returns>
        /// <exception cref="InvalidCastException"></exception>
        public static explicit operator TagStatus(LogLevel level) {
            switch (level) {
                case LogLevel.Critical:
                    return Critical;
                case LogLevel.Debug:
                    return Debug;
                case LogLevel.Error:
                    return Error;
                case LogLevel.Information:
                    return Information;
                case LogLevel.Trace:
                    return Trace;
                case LogLevel.Warning:
                    return Warning;
                case LogLevel.None:
                    return None;
                default:
                    // Only values outside the defined LogLevel members reach this branch.
                    throw new InvalidCastException();
            }
        }
    }
}
