/*
 * Compares the parts placed in the active drawing with their records in a pipe specification and
 * collects the differences so they can be shown and written back. The graphic check is handed to
 * PnP3dSpecCheckUpdateUtilMgd, which adds entries to a dictionary that is later passed to
 * DimensionUpdateESW. The non-graphic check walks the drawing's engineering items and matches each
 * one to its spec record by SpecRecordId. CheckPropertiesDiff then compares the part and each of
 * its ports property by property, converting weight and length units first, and stores a
 * NonGraphicCheckValueItem for every difference. UpdateNonGraphicData later writes those stored
 * values back into the drawing parts. Results from both checks build up across calls until the
 * matching Reset method clears them, and the non-graphic list exists only after
 * ResetNonGraphicPropsCheckResult has run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using Autodesk.ProcessPower.PartsRepository;
using System.Collections.Specialized;

using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ProjectManager;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    internal class PnP3dSpecChecker : PnPSpecChecker
    {
        #region Constructors

        /// <summary>
        /// Only the graphic results dictionary is created here; m_nonGraphicDiffItems stays null
        /// until ResetNonGraphicPropsCheckResult runs, so NonGraphicPropsCount and
        /// CheckNonGraphicProperties depend on that call coming first.
        /// </summary>
        public PnP3dSpecChecker()
        {
            m_GraphicPropCheckResults = new Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Check graphic properties including UnitBoundingBox and ConnectionPointOrigins.
        /// </summary>
        /// <remarks>In particular multi-port part, non-port decendant tend to be erased 
        /// because of Object Graph Traversal pattern. In such situation, we assume such
        /// object is compatible just let it go and wait for next time make it compatible.
        /// </remarks>
        /// <param name="specName">Part Specification Name</param>
        /// <returns>true means some item is updated. false means nothing is updated.</returns>
        public override bool CheckGraphicProps(string specName, PipePartSpecification specPartsRepository)
        {
            bool bupdated = false;
            // The check runs when no update settings exist, or when the settings allow geometry
            // property updates; otherwise false is returned without calling the helper.
            if (PnPSpecUIHelper.UpdateSettings == null || PnPSpecUIHelper.UpdateSettings.BeUpdateGeometryProperty == true)
            {
                // The count is taken before the helper adds to the shared dictionary, so the
                // result reports only whether this call added entries, not whether earlier calls
                // did.
                int ii = m_GraphicPropCheckResults.Count;
                if (PnP3dSpecCheckUpdateUtilMgd.CheckGraphicProperties(ref m_GraphicPropCheckResults, specName, specPartsRepository))
                {
                    // Both conditions must hold: the helper must return true and the dictionary
                    // must have grown. If the helper returns true but adds nothing, bupdated stays
                    // false.
                    bupdated = m_GraphicPropCheckResults.Count > ii;
                }
            }
            return bupdated;
        }
        
        /// <summary>
        /// Specifies whether or not the additional graphic properties check is needed.
        /// </summary>
        /// <returns>true or false</returns>
        public override bool NeedsGraphicPropsCheck()
        {
            return true;
        }

        /// <summary>
        /// Reset graphics properties check result.
        /// </summary>
        public override void ResetGraphicsPropsCheckResult()
        {
            // The dictionary is created again if needed so that the Clear below always has an
            // object to act on.
            if (m_GraphicPropCheckResults == null)
            {
                m_GraphicPropCheckResults = new Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue>();
            }
            m_GraphicPropCheckResults.Clear();
        }


        /// <summary>
        /// Call to show Graphic Properties Check result
        /// </summary>
        public override void ShowGraphicPropsCheckResult()
        {
            // With no results, nothing is shown.
            if (GraphicPropsCount() <= 0)
                return;
            
            // get the copy for showing
            Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> showDictionary = 
                new Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue>(m_GraphicPropCheckResults);

            // The dialog gets its own dictionary holding the same entries, so clearing or adding
            // to m_GraphicPropCheckResults afterwards does not change which entries it holds.
            DimensionUpdateESW.Show(showDictionary);
        }                  
 
        /// <summary>
        /// Get Graphics Properties Check Count
        /// </summary>
        /// <returns>Check results count</returns>
        public override int GraphicPropsCount()
        {
            return m_GraphicPropCheckResults.Count;
        }
        /// <summary>
        /// reset the Non-graphic check result list,
        /// called before check each part family
        /// </summary>
        public override void ResetNonGraphicPropsCheckResult()
        {
            // This is the only place, besides the declaration, where the non-graphic list gets
            // created.
            if (m_nonGraphicDiffItems == null)
            {
                m_nonGraphicDiffItems = new ArrayList();
            }
            if (m_nonGraphicDiffItems.Count > 0)
            {
                // if the diff item list is not empty, clear it
                m_nonGraphicDiffItems.Clear();
            }
        }
        /// <summary>
        /// Get Non-Graphic Check Count
        /// </summary>
        /// <returns>Non-Graphic Check Count</returns>
        public override int NonGraphicPropsCount()
        {
            // Throws if ResetNonGraphicPropsCheckResult has never run, because the list is still
            // null.
            return m_nonGraphicDiffItems.Count;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Decides whether a property may be reported as a difference. A null or empty name returns
        /// false. Length on a valve returns true before the filter is consulted, so it is reported
        /// even if the filter lists it. Any other name found in SpecUpdateCheckNonGraphicFilter
        /// returns false.
        /// </summary>
        private bool IsValidProp(string prop, bool bIsValve)
        {
            // Some properties not to register diff, because these
            // properties are
            // (1) static properties not to be changed (BranchNumber...)
            // (2) Read-Only properties (Length, FlangeRatingID...)
            // (3) Read-Write but not to be changed (UnitBoundingBox...)

            if (String.IsNullOrEmpty(prop))
                return false;

            // Length is matched ignoring case; for any part type other than a valve, Length falls
            // through to the filter check like any other property.
            if (0 == String.Compare(prop, "Length", StringComparison.OrdinalIgnoreCase)
                & bIsValve)
            {
                //valve length should be updated on during checker
                return true;
            }

            if (PnPSpecUIHelper.SpecUpdateCheckNonGraphicFilter.Contains(prop))
                return false;

            return true;
        }


        /// <summary>
        /// Adds an item to diffList for each property whose spec value differs from the drawing
        /// value. Weight, LinearWeight and properties marked as length units are converted to the
        /// drawing's units before they are compared. portIndex is -1 when the containers are whole
        /// parts and the port position when they are ports.
        /// </summary>
        private void CheckPropertiesDiff(PropertyContainer compareObjectInDrawing, 
            PropertyContainer compareObjectInSpec, int portIndex, string partType, 
            Units dwgLengthUnit, Units specLengthUnit, ref ArrayList diffList)
        {
            // The part type is matched ignoring case; bPipeBend and bValve switch on the special
            // handling further down the loop.
            bool bPipeBend = 0 == String.Compare(partType, "PipeBend", StringComparison.OrdinalIgnoreCase);
            bool bValve = 0 == String.Compare(partType, "Valve", StringComparison.OrdinalIgnoreCase);
            // The spec-to-drawing length factor is computed once per container; it is used only
            // for properties whose UNITTYPE attribute is LengthUnit, and only when it is not 1.
            double scale = NominalDiameter.GetScale(specLengthUnit, dwgLengthUnit);

            // The loop walks the spec's property names, so a property that exists only in the
            // drawing is never reported.
            for (int ii=0; ii < compareObjectInSpec.PropertyNames.Count; ++ii)
            {
                // A cancelled progress dialog stops the loop at once, leaving whatever diffList
                // already holds.
                if (PnPSpecUIHelper.IsProgressDlgCanceled) 
                    return;
                
                string propName = compareObjectInSpec.PropertyNames[ii];
                if (String.IsNullOrEmpty(propName))
                    continue;
                
                //if the two property container does not have the same property name,
                //continue the loop in "for" to look for the next property name, because
                //the drawing would not get the data from next version spec.
                if (!compareObjectInDrawing.PropertyNames.Contains(propName))
                {
                    continue;
                }

                //the BendAngle in spec for Pipe Bend could difference with the BendAngle in 
                //drawing if user want to change the value, but if he accepts the update,
                //the value would back to the BendAngle in spec.
                //In order not to lose BendAngle in drawing, we decide to skip these parts.
                if (bPipeBend)
                {
                    if ((0 == String.Compare(propName, "PartFamilyLongDesc", StringComparison.Ordinal))
                        || (0 == String.Compare(propName, "PartSizeLongDesc", StringComparison.Ordinal))
                        || (0 == String.Compare(propName, "ShortDescription", StringComparison.Ordinal))
                        || (0 == String.Compare(propName, "ContentIsoSymbolDefinition", StringComparison.Ordinal)))
                    {
                        continue;
                    }
                }

                //weighted valve could not update the graphics because of its complex children's graphics design,
                //the update will handle the GripPoints, BoundingBox and UnitBoundingBox,
                //so Length, NominalDiameterIn/Out need to update  
                if (!IsValidProp(propName, bValve))
                    continue;

                PartProperty p = compareObjectInDrawing.GetPropertyDesc(propName);
                // Properties flagged as expressions in the drawing are never reported.
                if (p.IsExpression)
                    continue;
                // The per-type filter DoesPropertyNeedUpdateFromSpec can exclude further columns
                // for this part type.
                if (!DoesPropertyNeedUpdateFromSpec(partType, propName))
                    continue;
                // The unit columns are not reported as differences of their own; they are read
                // only to convert Weight and LinearWeight below.
                if ((0 == String.Compare(propName, "WeightUnit", StringComparison.Ordinal))
                    || (0 == String.Compare(propName, "LinearWeightUnit", StringComparison.Ordinal)))
                    continue;

                object o_dwgPropValue = compareObjectInDrawing[propName];
                object o_specPropValue = compareObjectInSpec[propName];

                // An empty, null or DBNull spec value never produces a difference, so a blank spec
                // field cannot clear a value already in the drawing.
                if (o_specPropValue is DBNull || o_specPropValue == null || String.IsNullOrEmpty(o_specPropValue.ToString()))
                    continue;

                // A Boolean that is DBNull in the drawing and false in the spec counts as equal.
                if (p.Type == typeof(Boolean) && (o_dwgPropValue is DBNull) && (o_specPropValue == null ||
                    Object.Equals(o_specPropValue, false)))
                    continue;

                if (o_specPropValue is DBNull && (o_dwgPropValue == null ||
                    Object.Equals(o_dwgPropValue, false)))
                    continue;


                bool bPropertyDiff = false;

                //in many cases Empty is treated as equal to DBNull
                if (!(o_dwgPropValue is DBNull) || !(o_specPropValue is DBNull))
                {
                    // DBNull on one side and a null or empty string on the other count as equal,
                    // so no item is recorded.
                    if ((o_dwgPropValue is DBNull) && (o_specPropValue == null || o_specPropValue.ToString() == string.Empty) ||
                        (o_specPropValue is DBNull) && (o_dwgPropValue == null || o_dwgPropValue.ToString() == string.Empty))
                        continue;

                    // Either cast gives null when that value does not implement IComparable, which
                    // selects one of the three branches below.
                    IComparable o_dwgPropIComparable = (o_dwgPropValue as IComparable);
                    IComparable o_specPropIComparable = (o_specPropValue as IComparable);
                    // By default the update writes the spec value unchanged; this is replaced only
                    // when a unit conversion finds a real difference.
                    object newPropValue = compareObjectInSpec[propName];

                    if (o_dwgPropIComparable != null && o_specPropIComparable != null)
                    {
                        double multiplyer = 1;

                        // Example: the drawing says LB and the spec says KG with Weight 10, so the
                        // multiplier becomes KgToPound and the spec value becomes 22.046. A
                        // drawing value of 22.046 then counts as equal. If the unit pair is not
                        // LB/KG, the multiplier stays 1 and the raw values are compared.
                        if (0 == String.Compare(propName, "Weight", StringComparison.Ordinal))
                        {
                            if (compareObjectInDrawing.PropertyNames.Contains("WeightUnit") &&
                                compareObjectInSpec.PropertyNames.Contains("WeightUnit"))
                            {
                                string strDwgValue = compareObjectInDrawing["WeightUnit"] as string;
                                string strSpecValue = compareObjectInSpec["WeightUnit"] as string;
                                if (!string.IsNullOrEmpty(strDwgValue) && !string.IsNullOrEmpty(strSpecValue))
                                {
                                    // Converting both unit strings to upper case makes "kg" and
                                    // "KG" compare as equal.
                                    strDwgValue = strDwgValue.ToUpper();
                                    strSpecValue = strSpecValue.ToUpper();
                                    if (strDwgValue != strSpecValue)
                                    {
                                        if (strDwgValue == "LB" && strSpecValue == "KG")
                                        {
                                            multiplyer = KgToPound;
                                        }
                                        else if (strDwgValue == "KG" && strSpecValue == "LB")
                                        {
                                            multiplyer = PoundToKg;
                                        }
                                    }
                                }
                            }
                        }
                        else if (0 == String.Compare(propName, "LinearWeight", StringComparison.Ordinal))
                        {
                            if (compareObjectInDrawing.PropertyNames.Contains("LinearWeightUnit") &&
                                compareObjectInSpec.PropertyNames.Contains("LinearWeightUnit"))
                            {
                                string strDwgValue = compareObjectInDrawing["LinearWeightUnit"] as string;
                                string strSpecValue = compareObjectInSpec["LinearWeightUnit"] as string;
                                if (!string.IsNullOrEmpty(strDwgValue) && !string.IsNullOrEmpty(strSpecValue))
                                {
                                    strDwgValue = strDwgValue.ToUpper();
                                    strSpecValue = strSpecValue.ToUpper();
                                    if (strDwgValue != strSpecValue)
                                    {
                                        if (strDwgValue == "LB/FT" && strSpecValue == "KG/M")
                                        {
                                            multiplyer = KGPerMToLBPerFt;
                                        }
                                        else if (strDwgValue == "KG/M" && strSpecValue == "LB/FT")
                                        {
                                            multiplyer = LBPerFtToKGPerM;
                                        }
                                    }
                                }
                            }
                        }
                        else if (scale != 1 &&
                             String.Compare(p.GetAttributeValue("UNITTYPE"), "LengthUnit", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Length-type properties take the spec-to-drawing scale, so the spec
                            // value is compared, and if needed stored, in drawing units.
                            multiplyer = scale;
                        }

                        if (multiplyer != 1)
                        {
                            try
                            {
                                // If either value cannot be converted to double, the exception is
                                // swallowed and no difference is recorded for this property.
                                double dwgValue = Convert.ToDouble(o_dwgPropIComparable);
                                double specValue = Convert.ToDouble(o_specPropIComparable) * multiplyer;

                                if (PnPSpecUIHelper.IsDoubleEqual(dwgValue, specValue) == false)
                                {
                                    bPropertyDiff = true;
                                    // The converted value is stored so the update writes a number
                                    // already in the drawing's units.
                                    newPropValue = specValue;
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Doubles are compared with IsDoubleEqual, so tiny floating-point
                            // differences are not reported; all other types use CompareTo.
                            if (o_dwgPropValue.GetType() == typeof(double))
                            {
                                if (!(PnPSpecUIHelper.IsDoubleEqual((double)o_dwgPropIComparable, (double)o_specPropIComparable)))
                                    bPropertyDiff = true;
                            }
                            else if (o_dwgPropIComparable.CompareTo(o_specPropIComparable) != 0)
                            {
                                bPropertyDiff = true;
                            }
                        }
                    }
                    else if (o_dwgPropIComparable != null)
                    {
                        // When only the drawing value is comparable, a difference is reported
                        // whenever its text is not empty.
                        if (!String.IsNullOrEmpty(o_dwgPropIComparable.ToString()))
                            bPropertyDiff = true;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(o_specPropIComparable.ToString()))
                            bPropertyDiff = true;
                    }

                    if (bPropertyDiff)
                    {
                        NonGraphicCheckValueItem item;

                        // Both items record newPropValue, which carries any unit conversion; a port
                        // item also records the port index used later to find the port to update.
                        Part partInDrawing = compareObjectInDrawing as Part;
                        // A part-level item records no port; UpdateNonGraphicData treats a
                        // PortIndex of -1 as the part itself.
                        if (partInDrawing != null)
                            item = new NonGraphicCheckValueItem(partInDrawing, propName, newPropValue);
                        else
                        {
                            Part partInDrawingByPortIndex =
                                (compareObjectInDrawing as Port).Part;

                            // A negative index is stored as port 0, so a port item always points
                            // at a real position in Ports.
                            int portInDrawingIndex = (portIndex >= 0) ? portIndex : 0;
                            item = new NonGraphicCheckValueItem(
                                partInDrawingByPortIndex,
                                propName, newPropValue, portInDrawingIndex);
                        }

                        // diffList is shared across the part call and every port call for one
                        // drawing part, so it ends up holding all of that part's differences.
                        diffList.Add(item);
                    }
                }
            }
        }
        #endregion
        
        #region Overrided Methods

        /// <summary>
        /// Check Non-Graphic Properties
        /// </summary>
        /// <param name="specFileName">specFileName</param>
        /// <param name="tgtSpecRepository">tgtSpecRepository</param>
        /// <param name="tgtAcadRepository">tgtAcadRepository</param>
        /// <returns>true if some property update, false if nothing to update</returns>
        public override bool CheckNonGraphicProperties(string specFileName,
                                            PartsRepository.PartsRepository tgtSpecRepository,
                                            PartsRepository.PartsRepository tgtAcadRepository)
        {
            // Returns false when either repository is missing or the user cancels; otherwise true,
            // even if no differences were found.
            PartQueryResults parts = null;

            if (tgtSpecRepository == null)
                return false;

            if (tgtAcadRepository == null)
                return false;

            // Engineering items whose ComponentDesignation is Custom are left out; a null
            // designation is kept.
            string Sqlclause = "(ComponentDesignation is null or ComponentDesignation<>'Custom')";

            // With a spec file name, only parts tagged with that spec are selected; the name is
            // passed through ToSQLLiteral before it goes into the clause.
            if (!String.IsNullOrEmpty(specFileName))
                Sqlclause += String.Format(" and Spec={0}", PnPDatabase.ToSQLLiteral(specFileName));

            parts = tgtAcadRepository.SelectParts("EngineeringItems",
                                Sqlclause);

            // Every branch that skips a part must fetch the next one first; otherwise the loop
            // would keep handling the same part forever.
            Part p = parts.NextPart();
            // Logically, parts returned may be null but cannot be invalid
            while (p != null)
            {
                if (PnPSpecUIHelper.IsProgressDlgCanceled) 
                    return false;

                object recId = p["SpecRecordId"];
                if (recId is DBNull)
                {
                    // skip custom newly created parts
                    p = parts.NextPart();
                    continue;
                }

                // -1 marks the id as unusable. It is kept when Convert.ToInt32 throws, for example
                // on a value too large for an int.
                int nRecId = -1;
                // will raise exception out of integer range
                try
                {
                    nRecId = Convert.ToInt32(recId);
                }
                catch
                {
                    // ignore invalid Spec Record ID
                }
                // A record id of zero or less cannot be looked up in the spec, so the part is
                // skipped.
                if (nRecId <= 0)
                {
                    // SpecRecordID is invalid
                    // skip it
                    p = parts.NextPart();
                    continue;
                }

                // must not use EmbeddedHdrPart in case Part is custom
                Part partInSpec = tgtSpecRepository.FindPart(nRecId); 
                // A drawing part whose record id is missing from the spec is not reported.
                if (partInSpec == null)
                {
                    // not found in spec, skip
                    p = parts.NextPart();
                    continue;
                }

                ArrayList diffList = new ArrayList();
                try
                {
                    String partType = p.PartType;

                    // The part-level comparison passes -1 as the port index, and each side uses
                    // its own linear unit for scaling.
                    CheckPropertiesDiff(p, partInSpec, -1, partType, p.LinearUnit, partInSpec.LinearUnit, ref diffList);

                    // Ports are paired by position, and only when both parts have the same number
                    // of ports; otherwise no port properties are compared.
                    if (p.Ports.Count == partInSpec.Ports.Count)
                    {
                        for (int ii = 0; ii < partInSpec.Ports.Count; ++ii)
                        {
                            Port portInDrawing = p.Ports[ii];
                            Port portInSpec = partInSpec.Ports[ii];
                            CheckPropertiesDiff(portInDrawing, portInSpec, ii, partType, portInDrawing.LinearUnit, portInSpec.LinearUnit, ref diffList);
                        }
                    }
                }
                catch
                {

                }

                if (diffList.Count > 0)
                {                   
                    foreach (NonGraphicCheckValueItem item in diffList)
                    {
                        try
                        {
                            // A BoltSet size description holding the "@@@" placeholder has it
                            // replaced with the bolt length, written in drawing units.
                            if (item.PartObject.PartType.Equals("BoltSet") &&
                                item.ColumnName.Equals("PartSizeLongDesc") &&
                                ((string)item.NewValue).Contains("@@@"))
                            {
                                var p1 = item.PartObject;
                                var sizeString = (string)item.NewValue;

                                // the length placeholder takes the spec length if it changes too
                                bool bLengthChanged = false;
                                // If Length also differs for this part, the placeholder takes the
                                // new spec length rather than the current drawing length.
                                foreach (object diffItem in diffList)
                                {
                                    if (((NonGraphicCheckValueItem)diffItem).ColumnName.Equals("Length"))
                                    {
                                        bLengthChanged = true;
                                        break;
                                    }
                                }

                                double length = 0;
                                if (bLengthChanged)
                                {
                                    // Any unit other than SAE is treated as Metric when the scale
                                    // factor is worked out.
                                    Units dwgUnit = p.LinearUnit == Units.SAE ? Units.SAE : Units.Metric;
                                    Units specUnit = partInSpec.LinearUnit == Units.SAE ? Units.SAE : Units.Metric;
                                    length = (double)partInSpec["Length"] * NominalDiameter.GetScale(specUnit, dwgUnit);
                                }
                                else
                                {
                                    length = (double)p1["Length"];
                                }

                                // SAE drawings get the length in architectural format and other
                                // drawings in decimal format, both with precision 2.
                                string lengthString = Converter.DistanceToString(length,
                                    p.LinearUnit == Units.SAE ? DistanceUnitFormat.Architectural : DistanceUnitFormat.Decimal, 2);
                                item.NewValue = sizeString.Replace("@@@", lengthString);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Differences pile up across every part and every call until
                // ResetNonGraphicPropsCheckResult clears the list.
                this.m_nonGraphicDiffItems.AddRange(diffList);

                p = parts.NextPart();
            }

            return true;
        }

        /// <summary>
        /// This method should be called in a write transaction.
        /// </summary>
        public override void UpdateNonGraphicData()
        {
            if (this.m_nonGraphicDiffItems == null || 
                this.m_nonGraphicDiffItems.Count == 0)
                return;

            // Tracks the parts already opened with BeginEdit, so each part is opened once even
            // when it has several differing properties.
            List<Part> updatedParts = new List<Part>();

            foreach (object obj in this.m_nonGraphicDiffItems)
            {
                NonGraphicCheckValueItem item = obj as NonGraphicCheckValueItem;
                Part pPartInDrawing = item.PartObject;

                PropertyContainer containerToUpdate;

                // The PortIndex recorded by CheckPropertiesDiff selects the part itself (-1) or
                // the port at that position.
                if (item.PortIndex == -1)
                    containerToUpdate = pPartInDrawing;
                else
                    containerToUpdate = pPartInDrawing.Ports[item.PortIndex];
                
                try
                {
                    if (!updatedParts.Contains(pPartInDrawing))
                    {
                        pPartInDrawing.BeginEdit();   
                        updatedParts.Add(pPartInDrawing);
                    }

					// A failed assignment is ignored and the loop goes on to the next item.
					containerToUpdate[item.ColumnName] = item.NewValue;                        
                }
                catch
                {
                }
            }

            // EndEdit runs only after every value has been written, so each part's changes are
            // committed in one edit session.
            foreach (Part pPartInDrawing in updatedParts)
            {
                try
                {
                    pPartInDrawing.EndEdit();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Fills usedSpecs with the spec files the active drawing uses and returns true when there
        /// is at least one. As a side step, it also logs each distinct catalog those specs
        /// reference.
        /// </summary>
        public override bool GetSpecsInUse(out StringCollection usedSpecs)
        {
            usedSpecs = PnP3dSpecUIHelper.PlantProjectPart.GetSpecFilesUsedInCurrentDb(Autodesk.AutoCAD.ApplicationServices.
                                                                                Core.Application.DocumentManager.MdiActiveDocument.Database);

            List<string> catalogList = new List<string>();
            // A spec that GetSpec cannot load (null) adds no catalogs; the list keeps each catalog
            // name only once.
            foreach (string strSpecFileName in usedSpecs)
            {
                PipePartSpecification spec = PnP3dSpecCheckUpdateUtilMgd.GetSpec(strSpecFileName);
                if (spec != null)
                {
                    foreach (string catalog in spec.ReferencedCatalogs)
                    {
                        if (!catalogList.Contains(catalog))
                            catalogList.Add(catalog);
                    }
                }
            }

            foreach (string strCatalog in catalogList)
            {
                PnPCIPWayPoint cip = new PnPCIPWayPoint(PnPCIPWayPoint.s_Catalog, null, true);
                try
                {
                    cip.AddAttribute(PnPCIPWayPoint.s_FilesState, "NAME", strCatalog);
                    // The waypoint is logged with 1 after its attribute is added; if that throws,
                    // it is logged with 0 instead.
                    cip.LogCIP(1);
                }
                catch (Exception)
                {
                    cip.LogCIP(0);
                }
            }
                                                                                
            return usedSpecs.Count > 0;
        }

        /// <summary>
        /// Returns null on any exception, so a caller must tell null (the lookup failed) apart from
        /// an empty dictionary.
        /// </summary>
        public override Dictionary<string, bool> GetSpecsNeedUpdate(StringCollection usedSpecs)
        {
            try
            {
                return PnP3dSpecUIHelper.PlantProjectPart.GetSpecFilesNeedUpdate(
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database,
                            usedSpecs);
            }
            catch
            {
                return null;
            }
        }
        #endregion
        #region Private member variables
        /// <summary>
        /// to store the graphic props check result
        /// </summary>
        private Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> m_GraphicPropCheckResults;
        
        /// <summary>
        /// to store the differences between non-graphic properties in project part spec and drawing files
        /// </summary>
        private ArrayList m_nonGraphicDiffItems;

        /// <summary>
        /// Weight conversion factors used by CheckPropertiesDiff; each inverse is derived from the
        /// forward factor so the two stay consistent.
        /// </summary>
        const double KgToPound = 2.2046;
        const double PoundToKg = 1 / 2.2046;
        const double MToFt = 3.2808;
        /// <summary>
        /// Kilograms per metre to pounds per foot is KgToPound divided by MToFt, that is 2.2046 /
        /// 3.2808, or about 0.672.
        /// </summary>
        const double KGPerMToLBPerFt = KgToPound / MToFt;
        const double LBPerFtToKGPerM = 1 / KGPerMToLBPerFt;
        #endregion
    }
}
