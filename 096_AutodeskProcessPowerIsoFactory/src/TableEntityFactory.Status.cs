/*
 * Groups a table's TableInfos into combinations and keeps a fill position for each group.
 * GetCombinationInfo finds each TableInfo's template object ids in the dictionary by table type.
 * Infos with the same combination name go into one group, and GetInitialTableStatus gives each new
 * group its starting TableStatus. _combList and _combStatus are instance fields shared across
 * calls: _combList is rebuilt on every completed pass, while _combStatus is rebuilt only when
 * alwaysInit is set or _combList is null. CombList exposes the grouping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.AutoCAD.ApplicationServices;
using Table = Autodesk.ProcessPower.Iso.Data.Table;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        public static string DataLabelFormat = "{0}{1}{2}";
        public static string TableTemplateRegAppName = "TABLETEMPLATE";

        public static char LabelLeftEnclosure = '<';
        public static char LabelRightEnclosure = '>';

        private struct AcadTableRowIndices
        {
            public int Start;            // Beginning of data, headers or footers. Does not include titles.
            public int End;              // End of data, headers and footers. Does not include titles, custom data or comments.
            public int FirstData;        // First row of Data, in case there's a title.
            public int BlankRow;         // Row position of blank row used for replication. -1 if there is no blank row.
            public int SubTableFirstData;// Initial value for running subtableindex when iterating through table rows

            /// <summary>
            /// FirstData and BlankRow use -1 to mean "none", which HasData and HasBlankRow test;
            /// Start, End and SubTableFirstData begin at zero.
            /// </summary>
            public void Init()
            {
                Start = 0;
                End = 0;
                FirstData = -1;
                BlankRow = -1;
                SubTableFirstData = 0;
            }

            public bool HasData { get { return (FirstData != -1); } }
            public bool HasBlankRow { get { return (BlankRow != -1); } }
        }

        private class TableStatus
        {
            public bool done { get; set; }
            public int SubTableIndex { get; set; }
            public int SubTableDataIndex { get; set; }
            public int AcadTableIndex { get; set; }
            public int AcadTableRowIndex { get; set; }
        }

        /// <summary>
        /// Returns null when GetSubTableIndices fails for this TableInfo, and that null is stored
        /// in _combStatus as it is. Otherwise the status starts at the first sub-table reported,
        /// with the data, table and row offsets at zero.
        /// </summary>
        private TableStatus GetInitialTableStatus(Table table, TableInfo tableInfo)
        {
            var tableStatus = new TableStatus();
            tableStatus.done = false;

            var subTableIndices = new SubTableIndices();
            if (!GetSubTableIndices(table, tableInfo, ref subTableIndices))
            {
                return null;
            }
            tableStatus.SubTableIndex = subTableIndices.First;
            tableStatus.SubTableDataIndex = 0;
            tableStatus.AcadTableIndex = 0;
            tableStatus.AcadTableRowIndex = 0;

            return tableStatus;
        }

        private void GetCombinationInfo(Database db, Table table, Dictionary<TableType, List<ObjectId>> tableDict, bool alwaysInit)
        {
            if (table == null || db == null || tableDict == null)
            {
                throw new ArgumentNullException();
            }

            // An empty dictionary logs an error and returns before any field is touched, so an
            // earlier _combList and _combStatus stay as they were.
            if (tableDict.Count == 0)
            {
                _log.Message(LogLevel.Error, Autodesk.ProcessPower.Iso.Properties.Resources.TableTemplatesNotFoundError);
                return;
            }

            // When this is false, the existing _combStatus entries are kept unchanged while
            // _combList is rebuilt. When it is true, one status is added per new group in group
            // order, so status i pairs with group i.
            bool initStatus = (alwaysInit || (_combList == null));
            if (initStatus)
            {
                _combStatus = new List<TableStatus>();
            }
            _combList = new List<List<KeyValuePair<TableInfo, List<ObjectId>>>>();
            foreach (var tableinfo in table.TableInfos)
            {
                // Dictionary keys are unique, so this count is 0 or 1. A type with no template
                // sets _combList to null and abandons the pass, which forces the next call to
                // rebuild the statuses too.
                var kvpCol = tableDict.Where(kvp => kvp.Key == tableinfo.Type);
                if (kvpCol.Count() != 1)
                {
                    _log.Message(LogLevel.Warn, Autodesk.ProcessPower.Iso.Properties.Resources.TableTemplateDuplicateError);
                    _combList = null;
                    return;
                }
                var acadTableIds = kvpCol.First().Value;
                List<KeyValuePair<TableInfo, List<ObjectId>>> combination = null;
                // A combined info joins the first existing group that has any member with the same
                // CombinationName, compared without regard to case. For example, A (combined "X"),
                // B (not combined), C (combined "x") yield groups [A, C] and [B]. Non-combined
                // infos always start their own group.
                if (tableinfo.Combined)
                {
                    foreach (var c in _combList)
                    {
                        foreach (var kvp in c)
                        {
                            if (0 == string.Compare(kvp.Key.CombinationName, tableinfo.CombinationName, true))
                            {
                                combination = c;
                                break;
                            }
                        }
                    }
                }
                if (combination == null)
                {
                    combination = new List<KeyValuePair<TableInfo, List<ObjectId>>>();

                    // Each group entry gets its own copy of the template id list rather than
                    // sharing the dictionary's list.
                    combination.Add(new KeyValuePair<TableInfo, List<ObjectId>>(
                        tableinfo, new List<ObjectId>(acadTableIds)));
                    _combList.Add(combination);

                    if (initStatus)
                    {
                        _combStatus.Add(GetInitialTableStatus(table, tableinfo));
                    }
                }
                else
                {
                    combination.Add(new KeyValuePair<TableInfo, List<ObjectId>>(
                        tableinfo, new List<ObjectId>(acadTableIds)));

                    if (initStatus && _combStatus.Last() == null)
                    {
                        // Since the last tableinfo for this combined set failed by itself, 
                        // the value could just be null instead of this's result
                        // Will update status to include new tableinfo in combination
                        var tableStatus = GetInitialTableStatus(table, tableinfo);
                        if (tableStatus != null)
                        {
                            // Replacing the entry instead of adding one keeps _combStatus at one
                            // status per group.
                            _combStatus.RemoveAt(_combStatus.Count() - 1);
                            _combStatus.Add(tableStatus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null after a pass stopped by a missing template; unchanged when the template dictionary
        /// was empty.
        /// </summary>
        public List<List<KeyValuePair<TableInfo, List<ObjectId>>>> CombList => _combList;
    }
}
