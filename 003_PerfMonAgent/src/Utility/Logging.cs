/*
 * Collects trace lines in memory, and only while TraceEnabled is true. FlushTraces appends them to
 * AcPerfmonAgentTrace.txt in the user's application data folder. TraceEnabled must be set before
 * InitTraces and not changed later, because FlushTraces reads the memory stream that InitTraces
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PerfMonAgent.Utility
{
    class Logging
    {
        static public bool TraceEnabled {get;set;}
        static public void InitTraces()
        {
            if (TraceEnabled)
            {
                _traceStream = new MemoryStream();
                _traceWriter = new StreamWriter(_traceStream);
                _traceListener = new TextWriterTraceListener(_traceWriter);
                Trace.Listeners.Add(_traceListener);

            }

        }
        static public void FlushTraces()
        {
            if (TraceEnabled)
            {
                string tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                using (StreamWriter writer2 = new StreamWriter(Path.Combine(tempFolder, "AcPerfmonAgentTrace.txt"), true))
                {
                    // Trace.Flush pushes text buffered in the StreamWriter into the memory stream
                    // before it is copied.
                    Trace.Flush();
                    // The whole buffer is copied from the start, and the position is then restored
                    // so later traces keep appending after it.
                    long ps = _traceStream.Position;
                    _traceStream.Seek(0, SeekOrigin.Begin);
                    _traceStream.CopyTo(writer2.BaseStream);
                    _traceStream.Seek(ps, SeekOrigin.Begin);
                }
            }
        }

        static private TextWriterTraceListener _traceListener = null;
        static private TextWriter _traceWriter = null;
        static private MemoryStream _traceStream;
        static public void TraceMessage(string message)
        {
            //this code assumes we are single threaded (no ETW callbacks)
            if (TraceEnabled)
            {
                // Each entry holds the UTC time, the process id and the message.
                Trace.TraceInformation("{0} : {1} : {2}\n", DateTime.UtcNow, Process.GetCurrentProcess().Id, message);
            }
            
        }
        public static void ReportException(Exception e)
        {
            TraceMessage(e.ToString());
        }
    }
}
