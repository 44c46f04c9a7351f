/*
 * Exposes the output, export, splitting, table and annotation options of the iso configuration in
 * IsoConfigDef as properties and get/set methods for a settings UI. Reads walk from IsoConfigDef
 * down to a sub-config (AdvancedDefault, FileNameFormat, Table, Split, Units or a theme's
 * Annotations). When a link is missing or an exception is thrown, a read falls back to a default:
 * false, 0, an empty string, null or -1.0. Writes return early when IsoConfigDef is null.
 * Otherwise they raise IsoTypeSettings.IsoStyleModified, usually create any missing intermediate
 * config object, and assign, and any exception they hit is swallowed. Coordinate and connection
 * annotations go through the theme that FetchTheme returns for Theme_Continuation, while the XYZ
 * labels, MText width and scale factor use IsoConfigDef.DefaultTheme.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.Iso.Config;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// Interacts with the iso settings by providing a UI.
    /// </summary>
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Returns the Styles collection of IsoConfigDef.Units, or null when IsoConfigDef or its
        /// Units is null. There is no try block, so only those two links are guarded.
        /// </summary>
        private Collection<IsoUnitsStyle> GetUnitsStyles()
        {
            if (IsoConfigDef == null)
                return null;

            IsoUnitsConfig IsoDefUnits = IsoConfigDef.Units;
            if (IsoDefUnits == null)
                return null;

            return IsoDefUnits.Styles;
        }

        /// <summary>
        /// Returns the dimension style name for the project's unit system, or null when
        /// IsoConfigDef or its Units is missing. There is no try block here, so anything thrown
        /// while reading goes to the caller.
        /// </summary>
        public string GetDimensionStyle(bool bIsMetricProject)
        {
            string retVal = null;

            if (IsoConfigDef == null)
                return null;

            IsoUnitsConfig IsoDefUnits = IsoConfigDef.Units;
            if (IsoDefUnits == null)
                return null;

            IsoUnitsConfigInfo IDefDimStyle = IsoDefUnits.DimensionsStyle;
            // The flag only picks which string of DimensionsStyle comes back: true gives Metric
            // and false gives Imperial. The text is returned as stored, so an unset entry can
            // still yield null.
            if (bIsMetricProject)
                retVal = IDefDimStyle.Metric;
            else
                retVal = IDefDimStyle.Imperial;

            return retVal;
        }

        /// <summary>
        /// Reads and writes FileNameFormat.SheetNumber.AutoIncludeSheetNumber, the one flag in this
        /// file kept outside AdvancedDefault apart from the Table and Split options.
        /// </summary>
        public bool ShowSheetNumberWithOneDwg
        {
            get
            {
                bool retVal = false;

                // The getter has no separate null check. A null IsoConfigDef, FileNameFormat or
                // SheetNumber throws inside the try, and the catch leaves retVal false, so false
                // means either unset or missing.
                try
                {
                    retVal = IsoConfigDef.FileNameFormat.SheetNumber.AutoIncludeSheetNumber;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    // The modified flag is raised before any object is created or assigned, so it
                    // stays set even when the value is unchanged or a later step throws.
                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // A missing FileNameFormat and SheetNumber are created empty so the assignment
                    // below has a target, and they stay attached to IsoConfigDef afterwards.
                    if (IsoConfigDef.FileNameFormat == null)
                        IsoConfigDef.FileNameFormat = new IsoFileNameFormatConfig();
                    if (IsoConfigDef.FileNameFormat.SheetNumber == null)
                        IsoConfigDef.FileNameFormat.SheetNumber = new IsoAutoNumberingConfig();

                    IsoConfigDef.FileNameFormat.SheetNumber.AutoIncludeSheetNumber = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each AdvancedDefault property from here on uses this pattern: the getter returns the
        /// type's default when IsoConfigDef is null, and the setter returns without marking
        /// anything in that case.
        /// </summary>
        public bool CreateDWF
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    // A null AdvancedDefault makes this line throw, and the catch turns that into
                    // the false default. A stored false and a missing section therefore read the
                    // same.
                    retVal = IsoConfigDef.AdvancedDefault.CreateDWF;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // AdvancedDefault is created on the first write so that later reads find an
                    // object. Each AdvancedDefault setter below repeats this create-then-assign
                    // step.
                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.CreateDWF = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads and writes AdvancedDefault.IsoInOneDWG. ShowSheetNumberWithOneDwg above is a
        /// separate flag under FileNameFormat, and nothing here keeps the two in step.
        /// </summary>
        public bool IsoInOneDWG
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.IsoInOneDWG;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.IsoInOneDWG = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads and writes AdvancedDefault.OverwriteExisting with the same null and exception
        /// handling as CreateDWF.
        /// </summary>
        public bool OverwriteExisting
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.OverwriteExisting;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.OverwriteExisting = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Stored as a plain int with no range check, so any integer passed in is written. 0 comes
        /// back both for a missing config and for a stored 0.
        /// </summary>
        public int ExportFormat
        {
            get
            {
                int retVal = 0;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ExportFormat;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ExportFormat = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The fallback for a missing config is string.Empty, but a stored null is returned as
        /// null, so callers must handle both.
        /// </summary>
        public string RevisionNumber
        {
            get
            {
                string retVal = string.Empty;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.RevisionNumber;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.RevisionNumber = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ExportBOM, ExportCutPiece, ExportSpool and ExportWeld are independent flags under
        /// AdvancedDefault. Setting one never changes the others, and each falls back to false when
        /// the section is missing.
        /// </summary>
        public bool ExportBOM
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ExportBOM;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ExportBOM = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same read and write pattern as ExportBOM, on AdvancedDefault.ExportCutPiece.
        /// </summary>
        public bool ExportCutPiece
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ExportCutPiece;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ExportCutPiece = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same read and write pattern as ExportBOM, on AdvancedDefault.ExportSpool.
        /// </summary>
        public bool ExportSpool
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ExportSpool;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ExportSpool = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same read and write pattern as ExportBOM, on AdvancedDefault.ExportWeld.
        /// </summary>
        public bool ExportWeld
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ExportWeld;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ExportWeld = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A double stored without validation. It reads as 0 when IsoConfigDef or AdvancedDefault
        /// is missing, which cannot be told apart from a stored 0.
        /// </summary>
        public double SplittingCongestion
        {
            get
            {
                double retVal = 0d;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.SplittingCongestion;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.SplittingCongestion = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Flag under AdvancedDefault. Like the other setters, it marks the style modified whether
        /// or not the value differs from what is stored.
        /// </summary>
        public bool IgnoreBreakPointsInModel
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.IgnoreBreakPointsInModel;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.IgnoreBreakPointsInModel = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Flag under AdvancedDefault, read and written with the same fallback to false.
        /// </summary>
        public bool IgnoreIsoAnnotations
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.IgnoreIsoAnnotations;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.IgnoreIsoAnnotations = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Flag under AdvancedDefault, read and written with the same fallback to false.
        /// </summary>
        public bool ForceOntoOneSheet
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.ForceOntoOneSheet;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.ForceOntoOneSheet = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Flag under AdvancedDefault, read and written with the same fallback to false.
        /// </summary>
        public bool SplitOnPropertyChange
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.SplitOnPropertyChange;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.SplitOnPropertyChange = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// OffsetLocationX, OffsetLocationY, OffsetLocationZ and OffsetRotation are four separate
        /// doubles under AdvancedDefault. Each is written on its own, so changing a point means
        /// setting all three coordinates, and a missing config reads as 0 for every one.
        /// </summary>
        public double OffsetLocationX
        {
            get
            {
                double retVal = 0d;
                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.OffsetLocationX;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.OffsetLocationX = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Y component of the offset, handled exactly like OffsetLocationX.
        /// </summary>
        public double OffsetLocationY
        {
            get
            {
                double retVal = 0d;
                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.OffsetLocationY;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.OffsetLocationY = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Z component of the offset, handled exactly like OffsetLocationX.
        /// </summary>
        public double OffsetLocationZ
        {
            get
            {
                double retVal = 0d;
                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.OffsetLocationZ;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.OffsetLocationZ = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// No unit conversion or range is applied here: the double is stored and returned as given.
        /// </summary>
        public double OffsetRotation
        {
            get
            {
                double retVal = 0d;
                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.OffsetRotation;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.OffsetRotation = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The getter hands back the stored collection object itself, so edits to it change the
        /// config directly. The setter stores whatever collection is passed, including null.
        /// </summary>
        public Collection<string> BreakAttributes
        {
            get
            {
                Collection<string> retVal = null;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.AdvancedDefault.BreakAttributes;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.AdvancedDefault == null)
                        IsoConfigDef.AdvancedDefault = new IsoAdvancedDefaultConfig();

                    IsoConfigDef.AdvancedDefault.BreakAttributes = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Maps to Table.AllowOverflow rather than AdvancedDefault. The setter creates a Table when
        /// none exists.
        /// </summary>
        public bool OverflowTable
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    retVal = IsoConfigDef.Table.AllowOverflow;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    if (IsoConfigDef.Table == null)
                        IsoConfigDef.Table = new IsoTableConfig();

                    IsoConfigDef.Table.AllowOverflow = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Expressed through the spool exclusion filter string rather than a stored flag.
        /// </summary>
        public bool IdentifyMaxPipeLengthsAsSpools
        {
            get
            {
                bool retVal = false;

                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    // A missing Split or Spool reads as false without throwing. A missing
                    // Exclusions throws instead, and the catch also turns that into false.
                    if (IsoConfigDef.Split == null || IsoConfigDef.Split.Spool == null)
                        return retVal;

                    // True only when the stored filter equals
                    // Filter_IdentifyMaxPipeLengthsAsSpools, ignoring case. Any other text,
                    // including Filter_Components, reads as false.
                    if (String.Compare(IsoConfigDef.Split.Spool.Exclusions.Filter, Filter_IdentifyMaxPipeLengthsAsSpools, StringComparison.OrdinalIgnoreCase) == 0)
                        retVal = true;
                }
                catch
                {
                }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // Split and Spool are created if missing, but Exclusions is not. If Exclusions
                    // is null, the filter assignment throws into the empty catch after the
                    // modified flag and the new objects are already in place.
                    if (IsoConfigDef.Split == null)
                        IsoConfigDef.Split = new IsoSplitConfig();

                    if (IsoConfigDef.Split.Spool == null)
                        IsoConfigDef.Split.Spool = new SpoolSplitConfig();

                    // The bool picks one of two filter strings: false writes Filter_Components and
                    // true writes Filter_IdentifyMaxPipeLengthsAsSpools. After a successful set,
                    // the getter reads back the same bool.
                    if(value == false)
                        IsoConfigDef.Split.Spool.Exclusions.Filter = Filter_Components;
                    else
                        IsoConfigDef.Split.Spool.Exclusions.Filter = Filter_IdentifyMaxPipeLengthsAsSpools;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Read-only and without a try block. It returns null when IsoConfigDef, the continuation
        /// theme or its Annotations is missing.
        /// </summary>
        public List<IsoAnnoScheme> AnnoEndConnectionSchemes
        {
            get
            {
                if (IsoConfigDef == null)
                    return null;

                IsoConfig theme = FetchTheme(Theme_Continuation, false);
                if (theme == null)
                    return null;

                IsoAnnotationConfig annoConfig = theme.Annotations;
                if (annoConfig == null)
                    return null;

                Collection<IsoAnnoScheme> schemes = annoConfig.AnnotationSchemes;
                // An empty scheme collection is reported as null rather than an empty list, so
                // callers only need to test for null.
                if (schemes == null || schemes.Count <= 0)
                    return null;

                // ToList builds a new list, so adding or removing entries in it leaves the theme
                // unchanged. The scheme objects inside are still the ones the theme holds.
                return schemes.ToList();
            }
        }

        /// <summary>
        /// Lists the coordinate options whose annotation schemes are currently enabled in the
        /// continuation theme, converting each scheme name through
        /// ConvertAnnotationSchemeNameToShowCoordinatesUI.
        /// </summary>
        public List<ShowCoordinatesUI> ShowCoordinatesFor
        {
            get
            {
                List<ShowCoordinatesUI> retVal = null;
                try
                {
                    if (IsoConfigDef == null)
                        return retVal;

                    IsoConfig theme = FetchTheme(Theme_Continuation, false);
                    if (theme == null)
                        return retVal;

                    // retVal is assigned before the loop, so an exception inside it returns an
                    // empty or partial list instead of null. For example, a null Annotations
                    // returns an empty list.
                    retVal = new List<ShowCoordinatesUI>();
                    for (int i = 0; i < theme.Annotations.AnnotationSchemes.Count; i++)
                    {
                        IsoAnnoScheme annoScheme = theme.Annotations.AnnotationSchemes[i];
                        if (annoScheme != null && annoScheme.Enabled)
                        {
                            // Only enabled schemes whose names convert to a real ShowCoordinatesUI
                            // value are listed. Names that map to Error are dropped silently.
                            ShowCoordinatesUI cordUI = ConvertAnnotationSchemeNameToShowCoordinatesUI(annoScheme.Name);
                            if (cordUI != ShowCoordinatesUI.Error)
                                retVal.Add(cordUI);
                        }
                    }
                }
                catch { }

                return retVal;
            }

            set
            {
                try
                {
                    if (IsoConfigDef == null)
                        return;

                    if (IsoTypeSettings != null)
                        IsoTypeSettings.IsoStyleModified = true;

                    // The setter passes true to FetchTheme, where the getter passes false.
                    IsoConfig theme = FetchTheme(Theme_Continuation, true);
                    if (theme == null)
                        return;

                    // Every scheme is disabled first, then only the entries in value are enabled,
                    // so the list replaces the whole selection. With value {A}, a previously
                    // enabled B ends up off and A on. A null value throws in the foreach after the
                    // disable step, leaving all schemes off.
                    EnableAnnotationSchemes(theme, false);
                    foreach (ShowCoordinatesUI cordUI in value)
                    {
                        string name = ConvertShowCoordinatesUIToAnnotationSchemeName(cordUI);
                        EnableAnnotationScheme(theme, name, true, true);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true as soon as one enabled scheme's name converts to CurrentShowCoordsUI. Error
        /// is excluded explicitly, so asking for Error always returns false, as does any missing
        /// config or theme.
        /// </summary>
        public bool GetShowCoordinatesFor(ShowCoordinatesUI CurrentShowCoordsUI)
        {
            bool retVal = false;
            try
            {
                if (IsoConfigDef == null)
                    return retVal;

                IsoConfig theme = FetchTheme(Theme_Continuation, false);
                if (theme == null)
                    return retVal;

                for (int i = 0; i < theme.Annotations.AnnotationSchemes.Count; i++)
                {
                    IsoAnnoScheme annoScheme = theme.Annotations.AnnotationSchemes[i];
                    if (annoScheme != null && annoScheme.Enabled)
                    {
                        ShowCoordinatesUI cordUI = ConvertAnnotationSchemeNameToShowCoordinatesUI(annoScheme.Name);
                        if (cordUI != ShowCoordinatesUI.Error &&
                            cordUI == CurrentShowCoordsUI)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Turns a single coordinate option on or off without touching the others, unlike the
        /// ShowCoordinatesFor setter. It passes false to FetchTheme.
        /// </summary>
        public void SetShowCoordinatesFor(ShowCoordinatesUI CurrentShowCoordsUI, bool bEnable)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                // The modified flag is raised before the theme lookup, so it is set even when
                // FetchTheme returns null and nothing changes.
                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                IsoConfig theme = FetchTheme(Theme_Continuation, false);
                if (theme == null)
                    return;

                string name = ConvertShowCoordinatesUIToAnnotationSchemeName(CurrentShowCoordsUI);
                EnableAnnotationScheme(theme, name, bEnable, true);
            }
            catch { }
        }

        /// <summary>
        /// Copies the Format and Fields of the compound annotation scheme for the selected option
        /// into the ref arguments. When nothing matches or any link is missing, the arguments keep
        /// the values the caller passed in.
        /// </summary>
        public void GetConnectionText(ShowCoordinatesUI CurrentSelection, ref string ConnectionText, ref Collection<string> ConnectionFields)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                string name = ConvertShowCoordinatesUIToAnnotationSchemeName(CurrentSelection);
                // An option that converts to a null or empty scheme name ends the call here,
                // leaving both ref arguments untouched.
                if (string.IsNullOrEmpty(name))
                    return;

                IsoConfig theme = FetchTheme(Theme_Continuation, false);
                if (theme == null)
                    return;

                if (theme.Annotations == null)
                    return;

                if (theme.Annotations.AnnotationSchemes == null)
                    return;

                for (int i = 0; i < theme.Annotations.AnnotationSchemes.Count; i++)
                {
                    // Only schemes of type IsoCompAnnoScheme carry Format and Fields. The first
                    // one whose name matches, ignoring case, is used and the loop stops.
                    if (theme.Annotations.AnnotationSchemes[i] is IsoCompAnnoScheme compAnno &&
                        string.Compare(compAnno.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ConnectionText = compAnno.Format;
                        // ConnectionFields receives the scheme's own collection object, so editing
                        // it afterwards edits the stored config.
                        ConnectionFields = compAnno.Fields;
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the Format and Fields of the compound annotation schemes named for the selected
        /// option in the continuation theme. An empty scheme name stops the call after the modified
        /// flag has already been raised.
        /// </summary>
        public void SetConnectionText(ShowCoordinatesUI CurrentSelection, string ConnectionText, Collection<string> ConnectionFields)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                string name = ConvertShowCoordinatesUIToAnnotationSchemeName(CurrentSelection);
                if (string.IsNullOrEmpty(name))
                    return;

                IsoConfig theme = FetchTheme(Theme_Continuation, true);
                if (theme == null)
                    return;

                // Annotations and an empty scheme collection are created if missing, but no scheme
                // is added. With a fresh collection, the loop below finds nothing and only the
                // modified flag changes.
                if (theme.Annotations == null)
                    theme.Annotations = new IsoAnnotationConfig();

                if (theme.Annotations.AnnotationSchemes == null)
                    theme.Annotations.AnnotationSchemes = new Collection<IsoAnnoScheme>();

                // Unlike the getter, this loop does not stop at the first match, so every
                // IsoCompAnnoScheme with that name gets the same Format and the same Fields
                // collection instance.
                for (int i = 0; i < theme.Annotations.AnnotationSchemes.Count; i++)
                {
                    if (theme.Annotations.AnnotationSchemes[i] is IsoCompAnnoScheme compAnno &&
                        string.Compare(compAnno.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        compAnno.Format = ConnectionText;
                        compAnno.Fields = ConnectionFields;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the east, north and elevation labels to DefaultTheme, not the continuation theme
        /// used above, and derives the negative elevation label from Z.
        /// </summary>
        public void SetXYZAnnotationLabels(string X, string Y, string Z)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return;

                if (theme.Annotations == null)
                    theme.Annotations = new IsoAnnotationConfig();

                theme.Annotations.East = X;
                theme.Annotations.North = Y;

                theme.Annotations.ElevationPos = Z;

                // The builder starts as a copy of Z's text. A null Z gives an empty builder, so
                // that case ends up as " -".
                StringBuilder negativeElevation = new StringBuilder(Z);

                // A trailing plus is swapped for a minus, and anything else gets " -" appended. Z
                // = "EL +" gives "EL -", Z = "EL" gives "EL -", and an empty Z gives " -". The
                // Ordinal comparison keeps the check culture-independent.
                if (!string.IsNullOrEmpty(Z) && Z.EndsWith("+", StringComparison.Ordinal))
                    negativeElevation[negativeElevation.Length - 1] = '-';
                else
                    negativeElevation.Append(" -");

                theme.Annotations.ElevationNeg = negativeElevation.ToString();
            }
            catch { }
        }

        /// <summary>
        /// Returns -1.0 whenever IsoConfigDef, DefaultTheme or its Annotations is missing, or when
        /// reading throws. A stored -1.0 looks the same as these failures.
        /// </summary>
        public double GetAnnotationMTextWidthLimit()
        {
            try
            {
                if (IsoConfigDef == null)
                    return -1.0;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return -1.0;

                if (theme.Annotations == null)
                    return -1.0;

                return theme.Annotations.MTextWidthLimit;
            }
            catch { }
            return -1.0;
        }

        /// <summary>
        /// Stores the width limit on DefaultTheme.Annotations, creating Annotations if needed. No
        /// range check is made, so negative values, including the -1.0 the getter uses for failure,
        /// are stored as given.
        /// </summary>
        public void SetAnnotationMTextWidthLimit(double Value)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return;

                if (theme.Annotations == null)
                    theme.Annotations = new IsoAnnotationConfig();

                theme.Annotations.MTextWidthLimit = Value;
            }
            catch { }
        }

        /// <summary>
        /// Same -1.0 fallback as GetAnnotationMTextWidthLimit, applied to
        /// DefaultTheme.Annotations.ScaleFactor.
        /// </summary>
        public double GetAnnotationScaleFactor()
        {
            try
            {
                if (IsoConfigDef == null)
                    return -1.0;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return -1.0;

                if (theme.Annotations == null)
                    return -1.0;

                return theme.Annotations.ScaleFactor;
            }
            catch { }
            return -1.0;
        }

        /// <summary>
        /// Stores the scale factor as given, with no validation, after raising the modified flag
        /// and creating Annotations if needed.
        /// </summary>
        public void SetAnnotationScaleFactor(double Value)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoTypeSettings != null)
                    IsoTypeSettings.IsoStyleModified = true;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return;

                if (theme.Annotations == null)
                    theme.Annotations = new IsoAnnotationConfig();

                theme.Annotations.ScaleFactor = Value;
            }
            catch { }
        }

        /// <summary>
        /// Reads back the labels written by SetXYZAnnotationLabels from DefaultTheme. ElevationNeg
        /// is not returned, because the setter derives it from Z.
        /// </summary>
        public void GetXYZAnnotationLabels(ref string X, ref string Y, ref string Z)
        {
            //In case we don't find it we send in blank.
            X = string.Empty;
            Y = string.Empty;
            Z = string.Empty;

            try
            {
                if (IsoConfigDef == null)
                    return;

                IsoConfig theme = IsoConfigDef.DefaultTheme;
                if (theme == null)
                    return;

                if (theme.Annotations == null)
                    return;

                // Stored values are copied as they are, so a null label in the config replaces the
                // empty default with null.
                X = theme.Annotations.East;
                Y = theme.Annotations.North;
                Z = theme.Annotations.ElevationPos;
            }
            catch { }
        }
    }
}
