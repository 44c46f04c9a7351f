/*
 * Lays out a table component as one or more drawing tables, splitting it across pages or panels
 * (counted by _ofsCount) whenever the rows exceed the allowed maximum height.
 * CreateAcadTables(table, db, …) measures each trial build, cuts the sub-table index range to the
 * rows that fit, rebuilds, and carries the remaining range to the next pass. GetAcadTableList
 * builds either one combined table (CreateAcadTable) or one table per sub-table (the overload of
 * CreateAcadTables). SetTableData fills the cells, and GenerateRowTypeListFromSubTable builds the
 * matching list of row kinds so SetRowStyles can style each row. The instance fields _startPoint,
 * _ofsCount, _upYOffset and _needHeaders carry state between these calls, so their order matters.
 */
using System.Linq;

namespace Autodesk.ProcessPower.Iso.Factory
{
    public partial class TableEntityFactory : BaseEntityFactory
    {
        /// <summary>
        /// Stops silently when the sub-table range cannot be resolved, and stops with a warning
        /// when the named table style is missing. first, totalMaxHeight and lastTT describe what
        /// was already placed on the current page.
        /// </summary>
        private void CreateAcadTables(Data.Table table, Autodesk.AutoCAD.DatabaseServices.Database db, Data.TableInfo tableInfo, System.Collections.Generic.List<Data.DrawingEntity> entities, Autodesk.AutoCAD.Geometry.Point3d ptStart, bool first, bool totalMaxHeight, int order, Data.TableType lastTT)
        {
            double totalHeight = 0;
            Data.SubTableIndices indices = new Data.SubTableIndices();
            if (!GetSubTableIndices(table, tableInfo, ref indices))
                return;
            Autodesk.AutoCAD.DatabaseServices.ObjectId tableStyleId = GetTableStyleId(db, tableInfo.StyleName);
            if (tableStyleId.IsNull)
            {
                if (_log != null)
                    _log.MessageFormat(Data.LogLevel.Warning, Properties.Resources.TableStyleIdNotFound, tableInfo.StyleName);
                return;
            }

            bool newOFS = false;
            bool resetEndOFS = true;
            // A table that follows one of the same type is separated by InternalSpacing; a table
            // of a different type uses Spacing.
            bool isSameType = lastTT == tableInfo.Type;
            double fSpacing = isSameType ? tableInfo.InternalSpacing : tableInfo.Spacing;
            Autodesk.AutoCAD.Geometry.Point3d newStartPoint;
            // Continuing on a shared page: only a later table whose start point has already moved
            // down is pushed further down by the spacing, and only when the spacing is
            // non-negative and smaller than the page's maximum height.
            if (totalMaxHeight)
            {
                newStartPoint = ptStart;
                if (!first && _startPoint != newStartPoint && fSpacing >= 0 && fSpacing < table.MaxHeight)
                    _startPoint = new Autodesk.AutoCAD.Geometry.Point3d(_startPoint.X, _startPoint.Y - fSpacing, _startPoint.Z);
            }
            else
            {
                newStartPoint = tableInfo.TableStartPoint;
                _startPoint = tableInfo.TableStartPoint;
                table.MaxHeight = tableInfo.MaxHeight;
                // Starting fresh: -1 makes the first increment give page 0, and iOfs (_ofsCount +
                // 1) then tags the first page's entities as 0 here.
                _ofsCount = -1;
            }

            do
            {
                Autodesk.AutoCAD.Geometry.Point3d lastPos = _startPoint;
                // Height already used on this page, measured down from the page start; zero means
                // the table starts at the top of the page.
                double dMaxHeight = newStartPoint.Y - _startPoint.Y;
                // The page is already fuller than the maximum, so move to a new page and retry.
                // With resetEndOFS still true, continue re-enters the loop.
                if (!TableTemplate && (dMaxHeight > table.MaxHeight))
                {
                    newOFS = true;
                    _ofsCount++;
                    _startPoint = newStartPoint;
                    continue;
                }
                // The last argument tells the builders the table starts at the top of a page, so a
                // repeated header row may be added.
                System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table> tableList = GetAcadTableList(table, db, tableStyleId, tableInfo, indices, dMaxHeight.FuzzyZero());
                if (tableList.Count == 0) return;

                TransformTables(table.NormalVector, tableList, false);
                newOFS = false;

                totalHeight = GetTablesHeight(tableList) + dMaxHeight;

                // A MaxHeight of zero, or template mode, disables splitting.
                if (!TableTemplate && !table.MaxHeight.FuzzyZero() && totalHeight > table.MaxHeight)
                {
                    totalHeight = dMaxHeight;
                    // Not even the first row fits. At the top of a page nothing could ever fit, so
                    // give up; otherwise retry on a new page.
                    if (tableList.Count > 0 && tableList[0].Rows.Count > 0 && (totalHeight + tableList[0].Rows[0].MinimumHeight) > table.MaxHeight)
                    {
                        if (dMaxHeight.FuzzyZero())
                            return;
                        newOFS = true;
                        _ofsCount++;
                        _startPoint = newStartPoint;
                        continue;
                    }
                    bool needHeaders = NeedHeadersForOFS(table, indices, tableInfo);
                    // Collapses the range to its first row, then grows it row by row through
                    // IncreaseIndices while the accumulated minimum heights stay within MaxHeight.
                    indices.Last = indices.First;
                    indices.EndRow = indices.StartRow;
                    int rowCnt = 0;
                    foreach (Autodesk.AutoCAD.DatabaseServices.Table itbl in tableList)
                    {
                        foreach (Autodesk.AutoCAD.DatabaseServices.Row row in itbl.Rows)
                        {
                            totalHeight += row.MinimumHeight;
                            // With a repeated header, the first row counted at the top of a page
                            // is that header. It does not advance the indices, and the method
                            // gives up if the header alone is too tall.
                            if (needHeaders && totalHeight.FuzzyEqual(row.MinimumHeight))
                            {
                                if (totalHeight > table.MaxHeight)
                                    return;
                                continue;
                            }

                            if (totalHeight > table.MaxHeight)
                            {
                                newOFS = true;
                                // This row overflows, so the range is stepped back and the rest
                                // goes to a new page.
                                DecreaseIndices(table, tableInfo, ref indices);
                                resetEndOFS = true;
                                break;
                            }
                            rowCnt++;
                            resetEndOFS = IncreaseIndices(table, tableInfo, ref indices);
                        }
                        if (newOFS) break;
                    }
                }
                else
                    resetEndOFS = false;

                // The trial tables were sized for the full range. They are disposed and rebuilt
                // for the trimmed range, and _startPoint is reset to its value at the start of
                // this pass before the rebuilt tables are transformed.
                if (resetEndOFS)
                {
                    foreach (Autodesk.AutoCAD.DatabaseServices.Table delTable in tableList)
                        delTable.Dispose();
                    tableList.Clear();
                    tableList = GetAcadTableList(table, db, tableStyleId, tableInfo, indices, dMaxHeight.FuzzyZero());
                    _startPoint = lastPos;
                    TransformTables(table.NormalVector, tableList, false);
                }

                // For layouts that do not grow upward, _upYOffset accumulates the stacked height.
                // The spacing is added only when something is already stacked, and the used page
                // height is passed only when order is above zero.
                if (tableInfo.Direction != Data.TableDirection.Up)
                {
                    if (!_upYOffset.FuzzyZero())
                        _upYOffset += fSpacing;
                    ReverseTableDirection(tableList, order > 0 ? dMaxHeight : 0, table.MaxHeight);
                    _upYOffset += GetTablesHeight(tableList);
                }
                int iOfs = _ofsCount + 1;
                // The configuration setting decides whether entities are emitted as model-space or
                // layout entities; each one is tagged with the page index.
                bool blnAllInModelSpaceOutput = Controller.Config.Settings.Output.AllInModelSpace;
                for (int i = 0; i < tableList.Count; i++)
                {
                    Data.DrawingEntity drEnt;
                    if (blnAllInModelSpaceOutput)
                        drEnt = new Data.ModelEntity(table, tableList[i], iOfs);
                    else
                        drEnt = new Data.LayoutEntity(table, tableList[i], iOfs);
                    entities.Add(drEnt);
                }

                if (TableTemplate)
                    break; // single table

                if (newOFS)
                {
                    _ofsCount++;
                    _startPoint = newStartPoint;
                    _upYOffset = 0;
                }

                // Moves the range past the rows just placed. Example: if the pass ended at EndRow
                // 4 of sub-table 2, which has 10 rows, the next pass starts at sub-table 2, row 5.
                // If it ended on the final row of LastSubTable, newOFS is cleared and the loop
                // ends.
                if (newOFS && resetEndOFS)
                {
                    if (indices.EndRow == (table.SubTables.ElementAt(indices.Last).NumRows - 1))
                    {
                        if (indices.Last != tableInfo.LastSubTable)
                        {
                            indices.First = indices.Last + 1;
                            indices.StartRow = 0;
                        }
                        else
                            newOFS = false;
                    }
                    else
                    {
                        indices.StartRow = indices.EndRow + 1;
                        indices.First = indices.Last;
                    }
                    // The end of the range always reopens to the last row of LastSubTable, so the
                    // next pass tries to fit everything that is left.
                    indices.Last = tableInfo.LastSubTable;
                    indices.EndRow = table.SubTables.ElementAt(indices.Last).NumRows - 1;
                }
            } while (newOFS && resetEndOFS);
        }

