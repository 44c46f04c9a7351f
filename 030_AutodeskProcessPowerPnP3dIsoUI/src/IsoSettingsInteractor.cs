/*
 * Adapts the IsoConfigDefinition inside a PnPIsoTypeSettings object to values the iso settings
 * dialog can read and write: how spools are split and their limits, iso versus spool drawing
 * output, file name prefix properties and delimiters, pipe and makeup lengths, and unit styles.
 * Every accessor reaches the config through IsoConfigDef, which is null when no settings object
 * was supplied; getters then return a default (false, NaN, null or a fixed enum value) and setters
 * do nothing. Most setters raise IsoStyleModified on the settings object before writing and create
 * any missing Split, Spool, Auto, Geometry or FileNameFormat section they need. Many members wrap
 * their body in an empty catch, so a missing nested section gives the default value or a skipped
 * write instead of an exception. The unit-style members all work on the collection returned by
 * GetUnitsStyles.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// This class is used to interact between the iso settings model and the Iso dialog UI.
    /// </summary>
    public partial class IsoSettingsInteractor
    {
        #region Constants

        /// <summary>
        /// Define constants used for the balloon annotation.
        /// </summary>
        public const string Theme_Continuation = "Continuation/Connection Piping";
        public const string Theme_SmallBore = "Small Bore Piping";
        public const string Theme_Existing = "Existing Piping";
        public const string Theme_FittingToFitting = "FittingToFitting";
        public const string Theme_VentDrain = "Vent/Drain Piping";
        public const string Theme_Offline = "Offline Instrument Connection";

        /// <summary>
        /// Define constants used in iso settings model.
        /// </summary>
        public const string AggregatedList_Welds = "Welds";
        public const string ComponentScheme_EndConnectionsFrom = "EndConnectionsFrom";
        public const string ComponentScheme_EndConnectionsTo = "EndConnectionsTo";
        public const string ComponentScheme_EndConnectionsOpen = "EndConnectionsOpen";
        public const string ComponentScheme_EndConnectionsClose = "EndConnectionsClose";
        public const string ComponentScheme_EndConnectionsPipe = "EndConnectionsPipe";
        public const string ComponentScheme_EndConnectionsEquipment = "EndConnectionsEquipment";
        public const string ComponentScheme_EndConnectionsVent = "EndConnectionsVent";
        public const string ComponentScheme_EndConnectionsDrain = "EndConnectionsDrain";

        public const string ComponentScheme_PartNumber = "PartNumber";
        public const string ComponentScheme_PartNumberAligned = "PartNumberAligned";
        public const string ComponentScheme_CutPieceNumber = "CutPieceNumber";

        public const string ComponentScheme_SpoolNumber = "SpoolNumber";

        public const string ComponentScheme_WeldNumberShop = "WeldNumberShop";
        public const string ComponentScheme_WeldNumberField = "WeldNumberField";
        public const string ComponentScheme_WeldNumber = "WeldNumber";

        public const string ComponentScheme_Tag = "TAG";

        public const string GroupScheme_FlangeGroup = "FlangeGroup";
        public const string GroupScheme_FlangeGroupMulti = "FlangeGroupMulti";

        public const string Filter_Instruments = "Instrument";
        public const string Filter_NonFLInstruments = "NonFLInstrument";
        public const string Filter_FLInstrument = "FLInstrument";

        public const string Filter_Components = "Components";
        public const string Filter_IdentifyMaxPipeLengthsAsSpools = "Components_MaxPipeLengthSegmentsAsSpools";

        public const string Filter_FieldFitWeld = "WeldFieldItem";
        public const string Filter_BlindFlangesAndCaps = "BlindFlangeAndCaps";

        public const string Filter_InlineBranches = "InlineBranch";
        public const string Filter_Fittings = "Fitting";
        public const string Filter_Olets = "Olet";
        public const string Filter_Supports = "Support";
        public const string Filter_Reducers = "ReducerLike";
        public const string Filter_Gaskets = "Gasket";
        public const string Filter_Valve = "Valve";
        public const string Filter_ValvesButtWelded = "BWValve";
        public const string Filter_ValvesThreaded = "SCValve";
        public const string Filter_ValvesSocketWelded = "SWValve";
        public const string Filter_ValvesFlangedEnds = "FLValve";
        public const string Filter_ValvesCompressionEnds = "CPValve";
        public const string Filter_Welds = "Weld";
        public const string Filter_WeldShopItem = "WeldShopItem";
        public const string Filter_WeldFieldItem = "WeldFieldItem";
        public const string Filter_ValvesMPVBody = "MPVBODY";
        public const string Filter_MultiPortValve = "MultiPortValve";
        public const string Filter_ContinuationMultiPortValve = "ContinuationMultiPortValve";

        public const string AnnotationStyle_Circle = "Circle";
        public const string AnnotationStyle_WipeCircle = "WipeCircle";
        public const string AnnotationStyle_Rectangle = "Rectangle";
        public const string AnnotationStyle_SRectangle = "SRectangle";
        public const string AnnotationStyle_Diamond = "Diamond";
        public const string AnnotationStyle_Hexagon = "Hexagon";
        public const string AnnotationStyle_Oval = "Oval";
        public const string AnnotationStyle_Standard = "Standard";
        public const string AnnotationStyle_SCircle = "SCircle";
        public const string AnnotationStyle_SDiamond = "SDiamond";
        public const string AnnotationStyle_SHexagon = "SHexa";
        public const string AnnotationStyle_SOval = "SEllipse";

        public const string ELBOWBENDDISPLAY_ROUND = "Round";
        public const string EXISTINGSTATUSDEFAULT = "DOTTED-DIMENSIONED";

        public const string LeaderStyle_Arrow = "Always";
        public const string LeaderStyle_NoArrow = "AlwaysNonArrowed";
        public const string LeaderStyle_NoLeader = "NoLeader";

        public const string AlphabeticalSort = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public const string NumericSort = "";

        public const string PipelineReference = "PIPELINE-REFERENCE";
        public const string PipelineReferenceDelimiter = "-";

        public const string DimensionType_Overall = "Overall";
        public const string DimensionType_Locating = "Locating";
        public const string DimensionType_String = "String";

        public const string Fields_Coords = "CO-ORDS";
        public const string Fields_ConnectionReference = "CONNECTION-REFERENCE";
        public const string Fields_PipelineReference = "PIPELINE-REFERENCE";
        public const string Fields_ToReference = "REFERENCE-TO";
        public const string Fields_FromReference = "REFERENCE-FROM";

        /// <summary>
        /// Holds the two characters backslash and P; in AutoCAD MText that sequence starts a new
        /// paragraph.
        /// </summary>
        public const string Format_NewLine = "\\P";
        public const string Format_LeftCurlyBracket = "{";
        public const string Format_RightCurlyBracket = "}";
        public const string Format_LeftAngleBracket = "<";
        public const string Format_RightAngleBracket = ">";

        public const string Component_Flange = "Flange";
        public const string Component_Bolt = "Bolt";
        public const string Component_Gasket = "Gasket";

        public const string DEFAULT_DWTTEMPLATE = "Iso.dwt";

        #endregion Constants

        /// <summary>
        /// The settings object given to the constructor; every property below reads and writes the
        /// config through it, and it may be null.
        /// </summary>
        private PnPIsoTypeSettings m_isoTypeSettings;

        private const double ColumnWidthBase = 10;

        /// <summary>
        /// Default symbol name returned by ISOTITLEBLOCKDEFSYMBOL until a caller replaces it.
        /// </summary>
        string m_strTitleBlockSymbol = "Title Block";
        string SortSizeStrAsc = "Size ASC";
         public string SortSizeAsc = "ConnectionSize ASC";
        public string SortDescAsc = "Description ASC";

        #region Constructors.

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="isoTypeSettings">iso type settings</param>
        public IsoSettingsInteractor(PnPIsoTypeSettings isoTypeSettings)
        {
            // Only the reference is stored; a null argument is accepted and makes every getter
            // return its default and every setter a no-op.
            m_isoTypeSettings = isoTypeSettings;
        }
        /// <summary>
        /// Plain get and set over m_strTitleBlockSymbol; unlike the config setters it does not
        /// raise IsoStyleModified.
        /// </summary>
        public string ISOTITLEBLOCKDEFSYMBOL
        {
            get { return m_strTitleBlockSymbol; }
            set { m_strTitleBlockSymbol = value; }
        }
        #endregion Constructors.

        #region Properties.

        /// <summary>
        /// Get the IsoConfigDefinition.
        /// </summary>
        private IsoConfigDefinition IsoConfigDef
        {
            get
            {
                // The null-conditional access makes the whole class tolerate a null settings
                // object: IsoConfigDef is then null and each member checks it first.
                return m_isoTypeSettings?.IsoConfigSettings;
            }
        }

        private PnPIsoTypeSettings IsoTypeSettings
        {
            get
            {
                return m_isoTypeSettings;
            }
        }
        #endregion Properties.

        #region Public Methods.
        /// <summary>
        /// Builds the filter name by prefixing "Exclude" to Filter_MultiPortValve, giving
        /// "ExcludeMultiPortValve".
        /// </summary>
        private static string ExcludeMPV()
        {
            return string.Format("Exclude{0}", Filter_MultiPortValve);
        }

        /// <summary>
        /// Maps directly to Output.BOMReportFLPLength; this setter does not raise IsoStyleModified,
        /// and with no try block a null Output section reaches the caller as an exception.
        /// </summary>
        public bool FixedLengthPipeShowLength
        {
            get
            {
                if (IsoConfigDef == null)
                    return false;
                else
                    return IsoConfigDef.Output.BOMReportFLPLength;
            }
            set
            {
                if (IsoConfigDef != null)
                    IsoConfigDef.Output.BOMReportFLPLength = value;
            }
        }

        /// <summary>
        /// IsoPerDwg = !PCFPerDwg
        /// We only need to handle PCFPerDwg.
        /// </summary>
        public bool PCFPerDwg
        {
            // Same direct mapping to Output.EnablePCFPerDrawing, with no modified flag and no
            // exception handling.
            get
            {
                if (IsoConfigDef == null)
                    return false;
                else
                    return IsoConfigDef.Output.EnablePCFPerDrawing;
            }
            set
            {
                if (IsoConfigDef != null)
                    IsoConfigDef.Output.EnablePCFPerDrawing = value;
            }
        }

        /// <summary>
        /// Get or set the spool spliting method.
        /// </summary>
        public SpoolSplitMethodUI SpoolSplitMethod
        {
            get
            {
                // OnSize is the fallback returned when there is no config, when a nested section
                // is missing and the read throws, or when the stored value has no UI counterpart.
                var method = SpoolSplitMethodUI.OnSize;

                try
                {
                    if (IsoConfigDef == null)
                        return method;

                    var methodInConfig = this.IsoConfigDef.Split.Spool.SpoolSplitMethod;
                    switch (methodInConfig)
                    {
                        case Iso.Data.SpoolSplitMethod.SplitOnSize:
                            return SpoolSplitMethodUI.OnSize;
                        case Iso.Data.SpoolSplitMethod.SplitOnWeight:
                            return SpoolSplitMethodUI.OnWeight;
                        case Iso.Data.SpoolSplitMethod.SplitOnPropertyChange:
                            return SpoolSplitMethodUI.OnPropertyChange;
                        // Any other config value breaks out of the switch and falls through to the
                        // OnSize fallback.
                        default:
                            break;
                    }
                }
                catch
                {
                }

                return method;
            }
            // Split and Spool are created if missing but Auto is not; if Auto is null the
            // IdentifySpools write throws after SpoolSplitMethod was already written, and the
            // catch leaves the two fields out of step.
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    // The modified flag is raised before any write, so a value that fails part way
                    // still marks the style as modified.
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;
                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Spool == null) IsoConfigDef.Split.Spool = new SpoolSplitConfig();

                    switch (value)
                    {
                        case SpoolSplitMethodUI.OnSize:
                            IsoConfigDef.Split.Spool.SpoolSplitMethod = Iso.Data.SpoolSplitMethod.SplitOnSize;
                            IsoConfigDef.Split.Auto.IdentifySpools = true;
                            break;
                        case SpoolSplitMethodUI.OnWeight:
                            IsoConfigDef.Split.Spool.SpoolSplitMethod = Iso.Data.SpoolSplitMethod.SplitOnWeight;
                            IsoConfigDef.Split.Auto.IdentifySpools = true;
                            break;
                        case SpoolSplitMethodUI.OnPropertyChange:
                            IsoConfigDef.Split.Spool.SpoolSplitMethod = Iso.Data.SpoolSplitMethod.SplitOnPropertyChange;
                            // Enum.GetName yields the member name "Hostline", so property-change
                            // splitting is keyed on that attribute name.
                            IsoConfigDef.Split.Spool.PropertyChange = System.Enum.GetName(typeof(Iso.Data.IsoAttribute), Iso.Data.IsoAttribute.Hostline);
                            // IdentifySpools is false only for property-change splitting; the size
                            // and weight methods both set it to true.
                            IsoConfigDef.Split.Auto.IdentifySpools = false;
                            break;
                    }

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Spool max size limits. 
        /// Data contract: SizeLimits[0]: General; [1]: Special; [2]: Ultra Special.
        /// The limit values are in meter. 
        /// SpoolSizeLimit is invalid if the split method of spools is not OnSize.
        /// </summary>
        public double[] SpoolSizeLimits
        {
            // Returns null when there is no config or when Split or Spool is missing, since that
            // read throws and is caught.
            get
            {
                if (IsoConfigDef == null)
                    return null;

                try
                {
                    return IsoConfigDef.Split.Spool.SizeLimits;
                }
                catch
                {
                }

                return null;
            }
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // Only a three-element array (general, special, ultra special) is stored; an
                    // array of two is ignored, and a null value throws and is swallowed, after the
                    // modified flag was already raised.
                    if (value.Length != 3) return;
                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Spool == null) IsoConfigDef.Split.Spool = new SpoolSplitConfig();

                    IsoConfigDef.Split.Spool.SizeLimits = value;

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Maximum weight for spools.
        /// The limit value is in kilogram.
        /// This value is only valid when the spool's splitting method is SplitOnWeight.
        /// </summary>
        public double SpoolMaxWeight
        {
            get
            {
                // NaN marks "no value": it is returned when there is no config or when the Split
                // or Spool section is missing.
                double maxWeight = double.NaN;

                try
                {
                    if (IsoConfigDef == null)
                        return maxWeight;

                    maxWeight = IsoConfigDef.Split.Spool.MaxWeight;
                }
                catch
                {
                }

                return maxWeight;
            }
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Spool == null) IsoConfigDef.Split.Spool = new SpoolSplitConfig();

                    IsoConfigDef.Split.Spool.MaxWeight = value;

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Place field fit welds at fixed length pipes.
        /// </summary>
        public bool PlaceFieldWeldsAtMaxPipeLengths
        {
            // There is no stored flag; the answer is derived from MaxPipeLength, so 0 gives false
            // and any other value gives true.
            get
            {
                bool flag_PlaceFieldWeldsAtMaxPipeLengths = false;

                try
                {
                    if (IsoConfigDef == null)
                        return flag_PlaceFieldWeldsAtMaxPipeLengths;

                    // the max pipe length can be set zero, this case is return false.
                    if (MaxPipeLength == 0)
                        return false;
                    return true;
                }
                catch
                {
                }

                return flag_PlaceFieldWeldsAtMaxPipeLengths;
            }
            // Setting true only raises the flag and ensures the sections exist; the getter then
            // still reports false until MaxPipeLength is given a non-zero value.
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Spool == null) IsoConfigDef.Split.Spool = new SpoolSplitConfig();
                    if (IsoConfigDef.Split.Spool.Connector == null) IsoConfigDef.Split.Spool.Connector = new IsoConnectorConfig();

                    // Setting false writes 0 through MaxPipeLength, which is what makes the getter
                    // return false afterwards.
                    if (!value)
                    {
                        // place field fit welds at fixed length pipes is false, and the max length must set zero.
                        MaxPipeLength = 0;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Add the makeup length to BOM report.
        /// </summary>
        public bool AddMakeupLengthToBOM
        {
            // Derived from MakeupLength in the same way: 0 means false, anything else, including
            // NaN from a missing Geometry section, means true.
            get
            {
                bool flag_AddMakeupLengthToBOM = false;

                if (IsoConfigDef == null)
                    return flag_AddMakeupLengthToBOM;

                // the make up length can be set zero, this case is return false.
                if (MakeupLength == 0)
                    return false;
                return true;
            }
            // Setting true changes no length, so the getter keeps returning false until
            // MakeupLength is set to a non-zero value.
            set
            {
                if (IsoConfigDef == null) return;
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                if (!value)
                {
                    // add make up length to BOM report is false, and the make up length must set zero.
                    MakeupLength = 0;
                }
            }
        }

        /// <summary>
        /// The length for making up pipes if cutting and preparation is required onsite. (Units: m)
        /// </summary>
        public double MakeupLength
        {
            // Returns NaN when there is no config or when reading Geometry throws.
            get
            {
                double makeupLength = double.NaN;

                try
                {
                    if (IsoConfigDef == null)
                        return makeupLength;

                    makeupLength = IsoConfigDef.Geometry.MakeupLength;
                }
                catch
                {
                }

                return makeupLength;
            }
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // The Geometry section is created on demand so the first write of a makeup
                    // length always has somewhere to go.
                    if (IsoConfigDef.Geometry == null) IsoConfigDef.Geometry = new IsoGeometryConfig();
                    IsoConfigDef.Geometry.MakeupLength = value;

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// max pipe length
        /// </summary>
        public double MaxPipeLength
        {
            // Read from Split.Spool.MaxPipeLength; NaN when there is no config or a section is
            // missing, and 0 is the value PlaceFieldWeldsAtMaxPipeLengths treats as off.
            get
            {
                double maxPipeLength = double.NaN;

                try
                {
                    if (IsoConfigDef == null)
                        return maxPipeLength;

                    maxPipeLength = IsoConfigDef.Split.Spool.MaxPipeLength;

                }
                catch
                {
                }

                return maxPipeLength;
            }
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // Creates Split and Spool on demand so that PlaceFieldWeldsAtMaxPipeLengths
                    // can write 0 even on a config that lacks them.
                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Spool == null) IsoConfigDef.Split.Spool = new SpoolSplitConfig();

                    IsoConfigDef.Split.Spool.MaxPipeLength = value;

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Get the output type.
        /// </summary>
        public IsoOrSpoolDwgUI IsoOrSpoolDrawing
        {
            // Reports SpoolDwg only when Split.Auto.SpoolSplit is true; every other case,
            // including a missing section, reports IsoDwg.
            get
            {
                var type = IsoOrSpoolDwgUI.IsoDwg;

                try
                {
                    if (IsoConfigDef == null)
                        return type;

                    if (IsoConfigDef.Split.Auto.SpoolSplit)
                    {
                        type = IsoOrSpoolDwgUI.SpoolDwg;
                    }
                }
                catch
                {
                }

                return type;
            }
            // Keeps SpoolSplit and FileNameFormat.UseSpoolNameAsFileName equal; FileNameFormat is
            // not created here, so if it is null SpoolSplit is written and the file-name write
            // throws and is swallowed.
            set
            {
                try
                {
                    if (IsoConfigDef == null) return;
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.Split == null) IsoConfigDef.Split = new IsoSplitConfig();
                    if (IsoConfigDef.Split.Auto == null) IsoConfigDef.Split.Auto = new AutoSplitConfig();

                    switch (value)
                    {
                        case IsoOrSpoolDwgUI.IsoDwg:
                            IsoConfigDef.Split.Auto.SpoolSplit = false;
                            IsoConfigDef.FileNameFormat.UseSpoolNameAsFileName = false;
                            break;
                        case IsoOrSpoolDwgUI.SpoolDwg:
                            IsoConfigDef.Split.Auto.SpoolSplit = true;
                            IsoConfigDef.FileNameFormat.UseSpoolNameAsFileName = true;
                            break;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Is iso or spool drawing.
        /// </summary>
        public IsoOrSpoolDwgUI IsIsoOrSpoolDrawing()
        {
            // Gives the same answer as the IsoOrSpoolDrawing getter, through the same SpoolSplit
            // check.
            var type = IsoOrSpoolDwgUI.IsoDwg;

            try
            {
                if (IsoConfigDef == null)
                    return type;

                if (IsoConfigDef.Split.Auto.SpoolSplit)
                {
                    type = IsoOrSpoolDwgUI.SpoolDwg;
                }
            }
            catch
            {
            }

            return type;
        }

        /// <summary>
        /// Get the file naming format.
        /// </summary>
        public FileNamingUI GetFileNamingFormat()
        {
            // Alphabetical is returned only when SheetNumber.AutoLabelOption is AlphaNumeric; a
            // missing FileNameFormat or SheetNumber, or any other option, gives Numeric.
            var format = FileNamingUI.Linenumber_SheetNumber_Numeric;

            if (IsoConfigDef == null)
                return format;

            if (IsoConfigDef.FileNameFormat == null)
                return format;

            try
            {
                if (IsoConfigDef.FileNameFormat == null || IsoConfigDef.FileNameFormat.SheetNumber == null)
                    return format;

                if (IsoConfigDef.FileNameFormat.SheetNumber.AutoLabelOption == AutoLabelOption.AlphaNumeric)
                {
                    format = FileNamingUI.LineNumber_SheetNumber_Alphabetical;
                }
                else
                {
                    format = FileNamingUI.Linenumber_SheetNumber_Numeric;
                }

            }
            catch
            {
            }

            return format;
        }

        /// <summary>
        /// Set the file naming format.
        /// </summary>
        /// <param name="bIsoDwg">true: set the iso dwg fileNameFormat; false: set the spool dwg fileNameFormat</param>
        /// <param name="fileNamingFormat">file naming format</param>
        public void SetFileNamingFormat(bool bIsoDwg, FileNamingUI fileNamingFormat)
        {
            // For iso drawings this clears UseSpoolNameAsFileName and maps the format to
            // AutoLabelOption; for spool drawings it only sets UseSpoolNameAsFileName and ignores
            // fileNamingFormat.
            try
            {
                if (IsoConfigDef == null) return;
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                // No section is created on this path, so a null FileNameFormat or SheetNumber
                // throws after the modified flag was raised, and the catch hides it.
                if (bIsoDwg)
                {
                    IsoConfigDef.FileNameFormat.UseSpoolNameAsFileName = false;

                    switch (fileNamingFormat)
                    {
                        case FileNamingUI.Linenumber_SheetNumber_Numeric:
                            IsoConfigDef.FileNameFormat.SheetNumber.AutoLabelOption = AutoLabelOption.Numeric;
                            break;

                        case FileNamingUI.LineNumber_SheetNumber_Alphabetical:
                            IsoConfigDef.FileNameFormat.SheetNumber.AutoLabelOption = AutoLabelOption.AlphaNumeric;
                            break;
                    }
                }
                else
                {
                    IsoConfigDef.FileNameFormat.UseSpoolNameAsFileName = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get last filename prefix delimiter.
        /// </summary>
        public string GetLastPrefixDelimiter(bool bIsIsoDwg)
        {
            string delimiter = string.Empty;

            // Because SetModelProperties stores the delimiter only on the last property, this
            // returns the single configured delimiter; with prefix properties A and B and "-" on
            // B, the result is "-".
            var delimiters = GetFileNamePrefixDelimiters(bIsIsoDwg);
            if ((delimiters != null) && (delimiters.Count > 0))
            {
                return delimiters[delimiters.Count - 1];
            }

            // Null means there are no prefix properties; the placeholder entry written for an
            // empty property list instead yields an empty string.
            return null;
        }

        /// <summary>
        /// Set the prefix model porperties to file naming format.
        /// </summary>
        public void SetPrefixPropertiesToFileNameFormat(List<IsoModelPropertyInName> newProperties)
        {
            // Updates only the iso file name prefix, not the spool name prefix, and raises the
            // modified flag only when the config actually changes.
            if (IsoConfigDef == null) return;
            bool modified = false;

            var fileNameFormat = IsoConfigDef.FileNameFormat;
            if (fileNameFormat == null)
            {
                fileNameFormat = new IsoFileNameFormatConfig();
                IsoConfigDef.FileNameFormat = fileNameFormat;
                modified = true;
            }
            var properties = fileNameFormat.PrefixModelProperties;

            // Compares two sequences and returns a value indicating whether they are equal.
            if ((newProperties == null) || (properties == null) || (!newProperties.SequenceEqual(properties, new IsoModelPropertyComparer())))
            {
                modified = true;

                if (properties == null)
                {
                    properties = new Collection<IsoModelPropertyInName>();
                    fileNameFormat.PrefixModelProperties = properties;
                }
                else
                {
                    // The existing collection is cleared and refilled in place instead of being
                    // replaced, so the config keeps the same collection instance.
                    properties.Clear();
                }

                // A null newProperties leaves the prefix list empty after the Clear above.
                newProperties?.ForEach(p =>
                {
                    properties.Add(p);
                });
            }

            if (modified && IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
        }

        /// <summary>
        /// Set the prefix model porperties and the delimiter to file naming format.
        /// </summary>
        public void SetPrefixPropertiesWithDelimiter(bool bIsIsoDwg, StringCollection strProperties, string strDelimiter)
        {
            // Raises the modified flag unconditionally, before knowing whether any write happens.
            if (IsoConfigDef == null) return;
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            Collection<IsoModelPropertyInName> properties = null;
            if (bIsIsoDwg)
            {

                // The iso branch creates FileNameFormat and its prefix collection when missing, so
                // it always has a collection to fill.
                var fileNameFormat = IsoConfigDef.FileNameFormat;
                if (fileNameFormat == null)
                {
                    fileNameFormat = new IsoFileNameFormatConfig();
                    IsoConfigDef.FileNameFormat = fileNameFormat;
                }
                if (fileNameFormat.PrefixModelProperties == null)
                    fileNameFormat.PrefixModelProperties = new Collection<IsoModelPropertyInName>();
                properties = fileNameFormat.PrefixModelProperties;
                SetModelProperties(properties, strProperties, strDelimiter);
            }
            else
            {
                // The spool branch writes only when SpoolNameFormat already exists; a null Split
                // or Spool section is not handled here and throws to the caller.
                if (IsoConfigDef.Split.Spool.SpoolNameFormat != null)
                {
                    // The ??= stores a new collection on SpoolNameFormat when none exists, so
                    // SetModelProperties fills the instance the config holds.
                    properties = IsoConfigDef.Split.Spool.SpoolNameFormat.PrefixModelProperties ??= new Collection<IsoModelPropertyInName>();
                    SetModelProperties(properties, strProperties, strDelimiter);
                }
            }
        }

        /// <summary>
        /// Get prefix model properteis.
        /// </summary>
        public StringCollection GetPrefixPropertiesForUI(bool bIsIsoDwg)
        {
            // Returns the property names in order and drops the delimiters; null stands for "no
            // prefix properties", never an empty collection.
            var modelPropertis = GetFileNamePrefixModelProperties(bIsIsoDwg);
            if (modelPropertis == null || modelPropertis.Count <= 0)
                return null;

            StringCollection properties = new StringCollection();
            foreach (var p in modelPropertis)
            {
                properties.Add(p.Name);
            }

            return properties;
        }
        #endregion Public Methods.

        #region Private Methods.
        /// <summary>
        /// set the model properties .
        /// </summary>
        private void SetModelProperties(Collection<IsoModelPropertyInName> modelProperties, StringCollection strProperties, string strDelimiter)
        {
            // Both callers in this class pass a collection already stored in the config, so
            // clearing and refilling it updates the config in place.
            if (modelProperties == null)
            {
                modelProperties = new Collection<IsoModelPropertyInName>();
            }
            if (modelProperties.Count > 0)
            {
                modelProperties.Clear();
            }

            // A null or empty name list stores one placeholder entry with an empty name and
            // delimiter rather than an empty list.
            if (strProperties == null || strProperties.Count <= 0)
            {
                IsoModelPropertyInName insProperPropertyInName = new IsoModelPropertyInName();
                insProperPropertyInName.Name = string.Empty;
                insProperPropertyInName.Delimiter = string.Empty;
                modelProperties.Add(insProperPropertyInName);
                return;
            }

            // Each name becomes one entry with an empty delimiter, in input order; only the last
            // entry gets strDelimiter below.
            foreach (var b in strProperties)
            {
                IsoModelPropertyInName insProperPropertyInName = new IsoModelPropertyInName();
                insProperPropertyInName.Name = b;
                insProperPropertyInName.Delimiter = string.Empty;
                modelProperties.Add(insProperPropertyInName);
            }

            // the last properties, we need to set delimiter.
            modelProperties[modelProperties.Count - 1].Delimiter = strDelimiter;
        }

        /// <summary>
        /// Get the delimiter array in filename format.
        /// The delimiters which may have same value, keep their original order.
        /// </summary>
        private StringCollection GetFileNamePrefixDelimiters(bool bIsIsoDwg)
        {
            // Returns the delimiters in property order with duplicates kept; null when there is no
            // config or no prefix properties.
            StringCollection strColls = new StringCollection();
            if (IsoConfigDef == null)
                return null;

            var models = GetFileNamePrefixModelProperties(bIsIsoDwg);
            if (models == null || models.Count <= 0)
                return null;

            foreach (var m in models)
            {
                strColls.Add(m.Delimiter);
            }

            return strColls;
        }

        /// <summary>
        /// Get the model properties array in filename format.
        /// </summary>
        public List<IsoModelPropertyInName> GetFileNamePrefixModelProperties(bool bIsIsoDwg)
        {
            // Copies the config's entries into a new list, so adding or removing items in the
            // result does not change the config; an empty or missing collection gives null.
            List<IsoModelPropertyInName> models = new List<IsoModelPropertyInName>();
            if (IsoConfigDef == null)
                return null;

            Collection<IsoModelPropertyInName> properties = null;
            if (bIsIsoDwg)
            {
                var fileNameFormat = IsoConfigDef.FileNameFormat;
                if (fileNameFormat == null)
                    return null;

                properties = fileNameFormat.PrefixModelProperties;
            }
            else
            {
                // Reads the spool name prefix without a try block, so a missing Split or Spool
                // section throws to the caller.
                var spoolNameFormat = IsoConfigDef.Split.Spool.SpoolNameFormat;
                if (spoolNameFormat == null)
                    return null;

                properties = spoolNameFormat.PrefixModelProperties;
            }

            if (properties == null || properties.Count <= 0)
                return null;

            foreach (var p in properties)
            {
                models.Add(p);
            }

            return models;
        }

        /// <summary>
        /// Get title block attributes from config.
        /// </summary>
        public Collection<IsoTitleBlockAttribute> GetExistingAttributes()
        {
            // Returns the title block attribute collection held by the config, or null when there
            // is no config or no TitleBlock section.
            if (IsoConfigDef == null)
                return null;

            if (IsoConfigDef.TitleBlock == null)
                return null;

            return IsoConfigDef.TitleBlock.Attributes;
        }

        /// <summary>
        /// The getter returns the first non-empty Decimal value in style order; with styles holding
        /// "", "," and "." the result is ",", and null when none has one.
        /// </summary>
        public string DecimalSeparator
        {
            get
            {
                string decimalSeparator = null;
                var unitStyles = GetUnitsStyles();
                if (unitStyles != null && unitStyles.Count > 0)
                {
                    foreach (var style in unitStyles)
                    {
                        decimalSeparator = style.Decimal;
                        if (!string.IsNullOrEmpty(decimalSeparator))
                            break;
                    }
                }

                return decimalSeparator;
            }
            // The setter writes the same separator to every units style and raises the modified
            // flag even when no style exists.
            set
            {
                if (IsoConfigDef == null) return;
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                var unitStyles = GetUnitsStyles();
                // The substitute collection is empty and not stored anywhere, so when
                // GetUnitsStyles gives null nothing is written.
                if (unitStyles == null)
                    unitStyles = new Collection<IsoUnitsStyle>();

                if (unitStyles.Count > 0)
                {
                    foreach (var style in unitStyles)
                    {
                        style.Decimal = value;
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to Decimal when no style matches styleName.
        /// </summary>
        public UnitFormat GetUnitFormat(string styleName)
        {
            UnitFormat format = UnitFormat.Decimal;
            var unitsStyle = GetUnitStyleFromName(styleName);
            if (unitsStyle != null)
            {
                format = unitsStyle.UnitFormat;
            }

            return format;
        }

        /// <summary>
        /// The modified flag is raised only when a matching style is found; an unknown name changes
        /// nothing.
        /// </summary>
        public void SetUnitFormat(string styleName, UnitFormat format)
        {
            var unitsStyle = GetUnitStyleFromName(styleName);
            if (unitsStyle != null)
            {
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;
                unitsStyle.UnitFormat = format;
            }
        }

        /// <summary>
        /// Falls back to NoDecimal when no style matches styleName.
        /// </summary>
        public Precision GetUnitPrecision(string styleName)
        {
            Precision precision = Precision.NoDecimal;
            var unitsStyle = GetUnitStyleFromName(styleName);
            if (unitsStyle != null)
            {
                precision = unitsStyle.Precision;
            }

            return precision;
        }

        /// <summary>
        /// As with SetUnitFormat, an unknown style name neither writes a value nor raises the
        /// modified flag.
        /// </summary>
        public void SetUnitPrecision(string styleName, Precision precision)
        {
            var unitsStyle = GetUnitStyleFromName(styleName);
            if (unitsStyle != null)
            {
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;
                unitsStyle.Precision = precision;
            }
        }

        /// <summary>
        /// Returns the first style whose name equals styleName ignoring case, so "length" finds
        /// "Length"; a null or empty name, an empty style list or no match gives null.
        /// </summary>
        private IsoUnitsStyle GetUnitStyleFromName(string styleName)
        {
            if (string.IsNullOrEmpty(styleName))
                return null;

            var unitsStyles = GetUnitsStyles();

            if (unitsStyles == null || unitsStyles.Count <= 0)
                return null;

            IsoUnitsStyle unitsStyle = null;
            foreach (var style in unitsStyles)
            {
                var strName = style.Name;
                // Styles with an empty name are skipped, so they can never be found by name.
                if (!string.IsNullOrEmpty(strName) && string.Compare(strName, styleName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    unitsStyle = style;
                    break;
                }
            }

            return unitsStyle;
        }
        #endregion Private Methods.
    }
}
