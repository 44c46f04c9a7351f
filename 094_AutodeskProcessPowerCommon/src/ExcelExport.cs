/*
 * Builds a new workbook out of CSV files, one protected sheet per file, and saves it under
 * m_fileName. PrepareForExport adds a workbook trimmed to one placeholder sheet; AddWorkSheet
 * opens a CSV through OpenText, copies its sheet in after a given sheet, locks the header and
 * flagged columns and protects it; CompleteExport deletes the placeholder and saves with a format
 * chosen from the extension and Excel version. PrepareForExport calls Add on m_workbooks, so it
 * needs the Workbooks collection left by InitExcel, not the workbook OpenWorkbook puts there.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Autodesk.ProcessPower.Common
{
    public class ExcelExport : Excel
    {
        /// <summary>
        /// Version threshold for picking an explicit file format; also the fallback when Excel's
        /// Version string does not parse.
        /// </summary>
        private double EXCEL_VERSION = 12.0;

        public ExcelExport(string filename, string sheetname) : base(filename, sheetname) 
        {
        }

        public ExcelExport(string filename) : base(filename) 
        {           
        }

        public void PrepareForExport(out object wbkdst, out object wsafter)
        {
            wbkdst = null;
            wsafter = null;
            try
            {
                // Add on the Workbooks collection creates a workbook with Excel's default number
                // of sheets.
                wbkdst = InvokeMethod(m_workbooks, "Add");
                object wss = GetProperty(wbkdst, "Worksheets");
                // remove worksheets from the new workbook, leave only 1
                while ((int)GetProperty(wss, "Count") != 1)
                {
                    object ws = GetProperty(wss, "Item", 1);
                    InvokeMethod(ws, "Delete");
                }
                // The one remaining sheet is returned as the placeholder that export sheets are
                // copied after and that CompleteExport later deletes.
                wsafter = GetProperty(wss, "Item", 1);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void CompleteExport(object wbkdst, object ws)
        {
            try
            {
                // The placeholder is deleted only now, after the copied sheets exist, because a
                // workbook cannot be left without a sheet.
                InvokeMethod(ws, "Delete");

                FileInfo fi = new FileInfo(m_fileName);
                object objversion = GetProperty(this.m_excelapp, "Version");
                double version;

                // Version arrives as a string such as "12.0" and is parsed in the current culture,
                // which InitExcel sets to en-US; when it cannot be parsed, 12.0 is assumed.
                if (! double.TryParse((string)objversion, out version)) 
                {
                    version = EXCEL_VERSION;
                }

                object fileformat = System.Reflection.Missing.Value;
                // Example: version 14.0 with "out.XLS" gives 56 and with "out.xlsx" gives 51; any
                // other extension, or a version below 12, passes Missing so SaveAs uses its
                // default.
                if (version >= EXCEL_VERSION && (string.Compare(fi.Extension, ".xls", true) == 0))
                {
                    fileformat = 56;
                }
                else if (version >= EXCEL_VERSION && (string.Compare(fi.Extension, ".xlsx", true) == 0))
                {
                     fileformat = 51;
                }
                
                // Positional SaveAs arguments: path, format, then Missing in every slot except the
                // seventh, the access mode.
                object[] args = new object[] { m_fileName,
                    fileformat/*Office 2007/2010 or higher use: 56 (Excel8) */, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               (1)/*XlSaveAsAccessMode.xlExclusive*/, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value, 
                                               System.Reflection.Missing.Value
                                               };
                InvokeMethod(wbkdst, "SaveAs", args);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// ReadOnlyCols is matched by position: the nth entry's Value decides zero-based column n,
        /// so its enumeration order must follow the CSV column order. wsname is handed to Excel
        /// without NormalizeSheetName.
        /// </summary>
        public void AddWorkSheet(object wbks, string tempFname, string wsname, object wbkdst, object wsbefore, Dictionary<string,bool> ReadOnlyCols)
        {
            object wbktmp = null;
            object wss = null;
            object wstmp = null;



            try
            {
                // open csv file as a new workbook
                PnPImportSource importSource = new PnPCsvImportSource(tempFname, string.Empty, true);
                importSource.Prepare(null);
                // The import source is used only to count the columns and is disposed before Excel
                // opens the file.
                int colcount = importSource.getPropertyNames().Count;
                importSource.Dispose();
                
                object[] csvcolinfo = new object[colcount];
                for (int i = 0; i < csvcolinfo.Length; i++)
                {
                    // Example: three columns give {1,2}, {2,2}, {3,2}, one pair per column.
                    csvcolinfo[i] = new object[] { i + 1, 2 };
                }

                // paired column id and it's appropriate data format
                // 2 - xlTextFormat

                object[] args = new object[] {tempFname,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              1/*first row*/,
                                              1/*comma delimited*/,
                                              System.Reflection.Missing.Value,
                                              true/*tabDelimiter*/,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              csvcolinfo/*column format param*/,	
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value
                                             };
                // OpenText's return value is not used; the opened workbook is taken as the last
                // item of wbks, so wbks must be the Workbooks collection the file opens into.
                object ww = InvokeMethod(wbks, "OpenText", args);
                int wcount = (int)GetProperty(wbks, "Count");
                wbktmp = GetProperty(wbks, "Item", wcount);
                wss = GetProperty(wbktmp, "Worksheets");
                wstmp = GetProperty(wss, "Item", 1);
                // Copy with Before missing and After set to wsbefore puts the copy directly after
                // wsbefore, which is why Next reaches it.
                InvokeMethod(wstmp, "Copy", new object[] {System.Reflection.Missing.Value, wsbefore});
                object ws = GetProperty(wsbefore, "Next");
                SetProperty(ws, "Name", wsname);

                object range = null;
                object items = null;
                range = GetProperty(ws, "UsedRange");
                items = GetProperty(range, "Rows");
                // The UsedRange row count includes the header row.
                int rowcount = (int)GetProperty(items, "Count");
                items = GetProperty(range, "Columns");
                int colnum = (int)GetProperty(items, "Count");

                // unlock all cells
                range = GetProperty(ws, "Cells");
                InvokeMethod(range, "ClearNotes");
                // Locked only takes effect once Protect runs below, so after this unlock only the
                // header and flagged columns end up protected.
                SetProperty(range, "Locked", false);

                // lock the header row
                range = GetProperty(ws, "Range", ExcelCellName(0, 0), ExcelCellName(colnum - 1, 0));
                // The header spans A1 to the last used column, e.g. four columns give A1:D1.
                SetProperty(range, "Locked", true);

                // lock read-only columns
                int col = 0;
                foreach (KeyValuePair<string, bool> pair in ReadOnlyCols)
                {
                    if (pair.Value)
                    {
                        // Only data rows are locked: with rowcount 5 and col 2 the range is C2:C5.
                        range = GetProperty(ws, "Range", ExcelCellName(col, 1), ExcelCellName(col, rowcount - 1));
                        SetProperty(range, "Locked", true);
                    }
                    col++;
                }

                // Positional arguments follow Worksheet.Protect's parameter order with no password
                // and DrawingObjects false; the true slots allow formatting cells and columns and
                // inserting and deleting columns.
                InvokeMethod(ws, "Protect", System.Reflection.Missing.Value, false, System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, true, true,
                    System.Reflection.Missing.Value, true, System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value, true, System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                {
                    object[] Temp4 = new object[] { false, System.Reflection.Missing.Value, System.Reflection.Missing.Value };
                    // Closing without saving, then nulling wbktmp, keeps the finally block from
                    // closing the CSV workbook a second time.
                    InvokeMethod(wbktmp, "Close", Temp4);
                    wbktmp = null;
                    {
                        object Temp5 = GetProperty(ws, "Range", ExcelCellName(0, 0));
                        InvokeMethod(Temp5, "Select");
                        Temp5 = null;

                    }
                }
            }
            finally
            {
                // try to close csv workbook anyway
                if (wbktmp != null)
                {
                    // wbktmp is still set here only when an exception skipped the close in the try
                    // block.
                    object[] Temp2 = new object[] { false, System.Reflection.Missing.Value, System.Reflection.Missing.Value };
                    InvokeMethod(wbktmp, "Close", Temp2);
                    wbktmp = null;

                }
            }
        }
    }
}