        /// <summary>
        /// SingleTable merges the whole range into one table, which is an empty list when
        /// CreateAcadTable returns null. Otherwise each sub-table becomes its own table.
        /// </summary>
        private System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table> GetAcadTableList(Data.Table tableComp,
            Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.ObjectId tableStyleId, Data.TableInfo tableInfo,
            Data.SubTableIndices indices, bool topofpage)
        {
            if (tableInfo.SingleTable)
            {
                System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table> tblList = new System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table>();
                Autodesk.AutoCAD.DatabaseServices.Table acadTable = CreateAcadTable(tableComp, db, tableStyleId, tableInfo, indices, topofpage);
                if (acadTable != null)
                    tblList.Add(acadTable);
                return tblList;
            }
            return CreateAcadTables(tableComp, db, tableStyleId, tableInfo, indices, topofpage);
        }

        /// <summary>
        /// Decides whether a page that starts inside the range must repeat a header row. In the
        /// Common layout this happens only when the range does not start at sub-table 0 and the
        /// first sub-table's header is visible. In other layouts it happens only when the first
        /// sub-table's header is visible and its own header row is not already inside the rows
        /// shown.
        /// </summary>
        private bool NeedHeadersForOFS(Data.Table table, Data.SubTableIndices indices, Data.TableInfo tableInfo)
        {
            if (tableInfo.LayoutOption == Data.LayoutOption.Common)
            {
                if (indices.First == 0 || !table.SubTables.First().HeaderVisible)
                    return false;
            }
            else
            {
                Data.SubTable subTable = table.SubTables.ElementAt(indices.First);
                if (!subTable.HeaderVisible)
                    return false;
                int start = indices.StartRow;
                int end = indices.First == indices.Last ? indices.EndRow : subTable.NumRows - 1;
                if (subTable.IsHeaderRowShown(start, end)) // header will shown in table
                    return false;
            }
            return true;
        }

