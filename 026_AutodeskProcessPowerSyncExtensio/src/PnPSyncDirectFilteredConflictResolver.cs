/*
 * Resolves conflicts in two passes. Conflicts whose object table is reported applicable by the
 * XlateProvider of either side's provider are deferred until all others are resolved. Progress is
 * reported every 250 conflicts through a callback that defaults to a no-op. MakeRegistryTag
 * returns the tag unchanged and Cleanup does nothing, and both are virtual so subclasses can
 * replace them.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.SyncExtension {
	public class PnPSyncDirectFilteredConflictResolver : PnPSyncFilteredConflictResolver {
		public PnPSyncDirectFilteredConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res) :
			base(dir, res) {
			Progress = delegate(string msg) { };
		}

		protected void NotifyProgress(string msg) {
			if (Progress != null) Progress(msg);
		}

		public Action<string> Progress { get; set; }

		public override void Resolve(PnPSyncConflicts conflicts) {
			List<PnPSyncConflict> influx = new List<PnPSyncConflict>();
			int i = 0;

			for(i = 0; i < conflicts.Count; i++) {
				// Messages fire at i = 0, 250, 500 and so on, so the first one reads "0 conflicts
				// resolved".
				if((i % 250) == 0) NotifyProgress(string.Format("{0} conflicts resolved", i));
				PnPSyncConflict c = conflicts[i];
				if (HasItemInFlux(c)) influx.Add(c);
				else Resolve(c);
			}
			foreach(PnPSyncConflict c in influx) {
				// The counter continues from conflicts.Count. With 300 conflicts, 10 of them
				// deferred, i runs from 301 to 310 and no message fires.
				i++;
				if((i % 250) == 0) NotifyProgress(string.Format("{0} influx conflicts resolved", i));
				Resolve(c);
			}
		}

		private Boolean HasItemInFlux(PnPSyncConflict c) {
			// Entries marked as not a conflict are never deferred.
			if (c.ConflictType == PnPSyncConflictType.PNP_SYNC_CONFLICT_NOT_CONFLICT) return false;

			Boolean b = false;
			String tbl = null;
			if (c.ClientSyncId != null && c.ClientSyncId.ObjectType == PnPSyncObjectType.PNP_SYNC_OBJECT_OBJECT)
				tbl = c.ClientSyncId.TableName;
			// When both ids are objects, the server table name wins because it is assigned second.
			if (c.ServerSyncId != null && c.ServerSyncId.ObjectType == PnPSyncObjectType.PNP_SYNC_OBJECT_OBJECT)
				tbl = c.ServerSyncId.TableName;
			if (tbl == null) return b;

			PnPSyncProvider b1 = (c.ClientItemProvider.SyncProvider as PnPSyncProvider);
			if (b1 != null && b1.XlateProvider != null) {
				b = b1.XlateProvider.IsApplicable(tbl);
			}
			if (b) return b;

			// The server provider is checked only when the client side did not report the table as
			// applicable.
			b1 = (c.ServerItemProvider.SyncProvider as PnPSyncProvider);
			if (b1 != null && b1.XlateProvider != null) {
				b = b1.XlateProvider.IsApplicable(tbl);
			}

			return b;
		}

		public virtual String MakeRegistryTag(Int32 rowId, String tableName, String tag) {
			return tag;
		}

		public virtual void Cleanup() {
		}
	}
}
