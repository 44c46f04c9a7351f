/*
 * Tells whether an off-page connector is joined to another and ends its joins, working on
 * relationship rows through the data links manager whose handle the native manager object holds.
 * The managed manager is looked up from that handle on each call, and disposal frees the handle
 * before the native object goes.
 */
using System;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnIDObjects
{
    /// <summary>
    /// Two off-page connectors are connected by a ConnectorsRelationship (roles Connector1, Connector2) between their
    /// rows.
    /// </summary>
    public partial class OffpageConnectionManager
    {
        /// <summary>A manager over the current project's P&amp;ID data links.</summary>
        public OffpageConnectionManager()
            : this(PlantApplication.ProjectPart("PnId")?.DataLinksManager)
        {
        }

        /// <summary>
        /// autoDelete is true, so the wrapper owns the new native manager and frees it together
        /// with its handle.
        /// </summary>
        public unsafe OffpageConnectionManager(DataLinksManager dataLinksManager)
            : this((IntPtr)Module1.NewManager<AcPpOffpageConnectionManager>("AcPpOffpageConnectionManager", dataLinksManager), true)
        {
        }

        private unsafe DataLinksManager DataLinksManager
        {
            get
            {
                DataLinksManager result = Module1.DataLinksManagerOf(GetImpObj()->DataLinksManager)
                    ?? throw new Exceptions.PnIDInvalidDataLinksManagerException();
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>Whether the connector (by row id) is connected to another.</summary>
        public bool IsConnected(int connectorRowId)
        {
            DataLinksManager dlm = DataLinksManager;
            // A connector may hold either role in the relationship, so both directions are asked.
            return dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector1", connectorRowId, "Connector2").Count > 0
                || dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector2", connectorRowId, "Connector1").Count > 0;
        }

        /// <summary>Ends every connection of the connector.</summary>
        public void Disconnect(int connectorRowId)
        {
            DataLinksManager dlm = DataLinksManager;
            // The two loops clear the relations where the connector holds Connector1, then those
            // where it holds Connector2.
            foreach (int other in dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector1", connectorRowId, "Connector2"))
                dlm.Unrelate("ConnectorsRelationship", "Connector1", connectorRowId, "Connector2", other);
            foreach (int other in dlm.GetRelatedRowIds("ConnectorsRelationship", "Connector2", connectorRowId, "Connector1"))
                dlm.Unrelate("ConnectorsRelationship", "Connector2", connectorRowId, "Connector1", other);
        }

        protected override unsafe void DeleteUnmanagedObject()
        {
            // The handle is read from the native object, so it is freed before the base call
            // deletes that object; a wrapper that does not own the native object leaves the handle
            // alone.
            if (AutoDelete && GetImpObj() != null)
                Module1.FreeHandle(GetImpObj()->DataLinksManager);
            base.DeleteUnmanagedObject();
        }
    }
}