        private System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table> CreateAcadTables(Data.Table tableComp,
            Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.ObjectId tableStyleId, Data.TableInfo tableInfo,
            Data.SubTableIndices indices, bool topofpage)
        {
            System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table> tables = new System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Table>();
            Data.SubTable subTable;
            // The loop bounds come from the clone, because indices is reset to a single
            // sub-table's range on each pass so that row-type generation sees only that sub-table.
            Data.SubTableIndices ndices = indices.Clone();
            // Only the first table built can take the repeated header; the flag is cleared at the
            // end of each pass.
            _needHeaders = (topofpage && NeedHeadersForOFS(tableComp, indices, tableInfo));
            for (int st = ndices.First; st <= ndices.Last; st++)
            {
                subTable = tableComp.SubTables.ElementAt(st);
                int start = (st == ndices.First) ? ndices.StartRow : 0;
                // Skiping the empty block
                if (subTable.HasBlankRows() && start >= subTable.BlankRowStartIndex)
                    continue;
                int end = (st == ndices.Last) ? ndices.EndRow : subTable.NumRows - 1;
                Autodesk.AutoCAD.DatabaseServices.Table acadTable = new Autodesk.AutoCAD.DatabaseServices.Table();
                acadTable.TableStyle = tableStyleId;
                acadTable.Position = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                // One extra row is reserved for the repeated header when it is needed. For
                // example, rows 3..7 with a header give 6 rows.
                int rows = end - start + 1 + ((_needHeaders) ? 1 : 0);
                acadTable.SetSize(rows, subTable.NumColumns);
                int i = 0;
                foreach (double width in subTable.ColumnWidths)
                    acadTable.Columns[i++].Width = width;
                indices.SetIndices(st, st, start, end);
                SetTableData(tableComp, acadTable, tableInfo, subTable, start, end, 0);
                System.Collections.Generic.List<Data.RowType> rowTypes = GenerateRowTypeListFromSubTables(tableComp, tableInfo, indices, tableInfo.BlankRowType);

                // Validated styles are written back into tableInfo and the sub-table before they
                // are applied, so later tables reuse the validated lists.
                System.Collections.Generic.List<Data.TableRowStyle> rowStyles = ValidateRowStyles(tableStyleId, tableInfo.RowStyles);
                tableInfo.SetRowStyles(rowStyles);
                rowStyles = ValidateRowStyles(tableStyleId, subTable.ColumnStyles);
                subTable.SetColumnStyles(rowStyles);

                SetRowStyles(acadTable, rowTypes, tableInfo.RowStyles.Concat(subTable.ColumnStyles));
                //Table Alignments
                SetTableAlignments(acadTable, subTable.ColumnAlignments);
                tables.Add(acadTable);
                _needHeaders = false;
            }
            return tables;
        }

