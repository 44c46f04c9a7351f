/*
 * Edits an existing workbook: Prepare starts Excel and opens the file, Contains finds a sheet and
 * stores it in m_worksheet, DeleteRow removes a row on that sheet and saves, and Close shuts Excel
 * down. ProtectSheet and DeleteRow act on whichever sheet was last found.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace Autodesk.ProcessPower.Common
{
   public class ExcelHelper : Excel
    {
        public ExcelHelper(string FileName) : base(FileName) {}
        public ExcelHelper(string FileName, string SheetName) : base(FileName, SheetName) { }

        public void Prepare()
        {
            InitExcel();
            OpenWorkbook();
        }

        /// <summary>
        /// As a side effect m_worksheet becomes the matching sheet, or null when none matches.
        /// </summary>
        public bool Contains (string SheetName)
        {
            return GetWorkSheet(SheetName);
        }

        /// <summary>
        /// Unprotect is called without a password, like the Protect calls here and in AddWorkSheet;
        /// the Protect branch runs only when bProtected is true, so every bProtected slot passes
        /// true.
        /// </summary>
        public void ProtectSheet(bool bProtected)
        {
            if (!bProtected)
            {
                InvokeMethod(m_worksheet, "Unprotect");
                return;
            }
            InvokeMethod(m_worksheet, "Protect", System.Reflection.Missing.Value, false, System.Reflection.Missing.Value,
                System.Reflection.Missing.Value, System.Reflection.Missing.Value, bProtected, bProtected,
                System.Reflection.Missing.Value, bProtected, System.Reflection.Missing.Value,
                System.Reflection.Missing.Value, bProtected, System.Reflection.Missing.Value, 
                System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        }

        /// <summary>
        /// rowId is zero-based: rowId 3 with 4 used columns deletes A4:D4. Returns false, changing
        /// nothing, when the sheet is not found; otherwise the sheet is unprotected, the row
        /// unlocked and deleted, then protected again and the workbook saved.
        /// </summary>
        public bool DeleteRow(string SheetName, int rowId)
        {
            if (!this.Contains(SheetName))
            {
                return false;
            }
            string workSheetName = (string)GetProperty(m_worksheet, "Name");
            object oRange = GetProperty(m_worksheet, "UsedRange");
            object oColumns = GetProperty(oRange, "Columns");
            int colNums = (int)GetProperty(oColumns, "Count");

            string startCell = ExcelCellName(0, rowId);
            string endCell = ExcelCellName(colNums - 1, rowId);

            oRange = GetProperty(m_worksheet, "Range", startCell, endCell);
            // Unprotect the sheet
            ProtectSheet(false);

            bool locked = (bool)GetProperty(oRange, "Locked");
            if (locked)
            {
                SetProperty(oRange, "Locked", false);
            }
            InvokeMethod(oRange, "Delete");
            // Protect the sheet
            ProtectSheet(true);
            // m_workbooks is the workbook OpenWorkbook opened, so Save writes back to the original
            // file.
            InvokeMethod(m_workbooks, "Save");
            return true;
        }

        public void Close()
        {
            // Close workbooks and excel app
            ExitExcel();
        }
    }
}
