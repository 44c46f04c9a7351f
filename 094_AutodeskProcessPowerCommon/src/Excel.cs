/*
 * Drives a Microsoft Excel instance through late-bound COM automation, with every call going
 * through reflection in SetProperty, GetProperty and InvokeMethod, which swallow failures.
 * InitExcel must run first: it switches the thread culture to en-US, starts Excel and reads its
 * major version, which OpenWorkbook and SaveasCsv use to size their argument arrays. OpenWorkbook
 * replaces the Workbooks collection held in m_workbooks with the opened workbook, which
 * GetSheetNames, GetWorkSheet and ExitExcel then use. ExitExcel closes without saving, quits,
 * releases the COM objects and restores the saved culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.Common
{
    public class Excel
    {
        /// <summary>
        /// Thread and culture are captured by InitExcel so ExitExcel can restore the culture;
        /// ExitExcel dereferences m_thread, so InitExcel must have run before it.
        /// </summary>
        protected internal System.Threading.Thread m_thread = null;
        protected internal CultureInfo m_culture = null;
        protected internal object m_excelapp = null;
        /// <summary>
        /// Holds the Workbooks collection after InitExcel, then the single opened Workbook after
        /// OpenWorkbook; null if either step fails.
        /// </summary>
        protected internal object m_workbooks = null;
        protected internal object m_worksheet = null;
        /// <summary>
        /// Boxed int major version, e.g. "12.0" becomes 12; the switch statements unbox it with
        /// (int).
        /// </summary>
        protected internal object m_version = null;
        protected internal string m_fileName = null;
        protected internal string m_sheetName = null;
        static private int MAXSHEETNAMELENGTH = 31;
        static private char[] INVALIDSYMBOLS = new char[] {'\\', '/', '?', '*', '[', ']'};

        public Excel(string fileName, string sheetName)
        {
            m_fileName = fileName;
            m_sheetName = sheetName;
        }

        public Excel(string fileName)
        {
            m_fileName = fileName;
        }

        public void InitExcel()
        {
            m_thread = Thread.CurrentThread;
            m_culture = m_thread.CurrentCulture;
            // The culture is switched before any Excel call, so the Version string below is parsed
            // under en-US and "12.0" reads with '.' as the decimal separator.
            m_thread.CurrentCulture = new CultureInfo("en-US");

            System.GC.Collect();

            Type oType;
            oType = Type.GetTypeFromProgID("Excel.Application");
            // With no registered Excel, or a failed creation, m_excelapp stays null and the method
            // returns without error; the reflection helpers then return null for later calls.
            if (oType == null) { return; }
            try { m_excelapp = Activator.CreateInstance(oType); }
            catch { }
            if (m_excelapp == null) { return; }
            m_workbooks = GetProperty(m_excelapp, "Workbooks");
            // Alerts are turned off so overwrite and close prompts do not block automation.
            SetProperty(m_excelapp, "DisplayAlerts", false);

            m_version = (int)(float.Parse((string)GetProperty(m_excelapp, "Version")));
        }

        public void OpenWorkbook()
        {
            try
            {
                object[] args;
                // Version 9 takes 13 positional Open arguments and every other version 15; unused
                // slots hold Missing so Excel applies its defaults.
                switch ((int)m_version)
                {
                    case 9:
                        args = new object[13];
                        break;
                    case 10:
                    case 11:
                    case 12:
                        args = new object[15];
                        break;
                    default:
                        args = new object[15];
                        break;
                }
                args[0] = m_fileName;
                for (int i = 1; i < args.Length; i++)
                {
                    args[i] = System.Reflection.Missing.Value;
                }
                // The third positional argument of Workbooks.Open is ReadOnly; false opens the
                // file writable.
                args[2] = false;
                // The result overwrites the collection reference, so from here m_workbooks is a
                // Workbook; a failed Open leaves it null because InvokeMethod returns null.
                m_workbooks = InvokeMethod(m_workbooks, "Open", args);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public System.Collections.Specialized.StringCollection GetSheetNames()
        {
            object oWorksheets = null;
            // Excel is kept hidden and out of user control while the sheets are read.
            SetProperty(m_excelapp, "Visible", false);
            SetProperty(m_excelapp, "UserControl", false);
            oWorksheets = GetProperty(m_workbooks, "Worksheets");
            int iWorksheetsCount = (int)GetProperty(oWorksheets, "Count");
            System.Collections.Specialized.StringCollection sheetNames = new System.Collections.Specialized.StringCollection();
            // COM collections are 1-based, so Item runs from 1 to Count inclusive.
            for (int i = 1; i <= iWorksheetsCount; i++)
            {
                object oCurrWorksheet = GetProperty(oWorksheets, "Item", i);
                string currSheetName = (string) GetProperty(oCurrWorksheet, "Name");
                sheetNames.Add(currSheetName);
            }
            return sheetNames;
        }
        
        /// <summary>
        /// Stores the first sheet whose name matches the normalized sheetName case-insensitively in
        /// m_worksheet and returns true; with no match m_worksheet stays null and the result is
        /// false. Example: "Lines" matches a sheet named "LINES".
        /// </summary>
        protected bool GetWorkSheet(string sheetName)
        {
            m_worksheet = null;
            object oWorksheets = null;
            Hashtable sheetTable = new Hashtable();

            // A null or empty name skips normalization, which reads sname.Length.
            if (!string.IsNullOrEmpty(sheetName))
            {
                sheetName = NormalizeSheetName(sheetName);
            }

            SetProperty(m_excelapp, "Visible", false);
            SetProperty(m_excelapp, "UserControl", false);
            oWorksheets = GetProperty(m_workbooks, "Worksheets");
            int iWorksheetsCount = (int)GetProperty(oWorksheets, "Count");
            System.Collections.Specialized.StringCollection sheetNames = new System.Collections.Specialized.StringCollection();
            for (int i = 1; i <= iWorksheetsCount; i++)
            {
                object oCurrWorksheet = GetProperty(oWorksheets, "Item", i);
                string currSheetName = (string) GetProperty(oCurrWorksheet, "Name");
                if (string.Compare(currSheetName, sheetName, true) == 0)
                {
                    m_worksheet = oCurrWorksheet;
                    return true;
                }
            }
            return false;
        }

        protected void SaveasCsv(string tempFile)
        {
            // The old file is removed first so SaveAs writes to a fresh path.
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }
            SetProperty(m_excelapp, "StatusBar", "Ready");
            object[] args = null;
            // Argument count by version: 10 for versions 10 to 12, 9 for version 9 and anything
            // else.
            switch ((int)m_version)
            {
                case 9:
                    args = new object[9];
                    break;
                case 10:
                case 11:
                case 12:
                    args = new object[10];
                    break;
                default:
                    args = new object[9];
                    break;
            }
            SetProperty(m_excelapp, "UserControl", false);
            // args[0] is the target path and args[1] the SaveAs file format; m_worksheet must
            // already be set by GetWorkSheet.
            args[0] = tempFile;
            args[1] = 42;
            for (int i = 2; i < args.Length; i++)
            {
                args[i] = System.Reflection.Missing.Value;
            }
            InvokeMethod(m_worksheet, "SaveAs", args);
            SetProperty(m_excelapp, "Visible", false);
        }

        public void ExitExcel()
        {
            if (m_workbooks != null)
            {
                try
                {
                    // Close(false) closes the workbook without saving changes.
                    InvokeMethod(m_workbooks, "Close", false);
                }
                catch
                {
                    InvokeMethod(m_workbooks, "Close", null);
                }
            } 

            if (m_excelapp != null)
            {
                InvokeMethod(m_excelapp, "Quit", null);
            }

            // Release happens only after Quit; ReleaseCOM clears just its own parameter, so the
            // fields are nulled here explicitly.
            if (m_workbooks != null)
            {
                ReleaseCOM(m_workbooks);
                m_workbooks = null;
            }

            if (m_excelapp != null)
            {
                ReleaseCOM(m_excelapp);
                m_excelapp = null;
            }
            GC.Collect();
            m_thread.CurrentCulture = m_culture;
        }


        /// <summary>
        /// Sets a named property by late binding; any failure, including a missing member or a null
        /// obj, is silently ignored.
        /// </summary>
        protected void SetProperty(object obj, string sProperty, params object[] args)
        {
            try
            {
                obj.GetType().InvokeMember(sProperty, BindingFlags.SetProperty, null, obj, args);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a named property, passing args as index arguments such as Item, i; returns null on
        /// any failure, so a caller's (int) or (bool) cast of the result throws when the read
        /// fails.
        /// </summary>
        protected object GetProperty(object obj, string sProperty, params object[] args)
        {
            try
            {
                return obj.GetType().InvokeMember(sProperty, BindingFlags.GetProperty, null, obj, args);
            }
            catch { }
            return null;
        }

        protected object InvokeMethod(object obj, string sProperty, params object[] args)
        {
            try
            {
                return obj.GetType().InvokeMember(sProperty, BindingFlags.InvokeMethod, null, obj, args);
            }
            catch { }
            return null;
        }

        /// <summary>
        ///  Generates Excel standart cell name by column and row numbers
        /// </summary>
        /// <param name="col">Column number</param>
        /// <param name="row">Row number</param>
        /// <returns>Excel standart cell name</returns>
        protected string ExcelCellName(int col, int row)
        {
            // Column and row are zero-based: (0,0) gives "A1" and (2,4) gives "C5".
            return ColHeaderName(col) + (row + 1);
        }

        /// <summary>
        /// Maps a zero-based column to letters: 0 gives "A" and 25 "Z"; from 26 on two letters are
        /// used, e.g. 27 gives 27/26-1 = 0 "A" plus 27%26 = 1 "B", so "AB".
        /// </summary>
        protected string ColHeaderName(int colNumber)
        {
            string retVal = String.Empty;
            if (colNumber < 26)
            {
                retVal = ((char)(colNumber + 'A')).ToString();
            }
            else
            {
                retVal = ((char)((colNumber / 26 - 1) + 'A')).ToString()
                + ((char)(colNumber % 26 + 'A')).ToString();

            }
            return retVal;
        }

        protected void ReleaseCOM(object o)
        {
            try
            {
                if (o != null)
                {
                    Marshal.ReleaseComObject(o);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                o = null;
            }
        }

        /// <summary>
        /// Truncates to 31 characters first, then removes each character that
        /// Path.GetInvalidFileNameChars reports, one at a time, so the result can end up shorter
        /// than 31; "a/b" becomes "ab".
        /// </summary>
        public static string NormalizeSheetName(string sname)
        {
            if (sname.Length > MAXSHEETNAMELENGTH)
            {
                sname = sname.Substring(0, MAXSHEETNAMELENGTH);
            }
            int indx = -1;
            while ((indx = sname.IndexOfAny(Path.GetInvalidFileNameChars())) >= 0)
            {
                sname = sname.Remove(indx, 1);
            }
            return sname;
        }

    }
}