        /// <summary>
        /// Does nothing when the alignment list's length differs from the table's column count.
        /// Enum.Parse throws ArgumentException for a name that is not a CellAlignment member.
        /// </summary>
        private void SetTableAlignments(Autodesk.AutoCAD.DatabaseServices.Table table, System.Collections.Generic.IEnumerable<string> columnAlignments)
        {
            if (table == null ||
                columnAlignments == null ||
                (table.Columns.Count != columnAlignments.Count()))
                return;

            Config.IsoConfigDefinition config = Controller.Config.Settings;
            for (int i = table.Cells.TopRow; i <= table.Cells.BottomRow; i++)
            {
                int cColumn = 0;
                for (int j = table.Cells.LeftColumn; j <= table.Cells.RightColumn; j++)
                {
                    Autodesk.AutoCAD.DatabaseServices.Cell cell = table.Cells[i, j];
                    // Cells without content are skipped, and only cells whose first content value
                    // passes IsDataColumn get an alignment and ContentColor.
                    if (cell.Contents == null || cell.Contents.Count == 0)
                        continue;
                    string val = cell.Contents[0].Value.ToString();
                    if (IsDataColumn(config, val))
                    {
                        table.Cells[i, j].Alignment = (Autodesk.AutoCAD.DatabaseServices.CellAlignment)System.Enum.Parse(typeof(Autodesk.AutoCAD.DatabaseServices.CellAlignment), columnAlignments.ElementAt(cColumn));
                        if (ContentColor != null)
                            table.Cells[i, j].ContentColor = ContentColor;
                    }
                    cColumn++;
                }
            }
        }

        private Autodesk.AutoCAD.DatabaseServices.Table CreateAcadTable(Data.Table tableComp,
            Autodesk.AutoCAD.DatabaseServices.Database db, Autodesk.AutoCAD.DatabaseServices.ObjectId tableStyleId, Data.TableInfo tableInfo,
            Data.SubTableIndices indices, bool topofpage)
        {
            // May move First or EndRow past blank rows. It returns false, and so no table, when no
            // rows remain.
            if (!ClearRedundantBlankRows(tableComp, tableInfo, ref indices))
                return null;
            Autodesk.AutoCAD.DatabaseServices.Table table = new Autodesk.AutoCAD.DatabaseServices.Table();
            table.TableStyle = tableStyleId;
            table.Position = Autodesk.AutoCAD.Geometry.Point3d.Origin;
            // A component with no sub-tables yields an empty, unsized table at the origin.
            if (tableComp.SubTables.Count() == 0)
                return table;
            int numRows = GetNumRowsOfSubTables(tableComp, tableInfo, indices);
            _needHeaders = (topofpage && NeedHeadersForOFS(tableComp, indices, tableInfo));
            if (_needHeaders)
                numRows++;
            // The column count, and further down the column widths, styles and alignments, are all
            // taken from the first sub-table in the range.
            table.SetSize(numRows, tableComp.SubTables.ElementAt(indices.First).NumColumns);
            bool needHeaders = _needHeaders;
            int row = 0;
            for (int i = indices.First; i <= indices.Last; i++)
            {
                Data.SubTable subTable = tableComp.SubTables.ElementAt(i);
                int startRow = (i == indices.First) ? indices.StartRow : 0;
                int endRow = (i == indices.Last) ? indices.EndRow : subTable.NumRows - 1;
                row = SetTableData(tableComp, table, tableInfo, subTable, startRow, endRow, row);
                // Only the first sub-table receives the repeated header while cells are filled.
                // The flag is restored afterwards because row-type generation must also add that
                // header for the first sub-table.
                _needHeaders = false;
            }
            _needHeaders = needHeaders;
            Data.SubTable subTable0 = tableComp.SubTables.ElementAt(indices.First);
            System.Collections.Generic.List<Data.RowType> rowTypes = GenerateRowTypeListFromSubTables(tableComp, tableInfo, indices, tableInfo.BlankRowType);
            System.Collections.Generic.List<Data.TableRowStyle> rowStyles = ValidateRowStyles(tableStyleId, tableInfo.RowStyles);
            tableInfo.SetRowStyles(rowStyles);
            rowStyles = ValidateRowStyles(tableStyleId, subTable0.ColumnStyles);
            subTable0.SetColumnStyles(rowStyles);

            SetRowStyles(table, rowTypes, tableInfo.RowStyles.Concat(subTable0.ColumnStyles));
            //Table Alignments
            int i1 = 0;
            foreach (double width in subTable0.ColumnWidths)
                table.Columns[i1++].Width = width;
            SetTableAlignments(table, subTable0.ColumnAlignments);

            return table;
        }

