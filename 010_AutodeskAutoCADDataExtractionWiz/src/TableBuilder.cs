/*
 * Estimates column widths for a table from the text it will show, with one overload each for a
 * Table entity, a TableContent and a TableInfo built from a DataTable. Each overload measures
 * every cell's text with Utils.GetTextExtents, adds five times the style's horizontal cell margin,
 * and keeps the largest result per column. A row whose first cell is merged across columns, or the
 * title in the TableInfo case, is measured afterwards. When it is wider than the sum of the
 * columns, the shortfall is shared equally among all columns. The first two overloads return null
 * when the table style id is null or invalid, or when the table has no database; the TableInfo
 * overload checks only the style id.
 */
using System;
using System.Collections;
using System.Data;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;

using DataTable = System.Data.DataTable;
using DataColumn = System.Data.DataColumn;


namespace Autodesk.AutoCAD.DataExtractionWizard
{
    #region Table Builder
    public class TableBuilder
    {
        public TableBuilder()
        {
        }

        //--------- static calculations ----------------

        public static double[] ComputeColumnWidths(Table table)
        {
            // A usable table style is required because the text styles and margins come from it;
            // without one, no widths are computed.
            if (table.TableStyle.IsNull || !table.TableStyle.IsValid)
            {
                return null;
            }

            Database database = table.Database;
            if (null == database)
            {
                return null;
            }

            bool hasTitleRow  = false;
            bool hasHeaderRow = false;
            using (ReadOnlyTransaction readTrans = new ReadOnlyTransaction(database))
            using (TableStyle tableStyle = (TableStyle)(DBObject) readTrans.GetObject(table.TableStyle))
            {
                hasTitleRow = !tableStyle.IsTitleSuppressed;
                hasHeaderRow = !tableStyle.IsHeaderSuppressed;
             
                // The widths array has one slot per column, each starting at 0.0, so a column only
                // grows as cells are measured.
                int rows = table.Rows.Count;
                int cols = table.Columns.Count;

                double [] widths = new double[cols];

                // STEP 1 - make a list of the single row 
                //          merged cell rows for later

                ArrayList mergedRows = new ArrayList(rows);
                for (int row = 0; row < rows; row++)
                {
                    // A row counts as merged when the merge range of its first cell spans more
                    // than one column. Such rows are kept out of the per-column maximum, because
                    // their text belongs to several columns, and are handled in step 3.
                    CellRange range = table.Cells[row, 0].GetMergeRange();
                    if (null != range && range.LeftColumn != range.RightColumn)
                    {
                        mergedRows.Add(row);
                    }
                    else
                    {
                        // STEP 2 - determine max width of each column

                        for (int col = 0; col < cols; col++)
                        {
                            string currentCellText = table.Cells[row, col].Contents[0].TextString;
                            if (currentCellText.Length == 0)
                            {
                                // Empty cells are measured as one character so that a column never
                                // shrinks to just its padding.
                                currentCellText = "X";
                            }
                            string currentCellStyle = ((CellRange)table.Cells[row, col]).Style;
                            // A cell without a style of its own falls back to the first cell style
                            // listed in the table style, so TextStyle always gets a name to look
                            // up.
                            if (currentCellStyle == null || currentCellStyle.Length == 0)
                            {
                                currentCellStyle = (string)tableStyle.CellStyles[0];
                            }
                            ObjectId textStyleId = tableStyle.TextStyle(currentCellStyle);
                            Point2d extents = Utils.GetTextExtents(textStyleId, currentCellText, ((CellRange)table.Cells[row, col]).TextHeight.Value);
                            // Padding is five horizontal margins. For example, a text extent of
                            // 1.2 with a margin of 0.06 gives a width of 1.2 + 0.3 = 1.5.
                            double width = extents.X + tableStyle.HorizontalCellMargin * 5;
                            if (widths[col] < width) widths[col] = width;
                        }
                    }
                }

                // STEP 3 - if the single row merged 
                //          cell is wider, then widen columns

                foreach (int row in mergedRows)
                {
                    // Only the first cell of a merged row is read, since that cell holds the
                    // merged content.
                    string currentCellText = table.Cells[row, 0].Contents[0].TextString;
                    if (currentCellText.Length == 0)
                    {
                        currentCellText = "X";
                    }
                    string currentCellStyle = ((CellRange)table.Cells[row, 0]).Style;
                    if (currentCellStyle == null || currentCellStyle.Length == 0)
                    {
                        currentCellStyle = (string)tableStyle.CellStyles[0];
                    }
                    ObjectId textStyleId = tableStyle.TextStyle(currentCellStyle);
                    Point2d extents = Utils.GetTextExtents(textStyleId, currentCellText, ((CellRange)table.Cells[row, 0]).TextHeight.Value);
                    double mergedWidth = extents.X + tableStyle.HorizontalCellMargin * 5;

                    // The sum is taken again for each merged row, so widening done for an earlier
                    // merged row counts toward the next one.
                    double currentWidth = 0.0;
                    foreach (double width in widths)
                    {
                        currentWidth += width;
                    }

                    if (mergedWidth > currentWidth)
                    {
                        // The extra width is split evenly. For example, widths {2, 3} and a merged
                        // width of 7 give (7 − 5) / 2 = 1 each, which yields {3, 4}.
                        double extra = (mergedWidth - currentWidth) / widths.Length;
                        for (int i = 0; i < widths.Length; i++)
                        {
                            widths[i] += extra;
                        }
                    }
                }

                return widths;
            }
        }

