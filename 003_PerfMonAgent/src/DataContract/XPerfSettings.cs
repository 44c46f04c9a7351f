using Newtonsoft.Json;
using System.IO;
using System.Runtime.Serialization;

namespace PerfMonAgent.DataContract
{
    /// <summary>
    /// The loggers to run, as the intake host sends them ({"Settings":[{"Name":..,"Arg":..}]})
    /// and as they are kept in the config file written by Start.
    /// </summary>
    [DataContract]
    class XPerfSettings
    {
        [DataMember(Name = "Settings")]
        public XPerfSetting[] Settings { get; set; }

        /// <summary>
        /// Returns null for an empty body.
        /// </summary>
        public static XPerfSettings ReadFromJSONStream(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return (XPerfSettings)new JsonSerializer().Deserialize(reader, typeof(XPerfSettings));
            }
        }
    }

    /// <summary>
    /// One logger: Arg is its xperf command line, with $(ThisPid) and $(ThisLoggerName) to
    /// fill in; LogFileName is the file Start gives it.
    /// </summary>
    [DataContract]
    class XPerfSetting
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }
        [DataMember(Name = "Arg")]
        public string Arg { get; set; }
        [DataMember(Name = "LogFileName")]
        public string LogFileName { get; set; }
    }
}
