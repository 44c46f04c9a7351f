/*
 * Synchronizes a client and a server provider through one direct filtered conflict resolver, which
 * is handed to any direct provider filter on either side before their sessions open. Differences
 * are collected and resolved only on a merge or a client rollback, and both sides are then
 * committed. Progress text goes to a settable callback that defaults to a no-op. A failure while
 * ending the client session is recorded as an error conflict rather than thrown, and resolver
 * cleanup runs afterwards.
 */
using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.SyncExtension {
	public partial class PnPSyncDirectAgentFilter : PnPSyncAgentFilter {
		public PnPSyncDirectAgentFilter(
			PnPSyncDirection dir
			, PnPSyncConflictResolution res) :
			base(dir, res) {
			m_client = null;
			m_server = null;
			base.ClosedSet = false;
			// Synchronize later shares this resolver instance with the provider filters and calls
			// its Cleanup.
			base.ConflictResolver = new PnPSyncDirectFilteredConflictResolver(dir, res);

			// With this no-op default, NotifyProgress works before a caller sets Progress; a null
			// value is also skipped there.
			Progress = delegate(string msg) { };
		}

		public Action<string> Progress { get; set; }

		internal void NotifyProgress(string msg) {
			if (Progress != null) Progress(msg);
		}

		public override void Synchronize() {
			// The resolver is assigned before BeginSession, so both providers hold the same
			// instance as the agent.
			if (m_server is PnPSyncDirectProviderFilter)
				(m_server as PnPSyncDirectProviderFilter).ConflictResolver = base.ConflictResolver as PnPSyncDirectFilteredConflictResolver;
			if (m_client is PnPSyncDirectProviderFilter)
				(m_client as PnPSyncDirectProviderFilter).ConflictResolver = base.ConflictResolver as PnPSyncDirectFilteredConflictResolver;

			m_server.BeginSession();
			m_client.BeginSession();

			// Only a merge, or a sync that rolls the client back to the server, collects and
			// resolves differences; other directions go straight to commit.
			if (base.Direction == PnPSyncDirection.PNP_SYNC_DIR_MERGE || RollbackClient) ToServer();

			NotifyProgress("Commiting changes");

			// The server session ends first, and each side receives the opposite provider.
			m_server.EndSession(m_client);
			try {
				m_client.EndSession(m_server);
			}
			catch(Exception e) {
				// The exception is kept on a SYNC_ERROR conflict in Conflicts, so callers find it
				// there.
				PnPSyncConflict c = new PnPSyncConflict(PnPSyncConflict.SYNC_ERROR, e.Message);
				c.Error = e;
				base.Conflicts.Add(c);
			}

			PnPSyncDirectFilteredConflictResolver r = base.ConflictResolver as PnPSyncDirectFilteredConflictResolver;
			if (r != null) r.Cleanup();
		}

		protected override void ToServer() {
			// Each pass starts from an empty list, and objects are collected before relationships.
			base.Conflicts.Clear();

			NotifyProgress("Collecting object differrences");
			ProcessSyncData(PnPSyncObjectType.PNP_SYNC_OBJECT_OBJECT, base.Conflicts);
			NotifyProgress("Collecting relationship differences");
			ProcessSyncData(PnPSyncObjectType.PNP_SYNC_OBJECT_RELATIONSHIP, base.Conflicts);

			NotifyProgress("Resolving conflicts");
			ResolveConflicts(base.Conflicts);
		}

	}
}
