using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        #region Public Table Management Methods
        /// <summary>
        /// Moves the selected rows in a table from their current positions to a new position.
        /// The position from which the rows are moved is set to empty, and content in cells of all moved rows is retained.
        /// </summary>
        /// <param name="table"> The Table object to move rows in. </param>
        /// <param name="toIndex"> Index of the row to move the selected rows to. </param>
        /// <param name="fromIndex"> Index of the first row to move. </param>
        /// <param name="rows"> The number of consecutive rows to move. </param>
        /// <returns> Index of the first row after moving. -1 on failure. </returns>
        public static int TableMoveRows(Table table, int toIndex, int fromIndex, int rows)
        {
            return TableMultiMove(table, true, toIndex, fromIndex, rows);
        }
        #endregion

        #region Table Management Methods
        private static int TableMultiMove(Table table, bool row, int toIndex, int fromIndex, int num)
        {
            int count = table == null ? 0 : (row ? table.Rows.Count : table.Columns.Count);
            // Unlike the single move, toIndex must be below count here, and fromIndex + num must
            // not pass the end.
            if (table == null || toIndex < 0 || toIndex >= count || fromIndex < 0 || fromIndex >= count || fromIndex + num > count || fromIndex == toIndex)
            {
                return -1;
            }

            int newIndex = -1;
            int returnIndex = -1;
            // Each pass moves the row now at fromIndex. Moving forward, the next source slides
            // into fromIndex; moving backward, the source block also shifts on by one each time,
            // so fromIndex is advanced to stay in step. The next target is just after the previous
            // copy, keeping the block in order.
            for (int i = 0; i < num; i++)
            {
                newIndex = TableMove(table, row, toIndex, fromIndex);
                if (newIndex == -1)
                {
                    // Rows already moved stay moved; there is no roll back on a part failure.
                    return -1;
                }
                // The reported index is that of the first moved row, so a caller can find the
                // block.
                if (i == 0)
                {
                    returnIndex = newIndex;
                }
                else if (toIndex > fromIndex)
                {
                    returnIndex--;
                }
                if (toIndex < fromIndex)
                {
                    fromIndex++;
                }
                toIndex = newIndex + 1;
            }
            return returnIndex;
        }

        /// <summary>
        /// Moves the selected column in a table from its current position to a new position.
        /// The position from which the column is moved is set to empty, and the content of the column is retained.
        /// </summary>
        /// <param name="table"> The Table object to move a column in. </param>
        /// <param name="toIndex"> Index of the column to move the selected column to. </param>
        /// <param name="fromIndex"> Index of the column to move. </param>
        /// <returns> Index of the column after moving. -1 on failure. </returns>
        public static int TableMoveColumn(Table table, int toIndex, int fromIndex)
        {
            return TableMove(table, false, toIndex, fromIndex);
        }

        /// <summary>
        /// Moves the selected row in a table from its current position to a new position.
        /// The position from which the row is moved is set to empty, and the content of the row is retained.
        /// </summary>
        /// <param name="table"> The Table object to move a row in. </param>
        /// <param name="toIndex"> Index of the row to move the selected row to. </param>
        /// <param name="fromIndex"> Index of the row to move. </param>
        /// <returns> Index of the row after moving. -1 on failure. </returns>
        public static int TableMoveRow(Table table, int toIndex, int fromIndex)
        {
            return TableMove(table, true, toIndex, fromIndex);
        }

        private static int TableMove(Table table, bool row, int toIndex, int fromIndex)
        {
            int count = table == null ? 0 : (row ? table.Rows.Count : table.Columns.Count);
            // toIndex may equal count, which places the row or column at the end; fromIndex must
            // name an existing one.
            if (table == null || toIndex < 0 || toIndex > count || fromIndex < 0 || fromIndex >= count || toIndex == fromIndex)
            {
                return -1;
            }

            int newIndex = -1;
            // The row or column is inserted at toIndex as a copy of fromIndex, so if toIndex <=
            // fromIndex the source shifts one place on; newIndex returns that shifted source
            // index, and it is the one deleted below.
            int insertIndex = TableInsert(table, row, toIndex, fromIndex, true, ref newIndex);
            if (insertIndex == -1)
            {
                return -1;
            }

            if (row)
            {
                if (table.Rows[newIndex].CanDeleteRows)
                {
                    table.DeleteRows(newIndex, 1);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (table.Columns[newIndex].CanDeleteColumns)
                {
                    table.DeleteColumns(newIndex, 1);
                }
                else
                {
                    return -1;
                }
            }
            // Deleting the source ahead of the insert point moves the copy back one place.
            // Example: moving row 2 to index 5 inserts at 5, deletes row 2, and the copy ends at
            // 4.
            if (toIndex > fromIndex)
            {
                insertIndex--;
            }

            return insertIndex;
        }


        /// <summary>
        /// Inserts a column right before or after a specified index in a table and sets the cell values to empty.
        /// </summary>
        /// <param name="table"> The Table object to insert column in. </param>
        /// <param name="colIndex"> Index of the new column. If greater than the number of columns in the table, column is to be added at the end. </param>
        /// <returns> Index of new column. -1 on failure. </returns>
        public static int TableInsertColumn(Table table, int colIndex)
        {
            int inheritFrom = -1;
            return TableInsertColumn(table, colIndex, -1, false, ref inheritFrom);
        }

        /// <summary>
        /// Inserts a row right before or after a specified index in a table and sets the cell values to empty.
        /// </summary>
        /// <param name="table"> The Table object to insert row in. </param>
        /// <param name="rowIndex"> Index of the new row. If greater than the number of rows in the table, row is to be added at the end. </param>
        /// <returns> Index of new row. -1 on failure. </returns>
        public static int TableInsertRow(Table table, int rowIndex)
        {
            int inheritFrom = -1;
            return TableInsertRow(table, rowIndex, -1, false, ref inheritFrom);
        }

        /// <summary>
        /// Inserts a column right before or after a specified index in a table and sets the cell values similar to that of specified column or empty.
        /// </summary>
        /// <param name="table"> The Table object to insert column in. </param>
        /// <param name="colIndex"> Index of the new column. If greater than the number of columns in the table, column is to be added at the end. </param>
        /// <param name="inheritFrom"> Index of column to inherit styles from. </param>
        /// <param name="copyContent"> Should cell contents be copied from "inheritFrom" column? </param>
        /// <param name="newInheritFrom"> The new index of the column that was used as reference for inheriting styles. </param>
        /// <returns> Index of new column. -1 on failure. </returns>
        public static int TableInsertColumn(Table table, int colIndex, int inheritFrom, bool copyContent, ref int newInheritFrom)
        {
            return TableInsert(table, false, colIndex, inheritFrom, copyContent, ref newInheritFrom);
        }

        /// <summary>
        /// Inserts a row right before or after a specified index in a table and sets the cell values similar to that of specified row or empty.
        /// </summary>
        /// <param name="table"> The Table object to insert row in. </param>
        /// <param name="rowIndex"> Index of the new row. If greater than the number of rows in the table, row is to be added at the end. </param>
        /// <param name="inheritFrom"> Index of row to inherit styles from. </param>
        /// <param name="copyContent"> Should cell contents be copied from "inheritFrom" row? </param>
        /// <param name="newInheritFrom"> The new index of the row that was used as reference for inheriting styles. </param>
        /// <returns> Index of new row. -1 on failure. </returns>
        public static int TableInsertRow(Table table, int rowIndex, int inheritFrom, bool copyContent, ref int newInheritFrom)
        {
            return TableInsert(table, true, rowIndex, inheritFrom, copyContent, ref newInheritFrom);
        }

        private static int TableInsert(
            Table table, bool row, int index, int inheritFrom, bool copyContent, ref int newInheritFrom)
        {
            if (table == null)
            {
                return -1;
            }

            int count = row ? table.Rows.Count : table.Columns.Count;
            if (index < 0 || index > count)
            {
                return -1;
            }

            bool inheritFromInTable = inheritFrom >= 0 && inheritFrom < count;
            if (inheritFromInTable)
            {
                if (row)
                {
                    table.InsertRowsAndInherit(index, inheritFrom, 1);
                }
                else
                {
                    table.InsertColumnsAndInherit(index, inheritFrom, 1);
                }
            }
            else
            {
                // With no valid source, styles come from the row or column currently at index, or
                // from index 0 when appending at the end. On an empty table this still names index
                // 0.
                inheritFrom = index > (count - 1) ? 0 : index;
                if (row)
                {
                    table.InsertRowsAndInherit(index, inheritFrom, 1);
                }
                else
                {
                    table.InsertColumnsAndInherit(index, inheritFrom, 1);
                }
            }

            newInheritFrom = inheritFrom;
            // The insert at index pushes every row or column at or after it by one, so the source
            // index is bumped to match. Example: inserting at 2 from source 3 leaves the source at
            // 4.
            if (index <= inheritFrom)
            {
                newInheritFrom++;
            }

            // Content is only copied when the caller named a valid source; the fallback source
            // only supplies styles.
            if (inheritFromInTable && copyContent)
            {
                if (row)
                {
                    for (int col = 0; col < table.Columns.Count; col++)
                    {
                        CopyCellValue(table.Cells[index, col], table.Cells[newInheritFrom, col]);
                    }
                }
                else
                {
                    for (int row2 = 0; row2 < table.Rows.Count; row2++)
                    {
                        CopyCellValue(table.Cells[row2, index], table.Cells[row2, newInheritFrom]);
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Copies the contents of a reference data row to other data rows.
        /// </summary>
        /// <param name="table"> The Table object to update. </param>
        /// <param name="refDataRowIndex"> The index  of the reference data row. </param>
        /// <param name="dataRowIndices"> The indices of the data rows to update. </param>
        /// <returns> Success or failure. </returns>
        public bool UpdateDataRowContents(Table table, int refDataRowIndex, IEnumerable<int> dataRowIndices)
        {
            if (table == null || refDataRowIndex < 0 || refDataRowIndex >= table.Rows.Count || dataRowIndices == null || dataRowIndices.Count() == 0)
            {
                return false;
            }
            // The reference row is dropped from the targets, so it is never copied onto itself.
            List<int> otherDataRowIndices = dataRowIndices.Except(new int[] { refDataRowIndex }).ToList();
            foreach (int otherDataRowIndex in otherDataRowIndices)
            {
                // An out-of-range index stops the loop, but rows copied before it keep their new
                // contents.
                if (otherDataRowIndex < 0 || otherDataRowIndex >= table.Rows.Count)
                {
                    return false;
                }
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    CopyCellValue(table.Cells[otherDataRowIndex, col], table.Cells[refDataRowIndex, col]);
                }
            }
            return true;
        }

        /// <summary>
        /// Updates the location and contents of a column in an Autodesk.AutoCAD.DatabaseServices.Table (AutoCAD table) with respect to changes made to INI / XML configuration.
        /// </summary>
        /// <param name="table"> The Table object to update. </param>
        /// <param name="col"> Column configuration definition from the IsoConfig object. </param>
        /// <param name="acTblColIndex"> Column index in the current AutoCAD table. -1 indicates that no such column exists. </param>
        /// <param name="curIndex"> Index in current AutoCAD table where column has to be moved to / inserted in. </param>
        /// <param name="headerRowIndex"> Index of header row in current AutoCAD table. -1 indicates that no header row exists. </param>
        /// <param name="dataRowIndex"> Index of data row in current AutoCAD table. -1 indicates that no data row exists. </param>
        /// <param name="newColIndex"> Output variable. Index of the effected column in the modified table. </param>
        /// <returns> Success or failure. </returns>
        public bool UpdateColInAcadTable(Table table, IsoTableColumn col, int acTblColIndex, int curIndex,
                                        int headerRowIndex, int dataRowIndex, ref int newColIndex)
        {
            if (table == null || col == null || curIndex == -1)
            {
                return false;
            }

            // An existing column is only moved; its header and data label are left as they are.
            if (acTblColIndex != -1)
            {
                newColIndex = TableMoveColumn(table, curIndex, acTblColIndex);
                return (newColIndex != -1);
            }

            newColIndex = TableInsertColumn(table, curIndex);
            if (newColIndex == -1)
            {
                return false;
            }

            // A new column gets its header and a data label built from the label and the
            // enclosures, only when those rows exist and the texts are not empty.
            if (headerRowIndex != -1 && (!string.IsNullOrEmpty(col.HeaderDisplayName)))
            {
                SetCellValue(table.Cells[headerRowIndex, newColIndex], col.HeaderDisplayName);
            }
            if (dataRowIndex != -1 && (!string.IsNullOrEmpty(col.Label)))
            {
                SetCellValue(table.Cells[dataRowIndex, newColIndex],
                    string.Format(TableEntityFactory.DataLabelFormat, TableEntityFactory.LabelLeftEnclosure, col.Label, TableEntityFactory.LabelRightEnclosure));
            }

            return true;
        }

        /// <summary>
        /// Deletes columns after / right to a column index and rows below a row index
        /// </summary>
        /// <param name="table"> The Table object to delete excessive rows and columns from. </param>
        /// <param name="lastRowIndex"> Index of the last row to be retained. </param>
        /// <param name="lastColIndex"> Index of the last column to be retained. </param>
        public void DeleteExcessiveRowsAndColumns(Table table, int lastRowIndex, int lastColIndex)
        {
            if (table == null)
            {
                return;
            }

            List<int> indices = new List<int>();
            // -1 means keep all columns. Deletion runs from the right end, so earlier indices stay
            // valid; columns that cannot be deleted are left.
            if (lastColIndex != -1)
            {
                for (int i = (lastColIndex + 1); i < table.Columns.Count; i++)
                {
                    indices.Add(i);
                }
                for (int i = (indices.Count - 1); i >= 0; i--)
                {
                    if (table.Columns[indices[i]].CanDeleteColumns)
                    {
                        table.DeleteColumns(indices[i], 1);
                    }
                }
            }
            indices.Clear();
            // Rows are trimmed the same way, after the columns, and -1 keeps all rows.
            if (lastRowIndex != -1)
            {
                for (int i = (lastRowIndex + 1); i < table.Rows.Count; i++)
                {
                    indices.Add(i);
                }
                for (int i = (indices.Count - 1); i >= 0; i--)
                {
                    if (table.Rows[indices[i]].CanDeleteRows)
                    {
                        table.DeleteRows(indices[i], 1);
                    }
                }
            }
        }
        #endregion

        #region Private Helper Methods
        private bool HasDataRows(Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException();
            }

            IsoConfigDefinition def = Controller.Config.Settings;
            for (int row = 0; row < table.Rows.Count; row++)
            {
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    // A row is only scanned up to its first empty cell; the rest of that row is
                    // skipped.
                    if (table.Cells[row, col].Contents == null || table.Cells[row, col].Contents.Count == 0)
                    {
                        break;
                    }
                    string text = (table.Cells[row, col].Contents[0].Value).ToString();
                    if (IsDataColumn(def, text))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool GetTableTitle(Database db, ObjectId id, ref int titleRowIndex, ref string title)
        {
            if (db == null || id.IsNull)
            {
                return false;
            }

            title = string.Empty;
            titleRowIndex = -1;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Table table = tr.GetObject(id, OpenMode.ForRead) as Table;
                if (table == null || table.IsErased)
                {
                    return false;
                }

                IsoConfigDefinition def = Controller.Config.Settings;
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    for (int col = 0; col < table.Columns.Count; col++)
                    {
                        if (table.Cells[row, col].Contents == null || table.Cells[row, col].Contents.Count == 0)
                        {
                            break;
                        }
                        // Only the first cell in each row is read for the title.
                        if (col > 0)
                        {
                            break;  // First column only -- title could be in merged cells
                        }
                        string text = (table.Cells[row, col].Contents[0].Value).ToString();
                        // The first row whose first cell is not a group title, data label or
                        // header is taken as the title row. If its text is empty the index is
                        // still kept and the method reports success with an empty title.
                        if (!IsGroupTitle(def, text) && !IsDataColumn(def, text) && !IsHeaderRow(table, row))
                        {
                            titleRowIndex = row;
                            if (!string.IsNullOrEmpty(text))
                            {
                                title = text;
                                return true;
                            }
                            return true;
                        }
                    }
                }
            }
            return (titleRowIndex != -1);
        }
        #endregion

        #region Methods to act on Composite Data List broken down into a series of database tables
        /// <summary>
        /// Retrieves ObjectIds of tables containing composite data lists. Key to each value in output dictionary is the group level config definition the associated table is stamped with.
        /// </summary>
        /// <param name="db"> The database to get ObjectIds of composite data list tables from. </param>
        /// <param name="datalist"> The composite configuration object to get dictionary of group levels and respective ObjectIds from. </param>
        /// <param name="idList"> The list of ObjectIds of composite data list tables. </param>
        /// <returns> 
        ///     Success -- a dictionary with group level configuration object as key and tables that contain data for that group as value.<br></br>
        ///     Failure -- null.
        /// </returns>
        public Dictionary<IsoGeneralDataListConfig, ObjectId> GetGroupObjectIdDictionary(Database db,
            IsoCompositeDataListConfig datalist, IEnumerable<ObjectId> idList)
        {
            if (db == null || datalist == null || idList == null)
            {
                return null;
            }

            Dictionary<IsoGeneralDataListConfig, ObjectId> groupObjIdDict = new Dictionary<IsoGeneralDataListConfig, ObjectId>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in idList)
                {
                    Table table = tr.GetObject(objId, OpenMode.ForRead) as Table;
                    if (table == null || table.IsErased)
                    {
                        continue;
                    }

                    IsoConfigDefinition def = Controller.Config.Settings;
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        for (int col = 0; col < table.Columns.Count; col++)
                        {
                            if (table.Cells[row, col].Contents == null || table.Cells[row, col].Contents.Count == 0)
                            {
                                break;
                            }
                            string text = (table.Cells[row, col].Contents[0].Value).ToString();
                            // One group per table: once a group title is found the row loop is
                            // ended by pushing row to the count.
                            if (IsGroupTitle(def, text))
                            {
                                IsoGeneralDataListConfig group = ParseGroupTitle(datalist, text);
                                if (group != null)
                                {
                                    // Two tables stamped with the same group make the whole result
                                    // null.
                                    if (groupObjIdDict.ContainsKey(group))
                                    {
                                        return null;
                                    }
                                    groupObjIdDict.Add(group, objId);
                                    row = table.Rows.Count;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // No tables with group titles also gives null, not an empty dictionary.
            return groupObjIdDict.Count != 0 ? groupObjIdDict : null;
        }

        private static int ComparePosition(KeyValuePair<ObjectId, double> pos1, KeyValuePair<ObjectId, double> pos2)
        {
            return pos1.Value.CompareTo(pos2.Value);
        }

        /// <summary>
        /// Order the ObjectIds based on position and direction of flow of tables
        /// </summary>
        /// <param name="db"> The database to get ObjectIds of tables from. </param>
        /// <param name="idList"> The list of ObjectIds of tables. </param>
        /// <param name="tableDirectionDown"> Is the Flow direction of first table downward? </param>
        /// <returns> 
        ///     Success -- ordered list of ObjectIds of tables that contain Isometric data.<br></br>
        ///     Failure -- null.
        /// </returns>
        public static List<ObjectId> GetOrderedTableIdList(Database db, IEnumerable<ObjectId> idList, ref bool tableDirectionDown)
        {
            if (db == null || idList == null)
            {
                return null;
            }

            List<KeyValuePair<ObjectId, double>> tableAndPosList = new List<KeyValuePair<ObjectId, double>>();
            tableDirectionDown = true;
            int tableCount = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in idList)
                {
                    Table table = tr.GetObject(objId, OpenMode.ForRead) as Table;
                    if (table == null || table.IsErased)
                    {
                        continue;
                    }

                    // Only the first table that opens as a table sets the direction; the others
                    // are not checked.
                    if (tableCount == 0 && table.FlowDirection != FlowDirection.Down)
                    {
                        tableDirectionDown = false;
                    }

                    tableAndPosList.Add(new KeyValuePair<ObjectId, double>(objId, table.Position.Y));
                    tableCount++;
                }

                // Sorted by ascending Y, then reversed for a downward flow so the top table comes
                // first.
                tableAndPosList.Sort(ComparePosition);
                if (tableDirectionDown)
                {
                    tableAndPosList.Reverse();
                }
            }

            return tableAndPosList.Select(item => item.Key).ToList();
        }

        private bool GetTablePositionAndHeight(Database db, ObjectId objId, ref Point3d pos, ref double height)
        {
            if (db == null || objId.IsNull)
            {
                return false;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Table table = tr.GetObject(objId, OpenMode.ForRead) as Table;
                if (table == null || table.IsErased)
                {
                    return false;
                }

                pos = table.Position;
                height = table.Height;
            }
            return true;
        }

        /// <summary>
        /// Update a table with data from its corresponding data list in INI / XML configuration.
        /// </summary>
        /// <param name="db"> The database to get the table from. </param>
        /// <param name="objId"> The ObjectId of the table to update. </param>
        /// <param name="colScheme"> The IsoColumnScheme definition from the configuration object. </param>
        /// <returns> Success or failure. </returns>
        public bool UpdateSimpleTable(Database db, ObjectId objId, IsoColumnScheme colScheme)
        {
            if (db == null || objId.IsNull || colScheme == null || colScheme.Columns == null)
            {
                return false;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                int refColIndex = 0;
                int colIndex = -1;
                int headerRowIndex = -1;
                int otherRowIndex = -1;
                int dataRowIndex = -1;
                int newColIndex = -1;

                Table table = tr.GetObject(objId, OpenMode.ForWrite) as Table;
                if (table == null || table.IsErased)
                {
                    return false;
                }

                // The width is kept and restored after columns are moved, inserted or deleted.
                double width = table.Width;
                if (!GetRowIndices(table, null, LayoutOption.TableLayoutOption, ref headerRowIndex, ref otherRowIndex, ref dataRowIndex))
                {
                    return false;
                }

                // A data row is required because columns are matched by their data labels.
                if (dataRowIndex == -1)
                {
                    return false;
                }

                int lastColIndex = -1;
                foreach (IsoTableColumn col in colScheme.Columns)
                {
                    if (!FindColInAcadTable(table, col, dataRowIndex, ref colIndex))
                    {
                        return false;
                    }

                    // A column already in place is left as it is; refColIndex is the slot the next
                    // configured column must fill.
                    if (colIndex == refColIndex)
                    {
                        lastColIndex = colIndex;
                        refColIndex++;
                        continue;
                    }
                    if (UpdateColInAcadTable(table, col, colIndex, refColIndex, headerRowIndex, dataRowIndex, ref newColIndex))
                    {
                        lastColIndex = newColIndex;
                    }
                    else
                    {
                        return false;
                    }

                    refColIndex++;
                }
                // Every column right of the last configured one is deleted; rows are left as they
                // are.
                DeleteExcessiveRowsAndColumns(table, -1, lastColIndex);

                table.Width = width;
                tr.Commit();
            }
            return true;
        }

        /// <summary>
        /// Update positions of tables in order stored in input list
        /// </summary>
        /// <param name="db"> The database containing tables. </param>
        /// <param name="tableIdList"> Ordered list of ObjectIds of tables to reposition. </param>
        /// <param name="tableDirectionDown"> Is the Flow direction of first table downward? </param>
        /// <param name="tss"> Structure containing data related to spacing between tables </param>
        /// <returns> Success or failure. </returns>
        public bool RepositionTables(Database db, IEnumerable<ObjectId> tableIdList, bool tableDirectionDown, TableSeparationStatus tss)
        {
            if (db == null || tableIdList == null || tableIdList.Count() == 0)
            {
                return false;
            }

            Point3d nextPos = new Point3d();
            double tableHeight = 0;
            // The first table keeps its own position and the rest are stacked after it.
            if (!GetTablePositionAndHeight(db, tableIdList.First(), ref nextPos, ref tableHeight))
            {
                return false;
            }

            int tableCount = 0;
            foreach (ObjectId objId in tableIdList)
            {
                if (!MoveTable(db, objId, nextPos))
                {
                    return false;
                }
                // The next position is read back after the move, so it uses the current height of
                // the table just placed.
                if (!GetTablePositionAndHeight(db, objId, ref nextPos, ref tableHeight))
                {
                    return false;
                }

                // When tables are being merged, the next to last table gets extra spacing added to
                // its step.
                if (!tss.Separated && tss.SeparationToBeChanged)
                {
                    if (tableCount == tableIdList.Count() - 2)
                    {
                        tableHeight += tss.TableSpacing;
                    }
                }

                nextPos = GetNextTablePosition(nextPos, tableHeight, tableDirectionDown);
                tableCount++;
            }

            return true;
        }

        /// <summary>
        /// Update Isometric Cut Tables, Pipe Data tables as well as data from Shape File Data tables.
        /// </summary>
        /// <param name="db"> The database containing tables. </param>
        /// <param name="datalist"> Isometric data list configuration object. </param>
        /// <param name="idList"> ObjectIds of all tables that contain data matching the configuration object, as well as any non-Isometric tables that might be present. </param>
        /// <param name="groupObjIdDict"> Dictionary containing group level configuration object as key, and ObjectID of associated table as value. </param>
        /// <param name="orderedIdList"> ObjectIds of tables that contain data matching the configuration object, ordered in the table flow direction. </param>
        /// <param name="tableDirectionDown"> Is the Flow direction of first table downward? </param>
        /// <param name="tss"> Structure containing data related to spacing between tables </param>
        /// <returns> Success or failure. </returns>
        public bool UpdateComplexTables(Database db, IsoCompositeDataListConfig datalist, IEnumerable<ObjectId> idList,
            Dictionary<IsoGeneralDataListConfig, ObjectId> groupObjIdDict, List<ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss)
        {
            if (db == null || datalist == null || datalist.Groups == null || orderedIdList == null || orderedIdList.Count == 0
                || idList == null || idList.Count() == 0 || groupObjIdDict == null)
            {
                return false;
            }

            double tableHeight = 0d;
            Point3d nextPos = new Point3d();
            ObjectId objId = ObjectId.Null;
            List<ObjectId> tempOrderedIdList = new List<ObjectId>();

            if (!GetTablePositionAndHeight(db, orderedIdList[0], ref nextPos, ref tableHeight))
            {
                return false;
            }

            // Always retain tables in non group group at the start
            for (int i = 0; i < orderedIdList.Count; i++)
            {
                objId = orderedIdList[i];
                if (!IsNonGroupTable(db, objId))
                {
                    break;
                }

                if (!GetTablePositionAndHeight(db, objId, ref nextPos, ref tableHeight))
                {
                    return false;
                }

                nextPos = GetNextTablePosition(nextPos, tableHeight, tableDirectionDown);
                tempOrderedIdList.Add(objId);
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Update all configured tables
                foreach (IsoGeneralDataListConfig group in datalist.Groups)
                {
                    // A group with no table is skipped; only a null id fails.
                    if (!groupObjIdDict.ContainsKey(group))
                    {
                        continue;
                    }
                    objId = groupObjIdDict[group];

                    if (objId.IsNull)
                    {
                        return false;
                    }

                    if (!MoveTable(db, objId, nextPos))
                    {
                        return false;
                    }

                    tempOrderedIdList.Add(objId);

                    if (!GetTablePositionAndHeight(db, objId, ref nextPos, ref tableHeight))
                    {
                        return false;
                    }

                    // The spacing after the last group with a table separates it from any tables
                    // stacked after it.
                    if (group == datalist.Groups.Last(groupObjIdDict.ContainsKey))
                    {
                        tableHeight += tss.TableSpacing;
                    }

                    nextPos = GetNextTablePosition(nextPos, tableHeight, tableDirectionDown);
                }

                // Remove / move any tables that might be remaining at this point
                IEnumerable<ObjectId> remainingIdList = orderedIdList.Except(tempOrderedIdList);
                foreach (ObjectId remainingObjId in remainingIdList)
                {
                    // First check if the table has any non group data
                    if (IsNonGroupTable(db, remainingObjId))
                    {
                        if (!MoveTable(db, remainingObjId, nextPos))
                        {
                            return false;
                        }

                        if (!GetTablePositionAndHeight(db, remainingObjId, ref nextPos, ref tableHeight))
                        {
                            return false;
                        }

                        nextPos = GetNextTablePosition(nextPos, tableHeight, tableDirectionDown);
                        tempOrderedIdList.Add(remainingObjId);
                    }
                    else
                    {
                        Table table = tr.GetObject(remainingObjId, OpenMode.ForWrite) as Table;
                        table.Erase();
                    }
                }

                // The caller's list is replaced in place with the new order.
                orderedIdList.Clear();
                orderedIdList.AddRange(tempOrderedIdList);
                tr.Commit();
            }

            return true;
        }

        private bool OnSeparationChange(Database db, TableType tt,
            List<ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss, bool simple)
        {
            if (db == null || orderedIdList == null || orderedIdList.Count == 0)
            {
                return false;
            }

            if (!tss.SeparationToBeChanged)
            {
                return false;
            }

            IsoConfigDefinition cfg = Controller.Config.Settings;
            // Merging deletes the last table and needs at least two tables.
            if (tss.Separated)
            {
                if (orderedIdList.Count() < 2)
                {
                    return false;
                }

                int lastIndex = orderedIdList.Count - 1;
                if (!DeleteTable(db, orderedIdList[lastIndex]))
                {
                    return false;
                }

                orderedIdList.RemoveAt(lastIndex);
            }
            else
            {
                Point3d nextPos = new Point3d();
                double tableHeight = 0d;
                // Splitting walks all tables to find where the new table goes, after the last one
                // plus the internal spacing of the scheme, clamped to zero.
                for (int i = 0; i < orderedIdList.Count; i++)
                {
                    ObjectId objId = orderedIdList[i];
                    if (!GetTablePositionAndHeight(db, objId, ref nextPos, ref tableHeight))
                    {
                        return false;
                    }
                    if (i == orderedIdList.Count - 1)
                    {
                        TableScheme tableScheme = Util.OnTableTypeGetScheme(cfg.Table, tt);
                        if (tableScheme == null)
                        {
                            return false;
                        }
                        double spacing = tableScheme.InternalSpacing;
                        if (spacing < 0d)
                        {
                            spacing = 0d;
                        }
                        // A zero or negative table spacing is replaced by that internal spacing.
                        if (tss.TableSpacing < 0d || Util.FuzzyZero(tss.TableSpacing))
                        {
                            tss.TableSpacing = spacing;
                        }
                        tableHeight += spacing;
                    }
                    nextPos = GetNextTablePosition(nextPos, tableHeight, tableDirectionDown);
                }

                ObjectId objId2 = ObjectId.Null;
                // The new table is copied from the first one.
                if (!InsertTable(db, orderedIdList.First(), nextPos, ref objId2, !simple))
                {
                    return false;
                }
                orderedIdList.Add(objId2);
            }

            IEnumerable<IsoTableType> tabTypeList = Util.OnTableTypeGetTableTypes(cfg.Table, tt).Where(t => t.Enabled);
            // There must be no more enabled table types than tables.
            if (tabTypeList == null || tabTypeList.Count() == 0 || (tabTypeList.Count() > orderedIdList.Count))
            {
                return false;
            }

            int titleRowIndex = 0;
            string title = string.Empty;
            for (int i = 0; i < orderedIdList.Count; i++)
            {
                ObjectId objId3 = orderedIdList[i];

                // The last table takes the second table type when there are two or more types and
                // more than one table; every other table takes the first.
                int index = (tabTypeList.Count() == 1 || orderedIdList.Count == 1 || i != (orderedIdList.Count - 1)) ? 0 : 1;
                if (index >= tabTypeList.Count())
                {
                    return false;
                }

                IsoTableType tabType = tabTypeList.ElementAt(index);
                // Titles are only reset on the first table and, with two or more types, on the
                // last, unless the tables are simple.
                if (simple || i == 0 || (tabTypeList.Count() > 1 && i == orderedIdList.Count - 1))
                {
                    if (!GetTableTitle(db, objId3, ref titleRowIndex, ref title))
                    {
                        return false;
                    }
                    if (!SetTableTitle(db, objId3, titleRowIndex, tabType.Title))
                    {
                        return false;
                    }
                }

                TableScheme schm = OnIsoTableTypeGetScheme(cfg.Table, tabType);
                if (schm == null)
                {
                    return false;
                }
                if (!WriteTableXData(db, objId3, tt, schm.TemplateName, tabType.TableSectionType))
                {
                    return false;
                }
            }
            if (!RepositionTables(db, orderedIdList, tableDirectionDown, tss))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
