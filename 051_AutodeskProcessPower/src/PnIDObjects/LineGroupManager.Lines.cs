using System;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnIDObjects
{
    /// <summary>
    /// Line groups are rows of PipeLineGroup / SignalLineGroup, holding their lines through PipeLineGroupRelationship
    /// (roles PipeLineGroup, PipeLine) and SignalLineGroupRelationship (SignalLineGroup, SignalLine).
    /// </summary>
    public partial class LineGroupManager
    {
        /// <summary>A manager over the current project's P&amp;ID data links.</summary>
        public LineGroupManager()
            : this(PlantApplication.ProjectPart("PnId")?.DataLinksManager)
        {
        }

        public unsafe LineGroupManager(DataLinksManager dataLinksManager)
            : this((IntPtr)Module1.NewManager<AcPpLineGroupManager>("AcPpLineGroupManager", dataLinksManager), true)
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

        /// <summary>The row ids of the lines in the group.</summary>
        public PnPRowIdArray LineRowIds(int groupRowId)
        {
            var lines = new PnPRowIdArray();
            DataLinksManager dlm = DataLinksManager;
            foreach (int id in dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLineGroup", groupRowId, "PipeLine"))
                lines.AddLast(id);
            foreach (int id in dlm.GetRelatedRowIds("SignalLineGroupRelationship", "SignalLineGroup", groupRowId, "SignalLine"))
                lines.AddLast(id);
            return lines;
        }

        /// <summary>The drawing objects of the group's lines.</summary>
        public PpObjectIdArray LinePpIds(int groupRowId)
        {
            return DataLinksManager.SelectAcPpObjectIds(LineRowIds(groupRowId));
        }

        protected override unsafe void DeleteUnmanagedObject()
        {
            if (AutoDelete && GetImpObj() != null)
                Module1.FreeHandle(GetImpObj()->DataLinksManager);
            base.DeleteUnmanagedObject();
        }
    }
}
