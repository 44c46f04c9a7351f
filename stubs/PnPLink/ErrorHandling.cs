// Stands in for the plant link client library's error reporting (PnP.Link.ErrorHandling, PnP.Link.CP.Services):
// a notification is written to standard error with the places it was meant for.
using System;
using System.Collections.Generic;

namespace PnP.Link.ErrorHandling
{
    [Flags]
    public enum NotifyType
    {
        MustLog = 1,
        StatusBar = 2
    }

    public class ErrorHandler
    {
        public static ErrorHandler Global { get; } = new ErrorHandler();

        public void Notify(NotifyType type, Exception exception)
        {
            Console.Error.WriteLine("[" + type + "] " + exception.Message);
        }
    }
}

namespace PnP.Link.CP.Services
{
    public static class LocalService
    {
        /// <summary>One exception for an operation's failure messages, named by its code and operation.</summary>
        public static Exception createExceptionFromList(List<string> messages, Enum code, string operation)
        {
            return new Exception(operation + " (" + code + "): " + string.Join(Environment.NewLine, messages));
        }
    }
}