        /// <summary>
        /// Same three-step estimate as the Table overload, but it reads values, styles and text
        /// heights through the TableContent cell accessors. Merging is detected with IsMerged on
        /// the first cell.
        /// </summary>
        public static double[] ComputeColumnWidths(TableContent table)
        {
            if (table.TableStyleId.IsNull || !table.TableStyleId.IsValid)
            {
                return null;
            }

            Database database = table.Database;
            if (null == database)
            {
                return null;
            }

            bool hasTitleRow  = false;
            bool hasHeaderRow = false;
            using (ReadOnlyTransaction readTrans = new ReadOnlyTransaction(database))
            using (TableStyle tableStyle = (TableStyle)(DBObject) readTrans.GetObject(table.TableStyleId))
            {
                hasTitleRow = !tableStyle.IsTitleSuppressed;
                hasHeaderRow = !tableStyle.IsHeaderSuppressed;
                
                int rows = (int)table.NumberOfRows;
                int cols = (int)table.NumberOfColumns;

                double [] widths = new double[cols];

                // STEP 1 - make a list of the single row 
                //          merged cell rows for later
                ArrayList mergedRows = new ArrayList(rows);
                for (int row = 0; row < rows; row++)
                {
                    bool isMerged = false;

                    // If IsMerged throws InvalidOperationException, the row is treated as not
                    // merged and its cells are measured individually.
                    try
                    {
                        isMerged = table.IsMerged(row, 0);
                    }
                    catch (InvalidOperationException)
                    {
                    }

                    if (isMerged)
                    {
                        mergedRows.Add(row);
                        // The continue makes the else branch redundant; merged rows skip step 2
                        // either way.
                        continue;
                    }
                    else
                    {
                        // STEP 2 - determine max width of each column

                        for (int col = 0; col < cols; col++)
                        {
                            // The cell value is turned into text with ToString, so numbers and
                            // other values are measured by their default string form.
                            string currentCellText = table.GetValue(row, col).ToString();
                            if (currentCellText.Length == 0)
                            {
                                currentCellText = "X";
                            }
                            string currentCellStyle = table.GetCellStyle(row, col);
                            if (currentCellStyle == null || currentCellStyle.Length == 0)
                            {
                                currentCellStyle = (string)tableStyle.CellStyles[0];
                            }
                            ObjectId textStyleId = tableStyle.TextStyle(currentCellStyle);
                            // Each cell's own text height is used, so a larger font in one cell
                            // widens its whole column.
                            Point2d extents = Utils.GetTextExtents(textStyleId, currentCellText, table.GetTextHeight(row, col));
                            double width = extents.X + tableStyle.HorizontalCellMargin * 5;
                            if (widths[col] < width) widths[col] = width;
                        }
                    }
                }

                // STEP 3 - if the single row merged 
                //          cell is wider, then widen columns

                foreach (int row in mergedRows)
                {
                    string currentCellText = table.GetValue(row, 0).ToString();
                    if (currentCellText.Length == 0)
                    {
                        currentCellText = "X";
                    }
                    string currentCellStyle = table.GetCellStyle(row, 0);
                    if (currentCellStyle == null || currentCellStyle.Length == 0)
                    {
                        currentCellStyle = (string)tableStyle.CellStyles[0];
                    }
                    ObjectId textStyleId = tableStyle.TextStyle(currentCellStyle);
                    Point2d extents = Utils.GetTextExtents(textStyleId, currentCellText, table.GetTextHeight(row, 0));
                    double mergedWidth = extents.X + tableStyle.HorizontalCellMargin * 5;

                    double currentWidth = 0.0;
                    foreach (double width in widths)
                    {
                        currentWidth += width;
                    }

                    if (mergedWidth > currentWidth)
                    {
                        double extra = (mergedWidth - currentWidth) / widths.Length;
                        for (int i = 0; i < widths.Length; i++)
                        {
                            widths[i] += extra;
                        }
                    }
                }
                return widths;
            }
        }

       

