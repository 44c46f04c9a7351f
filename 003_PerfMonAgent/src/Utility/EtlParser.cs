using Microsoft.Diagnostics.Tracing;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PerfMonAgent.Utility
{
    /// <summary>
    /// Reads a merged ETL file for the analyze-only results: the seconds of file I/O per file
    /// (each kernel read or write up to its operation end), the length of the session in
    /// milliseconds, and the regens the application provider logged.
    /// </summary>
    static class EtlParser
    {
        /// <summary>
        /// Milliseconds between the start and the end of the last parsed session.
        /// </summary>
        public static long duration;

        /// <summary>
        /// Regen events of the application: total time in milliseconds and how many.
        /// </summary>
        public class RegenEntry
        {
            public double regenTime;
            public int regenCount;

            public void ToXML(XmlWriter writer, CultureInfo culture)
            {
                writer.WriteStartElement("RegenTime");
                writer.WriteCData((regenTime / 1000.0).ToString("N1", culture).Replace(",", ""));
                writer.WriteEndElement();
                writer.WriteStartElement("RegenCount");
                writer.WriteCData(regenCount.ToString(culture));
                writer.WriteEndElement();
            }
        }

        public static Dictionary<string, double> ParseEtlFile(string etlFileName, out RegenEntry regenResult)
        {
            var ioSeconds = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            var pendingIO = new Dictionary<ulong, KeyValuePair<string, double>>();
            var regenStarts = new Dictionary<int, double>();
            var regen = new RegenEntry();

            using (var source = new ETWTraceEventSource(etlFileName))
            {
                Action<FileIOReadWriteTraceData> request = data =>
                    pendingIO[data.IrpPtr] = new KeyValuePair<string, double>(data.FileName, data.TimeStampRelativeMSec);
                source.Kernel.FileIORead += request;
                source.Kernel.FileIOWrite += request;
                source.Kernel.FileIOOperationEnd += data =>
                {
                    KeyValuePair<string, double> started;
                    if (!pendingIO.TryGetValue(data.IrpPtr, out started))
                        return;
                    pendingIO.Remove(data.IrpPtr);
                    double seconds;
                    ioSeconds.TryGetValue(started.Key, out seconds);
                    ioSeconds[started.Key] = seconds + (data.TimeStampRelativeMSec - started.Value) / 1000.0;
                };
                // The application's provider is the one Start turns on for analysis sessions.
                source.Dynamic.All += data =>
                {
                    if (data.ProviderName != "Autodesk-AutoCAD" || data.EventName.IndexOf("Regen", StringComparison.OrdinalIgnoreCase) < 0)
                        return;
                    double started;
                    if (data.Opcode == TraceEventOpcode.Start)
                    {
                        regenStarts[data.ThreadID] = data.TimeStampRelativeMSec;
                    }
                    else if (data.Opcode == TraceEventOpcode.Stop && regenStarts.TryGetValue(data.ThreadID, out started))
                    {
                        regenStarts.Remove(data.ThreadID);
                        regen.regenTime += data.TimeStampRelativeMSec - started;
                        regen.regenCount++;
                    }
                };
                source.Process();
                duration = (long)(source.SessionEndTime - source.SessionStartTime).TotalMilliseconds;
            }

            regenResult = regen;
            return ioSeconds;
        }
    }
}
