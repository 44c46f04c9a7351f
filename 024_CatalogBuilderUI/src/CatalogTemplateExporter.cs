/*
 * Turns an in-memory catalog template into a multi-sheet spreadsheet. The workbook holds an
 * optional sheet of user-defined properties, then one sheet per valid part family, with a
 * display-name header row and one row per nominal size. A part catalog is opened once into a
 * static field and supplies classes and properties, so every instance shares it and the
 * constructor must run before any export. For each family, the graphic mode (parametric script,
 * block drawing or custom script) decides the extra columns, preview images and shape cells.
 * Column descriptions, tables, ordered sheet names and sources are gathered first and handed to
 * the export manager in a single call, while a progress dialog steps once per built sheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.Specialized;
using System.IO;


using ACP = Autodesk.ProcessPower;


using ACPC = Autodesk.ProcessPower.Common;
using ACPCCL = Autodesk.ProcessPower.PnP3dCustomControlLibrary;

using Aop = Autodesk.ProcessPower.PartsRepository;
using AopC = Autodesk.ProcessPower.PartsRepository.Catalog;
using CatalogBuilderUI;

namespace CatalogBuilderUI
{
    public class CatalogTemplateExporter : IDisposable
    {
        /// <summary>
        /// Shared by all instances and set only by OpenCatalogSchema. Every family sheet uses it to
        /// create a blank part and to answer class-inheritance questions.
        /// </summary>
        private static AopC.PipePartCatalog S_CatalogSchema;

        /// <summary>
        /// Opens the catalog only when no earlier instance has done so already; later instances
        /// reuse the same static catalog.
        /// </summary>
        public CatalogTemplateExporter()
        {
            if (S_CatalogSchema != null) return;
            OpenCatalogSchema();
        }


        /// <summary>
        /// Builds and writes the workbook at FileName. It returns without writing when the template
        /// is null, has zero families, or the target file is read-only. Families failing IsValid
        /// are skipped, and if no sheet results at all the dialog is closed and nothing is
        /// exported.
        /// </summary>
        public void ConvertCatalogTemplateToXlsFile(Models.CatalogTemplate CatalogTem, string FileName)
        {
            if (CatalogTem == null) return;
            if (CatalogTem.FamilyCount.Equals(0)) return;
            if (ACPCCL.HelperUtils.isFileReadOnly(FileName)) return;

            // Decides whether the extra property sheet is built and counted in the progress total;
            // the family loop repeats the same test before adding user properties to family
            // columns.
            bool bUserDefinedProp = (CatalogTem.UserDefinedPropertyCollection != null && CatalogTem.UserDefinedPropertyCollection.Count > 0);
            //process dialog.
            ACPCCL.ProgressDialog progressDialog = new ACPCCL.ProgressDialog();
            progressDialog.Show();

            int nTotalCount = CatalogTem.FamilyTemplates.Count;
            if (bUserDefinedProp) nTotalCount++;
            // Computes one progress step per sheet. With three families plus user-defined
            // properties, nTotalCount is 4 and each step is 100 / (4 × 2.02) ≈ 12.38, so four
            // steps reach about 49.5. Families that fail IsValid are counted here but take no
            // step.
            progressDialog.ProgressIncrement = 100.0 / (nTotalCount * 2.02);
            progressDialog.SetMainOperationText(string.Format(ACPCCL.PnP3dExportManager.MainTitle, 1));
            progressDialog.SetSubTitleText(ACPCCL.PnP3dExportManager.SubTitle1);

            // Directory of the output file; dimension images from parametric scripts are saved in
            // a DimImages folder under it.
            string WorkDir = System.IO.Path.GetDirectoryName(FileName);
            //prepare sheetdescription data
            Dictionary<string, ACPC.ISheetDescription> sheetDescriptionData = new Dictionary<string, ACPC.ISheetDescription>();
            // Sheet order for the workbook; it receives the same names used as
            // sheetDescriptionData keys and as source names.
            StringCollection orderedSheetNames = new StringCollection();
            // Collects G2ExportSource objects in sheet order; the catalog-data source is inserted
            // in front of them after every sheet is built.
            ArrayList sources = new ArrayList();
            //compose the user defined property sheet
            if (bUserDefinedProp)
            {
                // The property sheet's table name, source name, ordered name and dictionary key
                // all come from HelperUtils.PropertyEditor, so the four stay matched.
                string UserDefinedPropertySheetName = HelperUtils.PropertyEditor;
                StringCollection userDefinedColNames = new StringCollection();
                userDefinedColNames.Add(HelperUtils.ClassName);
                userDefinedColNames.Add(HelperUtils.PropertyName);
                userDefinedColNames.Add(HelperUtils.PropertyDisplayName);
                userDefinedColNames.Add(HelperUtils.PropertyType);
                userDefinedColNames.Add(HelperUtils.PropertyLength);
                userDefinedColNames.Add(HelperUtils.PropertyDefaultValue);
                Dictionary<string, ACPCCL.ExportViewColumnDsc> ColumnDescriptions = new Dictionary<string, ACPCCL.ExportViewColumnDsc>();
                DataTable dataTableSource = new DataTable(HelperUtils.PropertyEditor);
                // Each name becomes both a table column and a column description, with the same
                // text used as key and display name.
                foreach (string ColName in userDefinedColNames)
                {
                    dataTableSource.Columns.Add(ColName);
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(ColumnDescriptions, ColName, ColName);
                }
                // One data row per user-defined property; unlike family sheets, this table has no
                // display-name header row.
                foreach (Models.UserDefinedProperty udp in CatalogTem.UserDefinedPropertyCollection)
                {
                    DataRow dataRow = dataTableSource.NewRow();
                    dataRow[HelperUtils.ClassName] = udp.ClassName;
                    dataRow[HelperUtils.PropertyName] = udp.PropertyName;
                    dataRow[HelperUtils.PropertyDisplayName] = udp.PropertyDisplayName;
                    dataRow[HelperUtils.PropertyType] = udp.PropertyType;
                    dataRow[HelperUtils.PropertyLength] = udp.PropertyLength;
                    dataRow[HelperUtils.PropertyDefaultValue] = udp.PropertyDefaultValue;
                    dataTableSource.Rows.Add(dataRow);
                }
                ACPCCL.SheetDescriptionData userDefinedSheetDescription = new ACPCCL.SheetDescriptionData();
                userDefinedSheetDescription.ColumnDescriptions = ColumnDescriptions;

                // RowCnt equals the property count, which matches the data rows exactly because
                // there is no header row here.
                userDefinedSheetDescription.RowCnt = CatalogTem.UserDefinedPropertyCollection.Count;

                ACPCCL.G2ExportSource source = new ACPCCL.G2ExportSource(UserDefinedPropertySheetName, userDefinedColNames, dataTableSource, false);
                source.ColumnDscs = userDefinedSheetDescription.ColumnDescriptions;
                orderedSheetNames.Add(HelperUtils.PropertyEditor);
                sheetDescriptionData.Add(UserDefinedPropertySheetName, userDefinedSheetDescription);
                sources.Add(source);
                progressDialog.SetSubOperationText(UserDefinedPropertySheetName);
                progressDialog.ProgressStep();
            }

            //compose one sheet for each valid family
            foreach (Models.FamilyTemplate familyTemplate in CatalogTem.FamilyTemplates)
            {
                // An invalid family produces no sheet, no description entry and no progress step.
                if (!familyTemplate.IsValid()) continue;

                ACPCCL.SheetDescriptionData familySheetDescription = new ACPCCL.SheetDescriptionData();
                Dictionary<string, ACPCCL.ExportViewColumnDsc> familyColumns = new Dictionary<string, ACPCCL.ExportViewColumnDsc>();
                // Every family sheet starts with Preview and Sizes descriptions; the graphic-mode
                // branch below then adds its own columns.
                ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.Preview, ACPCCL.HelperUtils.PreviewDisp);
                ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.Sizes, ACPCCL.HelperUtils.SizesDisp);

                // A preview file, when present, is loaded and scaled to 64×64, and its dimension
                // image path is copied. The parametric branch falls back to script images only
                // while these are still missing.
                if (!string.IsNullOrEmpty(familyTemplate.GraphicMode.PreviewPath) && File.Exists(familyTemplate.GraphicMode.PreviewPath))
                {
                    familySheetDescription.Image = System.Drawing.Image.FromFile(familyTemplate.GraphicMode.PreviewPath);
                    familySheetDescription.Image = HelperUtils.ScaleImage(familySheetDescription.Image, 64, 64);
                    familySheetDescription.DimensionImagePath = familyTemplate.GraphicMode.DimPreviewPath;
                }

                // Blank part of the family's class from the shared catalog; it feeds the
                // geometry-parameter column and AddPartProperties.
                Aop.Part part = S_CatalogSchema.NewPart(familyTemplate.ClassName);
                // Comma-separated parameter names written into every size row. It stays empty for
                // block mode, or when the parametric script has no metadata or no parameters.
                string paramDefinition = string.Empty;

                // The comparison is on the exact type, so only an object whose type is exactly
                // P3DParamMode takes this branch. Anything that is not exactly P3DParamMode or
                // ACADBlockMode goes to the custom-script branch.
                if (familyTemplate.GraphicMode.GetType() == typeof(Models.P3DParamMode))
                {
                    Models.P3DParamMode paramMode = familyTemplate.GraphicMode as Models.P3DParamMode;
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.ShapeName, ACPCCL.HelperUtils.ShapeNameDisp);
                    ACP.PnP3dContentMgd.PnP3dACPAdapter adapter = new ACP.PnP3dContentMgd.PnP3dACPAdapter();
                    ACP.PnP3dContentMgd.PnP3dACPScript script = adapter.getMetaData(paramMode.ScriptName);
                    if (script != null)
                    {
                        foreach (ACP.PnP3dContentMgd.PnP3dACPParam param in script.Params)
                        {
                            // Each script parameter becomes a double column described by its long
                            // tip. For example, parameters A, B and C build "A,B,C," and the trim
                            // below leaves "A,B,C".
                            ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, param.ParamName, param.ParamName, typeof(double).ToString(), param.LongTip, false);
                            paramDefinition = paramDefinition + param.ParamName + ",";
                        }
                        paramDefinition = paramDefinition.Trim(',');
                    }
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, part, HelperUtils.ContentGeometryParamDefinition, true);
                    // Used only when no preview file supplied an image: the script's own preview
                    // is taken and scaled to 64×64 when one exists.
                    if (familySheetDescription.Image == null)
                    {
                        familySheetDescription.Image = adapter.getPreviewImage(paramMode.ScriptName);
                        if (familySheetDescription.Image != null)
                        {
                            familySheetDescription.Image = HelperUtils.ScaleImage(familySheetDescription.Image, 64, 64);
                        }
                    }
                    // Saves the script's sizing image once as ScriptName + "_640.png" in
                    // DimImages. An existing file there is kept, not overwritten, and the sheet
                    // points at that path in either case.
                    if (familySheetDescription.DimensionImage == null)
                    {
                        familySheetDescription.DimensionImage = adapter.getSizingImage(paramMode.ScriptName);
                        if (familySheetDescription.DimensionImage != null)
                        {
                            string dimImageDir = Path.Combine(WorkDir, "DimImages");
                            if (!Directory.Exists(dimImageDir))
                            {
                                Directory.CreateDirectory(dimImageDir);
                            }
                            string dimImageName = paramMode.ScriptName + "_640.png";
                            string dimImagePath = Path.Combine(dimImageDir, dimImageName);
                            if (!File.Exists(dimImagePath))
                            {
                                familySheetDescription.DimensionImage.Save(dimImagePath);
                            }
                            familySheetDescription.DimensionImagePath = dimImagePath;
                        }
                    }
                }
                else if (familyTemplate.GraphicMode.GetType() == typeof(Models.ACADBlockMode))
                {
                    Models.ACADBlockMode blockMode = familyTemplate.GraphicMode as Models.ACADBlockMode;
                    // Block mode adds block-name and drawing-path columns instead of shape
                    // columns, and passes the block list on to the sheet description.
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.BlockName, ACPCCL.HelperUtils.BlockNameDisp);
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.DwgPath, ACPCCL.HelperUtils.DwgPathDisp);
                    if (!string.IsNullOrEmpty(familyTemplate.GraphicMode.DimPreviewPath))
                    {
                        familySheetDescription.DimensionImage = System.Drawing.Image.FromFile(familyTemplate.GraphicMode.DimPreviewPath);
                    }
                    familySheetDescription.Blocks = blockMode.Blocks;
                }
                else
                {
                    // A custom script names its parameters directly. Each one becomes a plain
                    // column, and the names are joined with commas into paramDefinition.
                    Models.CustomScriptMode scriptMode = familyTemplate.GraphicMode as Models.CustomScriptMode;
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.ShapeName, ACPCCL.HelperUtils.ShapeNameDisp);
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, ACPCCL.HelperUtils.ScriptPath, ACPCCL.HelperUtils.ScriptPathDisp);
                    foreach (string scriptParam in scriptMode.ScriptParams)
                    {
                        ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, scriptParam, scriptParam);
                    }
                    paramDefinition = string.Join(",", scriptMode.ScriptParams.ToArray());
                    if (!string.IsNullOrEmpty(familyTemplate.GraphicMode.DimPreviewPath) && File.Exists(familyTemplate.GraphicMode.DimPreviewPath))
                    {
                        familySheetDescription.DimensionImagePath = familyTemplate.GraphicMode.DimPreviewPath;
                    }
                    ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, part, HelperUtils.ContentGeometryParamDefinition, true);
                }

                // The same shared-port flag later picks between one _S-ALL group of port cells and
                // separate _S1 to _Sn groups in each size row.
                bool bSetAllPortSame = familyTemplate.OptionalProperties.BSetAllPortSame;
                string className = familyTemplate.ClassName;
                int portNum = familyTemplate.GraphicMode.PortNum;
                ACPCCL.G2ExcelFileDecorator.AddPartProperties(S_CatalogSchema, className, part, familyColumns, bSetAllPortSame, portNum);
                // A user-defined property is added as a column only when the catalog reports the
                // family's class to be of the property's class.
                if (CatalogTem.UserDefinedPropertyCollection != null && CatalogTem.UserDefinedPropertyCollection.Count > 0)
                {
                    foreach (Models.UserDefinedProperty udp in CatalogTem.UserDefinedPropertyCollection)
                    {
                        if (S_CatalogSchema.IsTypeOfPart(className, udp.ClassName))
                        {
                            ACPCCL.G2ExcelFileDecorator.AddColumnDescription(familyColumns, udp.PropertyName, udp.PropertyDisplayName);
                        }
                    }
                }
                familySheetDescription.ColumnDescriptions = familyColumns;

                DataTable familyTable = new DataTable(familyTemplate.ShortDescription);
                StringCollection familyColNames = new StringCollection();
                // Table columns are fixed to the description keys present at this point. Every
                // cell written by name below must already exist among them, or the DataRow indexer
                // throws.
                familyColNames.AddRange(familyColumns.Keys.ToArray());
                foreach (string colName in familyColNames)
                {
                    familyTable.Columns.Add(colName);
                }

                //the first row holds the display names
                DataRow headerRow = familyTable.NewRow();
                // Fills the first row with each column's display name, so that row reads as
                // headers above the size rows.
                foreach (KeyValuePair<string, ACPCCL.ExportViewColumnDsc> columnPair in familySheetDescription.ColumnDescriptions)
                {
                    if (familyColNames.Contains(columnPair.Key))
                    {
                        headerRow[columnPair.Key] = columnPair.Value.DisplayName;
                    }
                }
                familyTable.Rows.Add(headerRow);

                // One data row per nominal diameter in the family's size range; an empty list
                // leaves a sheet holding only the header row.
                List<Aop.NominalDiameter> ndList = HelperUtils.GetNDRangeList(familyTemplate.SizeRange);
                foreach (Aop.NominalDiameter nd in ndList)
                {
                    DataRow sizeRow = familyTable.NewRow();
                    // Only parametric and custom-script modes have a ShapeName column. Here any
                    // mode other than P3DParamMode is handled as a custom script and also fills
                    // ScriptPath.
                    if (familyColNames.Contains(ACPCCL.HelperUtils.ShapeName))
                    {
                        if (familyTemplate.GraphicMode.GetType() == typeof(Models.P3DParamMode))
                        {
                            Models.P3DParamMode paramMode = familyTemplate.GraphicMode as Models.P3DParamMode;
                            sizeRow[ACPCCL.HelperUtils.ShapeName] = paramMode.ScriptName;
                        }
                        else
                        {
                            Models.CustomScriptMode scriptMode = familyTemplate.GraphicMode as Models.CustomScriptMode;
                            sizeRow[ACPCCL.HelperUtils.ShapeName] = scriptMode.ScriptName;
                            sizeRow[ACPCCL.HelperUtils.ScriptPath] = scriptMode.ScriptPath;
                        }
                    }
                    if (familyColNames.Contains(ACPCCL.HelperUtils.DwgPath) && familyTemplate.GraphicMode.GetType() == typeof(Models.ACADBlockMode))
                    {
                        Models.ACADBlockMode blockMode = familyTemplate.GraphicMode as Models.ACADBlockMode;
                        sizeRow[ACPCCL.HelperUtils.DwgPath] = blockMode.DwgPath;
                        // Only the first block name is written; with no blocks the BlockName cell
                        // stays empty.
                        if (blockMode.Blocks.Count > 0)
                        {
                            sizeRow[ACPCCL.HelperUtils.BlockName] = blockMode.Blocks[0];
                        }
                    }
                    sizeRow[HelperUtils.PartFamilyId] = familyTemplate.Guid;
                    sizeRow[HelperUtils.PnPClassName] = familyTemplate.ClassName;
                    // ValveActuator rows leave the Sizes cell empty; every other class gets the
                    // size's display string with no diameter map.
                    if (!familyTemplate.ClassName.Equals("ValveActuator"))
                    {
                        sizeRow[ACPCCL.HelperUtils.Sizes] = nd.ToDisplayString((Aop.NominalDiameterMap)null);
                    }
                    sizeRow[HelperUtils.ShortDescription] = familyTemplate.ShortDescription;
                    sizeRow[HelperUtils.ConnectionPortCount] = familyTemplate.GraphicMode.PortNum;
                    sizeRow[HelperUtils.PartFamilyLongDesc] = familyTemplate.OptionalProperties.FamilyLongDes;
                    sizeRow[HelperUtils.Material] = familyTemplate.OptionalProperties.Material;
                    sizeRow[HelperUtils.MaterialCode] = familyTemplate.OptionalProperties.MaterialCode;
                    // The Valves and Operators category is split in two. Valve and ValveBody
                    // become Valves; every other class becomes Actuators and also gets the catalog
                    // unit in the _S-ALL length-unit cell.
                    if (familyTemplate.Category.Equals("Valves and Operators"))
                    {
                        if (familyTemplate.ClassName.Equals("Valve") || familyTemplate.ClassName.Equals("ValveBody"))
                        {
                            sizeRow[HelperUtils.PartCategory] = "Valves";
                        }
                        else
                        {
                            sizeRow[HelperUtils.PartCategory] = "Actuators";
                            sizeRow[HelperUtils.LengthUnit + "_S-ALL"] = CatalogTem.Settings.Unit;
                        }
                    }
                    else
                    {
                        sizeRow[HelperUtils.PartCategory] = familyTemplate.Category;
                    }
                    // Written only when a definition was built and the geometry-parameter column
                    // exists in the table.
                    if (paramDefinition != string.Empty && familyColNames.Contains(HelperUtils.ContentGeometryParamDefinition))
                    {
                        sizeRow[HelperUtils.ContentGeometryParamDefinition] = paramDefinition;
                    }

                    // Shared-port mode writes one port group named ALL, taking every value from
                    // the first port entry. With no port entries, only the double column
                    // descriptions are ensured.
                    if (familyTemplate.OptionalProperties.BSetAllPortSame)
                    {
                        string portSuffix = "_S-ALL";
                        if (familyTemplate.OptionalProperties.PortProps.Count > 0)
                        {
                            sizeRow[HelperUtils.PortName + portSuffix] = "ALL";
                            // A new GUID is generated for each row and port, so no two size
                            // records share an id.
                            sizeRow[HelperUtils.SizeRecordId + portSuffix] = Guid.NewGuid().ToString();
                            sizeRow[HelperUtils.NominalUnit + portSuffix] = CatalogTem.Settings.Unit;
                            sizeRow[HelperUtils.LengthUnit + portSuffix] = CatalogTem.Settings.Unit;
                            sizeRow[HelperUtils.NominalDiameter + portSuffix] = nd.Value;
                            sizeRow[HelperUtils.EndType + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].EndType;
                            sizeRow[HelperUtils.Facing + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].Facing;
                            sizeRow[HelperUtils.GasketStd + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].GasketStd;
                            sizeRow[HelperUtils.FlangeStd + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].FlangeStd;
                            sizeRow[HelperUtils.PressureClass + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].PressureClass;
                            sizeRow[HelperUtils.Schedule + portSuffix] = familyTemplate.OptionalProperties.PortProps[0].Schedule;
                            // Imperial is chosen only when the unit setting equals
                            // NominalDiameter.Imperial; any other setting is treated as Metric.
                            Aop.Units units = CatalogTem.Settings.Unit.Equals(Aop.NominalDiameter.Imperial) ? Aop.Units.Imperial : Aop.Units.Metric;
                            sizeRow[HelperUtils.EngagementLength + portSuffix] = StaticGlobalSetting.GetEngagementLen(units, nd, familyTemplate.OptionalProperties.PortProps[0].EndType, familyTemplate.OptionalProperties.PortProps[0].PressureClass);
                            sizeRow[HelperUtils.WallThickness + portSuffix] = StaticGlobalSetting.GetWallThickness(units, nd, familyTemplate.OptionalProperties.PortProps[0].EndType, familyTemplate.OptionalProperties.PortProps[0].Schedule);
                            sizeRow[HelperUtils.OuterDiameter + portSuffix] = StaticGlobalSetting.GetDefaultODByND(units, nd);
                        }
                        AddDoubleColumn(familyColumns, HelperUtils.NominalDiameter + portSuffix);
                        AddDoubleColumn(familyColumns, HelperUtils.EngagementLength + portSuffix);
                        AddDoubleColumn(familyColumns, HelperUtils.WallThickness + portSuffix);
                        AddDoubleColumn(familyColumns, HelperUtils.OuterDiameter + portSuffix);
                    }
                    else
                    {
                        // Writes one cell group per port, numbered from 1. With PortNum 2 the
                        // suffixes are _S1 and _S2, reading port entries at index 0 and 1.
                        for (int portIndex = 1; portIndex <= familyTemplate.GraphicMode.PortNum; portIndex++)
                        {
                            string portSuffix = "_S" + portIndex.ToString();
                            sizeRow[HelperUtils.PortName + portSuffix] = "S" + portIndex.ToString();
                            sizeRow[HelperUtils.SizeRecordId + portSuffix] = Guid.NewGuid().ToString();
                            sizeRow[HelperUtils.NominalUnit + portSuffix] = CatalogTem.Settings.Unit;
                            sizeRow[HelperUtils.LengthUnit + portSuffix] = CatalogTem.Settings.Unit;
                            sizeRow[HelperUtils.NominalDiameter + portSuffix] = nd.Value;
                            // Name, record id, units and diameter are always written for each
                            // port; end type, standards and the computed lengths only when port
                            // entries exist.
                            if (familyTemplate.OptionalProperties.PortProps.Count > 0)
                            {
                                sizeRow[HelperUtils.EndType + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].EndType;
                                sizeRow[HelperUtils.Facing + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].Facing;
                                sizeRow[HelperUtils.GasketStd + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].GasketStd;
                                sizeRow[HelperUtils.FlangeStd + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].FlangeStd;
                                sizeRow[HelperUtils.PressureClass + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].PressureClass;
                                sizeRow[HelperUtils.Schedule + portSuffix] = familyTemplate.OptionalProperties.PortProps[portIndex - 1].Schedule;
                                Aop.Units units = CatalogTem.Settings.Unit.Equals(Aop.NominalDiameter.Imperial) ? Aop.Units.Imperial : Aop.Units.Metric;
                                // Engagement length and wall thickness are computed from the
                                // current port's end type, class and schedule.
                                sizeRow[HelperUtils.EngagementLength + portSuffix] = StaticGlobalSetting.GetEngagementLen(units, nd, familyTemplate.OptionalProperties.PortProps[portIndex - 1].EndType, familyTemplate.OptionalProperties.PortProps[portIndex - 1].PressureClass);
                                sizeRow[HelperUtils.WallThickness + portSuffix] = StaticGlobalSetting.GetWallThickness(units, nd, familyTemplate.OptionalProperties.PortProps[portIndex - 1].EndType, familyTemplate.OptionalProperties.PortProps[portIndex - 1].Schedule);
                                sizeRow[HelperUtils.OuterDiameter + portSuffix] = StaticGlobalSetting.GetDefaultODByND(units, nd);
                            }
                            // Marks these numeric port columns as doubles. Repeating this for
                            // later sizes adds nothing, because AddDoubleColumn skips keys that
                            // already exist.
                            AddDoubleColumn(familyColumns, HelperUtils.NominalDiameter + portSuffix);
                            AddDoubleColumn(familyColumns, HelperUtils.EngagementLength + portSuffix);
                            AddDoubleColumn(familyColumns, HelperUtils.WallThickness + portSuffix);
                            AddDoubleColumn(familyColumns, HelperUtils.OuterDiameter + portSuffix);
                        }
                    }
                    familyTable.Rows.Add(sizeRow);
                }

                // The sheet name starts from FamilyID and passes through NormalizeSheetName with
                // the names already used. The result then serves as ordered name, source name and
                // description key.
                string familySheetName = familyTemplate.FamilyID;
                familySheetName = ACPCCL.G2ExcelFileDecorator.NormalizeSheetName(familySheetName, sheetDescriptionData.Keys, 0);
                orderedSheetNames.Add(familySheetName);

                ACPCCL.G2ExportSource familySource = new ACPCCL.G2ExportSource(familySheetName, familyColNames, familyTable, false);
                familySource.ColumnDscs = familySheetDescription.ColumnDescriptions;
                sources.Add(familySource);
                // RowCnt counts sizes only, one fewer than the table rows because of the header
                // row.
                familySheetDescription.RowCnt = ndList.Count;
                // Assigned again after the size loop, which may have added port descriptions
                // through AddDoubleColumn.
                familySheetDescription.ColumnDescriptions = familyColumns;
                sheetDescriptionData.Add(familySheetName, familySheetDescription);
                progressDialog.SetSubOperationText(familySheetName);
                progressDialog.ProgressStep();
            }

            //create a speical sheet to hold catalog data schema
            sources.Insert(0, new ACPCCL.G2ExportSource(ACPCCL.PnP3dExportManager.CatalogDataFlag, new StringCollection() { "dummy" }, null, true));

            // With no property sheet and no valid family, orderedSheetNames is empty, and the
            // dialog closes without any export.
            if (orderedSheetNames.Count.Equals(0) || sources.Count.Equals(0))
            {
                progressDialog.Close();
                return;
            }

            // The target gets the sheet order; the manager gets the sources, descriptions and
            // dialog, so progress can keep advancing during the write.
            ACPC.PnPExcelMultiSheetExportTarget target = new ACPC.PnPExcelMultiSheetExportTarget(FileName, orderedSheetNames);
            ACPCCL.PnP3dExportManager manager = new ACPCCL.PnP3dExportManager(null, target, sources);
            manager.ProgressBar = progressDialog;
            manager.Export(false, sheetDescriptionData, true);
            progressDialog.ProgressStepComplete();
            progressDialog.Close();
        }

        /// <summary>
        /// Adds a visible double-typed description for columnName unless that key exists, so
        /// repeated calls with one name add it only once.
        /// </summary>
        private static void AddDoubleColumn(Dictionary<string, ACPCCL.ExportViewColumnDsc> columns, string columnName)
        {
            if (columns.ContainsKey(columnName)) return;
            ACPCCL.ExportViewColumnDsc columnDsc = new ACPCCL.ExportViewColumnDsc();
            columnDsc.Name = columnName;
            columnDsc.IsHidden = false;
            columnDsc.Type = typeof(double).ToString();
            columns.Add(columnName, columnDsc);
        }

        /// <summary>
        /// Only suppresses finalization; the static catalog stays open for any later instance.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uses a fixed catalog file in the temp folder. If the file is absent, it is created as a
        /// SQLite catalog from the schema file in the application's base directory; otherwise it is
        /// opened, so the schema file is read only at creation.
        /// </summary>
        private void OpenCatalogSchema()
        {
            string pathAdmin = Path.GetTempPath();
            string CatalogName = "CatalogName.pcat";
            string CatalogPath = Path.Combine(pathAdmin, CatalogName);
            if (!File.Exists(CatalogPath))
            {
                string PschPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pn3DCatalogSchema.dcfx");
                ACP.DataObjects.PnPDatabaseLink PnPDbLink = new ACP.DataObjects.PnPDatabaseLink();
                PnPDbLink.DatabaseEngine = ACP.DataObjects.PnPDatabase.SQLiteEngineClass;
                PnPDbLink.Add("Data Source", CatalogPath);
                S_CatalogSchema = AopC.PipePartCatalog.CreateCatalog(CatalogName, PnPDbLink, PschPath);
            }
            else
            {
                S_CatalogSchema = AopC.PipePartCatalog.OpenCatalog(CatalogPath);
            }
        }
    }
}