        /// <summary>
        /// Works from the plain DataTable in a TableInfo rather than from table cells, using the
        /// title, header and data text styles and heights and the padding that TableInfo derived
        /// from its table style.
        /// </summary>
        public static double[] ComputeColumnWidths(TableInfo info)
        {
            if (info.TableStyle.IsNull || !info.TableStyle.IsValid)
            {
                return null;
            }

            var rows = info.DataTable.Rows;
            var cols = info.DataTable.Columns;

            int nRows = rows.Count;
            int nCols = cols.Count;
            double[] aColWidths = new double[nCols];

            // Determine max width of each column in the table:
            if (info.HasHeaderRow)
            {
                // Header widths come from the DataTable column names measured in the header text
                // style.
                for (int iCol = 0; iCol < nCols; iCol++)
                {
                    string strCellContents = info.DataTable.Columns[iCol].ColumnName;
                    // An empty column name is skipped rather than measured as one character, so
                    // the data rows alone set that column's width.
                    if (0 != strCellContents.Length)
                    {
                        Point2d point2d = Utils.GetTextExtents(info.HeaderTextStyle, strCellContents, info.HeaderTextHeight);
                        if (aColWidths[iCol] < point2d.X + info.HorizontalPadding)
                        {
                            aColWidths[iCol] = point2d.X + info.HorizontalPadding;
                        }
                    }
                }
            }

            
                foreach (System.Data.DataRow row in rows)
                {
                    var cells = row.ItemArray;
                    // ItemArray holds one value per DataTable column, so iCol stays within the
                    // widths array.
                    for (int iCol = 0; iCol < cells.Length; iCol++) {

                        string strCellContents = cells.GetValue(iCol).ToString();
                        if (0 == strCellContents.Length)
                        {
                            strCellContents = "X";  // width estimation when the cell is empty
                        }

                        Point2d point2d = Utils.GetTextExtents(info.DataTextStyle, strCellContents, info.DataTextHeight);
                        if (aColWidths[iCol] < point2d.X + info.HorizontalPadding)
                        {
                            aColWidths[iCol] = point2d.X + info.HorizontalPadding;
                        }
                     }
                }
            
            // The title is handled like a merged row: it only widens the columns when the title
            // row is on and the title text is not empty.
            if (info.HasTitleRow && info.Title != null && info.Title.Length > 0)
            {
                Point2d point2d = Utils.GetTextExtents(info.TitleTextStyle, info.Title, info.TitleTextHeight);
                double dTitleWidth = point2d.X + info.HorizontalPadding;

                double dWidth = 0.0;
                foreach (double col in aColWidths)
                {
                    dWidth += col;
                }

                if (dTitleWidth > dWidth)
                {
                    // For example, a title needing 9.0 over three columns that sum to 6.0 adds 1.0
                    // to each column.
                    double dColExtra = (dTitleWidth - dWidth) / aColWidths.Length;
                    for (int i = 0; i < aColWidths.Length; i++)
                    {
                        aColWidths[i] += dColExtra;
                    }
                }
            }
            return aColWidths;
        }
    }
    #endregion
}
