/*
 * Reads a PCF text file into PCFModel objects, one model per PIPELINE-REFERENCE block, and records
 * the piping spec names it meets. Read opens the file twice: the first pass uses ParseLengthUnit
 * to find the UNITS-CO-ORDS unit before the first PIPELINE-REFERENCE and turns it into a scale
 * factor, and the second pass runs Parse. Parse reads every block with ReadBlock, rescales point
 * attributes, builds lookups from MATERIAL-IDENTIFIER and ITEM-CODE blocks, and creates components
 * through the factory. When a model ends, ProcessComponentsInModel connects its components, fixes
 * angles and olet sizes, and may split it into sub-models. The reader keeps state in ParsedModels,
 * SpecNames and the factory, and it also clears DataService._dictTapConnectionInfo and can raise
 * Tolerance.Global, both of which are shared beyond this class.
 */
namespace Autodesk.ProcessPower.PCFIn
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.ProcessPower.Iso;
    using Autodesk.ProcessPower.Iso.Core.Service;
    using Autodesk.ProcessPower.Iso.Data;
    using Autodesk.ProcessPower.Iso.IO;
    using Autodesk.ProcessPower.PartsRepository;

    public partial class PCFInReader
    {
        private const string PIPELINE_REFERENCE = "PIPELINE-REFERENCE";

        private const string ITEMCODE = "ITEM-CODE";

        /// <summary>
        /// Class names that GetExistingStatus excludes from the rule that marks a component without
        /// an item code as existing.
        /// </summary>
        public static string[] NonExistComponentNames = new string[] { "FLOOR-SYMBOL", "FLOW-ARROW", "LOCATION-POINT", "MESSAGE", "MESSAGE-CIRCLE", "MESSAGE-DIAMOND", "MESSAGE-DOUBLE-CIRCLE", "MESSAGE-ELLIPSE", "MESSAGE-POINTED", "MESSAGE-ROUND", "MESSAGE-SQUARE", "MESSAGE-TRIANGLE", "BIP-IDENTIFIER" };

        private const string EXISTING = "EXISTING";

        /// <summary>
        /// Turns each component block into an Iso component; Init resets it before each read.
        /// </summary>
        private PCFComponentFactory _factory;

        public List<string> SpecNames { get; private set; }

        /// <summary>
        /// True from construction and after Terminate or a finished Read; Init sets it to false
        /// while parsing runs.
        /// </summary>
        public bool EndOfStream { get; private set; }

        /// <summary>
        /// Filled by Read through Parse; a split model is replaced in this list by its sub-models.
        /// </summary>
        public List<PCFModel> ParsedModels { get; private set; }

        /// <summary>
        /// Target unit: Read passes it with the file's coordinate unit to PCFUnitConvertor.GetScale
        /// to get the factor applied to every point attribute.
        /// </summary>
        public Autodesk.ProcessPower.PartsRepository.Units projectUnit { get; set; }

        public PCFInReader(Autodesk.ProcessPower.PartsRepository.Units projUnit)
        {
            this.projectUnit = projUnit;
            _factory = new PCFComponentFactory();
            ParsedModels = new List<PCFModel>();
            SpecNames = new List<string>();

            // Starts as finished so callers see no read in progress until Init runs.
            EndOfStream = true;
        }

        /// <summary>
        /// Resets the factory and empties the results, so a second Read on the same instance does
        /// not add to the models of the first.
        /// </summary>
        public void Init()
        {
            _factory.Init();
            ParsedModels.Clear();
            SpecNames.Clear();
            EndOfStream = false;
        }

        /// <summary>
        /// Drops the parsed results without touching the factory.
        /// </summary>
        public void Terminate()
        {
            ParsedModels.Clear();
            SpecNames.Clear();
            EndOfStream = true;
        }

        /// <summary>
        /// Returns Empty for a file with no characters and Invalid when no usable unit block
        /// exists. It returns Parse's result unless that result is OK; an OK result becomes
        /// NoComponents when no model survives and NoSpecs when no PIPING-SPEC was collected.
        /// </summary>
        public ReadPCFFileResult Read(string filePath)
        {
            ReadPCFFileResult result = ReadPCFFileResult.OK;

            Init();
            // clear global dictionary of fake-tap-branch-connectivity for a new reading.
            DataService._dictTapConnectionInfo.Clear();
            // Stays 1.0 when file and project use the same unit, and Parse then skips scaling
            // altogether.
            double dUnitScale = 1.0;

            using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
            {
                if (sr.EndOfStream)
                    return ReadPCFFileResult.Empty;
                try
                {
                    // ParseLengthUnit consumes the reader up to the first PIPELINE-REFERENCE, so
                    // this first reader can't be reused for the full parse below.
                    PCFUnits nPCFUnit = ParseLengthUnit(sr);
                    dUnitScale = PCFUnitConvertor.GetScale(nPCFUnit, projectUnit);
                }
                catch
                {
                    // Any exception is reported as Invalid, including the one ParseLengthUnit
                    // throws when the file has no UNITS- block before the first pipeline.
                    return ReadPCFFileResult.Invalid;
                }
            }

            // A fresh reader is needed so that Parse starts again at the header blocks the unit
            // pass already consumed.
            using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
            {
                result = this.Parse(sr, ParsedModels, dUnitScale);
            }

            // Parsing has finished, so the flag goes back to true even when the result is an
            // error.
            EndOfStream = true;

            // A file can parse cleanly and still yield nothing usable, and these checks separate
            // those two outcomes.
            if (result == ReadPCFFileResult.OK)
            {
                if (ParsedModels == null || ParsedModels.Count == 0)
                    result = ReadPCFFileResult.NoComponents;
                else if (SpecNames == null || SpecNames.Count == 0)
                    result = ReadPCFFileResult.NoSpecs;
            }

            return result;
        }


        //Get Component Count of List of PCF Models 
        internal int GetComponentsSize(List<PCFModel> pcfmodels)
        {
            // Sums the component counts of all models; Parse compares this total before and after
            // parsing to tell whether anything was added.
            int count = 0;
            foreach (PCFModel pcf in pcfmodels)
            {
                count += pcf.Components.Count();
            }
            return count;
        }

        /// <summary>
        /// Extract POINTS value from a block and scale them by dScale.
        /// </summary>
        /// <param name="pcfblk">A block of PCF file.</param>
        /// <param name="dScale">Scale factor to keep the unit of coordinates same as the project.</param>

        internal void ScalePointInsideBlock(PCFBlock pcfblk, double dScale)
        {
            //extract out the value of the first "POINTS" in attributes, and change them to project unit.
            NameValueCollection attributes = new NameValueCollection();
            // Only attribute names listed in the block's POINTS collection are rescaled; a name
            // can carry several values, and each value is handled in turn.
            foreach (string name in pcfblk.Attributes.AllKeys)
            {
                if (pcfblk.POINTS.Contains(name))
                {
                    string[] strCoordinates = pcfblk.Attributes.GetValues(name);
                    for (int i = 0; i < strCoordinates.Count(); i++)
                    {
                        string strCoord = strCoordinates[i];
                        if (string.IsNullOrEmpty(strCoord))
                        {
                            // An empty value stops the method before any replacement, so the block
                            // keeps all of its original values, including any already rescaled
                            // into the local collection.
                            return;
                        }

                        // Splitting on null separators breaks the value on any whitespace; for
                        // example "100 200 300 150" becomes four items.
                        string[] strItems = strCoord.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (strItems == null || strItems.Length < 3)
                        {
                            // Fewer than three items can't form a coordinate, and this exits in
                            // the same way as the empty case, leaving the block unchanged.
                            return;
                        }
                        // convert it to project unit.
                        for (int j = 0; j < 3; j++)
                        {
                            // Only x, y and z are scaled; any further item, such as the fourth
                            // value in "100 200 300 150", is carried over unchanged. With dScale
                            // 25.4 the result is "2540  5080  7620  150".
                            double dPoint = default(double);
                            Util.TryParseInvariant(strItems[j], ref dPoint);
                            double dNewPoint = dPoint * dScale;
                            strItems[j] = dNewPoint.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        // Items are rejoined with two spaces and in invariant culture, so later
                        // invariant parsing reads them back correctly.
                        string strNew = string.Join("  ", strItems);
                        attributes.Add(name, strNew);
                    }
                }
            }
            // replace the corresponding values inside the pcfblock with the new one
            if (attributes.AllKeys.Count() > 0)
            {
                // Each rescaled name is removed and then added back with all of its new values,
                // which keeps the multi-value order of the original attribute.
                foreach (string name in attributes.AllKeys)
                {
                    pcfblk.Attributes.Remove(name);
                }
                pcfblk.Attributes.Add(attributes);
            }

            return;
        }

        private string GetAttributeFromItemCode(PCFBlock block, IEnumerable<PCFBlock> itemCodeBlocks, string attribute)
        {
            // An empty string means "not found" to callers, so a missing input, a missing
            // ITEM-CODE, or a missing attribute all give the same answer.
            if ((block == null) || (itemCodeBlocks == null) || (itemCodeBlocks.Count() == 0) || string.IsNullOrEmpty(attribute))
            {
                return string.Empty;
            }

            try
            {
                if ((block != null) && block.Attributes.AllKeys.Contains(PCFInReader.ITEMCODE))
                {
                    string itemCode = block.Attributes[PCFInReader.ITEMCODE];
                    // Matches the block's ITEM-CODE against the header value of the ITEM-CODE
                    // blocks; the first match wins when a code is declared more than once.
                    PCFBlock itemCodeBlock = itemCodeBlocks.Where(a => a.HeaderValue == itemCode).FirstOrDefault();
                    if ((itemCodeBlock != null) && itemCodeBlock.Attributes.AllKeys.Contains(attribute))
                    {
                        return itemCodeBlock.Attributes[attribute];
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads every block and groups component blocks under the last PIPELINE-REFERENCE seen.
        /// Blocks before the first pipeline that have no attributes become shared header attributes
        /// of every model. It returns Empty for no blocks, Invalid when no ISOGEN-FILES block
        /// exists, and NoComponents when the component total did not grow.
        /// </summary>
        internal ReadPCFFileResult Parse(StreamReader reader, List<PCFModel> pcfmodels, double dScale)
        {
            // Get Length of all components
            int length = GetComponentsSize(pcfmodels);
            // Keys are connection points compared through Point3dComparer, so components that meet
            // at the same point share one list; the dictionary is cleared at each new pipeline so
            // that models don't link to each other.
            Dictionary<Point3d, List<PCFComponent>> componentDictionary = new Dictionary<Point3d, List<PCFComponent>>(new Point3dComparer());
            // Collects header-and-value pairs from attribute-free blocks that come before the
            // first model; each new model copies this collection.
            NameValueCollection attributes = new NameValueCollection();
            // Maps an item code to the material attributes that SetMaterials applies to every
            // model after parsing.
            Dictionary<string, AttributeDictionary> materialMap = new Dictionary<string, AttributeDictionary>();
            // Maps a MATERIAL-IDENTIFIER header value to its item code, so component blocks that
            // carry only a material identifier can still be given an item code.
            Dictionary<string, string> materialIDItemCodeMapping = new Dictionary<string, string>();
            PCFModel model = null;
            List<PCFBlock> pcfblocks = new List<PCFBlock>();

            PCFBlock block = null;
            // All blocks are read and scaled before any is interpreted, because the material and
            // item-code lookups below need blocks from anywhere in the file.
            while ((block = ReadBlock(reader)) != null)
            {
                //extract out the value of the first "POINTS" in attributes, and change them to project unit.
                if (dScale != 1.0)
                    ScalePointInsideBlock(block, dScale);
                pcfblocks.Add(block);
            }

            if (pcfblocks.Count == 0)
                return ReadPCFFileResult.Empty;

            // The query is deferred, but it is counted at once, and a file without an ISOGEN-FILES
            // block is rejected as Invalid.
            IEnumerable<PCFBlock> itemCodeBlocks = from b in pcfblocks where b.HeaderName == "ISOGEN-FILES" select b;
            if (itemCodeBlocks == null || itemCodeBlocks.Count() == 0)
                return ReadPCFFileResult.Invalid;

            // MATERIAL-IDENTIFIER blocks that have a header value and a non-empty ITEM-CODE fill
            // both material lookups; the whole query is later excluded from the component loop,
            // whether or not each block qualified.
            IEnumerable<PCFBlock> materialIdentifierMappingBlocks = from a in pcfblocks where (a.HeaderName == "MATERIAL-IDENTIFIER") select a;
            foreach (PCFBlock materialIdentifierMappingBlock in materialIdentifierMappingBlocks)
            {
                if (!string.IsNullOrEmpty(materialIdentifierMappingBlock.HeaderValue) &&
                    materialIdentifierMappingBlock.Attributes.AllKeys.Contains(PCFInReader.ITEMCODE) &&
                    !string.IsNullOrEmpty(materialIdentifierMappingBlock.Attributes[PCFInReader.ITEMCODE]))
                {
                    string itemCode = materialIdentifierMappingBlock.Attributes[PCFInReader.ITEMCODE];
                    // ITEM-CODE is removed before the attributes are copied, so the material
                    // attributes stored under the code don't contain the code itself.
                    materialIdentifierMappingBlock.Attributes.Remove(PCFInReader.ITEMCODE);
                    materialIDItemCodeMapping[materialIdentifierMappingBlock.HeaderValue] = itemCode;
                    materialMap[itemCode] = new AttributeDictionary(materialIdentifierMappingBlock.Attributes);
                }
            }

            // Header-only ITEM-CODE blocks, used below to fill missing descriptions and pressure
            // classes.
            IEnumerable<PCFBlock> itemCodeBlocks2 = from b in pcfblocks where b.HeaderName == ITEMCODE select b;
            // Blocks are handled in file order, and that order matters: a PIPELINE-REFERENCE
            // closes the previous model, and the blocks that follow belong to the new one.
            foreach (PCFBlock materialIdentifierBlock in pcfblocks.Except(materialIdentifierMappingBlocks))
            {
                // Tolerance.Global is process-wide; it is only ever raised here, to the largest
                // precision seen, and it is never restored afterwards.
                if (materialIdentifierBlock.Precision > Tolerance.Global.EqualPoint)
                {
                    Tolerance.Global = new Tolerance(materialIdentifierBlock.Precision, materialIdentifierBlock.Precision);
                }

                // A PIPELINE-REFERENCE block finishes the model being built and opens the next
                // one.
                if (materialIdentifierBlock.HeaderName == PCFInReader.PIPELINE_REFERENCE)
                {
                    // Add the model to model list
                    if (model != null)
                    {
                        // Build a complete model
                        ProcessComponentsInModel(componentDictionary, model, pcfmodels);
                    }
                    // clear dictionary for referencing build of next model
                    componentDictionary.Clear();
                    // The model is added to the list before its components are read, so
                    // ProcessComponentsInModel can later replace it in the list with split
                    // sub-models.
                    model = new PCFModel();
                    pcfmodels.Add(model);
                    model.LineNumber = materialIdentifierBlock.HeaderValue;
                    model.SetAttributes(materialIdentifierBlock.Attributes);
                    // Every model receives the same collected header values, because header values
                    // are only gathered while no model exists.
                    model.Attributes.Add(attributes);
                    model.Attributes.Add(PCFInReader.PIPELINE_REFERENCE, materialIdentifierBlock.HeaderValue);
                }
                else
                {
                    // sometimes PCF cannot support TAG exists seperately out of model.
                    if ((materialIdentifierBlock.HeaderName == PCFInReader.ITEMCODE) && !string.IsNullOrEmpty(materialIdentifierBlock.HeaderValue))
                    {
                        // A later ITEM-CODE block with the same code replaces the material
                        // attributes that an earlier MATERIAL-IDENTIFIER or ITEM-CODE block
                        // stored.
                        materialMap[materialIdentifierBlock.HeaderValue] = new AttributeDictionary(materialIdentifierBlock.Attributes);
                    }

                    // Only parse components in model
                    if (model == null && materialIdentifierBlock.Attributes.Count == 0)
                    {
                        // The header value can be null when the line held only a name, for example
                        // a bare "UNITS-BORE" line.
                        attributes.Add(materialIdentifierBlock.HeaderName, materialIdentifierBlock.HeaderValue);
                    }
                    else
                    {
                        // Get values - category.
                        foreach (string category in PCFBlock.CATEGORIES)
                        {
                            // Adds a CATEGORY attribute for each category name found among the
                            // block's keys.
                            if (materialIdentifierBlock.Attributes.AllKeys.Contains(category))
                            {
                                materialIdentifierBlock.AddAttribute("CATEGORY", category);
                            }
                        }
                        // update spool number.
                        if (materialIdentifierBlock.Attributes.AllKeys.Contains("SPOOL-IDENTIFIER"))
                        {
                            // SPOOL-IDENTIFIER is renamed to the key held in
                            // PCFBlock.SPOOL_NUMBER, keeping its value.
                            string strSpoolNumber = materialIdentifierBlock.Attributes["SPOOL-IDENTIFIER"];
                            materialIdentifierBlock.Attributes[PCFBlock.SPOOL_NUMBER] = strSpoolNumber;
                            materialIdentifierBlock.Attributes.Remove("SPOOL-IDENTIFIER");
                        }
                        // if SKEY cames with extra string (example : PP43)
                        if (materialIdentifierBlock.Attributes.AllKeys.Contains("SKEY") && !string.IsNullOrEmpty(materialIdentifierBlock.Attributes["SKEY"]))
                        {
                            // Keeps only the first whitespace-separated token of SKEY; for example
                            // "ELBW EXTRA" becomes "ELBW".
                            materialIdentifierBlock.Attributes["SKEY"] =
                                materialIdentifierBlock.Attributes["SKEY"].Split((char[])null, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                        }

                        //fill item code according to material id
                        if (!materialIdentifierBlock.Attributes.AllKeys.Contains(PCFInReader.ITEMCODE) || string.IsNullOrEmpty(materialIdentifierBlock.Attributes[PCFInReader.ITEMCODE]))
                        {
                            // A block that has no ITEM-CODE borrows one through its
                            // MATERIAL-IDENTIFIER, but only when that identifier appeared in a
                            // mapping block.
                            if (materialIdentifierBlock.Attributes.AllKeys.Contains("MATERIAL-IDENTIFIER") && !string.IsNullOrEmpty(materialIdentifierBlock.Attributes["MATERIAL-IDENTIFIER"]))
                            {
                                string materialIdentifier = materialIdentifierBlock.Attributes["MATERIAL-IDENTIFIER"];
                                if (materialIDItemCodeMapping.ContainsKey(materialIdentifier))
                                {
                                    materialIdentifierBlock.Attributes[PCFInReader.ITEMCODE] = materialIDItemCodeMapping[materialIdentifier];
                                }
                            }
                        }

                        PCFBlock standardbolt = materialIdentifierBlock;

                        Autodesk.ProcessPower.Iso.Data.Component cmp;
                        // The description and pressure class fallbacks are used only when the file
                        // has ITEM-CODE blocks to look them up in.
                        if (itemCodeBlocks2 != null && itemCodeBlocks2.Count() > 0)
                        {
                            string itemDescription = string.Empty;
                            if (standardbolt.Attributes.AllKeys.Contains("ITEM-DESCRIPTION"))
                                itemDescription = standardbolt.Attributes["ITEM-DESCRIPTION"];
                            if (string.IsNullOrEmpty(itemDescription))
                            {
                                // A blank or absent ITEM-DESCRIPTION is taken from the DESCRIPTION
                                // attribute of the block's ITEM-CODE entry.
                                string description = GetAttributeFromItemCode(standardbolt, itemCodeBlocks2, "DESCRIPTION");
                                if (!string.IsNullOrEmpty(description))
                                {
                                    standardbolt.Attributes["ITEM-DESCRIPTION"] = description;
                                }
                            }
                            string schClass = string.Empty;
                            if (standardbolt.Attributes.AllKeys.Contains("SCHClass"))
                                schClass = standardbolt.Attributes["SCHClass"];
                            if (string.IsNullOrEmpty(schClass))
                            {
                                // PressureClass is tried first and RATING second. Only the leading
                                // digits are kept in SCHClass, so "300LB" is stored as "300".
                                string pressureClass = GetAttributeFromItemCode(standardbolt, itemCodeBlocks2, "PressureClass");
                                if (string.IsNullOrEmpty(pressureClass))
                                {
                                    pressureClass = GetAttributeFromItemCode(standardbolt, itemCodeBlocks2, "RATING");
                                }
                                if (!string.IsNullOrEmpty(pressureClass))
                                {
                                    // Matches the run of digits at the start of the pressure
                                    // class.
                                    Match match = Regex.Match(pressureClass, "^[0-9]+");
                                    if (match != null)
                                    {
                                        pressureClass = match.ToString();
                                    }
                                    standardbolt.Attributes["SCHClass"] = pressureClass;
                                }
                            }
                        }

                        {
                            // Components created before the first PIPELINE-REFERENCE still go into
                            // the dictionary, which is cleared when the first model opens.
                            cmp = _factory.CreateComponent(standardbolt);

                            // Make former Olet as ThreePort fitting if start and end coincide with centerpoint
                            if (standardbolt.HeaderName.ToUpper() == "OLET" && standardbolt.Coordinate != null && standardbolt.CenterPoint != null)
                            {
                                // An olet whose start and end both sit on the block's coordinate
                                // point is moved so that both ends lie on its centre point.
                                if (cmp != null && cmp.Start == (Point3d)cmp.End && cmp.Start.Point == new Point3d(standardbolt.Coordinate))
                                {
                                    double[] ptStart = materialIdentifierBlock.CenterPoint;
                                    double[] ptEnd = materialIdentifierBlock.CenterPoint;
                                    cmp.Start.Point = new Point3d(ptStart);
                                    cmp.End.Point = new Point3d(ptEnd);
                                }
                            }

                            if (cmp != null)
                            {
                                // For flanged fittings with branches, the branch connection types
                                // are copied from the block, which parsed them.
                                if (cmp is IFlange)
                                {
                                    if (cmp is FourPortFitting)
                                    {
                                        FourPortFitting fourPort = cmp as FourPortFitting;
                                        fourPort.Branch1.ConnectionType = standardbolt.Branch1ConnectionType;
                                        fourPort.Branch2.ConnectionType = standardbolt.Branch2ConnectionType;
                                    }
                                    else if (cmp is ThreePortFitting)
                                    {
                                        (cmp as ThreePortFitting).Branch1.ConnectionType = standardbolt.Branch1ConnectionType;
                                    }
                                }

                                // Supports are left out of spec collection; the same spec name is
                                // stored once even when many components carry it.
                                if (cmp.ClassName.ToUpper() != "SUPPORT" && cmp.Attributes.AllKeys.Contains("PIPING-SPEC"))
                                {
                                    string specName = cmp.Attributes["PIPING-SPEC"];
                                    if (!string.IsNullOrEmpty(specName) && !this.SpecNames.Contains(specName))
                                    {
                                        this.SpecNames.Add(specName);
                                    }
                                }

                                var pcfCmp = new PCFComponent(cmp);
                                // Only pipe-run components other than bolts enter the connection
                                // dictionary, and that dictionary is what ProcessComponentsInModel
                                // connects into the model.
                                if (cmp is Autodesk.ProcessPower.Iso.Data.PipeRunComponent && !(cmp is Bolt))
                                {
                                    PCFUtils.AddToComponentDictionary(componentDictionary, pcfCmp);
                                    PipeRunComponent runCmp = cmp as PipeRunComponent;
                                    // A true flag already set by the factory is kept; these checks
                                    // can only turn the flags on.
                                    if (!runCmp.Continuation)
                                    {
                                        runCmp.Continuation = this.GetContinuationStatus(runCmp);
                                    }
                                    // Existing status is derived from the attribute rules in
                                    // GetExistingStatus when the component isn't already marked
                                    // existing.
                                    if (!runCmp.Existing)
                                    {
                                        runCmp.Existing = this.GetExistingStatus(runCmp);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Add the last model to model list
            if (model != null)
            {
                // Build a complete model
                ProcessComponentsInModel(componentDictionary, model, pcfmodels);
            }

            // Validate model - model cannot only have anchor fittings.
            ValidateModels(pcfmodels);

            // Set Materials
            foreach (PCFModel pcf in pcfmodels)
            {
                // Material attributes are applied per model from the lookups gathered from
                // MATERIAL-IDENTIFIER and ITEM-CODE blocks across the whole file.
                pcf.SetMaterials(materialMap);
                // set units
                AttributeDictionary attrs = model.Attributes;
                PCFMeasurementSystems pcfunit = new PCFMeasurementSystems();

                pcfunit.Coordinates = new PCFMeasurementInfo(GetPCFUnit("UNITS-CO-ORDS", attrs));
                pcfunit.Size = new PCFMeasurementInfo(GetPCFUnit("UNITS-BORE", attrs));
                pcfunit.BoltDiameter = new PCFMeasurementInfo(GetPCFUnit("UNITS-BOLT-DIA", attrs));
                pcfunit.BoltLength = new PCFMeasurementInfo(GetPCFUnit("UNITS-BOLT-LENGTH", attrs));
                pcf.Units = pcfunit;
            }

            // Check if any change on pcfmodels.
            if (GetComponentsSize(pcfmodels) == length)
            {
                return ReadPCFFileResult.NoComponents;
            }

            return ReadPCFFileResult.OK;
        }

        /// <summary>
        /// With no non-empty item code and not a Connector, a component is existing unless it is an
        /// EndConnection or its class name is in NonExistComponentNames. Otherwise it is existing
        /// if SPECIAL-STATUS includes EXISTING, if STATUS includes DOTTED-DIMENSIONED, if it has a
        /// CONTINUATION key, or if it is a bolt with a BOLT-NOT-ON-MATERIAL-LIST key.
        /// </summary>
        private bool GetExistingStatus(Autodesk.ProcessPower.Iso.Data.Component component)
        {
            // the exist status if only determined by these rules, so override current status if need.
            bool existball = false;
            // Any key ending in ITEM-CODE counts, and the flag is overwritten on each match, so
            // the last such key in the collection decides it.
            for (int index = 0; index < (component.Attributes as NameValueCollection).AllKeys.Length; index++)
            {
                string key = (component.Attributes as NameValueCollection).AllKeys[index];
                if (key.EndsWith(PCFInReader.ITEMCODE, StringComparison.Ordinal))
                {
                    existball = !string.IsNullOrEmpty((component.Attributes as NameValueCollection)[key]);
                }
            }

            bool existrod = false;
            // For example, a pipe block without an item code becomes existing here, while a
            // FLOW-ARROW without one does not.
            if (!existball && !(component is Connector))
            {
                if (!(component is EndConnection) && !PCFInReader.NonExistComponentNames.Contains(component.ClassName))
                {
                    existrod = true;
                }
            }
            else
            {
                // Values are compared whole, so only a value exactly equal to EXISTING counts, not
                // one that merely contains it.
                string[] strSpecialStatus = (component.Attributes as NameValueCollection).GetValues("SPECIAL-STATUS");
                if (strSpecialStatus != null)
                {
                    existrod = strSpecialStatus.Contains(PCFInReader.EXISTING);
                }
                if (!existrod)
                {
                    strSpecialStatus = (component.Attributes as NameValueCollection).GetValues("STATUS");
                    if (strSpecialStatus != null)
                    {
                        existrod = strSpecialStatus.Contains("DOTTED-DIMENSIONED");
                    }
                }
                if (!existrod)
                {
                    // A continuation component also counts as existing.
                    existrod = this.GetContinuationStatus(component);
                }
                // For bolts, the presence of the key is enough, whatever its value.
                if (!existrod && ((component as Bolt) != null))
                {
                    existrod = (component.Attributes as NameValueCollection).AllKeys.Contains("BOLT-NOT-ON-MATERIAL-LIST");
                }
            }

            return existrod;
        }

        /// <summary>
        /// Only whether a CONTINUATION key is present matters; its value is ignored.
        /// </summary>
        private bool GetContinuationStatus(Autodesk.ProcessPower.Iso.Data.Component component)
        {
            return (component.Attributes as NameValueCollection).AllKeys.Contains("CONTINUATION");
        }

        /// <summary>
        /// Process Pipe Components in model, connects pipe components recursively
        /// </summary>
        /// <param name="componentDictionary"></param>
        /// <param name="model"></param>
        private void ProcessComponentsInModel(Dictionary<Point3d, List<PCFComponent>> componentDictionary, PCFModel model, List<PCFModel> pcfmodels)
        {
            // Tap connections are restored into the dictionary before the graph is built, so the
            // graph includes them.
            RestoreTapConnectionForStubin(model, componentDictionary);
            // Builds the Connected relations between components that share dictionary points; the
            // angle and olet steps below rely on these relations.
            PCFUtils.AddComponentsToComponentGraph(componentDictionary, model, RelationType.Connected);

            // update angle if it has been null.
            UpdateComponentAngles(model);

            // Runs after the graph is built, because olet sizes are taken from the olet's
            // connected neighbours.
            SetOletSizes(model);

            // We need to split a model if the model can eventually can be narrowed down into two or more sub-models
            List<PCFModel> listSplitModels = null;
            // A non-null result means the model falls apart into separate groups; the sub-models
            // are appended at the end of the list in its place.
            if ((listSplitModels = PCFUtils.ConnectedComponentsAlgorithm(model)) != null)
            {
                pcfmodels.Remove(model);
                pcfmodels.AddRange(listSplitModels);
                listSplitModels = null;
            }
        }

        private void UpdateComponentAngles(PCFModel model)
        {
            // An absent ANGLE key gives null, so only components with a non-empty ANGLE are
            // converted here.
            IEnumerable<PCFComponent> components = model.Components.Where(pcfc => !string.IsNullOrEmpty(pcfc.Model.Attributes["ANGLE"]));
            // update model if angle is not null.
            foreach (PCFComponent pcfc in components)
            {
                Component cpt = pcfc.Model;
                string strAngle = cpt.Attributes["ANGLE"];
                double dAngle = 0.0;
                if (Util.TryParseInvariant(strAngle, ref dAngle))
                {
                    //back up ANGLE and convert it from hundredths of a degree to decimal degrees.
                    cpt.Attributes["ANGLE-CDEG"] = strAngle;
                    // The stored angle is in hundredths of a degree, so "9000" becomes "90", and
                    // the raw text is kept in ANGLE-CDEG; a value that fails to parse is left as
                    // it was.
                    string newAngle = (dAngle / 100.0).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    cpt.Attributes["ANGLE"] = newAngle;
                }
            }

            // update model if angle is null and it's an elbow.
            IEnumerable<PCFComponent> pcfElbows = model.Components.Where(
                                                                         pcfc =>
                                                                         Util.IsElbow(pcfc.Model)
                                                                         && string.IsNullOrEmpty(pcfc.Model.Attributes["ANGLE"]));
            // The elbow query is deferred and runs after the loop above, so it only picks up
            // elbows that still have no ANGLE.
            foreach (PCFComponent pcfElbow in pcfElbows)
            {
                // The bend is π minus the angle between the two port directions. For perpendicular
                // ports this gives π − π/2 = π/2, which is stored as ANGLE "90" and ANGLE-CDEG
                // "9000"; for opposite directions it gives 0.
                double dAngle = Math.PI - pcfElbow.Model.Start.Direction.GetAngleTo(pcfElbow.Model.End.Direction);
                //convert radian to decimal degree
                dAngle = dAngle / Math.PI * 180.0;
                pcfElbow.Model.Attributes["ANGLE-CDEG"] = (dAngle * 100.0).ToString(System.Globalization.CultureInfo.InvariantCulture);
                //convert to string
                pcfElbow.Model.Attributes["ANGLE"] = dAngle.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void SetOletSizes(PCFModel model)
        {
            // An olet is skipped when both of its ends already have a diameter; otherwise the
            // first suitable connected fitting or pipe supplies one size for both ends.
            foreach (PCFComponent pcfcmp in model.Components)
            {
                //Get the size of the TAP point.
                if (Util.IsOlet(pcfcmp.Model))
                {
                    ThreePortFitting olet = pcfcmp.Model as ThreePortFitting;
                    //Find conections on that CP
                    if (olet.Start.Diameter != 0.0 && olet.End.Diameter != 0.0)
                    {
                        continue;
                    }
                    // Needs the Connected relations that AddComponentsToComponentGraph created
                    // earlier in ProcessComponentsInModel.
                    IEnumerable<PCFComponent> connections = model.FindRelated(RelationType.Connected, pcfcmp);
                    bool sizeSet = false;
                    foreach (PCFComponent comp in connections)
                    {
                        Component component = comp.Model;
                        //Iterate throu connections to find the ones that goes on CP
                        if (component is Fitting)
                        {
                            // Dynamic connection points are excluded, so only the fixed ports of
                            // the fitting are tested.
                            foreach (IsoPoint3d connectionPoint in (from p in component.ConnectionPoints
                                                                    where !component.DynamicConnectionPoints.Contains(p)
                                                                    select p))
                            {
                                // Get vectors from connection point to component center and from connection to olet center
                                Vector3d connectionToComponent = connectionPoint.Point.GetVectorTo(component.CenterPoint);
                                Vector3d connectionToOlet = connectionPoint.Point.GetVectorTo(olet.CenterPoint);
                                // The fitting is on the olet's centre point when the centres
                                // coincide, or when the olet centre lies no farther from the port
                                // than the fitting centre and in the same direction, that is,
                                // between the port and the fitting centre.
                                if (component.CenterPoint.Equals(olet.CenterPoint) ||
                                    (connectionToOlet.Length <= connectionToComponent.Length && Util.IsApproxCodirectionalTo(connectionToOlet, connectionToComponent)))
                                {
                                    // Takes the first non-zero port diameter of the fitting; a
                                    // zero result leaves the olet unchanged, but it still counts
                                    // as matched and stops the search.
                                    double size = (from p in component.ConnectionPoints where p.Diameter != 0 select p).FirstOrDefault().Diameter;
                                    if (size != 0)
                                    {
                                        olet.Start.Diameter = size;
                                        olet.End.Diameter = size;
                                    }
                                    sizeSet = true;
                                    break;
                                }
                                else if (sizeSet)
                                {
                                    break;
                                }
                            }
                        }
                        else if (component is Pipe)
                        {
                            //if the olet center lies on centerline

                            if (component.Start.Point == olet.CenterPoint || component.End.Point == olet.CenterPoint)
                            {
                                sizeSet = true;
                            }
                            else
                            {
                                //if vectors (olet center,end) and (olet center, start) are parallel and the length is equal to the pipe size
                                //then it is honestly stubin.
                                Vector3d startToCenter = component.Start - olet.CenterPoint;
                                // A pipe whose start-to-centre and end-to-centre vectors are
                                // parallel has the olet centre on its line, so it is treated as
                                // the header pipe of the olet.
                                Vector3d endToCenter = component.End - olet.CenterPoint;
                                if (Util.IsApproxParallelTo(startToCenter, endToCenter))
                                {
                                    sizeSet = true;
                                }
                            }
                            if (sizeSet)
                            {
                                // Both olet ends take the pipe's start diameter.
                                olet.Start.Diameter = component.Start.Diameter;
                                olet.End.Diameter = component.Start.Diameter;
                                break;
                            }
                        }
                        if (sizeSet)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from a named point of a component along its connections, never going back to
        /// previous, and returns the first point of a neighbour with non-zero length and a non-zero
        /// direction. When a neighbour has zero length, it searches on from that neighbour's other
        /// end and then from the reached point itself; null means nothing was found.
        /// </summary>
        private IsoPoint3d? GetAdjacentPoint(IsoPoint3d point, PCFComponent component, PCFComponent previous, ModelType type, PCFModel model)
        {
            // Only connections that leave from this point's name, and that don't lead back to the
            // component just visited, are followed.
            foreach (PCFConnection<PCFComponent> connection in (from c in model.FindConnections(component) where c.SourcePointName == point.Name && !(object.ReferenceEquals(c.Target, previous)) select c))
            {
                var target = connection.Target;
                var targetPoint = connection.GetTargetPoint(type);
                if (targetPoint != null)
                {
                    IsoPoint3d ip = targetPoint.Value;
                    // A neighbour of non-zero length ends the search, unless the reached point has
                    // no direction; in that case the next connection is tried.
                    if (!Util.FuzzyZero(target[type].Length))
                    {
                        // We are in reducer / eccentric directly. So return 'opposite' poin        
                        if (ip.Direction.IsZeroLength())
                        {
                            continue;
                        }
                        return ip;
                    }
                    else
                    {
                        // We're on the rigid pipe. So call recursively
                        var connectionPoint = target[type].Start.Name != ip.Name
                                                   ? GetAdjacentPoint(target[type].Start, target, component, type, model)
                                                   : GetAdjacentPoint(target[type].End, target, component, type, model)
                                  ;

                        // If the far end of the zero-length neighbour leads nowhere, the search
                        // continues from the point where the connection arrived.
                        if (!connectionPoint.HasValue)
                        {
                            connectionPoint = GetAdjacentPoint(ip, target, component, type, model);
                        }
                        if (connectionPoint.HasValue)
                        {
                            return connectionPoint.Value;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes every model whose components are all anchors, connectors or end connections, and
        /// so also every model with no components at all.
        /// </summary>
        private void ValidateModels(List<PCFModel> pcfmodels)
        {
            if (pcfmodels == null || pcfmodels.Count() == 0)
                return;
            // Models are grouped by line number first; removal still goes straight to the
            // pcfmodels list, which is not the collection being iterated.
            Dictionary<string, List<PCFModel>> lineToModels = new Dictionary<string, List<PCFModel>>();
            foreach (PCFModel model in pcfmodels)
            {
                if (lineToModels.ContainsKey(model.LineNumber) == false)
                {
                    List<PCFModel> sameLineModels = new List<PCFModel>();
                    sameLineModels.Add(model);
                    lineToModels.Add(model.LineNumber, sameLineModels);
                }
                else
                {
                    lineToModels[model.LineNumber].Add(model);
                }
            }

            foreach (KeyValuePair<string, List<PCFModel>> line2Models in lineToModels)
            {
                List<PCFModel> models = line2Models.Value;
                foreach (PCFModel model in models)
                {
                    // FirstOrDefault returns null when no component falls outside the three kinds,
                    // and then the model is dropped.
                    if (model.Components.FirstOrDefault(c => !(c.Model is AnchorFitting || c.Model is Connector || c.Model is EndConnection)) == null)
                    {
                        pcfmodels.Remove(model);
                    }
                }
            }
        }

        /// <summary>
        /// Determine if next character is white space, characters are just peeked, not read.
        /// </summary>
        private static bool IsNextCharWhiteSpace(StreamReader reader)
        {
            // Peek doesn't consume the character, so the caller can still read the whole line with
            // ReadLine.
            int next = reader.Peek();

            // At the end of the stream, -1 counts as not whitespace, which ends both loops in
            // ReadBlock.
            if (next == -1)
            {
                return false;
            }

            return char.IsWhiteSpace((char)next);
        }

        /// <summary>
        /// Parse attribute item to attribute name and value.
        /// </summary>
        /// <param name="input">input string</param>
        private static KeyValuePair<string, string>? ParseAttribute(String input)
        {
            // Null is returned for null, empty or all-whitespace lines, and callers skip those.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            var attribute = input.Trim();
            if (string.IsNullOrEmpty(attribute))
            {
                return null;
            }

            // The name runs up to the first whitespace character, or the whole trimmed text when
            // there is none.
            int index = -1;
            for (index = 0; index < attribute.Length; index++)
            {
                // attribute name ends at the first white space
                if (Char.IsWhiteSpace(attribute[index]))
                    break;
            }

            // parse attribute name
            string attName = attribute.Substring(0, index);

            // attribute value
            string attValue = null;
            // A line holding only a name keeps a null value; for example "  CO-ORDS  100 200 300"
            // gives the name "CO-ORDS" and the value "100 200 300".
            if (index < attribute.Length)
            {
                attValue = attribute.Substring(index);

                // remove white space
                attValue = attValue.Trim();
                // Trailing NUL characters are removed as well, after the whitespace trim.
                attValue = attValue.Trim('\0');
            }

            // The name keeps its case as written; callers compare it either exactly or ignoring
            // case.
            return new KeyValuePair<string, string>(attName, attValue);
        }

        /// <summary>
        /// Reads block, ends on an empty line or end of the stream
        /// </summary>
        private static PCFBlock ReadBlock(StreamReader reader)
        {
            // Indented and blank lines before a header are skipped; a blank line counts as
            // indented because its next character is a line break.
            while (!reader.EndOfStream && IsNextCharWhiteSpace(reader))
            {
                reader.ReadLine();
            }

            if (reader.EndOfStream)
            {
                return null;
            }

            // The header line is the first line that doesn't start with whitespace, and every
            // following indented line belongs to this block.
            String line1 = reader.ReadLine();

            KeyValuePair<string, string>? attribute = ParseAttribute(line1);
            // A header that can't be parsed returns null, which callers treat as the end of the
            // stream.
            if (attribute == null)
            {
                return null;
            }
            // The header name decides the block subclass; its value may be null for a header given
            // with no value.
            PCFBlock block = PCFInReader.CreatePCFBlock(attribute.Value.Key);
            block.HeaderName = attribute.Value.Key;
            block.HeaderValue = attribute.Value.Value;

            // tap process data: 
            bool bTapConnectionFlag = false;
            // Counts the attributes seen so far whose names begin with LEVEL; only when exactly
            // two have been seen are END-POINT and CENTRE-POINT renamed with a -2 suffix.
            int nLevel = 0;

            while (!reader.EndOfStream && IsNextCharWhiteSpace(reader))
            {
                line1 = reader.ReadLine();
                if (line1 == null)
                {
                    break;
                }

                attribute = ParseAttribute(line1);
                if (attribute != null)
                {
                    string attName = attribute.Value.Key;
                    // Only the CO-ORDS line that comes right after TAP-CONNECTION is renamed to
                    // TAP-CO-ORDS, because the flag is reset on every attribute.
                    if ((bTapConnectionFlag) && (string.Compare(attName, "CO-ORDS", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        attName = "TAP-CO-ORDS";
                    }
                    else if (2 == nLevel)
                    {
                        if (string.Compare(attName, "END-POINT", StringComparison.OrdinalIgnoreCase) == 0)
                            attName = "END-POINT-2";
                        else if (string.Compare(attName, "CENTRE-POINT", StringComparison.OrdinalIgnoreCase) == 0)
                            attName = "CENTRE-POINT-2";
                    }

                    // Set after any renaming, so it marks only the line directly after a
                    // TAP-CONNECTION line.
                    bTapConnectionFlag = (string.Compare(attName, "TAP-CONNECTION", StringComparison.OrdinalIgnoreCase) == 0);

                    // The LEVEL line itself is added under its own name; only the lines after it
                    // are renamed.
                    if (attName.StartsWith("LEVEL", StringComparison.OrdinalIgnoreCase))
                    {
                        nLevel++;
                    }

                    block.AddAttribute(attName, attribute.Value.Value);
                }
            }

            return block;
        }

        private static PCFBlock CreatePCFBlock(String strHeaderName)
        {
            PCFBlock pcfblk = new PCFBlock();
            // Header names are matched exactly, case included; any other header gets a plain
            // PCFBlock.
            if (strHeaderName == "VALVE-MULTIWAY")
            {
                MultiPortValveBlock mpvb = new MultiPortValveBlock();
                pcfblk = mpvb;
            }
            else if (strHeaderName == "VALVE-ANGLE" || strHeaderName == "INSTRUMENT-ANGLE")
            {
                AngleValveBlock angleVal = new AngleValveBlock();
                pcfblk = angleVal;
            }
            else if (strHeaderName == "REFERENCE-DIMENSION")
            {
                ReferenceDimensionBlock refDim = new ReferenceDimensionBlock();
                pcfblk = refDim;
            }
            return pcfblk;
        }

        /// <summary>
        /// Get Unit value from unit block attribute type, e.g. UNITS-CO-ORDS
        /// </summary>
        /// <param name="unitsType">Unit type: UNITS-CO-ORDS or UNITS-BORE ...</param>
        /// <param name="attributes">Attribute dictionary of PCF header(s)</param>
        /// <returns>Unit value as PCFUnitType </returns>
        private static PCFUnits GetPCFUnit(string unitsType, AttributeDictionary attributes)
        {
            // Any other units type, a missing value, or an unknown spelling gives Undefined.
            if (string.IsNullOrEmpty(unitsType))
            {
                return PCFUnits.Undefined;
            }

            PCFUnits pcfunit = PCFUnits.Undefined;

            // Values are compared with the case as written, so "mm" gives Undefined rather than
            // Mm.
            string strValue = attributes[unitsType];
            if (unitsType == "UNITS-CO-ORDS" ||
                unitsType == "UNITS-BORE" ||
                unitsType == "UNITS-BOLT-DIA" ||
                unitsType == "UNITS-BOLT-LENGTH")
            {
                if (string.Equals(strValue, "MM"))
                {
                    pcfunit = PCFUnits.Mm;
                }
                else if (string.Equals(strValue, "INCH"))
                {
                    pcfunit = PCFUnits.Inch;
                }
                else if (string.Equals(strValue, "MM-HUNDREDTHS"))
                {
                    pcfunit = PCFUnits.MmHundredths;
                }
                else if (string.Equals(strValue, "INCH-SIXTEENTH"))
                {
                    pcfunit = PCFUnits.InchSixteenth;
                }
            }
            return pcfunit;
        }

        /// <summary>
        /// Parse unit length value from PCF file
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static PCFUnits ParseLengthUnit(StreamReader reader)
        {
            // The reader is consumed up to and including the first PIPELINE-REFERENCE header, or
            // to the end of the stream when there is none.
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            AttributeDictionary unitBlocks = new AttributeDictionary();
            PCFBlock block = null;
            // Only header blocks that come before the first pipeline are examined.
            while ((block = ReadBlock(reader)) != null)
            {
                if (block.HeaderName == PCFInReader.PIPELINE_REFERENCE)
                {
                    break;
                }

                // Any UNITS- header is collected, though only the coordinate unit is returned.
                if (block.HeaderName.StartsWith("UNITS-", StringComparison.Ordinal))
                {
                    unitBlocks.Add(block.HeaderName, block.HeaderValue);
                }
            }

            // Having no UNITS- header at all raises an exception, which Read reports as Invalid.
            if (unitBlocks.Count == 0)
            {
                throw new ArgumentNullException("reader");
            }

            // Returns Undefined when unit headers exist but UNITS-CO-ORDS is missing or spelled in
            // an unknown way.
            return GetPCFUnit("UNITS-CO-ORDS", unitBlocks);
        }
    }
}
