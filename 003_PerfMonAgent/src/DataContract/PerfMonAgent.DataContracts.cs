/*
 * Config is a settings object saved to and read from a stream with DataContractSerializer. It
 * holds the user, the target process, the logger settings and several run flags.
 * GetXPerfSettingsFromHost downloads the logger settings as JSON from the intake host through
 * WebMinion and returns a ReturnCode instead of throwing. PluginInfo is a data contract whose
 * three private members are serialized under fixed names.
 */
using Newtonsoft.Json;
using PerfMonAgent.Properties;
using PerfMonAgent.Utility;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace PerfMonAgent.DataContract
{
    /// <summary>
    /// The DataMember names fix the serialized element names, so renaming a property does not
    /// change the stored form.
    /// </summary>
    [DataContract]
    class Config
    {
        [DataMember(Name = "UserId")]
        public string UserId { get; set; }
        [DataMember(Name = "ProcessId")]
        public int ProcessId { get; set; }
        [DataMember(Name = "MergedLogFileName")]
        public string MergedLogFileName { get; set; }
        [DataMember(Name = "LoggerSettings")]
        public XPerfSettings LoggerSettings { get; set; }
        [DataMember(Name = "Vernum")]
        public string Vernum { get; set; }
        [DataMember(Name = "DoNotSend")]
        public bool DoNotSend { get; set; }
        [DataMember(Name = "Authentication")]
        public string Authentication { get; set; }
        [DataMember(Name = "AnalyzeOnly")]
        public bool AnalyzeOnly { get; set; }
        [DataMember(Name = "ResultFile")]
        public string ResultFile { get; set; }
        [DataMember(Name = "Cancel")]
        public bool Cancel { get; set; }
        [DataMember(Name = "UPIData")]
        public string UPIData { get; set; }
        /// <summary>
        /// Only ProcessId, AnalyzeOnly and Cancel are set here; the strings and LoggerSettings
        /// start null and DoNotSend starts false.
        /// </summary>
        public Config()
        {
            ProcessId = 0;
            AnalyzeOnly = false;
            Cancel = false;
        }
        /// <summary>
        /// Each call builds a new serializer for Config; the stream must hold data in the form
        /// WriteToStream writes, and the result is cast back to Config.
        /// </summary>
        public static Config ReadFromStream(Stream stream)
        {
            DataContractSerializer ser = new DataContractSerializer(typeof(Config));
            return (Config)ser.ReadObject(stream);
        }
        public static void WriteToStream(Stream stream, Config config)
        {
            DataContractSerializer ser = new DataContractSerializer(typeof(Config));
            ser.WriteObject(stream, config);
        }

        /// <summary>
        /// Returns kOk only when settings is not null; a non-kOk code from WebMinion, such as
        /// kProxyAuthenticationRequired, is passed straight back, while an exception or an
        /// unreadable reply gives kNoConfig.
        /// </summary>
        public static ReturnCode GetXPerfSettingsFromHost(out XPerfSettings settings)
        {
            settings = null;
            try
            {
                UriBuilder webUri = new UriBuilder(Settings.Default.IntakeHost);
                webUri.Path = Settings.Default.XperfArgPath;
                Logging.TraceMessage("Getting XPerf settings from " + webUri.Path.ToString());
                PerfMonAgent.Utility.WebMinion minion = new PerfMonAgent.Utility.WebMinion();
                WebResponse response = null;
                ReturnCode code = minion.GetResponse(webUri.Uri, out response);
                if (code != ReturnCode.kOk) return code;

                settings = XPerfSettings.ReadFromJSONStream(response.GetResponseStream());
                if (settings == null) return ReturnCode.kNoConfig;
                return ReturnCode.kOk;
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return ReturnCode.kNoConfig;
            }
        }
    }

    [DataContract]
    public class PluginInfo
    {
        [DataMember(Name = "Name")]
        string Name { get; set; }
        [DataMember(Name = "CurrentVersion")]
        string CurrentVersion { get; set; }
        [DataMember(Name = "Installer")]
        string Installer { get; set; }
    }
}
