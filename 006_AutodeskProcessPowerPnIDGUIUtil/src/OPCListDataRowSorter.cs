/*
 * Sorts OPC rows by how well each one matches a source row. The constructor scores every row in
 * the given list once against the source and caches the scores in m_Priorities. Compare only reads
 * that cache, so every row passed to it must come from that list, or the dictionary lookup throws
 * KeyNotFoundException. Higher scores sort first, and ties are ordered by line tag, then by loop
 * number for loop groups.
 */
using System;
using System.Collections.Generic;

using Object = System.Object;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    using Autodesk.ProcessPower.PnIDObjects;

    ///******************************************************
    ///
    ///    Sorter class for OPCListDataRow. This class implements the IComparer
    ///    interface used by .Net to compare 2 objects for sorting
    ///
    ///******************************************************
    internal class OPCListDataRowSorter : IComparer<OPCListDataRow>
    {
        #region Member Variables
        private Autodesk.ProcessPower.PnIDObjects.LineGroupManager m_lgm;
        private Autodesk.ProcessPower.PnIDObjects.OffpageConnectionManager m_opcManager;
        private OPCListDataRow sourceDataRow;
        /// <summary>
        /// Keyed by row reference, since OPCListDataRow does not override equality; filled once in
        /// the constructor and never changed afterwards.
        /// </summary>
        private Dictionary<OPCListDataRow, int> m_Priorities = new Dictionary<OPCListDataRow, int>();
        #endregion
        #region Construction
        public OPCListDataRowSorter(OPCListDataRow source, List<OPCListDataRow> dataContext)
        {
            sourceDataRow = source;
            m_lgm = new LineGroupManager();
            m_opcManager = new OffpageConnectionManager();
            foreach (OPCListDataRow row in dataContext)
            {
                m_Priorities[row] = this.GetRelativePriority(row);
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// The first test that holds decides the score, and scores are never added together.
        /// Example: a Line-type source and a candidate whose line tags differ but whose services
        /// match gives 300, whatever their sizes or specs are. The range runs from -1000 for a
        /// wrong group type up to 400 for the same tag.
        /// </summary>
        private int GetRelativePriority(OPCListDataRow rowCompare)
        {
            // always pick the align target as the suggested properties
            try
            {
                // An exception from IsConnected is swallowed, and the row is then scored on its
                // attributes as if it were not connected.
                if (rowCompare.IsConnected)
                    return -900;
            }
            catch (System.Exception)
            {
            }

            OPCViewModel.IConnectorModel cmCompare = rowCompare.ConnectorModel;
            OPCViewModel.ILineModel lmCompare = cmCompare.LineModel;
            OPCViewModel.ILineGroupModel lgmCompare = lmCompare.LineGroupModel;
            OPCViewModel.IConnectorModel cmSource = sourceDataRow.ConnectorModel;
            OPCViewModel.ILineModel lmSource = cmSource.LineModel;
            OPCViewModel.ILineGroupModel lgmSource = lmSource.LineGroupModel;

            // Line-type groups are compared on many attributes; every other group type is compared
            // only on tag and loop number.
            if (lgmSource.GroupType == GroupType.Line)
            {
                // A negative source line id or compare line-group id gets -900, the same score as
                // a connected row.
                if (sourceDataRow.LineRowId < 0 || rowCompare.LineGroupRowId < 0)
                    return -900;

                // A different group type ranks lowest.
                if (lgmSource.GroupType != lgmCompare.GroupType)
                {
                    return -1000;
                }

                // A source with a valid group tag also ranks a candidate whose group tag is
                // invalid at the lowest score.
                if (PnIDTagGUIUtil.IsTagValid(lgmSource.Tag) && !PnIDTagGUIUtil.IsTagValid(lgmCompare.Tag))
                {
                    return -1000;
                }

                // same line number is highly prioritized
                if (lmCompare.Tag.Equals(lmSource.Tag))
                    return 400;

                // same service is also good priority for line source
                if (lgmCompare.Service.Equals(lgmSource.Service))
                    return 300;

                // same size adds little more priority
                if (lmCompare.Size.Equals(lmSource.Size))
                    return 200;

                // same spec adds little more priority
                if (lmCompare.Spec.Equals(lmSource.Spec))
                    return 100;

                // same insn is slight less priority
                if (lmCompare.InsulationType.Equals(lmSource.InsulationType))
                    return 0;
                
                // A match on tracing alone scores -700; a line row that matches none of these
                // tests falls through to -800.
                if (lmCompare.Tracing.Equals(lmSource.Tracing))
                    return -700;
            }
            else
            {
                // A tag match counts only when the source tag is valid. Loop numbers are compared
                // case-insensitively, and only when the source has a non-empty loop number.
                if (PnIDTagGUIUtil.IsTagValid(lmSource.Tag) && lmCompare.Tag.Equals(lmSource.Tag))
                    return 400;
                if (!string.IsNullOrEmpty (lmSource.LoopNumber) &&
                        0 == String.Compare(lmCompare.LoopNumber, lmSource.LoopNumber, StringComparison.OrdinalIgnoreCase))
                    return 300;
            }
            return -800;
        }
        #endregion
        #region IComparer
        public int Compare(OPCListDataRow xRow, OPCListDataRow yRow)
        {
            // A null row compares as equal to anything, so it keeps no fixed place in the order.
            if (xRow == null || yRow == null)
            {
                return 0;
            }

            // sort by priority then by name
            int nX = m_Priorities[xRow];
            int nY = m_Priorities[yRow];
            // add sorting by LineName as well
            if (nX == nY)
            {
                OPCViewModel.ILineModel lineX = xRow.ConnectorModel.LineModel;
                OPCViewModel.ILineModel lineY = yRow.ConnectorModel.LineModel;
                String tag1 = lineX.Tag;
                String tag2 = lineY.Tag;
                // Ties are broken by ordinal, case-sensitive order of the line tags.
                int result = String.Compare(tag1, tag2, StringComparison.Ordinal);
                // Only the x row's group type decides whether loop numbers are used as the second
                // tie-breaker.
                if (result == 0 && lineX.LineGroupModel.GroupType == GroupType.Loop)
                    result = String.Compare(lineX.LoopNumber, lineY.LoopNumber, StringComparison.Ordinal);
                
                return result;
            }
            // Subtracting x from y puts the higher score first. Example: 400 against 300 gives
            // -100, so x sorts ahead. Scores stay within -1000..400, so the subtraction cannot
            // overflow.
            return (nY - nX);
        }
        #endregion
    }
}
