using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Prints visible columns in display order, one page per DrawDataGrid call. For each band of
    /// rows, pages run across the columns first and then move to the next band.
    /// </summary>
    public class DataGridViewPrinter
    {
        private PrintDocument m_PrintDocument;                  // The PrintDocument to be used for printing
        private DataGridView m_DataGridView;                    // The DataGridView Control which will be printed
        /// <summary>
        /// Padding in points added to the font height to get the row height.
        /// </summary>
        private const int kVerticalCell = 10;
        public int m_iPageNumber;                               // Holds the Current Page Number
        private int m_iPageLoop;                                // Holds the Page loop count for repeat printing
        public ArrayList m_Lines;                               //List of lines in page separation
        private ArrayList m_GridLines;                          //List of lines on grid
        //FB #8933 IMPORT - IRR060 - Printed copy of Import line has hidden columns
        private ArrayList m_visibleColumns;                     // visible columns for printing   
        private ArrayList printRows;                            // Rows need to be printed


        private int m_iCompletedRows;							//Indicate number of rows have been printed
        private int m_iCompletedColumns;						//Indicate number of columns have been printed

        private int m_iTotalRows;								//Total number of rows in print job
        private int m_iTotalColumns;							//Total number of columns in print job

        private int m_iRowHeight;								//height of each row in pixel					
      
        private int m_iPageRows;								//Maximum number of rows to be printed per page
        private int m_iPageColumns;								//Maximum number of columns to be printed per page
        private bool m_bDrawSelCells;                           // Determines whether to draw unselected cells                      

        private int m_iPageWidth;								//Holds Page Width
        private int m_iPageHeight;								//Holds Page Height

        private int m_iTopMargin;								//Holds Page Top Margin
        private int m_iBottomMargin;							//Holds Page Bottom Margin
        private int m_iLeftMargin;								//Holds Page Left Margin
        private int m_iRightMargin;								//Holds Page Right Margin
        private int unVisibleColNum;

        public DataGridViewPrinter(DataGridView grid, PrintDocument printDocument)
        {
            m_DataGridView = grid;
            m_PrintDocument = printDocument;

            //PrintDocument properties
            m_iPageWidth = m_PrintDocument.DefaultPageSettings.PaperSize.Width;
            m_iPageHeight = m_PrintDocument.DefaultPageSettings.PaperSize.Height;

            //Margins
            m_iTopMargin = m_PrintDocument.DefaultPageSettings.Margins.Top;
            m_iBottomMargin = m_PrintDocument.DefaultPageSettings.Margins.Bottom;
            m_iLeftMargin = m_PrintDocument.DefaultPageSettings.Margins.Left;
            m_iRightMargin = m_PrintDocument.DefaultPageSettings.Margins.Right;

            //Counts
            m_iPageNumber = 1;
            m_iPageLoop = 1;

            m_Lines = new ArrayList();
            m_GridLines = new ArrayList();
            printRows = new ArrayList();

            if (m_DataGridView == null)
                return;

            // in case we are getting unsorted collection, would wnat to get Visible columns in display order
            m_visibleColumns = GetVisibleColumnsInDisplayOrder();

            //FB #222 - PRINTING OF IMPORTS
            // get number of hidden/invisible columns in Datagridview 
            unVisibleColNum = m_DataGridView.Columns.Count - m_visibleColumns.Count;

        }

        private ArrayList GetVisibleColumnsInDisplayOrder()
        {
            if (m_DataGridView == null)
                return new ArrayList();
            ArrayList disCol = new ArrayList();
            if (m_DataGridView.Columns.Count == 0)
                return disCol;
            DataGridViewColumn tmpCol = m_DataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible,
                DataGridViewElementStates.None);
            while (tmpCol != null)
            {
                disCol.Add(tmpCol);
                tmpCol = m_DataGridView.Columns.GetNextColumn(tmpCol,
                DataGridViewElementStates.Visible, DataGridViewElementStates.None);
            }
            return disCol;
        }
        public bool DrawHeader(Graphics g)
        {
            bool result = false;
            try
            {
                SolidBrush bForeground = new SolidBrush(m_DataGridView.ForeColor);
                Color headerBack = Color.Gray;
                SolidBrush bBackgound = new SolidBrush(headerBack);
                Pen pGridPen = new Pen(m_DataGridView.GridColor, 1);
                StringFormat sFormat = new StringFormat();
                sFormat.Trimming = StringTrimming.EllipsisCharacter;
                sFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;

                m_iPageColumns = 0;
                m_GridLines.Clear();

                float fLeft = m_iLeftMargin;

                m_GridLines.Add(fLeft);

                // Print columns
                RectangleF current = new RectangleF(0, 0, 0, 0);

                while (m_iCompletedColumns < m_visibleColumns.Count)
                {
                    DataGridViewColumn c = (DataGridViewColumn)m_visibleColumns[m_iCompletedColumns];
                    string text = c.Name;
                    current = new RectangleF(fLeft, m_iTopMargin, c.Width, m_iRowHeight);
                    // A column is placed if it is the first on the page or fits wholly inside the
                    // right margin. Otherwise it starts the next page and the header reports more to print.
                    if (m_iPageColumns == 0 || fLeft + c.Width <= m_iPageWidth - m_iRightMargin)
                    {
                        g.FillRectangle(bBackgound, current);
                        g.DrawString(text, m_DataGridView.Font, bForeground, current, sFormat);
                        fLeft += c.Width;
                        m_GridLines.Add(fLeft);
                        m_iPageColumns++;
                    }
                    else
                    {
                        result = true;
                        break;
                    }
                    m_iCompletedColumns++;
                }
                g.DrawLine(pGridPen, m_iLeftMargin, current.Bottom, fLeft, current.Bottom);
            }
            catch (Exception) { }
            return result;
        }
        public bool DrawRows(Graphics g)
        {
            try
            {
                bool result = false;
                float top = m_iTopMargin;
                SolidBrush bForeground = new SolidBrush(m_DataGridView.ForeColor);
                SolidBrush bBackground = new SolidBrush(m_DataGridView.BackColor);
                Pen pGridPen = new Pen(m_DataGridView.GridColor, 1);
                StringFormat sFormat = new StringFormat();
                sFormat.Trimming = StringTrimming.EllipsisCharacter;
                sFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;
                m_Lines.Clear();
                while (m_iCompletedRows < printRows.Count)
                {
                    DataGridViewRow row = (DataGridViewRow)printRows[m_iCompletedRows];
                    if (!row.IsNewRow)
                    {
                        float left = m_iLeftMargin;
                        int lastShownRow = 0;
                        // These are the columns DrawHeader placed on this page, the last
                        // m_iPageColumns it consumed.
                        for (int i = m_iCompletedColumns - m_iPageColumns; i < m_iCompletedColumns; i++)
                        {
                            DataGridViewColumn col = (DataGridViewColumn)m_visibleColumns[i];
                            // Cells are looked up by column name because positions in
                            // m_visibleColumns do not match cell indexes.
                            DataGridViewCell cell = row.Cells[col.Name];
                            string text = string.Empty;
                            if (cell.Value != null)
                                text = cell.Value.ToString();
                            // This is the row's slot within the current band. With 49 rows per
                            // page, band 2 and row 60 give slot 11.
                            int CurrentRowInPage = m_iCompletedRows - m_iPageRows * (m_iPageLoop - 1);
                            lastShownRow = CurrentRowInPage;
                            // The +1 leaves the first row slot for the header.
                            RectangleF recCell = new RectangleF(left, m_iTopMargin + (CurrentRowInPage + 1) * m_iRowHeight,
                                col.Width, m_iRowHeight);
                            g.FillRectangle(bBackground, recCell);
                            //FB #6190
                            if ((m_bDrawSelCells == false) || (m_bDrawSelCells && cell.Selected))
                                g.DrawString(text, m_DataGridView.Font, bForeground, recCell, sFormat);
                            top = recCell.Bottom;
                            left += col.Width;
                        }
                        m_Lines.Add(top);
                        // Band n covers row indexes from m_iPageRows*(n-1) to m_iPageRows*n-1.
                        if (m_iCompletedRows >= (m_iPageRows * m_iPageLoop) - 1)
                        {
                            result = true;
                            m_iCompletedRows++;
                            break;
                        }
                    }
                    m_iCompletedRows++;
                }
                // When all columns are done, the next band starts. Otherwise this band is rewound
                // so the next page prints the same rows with the remaining columns.
                if (m_iCompletedColumns >= m_visibleColumns.Count)
                {
                    m_iCompletedColumns = 0;
                    m_iPageLoop++;
                }
                else
                {
                    m_iCompletedRows = m_iPageRows * (m_iPageLoop - 1);
                }
                // The last grid line is the right edge of the last column printed.
                DrawHorizontalLines(g, m_Lines, (float)m_GridLines[m_GridLines.Count - 1]);
                DrawVerticalGridLines(g, pGridPen, top);
                return result;
            }
            catch (Exception) { }
            return false;
        }
        private void DrawHorizontalLines(Graphics g, ArrayList lines, float right)
        {
            try
            {
                Pen pGridPen = new Pen(m_DataGridView.GridColor, 1);
                for (int i = 0; i < lines.Count; i++)
                {
                    g.DrawLine(pGridPen, m_iLeftMargin, (float)(lines[i]), right, (float)(lines[i]));
                }
            }
            catch (Exception) { }
        }
        private void DrawVerticalGridLines(Graphics g, Pen TheLinePen, float bottom)
        {
            try
            {
                foreach (float f in m_GridLines)
                {
                    g.DrawLine(TheLinePen, f, m_iTopMargin, f, bottom);
                }
            }
            catch (Exception) { }
        }

        public void DrawPageNumber(Graphics g)
        {
            SolidBrush bForeground = new SolidBrush(m_DataGridView.ForeColor);
            float left = m_iPageWidth / 2f;
            // The page number starts at mid-width and sits halfway into the bottom margin. With a
            // height of 1100 and a bottom margin of 100, y is 1050.
            float top = m_iPageHeight - m_iBottomMargin / 2f;
            g.DrawString(m_iPageNumber.ToString(), m_DataGridView.Font, bForeground, left, top);
        }

        public bool DrawDataGrid(Graphics g)
        {
            // PaperSize gives portrait sizes, so width and height are swapped for landscape. This
            // class never advances m_iPageNumber; the PrintPage handler must, or this swap and the
            // reset below repeat on every page.
            if (m_iPageNumber == 1 && m_PrintDocument.DefaultPageSettings.Landscape)
            {
                int temp = m_iPageWidth;
                m_iPageWidth = m_iPageHeight;
                m_iPageHeight = temp;
            }
            // Called in the OnPrintPage Event of the Printing Control
            // First call DrawHeader to Print the Header
            // Then call DrawRows to print the rows
            try
            {
                if (m_iPageNumber == 1)
                {
                    PopulatePrinterSettings();
                }
                bool firstret = DrawHeader(g);
                bool result = DrawRows(g);
                DrawPageNumber(g);
                // True means more pages: either rows remain in the band or columns remain beyond
                // this page.
                if (result)
                { return result; }
                else return firstret;
                
            }
            catch (Exception) { return false; }
        }

        public void PopulatePrinterSettings()
        {
            try
            {
                m_iCompletedRows = 0;
                m_iCompletedColumns = 0;

                //since this height (in point) is not changed for any other data, adding constant here
                m_iRowHeight = (int)m_DataGridView.Font.SizeInPoints + kVerticalCell;

                // The -1 reserves a slot for the header. A height of 1100 with margins of 100
                // gives 900/18 - 1 = 49 rows.
                m_iPageRows = ((m_iPageHeight - m_iTopMargin - m_iBottomMargin) / m_iRowHeight) - 1;
                m_iPageColumns = 0;

                if (m_PrintDocument.PrinterSettings.PrintRange == PrintRange.Selection)
                {
                    // Whole selected rows win. Otherwise every row holding a selected cell is
                    // printed, and only the selected cells show text.
                    if (m_DataGridView.SelectedRows.Count > 0)
                        printRows.AddRange(m_DataGridView.SelectedRows);
                    else if (m_DataGridView.SelectedCells.Count > 0)
                    {
                        m_bDrawSelCells = true;
                        foreach (DataGridViewCell selected in m_DataGridView.SelectedCells)
                        {
                            // Several selected cells can share a row, so each row is added once.
                            if (!printRows.Contains(m_DataGridView.Rows[selected.RowIndex]))
                                printRows.Add(m_DataGridView.Rows[selected.RowIndex]);
                        }
                    }
                    //For Sorting feature to work in printing, we need to re-arrange the
                    //rows in printrows array using our custom comparer
                    if (printRows.Count > 1)
                    {
                        // sort using our comparer
                        PnPDataGridRowComparer rowCompare = new PnPDataGridRowComparer();
                        // Selection collections are not guaranteed to be in row order, so they are
                        // sorted by row index.
                        printRows.Sort(rowCompare);
                    }
                }
                else
                {
                    // All rows are printed, including the new-row placeholder, which DrawRows
                    // skips.
                    printRows.AddRange(m_DataGridView.Rows);
                }
                m_iTotalRows = printRows.Count;
                m_iTotalColumns = m_visibleColumns.Count;
            }
            catch (Exception) { }
        }
    }
}
