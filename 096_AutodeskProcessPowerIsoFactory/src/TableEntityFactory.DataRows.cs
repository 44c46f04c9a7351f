/*
 * Fills AutoCAD Table entities from the subtables of a data-model table and keeps the row
 * structure of each drawing table in step with the amount of data. SetData picks a spacing offset,
 * clears the shared _indicesDict and hands off by layout option. SetDataSimple grows a single
 * AutoCAD table in place. SetDataComplex walks the list of AutoCAD tables, matches each table's
 * group title row against the subtable's group name, and erases tables that are left over or
 * belong to a different group. Both fill methods write their progress back into the TableStatus
 * cursor and record per-subtable row ranges in _indicesDict before RecalcTableArea is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;

using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        /// <summary>
        /// Grows the table below a template data row so that the remaining items of subTable.Data
        /// fit at numDataCols items per row. The template row already holds one row of data, so it
        /// is not counted again.
        /// </summary>
        private void AddDataRows(Table acadtable, SubTable subTable, int rowIndex, int dataIndex, int numDataCols)
        {
            if (acadtable == null || subTable == null)
            {
                throw new ArgumentNullException();
            }

            // Nothing to add when there is no data, all data from dataIndex on is already placed,
            // or the template row has no data columns. The zero check also guards the division
            // below.
            if (subTable.Data == null || subTable.Data.Count() == 0 || subTable.Data.Count() - dataIndex == 0 || numDataCols == 0)
            {
                return;
            }

            // Example: 9 items, dataIndex 0 and 3 data columns give 9/3 - 1 = 2 new rows, for 3
            // rows in all with the template row. Integer division drops any remainder. When fewer
            // items remain than there are columns, this gives -1, and AddRows ignores it because
            // it rejects values of zero or less.
            int rowsToAdd = ((subTable.Data.Count() - dataIndex)/numDataCols)-1;
            if (rowsToAdd == 0)
            {
                return;
            }

            AddRows(acadtable, rowIndex, rowsToAdd);
        }

        /// <summary>
        /// Inserts rowsToAdd rows directly after rowIndex, each copying its format from rowIndex.
        /// </summary>
        private void AddRows(Table actable, int rowIndex, int rowsToAdd)
        {
            if (actable == null)
            {
                throw new ArgumentNullException();
            }

            if (rowsToAdd <= 0)
            {
                return;
            }

            // A rowIndex of -1 means the current last row, so the new rows are appended at the
            // bottom.
            if (rowIndex == -1)
            {
                rowIndex = actable.Rows.Count - 1;
            }
            // New rows go at rowIndex + 1 and take their format from rowIndex, so they look like
            // the template data row above them.
            actable.InsertRowsAndInherit(rowIndex + 1, rowIndex, rowsToAdd);
        }

        /// <summary>
        /// Unlike AddDataRows, this assumes no existing row holds the data yet. It adds one row per
        /// dataCols items, with no minus one. Example: 7 items and 3 columns give 2 rows.
        /// </summary>
        private void AddExtraDataRows(Table acadtable, SubTable subTable, int rowIndex, int dataCols)
        {
            if (acadtable == null || subTable == null)
            {
                throw new ArgumentNullException();
            }

            if (subTable.Data == null || subTable.Data.Count() == 0 || dataCols == 0)
            {
                return;
            }

            int rowsToAdd = subTable.Data.Count() / dataCols;
            AddRows(acadtable, rowIndex, rowsToAdd);
        }

        /// <summary>
        /// Whole-table form: rowIndex -1 erases complete tables only and trims no rows.
        /// </summary>
        private void RemoveAcadTables(Database db, IEnumerable<ObjectId> objIds, int index = 0, bool till = false)
        {
            RemoveAcadTables(db, objIds, index, -1, till);
        }

        /// <summary>
        /// Erases a range of AutoCAD tables in one transaction. With till false, it erases from
        /// index (or index + 1 when rowIndex is given) to the end. With till true, it erases every
        /// table before index. When rowIndex is not -1, the table at index is then trimmed instead
        /// of erased whole.
        /// </summary>
        private void RemoveAcadTables(Database db, IEnumerable<ObjectId> objIds, int index, int rowIndex, bool till = false)
        {
            if (db == null || objIds == null)
            {
                throw new ArgumentNullException();
            }

            using (Transaction tsx = db.TransactionManager.StartTransaction())
            {
                // Example with 5 ids and index 2: with till false and rowIndex -1, tables 2
                // through 4 are erased. With a rowIndex, tables 3 through 4 are erased and table 2
                // is trimmed. With till true, tables 0 through 1 are erased.
                int start = till ? 0 : index + ((rowIndex == -1) ? 0 : 1);
                int end = till ? index - 1 : objIds.Count() - 1;

                // With till and index 0, end is -1, so no whole table is erased. Out-of-range
                // bounds also skip the loop rather than throw.
                if (start >= 0 && end >= 0 && start < objIds.Count() && end < objIds.Count())
                {
                    for (int i = start; i <= end; i++)
                    {
                        ObjectId id = objIds.ElementAt(i);
                        // Ids already erased are skipped, so calling this twice over the same
                        // range does not reopen dead objects.
                        if (id.IsErased)
                        {
                            continue;
                        }

                        Table acadtable = (Table)tsx.GetObject(id, OpenMode.ForWrite);
                        if (acadtable != null)
                        {
                            acadtable.Erase();
                        }
                    }
                }

                // Trims the boundary table at index. It is opened for read first and upgraded only
                // when rows will really change.
                if (rowIndex != -1)
                {
                    ObjectId lastId = objIds.ElementAt(index);
                    if (!lastId.IsErased)
                    {
                        Table acadtable = (Table)tsx.GetObject(lastId, OpenMode.ForRead);
                        if (acadtable != null)
                        {
                            // With till, rows 0 through rowIndex (rowIndex + 1 rows) are removed.
                            // A rowIndex of 0 leaves the table untouched in this branch.
                            if (till && rowIndex != 0)
                            {
                                acadtable.UpgradeOpen();
                                acadtable.DeleteRows(0, rowIndex + 1);
                            }
                            else if (!till && rowIndex < acadtable.Rows.Count)
                            {
                                acadtable.UpgradeOpen();
                                // Without till, keeping rows before rowIndex means keeping nothing
                                // when rowIndex is 0, so the whole table is erased. Otherwise
                                // every row from rowIndex to the end is deleted.
                                if (rowIndex == 0)
                                {
                                    acadtable.Erase();
                                }
                                else
                                {
                                    acadtable.DeleteRows(rowIndex, acadtable.Rows.Count - rowIndex);
                                }
                            }
                        }
                    }
                }

                tsx.Commit();
            }
        }

        /// <summary>
        /// Scans column 0 from startIndex for a group title row whose internal name and display
        /// name both match, ignoring case. It returns -1 when no row matches.
        /// </summary>
        private int GetGroupMatchRowIndex(Table acadtable, int startIndex, TableType tabletype, string groupName, string groupDispName)
        {
            if (acadtable == null)
            {
                throw new ArgumentNullException();
            }

            IsoConfigDefinition cfg = Controller.Config.Settings;
            for (int i = startIndex; i < acadtable.Rows.Count; i++)
            {
                Cell cell = acadtable.Cells[i, 0];
                if (cell.Contents == null || cell.Contents.Count == 0)
                {
                    continue;
                }

                string value = cell.Contents[0].Value.ToString();
                if (!IsGroupTitle(cfg, value))
                {
                    continue;
                }

                string gname = string.Empty;
                string gdispname = string.Empty;
                // Both name lookups must succeed; a title that yields only one of the two names is
                // skipped.
                if (GetGroupName(cfg, value, tabletype, ref gname, false))
                {
                    if (GetGroupName(cfg, value, tabletype, ref gdispname, true))
                    {
                        if (string.Compare(gname, groupName, true) == 0 && string.Compare(gdispname, groupDispName, true) == 0)
                        {
                            // The matched title cell is cleared of state and overwritten with the
                            // display name before its row is returned.
                            cell.State = CellStates.None;
                            cell.Contents[0].Value = groupDispName;
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// veryfirst is passed by reference so the fill methods can clear it once any subtable data
        /// exists. first tells the spacing step whether this is the first table of a run.
        /// </summary>
        private bool SetData(Data.Table table, TableInfo tableInfo, List<ObjectId> objIds, TableStatus ts,
                Database db, bool first, ref bool veryfirst)
        {
            if (NeedTableSpacing(tableInfo))
            {
                // The very first table needs no offset. The first table of a later run uses
                // Spacing, and the others use InternalSpacing.
                double spacing = veryfirst ? 0.0 : (first ? tableInfo.Spacing : tableInfo.InternalSpacing);
                if (!RecalcTableArea(spacing, tableInfo.Direction == TableDirection.ByColumn))
                {
                    return false;
                }
            }

            // _indicesDict holds the row ranges of one fill only, so it must be empty before the
            // layout method adds keys to it.
            _indicesDict.Clear();

            if (tableInfo.LayoutOption == LayoutOption.Complex)
            {
                return SetDataComplex(table, tableInfo, objIds, ts, db, ref veryfirst);
            }
            else if (tableInfo.LayoutOption == LayoutOption.SemiComplex)
            {
                return SetDataSemiComplex(table, tableInfo, objIds, ts, db, ref veryfirst);
            }

            return SetDataSimple(table, tableInfo, objIds, ts, db, ref veryfirst);
        }

        /// <summary>
        /// No spacing is applied while the tracked corner (_topLeft for column direction, _botLeft
        /// for row direction) still sits at the table start point. For rows, that start point is
        /// shifted down by MaxHeight.
        /// </summary>
        private bool NeedTableSpacing(TableInfo tableInfo)
        {
            if (tableInfo.Direction == TableDirection.ByColumn && _topLeft == tableInfo.TableStartPoint)
            {
                return false;
            }

            if (tableInfo.Direction == TableDirection.ByRow &&
                _botLeft == new Point3d(tableInfo.TableStartPoint.X, tableInfo.TableStartPoint.Y - tableInfo.MaxHeight,
                        tableInfo.TableStartPoint.Z))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills only the first AutoCAD table, objIds[0]. It walks subtables from ts.SubTableIndex,
        /// writing items into cells that the config marks as data columns, and inserts rows as
        /// needed. Each subtable's row range is stored in _indicesDict under its subtable index.
        /// </summary>
        private bool SetDataSimple(Data.Table table, TableInfo tableInfo, List<ObjectId> objIds, TableStatus ts,
                Database db, ref bool veryfirst)
        {
            if (table == null || tableInfo == null || objIds == null || db == null)
            {
                throw new ArgumentNullException();
            }

            // ts.AcadTableIndex may equal objIds.Count; that value only reaches RemoveAcadTables,
            // whose range check then erases nothing.
            if (ts.AcadTableIndex < 0 || ts.AcadTableIndex > objIds.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            SubTableIndices subTableIndices = default(SubTableIndices);
            // When there are no subtables to place, every AutoCAD table from the current index on
            // is erased. This still counts as success.
            if (!GetSubTableIndices(table, tableInfo, ref subTableIndices))
            {
                //> These AutoCAD tables need to be erased.
                RemoveAcadTables(db, objIds, ts.AcadTableIndex, false);
                return true;
            }

            veryfirst = false;

            bool first = true;
            bool neederase = false;
            int colDataCount = 0;
            int colMaxRowIndex = -1;

            // All subtables of this layout share this one table; the rows of each subtable follow
            // those of the one before.
            ObjectId acadTableIdPos = objIds[0];
            AcadTableRowIndices tableIndices = new AcadTableRowIndices();
            tableIndices.Init();
            bool hadblankdatatable = false;

            IsoConfigDefinition cfg = Controller.Config.Settings;

            using (Transaction tsx = db.TransactionManager.StartTransaction())
            {
                Table acadtable = (Table)tsx.GetObject(acadTableIdPos, OpenMode.ForRead);
                acadtable.UpgradeOpen();

                // ts.SubTableIndex is updated as the loop goes, so the cursor always names the
                // subtable being placed.
                for (int i = ts.SubTableIndex; i <= subTableIndices.Last; i++)
                {
                    ts.SubTableIndex = i;

                    SubTable subTable = table.SubTables.ElementAt(i);
                    if (subTable == null)
                    {
                        continue;
                    }

                    // An empty subtable leaves a flag, so its rows can be recorded under index i -
                    // 1 once the next non-empty subtable finds its data row.
                    if (subTable.Data == null || subTable.Data.Count() == 0)
                    {
                        hadblankdatatable = true;
                        continue;
                    }

                    // The first subtable starts at row 0. Later ones start at the row that
                    // ts.AcadTableRowIndex was advanced to after the previous subtable.
                    int acadTableIndex = first ? 0 : ts.AcadTableRowIndex;
                    int subTableIndex = ts.SubTableDataIndex;
                    bool first2 = true;

                    if (first)
                    {
                        RepositionAcadTable(acadtable);
                    }

                    while (subTableIndex < subTable.Data.Count())
                    {
                        // re-get the count of rows in the current autocad table.
                        int rowCount = acadtable.Rows.Count;

                        // Past the last row reserved for data, rows are appended only if data has
                        // already been written (neederase). Each subtable may extend the region
                        // once; a second overrun logs an error and stops.
                        if (colMaxRowIndex != -1 && acadTableIndex > colMaxRowIndex)
                        {
                            if (neederase)
                            {
                                if (first2)
                                {
                                    // Extra rows go below colMaxRowIndex at colDataCount items per
                                    // row, the width learned from the first data row filled.
                                    AddExtraDataRows(acadtable, subTable, colMaxRowIndex, colDataCount);

                                    tableIndices.Start = acadTableIndex;
                                    tableIndices.End = tableIndices.Start + acadtable.Rows.Count - rowCount;
                                    tableIndices.FirstData = acadTableIndex;
                                    tableIndices.SubTableFirstData = ts.SubTableDataIndex;
                                    colMaxRowIndex += (acadtable.Rows.Count - rowCount);
                                    rowCount = acadtable.Rows.Count;
                                    first2 = false;
                                }
                                else
                                {
                                    _log.Message(LogLevel.Error, Resources.TablePopulateDataError);
                                    return true;
                                }
                            }
                            else
                            {
                                // No data cell has been met yet, so nothing further can be placed.
                                break;
                            }
                        }

                        for (int j = acadTableIndex; j < rowCount; j++)
                        {
                            for (int k = acadtable.Cells.LeftColumn; k <= acadtable.Cells.RightColumn; k++)
                            {
                                Cell cell = acadtable.Cells[j, k];
                                if (cell.Contents == null || cell.Contents.Count == 0)
                                {
                                    continue;
                                }

                                // Once any row has taken data, every non-empty cell in later rows
                                // is treated as a data cell, not only those whose text matches the
                                // data-column marker.
                                if (neederase || IsDataColumn(cfg, cell.Contents[0].Value.ToString()))
                                {
                                    int rows = 0;
                                    if (first2)
                                    {
                                        // The data width comes from the template row until a width
                                        // has been learned. After that, rows for later subtables
                                        // are sized with colDataCount.
                                        if (!neederase || colDataCount == 0)
                                        {
                                            int dataCols = CountTableTemplateDataColumns(acadtable, j);
                                            AddDataRows(acadtable, subTable, j, subTableIndex, dataCols);
                                            colMaxRowIndex = j + (acadtable.Rows.Count - rowCount);
                                        }
                                        else
                                        {
                                            AddExtraDataRows(acadtable, subTable, j, colDataCount);
                                            colMaxRowIndex += (acadtable.Rows.Count - rowCount);
                                        }

                                        // The rows between the top and the first data row belong
                                        // to the earlier empty subtable. Their range and first
                                        // blank row are recorded under i - 1.
                                        if (hadblankdatatable)
                                        {
                                            hadblankdatatable = false;
                                            tableIndices.Start = 0;
                                            tableIndices.End = j - 1;

                                            for (int k2 = tableIndices.Start; k2 <= tableIndices.End; k2++)
                                            {
                                                if (IsBlankRow(acadtable, k2))
                                                {
                                                    tableIndices.BlankRow = k2;
                                                    break;
                                                }
                                            }

                                            // Dictionary.Add throws if key i - 1 is already
                                            // present.
                                            _indicesDict.Add((i - 1), tableIndices);
                                            tableIndices = new AcadTableRowIndices();
                                            tableIndices.Init();
                                        }

                                        // rows is the number of rows just inserted, so End spans
                                        // the template row plus the added rows.
                                        rows = acadtable.Rows.Count - rowCount;
                                        tableIndices.Start = j;
                                        tableIndices.End = tableIndices.Start + rows;
                                        tableIndices.FirstData = j;
                                        tableIndices.SubTableFirstData = ts.SubTableDataIndex;
                                        rowCount = acadtable.Rows.Count;
                                        first2 = false;
                                    }

                                    // colDataCount counts data cells only until the first row that
                                    // takes data is finished, and so gives the number of data
                                    // columns per row.
                                    if (!neederase)
                                    {
                                        colDataCount++;
                                    }

                                    cell.State = CellStates.None;
                                    if (subTableIndex >= subTable.Data.Count())
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // Items are written in order across columns and then down
                                        // rows. The cursor subTableIndex moves by one per cell
                                        // written.
                                        cell.Contents[0].Value = subTable.Data.ElementAt(subTableIndex++);
                                    }
                                }
                            }

                            // ts.SubTableDataIndex holds the start index for this subtable, so a
                            // difference means this row took at least one item.
                            if (subTableIndex != ts.SubTableDataIndex)
                            {
                                neederase = true;
                            }

                            // Records the last row touched, so the next subtable can start one row
                            // below it.
                            ts.AcadTableRowIndex = j;

                            // Adjust Row Heights - this adjusts each row height so lines match up.
                            acadtable.Rows[j].Height = Math.Max(acadtable.Rows[j].Height, acadtable.Rows[j].MinimumHeight);

                            if (subTableIndex >= subTable.Data.Count())
                            {
                                //> If we've exhausted data, get out of the real for-loop
                                break;
                            }
                        }

                        // After each pass the range is widened to the table's current last row.
                        tableIndices.End = rowCount - 1;

                        // If no row was visited this pass, stopping here keeps the while loop from
                        // spinning with data still left.
                        if (acadTableIndex >= rowCount)
                        {
                            break;
                        }

                        // The next pass starts below the current rows, where the colMaxRowIndex
                        // check adds rows for the remaining data.
                        acadTableIndex = rowCount;
                    }

                    // The next subtable starts on the row after the last one written, with its own
                    // data read from index 0.
                    ts.AcadTableRowIndex++;
                    ts.SubTableDataIndex = 0;
                    first = false;
                    // Each subtable index is added once per call; a key already present would make
                    // Add throw.
                    _indicesDict.Add(i, tableIndices);

                    if (i != subTableIndices.Last)
                    {
                        tableIndices = new AcadTableRowIndices();
                        tableIndices.Init();
                    }
                }

                acadtable.RecomputeTableBlock(false);
                // Both outcomes commit the row changes. Only the return value tells the caller
                // whether the area recalculation succeeded.
                if (!RecalcTableArea(acadtable, table, subTableIndices, ts))
                {
                    tsx.Commit();
                    return false;
                }

                tsx.Commit();
                return true;
            }
        }

        /// <summary>
        /// A row counts as blank when every cell that has contents holds empty text. Cells with no
        /// contents are ignored, so a row of such cells is also blank.
        /// </summary>
        private bool IsBlankRow(Table table, int rowIndex)
        {
            for (int i = table.Cells.LeftColumn; i <= table.Cells.RightColumn; i++)
            {
                Cell cell = table.Cells[rowIndex, i];
                if (cell.Contents == null || cell.Contents.Count == 0)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(cell.Contents[0].Value.ToString()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Places each subtable in its own transaction across the list of AutoCAD tables, one group
        /// per table. A table whose group title names a different group is erased and the next
        /// table is tried. Tables past the last one used are erased at the end.
        /// </summary>
        private bool SetDataComplex(Data.Table table, TableInfo tableInfo, List<ObjectId> objIds, TableStatus ts,
                Database db, ref bool veryfirst)
        {
            if (table == null || tableInfo == null || objIds == null || db == null)
            {
                throw new ArgumentNullException();
            }

            if (ts.AcadTableIndex < 0 || ts.AcadTableIndex > objIds.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            SubTableIndices subTableIndices = default(SubTableIndices);
            if (!GetSubTableIndices(table, tableInfo, ref subTableIndices))
            {
                //> These AutoCAD table need to be erased.
                RemoveAcadTables(db, objIds, ts.AcadTableIndex, false);
                return true;
            }

            veryfirst = false;

            bool first = true;
            AcadTableRowIndices tableIndices = new AcadTableRowIndices();
            tableIndices.Init();
            IsoConfigDefinition cfg = Controller.Config.Settings;

            for (int i = ts.SubTableIndex; i <= subTableIndices.Last; i++)
            {
                ts.SubTableIndex = i;

                SubTable subTable = table.SubTables.ElementAt(i);
                if (subTable == null || subTable.Data == null || subTable.Data.Count() == 0)
                {
                    continue;
                }

                // Before any non-empty subtable has been placed, the walk starts at table 0 and
                // row 0, so the tables before ts.AcadTableIndex can be erased below.
                int acadTableIndex = first ? 0 : ts.AcadTableIndex;
                int acadTableRowIndex = first ? 0 : ts.AcadTableRowIndex;
                int subTableIndex = ts.SubTableDataIndex;
                bool doneGroup = false;
                bool first2 = true;
                int subTableIndexStart = subTableIndex;

                using (Transaction tsx = db.TransactionManager.StartTransaction())
                {
                    // If we're not on our first Autocad Table, erase all the ones before us.
                    if (first && acadTableIndex != ts.AcadTableIndex)
                    {
                        // Every table before the current index is erased, so output restarts at
                        // the table that ts points to.
                        for (int j = acadTableIndex; j < ts.AcadTableIndex; j++)
                        {
                            ObjectId id = objIds[j];
                            Table acadtable = (Table)tsx.GetObject(id, OpenMode.ForWrite);
                            acadtable.Erase();
                        }

                        acadTableIndex = ts.AcadTableIndex;
                    }

                    // Stops once the group title for this subtable has been matched or the tables
                    // run out.
                    while (acadTableIndex < objIds.Count && !doneGroup)
                    {
                        ObjectId id = objIds[acadTableIndex];
                        Table acadtable = (Table)tsx.GetObject(id, OpenMode.ForRead);
                        acadtable.UpgradeOpen();
                        RepositionAcadTable(acadtable);

                        bool newgroup = false;
                        int rowCount = acadtable.Rows.Count;

                        // Default start if we're starting a new table (i.e. if acadTableRowIndex is 0)
                        tableIndices.Start = acadTableRowIndex;

                        // rowCount is refreshed after row deletes and inserts, so this bound
                        // follows the live table.
                        for (int j = acadTableRowIndex; j < rowCount; j++)
                        {
                            if (newgroup)
                            {
                                break;
                            }

                            // A row is blank here only after this subtable's data is used up.
                            bool isblank = (subTableIndex >= subTable.Data.Count() && IsBlankRow(acadtable, j));

                            // For the last subtable, blank rows left after the data are deleted. j
                            // is stepped back so the row that moves up into slot j is checked too.
                            if (i == subTableIndices.Last && isblank != false)
                            {
                                acadtable.DeleteRows(j, 1);
                                j--;
                                rowCount = acadtable.Rows.Count;
                                continue;
                            }
                            else if (isblank && !tableIndices.HasBlankRow)
                            {
                                tableIndices.BlankRow = j;
                            }
                            
                            for (int k = acadtable.Cells.LeftColumn; k <= acadtable.Cells.RightColumn; k++)
                            {
                                Cell cell = acadtable.Cells[j, k];
                                if (cell.Contents == null || cell.Contents.Count == 0)
                                {
                                    continue;
                                }

                                string value = cell.Contents[0].Value.ToString();

                                // Only the first group title met is matched. It is rewritten with
                                // the display name, and the rest of that row is skipped.
                                if (!doneGroup &&
                                        !string.IsNullOrEmpty(subTable.GroupName) &&
                                        IsGroupTitle(cfg, value))
                                {
                                    string gname = string.Empty;
                                    GetGroupName(cfg, value, tableInfo.Type, ref gname, false);
                                    // A title for another group means this AutoCAD table does not
                                    // belong to this subtable. The table is erased after the row
                                    // loop.
                                    if (string.Compare(subTable.GroupName, gname, true) != 0)
                                    {
                                        newgroup = true;
                                        break;
                                    }

                                    doneGroup = true;
                                    cell.State = CellStates.None;
                                    cell.Contents[0].Value = subTable.GroupDispName;
                                    break;
                                }
                                else if ((subTableIndexStart != 0 && string.IsNullOrEmpty(value)) ||
                                        IsDataColumn(cfg, value))
                                {
                                    if (!tableIndices.HasData)
                                    {
                                        tableIndices.FirstData = j;
                                    }

                                    // Rows are added once per subtable at its first data row,
                                    // using that row's template data columns.
                                    if (first2)
                                    {
                                        int dataCols = CountTableTemplateDataColumns(acadtable, j);
                                        AddDataRows(acadtable, subTable, j, subTableIndex, dataCols);
                                        rowCount = acadtable.Rows.Count;
                                        first2 = false;
                                    }

                                    cell.State = CellStates.None;
                                    if (subTableIndex >= subTable.Data.Count())
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        cell.Contents[0].Value = subTable.Data.ElementAt(subTableIndex++);
                                    }
                                }
                            }

                            ts.AcadTableRowIndex = j;

                            // Adjust Row Heights - this adjusts each row height so lines match up.
                            acadtable.Rows[j].Height = Math.Max(acadtable.Rows[j].Height, acadtable.Rows[j].MinimumHeight);

                            // Once data has been consumed, empty cells in the following rows count
                            // as data cells through the condition above.
                            subTableIndexStart = subTableIndex;
                        }

                        // The mismatched table is erased and the walk moves to the next table. The
                        // local start row is left unchanged.
                        if (newgroup)
                        {
                            acadtable.Erase();
                            ts.AcadTableRowIndex = 0;
                            acadTableIndex++;
                        }
                        else
                        {
                            tableIndices.End = acadtable.Rows.Count - 1;

                            // With no data row found in this table, its row range belongs to the
                            // previous subtable, so it is stored under i - 1.
                            int idx = i;
                            if (!tableIndices.HasData)
                            {
                                idx--;
                            }
                            _indicesDict.Add(idx, tableIndices);

                            acadtable.RecomputeTableBlock(false);
                            // On failure the index of the current table is saved in ts before the
                            // commit, so the caller can see where filling stopped.
                            if (!RecalcTableArea(acadtable, table, subTableIndices, ts))
                            {
                                ts.AcadTableIndex = acadTableIndex;
                                tsx.Commit();
                                return false;
                            }
                            _indicesDict.Clear();
                            tableIndices.Init();

                            // If the group title was matched, the loop ends and acadTableIndex
                            // stays on this table. The + 1 below then moves past it.
                            if (!doneGroup)
                            {
                                acadTableIndex++;
                            }
                        }
                    }

                    tsx.Commit();
                }

                // Example: a group placed in table 2 leaves ts.AcadTableIndex at 3, and row and
                // data cursors at 0, ready for the next subtable.
                ts.AcadTableIndex = acadTableIndex + 1;
                ts.AcadTableRowIndex = 0;
                ts.SubTableDataIndex = 0;
                first = false;
            }

            // Erases every AutoCAD table from the final cursor on, because with rowIndex -1 and
            // till false the range starts exactly at that index.
            RemoveAcadTables(db, objIds, ts.AcadTableIndex, false);

            return true;
        }

        /// <summary>
        /// Scans from row 0, returning the first group title row of the table or -1.
        /// </summary>
        public int GetFirstGroupTitleRowIndex(Database db, ObjectId id)
        {
            return GetNextGroupTitleRowIndex(db, id, 0);
        }

        /// <summary>
        /// Opens the table for read and scans column 0 from startRowIndex for a cell whose text the
        /// config calls a group title. It returns -1 when none is found.
        /// </summary>
        private int GetNextGroupTitleRowIndex(Database db, ObjectId id, int startRowIndex)
        {
            if (db == null)
            {
                throw new ArgumentNullException();
            }

            IsoConfigDefinition cfg = Controller.Config.Settings;

            using (Transaction tsx = db.TransactionManager.StartTransaction())
            {
                Table acadtable = (Table)tsx.GetObject(id, OpenMode.ForRead);
                if (acadtable != null)
                {
                    for (int i = startRowIndex; i < acadtable.Rows.Count; i++)
                    {
                        // Only the first column is checked, the same column GetGroupMatchRowIndex
                        // uses for titles.
                        Cell cell = acadtable.Cells[i, 0];
                        if (cell.Contents == null || cell.Contents.Count == 0)
                        {
                            continue;
                        }

                        string value = cell.Contents[0].Value.ToString();
                        if (IsGroupTitle(cfg, value))
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }
    }
}
