/*
 * Turns Excel workbooks that describe part families into parts of a PipePartCatalog database, and
 * checks such workbooks before they are used. BuildCatalog is the core path. It opens one
 * workbook, creates or opens the catalog, and applies any PropertyEditor sheet to the catalog
 * schema through UpdateCatalogSchema. It then reads every other sheet row by row into parts and
 * ports, turning cell text into typed values with ConvertValueToPropertyType. SaveAsNewCatalog and
 * AddToExistingCatalog call BuildCatalog once per file, and only the first call from
 * SaveAsNewCatalog creates the database. ValidateExcelFiles reads the same sheets without opening
 * a catalog and collects errors and warnings per file into a MultiExcelReport, showing a progress
 * dialog as the build does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using ClosedXML.Excel;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Explorer;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using CatalogBuilderUI.Validation;
using CatalogBuilderUI.Properties;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Provide the interface to build catalog
    /// </summary>
    public class CatalogBuilder : IDisposable
    {
        
        /// <summary>
        /// The Constructor
        /// </summary>
        public CatalogBuilder()
        {
        }

        /// <summary>
        /// Dispose the builder object when its not used anymore
        /// </summary>
        public void Dispose()
        {
            // The builder keeps no fields of its own, so disposing it only forces a full garbage
            // collection and then blocks until pending finalizers have run. Objects left over from
            // earlier builds are therefore finalized before the caller goes on.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Create a catalog if it doesn't exist. 
        /// Otherwise, add sheets in Excel to the catalog.
        /// </summary>
        /// <param name="ExcelFile">The full path of the excel file</param>
        /// <param name="CatalogFile">the full path of the catalog database</param>
        /// <param name="bNewDB">A flag to indicate if the DB should create or appended</param>
        public void BuildCatalog(string ExcelFile, string CatalogFile, bool bNewDB)
        {
            // A missing workbook makes the call return at once, before any catalog or dialog is
            // opened, and no exception is raised.
            if (!File.Exists(ExcelFile))
                return;

            //show progress
            Autodesk.ProcessPower.PnP3dCustomControlLibrary.ProgressDialog ProgressionDlg = null;
            // Declared outside the try so that the finally block can dispose it on every way out,
            // including the early return for a null catalog and the return for Cancel.
            XLWorkbook workbook = null;

            try
            {
                // This one workbook instance is handed to every PnPExcelSheetImportSource below,
                // so the file is opened once and shared by all sheets of the build.
                workbook = Autodesk.ProcessPower.Common.ExcelUtils.GetWorkbook(ExcelFile, false);
                List<string> sheets = Autodesk.ProcessPower.Common.ExcelUtils.GetSheets(workbook);

                PipePartCatalog destCatalog = null;
               // bNewDB chooses between CreateCatalog, which makes a fresh SQLite file from the
               // schema, and OpenCatalog, which yields null when the file is absent. A null
               // catalog ends the build at the next check without any message.
               if (bNewDB)
                {
                    destCatalog = CreateCatalog(CatalogFile); 
                }
                else
                {
                    destCatalog = OpenCatalog(CatalogFile);
                }
                if (destCatalog == null)
                    return;

                //get a list of all pk in family id
                PnPTable engineeringItemTable = destCatalog.Database.Tables["EngineeringItems"];
                // Collects every PartFamilyId already stored in EngineeringItems, so rows can be
                // compared against families that exist before this build. The Hashtable serves
                // only as a set: the keys matter and every value is null.
                System.Collections.Specialized.StringCollection PkList = new System.Collections.Specialized.StringCollection();
                PkList.Add("PartFamilyId");
                DataTable pkFamilyIDTable = engineeringItemTable.SelectDistinct(PkList,
                                                                                    null,
                                                                                      null);
                Hashtable tableFamilyIDs = new Hashtable();
                if (pkFamilyIDTable != null && pkFamilyIDTable.Rows.Count > 0)
                {
                    foreach (DataRow row in pkFamilyIDTable.Rows)
                    {
                        string PkID = row[0].ToString();
                        // Hashtable.Add throws on a repeated key. The distinct selection on
                        // PartFamilyId is what keeps each ID to a single row here.
                        tableFamilyIDs.Add(PkID, null);
                    }
                }

                //show progression dlg
                ProgressionDlg = new Autodesk.ProcessPower.PnP3dCustomControlLibrary.ProgressDialog();
                ProgressionDlg.Show();
                // Each sheet, PropertyEditor included, moves the bar by an equal share: 4 sheets
                // give 25 per ProgressStep. The divisor is a double, so an empty sheet list yields
                // infinity instead of a DivideByZeroException.
                ProgressionDlg.ProgressIncrement = 100 / ((double)sheets.Count);

                // The schema sheet is applied before any component sheet, so properties it adds to
                // a class already exist when parts of that class are filled in below. This List
                // lookup is case-sensitive, while the skip inside the loop ignores case.
                if (sheets.Contains(HelperUtils.PropertyEditor))
                {
                    ProgressionDlg.SetMainOperationText(Resources.IDS_CATALOGBUILD_UPDATINGCATALOGSCHEMA);
                    PnPExcelSheetImportSource importSrcPropertyEditor = new PnPExcelSheetImportSource(ExcelFile, HelperUtils.PropertyEditor, workbook);
                    // Prepare is called right after each import source is built and before
                    // getPropertyNames or Next are used on it. Every source in this file follows
                    // that order.
                    importSrcPropertyEditor.Prepare(null);
                    // The schema sheet is read to its last row here, so the loop below builds a
                    // new import source for every sheet instead of reusing this one.
                    UpdateCatalogSchema(ref destCatalog, importSrcPropertyEditor);
                    ProgressionDlg.ProgressStep();
                }

                Autodesk.ProcessPower.Common.PnPExcelSheetImportSource excelImportSource;
                // buildOption is declared outside the sheet loop. The dialog about existing
                // families is therefore shown at most once per BuildCatalog call, and its answer
                // holds for every later row and sheet of the same workbook.
                BuildOption buildOption = BuildOption.eNone;
                foreach (string sSheetName in sheets)
                {
                    // The PropertyEditor sheet was already applied above, so it is skipped here
                    // whatever its letter case.
                    if (string.Compare(sSheetName, HelperUtils.PropertyEditor, StringComparison.OrdinalIgnoreCase) == 0)
                        continue;

                    ProgressionDlg.SetMainOperationText(String.Format(Resources.IDS_CATALOGBUILD_BUILDINGCATALOG, sSheetName));

                    // A new import source per sheet starts reading at that sheet's first data row.
                    excelImportSource = new PnPExcelSheetImportSource(ExcelFile, sSheetName, workbook);
                    excelImportSource.Prepare(null);
                    System.Collections.Specialized.StringCollection headerNames = excelImportSource.getPropertyNames();
                    // A sheet without the class column is not treated as a component sheet and is
                    // skipped whole, with no report.
                    if (false == headerNames.Contains(HelperUtils.PnPClassName))
                        continue;
                  
                    // iSizeIndex counts every row read from this sheet, including rows later
                    // skipped for an empty class or a duplicate family. It is used only as the
                    // position index in the preview LISP output.
                    int iSizeIndex = 0;

                    /// Check version
                    if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION))
                    {
                        //move to the second line by default
                        excelImportSource.Next();
                    }
                    
                    //Variable used to remember the first added Part's Family
                    string firstPartFamilyID = string.Empty;
                    //Variable used to remember the first initiated Part's Family
                    //New assigned Part's Family will use it when "duplicate" is selected
                    string newFamilyID = string.Empty;

                    // Each Next moves to one data row. The indexer then reads that row's cell by
                    // column header, as text.
                    while (excelImportSource.Next())
                    {
                        try
                        {
                            iSizeIndex++;
                            // A row with an empty class is skipped, but iSizeIndex has already
                            // been counted for it.
                            string sClass = excelImportSource[HelperUtils.PnPClassName].ToString();
                            if (string.IsNullOrEmpty(sClass))
                                continue;
                            
                            // The part is created before the family check. A row that ends in
                            // continue never reaches AddPart, so its part is dropped.
                            Part curPart = destCatalog.NewPart(sClass);
                            // newFamilyID is read only while it is still empty, which in practice
                            // means the first row of the sheet that has a class. Every later row
                            // in the same sheet reuses that value, so one sheet forms one family.
                            // Example: rows whose family cells hold A, B and C all get A.
                            if (string.IsNullOrEmpty(newFamilyID))
                                newFamilyID = excelImportSource[HelperUtils.PartFamilyId].ToString();

                            // An empty family cell on that first row gives the whole sheet a
                            // freshly generated GUID instead.
                            if (string.IsNullOrEmpty(newFamilyID))
                                newFamilyID = Guid.NewGuid().ToString();

                            // This branch runs when the sheet's family already exists in the
                            // catalog, or when an earlier sheet in this build added the same ID.
                            if (tableFamilyIDs.Contains(newFamilyID))
                            {
                                if (buildOption.Equals(BuildOption.eNone))
                                {
                                    // The wait cursor is cleared while the modal dialog is open
                                    // and restored as soon as the user has chosen.
                                    Mouse.OverrideCursor = null;
                                    CatalogBuildOptionDlg opDlg = new CatalogBuildOptionDlg();
                                    opDlg.ShowDialog();
                                    buildOption = opDlg.Option;
                                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                                }

                                // With eAddNew the row is skipped. Existing families stay
                                // untouched, and every row of a sheet whose family is already
                                // present is left out.
                                if (buildOption.Equals(BuildOption.eAddNew))
                                {
                                    continue;
                                }
                                else if (buildOption.Equals(BuildOption.eDuplicate))
                                {
                                    // The first clash in a sheet creates one new GUID and adds it
                                    // to the set. Later rows of the same sheet then clash with
                                    // that new GUID and take the else path to reuse it, so the
                                    // whole sheet still becomes one new family. firstPartFamilyID
                                    // is declared per sheet, so each sheet gets its own new
                                    // family.
                                    if (string.IsNullOrEmpty(firstPartFamilyID))
                                    {
                                        //New distinguished family ID
                                        firstPartFamilyID = Guid.NewGuid().ToString();
                                        //Assign the duplicated content to 
                                        //the new family
                                        newFamilyID = firstPartFamilyID;
                                        //remember
                                        tableFamilyIDs.Add(newFamilyID, null);
                                    }
                                    else
                                    {
                                        //If we we already have a new
                                        //family, reuse it
                                        newFamilyID = firstPartFamilyID;
                                    }
                                }
                                else if (buildOption.Equals(BuildOption.eUpdate))
                                {
                                    //clear all the parts with this id
                                    PartQueryResults queryResults = destCatalog.SelectPartsByFamilyGuid(sClass, newFamilyID);
                                    // Every existing part of this class that has the family GUID
                                    // is deleted, and the deletions are committed before the new
                                    // rows go in. The ID is then removed from the set, so the
                                    // remaining rows of the sheet skip this branch and the old
                                    // parts are cleared only once.
                                    Part partResult = null;
                                    while ((partResult = queryResults.NextPart()) != null)
                                    {
                                        partResult.Delete();
                                    }
                                    destCatalog.AcceptChanges();
                                    //update the database
                                    tableFamilyIDs.Remove(newFamilyID);
                                }
                                else if (buildOption.Equals(BuildOption.eCancel))
                                {
                                    // Cancel calls RejectChanges, closes the catalog and returns.
                                    // Returning from inside try still runs finally, which closes
                                    // the progress dialog and disposes the workbook.
                                    destCatalog.RejectChanges();
                                    destCatalog.Close();
                                    return;
                                }
                            }

                            // This is set only after the duplicate handling, because that handling
                            // may replace newFamilyID with a fresh GUID.
                            curPart[HelperUtils.PartFamilyId] = newFamilyID;

                            ///Check if this class is a content of AutoCAD
                            if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DwgPath))
                            {
                                // The geometry source is chosen by which columns the sheet has,
                                // tested in this order: DwgPath means block geometry, then
                                // ScriptPath, then ShapeName. A sheet with none of these columns
                                // adds no parts, because every row reaches the continue at the end
                                // of the chain.
                                curPart.Geometry.Domain = "BLK";
                                string sBlockName = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.BlockName].ToString();
                                string sDwgPath = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DwgPath].ToString();

                                if (!string.IsNullOrEmpty(sBlockName) &&
                                    !string.IsNullOrEmpty(sDwgPath))
                                {
                                    ///copy dwg file
                                    string CatalogDirectory = Path.GetDirectoryName(CatalogFile);
                                    // Drawings are copied into a DWG folder under a directory
                                    // named after the catalog file. Example: C:\Cat\Pipes.db gives
                                    // C:\Cat\Pipes\DWG.
                                    string CatalogName = Path.GetFileNameWithoutExtension(CatalogFile);
                                    string strDirPath = Path.Combine(CatalogDirectory, CatalogName + "\\DWG");
                                    if (!Directory.Exists(strDirPath))
                                    {
                                        // The folder is created on first use. Later rows and
                                        // sheets find it already there.
                                        Directory.CreateDirectory(strDirPath);
                                    }

                                    // A part GUID is assigned here, before the port step, because
                                    // GenerateFamilyDwgFile takes it as an argument. The port step
                                    // below then reuses it as the first port's SizeRecordId.
                                    if (string.IsNullOrEmpty(curPart.PartGuid))
                                    {
                                        curPart.PartGuid = Guid.NewGuid().ToString();
                                    }
                                    // This runs only when both the block name and the drawing path
                                    // cells are filled. Otherwise the part keeps the BLK domain
                                    // and no drawing file is produced for it.
                                    HelperUtils.GenerateFamilyDwgFile(curPart.PartFamilyID, sDwgPath, sBlockName, curPart.PartGuid,
                                                                      strDirPath);
                                }
                            }
                            else if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ScriptPath))
                            {
                                // Script-based content stores the shape name as the geometry
                                // template and a name=value parameter string built from the row.
                                curPart.Geometry.Domain = "P3D";
                                string sTemplateshape = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName].ToString();
                                curPart[HelperUtils.ContentGeometryTemplate] = sTemplateshape;
                                string sScriptName = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ScriptPath].ToString();
                                string sScriptPara = excelImportSource[HelperUtils.ContentGeometryParamDefinition].ToString();
                                // The parameter definition cell lists column names separated by
                                // commas. Each name that is also a header becomes name=value from
                                // this row. Example: "L,D" with L=10 and D=5 gives "L=10,D=5".
                                // Names with no matching column are dropped, and an empty cell
                                // still yields "L=".
                                string[] scriptParamList = sScriptPara.Split(',');
                                string scriptParamString = string.Empty;
                                foreach (string param in scriptParamList)
                                {
                                    if (headerNames.Contains(param))
                                    {
                                        scriptParamString += param + "=" + excelImportSource[param].ToString() + ",";
                                    }
                                }

                                // Removes the comma left after the last pair. When nothing
                                // matched, the string stays empty and is stored that way.
                                scriptParamString = scriptParamString.TrimEnd(',');
                                curPart[HelperUtils.ContentGeometryParamDefinition] = scriptParamString;

                                //for preview
                                if (StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BCreateLispFiles)
                                {
                                    // The preview file is kept per sheet, and iSizeIndex decides
                                    // how far this row's shape is shifted in it.
                                    CreateACADPreviewLisp(CatalogFile, sSheetName, sTemplateshape, scriptParamString, iSizeIndex);
                                }
                            }
                            else if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName))
                            {
                                // Unlike the script branch, this branch trims commas from both
                                // ends of the definition before splitting and leaves out
                                // parameters whose cell is null or empty. Example: ",L,D," with
                                // L=10 and D empty gives "L=10".
                                curPart.Geometry.Domain = "P3D";
                                string sTemplateshape = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName].ToString();
                                curPart[HelperUtils.ContentGeometryTemplate] = sTemplateshape;
                                char chScriptSplit = ',';
                                string sScriptPara = excelImportSource[HelperUtils.ContentGeometryParamDefinition].ToString();
                                sScriptPara = sScriptPara.Trim(chScriptSplit);
                                string[] scriptParamList = sScriptPara.Split(chScriptSplit);
                                string scriptParamString = string.Empty;
                                foreach (string param in scriptParamList)
                                {
                                    if (headerNames.Contains(param) &&
                                        excelImportSource[param] != null &&
                                        !string.IsNullOrEmpty(excelImportSource[param].ToString()))
                                    {
                                        scriptParamString += param + "=" + excelImportSource[param].ToString() + ",";
                                    }
                                }
                                scriptParamString = scriptParamString.TrimEnd(',');
                                curPart[HelperUtils.ContentGeometryParamDefinition] = scriptParamString;

                                //for preview
                                if (StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BCreateLispFiles)
                                {
                                    CreateACADPreviewLisp(CatalogFile, sSheetName, sTemplateshape, scriptParamString, iSizeIndex);
                                }
                            }
                            else
                            {
                                // Rows in a sheet without any geometry column are not added to the
                                // catalog.
                                continue;
                            }

                            //(4) build iso sym definition string
                            String sISOckey = String.Empty;
                            // SKEY and TYPE are read only when their columns exist. A missing
                            // column counts the same as an empty cell.
                            if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Skey))
                            {
                                sISOckey = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Skey].ToString();
                            }

                            String sISOType = String.Empty;
                            if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Type))
                            {
                                sISOType = excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Type].ToString();
                            }

                            //(5) build iso sym definition string
                            String symDef = String.Empty;
                            if (!String.IsNullOrEmpty(sISOckey))
                            {
                                // The ISO symbol definition joins the two values. Both present
                                // give "SKEY=k,TYPE=t", one alone gives only its own pair, and
                                // neither gives an empty string, which is still written to the
                                // part.
                                symDef = "SKEY=" + sISOckey;
                            }

                            if (!String.IsNullOrEmpty(sISOType))
                            {
                                if (!string.IsNullOrEmpty(symDef))
                                {
                                    symDef = symDef + ",TYPE=" + sISOType;
                                }
                                else
                                {
                                    symDef = "TYPE=" + sISOType;
                                }
                            }
                            curPart[HelperUtils.ContentIsoSymbolDefinition] = symDef;

                            //(6) Set the port count
                            int nPortCount = -1;
                            // int.TryParse writes 0 to its out parameter on failure, so the -1
                            // start value never survives. An empty or non-numeric cell stores 0
                            // ports and leads to the no-port branch below.
                            int.TryParse(excelImportSource[HelperUtils.ConnectionPortCount].ToString(), out nPortCount);
                            curPart[HelperUtils.ConnectionPortCount] = nPortCount;

                            //(7) create size
                            if (nPortCount > 0)
                            {
                                // Ports are named S1 to Sn to match the _S1 to _Sn column suffixes
                                // read later. S1 takes the part GUID when one exists, as set by
                                // the DWG branch, and every other port gets a new GUID. If the
                                // part still has no GUID, it takes S1's. The part GUID therefore
                                // always equals S1's SizeRecordId. Example: 2 ports and no GUID
                                // yet give S1=g1, S2=g2 and PartGuid=g1.
                                for (int i = 1; i <= nPortCount; i++)
                                {
                                    Port newPort = curPart.NewPort("S" + i.ToString());
                                    if (i == 1)
                                    {
                                        if (!string.IsNullOrEmpty(curPart.PartGuid))
                                        {
                                            newPort[HelperUtils.SizeRecordId] = curPart.PartGuid;
                                        }
                                        else
                                        {
                                            newPort[HelperUtils.SizeRecordId] = Guid.NewGuid().ToString();
                                        }
                                    }
                                    else
                                    {
                                        newPort[HelperUtils.SizeRecordId] = Guid.NewGuid().ToString();
                                    }

                                    if (string.IsNullOrEmpty(curPart.PartGuid))
                                    {
                                        curPart.PartGuid = newPort[HelperUtils.SizeRecordId].ToString();
                                    }
                                    curPart.Ports.Add(newPort);
                                }
                            }
                            else
                            {
                                // A part without ports still gets its own GUID here. Only
                                // ValveActuator rows also get a port to carry it.
                                if (string.IsNullOrEmpty(curPart.PartGuid))
                                    curPart.PartGuid = Guid.NewGuid().ToString();

                                //for actuator, we need to create an unused port to hold the guid in DB
                                if (string.Compare(sClass, "ValveActuator", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // The single port is named S1, like the first port of any
                                    // other part.
                                    Port newPort = curPart.NewPort("S1");
                                    newPort[HelperUtils.SizeRecordId] = curPart.PartGuid;
                                    curPart.Ports.Add(newPort);
                                }
                            }

                            //(8) process extra stuff for those comp whose size driving is only dia
                            bool bPipeSizeDrivingType = false;
                            // A PortName_S-ALL column marks a sheet where one set of _S-ALL
                            // columns describes every port, instead of one set of columns per
                            // port.
                            if (headerNames.Contains(HelperUtils.PortName + "_S-ALL"))
                                bPipeSizeDrivingType = true;

                            // Three name lists from the catalog decide which headers get written:
                            // specPortPn for port columns, specPn for part columns, and
                            // specPortPropertyNames only for the PartCategory case. A header found
                            // in none of them is ignored.
                            StringCollection specPortPropertyNames = destCatalog.GetPartPropertyNames(sClass, false, false);
                            StringCollection specPn = destCatalog.GetPartPropertyNames(sClass, false, true);
                            StringCollection specPortPn = destCatalog.GetPortPropertyNames(sClass, true);
                            
                            foreach (string header in headerNames)
                            {
                                string PropName = string.Empty;
                                int Portindex = -1;
                                // Header to property mapping. In S-ALL mode, only headers ending
                                // in _S-ALL count and the suffix is stripped: EndType_S-ALL
                                // becomes EndType. Otherwise the first suffix _S1 to _Sn that the
                                // header ends with gives both the name and the port: EndType_S2
                                // becomes EndType on port 2. Any other header leaves PropName
                                // empty and goes to the part-level branch.
                                if (bPipeSizeDrivingType)
                                {
                                    if (header.EndsWith("_S-ALL", StringComparison.Ordinal))
                                        PropName = header.Replace("_S-ALL", string.Empty);
                                }
                                else
                                {
                                    for (int i = 1; i <= nPortCount; ++i)
                                    {
                                        if (header.EndsWith("_S" + i.ToString(), StringComparison.Ordinal))
                                        {
                                            PropName = header.Replace("_S" + i.ToString(), string.Empty);
                                            Portindex = i;
                                            break;
                                        }
                                    }
                                }

                                if (!String.IsNullOrEmpty(PropName))
                                {
                                    if (string.Compare(PropName, HelperUtils.PortName, StringComparison.OrdinalIgnoreCase) != 0 && // the port name will be automatically created
                                        string.Compare(PropName, HelperUtils.SizeRecordId, StringComparison.OrdinalIgnoreCase) != 0 && // the guid will be generated by dll
                                        specPortPn.Contains(PropName))
                                    {
                                        // In S-ALL mode the one cell value is converted and copied
                                        // to each port from S1 to Sn. With 0 ports nothing is
                                        // written.
                                        if (bPipeSizeDrivingType)
                                        {
                                            for (int i = 1; i <= nPortCount; ++i)
                                            {
                                                Port newPort = curPart.Ports["S" + i.ToString()];
                                                object objPropertyValue = null;
                                                PartProperty propDesc = newPort.GetPropertyDesc(PropName);
                                                // A value that does not convert to the property's
                                                // type leaves that port property unset, and no error
                                                // is raised.
                                                if (ConvertValueToPropertyType(out objPropertyValue, excelImportSource[header], propDesc.Type))
                                                    newPort[PropName] = objPropertyValue;
                                            }

                                        }
                                        else
                                        {
                                            // Outside S-ALL mode a non-empty PropName means the
                                            // suffix loop set Portindex to a value from 1 to
                                            // nPortCount. The port is looked up by the same S-name
                                            // it was created with.
                                            if (Portindex >= 0 && Portindex <= nPortCount)
                                            {
                                                Port newPort = curPart.Ports["S" + Portindex.ToString()];
                                                if (newPort != null)
                                                {
                                                    object objPropertyValue = null;
                                                    PartProperty propDesc = newPort.GetPropertyDesc(PropName);
                                                    if (ConvertValueToPropertyType(out objPropertyValue, excelImportSource[header], propDesc.Type))
                                                        newPort[PropName] = objPropertyValue;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Columns already handled above are not copied again as plain
                                    // part properties: the class, the family ID, the geometry
                                    // sources, SKEY and TYPE. The family ID on the part comes from
                                    // newFamilyID, not from the cell.
                                    if (string.Compare(header, HelperUtils.PnPClassName, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, HelperUtils.PartFamilyId, StringComparison.OrdinalIgnoreCase) != 0 && // the part family id will be generated by dll
                                        string.Compare(header, HelperUtils.PartFamilyId, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DwgPath, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ScriptPath, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Skey, StringComparison.OrdinalIgnoreCase) != 0 &&
                                        string.Compare(header, Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Type, StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                        // A header is written to the part when it is a part
                                        // property of the class. The one other case is
                                        // PartCategory, which is accepted when it appears in the
                                        // other catalog list.
                                        if (specPn.Contains(header) ||
                                            (string.Compare(header, HelperUtils.PartCategory, StringComparison.OrdinalIgnoreCase) == 0 &&
                                             specPortPropertyNames.Contains(header)))
                                        {
                                            object objPropertyValue = null;
                                            PartProperty propDesc = curPart.GetPropertyDesc(header);
                                            // The conversion runs before the Pipe weight check,
                                            // but its result is stored only when that check does
                                            // not skip the header.
                                            bool bConvertType = ConvertValueToPropertyType(out objPropertyValue, excelImportSource[header], propDesc.Type);

                                            //Don't enable pipe WeightUnit, leave it empty           
                                      
                                            if (string.Compare(header, HelperUtils.Weight, StringComparison.OrdinalIgnoreCase) == 0 &&
                                                string.Compare(sClass, "Pipe", StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                // This continue moves on to the next header, not to
                                                // the next row.
                                                continue;
                                            }

                                            // A failed conversion leaves the property at whatever
                                            // value the new part already had.
                                            if (bConvertType)
                                                curPart[header] = objPropertyValue;
                                        }
                                    }
                                }
                            }

                            #region Encoding

                            // For Pipe parts whose class has LinearWeightUnit, the WeightUnit
                            // value copied above is cut down to its mass unit. "LB/FT" gives "LB"
                            // and "KG/M" gives "KG". Any other text, lower-case forms included,
                            // becomes an empty string. A null value is left as it is.
                            if (string.Compare(sClass, "Pipe", StringComparison.OrdinalIgnoreCase) == 0 && 
                                specPn.Contains(HelperUtils.LinearWeightUnit) &&
                                specPn.Contains(HelperUtils.LinearWeightUnit))
                                {
                                    object objLWU = curPart[HelperUtils.WeightUnit];
                                    if (objLWU != null)
                                    {
                                        string strLWU= objLWU.ToString();
                                        if (strLWU.Equals("LB/FT") || strLWU.Equals("KG/M"))
                                        {
                                            curPart[HelperUtils.WeightUnit] = strLWU.Substring(0, 2);
                                        }
                                        else 
                                        {
                                          curPart[HelperUtils.WeightUnit] = string.Empty; 
                                        }
                                    } 
                                }

                            #endregion

                            // Parts are added one at a time, but the catalog is committed only
                            // once, after all sheets are done.
                            destCatalog.AddPart(curPart);

                            // try to create a long desc for this part
                            if (StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.BAutoCreateLongDesc)
                            {
                                // The long-description styles are read from the global settings
                                // and parsed again for every row. The same styles therefore apply
                                // to every sheet of the build.
                                string strFamilyLongDescFormatStyle = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.FamilyLongDescStyle;
                                string strSizeLongDescFormatStyle = StaticGlobalSetting.GlobalSettingInfo.BuildCatalogDefaults.SizeLongDescStyle;
                                LongDescriptionStyle familyLongDescStyle = HelperUtils.GetLongDescriptionStyle(strFamilyLongDescFormatStyle);
                                LongDescriptionStyle sizeLongDescStyle = HelperUtils.GetLongDescriptionStyle(strSizeLongDescFormatStyle);

                                HelperUtils.UpdateLongDescription(familyLongDescStyle,
                                                                  sizeLongDescStyle,
                                                                  curPart,
                                                                  destCatalog);
                            }

                            // When the class has a size long description and the value is filled,
                            // the progress sub-text shows it. Otherwise it shows the SizeRecordId.
                            if (specPn.Contains(HelperUtils.PartSizeLongDesc))
                            {
                                if (curPart[HelperUtils.PartSizeLongDesc] != null &&
                                    !string.IsNullOrEmpty(curPart[HelperUtils.PartSizeLongDesc].ToString()))
                                {
                                    ProgressionDlg.SetSubOperationText(curPart[HelperUtils.PartSizeLongDesc].ToString());
                                }
                                else
                                {
                                    ProgressionDlg.SetSubOperationText(curPart[HelperUtils.SizeRecordId].ToString());
                                }
                            }

                        }
                        catch
                        {
                            // Any exception while building a row skips only that row. The part is
                            // not added and nothing is shown, so a build can finish with fewer
                            // parts than data rows.
                            continue;
                        }
                    }
                    // After the sheet, its family ID is added to the set. A later sheet with the
                    // same ID then meets the duplicate handling, with the option already chosen.
                    // After eUpdate, which removed the ID, this puts it back.
                    if (!String.IsNullOrEmpty(newFamilyID) &&
                        tableFamilyIDs.Contains(newFamilyID) == false)
                    {
                        tableFamilyIDs.Add(newFamilyID, null);
                    }
                    ProgressionDlg.ProgressStep();
                }

                // All parts from all sheets are committed together and the catalog is closed. The
                // return still passes through finally.
                destCatalog.AcceptChanges();
                destCatalog.Close();
                return;
            }
            catch (Exception ex)
            {
                // The failure goes on to the caller once the progress dialog and workbook are
                // released below.
                throw;
            }
            finally
            {
                // This runs on success, on Cancel, for a null catalog and when an exception is
                // thrown. ProgressionDlg is still null when the build stops before the dialog was
                // created.
                if (ProgressionDlg != null)
                {
                    ProgressionDlg.ProgressStepComplete();
                    ProgressionDlg.Close();
                }
                // The workbook stays open for the whole build, because every import source reads
                // through it.
                if (workbook != null)
                    workbook.Dispose();
            }
        }

        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);

        /// <summary>
        /// When updating the catalog, need to update the catalog schema first
        /// </summary>
        /// <returns></returns>
        private bool UpdateCatalogSchema(ref PipePartCatalog catalog, PnPExcelSheetImportSource importSrcPropertyEditor)
        {
            // The method's effect is the properties it adds to the catalog. bDone stays false on
            // every path, and BuildCatalog does not read the result.
            bool bDone = false;
            if (null == importSrcPropertyEditor ||null == catalog)
                return bDone;

            //Property name, property display name, property type, property length, property default value.
            System.Collections.Specialized.StringCollection headerNames = importSrcPropertyEditor.getPropertyNames();
            if (null == headerNames)
                return bDone;

            // All six columns must be present. If any is missing, no row is read and the schema is
            // left as it was.
            if (false == headerNames.Contains(HelperUtils.ClassName) ||
                false == headerNames.Contains(HelperUtils.PropertyName) ||
                false == headerNames.Contains(HelperUtils.PropertyDisplayName) ||
                false == headerNames.Contains(HelperUtils.PropertyType) ||
                false == headerNames.Contains(HelperUtils.PropertyLength) ||
                false == headerNames.Contains(HelperUtils.PropertyDefaultValue))
                return bDone;

            // Each row describes one property to add to the class named in ClassName. A row is
            // skipped without notice when it lacks the class or property name, when its type is
            // not recognised by ConvertStringToType, when its length is not an integer, or when
            // AddPartProperty throws for it.
            while (importSrcPropertyEditor.Next())
            {
                try
                {
                    if (string.IsNullOrEmpty(importSrcPropertyEditor[HelperUtils.ClassName]))
                        continue;
                    
                    PartProperty newProperty = new PartProperty();
                    if (string.IsNullOrEmpty(importSrcPropertyEditor[HelperUtils.PropertyName]))
                        continue;
                    
                    newProperty.Name = importSrcPropertyEditor[HelperUtils.PropertyName];
                    // An empty display name falls back to the property name.
                    if (string.IsNullOrEmpty(importSrcPropertyEditor[HelperUtils.PropertyDisplayName]))
                        newProperty.DisplayName = importSrcPropertyEditor[HelperUtils.PropertyName];
                    else
                        newProperty.DisplayName = importSrcPropertyEditor[HelperUtils.PropertyDisplayName];
                    Type objectType;
                    // Type text such as "String", "int" or "System.Int32" is accepted. Anything
                    // ConvertStringToType cannot resolve skips the row.
                    if (ConvertStringToType(out objectType, importSrcPropertyEditor[HelperUtils.PropertyType]))
                    {
                        newProperty.Type = objectType;
                    }

                    else
                        continue;

                    int nLength = -1;
                    // The length must parse as an integer. "32" gives 32, while "32.0" or an empty
                    // cell skips the row.
                    if (int.TryParse(importSrcPropertyEditor[HelperUtils.PropertyLength], out nLength))
                    {
                        newProperty.Length = nLength;
                    }
                    else
                        continue;
                    // The default value is stored as the raw cell text, even when that text is
                    // empty.
                    newProperty.DefaultValue = importSrcPropertyEditor[HelperUtils.PropertyDefaultValue];


                    // Properties are added one row at a time. A class listed on several rows gets
                    // several properties.
                    catalog.AddPartProperty(importSrcPropertyEditor[HelperUtils.ClassName], newProperty);
                }
                catch
                {
                    continue;
                }
            }
            return bDone;
        }

        /// <summary>
        /// Conver a string to a Type object
        /// </summary>
        /// <param name="objectType">Type of the output convert object out put</param>
        /// <param name="stringInput">The input string</param>
        /// <returns>True if convert sucessfully, false if failed</returns>
        public static bool ConvertStringToType(out Type objectType, string stringInput)
        {
            bool bResult = false;
            objectType = null;
            try
            {
                // Type.GetType needs a namespace-qualified name. Short names such as "String" or
                // "int" return null here and fall through to the name table below. Any exception
                // from GetType is swallowed and treated the same way.
                objectType = Type.GetType(stringInput);
            }
            catch
            {
            }

            // if not found, guess from string name
            if (objectType == null)
            {
                bResult = true; // use this to indicate a guess
                // try system properties
                if (string.Compare(stringInput, "String", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.String);
                else if (string.Compare(stringInput, "Int16", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.Int16);
                else if (string.Compare(stringInput, "Int", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(stringInput, "Int32", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.Int32);
                else if (string.Compare(stringInput, "Double", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(stringInput, "Float", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.Single);
                else if (string.Compare(stringInput, "Boolean", StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(stringInput, "Bool", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.Boolean);
                else if (string.Compare(stringInput, "Guid", StringComparison.OrdinalIgnoreCase) == 0)
                    objectType = typeof(System.Guid);
                else
                    bResult = false;

            }
            else
                bResult = true;

            // true means objectType is set, either by Type.GetType or by the table, which matches
            // case-insensitively ("bool" gives Boolean). false leaves objectType null.
            return bResult;
        }

        /// <summary>
        /// Converts the text of one cell to a catalog property's CLR type, choosing the branch by
        /// the type's simple Name. It returns true only when the value may be stored. On false
        /// every caller writes nothing, so the output then does not matter.
        /// </summary>
        private static bool ConvertValueToPropertyType(out object sOutputPropertyValue, string sInputPropertyValue, Type tDestPropertyType)
        {
            bool bResult = false;

            sOutputPropertyValue = null;
            // String properties take the cell text unchanged, empty text included, and always
            // succeed.
            if (string.Compare("String", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                bResult = true;
                sOutputPropertyValue = sInputPropertyValue;
            }
            else if (string.Compare("bool", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0 ||
                     string.Compare("boolean", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Booleans are first tried as an integer, so "1" gives true, "0" gives false and
                // any other integer gives true. Otherwise Convert.ToBoolean accepts "True" or
                // "false" in any letter case. Text matching neither leaves the output null and
                // returns false.
                bool bIsInt = false;
                int nValue = -1;
                try
                {
                    nValue = Convert.ToInt32(sInputPropertyValue);
                    bIsInt = true;
                }
                catch
                {

                }
                try
                {
                    if (bIsInt)
                        sOutputPropertyValue = Convert.ToBoolean(nValue);
                    else
                        sOutputPropertyValue = Convert.ToBoolean(sInputPropertyValue);
                    bResult = true;
                }
                catch
                {
                }
            }
            else if (string.Compare("Int", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0 ||
                     string.Compare("Int16", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0 ||
                     string.Compare("Int32", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0 ||
                     string.Compare("Int64", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                int nValue;
                // All four integer type names are parsed into Int32, so text outside the Int32
                // range fails. On failure nValue is 0, and the false result keeps that 0 from
                // being stored.
                bResult = int.TryParse(sInputPropertyValue, out nValue);
                sOutputPropertyValue = nValue;
            }
            else if (string.Compare("Double", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                double dbValue;
                // Doubles go through HelperUtils.ConvertToDoubleByCurrentCulture, and its bool
                // result is returned as it is.
                bResult = HelperUtils.ConvertToDoubleByCurrentCulture(sInputPropertyValue, out dbValue);
                sOutputPropertyValue = dbValue;
            }
            else if (string.Compare("Guid", tDestPropertyType.Name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                Guid gValue;
                // Guid text must be in a form that Guid.TryParse accepts. On failure Guid.Empty is
                // output together with false.
                bResult = Guid.TryParse(sInputPropertyValue, out gValue);
                sOutputPropertyValue = gValue;
            }

            // A type that matches no branch, such as DateTime, returns false with a null output.
            return bResult;
        }

        /// <summary>
        /// Create preview lsp file
        /// </summary>
        private void CreateACADPreviewLisp(string CatalogFile, string SheetName, string ScriptName, string ParamString, int PartNum)
        {
            // Preview scripts go into a PreviewLisps folder next to the catalog file. There is one
            // .lsp file per sheet, named after the sheet, with one drawing call per part row.
            string LispDir = Path.Combine(Path.GetDirectoryName(CatalogFile), "PreviewLisps");
            if (!Directory.Exists(LispDir))
            {
                Directory.CreateDirectory(LispDir);
            }

            string LispFileName = SheetName + ".lsp";
            string LispFilepath = Path.Combine(LispDir, LispFileName);

            StreamWriter sw = null;

            // Whether the file exists decides the branch. The first row of a sheet writes the load
            // command and the first call, and each later row appends to it. A file left from an
            // earlier build is therefore appended to, not replaced.
            if (File.Exists(LispFilepath))
            {          
                sw = new StreamWriter(LispFilepath, true);
                // Before the next shape is drawn, the most recently drawn entity is moved along X
                // by (PartNum - 1) * 100. Row 3 moves it by 200, written as "200,0,0", so
                // successive shapes do not sit on top of each other.
                double posDelt = (PartNum - 1) * 100;
                sw.WriteLine("(command \"_.move\" (entlast) \"\" \"0,0,0\" \"" + posDelt + ",0,0\")");
                // Both strings are escaped, so quotes or backslashes in a shape name or parameter
                // cannot end the LISP string early.
                sw.WriteLine("(testacpscript1 \"" + EscapeLispString(ScriptName) + "\" \"" + EscapeLispString(ParamString) + "\")");
            }
            else
            {
                // A new file starts by loading the adapter module that defines the test command
                // used on the next line.
                sw = new StreamWriter(LispFilepath);
                sw.WriteLine("(arxload \"PnP3dACPAdapter.arx\")");
                sw.WriteLine("(testacpscript1 \"" + EscapeLispString(ScriptName) + "\" \"" + EscapeLispString(ParamString) + "\")");
            }

            // Each call opens and closes the file, so every row's lines are written out before the
            // next row is processed.
            sw.Close();
        }

        private static string EscapeLispString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Backslashes are doubled before quotes are escaped, so the backslash added in front
            // of a quote is not doubled again. Example: a"b\c becomes a\"b\\c. Null or empty input
            // is returned unchanged.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Create or replace a new catalog. Before call this function, you need to be lock on the catalog first
        /// so that no other will doing the writing
        /// </summary>
        /// <param name="ExcelFiles">A list of excel files</param>
        /// <param name="catalogFile">The catalog to be created</param>
        public void SaveAsNewCatalog(string[]ExcelFiles, string catalogFile)
        {
            // Only the first file creates the database, and every later file is built into it with
            // bNewDB false. Three files give one create and two appends.
            bool bCreateNewDB = true;
            foreach (string file in ExcelFiles)
            {
                // A missing file ends the loop at that point. Files before it are already built
                // into the catalog, and later files are not tried.
                if (!File.Exists(file))
                    return;

                if (bCreateNewDB)
                {
                    BuildCatalog(file, catalogFile, true);
                    bCreateNewDB = false;
                }
                else
                {
                    BuildCatalog(file, catalogFile, false);
                }
                    
            }
        }

        /// <summary>
        /// Appends each workbook in order to an existing catalog through BuildCatalog, stopping at
        /// the first missing workbook. If the catalog file does not exist, each BuildCatalog call
        /// returns without doing anything.
        /// </summary>
        public void AddToExistingCatalog(string[]ExcelFiles, string catalogFile)
        {
            foreach (string file in ExcelFiles)
            {
                if (!File.Exists(file))
                    return;
                BuildCatalog(file, catalogFile, false);
            }
        }

        public MultiExcelReport ValidateExcelFiles(string[] ExcelFiles)
        {
            // Validation only reads the workbooks and writes no catalog. It yields one ExcelReport
            // per file inside a MultiExcelReport, sorting each finding into errors or warnings as
            // the checks below decide.
            Autodesk.ProcessPower.PnP3dCustomControlLibrary.ProgressDialog ProgressionDlg = new Autodesk.ProcessPower.PnP3dCustomControlLibrary.ProgressDialog();
            ProgressionDlg.Show();
            ProgressionDlg.SetMainOperationText(Resources.IDS_TIP_VALIDATING);

            MultiExcelReport multiReports = new MultiExcelReport();

            foreach (string ExcelFile in ExcelFiles)
            {
                ExcelReport singleReport = new ExcelReport(ExcelFile);
                // A missing file still gets a report, holding one error whose message has the path
                // appended.
                if (!File.Exists(ExcelFile))
                {
                    Issue vIssue = new Issue(Resources.IDS_VALIDATION_NO_FILE + ExcelFile);
                    singleReport.Errors.Add(vIssue);
                    multiReports.Reports.Add(singleReport);
                    continue;
                }// end of if the xml file doesn't exist


                // The using block disposes each workbook before the next file is opened.
                using (XLWorkbook workbook = Autodesk.ProcessPower.Common.ExcelUtils.GetWorkbook(ExcelFile, false))
                {
                List<string> sheets = Autodesk.ProcessPower.Common.ExcelUtils.GetSheets(workbook);
                // A file with no sheets moves on before its report is added, so it gets no entry
                // in the result.
                if (null == sheets || sheets.Count <= 0)
                    continue;


                // Per-file counters that fill ResultSummary at the end. dbFamilyNum counts
                // component sheets and nPartNum counts the non-blank rows read from them.
                double dbFamilyNum = 0;
                int nPartNum = 0;
                int nValveActNum = 0;
                int nCustomScriptNum = 0;
                int nBlockGraphicDEpenNum = 0;

                // The bar share is recomputed for each file: 5 sheets give 20 per ProgressStep.
                ProgressionDlg.ProgressIncrement = 100 / ((double)sheets.Count);
                //Validate each sheet
                foreach (string sSheetName in sheets)
                {
                    //Ignore catalog sheet
                    if (string.Compare(sSheetName, PnP3dExportManager.CatalogDataFlag, StringComparison.OrdinalIgnoreCase) == 0)
                        continue;

                    // The catalog data sheet was skipped above. A sheet whose Prepare throws is
                    // reported as invalid and not read any further.
                    PnPExcelSheetImportSource excelImportSource = new PnPExcelSheetImportSource(ExcelFile, sSheetName, workbook);
                    try
                    {
                        excelImportSource.Prepare(null);
                    }
                    catch (Exception)
                    {
                        Issue IssueInvalidSheet = new Issue(Resources.IDS_VALIDATION_INVALID_SHEET + ExcelFile);
                        IssueInvalidSheet.RelatedFamiles.Add(sSheetName);
                        singleReport.Errors.Add(IssueInvalidSheet);
                        continue;
                    }

                    // The PropertyEditor sheet is checked for its own columns instead of the
                    // component rules, and it adds nothing to the family or part counts.
                    if (string.Compare(sSheetName, HelperUtils.PropertyEditor, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        //Validate property editor
                        ValidatePropertyEditorSheet(ref excelImportSource, ref singleReport);
                        continue;
                    }

                    System.Collections.Specialized.StringCollection headerNames = excelImportSource.getPropertyNames();
                    // Any other sheet without the class column is reported as an error, while
                    // BuildCatalog skips such a sheet without notice.
                    if (false == headerNames.Contains(HelperUtils.PnPClassName))
                    {
                        Issue IssueInvaliSheet = new Issue(Resources.IDS_VALIDATION_INVALID_SHEET + ExcelFile);
                        IssueInvaliSheet.RelatedFamiles.Add(sSheetName);
                        singleReport.Errors.Add(IssueInvaliSheet);
                        continue;
                    }

                    //valide component shet
                    dbFamilyNum++;

                    // specPn here is the sheet's own header list, not a catalog list as in
                    // BuildCatalog. It drives the blank-row test and the DesignStd check.
                    StringCollection specPn = excelImportSource.getPropertyNames();
                    if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION))
                    {
                        //move to the second line by default
                        excelImportSource.Next();
                    }
                    while (excelImportSource.Next())
                    {
                        //stop at the first empty line
                        string sEmptyLineCheck = string.Empty;
                        // The blank-row test walks the headers until one cell adds text. A row
                        // where every cell is empty stops reading this sheet, so rows after a
                        // blank row are never checked.
                        foreach (string name in specPn)
                        {
                            sEmptyLineCheck += sEmptyLineCheck + excelImportSource[name].ToString();
                            if (!string.IsNullOrEmpty(sEmptyLineCheck))
                                break;
                        }
                        if (string.IsNullOrEmpty(sEmptyLineCheck))
                            break;

                        nPartNum++;

                        // Each row goes through the same fixed checks. Each failed check adds one
                        // Issue tagged with the sheet name and, from here on, the class.
                        string sClass = excelImportSource[HelperUtils.PnPClassName].ToString();
                        if (string.IsNullOrEmpty(sClass))
                        {
                            Issue IssueEmptyClass = new Issue(Resources.IDS_VALIDATION_INVALID_CLASS);
                            IssueEmptyClass.RelatedFamiles.Add(sSheetName);
                            singleReport.Errors.Add(IssueEmptyClass);
                        }
                        
                        // An empty family ID is an error here, although BuildCatalog gives a sheet
                        // a new GUID when its first row has none.
                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.PartFamilyId].ToString()))
                        {
                            Issue InvalidFamilyId = new Issue(Resources.IDS_VALIDATION_INVALID_FAMILYID);
                            InvalidFamilyId.PartClass = sClass;
                            InvalidFamilyId.RelatedFamiles.Add(sSheetName);
                            singleReport.Errors.Add(InvalidFamilyId);
                        }                        

                        // An empty category, component standard, design standard (only checked
                        // when that column exists), family, size or short description, SKEY or
                        // TYPE only adds a warning.
                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.PartCategory].ToString()))
                        {
                            Issue EmptyCategory = new Issue(Resources.IDS_VALIDATION_INVALID_CATEGORY);
                            EmptyCategory.PartClass = sClass;
                            EmptyCategory.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyCategory);
                        }

                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.IndustryStd].ToString()))
                        {
                            Issue EmptyCompStd = new Issue(Resources.IDS_VALIDATION_EMPTY_COMP_STD);
                            EmptyCompStd.PartClass = sClass;
                            EmptyCompStd.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyCompStd);
                        }

                        if (specPn.Contains(HelperUtils.DesignStd))
                        {
                            if (string.IsNullOrEmpty(excelImportSource[HelperUtils.DesignStd].ToString()))
                            {
                                Issue EmptyDesignStd = new Issue(Resources.IDS_VALIDATION_EMPTY_DESIGN_STD);
                                EmptyDesignStd.PartClass = sClass;
                                EmptyDesignStd.RelatedFamiles.Add(sSheetName);
                                singleReport.Warnings.Add(EmptyDesignStd);
                            }
                        }

                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.PartFamilyLongDesc].ToString()))
                        {
                            Issue EmptyLongDesc = new Issue(Resources.IDS_VALIDATION_EMPTY_LONG_DESC);
                            EmptyLongDesc.PartClass = sClass;
                            EmptyLongDesc.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyLongDesc);
                        }

                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.PartSizeLongDesc].ToString()))
                        {
                            Issue EmptySizeDesc = new Issue(Resources.IDS_VALIDATION_EMPTY_SIZE_LONG_DESC);
                            EmptySizeDesc.PartClass = sClass;
                            EmptySizeDesc.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptySizeDesc);
                        }


                        if (string.IsNullOrEmpty(excelImportSource[HelperUtils.ShortDescription].ToString()))
                        {
                            Issue EmptyShortDesc = new Issue(Resources.IDS_VALIDATION_EMPTY_SHORT_DESC);
                            EmptyShortDesc.PartClass = sClass;
                            EmptyShortDesc.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyShortDesc);
                        }


                        if (string.IsNullOrEmpty(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Skey].ToString()))
                        {
                            Issue EmptyISOSkey = new Issue(Resources.IDS_VALIDATION_EMPTY_ISO_SKEY);
                            EmptyISOSkey.PartClass = sClass;
                            EmptyISOSkey.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyISOSkey);
                        }

                        if (string.IsNullOrEmpty(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Type].ToString()))
                        {
                            Issue EmptyISOType = new Issue(Resources.IDS_VALIDATION_EMPTY_ISO_TYPE);
                            EmptyISOType.PartClass = sClass;
                            EmptyISOType.RelatedFamiles.Add(sSheetName);
                            singleReport.Warnings.Add(EmptyISOType);
                        }

                        // A port count that does not parse is flagged as an error here.
                        // BuildCatalog would turn the same cell into 0 ports.
                        int nPortNum = -1;
                        if (!int.TryParse(excelImportSource[HelperUtils.ConnectionPortCount].ToString(), out nPortNum))
                            nPortNum = -1;
                        // A cell that fails to parse as an integer leaves -1 here.
                        if (-1 == nPortNum)
                        {
                            Issue EmptyPortCount = new Issue(Resources.IDS_VALIDATION_INVALID_PORT_CNT);
                            EmptyPortCount.PartClass = sClass;
                            EmptyPortCount.RelatedFamiles.Add(sSheetName);
                            singleReport.Errors.Add(EmptyPortCount);
                        }

                        // Port columns are checked for every class except ValveActuator, and only
                        // when the count is above zero. The class test is done on the lower-cased
                        // name.
                        if (false == string.Equals(sClass.ToLower(), "valveactuator"))
                        {
                            if (nPortNum > 0)
                            {
                                for (int i = 1; i <= nPortNum; ++i)
                                {
                                    string PropSuffix = "_S" + i.ToString();

                                    // In S-ALL sheets every port index checks the same _S-ALL
                                    // columns, so one gap there is reported once per port.
                                    if (headerNames.Contains(HelperUtils.PortName + "_S-ALL"))
                                        PropSuffix = "_S-ALL";

                                    if (string.IsNullOrEmpty(excelImportSource[HelperUtils.EndType + PropSuffix].ToString()))
                                    {
                                        Issue EmptyEndType = new Issue(Resources.IDS_VALIDATION_EMPTY_ENDTYPE + i.ToString());
                                        EmptyEndType.PartClass = sClass;
                                        EmptyEndType.RelatedFamiles.Add(sSheetName);
                                        // BoltSet rows may lack an end type. For them the gap is a
                                        // warning, for any other class an error.
                                        if (string.Equals(sClass.ToLower(), "boltset"))
                                            singleReport.Warnings.Add(EmptyEndType);
                                        else
                                            singleReport.Errors.Add(EmptyEndType);
                                    }

                                    // An empty nominal unit is an error, and the same text is also
                                    // fed to the NominalDiameter check below.
                                    string strNDUnit = excelImportSource[HelperUtils.NominalUnit + PropSuffix].ToString();
                                    if (string.IsNullOrEmpty(strNDUnit))
                                    {
                                        Issue EmptyNDUnit = new Issue(Resources.IDS_VALIDATION_EMPTY_NDUNIT + i.ToString());
                                        EmptyNDUnit.PartClass = sClass;
                                        EmptyNDUnit.RelatedFamiles.Add(sSheetName);
                                        singleReport.Errors.Add(EmptyNDUnit);
                                    }


                                    double dbNominalDiameter = -1;
                                    // The nominal diameter is checked twice: the cell must parse,
                                    // and the unit and value together must make a non-null
                                    // NominalDiameter. One bad value can therefore give two issues
                                    // for the same port.
                                    if (HelperUtils.ConvertToDoubleByCurrentCulture(excelImportSource[HelperUtils.NominalDiameter + PropSuffix].ToString(), 
                                        out dbNominalDiameter) == false)
                                    {
                                        Issue EmptyNDValue = new Issue(Resources.IDS_VALIDATION_INVALID_NDVALUE + i.ToString());
                                        EmptyNDValue.PartClass = sClass;
                                        EmptyNDValue.RelatedFamiles.Add(sSheetName);
                                        singleReport.Errors.Add(EmptyNDValue);
                                    }

                                    NominalDiameter newDiameter = new NominalDiameter(strNDUnit, dbNominalDiameter);
                                    if (newDiameter.IsNull)
                                    {
                                        Issue EmptyNDValue = new Issue(Resources.IDS_VALIDATION_INVALID_NDVALUE + i.ToString());
                                        EmptyNDValue.PartClass = sClass;
                                        EmptyNDValue.RelatedFamiles.Add(sSheetName);
                                        singleReport.Errors.Add(EmptyNDValue);
                                    }

                                    string sSch = excelImportSource[HelperUtils.Schedule + PropSuffix].ToString();


                                    double dbEngageLen = -1;
                                    // Engagement length uses ConvertToDouble rather than the
                                    // current-culture variant, and a failure is only a warning.
                                    if (HelperUtils.ConvertToDouble(excelImportSource[HelperUtils.EngagementLength + PropSuffix].ToString(), out dbEngageLen) == false)
                                    {
                                        Issue EmptyEngLen = new Issue(Resources.IDS_VALIDATION_EMPTY_ENGAGE_LEN + i.ToString());
                                        EmptyEngLen.PartClass = sClass;
                                        EmptyEngLen.RelatedFamiles.Add(sSheetName);
                                        singleReport.Warnings.Add(EmptyEngLen);
                                    }


                                    if (string.IsNullOrEmpty(excelImportSource[HelperUtils.LengthUnit + PropSuffix].ToString()))
                                    {
                                        Issue EmptyLengthUnit = new Issue(Resources.IDS_VALIDATION_EMPTY_LEN_UNIT + i.ToString());
                                        EmptyLengthUnit.PartClass = sClass;
                                        EmptyLengthUnit.RelatedFamiles.Add(sSheetName);
                                        singleReport.Errors.Add(EmptyLengthUnit);
                                    }

                                    // An empty pressure class is only a warning, while an empty
                                    // length unit above is an error.
                                    if (string.IsNullOrEmpty(excelImportSource[HelperUtils.PressureClass + PropSuffix].ToString()))
                                    {
                                        Issue EmptyPress = new Issue(Resources.IDS_VALIDATION_EMPTY_PRESSURE + i.ToString());
                                        EmptyPress.PartClass = sClass;
                                        EmptyPress.RelatedFamiles.Add(sSheetName);
                                        singleReport.Warnings.Add(EmptyPress);
                                    }
                                }
                            }
                        }
                        // The geometry kind follows BuildCatalog's order: DwgPath, then
                        // ScriptPath, then the shape template for everything else. Each kind is
                        // counted in its own total.
                        if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DwgPath))
                        {
                            nBlockGraphicDEpenNum++;
                            // custom content is dwg type
                            if (string.IsNullOrEmpty(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.BlockName].ToString()))
                            {
                                Issue EmptyBlock = new Issue(Resources.IDS_VALIDATION_EMPTY_BLOCK);
                                EmptyBlock.PartClass = sClass;
                                EmptyBlock.RelatedFamiles.Add(sSheetName);
                                singleReport.Errors.Add(EmptyBlock);
                            }
                            // The drawing path must name a file that exists at validation time. An
                            // empty cell fails this test too.
                            if (false == File.Exists(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DwgPath].ToString()))
                            {
                                Issue EmptyPath = new Issue(Resources.IDS_VALIDATION_EMPTY_DWG_PATH);
                                EmptyPath.PartClass = sClass;
                                EmptyPath.RelatedFamiles.Add(sSheetName);
                                singleReport.Errors.Add(EmptyPath);
                            }
                        }
                        else if (headerNames.Contains(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ScriptPath))
                        {
                            nCustomScriptNum++;
                            // Custom content is script type
                            if (string.IsNullOrEmpty(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName].ToString()))
                            {
                                Issue EmptyScript = new Issue(Resources.IDS_VALIDATION_EMPTY_CUSTOM_SCRIPT);
                                EmptyScript.PartClass = sClass;
                                EmptyScript.RelatedFamiles.Add(sSheetName);
                                singleReport.Errors.Add(EmptyScript);
                            }
                            // The script path must also be an existing file. The shape name is
                            // checked separately above.
                            if (false == File.Exists(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ScriptPath].ToString()))
                            {
                                Issue InvalidScriptPath = new Issue(Resources.IDS_VALIDATION_INVALID_SCRIPT_PATH);
                                InvalidScriptPath.PartClass = sClass;
                                InvalidScriptPath.RelatedFamiles.Add(sSheetName);
                                singleReport.Errors.Add(InvalidScriptPath);
                            }

                            // Each listed parameter that is a header and has a value must parse as
                            // a number. Empty values pass, and names with no matching column are
                            // ignored.
                            string strParam = excelImportSource[HelperUtils.ContentGeometryParamDefinition].ToString();
                            string[] paramList = strParam.Split(',');
                            foreach (string param in paramList)
                            {
                                if (headerNames.Contains(param))
                                {
                                    string paramvalue = excelImportSource[param].ToString();
                                    if (!string.IsNullOrEmpty(paramvalue))
                                    {
                                        double scriptParam = -1;
                                        if (HelperUtils.ConvertToDouble(paramvalue, out scriptParam) == false)
                                        {
                                            Issue InvalidScriptParam = new Issue(Resources.IDS_VALIDATION_INVALID_SCRIPT_PARM + param + "=" + paramvalue);
                                            InvalidScriptParam.PartClass = sClass;
                                            InvalidScriptParam.RelatedFamiles.Add(sSheetName);
                                            singleReport.Errors.Add(InvalidScriptParam);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Shape-based rows need a shape name and a parameter list. BoltSet
                            // rows are exempt from both checks.
                            nValveActNum++;
                            // Custom content is script type
                            if (string.IsNullOrEmpty(excelImportSource[Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.ShapeName].ToString()) && !string.Equals(sClass.ToLower(), "boltset"))
                            {
                                Issue EmptyScript = new Issue(Resources.IDS_VALIDATION_EMPTY_SCRIPT);
                                EmptyScript.PartClass = sClass;
                                EmptyScript.RelatedFamiles.Add(sSheetName);
                                singleReport.Errors.Add(EmptyScript);
                            }

                            string strParam = excelImportSource[HelperUtils.ContentGeometryParamDefinition].ToString();
                            if (false == string.Equals(sClass.ToLower(), "boltset"))
                            {
                                if (string.IsNullOrEmpty(strParam))
                                {
                                    Issue EmptyParams = new Issue(Resources.IDS_VALIDATION_EMPTY_PARMS);
                                    EmptyParams.PartClass = sClass;
                                    EmptyParams.RelatedFamiles.Add(sSheetName);
                                    singleReport.Errors.Add(EmptyParams);
                                }
                                else
                                {
                                    char[] charSeparator = new char[] { ',' };
                                    // Commas at both ends are trimmed before splitting, in the
                                    // same way as BuildCatalog's ShapeName branch builds its
                                    // parameter string.
                                    string[] paramList = strParam.Trim(charSeparator).Split(charSeparator);
                                    foreach (string param in paramList)
                                    {
                                        if (headerNames.Contains(param))
                                        {
                                            string strScriptParm = excelImportSource[param].ToString();
                                            if (!string.IsNullOrEmpty(strScriptParm))
                                            {
                                                double scriptParam = -1;
                                                if (HelperUtils.ConvertToDouble(strScriptParm, out scriptParam) == false)
                                                {
                                                    Issue InvalidScriptParam = new Issue(Resources.IDS_VALIDATION_INVALID_PARMS + param + "=" + strScriptParm);
                                                    InvalidScriptParam.PartClass = sClass;
                                                    InvalidScriptParam.RelatedFamiles.Add(sSheetName);
                                                    singleReport.Errors.Add(InvalidScriptParam);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }// end of while excell
                    // The bar moves once per component sheet read. Sheets that end early with
                    // continue do not move it.
                    ProgressionDlg.ProgressStep();
                }// end of for each sheet in excel
                // The counts are taken from the issue lists after all sheets, so PropertyEditor
                // and invalid-sheet issues are included in ErrorNum and WarningNum.
                singleReport.ResultSummary.ErrorNum = singleReport.Errors.Count;
                singleReport.ResultSummary.WarningNum = singleReport.Warnings.Count;
                singleReport.ResultSummary.FamilyNum = (int)dbFamilyNum;
                singleReport.ResultSummary.PartNum = nPartNum;
                singleReport.ResultSummary.BlockGraphicDependencyNum = nBlockGraphicDEpenNum;
                singleReport.ResultSummary.CustomScriptGraphicDependencyNum = nCustomScriptNum;

                multiReports.Reports.Add(singleReport);

                }// end of singleReport using
            }// end of read all files

            // The dialog is completed and closed once, after every file has been processed.
            ProgressionDlg.ProgressStepComplete();
            ProgressionDlg.Close();

            return multiReports;

        }// end of verify routine ValidateExcelFiles


        /// <summary>
        /// Validate the PropertyEditor sheet
        /// The following internal names must exist: ClassName, PropertyName, PropertyDisplayName, PropertyType, PropertyLength, 
        /// PropertyDefaultValue
        /// </summary>
        /// <param name="importSrcPropertyEditor"></param>
        /// <param name="excelReport"></param>
        private static void ValidatePropertyEditorSheet( ref PnPExcelSheetImportSource importSrcPropertyEditor, ref ExcelReport excelReport)
        {
            // Checks the sheet in two passes. First, each of the six required columns must exist,
            // and each missing one is logged. Only when all exist are the cells of every row
            // checked.
            System.Collections.Specialized.StringCollection logColumns = importSrcPropertyEditor.getPropertyNames();
            System.Collections.Specialized.StringCollection values = new System.Collections.Specialized.StringCollection();
            values.Add(HelperUtils.ClassName);
            values.Add(HelperUtils.PropertyName);
            values.Add(HelperUtils.PropertyDisplayName);
            values.Add(HelperUtils.PropertyType);
            values.Add(HelperUtils.PropertyLength);
            values.Add(HelperUtils.PropertyDefaultValue);
            bool bResult = false;
            foreach (string logName in values)
            {
                if (false == logColumns.Contains(logName))
                {
                    //Log it, this column must exist
                    LogPropertySheetError(ref excelReport, logName, true);
                    bResult = true;
                }
            }
            // With any column missing, no row is checked.
            if (true == bResult)
                return;

            //internal column exists, now validate the values in the columns
            //since property default value is empty is acceptable,
            //here doesn't have to contain default value
            values.Remove(HelperUtils.PropertyDefaultValue);
            // Each empty required cell adds its own error, so a row with three blank cells gives
            // three errors. The message names only the column, not the row.
            while (importSrcPropertyEditor.Next())
            {
                foreach (string logName in values)
                {
                      
                    if (string.IsNullOrEmpty(importSrcPropertyEditor[logName]))
                    {
                        LogPropertySheetError(ref excelReport, logName);
                    }
                }
            }

 
        }

        /// <summary>
        /// missingColumn selects between the empty-value and the missing-column message formats,
        /// and the property name fills the format's placeholder. Every such issue is tagged with
        /// the PropertyEditor sheet name.
        /// </summary>
        private static void LogPropertySheetError(ref ExcelReport excelReport, string propertyName, bool missingColumn = false)
        {
            string strError = string.Empty;
            if (!missingColumn)
                strError = Resources.IDS_VALIDATION_INVALID_ISEMPTY;
            else
                strError = Resources.IDS_VALIDATION_INVALID_COLUMNISMISSING;

            Issue IssueInvalidProerty = new Issue(string.Format(strError, propertyName));
            IssueInvalidProerty.RelatedFamiles.Add(HelperUtils.PropertyEditor);
            excelReport.Errors.Add(IssueInvalidProerty);
        }

        /// <summary>
        /// Open an existing Catalog.
        /// </summary>
        /// <param name="catalogFullName">Catalog file path</param>		
        /// <returns>A PipePartCatalog, null if the file doesn't exist.</returns>
        private static PipePartCatalog OpenCatalog(string catalogFullName)
        {
            // A missing file gives null, which makes BuildCatalog stop without building anything.
            if (!System.IO.File.Exists(catalogFullName))
                return null;

            return PipePartCatalog.OpenCatalog(catalogFullName);
        }//end of method OpenCatalog

        /// <summary>
        /// Create a new Catalog.
        /// </summary>
        /// <param name="catalogFullName">Catalog file path</param>		
        /// <returns>A PipePartCatalog, null if create fail.</returns>
        private static PipePartCatalog CreateCatalog(string catalogFullName)
        {
            // The logical name is the file name with its extension: C:\Cat\Pipes.db gives
            // Pipes.db.
            string logicalName = Path.GetFileName(catalogFullName); ;
            // The schema file is looked up in the application's base directory, not beside the
            // catalog.
            string schemaFullName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pn3DCatalogSchema.dcfx");

            PnPDatabaseLink dbLink = new PnPDatabaseLink();
            // The catalog is a SQLite database whose Data Source is the full catalog path.
            dbLink.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            dbLink.Add("Data Source", catalogFullName);
            return PipePartCatalog.CreateCatalog(logicalName, dbLink, schemaFullName);
        }//end of method CreateCatalog
    }
    
}
