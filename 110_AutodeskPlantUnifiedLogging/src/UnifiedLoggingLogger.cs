using System;
using Autodesk.Plant.UnifiedLogging.Entities;
using Autodesk.UnifiedLogging;

namespace Autodesk.Plant.UnifiedLogging
{
    /// <summary>
    /// One span around a call to a dependent service: pushed on the span context when made, logged when disposed,
    /// as an error when <see cref="Error"/> was set by then. Without a span context or a service log nothing is logged.
    /// </summary>
    public sealed class UnifiedLoggingLogger : IDisposable
    {
        private readonly Span _span;

        public UnifiedLoggingLogger(ISpanContext spanContext, DependentServiceLog serviceLog)
        {
            if (spanContext == null || serviceLog == null)
            {
                return;
            }

            _span = spanContext.Push()
                .WithComponent(serviceLog.ServiceName)
                .WithMethodName(serviceLog.MethodName);
            _span.Operation = serviceLog.ServiceName + "." + serviceLog.MethodName;
        }

        /// <summary>
        /// The failure of the call, if it failed.
        /// </summary>
        public Exception Error { get; set; }

        public void Dispose()
        {
            if (_span == null)
            {
                return;
            }

            if (Error != null)
            {
                _span.TagStatus = TagStatus.Error;
                _span.AsError().WithMessage(Error.Message).WithStackTrace(Error.StackTrace);
            }

            _span.Dispose();
        }
    }
}
