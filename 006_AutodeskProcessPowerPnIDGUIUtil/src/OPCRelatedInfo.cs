/*
 * Holds a flat snapshot of one connector row: its row ids, group type, line class name and tag,
 * which IsApplicable compares. Every field starts at -1, pipeline group or an empty string. If
 * reading the row throws partway, the fields read before the failure keep their values and the
 * rest keep the defaults. Tag is filled only for pipeline groups, from the group's line number, so
 * signal lines always keep an empty tag.
 */
using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class OPCRelatedInfo
    {
        public int OPCRowId { get; set; }
        public int LineRowId { get; set; }
        public int GroupRowId { get; set; }
        public GroupType LinegroupType { get; set; }
        public String Tag { get; set; }
        public String LineClassName { get; set; }

        public OPCRelatedInfo()
        {
            OPCRowId = -1;
            LineRowId = -1;
            GroupRowId = -1;
            LinegroupType = GroupType.PIPELINEGROUP;
            Tag = String.Empty;
            LineClassName = String.Empty;
        }

        public OPCRelatedInfo(OPCListDataRow dataRow)
        {
            OPCRowId = -1;
            LineRowId = -1;
            GroupRowId = -1;
            LinegroupType = GroupType.PIPELINEGROUP;
            Tag = String.Empty;
            LineClassName = String.Empty;

            if (dataRow != null)
            {
                try
                {
                    OPCRowId = dataRow.OPCRowId;
                    LineRowId = dataRow.LineRowId;
                    GroupRowId = dataRow.LineGroupRowId;
                    LinegroupType = dataRow.LineModel.LineGroupModel.GroupType;
                    LineClassName = dataRow.LineModel.ClassName;
                    if (LinegroupType == GroupType.PIPELINEGROUP)
                        Tag = dataRow.LineModel.LineGroupModel.LineNumber;
                }
                catch
                {
                }
            }
        }
    }
}
