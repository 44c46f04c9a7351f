/*
 * Exports parts from a parts repository to a multi-sheet Excel workbook, with one sheet per part
 * family. ExportToXlsFile walks the families of each part type and calls GetSheetDescription on
 * each family's first part to build the column layout, graphic mode and images. It then calls
 * FechPartFamilyData to fill a DataTable whose first row holds display captions and whose later
 * rows hold one part each. Sheet names and sources are collected in step, so index i of sheetNames
 * matches index i of sources. Several sheets with matching P3D geometry and port layout can share
 * one description object. ConvertGeoParmsValue rewrites geometry numbers to the display culture's
 * decimal separator, and a progress dialog runs throughout and is handed to PnP3dExportManager for
 * the final write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    class G2FormatExcelExporter
    {
        /// <summary>
        /// Entry point with the most options. When partDic is given, it maps each part type to the
        /// family IDs to export and replaces the full list of part types. When partFamilyDic is
        /// given, it maps a family ID to the row IDs to select instead of the whole family.
        /// existSheets and existSources are appended after the new sheets only when both are
        /// non-empty. A read-only target stops the export with a message before anything is
        /// queried.
        /// </summary>
        public static void ExportToXlsFile(PartsRepository.PartsRepository rp, string excelFileName, bool isSpec, bool isToCatalogBuilder, Dictionary<string, StringCollection> partDic, Dictionary<string, PnPRowIdArray> partFamilyDic, StringCollection existSheets, ArrayList existSources)
        {
            if (HelperUtils.isFileReadOnly(excelFileName))
            {
                MessageBox.Show(Resources.IDS_CB_EXPORTING_READONLY_ALERT);
                return;
            }

            // Directory of the workbook; GetSheetDescription saves dimension images into a
            // DimImages folder beneath it when this is not empty.
            var dir = System.IO.Path.GetDirectoryName(excelFileName);

            // Keyed by final sheet name and passed to the export manager with the sources, so each
            // sheet is written with its own column layout and images.
            var sheetDecs = new Dictionary<string, ISheetDescription>();

            StringCollection partTypes = new StringCollection();
            StringCollection sheetNames = new StringCollection();
            ArrayList sources = new ArrayList();

            StringCollection allPartTypes = new StringCollection();
            if(partDic==null)
            {
                // Without a selection, every part type in the repository is exported, with every
                // family of each.
                allPartTypes = rp.GetAvailablePartTypes();
            }
            else
            {               
                foreach (KeyValuePair<String, StringCollection> kvp in partDic)
                {
                    allPartTypes.Add(kvp.Key);
                }
            }
            PnPTable engItemTable = rp.GetPartTable("EngineeringItems");
            StringCollection columns = new StringCollection();
            columns.Add(HelperUtils.PartFamilyId);
            // The distinct family IDs across EngineeringItems only size the progress bar; the
            // export loop below enumerates families per part type.
            var processingPartTable = engItemTable.SelectDistinct(columns, String.Empty, null);

            var progress = new ProgressDialog();

            progress.Show();

            // The loop takes one step per exported family. Example: 50 distinct family IDs give
            // 100 / (50 × 2.02) = 100 / 101 ≈ 0.99 per step. With no rows, the double division
            // yields infinity rather than throwing.
            progress.ProgressIncrement = 100.0 / (processingPartTable.Rows.Count * 2.02);

            progress.SetMainOperationText(string.Format(PnP3dExportManager.MainTitle, 1));
            progress.SetSubTitleText(PnP3dExportManager.SubTitle1);
            
            foreach (string partType in allPartTypes)
            {
                

                PnPTable partTable = rp.GetPartTable(partType);
                StringCollection classProperties = rp.GetPartPropertyNames(partType, false, false);
                Dictionary<string, string> gFamIDs = new Dictionary<string, string>();
                StringCollection fColumns = new StringCollection();
                fColumns.Add(HelperUtils.PartFamilyId);
                fColumns.Add(HelperUtils.ShortDescription);
                // Distinct on both family ID and short description, so a family carrying two
                // descriptions produces two rows; the ContainsKey check below keeps the first one.
                DataTable famTable = partTable.SelectDistinct(fColumns, String.Empty, null);
                
                foreach (DataRow famRow in famTable.Rows)
                {
                    if (!gFamIDs.ContainsKey(famRow[0].ToString()))
                    {
                        if (partDic==null)
                        {
                            gFamIDs.Add(famRow[0].ToString(), famRow[1].ToString());
                        }
                        else
                        {
                            // In this branch partType came from partDic's own keys, so the indexer
                            // finds it; families not listed for the type are skipped.
                            if(partDic[partType].Contains(famRow[0].ToString()))
                            {
                                gFamIDs.Add(famRow[0].ToString(), famRow[1].ToString());
                            }
                        }
                        
                    }
                }
                foreach (var famIDMap in gFamIDs)
                {
                    var famID = famIDMap.Key;
                    PartsRepository.PartQueryResults result = null;

                    
                   
                    // A family listed in partFamilyDic is limited to its listed rows; any other
                    // family is selected whole by its GUID.
                    if (partFamilyDic!=null && partFamilyDic.ContainsKey(famID))
                    {
                        List<PnPSortItem> sortItems = new List<PnPSortItem>();
                        // Selects only the listed row IDs, with no filter text and an empty sort
                        // list.
                        result = rp.SelectParts(partType, String.Empty, partFamilyDic[famID], sortItems);
                    }
                    else
                    {
                        result = rp.SelectPartsByFamilyGuid(partType, famID);
                    }

                    // This first part both shapes the sheet layout and becomes the first data row;
                    // FechPartFamilyData continues the query from it.
                    var part = result.NextPart();

                    var sheetDecoration = GetSheetDescription(rp, dir, partType, part, famID);
                    
                    // A P3D family takes an earlier sheet's description object when that
                    // description matches on part type, all-ports-same flag, geometry script and
                    // parameter list. Both sheets then share one column layout and any image set
                    // on it later.
                    foreach (SheetDescriptionData tempSheet in sheetDecs.Values)
                    {
                        if (tempSheet.PartType.Equals(partType) && sheetDecoration.GraphicMode.Equals("P3D")
                            && tempSheet.bAllPortSame.Equals(sheetDecoration.bAllPortSame) 
                            && tempSheet.GeoScript.Equals(sheetDecoration.GeoScript) && tempSheet.GeoParms.Equals(sheetDecoration.GeoParms))
                        {
                            sheetDecoration = null;
                            sheetDecoration = tempSheet;
                            break;
                        }
                    }
                    // Read before FechPartFamilyData, because that call advances part by reference
                    // until it becomes null.
                    var partTypeDispName = part.PartType.ToUpper();
                    var famData = FechPartFamilyData(famIDMap.Value, classProperties, sheetDecoration, ref result, ref part);
                    // The sheet name is the family's short description in upper case, or the
                    // upper-cased part type when that description is empty.
                    var curSheetName = String.IsNullOrEmpty(famIDMap.Value) ? partTypeDispName : famIDMap.Value.ToUpper();
                    // sheetDecs.Add below throws on a duplicate key, so the name handed on must
                    // differ from every key already in sheetDecs.
                    curSheetName = G2ExcelFileDecorator.NormalizeSheetName(curSheetName, sheetDecs.Keys, 0);
                    sheetNames.Add(curSheetName);
                    StringCollection columnCaptions = new StringCollection();
                    // Captions follow the key order of the description, which is also the column
                    // order FechPartFamilyData gives the table.
                    columnCaptions.AddRange(sheetDecoration.ColumnDescriptions.Keys.ToArray());
                    G2ExportSource source = new G2ExportSource(curSheetName, columnCaptions, famData, false);
                    source.ColumnDscs = sheetDecoration.ColumnDescriptions;
                    sources.Add(source);

                    // After the reuse above, one description object may be stored under several
                    // sheet names.
                    sheetDecs.Add(curSheetName, sheetDecoration);
                    progress.SetSubOperationText(curSheetName ?? "");
                    progress.ProgressStep();
                }

            }

            // Nothing matched the selection, so no workbook is written.
            if (sheetNames.Count.Equals(0) || sources.Count.Equals(0))
            {
                progress.ProgressStepComplete();
                return;
            }
            
            //The dialog will have existing spreadsheets
            if (existSheets != null && existSheets.Count > 0 && existSources != null && existSources.Count > 0)
            {
                // Existing sheets go after the new ones, and their sources are appended in the
                // same order, so names and sources stay paired by index.
                foreach(string sheet in existSheets)
                {
                    sheetNames.Add(sheet);
                }
                sources.AddRange(existSources);
            }
            // For a plain export, a sheet named by the catalog or spec flag is placed first unless
            // one already exists. It carries a one-column placeholder table, and its source is
            // built with the last argument true, whereas family sheets pass false.
            if(!isToCatalogBuilder)
            {
                string catalogOrSpec = PnP3dExportManager.CatalogDataFlag;
                if (isSpec)
                {
                    catalogOrSpec = PnP3dExportManager.SpecDataFlag;
                }

                if (!sheetNames.Contains(catalogOrSpec))
                {
                    // Inserted at index 0 in both sheetNames and sources, which keeps the pairing
                    // by index.
                    sheetNames.Insert(0, catalogOrSpec);
                    //add the dummy data
                    StringCollection dummyCols = new StringCollection();
                    dummyCols.Add("Dummy");
                    System.Data.DataTable dummyTable = new DataTable(catalogOrSpec);
                    dummyTable.Columns.Add("Dummy");
                    sources.Insert(0, new G2ExportSource(catalogOrSpec, dummyCols, dummyTable, true));
                }
            }

            var exportTarget = new Common.PnPExcelMultiSheetExportTarget(excelFileName, sheetNames);
            // The progress dialog is handed to the manager, so the write continues the same bar
            // that family collection advanced.
            var exportManager = new PnP3dExportManager(null, exportTarget, sources);
            exportManager.ProgressBar = progress;            
            exportManager.Export(true, sheetDecs, true);

            progress.ProgressStepComplete();
            progress.Close();
        }

        public static void ExportToXlsFile(PartsRepository.PartsRepository rp, string ExcelFileName, bool isSpec, bool isToCatalogBuilder, Dictionary<string, StringCollection> partDic, Dictionary<string, PnPRowIdArray> partFamilyDic)
        {
            // Null existing sheets and sources skip the append step.
            ExportToXlsFile(rp, ExcelFileName, isSpec, isToCatalogBuilder, partDic, partFamilyDic, null, null);
        }

        public static void ExportToXlsFile(PartsRepository.PartsRepository rp, string ExcelFileName, bool isSpec, bool isToCatalogBuilder)
        {
            // Null partDic and partFamilyDic select every part type and every family.
            ExportToXlsFile(rp, ExcelFileName, isSpec, isToCatalogBuilder, null, null);
        }

        /// <summary>
        /// Builds one family's sheet layout from a sample part. Column descriptions are added in
        /// this order: preview and sizes, then graphic-mode columns (shape name and geometry
        /// parameters for P3D, block name and DWG path for BLK), then part and port properties, and
        /// a hidden PnPID column if none exists. It also records GeoScript, GeoParms, the
        /// all-ports-same flag and the size count, and for P3D it fetches the preview and dimension
        /// images. Any other graphic mode gets no mode-specific columns.
        /// </summary>
        public static SheetDescriptionData GetSheetDescription(PartsRepository.PartsRepository rp, string xlsDir, string PartType, PartsRepository.Part part, string FamilyID)
        {
            var dataContext = new SheetDescriptionData();
            var textAttributeColDescs = new Dictionary<string, ExportViewColumnDsc>();

            dataContext.PartType = PartType;
            // Upper-cased so the "P3D" and "BLK" comparisons here and in ExportToXlsFile match
            // whatever case the domain is stored in.
            dataContext.GraphicMode = part.Geometry.Domain.ToUpper();
            string key = HelperUtils.Preview;
            string value = HelperUtils.PreviewDisp;
            G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, key, value);
            
            key = HelperUtils.Sizes;
            value = HelperUtils.SizesDisp;
            G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, key, value);
            
            if (dataContext.GraphicMode.Equals("P3D"))
            {
                key = HelperUtils.ShapeName;
                value = HelperUtils.ShapeNameDisp;
                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, key, value);

                PnP3dACPAdapter adpProxy = new PnP3dACPAdapter();

                string scriptName = part.Geometry.Name;
                dataContext.GeoScript = scriptName;
                // When script metadata is available it supplies the parameter list; otherwise the
                // names are parsed out of the part's own geometry definition.
                PnP3dACPScript geoMetaData = adpProxy.getMetaData(scriptName);
                if (geoMetaData != null)
                {
                    List<PnP3dACPParam> geoParms = geoMetaData.Params;
                    String parmStr = string.Empty;
                    foreach (PnP3dACPParam parm in geoParms)
                    {
                        // Parameter columns are typed as double, which is what lets
                        // ConvertGeoParmsValue later localize their decimal separator.
                        G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, parm.ParamName, parm.ParamName, typeof(double).ToString(), parm.LongTip, false);
                        // GeoParms is built as a comma-joined list of parameter names.
                        // ExportToXlsFile compares it to decide sheet sharing, and
                        // FechPartFamilyData splits it again.
                        parmStr += parm.ParamName + ",";
                    }
                    parmStr.Trim(',');
                    dataContext.GeoParms = parmStr;
                }
                else
                {
                    string geoValue = part.Geometry.Definition;
                    string parmStr = string.Empty;
                    if (!string.IsNullOrEmpty(geoValue))
                    {
                        // Matches a run of word characters directly followed by "="; the digits in
                        // the lookahead may all be empty, so only the "=" is required. Example:
                        // "L=10,D=2.5" yields "L" and "D".
                        Regex regEx = new Regex(@"\w+(?==-?\d*\.*\d*)");
                        foreach (Match match in regEx.Matches(geoValue))
                        {
                            string parmName = match.Value;
                            G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, parmName, parmName, typeof(double).ToString(), string.Empty, false);
                            parmStr += parmName + ",";
                        }
                    }
                    parmStr.Trim(',');
                    dataContext.GeoParms = parmStr;
                }
                                

                //PnP3d content geometry param definition
                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, part, HelperUtils.ContentGeometryParamDefinition, true);

                if (dataContext.Image == null)
                {
                    dataContext.Image = adpProxy.getImage(part, PnP3dContentAdapter.imageType.PNG);
                }

                if (dataContext.DimensionImage == null)
                {
                    // The sizing image is written only when a workbook directory is known. An
                    // existing file of the same name is kept, and only its path is recorded.
                    // Example: a script named S is saved as DimImages\S_640.png beside the
                    // workbook.
                    dataContext.DimensionImage = adpProxy.getSizingImage(scriptName);
                    if(dataContext.DimensionImage != null && !string.IsNullOrEmpty(xlsDir))
                    {
                        string dimDir = Path.Combine(xlsDir, "DimImages");
                        if(!Directory.Exists(dimDir))
                        {
                            Directory.CreateDirectory(dimDir);
                        }

                        string fileName = scriptName + "_640.png";
                        string path = Path.Combine(dimDir, fileName);
                        if(!File.Exists(path))
                        {
                            dataContext.DimensionImage.Save(path);
                        }
                        dataContext.DimensionImagePath = path;
                    }
                }
            }
            else if (dataContext.GraphicMode.Equals("BLK"))
            {
                key = HelperUtils.BlockName;
                value = HelperUtils.BlockNameDisp;
                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, key, value);
                
                key = HelperUtils.DwgPath;
                value = HelperUtils.DwgPathDisp;
                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, key, value);

                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, part, HelperUtils.ContentGeometryParamDefinition, true);
            }

            PortCollection ports = part.Ports;
            // allPortSame stays true unless some port disagrees with port 0 on a property. A
            // property is not compared when its value is null on port 0 or on the compared port.
            // Example: two ports whose values for one property differ set it false; zero or one
            // port leaves it true.
            bool allPortSame = true;
            int portCount = ports.Count;
            if (portCount > 0)
            {


                StringCollection allProps = rp.GetPortPropertyNames(part.PartType, true);
                foreach (string propName in allProps)
                {
                    //The param of the PortNam@ can't be change.
                    //if we use port_S2, this means that we will modify the port name 
                    //so just do not allow user to change this.
                    if (string.Compare(propName, HelperUtils.PortName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        object refVal = ports[0][propName];
                        if (refVal != null)
                        {
                            // The inner break leaves only the port loop; the check below then
                            // leaves the property loop as well.
                            for (int i = 1; i < ports.Count; i++)
                            {
                                object val = ports[i][propName];
                                if (val != null && !refVal.Equals(val))
                                {
                                    allPortSame = false;
                                    break;
                                }
                            }
                            if (!allPortSame)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // FechPartFamilyData uses this flag to write ports either as one "_S-ALL" column group
            // or as one group per port.
            dataContext.bAllPortSame = allPortSame;

            // Receives allPortSame and the port count, the same inputs FechPartFamilyData uses to
            // choose its port column tags.
            G2ExcelFileDecorator.AddPartProperties(rp, PartType, part, textAttributeColDescs, allPortSame, portCount);

            // FechPartFamilyData writes PnPID into every row, so the column must exist; it is
            // added here and marked hidden.
            if (!textAttributeColDescs.ContainsKey(PnPDatabase.PnPID))
            {
                G2ExcelFileDecorator.AddColumnDescription(textAttributeColDescs, PnPDatabase.PnPID, PnPDatabase.PnPID);
                textAttributeColDescs[PnPDatabase.PnPID].IsHidden = true;
            }

            //get size table
            StringCollection tableColumnNames = rp.GetPartTypeSizes(PartType, FamilyID, part.LinearUnit, false);
            // RowCnt counts the size entries for this part type and family, in the part's linear
            // unit.
            dataContext.RowCnt = tableColumnNames.Count;
            dataContext.ColumnDescriptions = textAttributeColDescs;

            return dataContext;
        }

        /// <summary>
        /// Only values in columns typed as double are touched. A value that already contains the
        /// display culture's decimal separator is returned as is; otherwise the other of "." and
        /// "," is replaced with it. Example: in a "," culture, "2.5" becomes "2,5" and "10" is
        /// unchanged. Null values and unknown columns pass through.
        /// </summary>
        static string ConvertGeoParmsValue(SheetDescriptionData sheetDecoration, string columnName, string value)
        {
            if(value != null && sheetDecoration.ColumnDescriptions.ContainsKey(columnName) && sheetDecoration.ColumnDescriptions[columnName].Type == typeof(double).ToString())
            {
                string decSep = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat.NumberDecimalSeparator;
                string otherSep = decSep == "." ? "," : ".";
                if(value.Contains(decSep))
                {
                    return value;
                }
                else if(value.Contains(otherSep))
                {
                    return value.Replace(otherSep, decSep);
                }
            }
            return value;
        }

        /// <summary>
        /// Fills one family's table. The columns are named by the description keys, and the first
        /// row holds display names. After that comes one row per part, starting from the part
        /// passed in and continuing through results.NextPart until it returns null. The caller must
        /// fetch the first part before calling, and the caller's part is null on return. DataRow's
        /// string indexer throws for a missing column, so every fixed column written below must be
        /// among the description keys.
        /// </summary>
        public static DataTable FechPartFamilyData(string tableName, StringCollection classProperties, SheetDescriptionData sheetDecoration, 
                        ref PartQueryResults results, ref Part part)
        {
            DataTable partFamilyData = new DataTable(tableName);
            StringCollection structDBPropertyMap = new StringCollection();
            structDBPropertyMap.AddRange(sheetDecoration.ColumnDescriptions.Keys.ToArray());

            foreach (string listPropertyName in structDBPropertyMap)
            {
                partFamilyData.Columns.Add(listPropertyName);
            }

            var headerRow = partFamilyData.NewRow();
            foreach (var kvp in sheetDecoration.ColumnDescriptions)
            {
                if (structDBPropertyMap.Contains(kvp.Key))
                {
                    //If the ExportName attribute for the property is set to something, then place that in the headers
                    headerRow[kvp.Key] = kvp.Value.DisplayName;
                }
            }
            // The caption row is added first, ahead of every part row.
            partFamilyData.Rows.Add(headerRow);

            do
            {
                DataRow row = partFamilyData.NewRow();

                

                // This column exists only on P3D layouts; each parameter's value is read from the
                // part's geometry definition.
                if (structDBPropertyMap.Contains(HelperUtils.ShapeName))
                {
                    row[HelperUtils.ShapeName] = part.Geometry.Name;
                    PnP3dACPAdapter adpProxy = new PnP3dACPAdapter();
                    PnP3dACPScript geoMetaData = adpProxy.getMetaData(part.Geometry.Name);
                    
                    if (geoMetaData != null)
                    {
                        List<PnP3dACPParam> geoParms = geoMetaData.Params;
                        foreach (PnP3dACPParam parm in geoParms)
                        {
                            //to parse the defifnation as a,b
                            Regex regEx = new Regex(@"(?<=" + parm.ParamName + @"=)-?\d*\.*\d*");
                            // A lookbehind on "NAME=" captures an optional minus sign, digits and
                            // dots. Example: for parameter D in "L=10,D=2.5" it captures "2.5".
                            // Parameters without a matching column are skipped.
                            Match match = regEx.Match(part.Geometry.Definition);
                            if (match.Success && partFamilyData.Columns.Contains(parm.ParamName))
                            {
                                row[parm.ParamName] = ConvertGeoParmsValue(sheetDecoration, parm.ParamName, match.Value);
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(sheetDecoration.GeoParms))
                        {
                            // Without metadata, the names come from the list GetSheetDescription
                            // stored in GeoParms.
                            string[] geoParmNames = sheetDecoration.GeoParms.Split(',');
                            foreach (var pName in geoParmNames)
                            {
                                Regex regEx = new Regex(@"(?<=" + pName + @"=)-?\d*\.*\d*");
                                Match match = regEx.Match(part.Geometry.Definition);
                                if (match.Success && partFamilyData.Columns.Contains(pName))
                                {
                                    row[pName] = ConvertGeoParmsValue(sheetDecoration, pName, match.Value);
                                }
                            }
                        }                        
                    }
                }

                // This column exists only on BLK layouts, and the block name cell holds the part
                // GUID. The image is fetched only while the description has none, so the first
                // part processed sets it.
                if (structDBPropertyMap.Contains(HelperUtils.DwgPath))
                {
                    PnP3dGenericAdapter adpProxy = new PnP3dGenericAdapter();
                    string id = part.PartGuid;
                    row[HelperUtils.BlockName] = id;
                    row[HelperUtils.DwgPath] = adpProxy.getContentDWGPath(part);

                    if (sheetDecoration.Image == null)
                    {
                        sheetDecoration.Image = adpProxy.getImage(part, PnP3dContentAdapter.imageType.PNG);
                    }
                }

                //ID column
                row[PnPDatabase.PnPID] = part.PartId;
                row[HelperUtils.PartFamilyId] = part.PartFamilyID;
                row[HelperUtils.PnPClassName] = part.PartType;

                //Size column
                if (!part.PartType.Equals("ValveActuator"))
                {
                    //There is no size field for ValveActuator
                    row[HelperUtils.Sizes] = part[HelperUtils.Size];
                }

                row[HelperUtils.ShortDescription] = part[HelperUtils.ShortDescription];
                row[HelperUtils.ConnectionPortCount] = part.Ports.Count;
                row[HelperUtils.PartFamilyLongDesc] = part[HelperUtils.PartFamilyLongDesc];
                row[HelperUtils.PartSizeLongDesc] = part[HelperUtils.PartSizeLongDesc];
                row[HelperUtils.DesignStd] = part[HelperUtils.DesignStd];
                row[HelperUtils.IndustryStd] = part[HelperUtils.IndustryStd];
                row[HelperUtils.Material] = part[HelperUtils.Material];
                row[HelperUtils.PartCategory] = part[HelperUtils.PartCategory];
                row[HelperUtils.Weight] = part[HelperUtils.Weight];
                row[HelperUtils.WeightUnit] = part[HelperUtils.WeightUnit];
               
                //Dynamic properties for the part
                if (classProperties != null)
                {
                    // Part-type properties fill only cells that are still empty. A new row's cells
                    // hold DBNull, whose text is empty, so fixed columns written above keep their
                    // values and the rest are taken from the part.
                    foreach (String propName in classProperties)
                    {
                        if (structDBPropertyMap.Contains(propName))
                        {
                            if(row[propName] == null || String.IsNullOrEmpty(row[propName].ToString()))
                            {
                                //Defer to engineering item class attributes
                                row[propName] = part[propName];
                            }
                        }
                    }
                }

                // The ISO symbol definition supplies the SKEY and TYPE values. Example:
                // "SKEY=AB12" puts "AB12" in the Skey column; a missing key leaves its cell empty.
                var symbol = part[HelperUtils.ContentIsoSymbolDefinition];
                if (symbol != null)
                {
                    var symbolStr = symbol.ToString();
                    Regex regEx = new Regex(@"(?<=SKEY=)\w+");
                    Match match = regEx.Match(symbolStr);
                    if (match.Success)
                    {
                        row[HelperUtils.Skey] = match.Value;
                    }

                    regEx = new Regex(@"(?<=TYPE=)\w+");
                    match = regEx.Match(symbolStr);
                    if (match.Success)
                    {
                        row[HelperUtils.Type] = match.Value;
                    }
                }

                // Every part row repeats the family's comma-joined parameter list.
                if (sheetDecoration.GeoParms != string.Empty && structDBPropertyMap.Contains(HelperUtils.ContentGeometryParamDefinition))
                {
                    row[HelperUtils.ContentGeometryParamDefinition] = sheetDecoration.GeoParms;
                }
                //port column
                if (part.Ports.Count > 0)
                {
                    // One column group tagged "_S-ALL" describes all ports using port 0's values,
                    // with the part GUID as the size record ID.
                    if (sheetDecoration.bAllPortSame)
                    {
                        string portTag = "_S-ALL";//default
                        row[HelperUtils.PortName + portTag] = "ALL";
                        row[HelperUtils.SizeRecordId + portTag] = part.PartGuid;
                        // Inch ports map to the imperial nominal unit and anything else to metric;
                        // the same value fills both the nominal and length unit columns.
                        string unit = part.Ports[0].LinearUnit.Equals(Units.Inch) ? NominalDiameter.Imperial : NominalDiameter.Metric;
                        row[HelperUtils.NominalUnit + portTag] = unit;
                        row[HelperUtils.LengthUnit + portTag] = unit;
                        row[HelperUtils.NominalDiameter + portTag] = part.Ports[0].NominalDiameter.Value;
                        if (part.Ports[0].PropertyNames.Count > 0)
                        {
                            row[HelperUtils.EndType + portTag] = (part.Ports[0].EndCondition);
                            row[HelperUtils.Facing + portTag] = part.Ports[0][HelperUtils.Facing];
                            row[HelperUtils.GasketStd + portTag] = part.Ports[0][HelperUtils.GasketStd];
                            row[HelperUtils.FlangeStd + portTag] = part.Ports[0][HelperUtils.FlangeStd];
                            row[HelperUtils.PressureClass + portTag] = part.Ports[0][HelperUtils.PressureClass];
                            row[HelperUtils.Schedule + portTag] = part.Ports[0][HelperUtils.Schedule];
                            row[HelperUtils.EngagementLength + portTag] = part.Ports[0][HelperUtils.EngagementLength];
                            row[HelperUtils.WallThickness + portTag] = part.Ports[0][HelperUtils.WallThickness];
                            row[HelperUtils.OuterDiameter + portTag] = part.Ports[0][HelperUtils.OuterDiameter];
                            row[HelperUtils.FlangeThickness + portTag] = part.Ports[0][HelperUtils.FlangeThickness];
                        }
                    }
                    else
                    {
                        // One column group per port, tagged "_S1", "_S2" and so on, so three ports
                        // give _S1 to _S3. Units and the port-property check still use port 0 in
                        // this branch.
                        for (int i = 1; i <= part.Ports.Count; i++)
                        {
                            string portTag = "_S" + i.ToString();
                            row[HelperUtils.PortName + portTag] = "S" + i.ToString();
                            row[HelperUtils.SizeRecordId + portTag] = part.Ports[i - 1][HelperUtils.SizeRecordId];
                            string unit = part.Ports[0].LinearUnit.Equals(Units.Inch) ? NominalDiameter.Imperial : NominalDiameter.Metric;
                            row[HelperUtils.NominalUnit + portTag] = unit;
                            row[HelperUtils.LengthUnit + portTag] = unit;
                            row[HelperUtils.NominalDiameter + portTag] = part.Ports[i - 1].NominalDiameter.Value;
                            //There is no any port properties for Hanger part.                       
                            if (part.Ports[0].PropertyNames.Count > 0)
                            {
                                row[HelperUtils.EndType + portTag] = part.Ports[i - 1].EndCondition;
                                row[HelperUtils.Facing + portTag] = part.Ports[i - 1][HelperUtils.Facing];
                                row[HelperUtils.GasketStd + portTag] = part.Ports[i - 1][HelperUtils.GasketStd];
                                row[HelperUtils.FlangeStd + portTag] = part.Ports[i - 1][HelperUtils.FlangeStd];
                                row[HelperUtils.PressureClass + portTag] = part.Ports[i - 1][HelperUtils.PressureClass];
                                row[HelperUtils.Schedule + portTag] = part.Ports[i - 1][HelperUtils.Schedule];
                                row[HelperUtils.EngagementLength + portTag] = part.Ports[i - 1][HelperUtils.EngagementLength];
                                row[HelperUtils.WallThickness + portTag] = part.Ports[i - 1][HelperUtils.WallThickness];
                                row[HelperUtils.OuterDiameter + portTag] = part.Ports[i - 1][HelperUtils.OuterDiameter];
                                row[HelperUtils.FlangeThickness + portTag] = part.Ports[i - 1][HelperUtils.FlangeThickness];
                            }
                        }
                    }
                }


                partFamilyData.Rows.Add(row);
                // Advances the shared query; the loop ends when no part remains, which leaves the
                // caller's part null.
                part = results.NextPart();
            } while (part != null);

            return partFamilyData;
        }
    }
}
