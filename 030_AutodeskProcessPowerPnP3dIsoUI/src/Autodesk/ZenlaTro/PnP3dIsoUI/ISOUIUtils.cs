/*
 * Static helpers for the isometric drawing UI inside AutoCAD Plant 3D. They read line designation
 * table data from Excel workbooks through ClosedXML and keep one opened worksheet and the
 * per-line-tag results in static fields that only ClearLDTCache resets. They also query the active
 * drawing's model space for block references, attribute definitions or any entity, and find, close
 * or create drawings from an Iso.dwt template through the COM application object. The remaining
 * methods turn vertex points into polylines and regions and map model points to screen pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using AcadApp = Autodesk.AutoCAD.Interop.AcadApplication;
using ClosedXML.Excel;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.Iso.Print;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class ISOUIUtils
    {
        /// <summary>
        /// Worksheet opened by the first GetLineTableData call that finds none cached. Later calls
        /// reuse it even when they pass a different file or sheet name, until ClearLDTCache
        /// disposes its workbook and sets it back to null.
        /// </summary>
        private static IXLWorksheet LDTSheet;
        /// <summary>
        /// Cache of GetLineTableData results keyed by the line tag exactly as the caller passed it,
        /// using the default case-sensitive comparer. Within the sheet the tag is matched trimmed
        /// and without case, so "L-1" and "l-1" become two entries that hold the same row.
        /// GetLineTableData reads this field without a null check, so it must hold a dictionary
        /// before that method is called.
        /// </summary>
        private static Dictionary<string, LDTData> LineNumberToLDTDataDic;

        public const string ISODRAWAREAKEYNAME = "ISO_AREA";
        public const string ISOTABLEAREAKEYNAME = "ISO_TABLEAREA";
        public const string ISOTABLEKEYNAME = "ISO_TABLE";
        public const string ISONORTHARROWBLOCKNAME = "NorthArrow";
        public const string ISONORTHARROWPARAMETERNAME = "NorthArrowDirection";
        public const string ISONORTHARROWAREANAME = "NorthArrow";
        public const string IsoTitleblockLayerName = "Title Block";

        //ATR settings
        private static PnPIsoATRSettingsManager m_atrSettingsMgr;
        private static Dictionary<string, string> m_atrsMappingForATR;

        #region Iso attribute editor dialog related
        public const string ISOATRPREFIX = "Attribute";
        public const string ISOATRDEFKEY = "IsoAtrDef";
        #endregion

        public const string TableTemplateRegAppName = "TABLETEMPLATE";
        public static bool IsHatchEraseOverruleEnabled;
        public static bool IsBlockReferenceEraseOverruleEnabled;

        public static readonly Regex InvalidFileNameRegex;


        /// <summary>
        /// Win32 call that converts a point from a window's client coordinates to screen
        /// coordinates, changing pt in place. PointToScreen uses it after the editor's own
        /// conversion.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ClientToScreen")]
        public static extern bool ClientToScreen(IntPtr hWnd, ref Point pt);


        /// <summary>
        /// Returns null without touching ExcelUtils when the file does not exist.
        /// </summary>
        public static System.Data.DataTable getLDTDataTable(string excelFile, string sheetName)
        {
            System.Data.DataTable table = null;
            if (File.Exists(excelFile))
            {
                table = ExcelUtils.GetDataTable(excelFile, sheetName, "LDT");
            } 
            return table;
        }
        public static System.Data.DataTable getLDTDataTable(XLWorkbook wb, string sheetName)
        {
            return ExcelUtils.GetDataTable(wb, sheetName, "LDT");
        }

        /// <summary>
        /// Returns the header names for a 1-based sheet header row number. It returns null for a
        /// null table, a number below 1 or a table without columns, and an empty list when the data
        /// row is missing. The arithmetic treats sheet row 1 as the table's column names, so row 1
        /// yields the column names themselves and any later row N is read from data row N-2.
        /// </summary>
        public static List<string> GetLineTableColumns(System.Data.DataTable table,int headerRowNumber)
        {
            if(table == null)
            {
                return null;
            }
            if(headerRowNumber < 1)
            {
                return null;
            }
            if(!(table.Columns!=null && table.Columns.Count > 0))
            {
                return null;
            }
            var columns = new List<string>();
            var headRowIndex = headerRowNumber - 1;
            if (headRowIndex == 0 )
            {
                foreach (System.Data.DataColumn col in table.Columns)
                {
                    columns.Add(col.ColumnName);
                }
            }
            else
            {
                // Example: headerRowNumber 3 gives index 1, the second data row, because sheet row
                // 1 became the column names and sheet row 2 is data row 0.
                headRowIndex = headerRowNumber - 1-1;
                if(!(table.Rows!=null && table.Rows.Count > headRowIndex))
                {
                    return columns;
                }
                var dataRow = table.Rows[headRowIndex];
                if (table.Columns != null && table.Columns.Count > 0)
                {
                    foreach (System.Data.DataColumn col in table.Columns)
                    {
                        var val = dataRow[col].ToString();
                        // Empty cells and values equal to any existing column name are skipped.
                        // Repeated values within the row itself are not filtered, so a name can
                        // appear twice.
                        if (!string.IsNullOrEmpty(val) && !table.Columns.Contains(val))
                        {
                            columns.Add(val);
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Rejects a header number below 1 before reading the sheet, so no table is built for a
        /// request that would return null anyway.
        /// </summary>
        public static List<string> GetLineTableColumns(XLWorkbook wb, string sheetName, int headerRowNumber)
        {
            if(headerRowNumber < 1)
            {
                return null;
            }
            var table = getLDTDataTable(wb, sheetName);
            return GetLineTableColumns(table,headerRowNumber);
        }

        /// <summary>
        /// headerRowIndex is passed on unchanged and is read as the 1-based header row number, not
        /// a 0-based index.
        /// </summary>
        public static List<string> GetLineTableColumns(string filePath,string sheetName,int headerRowIndex)
        {
            XLWorkbook wb = ExcelUtils.GetWorkbook(filePath, false);
            if (wb == null)
            {
                return null;
            }
            return GetLineTableColumns(wb, sheetName, headerRowIndex);
        }

        /// <summary>
        /// Resets both LDT caches so that the next GetLineTableData call reopens the workbook from
        /// the file it is given. Disposing the workbook releases the objects ClosedXML holds for
        /// it, and setting LDTSheet to null makes the next lookup open a fresh sheet.
        /// </summary>
        public static void ClearLDTCache()
        {
            if (LineNumberToLDTDataDic != null && LineNumberToLDTDataDic.Count > 0)
            {
                LineNumberToLDTDataDic.Clear();
            }
            if (LDTSheet != null)
            {
                if (LDTSheet.Workbook != null)
                {
                    LDTSheet.Workbook.Dispose();
                    GC.Collect();
                }
                LDTSheet = null;
            }
        }
        
        /// <summary>
        /// Returns the header names and one row's values for a line tag, or null when any argument
        /// is empty or no row can be found. A cached tag returns at once without reading the sheet.
        /// Otherwise the method reads the header row, maps each header to its column, finds the tag
        /// column by name, looks for the tag in that column and then collects one value per header.
        /// Null results are not cached, so a missing tag is searched again on every call.
        /// </summary>
        public static LDTData GetLineTableData(string excelFile, string worksheet, string headRow, string lineTagColumnName, string lineTag)
        {
            if (string.IsNullOrEmpty(excelFile) || string.IsNullOrEmpty(worksheet) || string.IsNullOrEmpty(lineTagColumnName) || string.IsNullOrEmpty(lineTag))
            {
                return null;
            }
            if (LineNumberToLDTDataDic.ContainsKey(lineTag))
            {
                return LineNumberToLDTDataDic[lineTag];
            }
            // The workbook is opened only when no sheet is cached, so excelFile and worksheet are
            // ignored on later calls until ClearLDTCache runs.
            if (LDTSheet==null)
            {
                var excel = ExcelUtils.GetWorkbook(excelFile, false);
                if (excel != null)
                {
                    LDTSheet = excel.Worksheet(worksheet);
                }
            }
            if (LDTSheet == null)
            {
                return null;
            }
            var allRows = LDTSheet.RowsUsed();
            if (allRows == null || allRows.Count() <= 0)
            {
                return null;
            }
            int headrowNumber = 0;
            // headRow must be the text of a positive integer. Values such as "0", "-2" or "A"
            // return null.
            if (!int.TryParse(headRow, out headrowNumber) || headrowNumber < 1)
            {
                return null;
            }
            // headRow is the sheet row number, so blank rows above the header do not shift it.
            // A number past the last used row gives a row with no used cells.
            var headerRow = LDTSheet.Row(headrowNumber);

            if (headerRow == null)
            {
                return null;
            }
            var data = new LDTData();
            IXLColumn tagColumn = null;
            var usedCells = headerRow.CellsUsed();
            if(usedCells == null)
            {
                return null;
            }
            // Every non-empty header is added to AtrNames, repeats included. The name-to-column
            // map and the tag column keep only the first occurrence, and the tag column name is
            // compared without case.
            usedCells.ToList()?.ForEach(c =>
            {
                var col = c.WorksheetColumn();
                if (col == null)
                {
                    return;
                }
                string colHeader = null;
                try
                {
                    // A cell whose text cannot be read is treated as an empty header and skipped.
                    colHeader = c.GetString();
                }
                catch { }
                if (string.IsNullOrEmpty(colHeader))
                {
                    return;
                }
                var colNum = col.ColumnNumber();
                data.AtrNames.Add(colHeader);
                if (!data.ColumnNameToNumberDic.ContainsKey(colHeader))
                {
                    data.ColumnNameToNumberDic.Add(colHeader, colNum);
                }
                if (tagColumn == null && string.Compare(colHeader, lineTagColumnName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tagColumn = col;
                }
            });
            if (tagColumn == null)
            {
                return null;
            }
            //Search the line tag
            var cells = tagColumn.CellsUsed();
            // The search covers every used cell of the tag column, including the header and any
            // rows above it. It keeps the first cell whose trimmed text equals the trimmed tag,
            // ignoring case.
            var ldtRow=cells?.Where(c => string.Compare(c.GetString()?.Trim(), lineTag?.Trim(), StringComparison.OrdinalIgnoreCase)==0)?.FirstOrDefault()?.WorksheetRow();
            if (ldtRow == null)
            {
                return null;
            }
            // One value is added for each name in AtrNames, so Values stays parallel to AtrNames.
            // Repeated header names all map to their first column and so repeat that column's
            // value.
            data.AtrNames.ForEach(n =>
            {
                //It will be empty string if the attribute name is not found from the specific row.
                string val = string.Empty;
                try
                {
                    int colNum = data.ColumnNameToNumberDic[n];
                    val = ldtRow.Cell(colNum).GetString();
                    // Only one leading and one trailing newline are removed. For example,
                    // "\nA\n\n" becomes "A\n".
                    if (val.StartsWith("\n", StringComparison.Ordinal))
                    {
                        val = val.Substring(1);
                    }
                    if (val.EndsWith("\n", StringComparison.Ordinal))
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                }
                catch { }
                // A lookup or read failure still adds an empty string here, which keeps the two
                // lists aligned.
                data.Values.Add(val);
            });
            if (!LineNumberToLDTDataDic.ContainsKey(lineTag))
            {
                LineNumberToLDTDataDic.Add(lineTag, data);
            }
            return data;
        }

        /// <summary>
        /// Opens the object read-only and reports whether it is a block reference, returning that
        /// reference's block name in btrName. btrName stays empty and the result is false for a
        /// null id, a missing document or database, any other object type, or an exception, which
        /// aborts the transaction.
        /// </summary>
        public static bool IsObjectBlockReference(Document curDoc, ObjectId id, out string btrName)
        {
            btrName = string.Empty;
            if (id == ObjectId.Null)
            {
                return false;
            }
            if (curDoc == null)
            {
                return false;
            }
            Database dwg = curDoc.Database;
            if (null == dwg) return false;
            bool retValue = false;
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (br != null)
                    {
                        btrName = br.Name;
                        retValue = true;
                    }
                    tr.Commit();
                }
                catch { tr.Abort(); }
            }
            return retValue;
        }

        /// <summary>
        /// Returns true only when the block table has a definition with this name and model space
        /// directly holds a reference to that definition. References inside other blocks or on
        /// paper space layouts are not found. The scan stops at the first match, and any exception
        /// aborts the transaction and returns false.
        /// </summary>
        public static bool DoesDwgContainsBR(Document curDoc, string btrName)
        {
            if (null == curDoc) return false;
            Database dwg = curDoc.Database;
            if (null == dwg) return false;
            bool retValue = false;
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator enmrtr = null;
                try
                {
                    BlockTable blockTable = tr.GetObject(dwg.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                    if (blockTable != null && blockTable.Has(btrName))
                    {
                        ObjectId id = blockTable[btrName];
                        BlockTableRecord btr = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                        if (btr != null)
                        {
                            enmrtr = btr.GetEnumerator();
                            while (enmrtr.MoveNext())
                            {
                                Entity ent = tr.GetObject(enmrtr.Current, OpenMode.ForRead) as Entity;
                                if (ent == null)
                                {
                                    continue;
                                }
                                if ((ent as BlockReference) is BlockReference br)
                                {
                                    if (br != null && br.BlockTableRecord == id)
                                    {
                                        retValue = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
                catch { tr.Abort(); }
                finally
                {
                    if (null != enmrtr) enmrtr.Dispose();
                }
            }
            return retValue;
        }
        //Get all attribute Tags in the dwg
        public static List<ATRData> GetAtrDatasFrombtr()
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == curDoc) return null;
            Database dwg = curDoc.Database;
            if (null == dwg) return null;
            var datas = new List<ATRData>();
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator enmrtr = null;
                try
                {
                    BlockTable blockTable = tr.GetObject(dwg.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                    if (blockTable != null)
                    {
                        BlockTableRecord btr = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                        if (btr != null)
                        {
                            enmrtr = btr.GetEnumerator();
                            while (enmrtr.MoveNext())
                            {
                                Entity ent = tr.GetObject(enmrtr.Current, OpenMode.ForRead) as Entity;
                                if (ent == null)
                                {
                                    continue;
                                }
                                if ((ent as AttributeDefinition) is AttributeDefinition ad)
                                {
                                    string foundProp = string.Empty;
                                    var atr = new ATRData();
                                    if (HasPropertyRecorded(ad, tr, out foundProp))
                                    {
                                        if (foundProp.Contains("."))
                                        {
                                            atr.Property = foundProp;
                                            atr.DisplayName = ad.Tag;
                                            atr.Attribute = string.Empty;
                                        }
                                        else
                                        {
                                            atr.Attribute = foundProp;
                                            atr.DisplayName =ad.Tag;
                                            atr.Property = string.Empty;
                                        }
                                        
                                    }
                                    else
                                    {
                                        atr.DisplayName=ad.Tag;
                                        atr.Property = string.Empty;
                                        atr.Attribute = string.Empty;
                                    }
                                    //The same displayname should only be added once.
                                    if (!DoesAtrExist(atr.DisplayName,datas))
                                    {
                                        datas.Add(atr);
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
                catch { tr.Abort(); }
                finally
                {
                    if (null != enmrtr) enmrtr.Dispose();
                }
            }
            return datas;
        }

        /// <summary>
        /// Linear, case-insensitive scan on DisplayName. It returns false for a null or empty list.
        /// </summary>
        private static bool DoesAtrExist(string tag,List<ATRData> datas)
        {
            if(datas==null || datas.Count <= 0)
            {
                return false;
            }
            foreach(var data in datas)
            {
                if (string.Compare(data.DisplayName, tag,StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether model space of the active drawing holds at least one entity, stopping at
        /// the first one. It returns false for an empty model space, a missing document or table,
        /// or an exception. The early returns leave the using block, which ends the transaction
        /// without a commit.
        /// </summary>
        public static bool DwgHasEntity()
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == curDoc) return false;
            Database dwg = curDoc.Database;
            if (null == dwg) return false;
            bool hasEntity = false;
            using (Transaction tr = dwg.TransactionManager.StartTransaction())
            {
                BlockTableRecordEnumerator enmrtr = null;
                try
                {
                    BlockTable blockTable = tr.GetObject(dwg.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                    if (blockTable == null)
                    {
                        return false;
                    }
                    BlockTableRecord btr = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    if (btr == null)
                    {
                        return false;
                    }
                    enmrtr = btr.GetEnumerator();
                    while (enmrtr.MoveNext())
                    {
                        if (tr.GetObject(enmrtr.Current, OpenMode.ForRead) is Entity ent)
                        {
                            hasEntity = true;
                            break;
                        }
                    }
                    tr.Commit();
                }
                catch { tr.Abort(); }
                finally
                {
                    if (null != enmrtr) enmrtr.Dispose();
                }
            }
            return hasEntity;
        }

        #region Below is about Iso print

        private static bool m_bFoundNorthArrowInDwt;


        #endregion
        /// <summary>
        /// update some special fields
        /// </summary>
        public static bool IsUpdatingTables;

        //Add dwg object to the current selection set
        public static void AddObjectToSelectionSet(ObjectId id, Document doc)
        {
            // Adds the id to the editor's current pickfirst selection. When no implied selection
            // exists, the status is not OK and the new selection holds only this id.
            if (id == ObjectId.Null || doc == null) return;
            Editor ed = doc.Editor;
            PromptSelectionResult PSR = ed.SelectImplied();
            ObjectId[] pIds = null;
            if (PSR.Status == PromptStatus.OK)
            {
                if (PSR.Value != null)
                    pIds = PSR.Value.GetObjectIds();

                if (pIds != null)
                {
                    int lenth = pIds.Length;
                    // The array grows by one and the id goes in the new last slot. For example,
                    // two selected ids give a three-element array with the new id at index 2.
                    Array.Resize(ref pIds, lenth + 1);
                    pIds.SetValue(id, lenth);
                }
                else
                    pIds = new ObjectId[] { id };
            }
            else
                pIds = new ObjectId[] { id };
            ed.SetImpliedSelection(pIds);
        }

        /// <summary>
        /// Opens a new document from the template through the COM application object and saves it
        /// in AutoCAD 2010 DWG format under strFileName. The new document stays open. The method
        /// returns false with retry false when the COM object is unavailable, and any exception
        /// returns false with retry set to true.
        /// </summary>
        public static bool CreateTempDrawing(string dwtPath, string strFileName, out bool retry)
        {
            bool bRet = false;
            retry = false;
            try
            {
                AcadApp acadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApp;
                if (acadApp != null)
                {
                    Autodesk.AutoCAD.Interop.AcadDocument acadDoc = (Autodesk.AutoCAD.Interop.AcadDocument)acadApp.Documents.Add(dwtPath);
                    if (acadDoc != null)
                    {
                        acadDoc.SaveAs(strFileName, AcSaveAsType.ac2010_dwg);
                        bRet = true;
                    }
                }
            }
            catch
            {
                retry = true;
            }
            return bRet;
        }

        public static string CurrentIsoRunType;
        //This field is used to keep the opened iso dwgs which are modified by this command.
        public static List<Document> AffectedDocs;

        /// <summary>
        /// This is used to control whether to display a message dialog to notify user that the iso job is completed.
        /// This property is mainly used for following cases:
        /// 1. When only create iso job is requested
        /// 2. When Create Iso and Print Work orders, Create Iso and EFI Print, Create Iso, Print and Archive Work Orders 
        ///     are requested
        /// </summary>
        public static bool IsLastIsoRunType;        

        public static bool IsIsoCreationOnCloudEnabled;      

        public static bool IsQuickIso;

        /// <summary>
        /// Close the document by filename
        /// </summary>
        /// <param name="docName">File name</param>
        public static void CloseDoc(string docName)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (curDoc == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(docName)||string.Compare(curDoc.Name, docName,StringComparison.OrdinalIgnoreCase)!=0)
            {
                return;
            }
            Editor pEd = curDoc.Editor;
            ObjectId[] pIds = null;
            pEd.SetImpliedSelection(pIds);
            Document pDoc = curDoc;

            pDoc.CloseAndDiscard();
        }
        #region Below is area related
        
        #region Below is about table
        /// <summary>
        /// Check the dwg whether exists. If not, create a Iso dwg from Iso dwt
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CreateIsoDwg(string fileName)
        {
            if (File.Exists(fileName))
            {
                return true;
            }
            int index = fileName.LastIndexOf("\\", StringComparison.Ordinal);
            string dwt_path = fileName.Remove(index) + "\\Iso.dwt";
            if (!File.Exists(dwt_path))
            {
                return false;
            }
            bool retry = false;
            return CreateTempDrawing(dwt_path, fileName, out retry);
        }

        private static Controller m_currentController;

        #endregion
        #endregion

        #region General helper methods
        /// <summary>
        /// Converts a model point to screen pixel coordinates. The editor maps it into the document
        /// window's client area for the viewport number read from CVPORT, and ClientToScreen then
        /// shifts it to the screen. With no active document the result is (0,0).
        /// </summary>
        public static Point PointToScreen(Point3d pt)
        {
            Point p;
            p = new Point();
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == curDoc) return p;
            Editor ed = curDoc.Editor;

            // GetSystemVariable returns the value boxed as a short, so it is unboxed to short
            // before widening to int.
            int cvPort = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CVPORT");
            p = ed.PointToScreen(pt, cvPort);
            ClientToScreen(curDoc.Window.Handle, ref p);
            return p;
        }
        /// <summary>
        /// Returns the first open document whose full name matches dwgName without case, or null if
        /// none matches.
        /// </summary>
        public static Document FindIsoTBDocument(string dwgName)
        {
            if (string.IsNullOrEmpty(dwgName)) return null;
            DocumentCollection docColl = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (docColl == null || docColl.Count <= 0) return null;
            foreach (Document document in docColl)
            {
                if (string.Compare(document.Name, dwgName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return document;
                }
            }
            return null;
        }
        /// <summary>
        /// Same case-insensitive match as FindIsoTBDocument, but it reports the result through the
        /// return value and docReturned. Any exception while enumerating documents is swallowed and
        /// yields false with docReturned null.
        /// </summary>
        public static bool IsDocOpen(string strFileName, out Document docReturned)
        {
            // Initialize the return Document value.
            docReturned = null;
            if (string.IsNullOrEmpty(strFileName))
                return false;

            try
            {
                // Get all the open documents in a enumerator.
                foreach (Document docCurrent in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                {
                    if (string.Compare(docCurrent.Name, strFileName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        docReturned = docCurrent;

                        // Found the document so return true.
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Behaves like CloseDoc and, only when the active document was actually closed, also sets
        /// the ISOTBEDITOR system variable to 0.
        /// </summary>
        public static void CloseDocument(string filePath)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (curDoc == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(filePath) || string.Compare(curDoc.Name, filePath, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            Editor pEd = curDoc.Editor;
            ObjectId[] pIds = null;
            pEd.SetImpliedSelection(pIds);
            Document pDoc = curDoc;

            pDoc.CloseAndDiscard();
            Autodesk.ProcessPower.PnP3dCommonUIMgd.IsoOrthoUtils.SetBooleanSystemVar("ISOTBEDITOR", (short)0);
        }
        /// <summary>
        /// Appends the polyline built from the points to the given block table record and registers
        /// it with the caller's transaction. The record must therefore be open for write within
        /// that transaction. The returned collection holds that single id.
        /// </summary>
        public static ObjectIdCollection CreateLoop(Point3dCollection vetextPts, BlockTableRecord msBtr, Transaction tr)
        {
            ObjectIdCollection newCurves = new ObjectIdCollection();
            Polyline pl = CreatePolyline(vetextPts);
            ObjectId plId = msBtr.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            newCurves.Add(plId);
            return newCurves;
        }
        /// <summary>
        /// Delegates to the vertex-collection overload with the points produced from the two
        /// corners.
        /// </summary>
        public static Region CreateRegion(Point3d startPt, Point3d cornerPt)
        {
            return CreateRegion(SetVetextPts(startPt, cornerPt));
        }
        public static Region CreateRegion(Rectangle3d rec)
        {
            return CreateRegion(SetVetextPts(rec));
        }
        /// <summary>
        /// Builds a closed 2D polyline from the points and turns it into a region. It returns the
        /// region only when exactly one is produced, and null otherwise. Neither the region nor the
        /// curve is added to a database here.
        /// </summary>
        public static Region CreateRegion(Point3dCollection vetextPts)
        {
            DBObjectCollection pCurves = CreatePolyline2d(vetextPts);
            if (pCurves != null && pCurves.Count > 0)
            {
                DBObjectCollection regions = Region.CreateFromCurves(pCurves);
                if (regions != null && regions.Count == 1)
                {
                    Region pRegion = regions[0] as Region;
                    if (pRegion != null)
                    {
                        return pRegion;
                    }
                }
            }
            return null;
        }
        public static DBObjectCollection CreatePolyline2d(Point3dCollection vetextPts)
        {
            var dBObjectCollection = new DBObjectCollection();
            // Simple polyline type, zero elevation, zero start and end widths, no bulges. The true
            // argument closes the outline back to the first vertex, which Region.CreateFromCurves
            // needs to form a closed loop.
            var pl = new Polyline2d(Poly2dType.SimplePoly, vetextPts, 0.0, true, 0.0, 0.0, null);
            if (pl != null)
            {
                dBObjectCollection.Add(pl);
            }
            return dBObjectCollection;
        }
        #endregion
    }
}
