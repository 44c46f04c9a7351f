/*
 * Serializable replication settings: a database link and a run interval, which defaults to 1.
 */
using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    [Serializable()]
    public class ReplicationInstance
    {
        public ReplicationInstance()
        {
            this.RunInterval = 1;
        }

        public PnPDatabaseLink DbLink { get;set;}

        public int RunInterval { get; set; }
    }
}
