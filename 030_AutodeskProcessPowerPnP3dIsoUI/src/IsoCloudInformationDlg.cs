using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// The progress of a cloud iso job: each request's status, the PCF upload and the drawings downloaded.
    /// </summary>
    public class IsoCloudInformationDlg : Form
    {
        /// <summary>
        /// This state is static, so updates that arrive before the dialog exists are kept and shown
        /// once it opens.
        /// </summary>
        private static readonly Dictionary<string, string> s_status = new Dictionary<string, string>();
        private static readonly List<string> s_downloaded = new List<string>();
        /// <summary>
        /// The most recently constructed dialog receives the refreshes. It is null before the first
        /// one.
        /// </summary>
        private static IsoCloudInformationDlg s_dialog;
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill };

        public IsoCloudInformationDlg()
        {
            Controls.Add(m_list);
            s_dialog = this;
            Refill();
        }

        /// <summary>The request's status text.</summary>
        public static IReadOnlyDictionary<string, string> Status => s_status;

        /// <summary>PCF files uploaded so far (status: 0 running, else done).</summary>
        public static int UploadedCount { get; private set; }

        public static IReadOnlyList<string> Downloaded => s_downloaded;

        public static void UpdateIsoCloudInformation(string id, string status)
        {
            // A repeated id overwrites its status, so each request keeps one line.
            s_status[id] = status;
            s_dialog?.Refill();
        }

        public static void Update_Uploading(int status, int successCount)
        {
            UploadedCount = successCount;
            s_dialog?.Refill();
        }

        public static void Update_Downloaded(string requestId)
        {
            s_downloaded.Add(requestId);
            s_dialog?.Refill();
        }

        /// <summary>
        /// Only requests that have a status get a line. A download for an id without a status shows
        /// nothing, and the uploaded count is never listed.
        /// </summary>
        private void Refill()
        {
            m_list.Items.Clear();
            foreach (var entry in s_status)
                m_list.Items.Add(entry.Key + ": " + entry.Value + (s_downloaded.Contains(entry.Key) ? " (downloaded)" : string.Empty));
        }
    }
}
