/*
 * Fills AutoCAD table entities in model space, used as templates, with the data of a process-power
 * Table's subtables. PopulateTableTemplates is the entry point. It collects the templates, builds
 * parallel lists of table-info combinations (_combList) and their TableStatus cursors
 * (_combStatus), and for each live combination runs UpdateTableTemplates to share out or clone
 * template tables among infos of the same type. It then calls PopulateTableTemplatesInSameArea,
 * which hands each matching info to SetData. The TableStatus carries the position (subtable, data
 * item, AutoCAD table, row) from call to call, and _indicesDict accumulates row indices per
 * subtable index. XData is stripped from all model-space tables at the end unless SuppressOverflow
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Properties;
using AcadTable = Autodesk.AutoCAD.DatabaseServices.Table;
using Table = Autodesk.ProcessPower.Iso.Data.Table;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        /// <summary>
        /// Writes subtables from ts.SubTableIndex through range.Last into the first AutoCAD table
        /// of objIds. For each subtable it finds the group title row, deletes stale rows before it,
        /// bulk-adds data rows and fills the data cells row by row, left to right. It records the
        /// rows used in _indicesDict under the subtable index. It returns false only when
        /// RecalcTableArea fails; every other exit, including logged template errors, returns true.
        /// </summary>
        private bool SetDataSemiComplex(Table table, TableInfo tableInfo, List<ObjectId> objIds, TableStatus ts, Database db, ref bool veryfirst)
        {
            // objIds is list of object ids of autocad tables associated with the same table config (entity config)
            if (table == null || tableInfo == null || objIds == null || db == null)
                throw new ArgumentNullException();
            if (ts.AcadTableIndex < 0 || ts.AcadTableIndex > objIds.Count)
                throw new ArgumentOutOfRangeException();

            SubTableIndices range = new SubTableIndices();
            // With no subtable range for this info, the AutoCAD tables from ts.AcadTableIndex on
            // are removed and the call still counts as a success.
            if (!GetSubTableIndices(table, tableInfo, ref range))
            {
                RemoveAcadTables(db, objIds, ts.AcadTableIndex);
                return true;
            }
            bool first = true;
            // Rows above the first group title are header rows; the stale-row cleanup below never
            // deletes rows before this index.
            int firstTitleRowIndex = GetFirstGroupTitleRowIndex(db, objIds[0]);
            if (firstTitleRowIndex == -1)
            {
                _log.Message(LogLevel.Error, Resources.TableTemplateFormatError);
                return true;
            }
            // Set once a usable template title row exists, even if later groups fail to match.
            veryfirst = false; // first table found, whether or not it matches data
            ObjectId tableId = objIds[0];
            bool done;
            int previousGroupRowIndex = -1; // original value; if this is still -1, don't need to delete extra blank rows at end
            // Set when a subtable has no data. The next subtable whose title sits at the first
            // title row then stores the rows above that title under the empty subtable's index.
            bool needBlankRow = false;

            IsoConfigDefinition settings = Controller.Config.Settings;
            AcadTableRowIndices indices;

            // loop over subtables in this table
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table1 = (AcadTable)tr.GetObject(tableId, OpenMode.ForRead);
                // Opened for write because rows are deleted and cell values written throughout the
                // loop.
                table1.UpgradeOpen();

                // subtables before can be skipped, so must loop to set the right value for index
                for (int i = ts.SubTableIndex; i <= range.Last; i++)
                {
                    done = false;

                    // continue adding to same table as before
                    ts.SubTableIndex = i;
                    SubTable subTable = table.SubTables.ElementAt(i);
                    if (subTable == null)
                        continue;
                    // nothing to add; but keep this info because in the case of multipage, we 
                    // may want to have the same header appear on the next page
                    if (subTable.Data == null || subTable.Data.Count<string>() == 0)
                    {
                        needBlankRow = true;
                        continue;
                    }

                    int startRowIndex;
                    int saveFirstData;
                    bool firstDataRow = true;
                    // Both start at ts.SubTableDataIndex, the position in subTable.Data where an
                    // earlier pass stopped. saveFirstData advances with every written cell;
                    // prevSubTableFirstDataIndex lags one row behind it.
                    int prevSubTableFirstDataIndex = saveFirstData = ts.SubTableDataIndex;
                    // First repositions the table then
                    // repositions the table in setting up indices
                    if(first == true)
                    {
                        // Only the first subtable handled in this call repositions the table and
                        // scans from row 0. Later ones resume at ts.AcadTableRowIndex, which the
                        // end of each pass moves one past the last processed row.
                        startRowIndex = 0;
  
                        RepositionAcadTable(table1);
                    }
                    else
                    {
                        startRowIndex = ts.AcadTableRowIndex;
                    }
                    indices = new AcadTableRowIndices();
                    indices.Init();

                    // repeat for each autocad table; it's likely there's only 1, because if subtables
                    // don't fit on a single autocad table, then table template concept is not working
                    while (saveFirstData < subTable.Data.Count<string>())
                    {
                        // A missing group title logs an error and returns without committing, so
                        // disposing the transaction discards this call's edits to the table.
                        int nextTitleIndex = GetGroupMatchRowIndex(table1, startRowIndex, tableInfo.Type, subTable.GroupName, subTable.GroupDispName);

                        if (nextTitleIndex == -1)
                        {
                            _log.MessageFormat(LogLevel.Error, Resources.TableTemplateGroupNotFoundError, subTable.GroupName);
                            return true;
                        }

                        // check for older additional tables that shouldn't be there
                        if (nextTitleIndex != startRowIndex)
                        {
                            // Rows from max(startRowIndex, firstTitleRowIndex) up to the title are
                            // removed. Example: start 0, first title 2, next title 5 gives from 2
                            // and rows 3, so rows 2..4 go and the title moves to row 2.
                            int from = startRowIndex < firstTitleRowIndex ? firstTitleRowIndex : startRowIndex;
                            int rows = nextTitleIndex - from;
                            if (rows != 0)
                            {
                                table1.DeleteRows(from, rows);
                                nextTitleIndex -= rows;
                            }
                        }

                        // assert(nextTitleIndex is prohibited from being -1 here)
                        int tableRowCount = table1.Rows.Count;
                        int tempIndex = -1;

                        // A group opening at the template's first title row (when that is not row
                        // 0) starts at its title; otherwise the group starts where the scan
                        // resumes.
                        if ((nextTitleIndex == firstTitleRowIndex) && firstTitleRowIndex != 0)
                        {
                            if (needBlankRow)
                            {
                                needBlankRow = false;
                                indices.Start = 0;
                                indices.End = nextTitleIndex - 1;
                                for (int i1 = indices.Start; i1 <= indices.End; i1++)
                                {
                                    if (IsBlankRow(table1, i1))
                                    {
                                        indices.BlankRow = i1;
                                        break;
                                    }
                                }
                                // Pull current indices into padding table
                                int index = i - 1;
                                _indicesDict.Add(index, indices);
                                indices = new AcadTableRowIndices();
                                indices.Init();

                            }
                            indices.Start = nextTitleIndex; // index of the new group name header
                        }
                        else
                        {
                            indices.Start = startRowIndex;
                        }
                        indices.SubTableFirstData = ts.SubTableDataIndex;

                        // Scans rows from startRowIndex. Once data runs out, tempIndex holds the
                        // next group's title row and the scan stops there.
                        for (int r = startRowIndex; r < tableRowCount; r++)
                        {
                            // With tempIndex 12, the scan stops there and indices.End becomes 11,
                            // the last row of this group before the next title.
                            if ((tempIndex != -1) && (r == tempIndex))
                            {
                                // Need to subtract one from r because we are skipping this row
                                // This was causing a maximum of one row to be missing 
                                r--;
                                indices.End = r;
                                previousGroupRowIndex = r;
                                break;
                            }
                            if (r == (tableRowCount - 1))
                            {
                                indices.End = r;
                                previousGroupRowIndex = r;
                            }
                            // A row is blank only once this subtable's data was already used up
                            // before it, and IsBlankRow agrees.
                            bool isBlankRow = (prevSubTableFirstDataIndex >= subTable.Data.Count<string>() && IsBlankRow(table1, r));

                            // In the last subtable, surplus blank rows are deleted. r and
                            // tempIndex step back one, so the row that moved up is visited next
                            // and the next-title index stays aligned.
                            if (i == range.Last && isBlankRow)
                            {
                                table1.DeleteRows(r, 1);
                                r--;
                                tableRowCount = table1.Rows.Count;
                                if (tempIndex != -1)
                                {
                                    tempIndex--;
                                }
                                indices.End = r;
                                previousGroupRowIndex = r;
                            }
                            else
                            {
                                // In other subtables the first blank row is kept and remembered,
                                // not deleted.
                                if (isBlankRow && !indices.HasBlankRow)
                                {
                                    indices.BlankRow = r;
                                }

                                // Cells are written only at or below both the group title and the
                                // first title row, and only until this subtable's data is used up.
                                if (r >= nextTitleIndex && !done && r >= firstTitleRowIndex && saveFirstData < subTable.Data.Count<string>())
                                {
                                    for (int c = table1.Cells.LeftColumn; c <= table1.Cells.RightColumn; c++)
                                    {
                                        Cell current = table1.Cells[r, c];
                                        if ((current.Contents != null) && (current.Contents.Count != 0))
                                        {
                                            string val = current.Contents[0].Value.ToString();
                                            // notice order - string.IsNullOrEmpty should not get evaluated unless prevSubTableFirstDataIndex != 0
                                            if ((prevSubTableFirstDataIndex != 0 && string.IsNullOrEmpty(val)) || IsDataColumn(settings, val))
                                            {
                                                if (!indices.HasData)
                                                    indices.FirstData = r;
                                                // Add add the extra rows as a bulk up-front(rather than one at a time), 
                                                // which should help autocad be happier with performance
                                                if (firstDataRow)
                                                {
                                                    // On the first data row, rows for all remaining
                                                    // values are added in one call, sized by the number
                                                    // of data columns in that row. The row count is then
                                                    // refreshed so the scan covers the new rows.
                                                    int columns = CountTableTemplateDataColumns(table1, r);
                                                    AddDataRows(table1, subTable, r, saveFirstData, columns);
                                                    tableRowCount = table1.Rows.Count;
                                                    firstDataRow = false;
                                                }

                                                var cr = (CellRange)current;
                                                // Clears the cell's state flags, such as content
                                                // locks, before its value is replaced.
                                                cr.State = CellStates.None;
                                                if (saveFirstData >= subTable.Data.Count<string>())
                                                {
                                                    break;
                                                }
                                                // Each data cell takes the next value in order.
                                                // Example: 3 data columns and 7 values fill rows
                                                // with 3, 3 and 1 values; the break above stops at
                                                // the first data cell after the values run out.
                                                current.Contents[0].Value = subTable.Data.ElementAt(saveFirstData++);
                                            }
                                        }
                                    }
                                }
                                ts.AcadTableRowIndex = r;
                                // Keeps the row at least as tall as its minimum height after its
                                // content changes.
                                table1.Rows[r].Height = Math.Max(table1.Rows[r].Height, table1.Rows[r].MinimumHeight);
                                // When data is used up, the next group's title row becomes the
                                // stop point checked at the top of the row loop.
                                if (saveFirstData >= subTable.Data.Count<string>())
                                {
                                    done = true;
                                    tempIndex = GetNextGroupTitleRowIndex(db, tableId, r);
                                }
                                prevSubTableFirstDataIndex = saveFirstData;
                            }
                        } // row for, (perhaps) within a table
                        // After each pass the row cursor moves past the processed rows and the
                        // data index resets to 0 for the next subtable.
                        indices.SubTableFirstData = ts.SubTableDataIndex;
                        ++ts.AcadTableRowIndex;
                        ts.SubTableDataIndex = 0;
                        first = false;
                    } // while loop through tables already existing

                    // Stored under subtable index i. Subtables skipped for having no data get an
                    // entry only through the blank-row branch above.
                    _indicesDict.Add(i, indices);
                } // for each subtable

                // if there are more than one empty rows at end, then we created extra blank rows;
                // delete these unneeded rows
                if (previousGroupRowIndex != -1)
                {
                    // Trims rows after the last filled group. Example: 20 rows (last index 19) and
                    // previousGroupRowIndex 15 delete 4 rows starting at 16.
                    int lastRow = (table1.Rows.Count - 1);
                    int to = previousGroupRowIndex + 1;
                    int rows = lastRow - previousGroupRowIndex;
                    if (rows > 0)
                    {
                        table1.DeleteRows(to, rows);
                    }
                }


                table1.RecomputeTableBlock(false);
                // On failure the edits are still committed, and false tells the caller to halt
                // filling this area.
                if (!RecalcTableArea(table1, table, range, ts))
                {
                    tr.Commit(); // commit anyway
                    return false;
                }
                tr.Commit();
            }

            return true;
        }
        /// <summary>
        /// Checks whether none of the given tables is erased.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>false if any of the ids is erased; otherwise returns true</returns>
        private bool VerifyTableIds(IEnumerable<ObjectId> ids)
        {
            if (ids == null)
                throw new ArgumentNullException();
            // An empty sequence yields true.
            foreach (ObjectId id in ids)
            {
                if (id.IsErased)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Walks the infos that share one area in order and fills each one whose name matches the
        /// info covering the current subtable (ts.SubTableIndex). Infos that are bad, hold erased
        /// ids, do not match, or come after a halt lose their AutoCAD tables. Returns true when the
        /// last info was filled or when the subtable cursor ran past every info; otherwise false.
        /// </summary>
        private bool PopulateTableTemplatesInSameArea(Table table, List<KeyValuePair<TableInfo, List<ObjectId>>> tableInfos, TableStatus ts, Database db)
        {
            if (table == null || tableInfos == null || (tableInfos.Count == 0) || db == null)
                throw new ArgumentNullException();

            // We need to know the table's bounds for proper stock, cutting plan, etc.
            // tables placement, so they will not overlap each other.   
            InitTableArea(tableInfos[0].Key);

            bool halt = false;
            bool update = false;
            int index = 0;
            TableType prevType = TableType.Unknown;
            bool veryfirst = true;

            foreach (KeyValuePair<TableInfo, List<ObjectId>> pair in tableInfos)
            {
                index++; // first index is 1
                if (pair.Key.Bad) // bad LayoutName skipped
                    continue;

                // Some of the objects are erased. Remove them.
                if (!VerifyTableIds(pair.Value))
                {
                    // One erased id drops the whole set of tables for this info.
                    RemoveAcadTables(db, pair.Value);
                    continue;
                }

                // if halt is true, then we should remove any remaining empty tables
                if (halt)
                {
                    RemoveAcadTables(db, pair.Value);
                    continue;
                }

                // A null result means no info covers the current subtable. This counts as all
                // subtables placed, and the cursor moves on to the next subtable.
                TableInfo tableInfoTmp = OnSubTableIndexFindTableInfo(table, ts.SubTableIndex);
                if (tableInfoTmp == null || pair.Key.Name != tableInfoTmp.Name)
                {
                    if (tableInfoTmp == null)
                    {
                        update = true; // all subtables were added
                        ts.SubTableIndex++;            // Must have this
                        ts.SubTableDataIndex = 0;      // Must have this
                    }
                    RemoveAcadTables(db, pair.Value);
                    continue;
                }

                // The flag argument tells SetData whether the table type changed from the previous
                // info. A false result halts: this info's tables from the current table and row
                // are removed, and every later info's tables go too.
                halt = (!SetData(table, pair.Key, pair.Value, ts, db, (prevType != pair.Key.Type), ref veryfirst));
                prevType = pair.Key.Type;

                if (!halt)
                {
                    // Filling the info that is last in the list finishes the area and marks the
                    // status done.
                    if (tableInfoTmp == tableInfos[tableInfos.Count - 1].Key)
                    {
                        ts.done = true; 
                        return true;
                    }
                    else
                    {
                        // continue with the rest of tables
                        ts.AcadTableIndex = 0; 
                        // Resets the cursor to the start of the next subtable for the next info.
                        ts.AcadTableRowIndex = 0; 
                        ts.SubTableIndex++;
                        ts.SubTableDataIndex = 0;
                        ts.done = false;
                    }
                }
                else
                {
                    RemoveAcadTables(db, pair.Value, ts.AcadTableIndex, ts.AcadTableRowIndex);
                }
            }
            if (!update)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Counts, over every combination in _combList, the infos with the same Type as tableInfo.
        /// order is set to the 1-based position of the entry equal to tableInfo, and is left
        /// unchanged if none is. Example: three infos of the type, tableInfo second, returns 3 with
        /// order 2.
        /// </summary>
        private int GetNumberOfTablesOfSameType(TableInfo tableInfo, ref int order)
        {
            if (_combList == null)
                throw new ArgumentNullException();

            int count = 0;
            foreach (List<KeyValuePair<TableInfo, List<ObjectId>>> tableInfos in _combList)
            {
                foreach (KeyValuePair<TableInfo, List<ObjectId>> pair in tableInfos)
                {
                    if (pair.Key.Type == tableInfo.Type)
                    {
                        count++;
                        if (pair.Key == tableInfo)
                            order = count;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Shares template tables among infos of the same type. For UseAllRegions, each info keeps
        /// only its own slice of its id list. Otherwise the first info of a type gives up its extra
        /// templates, later infos receive clones of the first info's remaining tables, and the
        /// given-up tables are erased after the last one. Returns false only when a UseAllRegions
        /// type has no templates.
        /// </summary>
        private bool UpdateTableTemplates(Database db, List<KeyValuePair<TableInfo, List<ObjectId>>> tableInfos)
        {
            if (db == null || (tableInfos == null))
                throw new ArgumentNullException();
            
            List<ObjectId> toMigrate = new List<ObjectId>();
            for (int i = 0; i < tableInfos.Count(); i++)
            {
                TableInfo currInfo = tableInfos[i].Key;
                int currOrder = 0;
                int total = GetNumberOfTablesOfSameType(currInfo, ref currOrder);

                if (currInfo.LayoutOption == LayoutOption.UseAllRegions)
                {
                    if (0 == total)
                    {
                        _log.MessageFormat(LogLevel.Error, Resources.TableTemplateNotFoundError, currInfo.Type);
                        return false;    // no table template of this type was found
                    }
                    else if (1 != total)
                    {
                        List<ObjectId> list = tableInfos[i].Value;
                        if (list.Count >= total)
                        {
                            // Keeps slice [from, to] of the list. Example: 6 ids, total 3, order 2
                            // give from 2, to 3 and rem 2; ids 4 and 5 and then ids 0 and 1 are
                            // removed, leaving the original ids 2 and 3.
                            int from = ((currOrder - 1) * list.Count) / total;
                            int to = ((currOrder * list.Count) / total) - 1;
                            int rem = (list.Count - 1) - to;
                            if (rem > 0)
                            {
                                list.RemoveRange(to + 1, rem);
                            }
                            if (from != 0)
                            {
                                list.RemoveRange(0, from);
                            }
                        }
                    }
                }
                else if (total >= 2)
                {
                    // tableInfos[i].Value is empty when target region does not exist in current drawing
                    if (tableInfos[i].Value.Count != 0)
                    {
                        // Reads the non-erased ids of the entry currOrder-1 places earlier in the
                        // list, which is the order-1 entry when same-type infos sit next to each
                        // other.
                        List<ObjectId> tooFew = tableInfos[i + 1 - currOrder].Value.Where(id => !id.IsErased).ToList();
                        if (currOrder == 1)
                        {
                            // Take the extra template tables out of the first table info
                            toMigrate.Clear();
                            // Example: 4 templates and total 3 move ids 2 and 3 into toMigrate and
                            // off the first info, leaving ids 0 and 1 there.
                            if (tooFew.Count >= total)
                            {
                                for (int j = tooFew.Count - total + 1; j < tooFew.Count; j++)
                                {
                                    toMigrate.Add(tooFew[j]);
                                    tableInfos[i].Value.Remove(tooFew[j]);
                                }
                                tooFew.RemoveRange(tooFew.Count - total + 1, total - 1);
                            }
                        }
                        else
                        {
                            // For each table from current table config, means new tables info, make new table
                            List<ObjectId> tooMuchClone = new List<ObjectId>();
                            int iCount = 0;
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                var blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                var curSpace = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace],
                                                                 OpenMode.ForWrite);

                                foreach (ObjectId tooMuch in tooFew)
                                {
                                    if (iCount++ == tooFew.Count)
                                        break;

                                    var curTable = (AcadTable)tr.GetObject(tooMuch, OpenMode.ForRead);
                                    // Each clone of the first info's tables is added to model
                                    // space, and this info's list is replaced by the clones.
                                    var newTable = (AcadTable)curTable.Clone();
                                    curSpace.AppendEntity(newTable);
                                    tr.AddNewlyCreatedDBObject(newTable, true);
                                    tooMuchClone.Add(newTable.ObjectId);
                                }

                                tableInfos[i] = new KeyValuePair<TableInfo, List<ObjectId>>(currInfo, tooMuchClone);

                                // Transfer over the Table name
                                if (toMigrate.Count != 0 && toMigrate.Count > (currOrder - 2))
                                {
                                    // The title cell [0,0] of the first clone takes the value from
                                    // the migrated template matching this order (order 2 uses
                                    // toMigrate[0]).
                                    var oldId = tooMuchClone[0];
                                    var newId = toMigrate[currOrder - 2];
                                    var oldTable = (AcadTable)tr.GetObject(oldId, OpenMode.ForWrite);
                                    var newTable = (AcadTable)tr.GetObject(newId, OpenMode.ForRead);
                                    if ((oldTable != null) && (newTable != null) && oldTable.Cells[0, 0].Contents != null && oldTable.Cells[0, 0].Contents.Count != 0 &&
                                        newTable.Cells[0, 0].Contents != null && newTable.Cells[0, 0].Contents.Count != 0)
                                    {
                                        oldTable.Cells[0, 0].Contents[0].Value = newTable.Cells[0, 0].Contents[0].Value;
                                    }
                                }

                                // Once the last info of the type has been handled, the migrated
                                // templates are erased.
                                if (total == currOrder && toMigrate.Count != 0)
                                {
                                    foreach (ObjectId id in toMigrate)
                                    {
                                        if (id.IsErased)
                                            continue;
                                        var curTable = (AcadTable)tr.GetObject(id, OpenMode.ForWrite);
                                        if (curTable != null)
                                        {
                                            curTable.Erase();
                                        }
                                    }
                                }
                                tr.Commit();
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Erases every model-space entity whose class is exactly the AutoCAD Table class. Ids are
        /// collected first, so the block iteration ends before any erase.
        /// </summary>
        private void RemoveAllAcadTables(Database db)
        {
            if (db == null)
                throw new ArgumentNullException();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var curSpace = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace],
                                                 OpenMode.ForRead);
                List<ObjectId> objIds = new List<ObjectId>();
                foreach (ObjectId objId in curSpace)
                {
                    if (objId.ObjectClass != Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(AcadTable)))
                        continue;
                    objIds.Add(objId);
                }
                foreach (ObjectId objId in objIds)
                {
                    var table = (AcadTable)tr.GetObject(objId, OpenMode.ForWrite);
                    if (table != null && !table.IsErased)
                        table.Erase();
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Fills the table templates of the drawing with the data of the table.
        /// </summary>
        /// <param name="alwaysInit">if false, leave alone existing template tables that match settings</param>
        public bool PopulateTableTemplates(Database db, Table table, bool alwaysInit, List<Extents3d> extents)
        {
            // solutionOrdering maps each table type to template ids; tableTypes maps each template
            // id to its types. Both are filled by GetTableTemplateDicts from the table's layer.
            var solutionOrdering = new Dictionary<TableType, List<ObjectId>>();
            var tableTypes = new Dictionary<ObjectId, IEnumerable<TableType>>();
            // get table templates in table layers
            GetTableTemplateDicts(db, tableTypes, solutionOrdering, _log, true, table.LayerName, true);

            // check for success
            if (solutionOrdering.Count == 0 || (tableTypes.Count == 0))
            {
                // With no templates, every model-space table is erased and the call still returns
                // true.
                _log.Message(LogLevel.Warning, Resources.TableTemplatesNotFoundError);
                RemoveAllAcadTables(db);
                return true;
            }

            // Fills _combList and _combStatus, which must be non-empty and of equal length because
            // entry i of one pairs with entry i of the other.
            GetCombinationInfo(db, table, solutionOrdering, alwaysInit);
            if ((_combList == null) || (_combList.Count == 0) || 
                (_combStatus == null) || (_combStatus.Count == 0) || (_combList.Count != _combStatus.Count))
            {
                RemoveAllAcadTables(db);
                return true;
            }

            // If we have an empty dictionary just instantiate new, but if we have one with existing content
            // Let it build up - so clear in calling functions
            if (_indicesDict == null)
            {
                _indicesDict = new Dictionary<int, AcadTableRowIndices>();
            }

            bool success = true;
            for (int i = 0; i < _combList.Count; i++)
            {
                TableStatus ts = _combStatus[i];
                // A missing or already-done status removes every table in the combination.
                // Distinct is used because the same id can appear under more than one info.
                if (ts == null || ts.done)
                {
                    // Need to delete the entire group because the templates didn't meet the criteria for this drawing
                    List<ObjectId> tableIds = new List<ObjectId>();
                    foreach (KeyValuePair<TableInfo, List<ObjectId>> pair in _combList[i])
                    {
                        tableIds.AddRange(pair.Value);
                    }
                    var distincttableIds = tableIds.Distinct();
                    RemoveAcadTables(db, distincttableIds);
                    continue;
                }
                var tableInfos = _combList[i];
                // A missing template type stops all population, yet true is returned after the
                // error has been logged.
                if (!UpdateTableTemplates(db, tableInfos)) // This returns false once, on error
                {
                    return true;
                }

                for (int j = 0; j < tableInfos.Count; j++)
                {
                    var tableInfo = tableInfos[j].Key;
                    if (tableInfo.Bad)
                    {
                        RemoveAcadTables(db, tableInfos[j].Value);
                        // A bad info's subtables are skipped by moving the cursor past its last
                        // subtable.
                        ts.SubTableIndex = tableInfo.LastSubTable + 1;
                        ts.SubTableDataIndex = 0;
                    }
                }
                // One failing area makes the result false, but the remaining combinations are
                // still processed.
                success &= PopulateTableTemplatesInSameArea(table, tableInfos, ts, db);
                // get tables
                if (extents != null)
                {
                    foreach (KeyValuePair<TableInfo, List<ObjectId>> pair in tableInfos)
                    {
                        var ids = pair.Value;
                        if (ids.Count() > 0)
                        {
                            // Only the first table of each info contributes extents.
                            ObjectId id = ids.First();

                            using (var tr1 = db.TransactionManager.StartOpenCloseTransaction())
                            {
                                // Erased objects can be opened here without an exception and are
                                // then skipped.
                                var acadTable = tr1.GetObject(id, OpenMode.ForRead, true) as AcadTable;
                                if (acadTable != null && !acadTable.IsErased)
                                {
                                    extents.Add(acadTable.GeometricExtents);
                                }
                                tr1.Commit();
                            }
                        }
                    }
                }
            }

            // XData is removed unless SuppressOverflow is set.
            if (!SuppressOverflow)
            {
                RemoveXDataFromAcadTables(db);
            }
            return success;
        }
        /// <summary>
        /// Storing XData in the Acad Tables that clients update their PPTable XData with -
        /// so we don't want those present - also tables that are cloned during Revise need to
        /// be "stripped" for proper overflow messaging
        /// </summary>
        private void RemoveXDataFromAcadTables(Database db)
        {
            if (db == null)
                throw new ArgumentNullException();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var curSpace = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace],
                                                 OpenMode.ForRead);
                foreach (ObjectId objId in curSpace)
                {
                    // Non-table entities are skipped; each table is upgraded to write only so its
                    // XData can be cleared.
                    var table = tr.GetObject(objId, OpenMode.ForRead) as AcadTable;
                    if (table == null) continue;
                    table.UpgradeOpen();                    
                    table.XData = null;
                }
                tr.Commit();
            }
        }
    }
}
