using System;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class OPCConnectableUtil
    {
        public enum ConnectableState
        {
            eConnectable = 0,
            eFailedDifferentGroupTypes = 1,
            eFailedNoSource,
            eFailedNoTarget,
            eFailedTargetIsSource,
            eFailedSourceAssignedTargetMismatch,
            eFailedTargetAlreadyConnected,
            eFailedDifferentSignalLineTypes,
            eFailedTargetUnassigned
        }

        /// <summary>
        /// Checks run in order and the first failure is returned, so a row that is both connected
        /// and of another group type reports "already connected".
        /// </summary>
        public static ConnectableState GetConnectableState(OPCListDataRow source, OPCListDataRow target)
        {
            // same row
            if (source.OPCRowId == target.OPCRowId)
                return ConnectableState.eFailedTargetIsSource;

            // source must be valid
            if (source.LineRowId < 0)
                return ConnectableState.eFailedNoSource;

            // target must be valid
            if (target.LineGroupRowId < 1)
                return ConnectableState.eFailedNoTarget;

            // can't have another connection
            if (target.IsConnected)
                return ConnectableState.eFailedTargetAlreadyConnected;

            OPCViewModel.ILineModel sm = source.ConnectorModel.LineModel;
            OPCViewModel.ILineModel tm = target.ConnectorModel.LineModel;

            OPCViewModel.ILineGroupModel sgm = sm.LineGroupModel;
            OPCViewModel.ILineGroupModel tgm = tm.LineGroupModel;

            // must be the same group type
            if (sgm.GroupType != tgm.GroupType)
                return ConnectableState.eFailedDifferentGroupTypes;

            // line groups
            if (sgm.GroupType == GroupType.PIPELINEGROUP)
            {
                // if source tag is valid
                if (PnIDTagGUIUtil.IsTagValid(sgm.LineNumber))
                {
                    // either have the same group row id or the tag name
                    if (sgm.RowId != tgm.RowId && String.Compare(sgm.LineNumber, tgm.LineNumber, StringComparison.InvariantCulture) != 0)
                        return ConnectableState.eFailedSourceAssignedTargetMismatch;
                }
                else
                {
                    // source is not valid, so the target must be valid
                    if (!PnIDTagGUIUtil.IsTagValid(tgm.LineNumber))
                        return ConnectableState.eFailedTargetUnassigned;
                }
            }

            // signal lines
            if (sgm.GroupType == GroupType.SIGNALLINEGROUP)
            {
                // class names do not match
                if (String.IsNullOrEmpty(sm.ClassName) || String.Compare(sm.ClassName, tm.ClassName, StringComparison.OrdinalIgnoreCase) != 0)
                    return ConnectableState.eFailedDifferentSignalLineTypes;
            }
            
            return ConnectableState.eConnectable;
        }
    }
}
