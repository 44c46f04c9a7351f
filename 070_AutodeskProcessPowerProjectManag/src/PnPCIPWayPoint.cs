using System.Diagnostics;
using System.Text;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// A usage record (customer involvement program way point): a category, an operation and the
    /// state/attribute/value triples added to it. LogCIP hands the record to the trace listeners; no usage
    /// service is reached.
    /// </summary>
    public partial class PnPCIPWayPoint
    {
        /// <summary>Category of the outside database reference (XDb) way points.</summary>
        public const string s_XDB = "XDB";

        /// <summary>Category of the Data Manager's import way points.</summary>
        public const string s_DMImport = "DMImport";

        private readonly string m_category;
        private readonly string m_operation;
        private readonly bool m_bRaw;
        private readonly List<string> m_attributes = new List<string>();

        public PnPCIPWayPoint(string category, string operation, bool bRaw)
        {
            m_category = category;
            m_operation = operation;
            m_bRaw = bRaw;
        }

        public void AddAttribute(string state, string attribute, string value)
        {
            m_attributes.Add(state + "." + attribute + "=" + value);
        }

        public void AddAttribute(string state, string attribute, int value)
        {
            AddAttribute(state, attribute, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void LogCIP()
        {
            StringBuilder record = new StringBuilder("CIP " + m_category + "." + m_operation);
            if (m_bRaw)
                record.Append(" (raw)");
            foreach (string attribute in m_attributes)
                record.Append(' ').Append(attribute);
            Trace.WriteLine(record.ToString());
        }

        /// <summary>Logs the record with its result (1 succeeded, 0 failed or cancelled).</summary>
        public void LogCIP(int result)
        {
            AddAttribute("Result", "Status", result.ToString(System.Globalization.CultureInfo.InvariantCulture));
            LogCIP();
        }
    }
}
