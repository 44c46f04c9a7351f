using System;
using System.Diagnostics;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>Reports an exception a setup page caught and went on from: written to the trace log.</summary>
    public static class Error
    {
        public static void ReportException(Exception e)
        {
            Trace.TraceError("{0} : {1}", DateTime.UtcNow, e);
        }
    }
}
