/*
 * Extends the shared export manager so that writing a sheet updates a progress dialog and each
 * worksheet can be decorated with Excel extras. ExportFromRowAndColumns sets the dialog text, runs
 * the base export and then advances the dialog one step. DecorateSheet reads column descriptions
 * from a SheetDescriptionData, hides row 1, and adds drop-down lists, numeric validation, hidden
 * columns, header comments, an optional picture with a hyperlink, and gray fill on port-name
 * columns. SetListValidation and GetRange build the column ranges from row 3 down to the last used
 * row that the validations apply to.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Autodesk.ProcessPower.Common;
    using ClosedXML;
    using ClosedXML.Excel;
    using ClosedXML.Excel.Drawings;
    using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;

    public class PnP3dExportManager : Autodesk.ProcessPower.Common.PnPExportManager
    {
        public ProgressDialog ProgressBar { get; set; }
        /// <summary>
        /// Set from the export target's FilePath when a target is given; otherwise left null.
        /// </summary>
        private string m_filePath { get; set; }

        public static string SpecData = Resources.IDS_EXPORT_SPECDATA;
        public static string CatalogData = Resources.IDS_EXPORT_CATALOGDATA;
        public static string SpecDataFlag = Resources.IDS_EXPORT_SPECDATA_FLAG;
        public static string CatalogDataFlag = Resources.IDS_EXPORT_CATALOGDATA_FLAG;

        public static string MainTitle = Resources.IDS_TIP_CB_EXCEL_EXPORT_MAIN_TITLE;
        public static string SubTitle1 = Resources.IDS_TIP_CB_EXCEL_EXPORT_SUBTITLE_STEP1;

        /// <summary>
        /// Stores the target's file path when a target exists; a null target is passed on to the
        /// base constructor unchanged.
        /// </summary>
        public PnP3dExportManager(PnPMap map, PnPExportTarget target, PnPExportSource source)
            : base(map, target, source)
        {
            if (target != null)
            {
                m_filePath = target.FilePath;
            }
        }

        public PnP3dExportManager(PnPMap map, PnPExportTarget target, ArrayList sources)
            : base(map, target, sources)
        {
            if (target != null)
            {
                m_filePath = target.FilePath;
            }
        }

        public override void SaveAs(IXLWorkbook wb, string filePath)
        {
            base.SaveAs(wb, filePath);
        }


        // 1st stage - View Level Operation: i.e.: Spec, Tap, Flags, Gaskets, etc.
        // 2nd stage - Subview Level Operation: i.e.: Grid, Sketches(options), etc.
        // Sketches has repeated items.
        public override void ExportFromRowAndColumns(IXLWorkbook wb, PnPExportSource source, bool bWriteSheetsWithNoData, ISheetDescription data, bool bProtectSheet = true)
        {
            // Flag sources show main step 3 with the final footer text; every other source shows
            // step 2 with its sheet name, or an empty string when the name is null.
            if (ProgressBar != null)
            {
                // progress indicators logic is handled here. Don't do it in base class.
                //
                // In order to avoid the table descriptions, we need extra 2 steps.
                // Step 1 Preparing for finished sheets.
                // Step 2 Generate each individual sheets.
                //
                if (source.IsFlag)
                {
                    // one more step here for flags
                    ProgressBar.SetMainOperationText(string.Format(MainTitle, 3));
                    ProgressBar.SetSubTitleText(Resources.IDS_TIP_CB_EXCEL_EXPORT_SUBTITLE_STEP3);
                    ProgressBar.SetSubOperationText(Resources.IDS_TIP_CB_EXCEL_EXPORT_FOOT_FINAL);
                }
                else
                {
                    ProgressBar.SetMainOperationText(string.Format(MainTitle, 2));
                    ProgressBar.SetSubTitleText(Resources.IDS_TIP_CB_EXCEL_EXPORT_SUBTITLE_STEP2);
                    ProgressBar.SetSubOperationText(source.SheetName == null ? "" : source.SheetName);
                }
            }

            // The dialog advances only after the base export returns, so an exception there skips
            // the step for this source.
            base.ExportFromRowAndColumns(wb, source, bWriteSheetsWithNoData, data, bProtectSheet);

            if (ProgressBar != null)
            {
                ProgressBar.ProgressStep();
            }
        }

        #region virtual column support
        /// <summary>
        /// Returns early unless both arguments are present, the description is a
        /// SheetDescriptionData and it has column descriptions.
        /// </summary>
        public override void DecorateSheet(IXLWorksheet ws, ISheetDescription sd)
        {
            if (ws == null || sd == null)
                return;

            if (sd is SheetDescriptionData == false)
                return;

            var data = sd as SheetDescriptionData;
            var columnsDescriptions = data.ColumnDescriptions;
            if (columnsDescriptions == null)
                return;

            // Any exception stops decorating at that point without reaching the caller, so the
            // steps already applied stay on the sheet.
            try
            {
                // first row Description message
                IXLRow row = ws.Row(1);
                // The explanatory comment is attached to A1 before row 1 is hidden, so it sits in
                // the hidden row.
                row.Cell(1).CreateComment().AddText(Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources.IDS_CB_EXCEL_TIP_HIDDEN_ROW);
                // hide the first row
                row.Hide();

                // add user block lists validation with specific colnumber
                if (columnsDescriptions.Keys.Contains(HelperUtils.BlockName) && data.Blocks != null && data.Blocks.Count > 0)
                {
                    // Joins block names with commas, for example ["A","B"] becomes "A,B"; the
                    // Count check matters because Aggregate throws on an empty list.
                    var blockSetStr = data.Blocks.Aggregate((a, b) => a + "," + b);
                    var blockCol = columnsDescriptions[HelperUtils.BlockName];
                    var blockIndex = blockCol.index;
                    // Description indexes are zero-based while worksheet columns start at 1, so
                    // index 4 becomes column 5; validation starts at row 3 to skip rows 1 and 2.
                    SetListValidation(ws, blockSetStr, blockIndex + 1, 3);
                }

                // add weight unit validation
                var weightUnitIndex = -1;
                if (columnsDescriptions.Keys.Contains(HelperUtils.WeightUnit))
                {
                    weightUnitIndex = columnsDescriptions[HelperUtils.WeightUnit].index;
                    // The linear weight unit list is added only inside this branch, so it needs a
                    // weight unit column with an index other than -1.
                    if (weightUnitIndex != -1)
                    {
                        SetListValidation(ws, HelperUtils.WeightUnitsString, weightUnitIndex + 1, 3);

                        #region Linear Weight Unit Type validation
                        // has a little logic related to weigthunit type
                        var LWeightUnitIndex = -1;
                        if (columnsDescriptions.Keys.Contains(HelperUtils.LinearWeightUnit))
                        {
                            LWeightUnitIndex = columnsDescriptions[HelperUtils.LinearWeightUnit].index;
                            if (LWeightUnitIndex != -1)
                            {
                                SetListValidation(ws, HelperUtils.LinearWeightUnitsString, LWeightUnitIndex + 1, 3);
                            }
                        }

                        #endregion
                    }
                }

                // add virtual column descriptions list into spreedsheet
                List<string> typesish = new List<string> { typeof(double).ToString(), typeof(int).ToString(), typeof(short).ToString() };
                foreach (var v in columnsDescriptions)
                {
                    var desc = v.Value;

                    if (desc != null)
                    {
                        if (desc.IsHidden == true)
                        {
                            ws.Column(desc.index + 1).Hide();
                        }

                        string type = desc.Type;
                        if (!string.IsNullOrEmpty(type))
                        {
                            if (typesish.Contains<string>(type, StringComparer.InvariantCultureIgnoreCase))
                            {
                                var range = GetRange(ws, desc.index + 1, 3);
                                if (range != null)
                                {
                                    // Numeric columns accept decimals from -5 to 100000 in rows 3
                                    // through the last used row.
                                    range.CreateDataValidation().Decimal.Between(-5, 100000);
                                }
                            }
                        }

                        // concern about the empty string.
                        if (!string.IsNullOrEmpty(desc.Comments))
                            ws.Cell(2, desc.index + 1).CreateComment().AddText(desc.Comments);
                    }
                }

                // append snaphot and specID source link at bottom of this sheet
                if (data.Image != null)
                {
                    Bitmap b = data.Image as Bitmap;
                    // The picture is added only when the image is a Bitmap and a link path exists.
                    if (b != null && !string.IsNullOrEmpty(data.DimensionImagePath))
                    {
                        MemoryStream strea = new MemoryStream();
                        b.Save(strea, System.Drawing.Imaging.ImageFormat.Bmp);
                        // The bitmap is written as BMP into memory, placed at A3 at double scale,
                        // and cell A7 gets a centered, wrapped hyperlink to DimensionImagePath.
                        ws.AddPicture(strea, XLPictureFormat.Bmp).MoveTo(ws.Cell(3, 1)).Scale(2);
                        {
                            var cell = ws.Cell(7, 1);
                            cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                            cell.Style.Alignment.SetWrapText();
                            cell.Value = Resources.IDS_EXCEL_EXPORT_SHOW_DETAILS;
                            cell.SetHyperlink(new XLHyperlink(data.DimensionImagePath, Resources.IDS_EXCEL_EXPORT_TEXT_LINK_TOOLTIP));
                        }
                    }
                }

                // WRITE GRAY COLOR BACKGROUND ON portname
                var ports = from s in columnsDescriptions.Keys where s.Contains("PortName") select s;
                var pts = ports != null ? ports.ToList() : null;

                if (pts != null && pts.Count() > 0)
                {
                    pts.ForEach(c =>
                    {
                        var col = columnsDescriptions[c].index + 1;
                        ws.Column(col).CellsUsed().Style.Fill.BackgroundColor = XLColor.Gray;
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// prepare spreadsheet dropdown lists for some of the user columns
        /// </summary>
        /// <param name="ws">worksheet</param>
        /// <param name="values">string values(comma seperated) of each entry</param>
        /// <param name="colNumber">the column number in spreadsheet</param>
        /// <param name="startRowNumber">optional, start row number, default from first row</param>
        private void SetListValidation(IXLWorksheet ws, string values, int colNumber, int startRowNumber = 1)
        {

            // The values are wrapped in double quotes so Excel reads them as an inline list;
            // "kg,lb" becomes "\"kg,lb\"".
            var range = GetRange(ws, colNumber, startRowNumber);
            if (range != null)
            {
                range.CreateDataValidation().List($"\"{values}\"", true);
            }
        }

        /// <summary>
        /// get data validation range
        /// </summary>
        /// <param name="ws">worksheet</param>
        /// <param name="colNumber">the column number in spreadsheet</param>
        /// <param name="startRowNumber">optional, start row number, default from first row</param>
        private IXLRange GetRange(IXLWorksheet ws, int colNumber, int startRowNumber = 1)
        {
            // Returns null for a missing sheet, a column or start row below 1, or a sheet with no
            // used rows.
            if (ws == null || colNumber < 1 || startRowNumber < 1 || ws.LastRowUsed() == null)
            {
                return null;
            }
            var cols = ws.Column(colNumber).ColumnLetter();
            // Builds a single-column address from the start row to the sheet's last used row;
            // column 3, start 3, last row 20 gives "C3:C20".
            return ws.Range($"{cols}{startRowNumber}:{cols}{ws.LastRowUsed().RowNumber()}");
        }
        #endregion
    }
}
