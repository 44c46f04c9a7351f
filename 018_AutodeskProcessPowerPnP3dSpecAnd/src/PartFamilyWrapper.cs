/*
 * Wraps one part family for the spec and catalog editor. It keeps three property groups:
 * family-level part values, port values, and per-part values keyed by part GUID. It also holds
 * unit state and builds size labels. The usual flow is construct, PrepareProperties, edit, Check,
 * then Update. Update converts per-part values from the display unit back to the native unit,
 * writes every group and can commit the repository. Methods that add or remove parts write an undo
 * start mark and switch the repository's AutoAccept off. They restore the saved value in a finally
 * block.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ExtensionMethods;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class PartFamilyWrapper
    {
    	#region Internal category and commands construction

        /// <summary>
        /// Builds a fresh PartFamily from the catalog file, part type and family GUID, then hands
        /// it to the main constructor so the three property groups are created the same way on both
        /// paths.
        /// </summary>
        internal PartFamilyWrapper(CatalogFileObject catalogFile, string partType, string PartFamilyGUID) : this(new PartFamily(catalogFile,partType, PartFamilyGUID))
        {
        }

        internal PartFamilyWrapper(PartFamily partFamily)
        {
            // The wrapped family is fixed here; no member of this class replaces it later.
            m_partFamily = partFamily;
            // Each group receives this wrapper and reaches the family, its parts and the unit
            // state through it; filling the groups is left to PrepareProperties or
            // ReGenerateProperties.
            m_partGeneralProperties = new PartGeneralProperties(this);
            m_portsGeneralProperties = new PortsGeneralProperties(this);
            m_partsNonGeneralProperties = new PartsNonGeneralProperties(this);
        }

        internal PartFamilyWrapper(PartFamily partFamily, bool bNewCreatedFamily) : this(partFamily)
        {
            // This flag feeds IsNewPartFamily together with PartFamily.IsNewCreated; Update resets
            // only the latter, so a family built with true here stays new for the wrapper's
            // lifetime.
            m_bNewPartFamily = bNewCreatedFamily;
        }

        /// <summary>
        /// Fills the three groups from the current family; the ports group also needs the family
        /// part type. Check and Update read these groups, so this must run before either of them.
        /// </summary>
        public void PrepareProperties()
        {
            m_partGeneralProperties.PrepareProperties();
            m_portsGeneralProperties.PrepareProperties(this.PartFamily.PartType);
            m_partsNonGeneralProperties.PrepareProperties();
        }

        /// <summary>
        /// Clears every group before filling it again, so the rebuilt groups reflect only the
        /// current family, in the same order PrepareProperties uses.
        /// </summary>
        public void ReGenerateProperties()
        {
            m_partGeneralProperties.Clear();
            m_portsGeneralProperties.Clear();
            m_partsNonGeneralProperties.Clear();

            m_partGeneralProperties.PrepareProperties();
            m_portsGeneralProperties.PrepareProperties(this.PartFamily.PartType);
            m_partsNonGeneralProperties.PrepareProperties();
        }

    	#endregion

        /// <summary>
        /// Clears the repository filter cache for this part type only when a custom property could
        /// have changed. The first part stands for the whole family. Its family-level custom
        /// properties count only when the general group has entries. Its size-level custom
        /// properties count only when the non-general group has entries. With no parts the method
        /// returns at once and the cache is left alone.
        /// </summary>
        public void UpdateFilterCacheInRepository()
        {
            //Try to optimize cleaning repository cache situation, just clean the cache when its custom propert or part size custom property changed.
            bool isNeededClearCache = false;
            if (Parts.Count == 0)
                return;
            if (m_partGeneralProperties != null && m_partGeneralProperties.Count != 0)
            {
                Part part0 = Parts[0];
                if (part0.getPartFamilyCustomProperties().Count > 0)
                    isNeededClearCache = true;
            }

            // The !isNeededClearCache term skips the second lookup once the first test has already
            // decided to clear.
            if (m_partsNonGeneralProperties != null && m_partsNonGeneralProperties.Count != 0 && !isNeededClearCache)
            {
                Part part0 = Parts[0];
                if (part0.getPartSizeCustomProperties().Count > 0)
                    isNeededClearCache = true;
            }

            if (isNeededClearCache)
                m_partFamily.Repository.ClearFilterCache(m_partFamily.PartType);
        }

        /// <summary>
        /// Writes the groups back to the family. The filter-cache check runs first, then the two
        /// general groups are written. Per-part values are converted to the native unit only when
        /// the wrapper is in a non-native unit, and only that group is converted. IsModified is
        /// cleared whether or not bCommit is set. With bCommit false, repository changes stay
        /// pending and the source-file and new-family flags keep their values.
        /// </summary>
        public void Update(bool bCommit = true)
        {
            UpdateFilterCacheInRepository();
            this.m_partGeneralProperties.Update();
            this.m_portsGeneralProperties.Update(); 
            if (IsInNonNativeUnit)
            {
                // Need to convert size and unit props from display unit to native unit before update repository
                ConvertPropsUnits(CurrentDisplayUnit, NativeUnit);
            }
            this.m_partsNonGeneralProperties.Update();
            IsModified = false;
            if (bCommit)
            {
                // Commits the pending repository rows, then marks the source file clean and the
                // family as no longer newly created; IsNewPartFamily becomes false unless the
                // constructor flag was set.
                this.m_partFamily.Repository.AcceptChanges();
                this.m_partFamily.SetSrcFileModified(false);
                this.m_partFamily.IsNewCreated = false;
            }
        }

        /// <summary>
        /// Validates the groups and shows a single warning in the given window when any fails. The
        /// ports group is not checked for actuators. The || short-circuits, so after one group
        /// fails the later groups' Check is not called.
        /// </summary>
        public bool Check(Window window)
        {
            bool checkOK = true;
            if (!m_partGeneralProperties.Check() || (!IsActuator && !m_portsGeneralProperties.Check()) || !m_partsNonGeneralProperties.Check())
            {
                checkOK = false;
            }
            if (!checkOK)
                Helper.ShowPropertyInvalidWarning(window);
            return checkOK;
        }

        public void ConvertPropsUnits(Units FromUnit, Units ToUnit)
        {
            // A scale of exactly 1 means both units give the same numbers, so every value is left
            // untouched.
            double scale = NominalDiameter.GetScale(FromUnit, ToUnit);
            if (scale == 1)
                return;

            // Only the per-part group is converted; the family-level and port-level general groups
            // keep their values.
            foreach (string PartGuid in this.m_partsNonGeneralProperties.Keys)
            {
                PartNonGeneralPropertiesKeyValueCollection KeyValuePairColl = this.m_partsNonGeneralProperties[PartGuid]; 
                ConvertNonGeneralPortPropsByScale(FromUnit,
                    scale, KeyValuePairColl);
            }
        }

        /// <summary>
        /// Converts one part's per-part properties in place, in three passes: top-level values,
        /// per-port values, then geometric values. Any value that fails to convert is left as it
        /// was, because each conversion sits in its own empty catch. Worked example: with a scale
        /// of 10, a unit value of 1.23456 becomes 12.3456 after rounding to four decimals.
        /// </summary>
        private void ConvertNonGeneralPortPropsByScale(Units FromUnit, double scale, PartNonGeneralPropertiesKeyValueCollection KeyValuePairColl)
        {
            foreach (PartPortProperty pppdValue in KeyValuePairColl.Values)
            {
                try
                {
                    // BoltSize is never multiplied. Its display string is parsed into a nominal
                    // diameter and replaced by the paired size's display string when a pair
                    // exists, and continue skips the unit step. If parsing throws, the empty catch
                    // lets the loop fall through to the unit-property step below.
                    if (pppdValue.Name.Equals("BoltSize"))
                    {
                        if (pppdValue.PropertyValue == null)
                        {
                            continue;
                        }
                        NominalDiameter ndNDStr = NominalDiameter.FromDisplayString(null, pppdValue.PropertyValue.ToString());
                        NominalDiameter ndAlternativeND = ndNDStr.GetAlternativeND();
                        if (!ndAlternativeND.IsNull)
                        {
                            pppdValue.PropertyValue = ndAlternativeND.ToDisplayString();
                        }
                        continue;                        
                    }
                }
                catch
                {
                }

                // Top-level unit values pass the guard when they are zero or above, or below -9.
                // So -0.5 and -9 are left alone, while -9.5 is scaled to -95 with a scale of 10.
                if (pppdValue.IsUnitProperty)
                {
                    try
                    {
                        double value = Convert.ToDouble(pppdValue.PropertyValue, CultureInfo.InvariantCulture);
                        if (value >= 0 || value < -9) // -1 ~ -9 means empty
                        {
                            value *= scale;
                            value = Math.Round(value, 4);
                            pppdValue.PropertyValue = value;
                        }
                    }
                    catch
                    {
                        // Unable to convert value
                    }
                }
            }

            // Port values are skipped when null, DBNull, or when their text contains either of
            // Helper's invalid-number markers; unlike the other two passes, this pass has no -1 to
            // -9 guard.
            OrderedKeyValueCollection<string, PortNonGeneralProperties> PortCollection = KeyValuePairColl.Ports;
            foreach (string PortId in PortCollection.Keys)
            {
                PortNonGeneralProperties PortNonGeneralProps = PortCollection[PortId];
                foreach (string PropName in PortNonGeneralProps.Keys)
                {
                    PartPortProperty Prop = PortNonGeneralProps[PropName];
                    object oSize = Prop.PropertyValue;
                    if (oSize != DBNull.Value && oSize != null && !oSize.ToString().Contains(Helper.InvalidMetricNumber.ToString()) && !oSize.ToString().Contains(Helper.InvalidNumber.ToString()))
                    {

                        // A nominal diameter is replaced by the paired size that
                        // NominalDiameter.GetAlternativeND gives for the source unit, rather than
                        // multiplied. With no pair the original value is written back.
                        if (PropName.Equals("NominalDiameter"))
                        {
                            try
                            {
                                double dSize = Convert.ToDouble(oSize, CultureInfo.InvariantCulture);
                                string fromUnitStr = FromUnit == Units.Imperial ? NominalDiameter.Imperial : NominalDiameter.Metric;
                                NominalDiameter FromND = new NominalDiameter(fromUnitStr, dSize);
                                NominalDiameter ToND = FromND.GetAlternativeND();
                                if (ToND.IsNull)
                                {
                                    Prop.PropertyValue = oSize;
                                }
                                else
                                {
                                    Prop.PropertyValue = ToND.Value;
                                }
                            }
                            catch
                            {
                                // When the nominal diameter can't be read, this skips the
                                // unit-property step below for this property.
                                continue;
                            }
                        }

                        // Scaling starts from oSize, the value read before any nominal-diameter
                        // replacement above, and writes the rounded product back to the property.
                        if (Prop.IsUnitProperty)
                        {
                            try
                            {
                                double value = Convert.ToDouble(oSize, CultureInfo.InvariantCulture);
                                value *= scale;
                                value = Math.Round(value, 4);
                                Prop.PropertyValue = value;
                            }
                            catch
                            {
                                // Unable to convert value
                            }
                        }
                    }
                }
            }

            // Geometric values get both filters: the invalid-marker text test first, then the -1
            // to -9 guard on the parsed number.
            OrderedKeyValueCollection<string, PartPortProperty> GeometricCollection = KeyValuePairColl.Geometries;
            foreach (string GeometricName in GeometricCollection.Keys)
            {
                PartPortProperty Prop = GeometricCollection[GeometricName];
                object propValue = Prop.PropertyValue;
                if (propValue != DBNull.Value && propValue != null && !propValue.ToString().Contains(Helper.InvalidMetricNumber.ToString()) && !propValue.ToString().Contains(Helper.InvalidNumber.ToString()))
                {
                    if (Prop.IsUnitProperty)
                    {
                        try
                        {
                            double value = Convert.ToDouble(propValue, CultureInfo.InvariantCulture);
                            if (value >= 0 || value < -9) // -1 ~ -9 means empty
                            {
                                value *= scale;
                                value = Math.Round(value, 4);
                                Prop.PropertyValue = value;
                            }
                        }
                        catch
                        {
                            // Unable to convert value
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the size label for the part with this GUID. With fromCache, port sizes come from
        /// the per-part property group, which holds the editor's current values; otherwise they
        /// come from the part's own ports. An empty label becomes the zero size in the display
        /// unit. In a non-native unit the alternative label is appended, so labels P and A give "P
        /// (A)". Any exception falls back to the part's raw Size value, or an empty string when no
        /// part has this GUID.
        /// </summary>
        public string GetCatalogPartSizeDisplayStr(string PartGuid, bool fromCache = false)
        {

            // The display unit picks the nominal-diameter unit string used for every label built
            // below.
            string currentNDUnit = (this.CurrentDisplayUnit == Units.Imperial) ? NominalDiameter.Imperial : NominalDiameter.Metric;

            try
            {
                string partSizeDisplayStr;
                string alternativPartSizeDisplayStr;
                if (fromCache)
                {
                    (partSizeDisplayStr, alternativPartSizeDisplayStr) = PartSizeDisplayStrFromCacheProps(PartGuid, currentNDUnit);
                }
                else
                {
                    (partSizeDisplayStr, alternativPartSizeDisplayStr) = PartSizeDisplayStrFromPartGUID(PartGuid, currentNDUnit);
                } 

                if (string.IsNullOrEmpty(partSizeDisplayStr))
                {
                    NominalDiameter zeroND = Helper.GetZeroND(currentNDUnit);
                    return zeroND.ToDisplayString();
                }
                if (this.IsInNonNativeUnit)
                {
                    partSizeDisplayStr = partSizeDisplayStr + " (" + alternativPartSizeDisplayStr + ")";
                }
                return partSizeDisplayStr;
            }
            catch
            {
                Part part = this.Parts[PartGuid];
                if (part != null)
                {
                    return part[HelperUtils.Size].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the primary and alternative labels from the cached per-part properties. When
        /// every port shows the same nominal-diameter text, only the first port is listed.
        /// Otherwise each port's label is joined with "x": three ports with labels A, B and C give
        /// "AxBxC". A missing collection gives two empty strings, which the caller turns into the
        /// zero-size label.
        /// </summary>
        private (string, string) PartSizeDisplayStrFromCacheProps(string PartGuid, string CurrentNDUnit)
        {
            PartNonGeneralPropertiesKeyValueCollection portsCollection = this.PartsNonGeneralProperties[PartGuid];
            System.Diagnostics.Debug.Assert(portsCollection != null);
            if (portsCollection == null)
            {
                return (string.Empty, string.Empty);
            }

            bool isSameSize = true;
            for (int k = 0; k < portsCollection.Ports.Count - 1; k++)
            {
                // The comparison is on the text of each value; a null value here throws, and
                // GetCatalogPartSizeDisplayStr's catch then falls back to the raw Size value.
                if (portsCollection.Ports[0][HelperUtils.NominalDiameter].PropertyValue.ToString() != portsCollection.Ports[k + 1][HelperUtils.NominalDiameter].PropertyValue.ToString())
                {
                    isSameSize = false;
                    break;
                }
            }

            string partSizeDisplayStr = string.Empty;
            string alternativPartSizeDisplayStr = string.Empty;
            for (int i = 0; i < portsCollection.Ports.Count; i++)
            {
                // Ports whose value is null or does not parse as a number are skipped without
                // adding a separator.
                object oNominalSize = portsCollection.Ports[i][HelperUtils.NominalDiameter].PropertyValue;
                if (oNominalSize == null)
                    continue;
                double sizeValue = 0;
                if (!Double.TryParse(oNominalSize.ToString(), out sizeValue))
                    continue;
                // The invalid marker or a zero size stops the loop, so later ports are not listed
                // and any "x" already appended stays at the end.
                if (sizeValue == Helper.InvalidNumber || sizeValue.Equals(0))
                    break;
                // A port whose size equals the collection's Size reuses Size's own display string
                // for both labels. Any other size is rebuilt as a nominal diameter in the current
                // display unit. The alternative label then gets that value's paired size.
                if (portsCollection.Size.Value.CompareTo(sizeValue) == 0)
                {
                    partSizeDisplayStr += portsCollection.Size.ToDisplayString();
                    alternativPartSizeDisplayStr += portsCollection.Size.ToDisplayString();
                }
                else
                {
                    NominalDiameter ND;
                    if (CurrentNDUnit.Equals(NominalDiameter.Imperial))
                        ND = new NominalDiameter(NominalDiameter.Imperial, sizeValue);
                    else
                        ND = new NominalDiameter(NominalDiameter.Metric, sizeValue);

                    partSizeDisplayStr += ND.ToDisplayString();
                    alternativPartSizeDisplayStr += ND.GetAlternativeND().ToDisplayString();
                }
                // In imperial display the imperial unit text is replaced by a double quote mark;
                // the replace runs over the whole accumulated string each pass, so earlier labels
                // are already converted.
                if (CurrentNDUnit.Equals(NominalDiameter.Imperial))
                {
                    partSizeDisplayStr = partSizeDisplayStr.Replace(NominalDiameter.Imperial, "\"");
                    alternativPartSizeDisplayStr = alternativPartSizeDisplayStr.Replace(NominalDiameter.Imperial, "\"");
                }
                if (isSameSize)
                    break;
                // No "x" follows the last port, so two differing ports give exactly one separator.
                if (i < portsCollection.Ports.Count - 1)
                {
                    partSizeDisplayStr += "x";
                    alternativPartSizeDisplayStr += "x";
                }
            }

            return (partSizeDisplayStr, alternativPartSizeDisplayStr);
        }

        /// <summary>
        /// A GUID with no matching part gives two empty strings; the caller then returns the
        /// zero-size label.
        /// </summary>
        private (string, string) PartSizeDisplayStrFromPartGUID(string PartGuid, string NDUnit)
        {
            Part part = this.Parts[PartGuid];
            if (part == null)
            {
                return (string.Empty, string.Empty);
            }

            return PartSizeDisplayStrFromPart(part, NDUnit);
        }

        /// <summary>
        /// Builds labels from the part's ports. The primary label uses the display unit: a size
        /// already in that unit is shown as is, otherwise its paired size is shown, or the original
        /// when there is no pair. The alternative label always shows the stored size. Ports with a
        /// null nominal diameter are skipped entirely, separator included. A null NDUnit is derived
        /// from CurrentDisplayUnit.
        /// </summary>
        private (string, string) PartSizeDisplayStrFromPart(Part part, string NDUnit = null)
        {
            if (NDUnit == null)
                NDUnit = CurrentDisplayUnit == Units.Imperial ? NominalDiameter.Imperial : NominalDiameter.Metric;
            bool isSameSize = true;
            // Sizes are compared with NominalDiameter.Equals; a part with zero or one port keeps
            // isSameSize true and lists at most one label.
            for (int k = 0; k < part.Ports.Count - 1; k++)
            {
                if (part.Ports[0].NominalDiameter.Equals(part.Ports[k + 1].NominalDiameter) == false)
                {
                    isSameSize = false;
                    break;
                }
            }
            string partSizeDisplayStr = string.Empty;
            string alternativPartSizeDisplayStr = string.Empty;
            for (int i = 0; i < part.Ports.Count; i++)
            {
                NominalDiameter nominalSize = part.Ports[i].NominalDiameter;
                if (!nominalSize.IsNull)
                {

                    if (nominalSize.Units == NDUnit)
                    {
                        partSizeDisplayStr += nominalSize.ToDisplayString();
                    }
                    else
                    {
                        NominalDiameter alternativeND = nominalSize.GetAlternativeND();
                        if (alternativeND.IsNull)
                        {
                            partSizeDisplayStr += nominalSize.ToDisplayString();
                        }
                        else
                        {
                            partSizeDisplayStr += alternativeND.ToDisplayString();
                        }
                    }
                    alternativPartSizeDisplayStr += nominalSize.ToDisplayString();
                    if (isSameSize)
                        break;
                    if (i < part.Ports.Count - 1)
                    {
                        partSizeDisplayStr += "x";
                        alternativPartSizeDisplayStr += "x";
                    }
                }
            }
            return (partSizeDisplayStr, alternativPartSizeDisplayStr);
        }

        /// <summary>
        /// Works like the GUID overload on an already fetched part and always reads sizes from the
        /// part's ports. A null part throws on its Ports inside the try, and the catch then returns
        /// an empty string.
        /// </summary>
        public string GetCatalogPartSizeDisplayStr(Part part)
        {

            string NDUnit = (this.CurrentDisplayUnit == Units.Imperial) ? NominalDiameter.Imperial : NominalDiameter.Metric;

            try
            {
                (string partSizeDisplayStr, string altPartSizeDisplayStr) = PartSizeDisplayStrFromPart(part, NDUnit);
                if (string.IsNullOrEmpty(partSizeDisplayStr))
                {
                    //The parts that without nozzles, we should input a default zero size
                    NominalDiameter zeroND = Helper.GetZeroND(NDUnit);
                    return zeroND.ToDisplayString();
                }

                if (this.IsInNonNativeUnit)
                {
                    partSizeDisplayStr = partSizeDisplayStr + " (" + altPartSizeDisplayStr + ")";
                }
                return partSizeDisplayStr;
            }
            catch
            {
                if (part != null)
                {
                    return part[HelperUtils.Size].ToString();
                }
            }
            return string.Empty;
        }

        #region Getters and Setters

        // To indicate current display size/unit props is the same as native unit or not
        public bool IsInNonNativeUnit
        {
            // Update and AttachNewPart read this flag to decide whether values need converting
            // between NativeUnit and CurrentDisplayUnit; labels get the parenthesised alternative
            // only when it is true.
            get { return m_isInDisplayUnit; }
            set { m_isInDisplayUnit = value; }
        }

        public Units NativeUnit
        {
            // Update converts per-part values into this unit before writing them, and
            // AttachNewPart converts a new part's values out of it.
            get { return m_nativeUnit; }
            set { m_nativeUnit = value; }
        }

        public Units CurrentDisplayUnit
        {
            // Chooses the unit of the primary size label and the target unit when AttachNewPart
            // converts a new part's values.
            get { return m_displayUnit; }
            set { m_displayUnit = value; }
        }

        public bool IsModified
        {
            // Set by AttachNewPart, AttachPart and DetachPart, and cleared by Update; this class
            // never reads it.
            get { return m_isModified; }
            set { m_isModified = value; } 
        }

        public bool IsPortChangeHandled
        {
            // Only stored here; no member of this class reads or sets it.
            get { return m_isPortChangeHandled; }
            set { m_isPortChangeHandled = value; }
        }


        public PartFamily PartFamily
        {
            get { return m_partFamily; }
        }

        public FamilyType PartFamilyType
        {
            get { return m_partFamily.PartFamilyType; }
        }

        public bool IsActuator
        {
            get
            {
                // Part type comparisons ignore case. Check skips the ports group for actuators,
                // and AttachNewPart gives actuators and bolt sets a fresh part GUID.
                if (string.Compare(PartFamily.PartType, "ValveActuator", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;

                return false;
            }
        }

        public bool IsBoltSet
        {
            get
            {
                if (string.Compare(PartFamily.PartType, "BoltSet", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;

                return false;
            }
        }

        public bool IsPipe
        {
            get
            {
                if (string.Compare(PartFamily.PartType, "Pipe", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;

                return false;
            }
        }

        public int Count
        {
            // Count and Parts pass straight through to the wrapped family, so attach and detach
            // changes show up here at once.
            get { return m_partFamily.Count; }
        }

        public PartCollection Parts
        {
            get { return m_partFamily.Parts; }
        }

        #region "New part"

        /// <summary>
        /// Blanks every geometry parameter of the part through its content adapter. It returns
        /// false, leaving the geometry untouched, when there is no content manager, no content
        /// domain, no adapter for that domain or no script metadata. Otherwise every parameter name
        /// maps to an empty string and the adapter's result is returned. Dictionary.Add throws if
        /// the script lists the same parameter name twice.
        /// </summary>
        private bool ClearPartGeometryData(Part part)
        {
            Dictionary<string, string> paramDictionary = new Dictionary<string, string>();

            PnP3dContentManager contentManager = PnP3dContentManager.getContentManager();

            if (contentManager == null)
            {
                return false;
            }
            string contentDomain = part.Geometry.Domain;

            if (String.IsNullOrEmpty(contentDomain))
            {
                return false;
            }
            PnP3dContentAdapter contentAdapter = contentManager.findAdapterByContentDomain(contentDomain);

            if (contentAdapter == null)
            {
                return false;
            }
            PnP3dACPScript scriptInfo = contentAdapter.getMetaData(part);

            if (scriptInfo == null)
            {
                return false;
            }
            foreach (PnP3dACPParam pam in scriptInfo.Params)
            {
                paramDictionary.Add(pam.ParamName, string.Empty);
            }

            return contentAdapter.setPartGeometryData(part, paramDictionary);

        }

        /// <summary>
        /// Clones siblingPart into a new catalog part and registers it in memory. A null sibling
        /// returns true with newPart null, so callers must test newPart rather than the return
        /// value. The insert runs under an undo start mark with AutoAccept switched off. A failed
        /// insert returns false, and newPart can still be set when AddPart threw.
        /// </summary>
        public bool AttachNewPart(Part siblingPart, bool bCopyFromOther, Dictionary<string, object> AddedPropertiesDefaultValue, out Part newPart)
        {
            bool success = true;
            newPart = null;
            if (siblingPart == null)  // Siblingpart can be null
                return true;

            if(this.PartFamily.Repository == null)
                return false;
            // The saved AutoAccept value is restored in the finally block on every path out of the
            // try, including exceptions.
            bool bCache = this.PartFamily.Repository.AutoAccept;
            this.PartFamily.Repository.AutoAccept = false;
            this.PartFamily.CatalogFile.UndoRecorder.WriteStartMark("Add part to catalog");
            try
            {
                newPart = PartFamily.CatalogFile.PipePartCatalog.NewPart(siblingPart, siblingPart["PartFamilyId"].SafeToString(), true);
                if (newPart != null)
                {
                    // Actuators and bolt sets get a fresh GUID in place of the one the cloned part
                    // carried before it is added to the catalog.
                    if (IsActuator || IsBoltSet)
                    {
                        newPart.PartGuid = Guid.NewGuid().ToString();
                    }
                    PartFamily.CatalogFile.PipePartCatalog.AddPart(newPart);
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception ex)
            {
                success = false;
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                this.PartFamily.Repository.AutoAccept = bCache;
            }
            if (!success || newPart == null)
            {
                return false;
            }

            //existing properties values will carry over to the new table
            //new table "PartFamilyCustomProperties" will have only newly added additional properties; so, a custom value for this property will be needed during save to the new table.

            // Empty values of props
            // Set part size long desc
            newPart[HelperUtils.PartSizeLongDesc] = string.Empty;
            //Set weight empty for newly add part size
            if (siblingPart[HelperUtils.Weight].SafeToString().Trim() != string.Empty)
                newPart[HelperUtils.Weight] = System.DBNull.Value;

            // Outer diameter is cleared on every port; nominal diameter is cleared only when the
            // caller did not ask to copy the sibling's values.
            foreach (Port port in newPart.Ports)
            {
                if (!bCopyFromOther)
                {
                    //reset nominal diameters for ports in new elbow
                    port[HelperUtils.NominalDiameter] = System.DBNull.Value;
                }
                port[HelperUtils.OuterDiameter] = System.DBNull.Value; //reset outer diameters for ports in new elbow
            }

            // When not copying, each given default is applied only to keys the part has a property
            // description for; other keys are skipped. Geometry parameters are then blanked. If
            // that fails, the sibling's parameter definition is copied instead.
            if (!bCopyFromOther)
            {
                //Set additional added properties empty
                if (AddedPropertiesDefaultValue != null && AddedPropertiesDefaultValue.Count > 0)
                {
                    foreach (string key in AddedPropertiesDefaultValue.Keys)
                    {
                        if (newPart.GetPropertyDesc(key) != null)
                        {
                            newPart[key] = AddedPropertiesDefaultValue[key];
                        }
                    }
                }

                if (!ClearPartGeometryData(newPart))
                {
                    newPart[HelperUtils.ContentGeometryParamDefinition] = siblingPart[HelperUtils.ContentGeometryParamDefinition];
                }
            }


            // Add the new part to the host list in memory
            Parts.InsertToHead(newPart);
            
            // The new part's property collection is converted from the native to the display unit
            // when the wrapper is in a non-native unit. Its values then share the unit Update
            // expects when it converts every part back to native.
            PartNonGeneralPropertiesKeyValueCollection kvCollection = new PartNonGeneralPropertiesKeyValueCollection(newPart);
            if(IsInNonNativeUnit)
            {
                double scale = NominalDiameter.GetScale(NativeUnit, CurrentDisplayUnit);
                if (scale != 1)
                {
                    ConvertNonGeneralPortPropsByScale(NativeUnit, scale, kvCollection);
                }
            }
            // The collection is keyed by the new part's GUID, which for actuators and bolt sets is
            // the fresh one set above.
            this.m_partsNonGeneralProperties.Add(newPart.PartGuid, kvCollection);
            IsModified = true;

            return true;
        }

        /// <summary>
        /// Registers an existing part in memory only. It writes no repository rows or undo mark and
        /// does no unit conversion. It returns false for a null part, a family with neither spec
        /// nor catalog file, or a family with no repository.
        /// </summary>
        public bool AttachPart(Part newPart)
        {
            if (newPart == null)
                return false;
            if ((this.PartFamily.SpecFile == null && this.PartFamily.CatalogFile == null) || this.PartFamily.Repository == null)
            {
                // Pipe family
                return false;
            }

            // Add the new part to the host list in memory
            Parts.InsertToHead(newPart);
            PartNonGeneralPropertiesKeyValueCollection kvCollection = new PartNonGeneralPropertiesKeyValueCollection(newPart);
            this.m_partsNonGeneralProperties.Add(newPart.PartGuid, kvCollection);
            IsModified = true;

            return true;
        }

        /// <summary>
        /// Removes the part from memory and from its property group, then deletes its repository
        /// rows found by PnPID. Undo marks go to whichever of the catalog and spec files exists.
        /// The in-memory removal happens first and is not reversed when the repository delete
        /// throws. IsModified is set only when a row was actually deleted.
        /// </summary>
        public bool DetachPart(Part part)
        {
            if (part == null)
            {
                return false;
            }

            if (this.PartFamily.Repository == null)
            {
                // Pipe family
                return false;
            }

            // Remove the part in memory
            Parts.Remove(part.PartGuid);
            // Remove the part in parts properies 
            this.m_partsNonGeneralProperties.Remove(part.PartGuid);

            bool success = true;

            bool bCache = this.PartFamily.Repository.AutoAccept;
            this.PartFamily.Repository.AutoAccept = false;
            this.PartFamily.CatalogFile?.UndoRecorder.WriteStartMark("Remove part from catalog");
            this.PartFamily.SpecFile?.UndoRecorder.WriteStartMark("Remove part from Spec");
            try
            {
                
                Part detachPart;

                string partClassName = part[HelperUtils.PnPClassName].ToString();
                long partId = Convert.ToInt64(part[PnPDatabase.PnPID], CultureInfo.InvariantCulture);
                // The filter compares the PnPID column to the part's id, so id 42 gives the column
                // name followed by " = 42"; the invariant culture keeps the number in plain
                // digits.
                string queryWhere = string.Format(CultureInfo.InvariantCulture, "{0} = {1}",PnPDatabase.PnPID, partId);

                PartQueryResults partQueryResults = this.PartFamily.Repository.SelectParts(partClassName, queryWhere);

                // Every row the query returns is deleted, then the results are disposed and the
                // source file is marked modified.
                while ((detachPart = partQueryResults.NextPart()) != null)
                {
                    detachPart.Delete();
                    IsModified = true;
                }
                partQueryResults.Dispose();

                //Mark source file is dirty
                this.PartFamily.SetSrcFileModified(true);
            }
            catch (Exception ex)
            {
                success = false;
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                this.PartFamily.Repository.AutoAccept = bCache;
            }

            if (!success)
                return false;

            return true;
        }

        #endregion

        #region Attributes

        public PartGeneralProperties PartGeneralProperties
        {
            get { return m_partGeneralProperties; }
        }

        public PortsGeneralProperties PortsGeneralProperties
        {
            get { return m_portsGeneralProperties; }
        }

        public OrderedKeyValueCollection<string, PartNonGeneralPropertiesKeyValueCollection> PartsNonGeneralProperties
        {
            get { return m_partsNonGeneralProperties; }
        }

        public bool IsNewPartFamily
        {
            get { return (m_bNewPartFamily || this.PartFamily.IsNewCreated); }
        }

        #endregion

        /// <summary>
        /// Creates one catalog part per size returned by SizeItems for a parametric component, with
        /// a P3D content domain and the component's script and parameter definition. Every part is
        /// built before any is added, so an exception while building leaves none of them in the
        /// catalog. AutoAccept is off throughout and restored in finally.
        /// </summary>
        public bool CreatPartSize(Plant3DParametricPropertiesCollection propsOfNewComponent)
        {
            if(this.PartFamily.Repository == null)
                return false;

            Part newPart = null;
            bool success = true;
            bool bCache = this.PartFamily.Repository.AutoAccept;
            this.PartFamily.Repository.AutoAccept = false;
            this.PartFamily.CatalogFile.UndoRecorder.WriteStartMark("Add part to catalog");
            string PartCategory = (string)propsOfNewComponent[HelperUtils.PartCategory];
            string PnPClassName = (string)propsOfNewComponent[HelperUtils.PnPClassName];
            string PnPPartSubType = string.Empty;

            bool isNozzle = (PartCategory == HelperUtils.Nozzles);
            bool isSupport = (PartCategory == HelperUtils.Supports); 
            // For nozzles and supports the component's class name becomes the part subtype and the
            // class becomes the generic nozzle or support class; category Nozzles with class X
            // gives subtype X.
            if (isNozzle || isSupport)
            {
                PnPPartSubType = PnPClassName;
                PnPClassName = isNozzle ? HelperUtils.Nozzle : HelperUtils.Support;
            }

            // Supports get the undefined end type written into the component before any part or
            // port reads it.
            if(isSupport)
            {
                propsOfNewComponent.Update(HelperUtils.EndType, HelperUtils.UndefinedET);
            }

            ArrayList arrParts = new ArrayList();
            try
            {
                foreach (NominalDiameter nd in propsOfNewComponent.SizeItems())
                {
                    newPart = PartFamily.CatalogFile.PipePartCatalog.NewPart(PnPClassName);
                    if (newPart != null)
                    {
                        newPart[HelperUtils.PartFamilyId] = this.PartFamily.PartFamilyGUID;
                        newPart[HelperUtils.PartCategory] = PartCategory;
                        newPart[HelperUtils.ContentDomain] = "P3D";
                        if (!string.IsNullOrEmpty(PnPPartSubType))
                        {
                            newPart[HelperUtils.PartSubType] = PnPPartSubType;
                        }
                        newPart[HelperUtils.ShortDescription] = propsOfNewComponent[HelperUtils.ShortDescription];
                        newPart[HelperUtils.ContentGeometryTemplate] = propsOfNewComponent.P3dParametricScript;
                        newPart[HelperUtils.ContentGeometryParamDefinition] = propsOfNewComponent.P3dGeometryParamDefinition;

                        int portCount = propsOfNewComponent.PortCount;
                        newPart[HelperUtils.ConnectionPortCount] = portCount;

                        // An actuator gets a single port S1 carrying only a size record id and a
                        // length unit, with no nominal diameter; its operator type defaults to
                        // Manual when blank.
                        if (propsOfNewComponent.IsActuator)
                        {
                            string operatorType = (string)propsOfNewComponent["OperatorType"];
                            if (string.IsNullOrEmpty(operatorType))
                            {
                                operatorType = "Manual";
                            }
                            string actuatorType = (string)propsOfNewComponent["ActuatorType"];
                            newPart["OperatorType"] = operatorType;
                            newPart["ActuatorType"] = actuatorType;

                            Port newPort = newPart.NewPort("S1");

                            string newSizeRecordID = Guid.NewGuid().ToString();
                            newPort[HelperUtils.SizeRecordId] = newSizeRecordID;
                            newPort[HelperUtils.LengthUnit] = nd.Units;
                            newPart.Ports.Add(newPort);

                        }
                        else if (propsOfNewComponent.IsBoltSet)
                        {
                            Port newPort = newPart.NewPort("S1");
                            string newSizeRecordID = Guid.NewGuid().ToString();
                            //add one port with valid nominal diameter
                            newPort[HelperUtils.SizeRecordId] = newSizeRecordID; 
                            newPort[HelperUtils.EndType] = propsOfNewComponent[HelperUtils.EndType];
                            newPort[HelperUtils.NominalDiameter] = nd.Value;
                            newPort[HelperUtils.OuterDiameter] = Helper.InvalidNumber;
                            newPort[HelperUtils.NominalUnit] = nd.Units;
                            newPort[HelperUtils.LengthUnit] = nd.Units;
                            newPart.Ports.Add(newPort);
                        }
                        else
                        {
                            // Other parts get portCount ports named S1 to Sn, each with its own
                            // size record id and the same nominal size; a port count of zero
                            // creates a part with no ports.
                            for (int i = 1; i <= portCount; i++)
                            {
                                Port newPort = newPart.NewPort("S" + i.ToString());
                                // On nozzles, every port after the first gets the fixed end type
                                // "BV"; the first port and all other categories use the
                                // component's end type.
                                newPort[HelperUtils.EndType] = ((isNozzle && i > 1) ? "BV" : propsOfNewComponent[HelperUtils.EndType]);
                                string newSizeRecordID = Guid.NewGuid().ToString();
                                newPort[HelperUtils.SizeRecordId] = newSizeRecordID;
                                newPort[HelperUtils.NominalDiameter] = nd.Value; 
                                newPort[HelperUtils.OuterDiameter] = Helper.InvalidNumber;
                                newPort[HelperUtils.NominalUnit] = nd.Units;
                                newPort[HelperUtils.LengthUnit] = nd.Units;
                                newPart.Ports.Add(newPort);
                            }
                        }
                        // Both long descriptions come from resource format strings filled with the
                        // class name and end type; the size description also gets this size's
                        // display label.
                        newPart[HelperUtils.PartSizeLongDesc] = string.Format(Properties.Resources.IDS_NEW_PART_DESCRIPTION_SIZE, PnPClassName, propsOfNewComponent[HelperUtils.EndType], nd.ToDisplayString());
                        newPart[HelperUtils.PartFamilyLongDesc] = string.Format(Properties.Resources.IDS_NEW_PART_DESCRIPTION_FAMILY, PnPClassName, propsOfNewComponent[HelperUtils.EndType]);
                        arrParts.Add(newPart);
                    }
                }

                foreach (Part part in arrParts)
                {
                    PartFamily.CatalogFile.PipePartCatalog.AddPart(part);
                }
            }
            catch (Exception ex)
            {
                success = false;
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                this.PartFamily.Repository.AutoAccept = bCache;
            }

            return success;
        }
        /// <summary>
        /// Same flow for a block-based component, with a BLK content domain and no geometry
        /// template or parameter definition. An actuator yields a single part regardless of the
        /// size list, with its length unit taken from the size range unit. There is no bolt-set
        /// branch. A null NewPart returns false from inside the try. The finally block still
        /// restores AutoAccept, and parts built so far are never added.
        /// </summary>
        public bool CreatPartSize(CustomGeometryPropertiesCollection propsOfNewComponent)
        {
            if (this.PartFamily.Repository == null)
                return false;

            Part newPart = null;
            bool success = true;
            bool bCache = this.PartFamily.Repository.AutoAccept;
            this.PartFamily.Repository.AutoAccept = false;
            this.PartFamily.CatalogFile.UndoRecorder.WriteStartMark("Add part to catalog");
            string PartCategory = (string)propsOfNewComponent[HelperUtils.PartCategory];
            string PnPClassName = (string)propsOfNewComponent[HelperUtils.PnPClassName];
            string PnPPartSubType = string.Empty;

            bool isNozzle = (PartCategory == HelperUtils.Nozzles);
            bool isSupport = (PartCategory == HelperUtils.Supports);
            if (isNozzle || isSupport)
            {
                PnPPartSubType = PnPClassName;
                PnPClassName = isNozzle ? HelperUtils.Nozzle : HelperUtils.Support;
            }

            if (isSupport)
            {
                propsOfNewComponent.Update(HelperUtils.EndType, HelperUtils.UndefinedET);
            }

            ArrayList arrParts = new ArrayList();
            try
            {
                if(propsOfNewComponent.IsActuator)
                {
                    newPart = PartFamily.CatalogFile.PipePartCatalog.NewPart(PnPClassName);
                    if (newPart == null)
                    {
                        return false;
                    }
                    newPart[HelperUtils.PartFamilyId] = this.PartFamily.PartFamilyGUID;
                    newPart[HelperUtils.PartCategory] = PartCategory;
                    newPart[HelperUtils.ContentDomain] = "BLK";
                    if (!string.IsNullOrEmpty(PnPPartSubType))
                    {
                        newPart[HelperUtils.PartSubType] = PnPPartSubType;
                    }
                    newPart[HelperUtils.ShortDescription] = propsOfNewComponent[HelperUtils.ShortDescription];

                    string operatorType = (string)propsOfNewComponent["OperatorType"];
                    if (string.IsNullOrEmpty(operatorType))
                    {
                        operatorType = "Manual";
                    }
                    string actuatorType = (string)propsOfNewComponent["ActuatorType"];
                    newPart["OperatorType"] = operatorType;
                    newPart["ActuatorType"] = actuatorType;

                    Port newPort = newPart.NewPort("S1");

                    string newSizeRecordID = Guid.NewGuid().ToString();
                    newPort[HelperUtils.SizeRecordId] = newSizeRecordID;
                    newPort[HelperUtils.LengthUnit] = (propsOfNewComponent.SizeRange.Unit == Units.Imperial) ? NominalDiameter.Imperial : NominalDiameter.Metric;
                    newPart.Ports.Add(newPort);
                    PartFamily.CatalogFile.PipePartCatalog.AddPart(newPart);
                }
                else
                {
                    // All sized parts are collected before any is added, so an early return or
                    // exception in this loop leaves the catalog without any of them.
                    foreach (NominalDiameter nd in propsOfNewComponent.SizeItems())
                    {
                        newPart = PartFamily.CatalogFile.PipePartCatalog.NewPart(PnPClassName);
                        if (newPart == null)
                        {
                            return false;
                        }
                        newPart[HelperUtils.PartFamilyId] = this.PartFamily.PartFamilyGUID;
                        newPart[HelperUtils.PartCategory] = PartCategory;
                        newPart[HelperUtils.ContentDomain] = "BLK";
                        if (!string.IsNullOrEmpty(PnPPartSubType))
                        {
                            newPart[HelperUtils.PartSubType] = PnPPartSubType;
                        }
                        newPart[HelperUtils.ShortDescription] = propsOfNewComponent[HelperUtils.ShortDescription];

                        int portCount = propsOfNewComponent.PortCount;
                        newPart[HelperUtils.ConnectionPortCount] = portCount;

                        for (int i = 1; i <= portCount; i++)
                        {
                            Port newPort = newPart.NewPort("S" + i.ToString());
                            newPort[HelperUtils.EndType] = ((isNozzle && i > 1) ? "BV" : propsOfNewComponent[HelperUtils.EndType]);
                            string newSizeRecordID = Guid.NewGuid().ToString();
                            newPort[HelperUtils.SizeRecordId] = newSizeRecordID;
                            newPort[HelperUtils.NominalDiameter] = nd.Value;
                            newPort[HelperUtils.OuterDiameter] = Helper.InvalidNumber;
                            newPort[HelperUtils.NominalUnit] = nd.Units;
                            newPort[HelperUtils.LengthUnit] = nd.Units;
                            newPart.Ports.Add(newPort);
                        }
                        newPart[HelperUtils.PartSizeLongDesc] = string.Format(Properties.Resources.IDS_NEW_PART_DESCRIPTION_SIZE, PnPClassName, propsOfNewComponent[HelperUtils.EndType], nd.ToDisplayString());
                        newPart[HelperUtils.PartFamilyLongDesc] = string.Format(Properties.Resources.IDS_NEW_PART_DESCRIPTION_FAMILY, PnPClassName, propsOfNewComponent[HelperUtils.EndType]);
                        arrParts.Add(newPart);
                    }
                    foreach (Part part in arrParts)
                    {
                        PartFamily.CatalogFile.PipePartCatalog.AddPart(part);
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                this.PartFamily.Repository.AutoAccept = bCache;
            }

            return success;
        }

        #endregion

        #region Private Definations

        /// <summary>
        /// Backs IsInNonNativeUnit; it starts false, so a new wrapper treats its values as already
        /// in the native unit.
        /// </summary>
        private bool m_isInDisplayUnit;
        private Units m_nativeUnit;
        private Units m_displayUnit;

        private bool m_isModified;
        private bool m_isPortChangeHandled;
        /// <summary>
        /// The wrapped family that every repository, catalog and part access in this class goes
        /// through.
        /// </summary>
        private PartFamily m_partFamily;
        private PartGeneralProperties m_partGeneralProperties;
        private PortsGeneralProperties m_portsGeneralProperties;
        /// <summary>
        /// Per-part property collections keyed by part GUID; AttachNewPart, AttachPart and
        /// DetachPart keep it in step with Parts.
        /// </summary>
        private PartsNonGeneralProperties m_partsNonGeneralProperties;

        /// <summary>
        /// Set only by the constructor that takes a new-family flag and combined with
        /// PartFamily.IsNewCreated in IsNewPartFamily.
        /// </summary>
        private bool m_bNewPartFamily = false;

        #endregion
    }
}