        /// <summary>
        /// Example: if the last sub-table's blank rows start at index 6 and EndRow is 9, EndRow
        /// drops to 5. The method returns false when EndRow reaches 0, or when skipping a first
        /// sub-table whose range starts among its blank rows moves First past Last.
        /// </summary>
        private bool ClearRedundantBlankRows(Data.Table table, Data.TableInfo tableInfo, ref Data.SubTableIndices indices)
        {
            Data.SubTable subTable = table.SubTables.ElementAt(indices.First);
            if (subTable.HasBlankRows() && subTable.BlankRowStartIndex <= indices.StartRow)
            {
                indices.First++;
                indices.StartRow = 0;
                if (indices.First > indices.Last)
                    return false;
            }
            subTable = table.SubTables.ElementAt(indices.Last);
            if (subTable.HasBlankRows())
            {
                while (subTable.BlankRowStartIndex <= indices.EndRow)
                {
                    indices.EndRow--;
                    if (indices.EndRow == 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the rows spanned by the range. Example: First has 8 rows and StartRow is 3,
        /// giving 5; a middle sub-table gives 6; Last with EndRow 2 gives 3; total 14.
        /// </summary>
        private int GetNumRowsOfSubTables(Data.Table table, Data.TableInfo tableInfo, Data.SubTableIndices indices)
        {
            var subTables = table.SubTables;
            int numRows = 0;
            if (indices.Last == indices.First)
                numRows = (indices.EndRow - indices.StartRow + 1);
            else
            {
                for (int i = indices.First; i <= indices.Last; i++)
                {
                    if (i == indices.First)
                        numRows += subTables.ElementAt(i).NumRows - indices.StartRow;
                    else if (i == indices.Last)
                        numRows += indices.EndRow + 1;
                    else
                        numRows += subTables.ElementAt(i).NumRows;
                }
            }
            return numRows;
        }

        private bool ShowCommonHeader(Data.TableInfo tableInfo, bool needHeaders)
        {
            return needHeaders && tableInfo.LayoutOption == Data.LayoutOption.Common;
        }

        /// <summary>
        /// Writes the sub-table's rows starting at table row row and returns the next free row, so
        /// a caller can chain several sub-tables into one table.
        /// </summary>
        private int SetTableData(Data.Table tableComp, Autodesk.AutoCAD.DatabaseServices.Table table, Data.TableInfo tableInfo,
            Data.SubTable subTbl, int subTblStartRow, int subTblEndRow, int row)
        {
            int iCol = 0;
            int firstRow = row;
            bool bCommonHeader = ShowCommonHeader(tableInfo, _needHeaders);
            bool bCommonHeaderAdded = false;
            // In the Common layout, the repeated header (column headers of the first sub-table) is
            // placed above the title row.
            if (subTbl.IsTitleRowShown(subTblStartRow, subTblEndRow))
            {
                if (bCommonHeader)
                {
                    Data.SubTable subTblRef = tableComp.SubTables.First();
                    iCol = 0;
                    foreach (string cdata in subTblRef.ColumnHeaders)
                        table.Cells[row, iCol++].TextString = cdata;
                    row++;
                    bCommonHeaderAdded = true; // the first one
                }
                table.Cells[row, 0].TextString = subTbl.Title; //spanned
                iCol = 1;
                for (; iCol < subTbl.NumColumns; iCol++)
                {
                    table.Cells[row, iCol].TextString = string.Empty;
                }
                row++;
            }
            // A header row is written when the sub-table shows one in this range, or when a
            // repeated header is needed and was not already placed above the title.
            if (subTbl.IsHeaderRowShown(subTblStartRow, subTblEndRow) || (!bCommonHeaderAdded && _needHeaders))
            {
                Data.SubTable subTblRef;
                if (_needHeaders && !bCommonHeaderAdded && bCommonHeader)
                    subTblRef = tableComp.SubTables.First();
                else
                    subTblRef = subTbl;
                iCol = 0;
                foreach (string cdata in subTblRef.ColumnHeaders)
                    table.Cells[row, iCol++].TextString = cdata;
                row++;
            }
            if (subTbl.Data != null)
            {
                int dataStartRow = 0;
                int dataEndRow = 0;
                subTbl.GetDataRowIndex(subTblStartRow, subTblEndRow, ref dataStartRow, ref dataEndRow);
                // Data is a flat, row-major list of cell values. Example: with 4 columns and
                // dataStartRow 3, reading begins at element 12.
                int dataStartCol = dataStartRow * subTbl.NumColumns;
                for (int iRow = dataStartRow; iRow <= dataEndRow; iRow++)
                {
                    for (iCol = 0; iCol < subTbl.NumColumns; iCol++)
                    {
                        string tbExpressiondata;

                        // Positions past the end of Data become empty cells.
                        if (dataStartCol >= subTbl.Data.Count())
                            tbExpressiondata = string.Empty;
                        else
                            tbExpressiondata = subTbl.Data.ElementAt(dataStartCol++);

                        table.Cells[row, iCol].TextString = tbExpressiondata;
                    }
                    row++;
                }
            }
            else
            {
                // With no data, the remaining rows are blanked up to the range length. The range
                // length is offset by the first table row of this sub-table.
                int rowCount = firstRow + subTblEndRow - subTblStartRow + 1;
                if (row != rowCount)
                {
                    for (; row < rowCount; row++)
                    {
                        for (iCol = 0; iCol < subTbl.NumColumns; iCol++)
                        {
                            table.Cells[row, iCol].TextString = string.Empty;
                        }
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Does nothing unless there is exactly one row type per table row. Styles whose
        /// ColumnIndex lies between -1 and the column count minus 1 are applied to the matching
        /// cell of each row.
        /// </summary>
        private void SetRowStyles(Autodesk.AutoCAD.DatabaseServices.Table table, System.Collections.Generic.List<Data.RowType> rowTypes, System.Collections.Generic.IEnumerable<Data.TableRowStyle> rowStyles)
        {
            if (rowTypes == null || rowTypes.Count == 0)
                return;
            if (rowTypes.Count != table.Rows.Count)
                return;
            var tblCols = table.Columns.Count;
            int i = 0;
            while (i < rowTypes.Count)
            {
                var tblStyles = from s in rowStyles where s.RowType == rowTypes[i] select s;
                foreach (var tblStyle in tblStyles)
                {
                    if (!string.IsNullOrEmpty(tblStyle.StyleName)
                        && tblStyle.ColumnIndex < tblCols
                        && tblStyle.ColumnIndex >= -1)
                        table.Cells[i, tblStyle.ColumnIndex].Style = tblStyle.StyleName;
                }
                i++;
            }
        }

        /// <summary>
        /// Only the first sub-table in a multi-sub-table range gets the repeated header; the middle
        /// ones span all their rows.
        /// </summary>
        private System.Collections.Generic.List<Data.RowType> GenerateRowTypeListFromSubTables(Data.Table table, Data.TableInfo tableInfo, Data.SubTableIndices indices, Data.RowType blankRowType)
        {
            if (indices.First == indices.Last)
                return GenerateRowTypeListFromSubTable(table, tableInfo, indices.First, indices.StartRow, indices.EndRow, blankRowType, _needHeaders);
            else
            {
                System.Collections.Generic.List<Data.RowType> rowTypes = new System.Collections.Generic.List<Data.RowType>();
                for (int i = indices.First; i <= indices.Last; i++)
                {
                    if (i == indices.First)
                        rowTypes.AddRange(GenerateRowTypeListFromSubTable(table, tableInfo, i, indices.StartRow, blankRowType, _needHeaders));
                    else if (i == indices.Last)
                        rowTypes.AddRange(GenerateRowTypeListFromSubTable(table, tableInfo, i, 0, indices.EndRow, blankRowType, false));
                    else
                        rowTypes.AddRange(GenerateRowTypeListFromSubTable(table, tableInfo, i, blankRowType, false));
                }
                return rowTypes;
            }
        }

        private System.Collections.Generic.List<Data.RowType> GenerateRowTypeListFromSubTable(Data.Table table, Data.TableInfo tableInfo, int subTableIndex, Data.RowType blankRowType, bool needHeaders)
        {
            if (subTableIndex >= table.SubTables.Count())
                throw new System.ArgumentOutOfRangeException();
            return GenerateRowTypeListFromSubTable(table, tableInfo, subTableIndex, 0, blankRowType, needHeaders);
        }

        private System.Collections.Generic.List<Data.RowType> GenerateRowTypeListFromSubTable(Data.Table table, Data.TableInfo tableInfo, int subTableIndex, int startRow, Data.RowType blankRowType, bool needHeaders)
        {
            if (table.SubTables.ElementAt(subTableIndex) == null)
                throw new System.ArgumentNullException();
            return GenerateRowTypeListFromSubTable(table, tableInfo, subTableIndex, startRow, table.SubTables.ElementAt(subTableIndex).NumRows - 1, blankRowType, needHeaders);
        }

        /// <summary>
        /// Builds the row kinds in the same order SetTableData writes rows, so the counts line up
        /// with the table for SetRowStyles. Throws when the index or either row bound is out of
        /// range.
        /// </summary>
        private System.Collections.Generic.List<Data.RowType> GenerateRowTypeListFromSubTable(Data.Table table, Data.TableInfo tableInfo, int subTableIndex, int startRow, int endRow, Data.RowType blankRowType, bool needHeaders)
        {
            if (subTableIndex >= table.SubTables.Count())
                throw new System.ArgumentOutOfRangeException();
            if (table.SubTables.ElementAt(subTableIndex) == null)
                throw new System.ArgumentNullException();

            Data.SubTable subTable = table.SubTables.ElementAt(subTableIndex);
            if (startRow < 0 || startRow >= subTable.NumRows || endRow < 0 || endRow >= subTable.NumRows)
                throw new System.ArgumentOutOfRangeException();

            bool bCommonHeader = ShowCommonHeader(tableInfo, needHeaders);
            bool bCommonHeaderAdded = false;
            // mimic what is set in SetTableData
            System.Collections.Generic.List<Data.RowType> rowTypes = new System.Collections.Generic.List<Data.RowType>();
            if (subTable.IsTitleRowShown(startRow, endRow))
            {
                if (bCommonHeader)
                {
                    rowTypes.Add(Data.RowType.Headers);
                    bCommonHeaderAdded = true;
                }
                // Only the table's FirstSubTable gets a Title row; other sub-tables get a Sequence
                // row in its place.
                rowTypes.Add((subTableIndex == tableInfo.FirstSubTable) ? Data.RowType.Title : Data.RowType.Sequence);
            }
            if (subTable.IsHeaderRowShown(startRow, endRow) || (!bCommonHeaderAdded && needHeaders))
            {
                rowTypes.Add(Data.RowType.Headers);
            }

            if (subTable.Data != null)
            {
                int dataStartRow = 0;
                int dataEndRow = 0;
                subTable.GetDataRowIndex(startRow, endRow, ref dataStartRow, ref dataEndRow);
                // Counts the complete data rows by integer division. Example: 12 values in 4
                // columns give 3, so iRow 0..2 are typed Item and later rows get blankRowType.
                int rows = (subTable.NumColumns == 0) ? 0 : subTable.Data.Count() / subTable.NumColumns;
                for (int iRow = dataStartRow; iRow <= dataEndRow; iRow++)
                {
                    rowTypes.Add((iRow < rows) ? Data.RowType.Item : blankRowType);
                }
            }
            else
            {
                // Without data, blankRowType is added until the list reaches the length of the row
                // range, just as SetTableData blanks cells up to that length.
                int rowCount = rowTypes.Count;
                for (int i = rowCount; i < endRow - startRow + 1; i++)
                    rowTypes.Add(blankRowType);
            }
            return rowTypes;
        }
    }
}
