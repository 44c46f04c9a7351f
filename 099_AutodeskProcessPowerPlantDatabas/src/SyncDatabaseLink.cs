/*
 * Plain data holder pairing a Guid and a PnPDatabaseLink with four timestamps and two integer
 * counts, all set by the constructor and publicly writable.
 */
using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
	public class SyncDatabaseLink
	{
		public SyncDatabaseLink(Guid id, PnPDatabaseLink dblink, DateTime master_time, DateTime client_time, DateTime cr, DateTime lr, int srv_sync, int cln_sync)
		{
			Id = id;
			DatabaseLink = dblink;
			MasterTime = master_time;
			ClientTime = client_time;
			// The signature takes cr before lr, so callers pass Created first, then LastRun.
			LastRun = lr;
			Created = cr;
			MasterSync = srv_sync;
			ClientSync = cln_sync;
		}

		public Guid Id { get; set; }
		public PnPDatabaseLink DatabaseLink { get; set; }
		public DateTime MasterTime { get; set; }
		public DateTime ClientTime { get; set; }
		public DateTime LastRun { get; set; }
		public DateTime Created { get; set; }
		public int MasterSync { get; set; }
		public int ClientSync { get; set; }
	}
}
