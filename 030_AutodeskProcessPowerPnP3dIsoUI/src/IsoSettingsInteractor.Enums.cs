/*
 * Declares the UI-side enumerations the settings interactor uses and, in the same partial class,
 * properties that read and write parts of the loaded iso configuration definition. The writers
 * follow one pattern: return early when the configuration, theme or filter is missing, flag
 * IsoTypeSettings as modified, then overwrite the value. The small bore size and the
 * existing-status text are both kept in the first field of a field filter. A theme's Filter string
 * names that filter, and GetFilter finds it by exact name.
 */
using System;
using System.Drawing;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Angle through SuppressIndication take the values 0 to 6. The later block restarts at
        /// 100, so NoViewport is 100 and MaxViewport is 106, well clear of the first range.
        /// </summary>
        public enum ShowFallsUI
        {
            Angle = 0,

            Ratio,

            Percentage,

            Gradient,

            ImperialIncline,

            MetricIncline,

            SuppressIndication,

            // the names 074's sloped dimensions page uses (another version of this list, no value of it corresponds):
            // the interactor neither returns nor stores them
            NoViewport = 100,
            MinViewport,
            TopViewport,
            SideViewport,
            ViewportThree,
            ViewportFour,
            MaxViewport,
        }

        /// <summary>
        /// Each alias shares its value with the original member, so Box and SkewBox are both 0.
        /// Enum.ToString on such a value may return either name.
        /// </summary>
        public enum ShowSkewsUI
        {
            SkewBox = 0,

            SkewTriangleWithNormalDimensioning,

            SkewTriangleWithAlternativeDimensioning,

            TriangleWithFallIndicator,

            SkewBox3D,

            TwoSkewTriangles,

            // the names 074's sloped dimensions page uses
            Box = SkewBox,
            TriangleWithNormal = SkewTriangleWithNormalDimensioning,
            TriangleWithAlternate = SkewTriangleWithAlternativeDimensioning,
            TriangleWithFall = TriangleWithFallIndicator,
            Box3D = SkewBox3D,
            TwoTriangles = TwoSkewTriangles,
        }

        public enum ShowCoordinatesUI
        {
            IsoSheetFrom = 0,

            IsoSheetTo,

            ContinuationOnPipeLines,

            ConnectedEquimentNozzles,

            Vents,

            Drains,

            OpenPipeEnds,

            ClosedPipeEnds,

            Error,
        }

        /// <summary>
        /// Fourteen members numbered 0 to 13. Standard is 8, and the S-prefixed shapes follow it
        /// from 9 to 13.
        /// </summary>
        public enum EnclosureTypeUI
        {
            Circle = 0,

            Diamond,

            Hexagon,

            Rectangle,

            Oval,

            SquareBrackets,

            DiamondBrackets,

            RoundBrackets,

            Standard,

            SCircle,

            SDiamond,

            SHexa,

            SRectangle,

            SOval
        }

        /// <summary>
        /// The two model-driven choices are 4 and 5. The 100-based block counts on from ByPiece at
        /// 100 to PipelineWeld at 104.
        /// </summary>
        public enum NumberingTypeUI
        {
            Numeric = 0,

            Alphabetic,

            LineNumNumeric,

            LineNumAlphabetic,

            UseSpoolNumberFromModel,

            UsePropertyFromModel,

            // the names 074's iso paths page uses (another version of this list, no value of it corresponds):
            // the interactor neither returns nor stores them
            ByPiece = 100,
            BySpool,
            BySpoolField,
            ByPieceField,
            PipelineWeld,
        }

        public enum EnclosurePlusLeaderTypeUI
        {
            BubbleWithleader = 0,

            RectangleWithleader,

            TextOnlyWithleader,

            TextOnlyWithNoleader,

            SRectangleWithleader,

            NoAnnotation
        }

        /// <summary>
        /// The numeric choices are 0 to 2, and the 100-based names run from TagNumOnly at 100 to
        /// PropertyPlusDwgNum at 102.
        /// </summary>
        public enum FileNamingUI
        {
            Linenumber_SheetNumber_Numeric = 0,

            LineNumber_SheetNumber_Alphabetical,

            SpoolNumber,

            // the names 074's iso paths page uses (another version of this list, no value of it corresponds):
            // the interactor neither returns nor stores them
            TagNumOnly = 100,
            PropertyPlusTagNum,
            PropertyPlusDwgNum,
        }

        /// <summary>
        /// Six names share only two distinct values: every iso name is 0 and every spool name is 1.
        /// </summary>
        public enum IsoOrSpoolDwgUI
        {
            IsoDwg = 0,

            SpoolDwg,

            // the names 074's iso paths page uses
            IsoDrawing = IsoDwg,
            SpoolDrawing = SpoolDwg,
            // and 074's iso configurator
            Iso = IsoDwg,
            Spool = SpoolDwg
        }

        /// <summary>
        /// Default is 19, after Valves at 18. BOM is the same value, so both names map to one
        /// setting.
        /// </summary>
        public enum DimensionComponentsUI
        {
            FieldWelds = 0,

            BlindFlangesAndCaps,

            InlineBranches,

            InlineInstruments,

            Instruments,

            FLInstruments,

            NonFLInstruments,

            MiscellaneousFittings,

            Olets,

            PipeSupports,

            Reducers,

            Gaskets,

            Valves_ButtWelded,

            Valves_Threaded,

            Valves_SocketWelded,

            Valves_FlangedEnds,

            Valves_CompressionEnds,

            Valves_Mpv,

            Valves,

            Default,
            // the name 074's iso configurator gives the default
            BOM = Default
        }

        /// <summary>
        /// Each member occupies its own bit, so members combine. For example, Overall | Locating is
        /// 5, and no member stands for 0.
        /// </summary>
        [Flags]
        public enum DimensionTypeUI
        {
            Overall = 0x0001,

            String = 0x0002,

            Locating = 0x0004,
        }

        /// <summary>
        /// End and OneEnd both equal OneEndOnly (0), CenterLine equals Center (1) and BothEnds
        /// equals OverallLength (2). Default, On and Off keep 3, 4 and 5 and have no aliases.
        /// </summary>
        public enum DimensionOptionsUI
        {
            OneEndOnly = 0,

            Center,

            OverallLength,

            Default,

            On,

            Off,

            End = OneEndOnly,
            // the names 074's setup pages use
            OneEnd = OneEndOnly,
            CenterLine = Center,
            BothEnds = OverallLength,
        }

        public enum GasketHandlingUI
        {
            IncludeInDimension = 0,

            DimensionGasketsIndividually,

            DoNotDimensionGaskets
        }

        public enum WeldsToNumberUI
        {
            All = 0,

            ShopWelds,

            FieldWelds,

            None
        }

        /// <summary>
        /// BySize is 0, the same value as OnSize. ByLength (100) and ByPipelineLength (101) lie
        /// outside the 0 to 2 range of the split methods.
        /// </summary>
        public enum SpoolSplitMethodUI
        {
            OnSize = 0,

            OnWeight,

            OnPropertyChange,

            // the names 074's iso paths page uses: by size is OnSize; by length and by pipeline length have no value
            // here (the interactor neither returns nor stores them)
            BySize = OnSize,
            ByLength = 100,
            ByPipelineLength,
        }

        public enum LeaderLineTypeUI
        {
            Arrow = 0,

            NoArrow,

            NoLeader
        }

        public string ElbowDisplay
        {
            get
            {
                return GetElbowDisplay();
            }
            set
            {
                SetElbowDisplay(value);
            }
        }

        /// <summary>
        /// Only a value equal to ELBOWBENDDISPLAY_ROUND selects NoBend; any other value selects
        /// WithBend. Nothing is written when the configuration, the default theme or its BendElbow
        /// is missing.
        /// </summary>
        private void SetBendDisplay(string value)
        {
            if (IsoConfigDef == null) { return; }
            // The flag is set before the theme checks. An early return below therefore still
            // leaves the style marked as modified even though nothing changed.
            if (IsoTypeSettings != null) { IsoTypeSettings.IsoStyleModified = true; }
            var themeConfig = IsoConfigDef.DefaultTheme;
            if (themeConfig == null) { return; }

            if (themeConfig.BendElbow == null) { return; }
            if (value == ELBOWBENDDISPLAY_ROUND)
            {
                themeConfig.BendElbow.Bend = Iso.Data.BendElbowRepresentation.NoBend;
                return;
            }
            themeConfig.BendElbow.Bend = Iso.Data.BendElbowRepresentation.WithBend;
            return;
        }

        public string BendDisplay
        {
            get
            {
                return GetBendDisplay();
            }
            set
            {
                SetBendDisplay(value);
            }
        }

        /// <summary>
        /// Returns 2 whenever the theme, its filter name, the filter, the field-filter cast or a
        /// first field is missing. Otherwise the first field is parsed: "4" yields 4, while "0",
        /// "-1" or "abc" fall back to 2.
        /// </summary>
        public double GetSmallBoreSize()
        {
            double dbValue = 2;

            var themeConfig = FetchTheme(Theme_SmallBore, true);
            if (themeConfig == null )
                return dbValue;

            string strComparer = themeConfig.Filter;
            if (string.IsNullOrEmpty(strComparer))
                return dbValue;
            var filter = GetFilter(strComparer);
            if (filter == null)
                return dbValue;
            var fieldFilter = filter as Iso.Config.IsoFieldFilter;
            if (fieldFilter == null)
                return dbValue;
            var fields = fieldFilter.Fields;
            if (fields.Count < 1)
                return dbValue;
            // TryParse sets dbValue to 0 when parsing fails, which is why the fallback below
            // returns the literal 2 and not dbValue.
            if (double.TryParse(fields[0], out dbValue) && dbValue > 0)
                return dbValue;
            return 2;
        }
        /// <summary>
        /// Stores the string without any numeric check. The filter's whole field list is replaced
        /// by one entry, so any further fields are dropped. Unlike SetBendDisplay, the modified
        /// flag is raised only after the full lookup chain succeeds.
        /// </summary>
        public void SetSmallBoreSize(string value)
        {

            if (string.IsNullOrEmpty(value))
                return;
            var themeConfig = FetchTheme(Theme_SmallBore, true);
            if (themeConfig == null)
                return;

            string strComparer = themeConfig.Filter;
            if (string.IsNullOrEmpty(strComparer))
                return;
            var filter = GetFilter(strComparer);
            if (filter == null)
                return;
            var fieldFilter = filter as Iso.Config.IsoFieldFilter;
            if (fieldFilter == null)
                return;

            if (IsoTypeSettings != null) { IsoTypeSettings.IsoStyleModified = true; }

            var fields = new System.Collections.ObjectModel.Collection<string>();
            fields.Add(value);
            fieldFilter.Fields = fields;
        }

        /// <summary>
        /// Gets the isoconfig definition's filter from the given name.
        /// </summary>
        public Iso.Config.IsoFilter GetFilter(string filterName)
        {
            if (IsoConfigDef == null)
                return null;

            // Matching is exact and case-sensitive, and the first filter with the name wins. No
            // match, or no configuration, returns null.
            foreach (var filter in IsoConfigDef.Filters)
            {
                if (filter.Name == filterName)
                {
                    return filter;
                }
            }
            return null;
        }

        /// <summary>
        /// Any status other than EXISTINGSTATUSDEFAULT counts as enabled. The getter falls back to
        /// the default at every missing step, so a broken lookup chain reads as false.
        /// </summary>
        private bool GetIsExistingForAnotherStatus()
        {
            var strComparer = GetExistingForAnotherStatus();
            if (EXISTINGSTATUSDEFAULT == strComparer)
                return false;
            return true;
        }
        /// <summary>
        /// Passing true leaves the stored status unchanged. Only false writes anything, and it
        /// resets the status to the default.
        /// </summary>
        private void SetIsExistingForAnotherStatus(bool value)
        {
            // only the existing status 'DOTTED-DIMENSIONED' is processed as not enabled
            if (false == value)
                SetExistingForAnotherStatus(EXISTINGSTATUSDEFAULT);
        }
        /// <summary>
        /// Uses the same lookup chain as GetSmallBoreSize, but every missing step, including an
        /// empty first field, falls back to EXISTINGSTATUSDEFAULT.
        /// </summary>
        private string GetExistingForAnotherStatus()
        {
            var themeConfig = FetchTheme(Theme_Existing, true);

            if (themeConfig == null)
                return EXISTINGSTATUSDEFAULT;

            string strComparer = themeConfig.Filter;
            if (string.IsNullOrEmpty(strComparer))
                return EXISTINGSTATUSDEFAULT;
            var filter = GetFilter(strComparer);
            if (filter == null)
                return EXISTINGSTATUSDEFAULT;
            var fieldFilter = filter as Iso.Config.IsoFieldFilter;
            if (fieldFilter == null)
                return EXISTINGSTATUSDEFAULT;

            var fields = fieldFilter.Fields;
            if (fields.Count < 1)
                return EXISTINGSTATUSDEFAULT;
            var czResult = fields[0];
            if (string.IsNullOrEmpty(czResult))
                return EXISTINGSTATUSDEFAULT;
            return czResult;
        }
        /// <summary>
        /// Mirrors SetSmallBoreSize: null or empty input is ignored, and the field list is replaced
        /// by a single entry holding the status.
        /// </summary>
        private void SetExistingForAnotherStatus(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            var themeConfig = FetchTheme(Theme_Existing, true);

            if (themeConfig == null)
                return;

            string strComparer = themeConfig.Filter;
            if (string.IsNullOrEmpty(strComparer))
                return;

            var filter = GetFilter(strComparer);
            if (filter == null)
                return;
            var fieldFilter = filter as Iso.Config.IsoFieldFilter;
            if (fieldFilter == null)
                return;

            if (IsoTypeSettings != null) { IsoTypeSettings.IsoStyleModified = true; }

            var fields = new System.Collections.ObjectModel.Collection<string>();
            fields.Add(value);
            fieldFilter.Fields = fields;
        }
        public bool IsExistingForAnotherStatus
        {
            get
            {
                return GetIsExistingForAnotherStatus();
            }
            set
            {
                SetIsExistingForAnotherStatus(value);
            }
        }
        public string ExistingForAnotherStatus
        {
            get
            {
                return GetExistingForAnotherStatus();
            }
            set
            {
                SetExistingForAnotherStatus(value);
            }
        }
        /// <summary>
        /// Builds a new context around the current definition on each call, so callers never share
        /// one instance. Returns null when no configuration is loaded.
        /// </summary>
        public IsoThemesContext GetIsoThemesContext()
        {
            if (IsoConfigDef == null)
                return null;
            return new IsoThemesContext(IsoConfigDef);
        }
    }
}
