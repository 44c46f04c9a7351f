using System;
using System.Linq;

namespace Autodesk.ProcessPower.ContentUpgrade
{
    /// <summary>
    /// Event args class for copy and upgrade events.
    /// </summary>
    public class CopyAndUpgradeEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="etype">The event type</param>
        /// <param name="version">The version being upgraded from()</param>
        public CopyAndUpgradeEventArgs(CopyUpgradeEventType etype, string version)
        {
            // Cancel starts false and ContentPath starts empty, so a handler that does nothing
            // leaves the original content path empty instead of aborting.
            m_etype = etype;
            m_version = version;
            m_cancel = false;
            m_cpath = string.Empty;
        }
        private CopyUpgradeEventType m_etype;
        /// <summary>
        /// Gets the event type
        /// </summary>
        public CopyUpgradeEventType Type { get { return m_etype; } }

        private string m_version;
        /// <summary>
        /// gets the version we are upgrading from()
        /// </summary>
        public string Version { get { return m_version; } }

        /// <summary>
        /// CopyAndUpgrade reads this back only after OriginalContentNotFound, as the root to take
        /// catalog images from.
        /// </summary>
        private string m_cpath;
        /// <summary>
        /// Gets or sets the "content path" to use during an upgrade operation. For example, to pass the original content path for a pre-release version of content in the handler.
        /// </summary>
        public string ContentPath { get { return m_cpath; } set { m_cpath = value; } }

        /// <summary>
        /// Checked right after the handler returns. When set, CopyAndUpgrade returns an empty
        /// string before anything is copied or upgraded.
        /// </summary>
        private bool m_cancel;
        /// <summary>
        /// Gets or sets a value indicating whether the current operation sequence (CopyAndUpgrade) should be aborted.
        /// </summary>
        public bool Cancel { get { return m_cancel; } set { m_cancel = value; } }
    }
}
