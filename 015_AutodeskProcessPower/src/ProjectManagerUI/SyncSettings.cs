/*
 * Supplies the settings a project sync notifier reads: bit flags for what to notify about, the
 * current notification mode, two check intervals and the text for the sync and conflict bubbles.
 * The abstract base fixes the shape, and the cloud subclass fills it from P360 constants, from
 * live values on Commands and from LocalResources strings. No value is cached, so each read
 * reflects the current source.
 */
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Getters only; callers written against this type do not depend on where the values come from.
    /// </summary>
    public abstract class ProjectSyncSettings
    {
        public abstract int NotifyVoid { get; }

        public abstract int NotifyXref { get; }

        public abstract int NotifyProject { get; }

        public abstract int NotifyAlways { get; }

        public abstract int NotifyProjectAny { get; }

        public abstract int NotificationMode { get; }

        public abstract long ProjectSyncCheckInterval { get; }

        public abstract long XRefSyncCheckInterval { get; }

        public abstract string IDS_SYNC_BUBBLE_TOOLTIP { get; }

        public abstract string IDS_SYNC_BUBBLE_HEADER { get; }

        public abstract string IDS_SYNC_BUBBLE_LINK { get; }

        public abstract string IDS_SYNC_BUBBLE_TEXT { get; }

        public abstract string IDS_SYNC_CONFLICTS_BUBBLE_TOOLTIP { get; }

        public abstract string IDS_SYNC_CONFLICTS_HEADER { get; }

        public abstract string IDS_SYNC_CONFLICTS_BUBBLE_LINK { get; }

        public abstract string IDS_SYNC_CONFLICTS_BUBBLE_TEXT { get; }
    }

    /// <summary>
    /// Cloud implementation: the flag getters return the constants below, while the mode, intervals
    /// and texts are fetched again on every read.
    /// </summary>
    public class CloudProjectSyncSettings : ProjectSyncSettings
    {
        /// <summary>
        /// The flags are distinct bits (0, 1, 2, 4), so they can be combined with | and tested with
        /// &amp;.
        /// </summary>
        public const int P360_NOTIFY_VOID = 0;

        public const int P360_NOTIFY_PROJECT = 1;

        public const int P360_NOTIFY_XREF = 2;

        public const int P360_NOTIFY_ALWAYS = 4;

        /// <summary>
        /// 1 | 4 = 5. A mode of 5 passes a test for the project bit (5 &amp; 1 = 1) and the always
        /// bit (5 &amp; 4 = 4), but not for the xref bit (5 &amp; 2 = 0).
        /// </summary>
        public const int P360_NOTIFY_PROJECT_ANY = P360_NOTIFY_PROJECT | P360_NOTIFY_ALWAYS;

        public override int NotifyVoid
        {
            get
            {
                return P360_NOTIFY_VOID;
            }
        }

        public override int NotifyXref
        {
            get
            {
                return P360_NOTIFY_XREF;
            }
        }

        public override int NotifyProject
        {
            get
            {
                return P360_NOTIFY_PROJECT;
            }
        }

        public override int NotifyAlways
        {
            get
            {
                return P360_NOTIFY_ALWAYS;
            }
        }

        public override int NotifyProjectAny
        {
            get
            {
                return P360_NOTIFY_PROJECT_ANY;
            }
        }

        /// <summary>
        /// Read from Commands on every access, so a changed mode is seen the next time the getter
        /// is used.
        /// </summary>
        public override int NotificationMode
        {
            get
            {
                return Commands.P360NotificationMode;
            }
        }

        /// <summary>
        /// Both intervals are taken unchanged from Commands; this class applies no unit conversion
        /// or bounds.
        /// </summary>
        public override long ProjectSyncCheckInterval
        {
            get
            {
                return Commands.P360ProjectSyncCheckInterval;
            }
        }

        public override long XRefSyncCheckInterval
        {
            get
            {
                return Commands.P360XRefSyncCheckInterval;
            }
        }

        public override string IDS_SYNC_BUBBLE_TOOLTIP
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_BUBBLE_TOOLTIP;
            }
        }

        public override string IDS_SYNC_BUBBLE_HEADER
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_BUBBLE_HEADER;
            }
        }

        /// <summary>
        /// The link and text for the plain sync bubble come from the Vault-named resources, while
        /// the tooltip, header and all conflict strings come from the P360-named ones.
        /// </summary>
        public override string IDS_SYNC_BUBBLE_LINK
        {
            get
            {
                return LocalResources.IDS_VAULT_SYNC_BUBBLE_LINK;
            }
        }

        public override string IDS_SYNC_BUBBLE_TEXT
        {
            get
            {
                return LocalResources.IDS_VAULT_SYNC_BUBBLE_TEXT;
            }
        }

        public override string IDS_SYNC_CONFLICTS_BUBBLE_TOOLTIP
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_TOOLTIP;
            }
        }

        public override string IDS_SYNC_CONFLICTS_HEADER
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_CONFLICTS_HEADER;
            }
        }

        public override string IDS_SYNC_CONFLICTS_BUBBLE_LINK
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_LINK;
            }
        }

        public override string IDS_SYNC_CONFLICTS_BUBBLE_TEXT
        {
            get
            {
                return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_TEXT;
            }
        }
    }
}
