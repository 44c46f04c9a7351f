/*
 * Reads and writes the isometric style configuration held in IsoConfigDef. It covers compass and
 * elevation labels on the default theme, the global skew angle suffixes, per-theme on/off flags
 * and scales, which dimension types are on, and the anchor points of each dimension type. Named
 * lookups run through FetchTheme and then GetDimensionTypeFromName. Anchor points are translated
 * between their config form (a filter string plus an end point list) and the UI form (a
 * DimensionComponentsUI key with a DimensionOptionsUI end point choice). Most setters raise
 * IsoTypeSettings.IsoStyleModified and change the config objects in place. Most members swallow
 * exceptions, so a failure shows up only as null, empty or partial results or as an unchanged
 * config.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Always reads from IsoConfigDef.DefaultTheme, never from a named theme; the caller's
        /// variables are reset first so they end up empty when the config, theme or annotation
        /// block is missing.
        /// </summary>
        public void GetXYZAnnotationLabels(ref string East, ref string West, ref string North, ref string South, ref string ElevationPos, ref string ElevationNeg)
        {
            East = string.Empty;
            West = string.Empty;
            North = string.Empty;
            South = string.Empty;
            ElevationPos = string.Empty;
            ElevationNeg = string.Empty;

            // Exceptions are swallowed, so any label assigned before a throw keeps its new value
            // while the rest stay empty.
            try
            {
                if (IsoConfigDef == null)
                    return;

                IsoConfig curTheme = IsoConfigDef.DefaultTheme;
                if (curTheme == null)
                    return;

                if (curTheme.Annotations == null)
                    return;

                // Values are passed through as stored, so a label that is null in the config
                // reaches the caller as null rather than as an empty string.
                East = curTheme.Annotations.East;
                West = curTheme.Annotations.West;
                North = curTheme.Annotations.North;
                South = curTheme.Annotations.South;
                ElevationPos = curTheme.Annotations.ElevationPos;
                ElevationNeg = curTheme.Annotations.ElevationNeg;
            }
            catch { }
        }

        /// <summary>
        /// Writes to the default theme only; the modified flag is raised as soon as IsoConfigDef
        /// exists, before the theme is checked.
        /// </summary>
        public void SetXYZAnnotationLabels(string East, string West, string North, string South, string ElevationPos, string ElevationNeg)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if(IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                IsoConfig curTheme = IsoConfigDef.DefaultTheme;
                if (curTheme == null)
                    return;

                // Unlike the getter, which returns empty strings here, a missing annotation block
                // is created so the labels have somewhere to be stored.
                if (curTheme.Annotations == null)
                    curTheme.Annotations = new IsoAnnotationConfig();

                curTheme.Annotations.East = East;
                curTheme.Annotations.West = West;
                curTheme.Annotations.North = North;
                curTheme.Annotations.South = South;
                curTheme.Annotations.ElevationPos = ElevationPos;
                curTheme.Annotations.ElevationNeg = ElevationNeg;
            }
            catch { }
        }

        /// <summary>
        /// The suffixes live on IsoConfigDef.Skew, which is shared by all themes, so no theme name
        /// is taken; with no Skew block nothing is stored, though the flag was already raised.
        /// </summary>
        public void SetHVAngleSuffix(string H, string V)
        {
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                if (IsoConfigDef.Skew == null)
                    return;

                IsoConfigDef.Skew.HAngleSuffix = H;
                IsoConfigDef.Skew.VAngleSuffix = V;
            }
            catch { }
        }

        /// <summary>
        /// Mirror of SetHVAngleSuffix: both outputs start empty and only change when the Skew block
        /// exists.
        /// </summary>
        public void GetHVAngleSuffix(ref string H, ref string V)
        {
            H = string.Empty;
            V = string.Empty;
            try
            {
                if (IsoConfigDef == null)
                    return;

                if (IsoConfigDef.Skew == null)
                    return;

                H = IsoConfigDef.Skew.HAngleSuffix;
                V = IsoConfigDef.Skew.VAngleSuffix;
            }
            catch { }
        }


        /// <summary>
        /// Null when there is no config, otherwise the names of the non-null themes in config
        /// order; names are added without checking for null or duplicates, and an exception returns
        /// the names collected up to that point.
        /// </summary>
        public List<string> DimensionThemes
        {
            get
            {
                List<string> themes = null;
                try
                {
                    if (IsoConfigDef == null)
                        return themes;

                    themes = new List<string>();
                    for (int i = 0; i < IsoConfigDef.Themes.Count; i++)
                    {
                        IsoConfig theme = IsoConfigDef.Themes[i];
                        if (theme != null)
                            themes.Add(theme.Name);
                    }
                }
                catch
                {
                    /* Catch and do nothing. */
                }
                return themes;
            }
        }

        /// <summary>
        /// Appends a filter when both name and text are non-empty. There is no duplicate check, so
        /// the same name added twice gives two entries, and the style-modified flag is not raised.
        /// </summary>
        public void AddNewFilter(string name, string filter)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filter))
                return;

            if (IsoConfigDef == null)
                return;

            var filters = IsoConfigDef.Filters;
            if (filters == null)
                filters = new System.Collections.ObjectModel.Collection<Iso.Config.IsoFilter>();

            var newItem = new Iso.Config.IsoFilter();
            newItem.Name = name;
            newItem.Filter = filter;

            filters.Add(newItem);
        }

        /// <summary>
        /// Builds one info per anchor with a non-empty filter. It returns null when the theme, the
        /// dimension type or the anchor list is missing or empty, and the partly filled set if an
        /// exception occurs.
        /// </summary>
        public HashSet<DimensionAnchorInfo> GetDimensionAnchorInfos2(string strCurTheme, string strDimensionType)
        {
            if (IsoConfigDef == null)
                return null;
            
            HashSet<DimensionAnchorInfo> anchorInfos = new HashSet<DimensionAnchorInfo>();
            try
            {
                Iso.Config.IsoConfig theme = FetchTheme(strCurTheme, false);
                if(theme == null)
                    return null;

                var dimTypeObj = GetDimensionTypeFromName(theme, strDimensionType);
                if(dimTypeObj == null)
                    return null;

                var anchorList = dimTypeObj.AnchorPoints;
                if (anchorList == null || anchorList.Count <= 0)
                    return null;

                foreach(var anchor in anchorList)
                {
                    string filter = anchor.Filter;
                    if (!string.IsNullOrEmpty(filter))                    
                    {
                        // Default covers three cases: no end points, a pair that is not Start plus
                        // End, and any list of more than two, where only the first two entries are
                        // checked.
                        var endPtType = DimensionOptionsUI.Default;
                        var endPts = anchor.EndPoints;
                        if(endPts != null && endPts.Count > 0)
                        {
                            // Two end points count as OverallLength only if they are Start and End
                            // in either order: [End, Start] gives OverallLength, while [Start,
                            // Center] stays Default.
                            if(endPts.Count > 1)
                            {
                                if( (endPts[0].EndPointType == EndPointType.Start &&
                                    endPts[1].EndPointType == EndPointType.End) ||
                                    (endPts[1].EndPointType == EndPointType.Start &&
                                    endPts[0].EndPointType == EndPointType.End) )
                                {
                                    endPtType = DimensionOptionsUI.OverallLength;
                                }
                            }
                            else
                            {
                                /* Only one end point found. */
                                endPtType = ConvertEndPointTypeToDimensionOptionsUI(endPts[0].EndPointType);
                            }
                        }

                        DimensionAnchorInfo newInfo = new DimensionAnchorInfo();
                        newInfo.Enabled = anchor.Enabled;
                        newInfo.EndPointType = endPtType;
                        newInfo.Name = anchor.Name;
                        newInfo.Filter = anchor.Filter;

                        anchorInfos.Add(newInfo);
                    }
                }                
            }
            catch { }

            return anchorInfos;
        }

        /// <summary>
        /// Same derivation as GetDimensionAnchorInfos2, but keyed by the component category that
        /// ConvertFilterStringToDimensionComponentUI (passed false) derives from each filter.
        /// </summary>
        public Dictionary<DimensionComponentsUI, DimensionAnchorInfo> GetDimensionAnchorInfos(string strCurTheme, string strDimensionType)
        {
            if (IsoConfigDef == null)
                return null;

            Dictionary<DimensionComponentsUI, DimensionAnchorInfo> anchorInfos = new Dictionary<DimensionComponentsUI, DimensionAnchorInfo>();
            try
            {
                Iso.Config.IsoConfig theme = FetchTheme(strCurTheme, false);
                if (theme == null)
                    return null;

                var dimTypeObj = GetDimensionTypeFromName(theme, strDimensionType);
                if (dimTypeObj == null)
                    return null;

                var anchorList = dimTypeObj.AnchorPoints;
                if (anchorList == null || anchorList.Count <= 0)
                    return null;

                foreach (var anchor in anchorList)
                {
                    string filter = anchor.Filter;
                    if (!string.IsNullOrEmpty(filter))                    
                    {
                        var ctype = ConvertFilterStringToDimensionComponentUI(filter, false);
                        var endPtType = DimensionOptionsUI.Default;
                        // Valves never get an end point option; they are reported with Default
                        // whatever their stored end points are, which matches the setter, because
                        // it only toggles Enabled for valves.
                        if(ctype != DimensionComponentsUI.Valves)
                        {
                            var endPts = anchor.EndPoints;
                            if (endPts != null && endPts.Count > 0)
                            {
                                if (endPts.Count > 1)
                                {
                                    if ((endPts[0].EndPointType == EndPointType.Start &&
                                        endPts[1].EndPointType == EndPointType.End) ||
                                        (endPts[1].EndPointType == EndPointType.Start &&
                                        endPts[0].EndPointType == EndPointType.End))
                                    {
                                        endPtType = DimensionOptionsUI.OverallLength;
                                    }
                                }
                                else
                                {
                                    /* Only one end point found. */
                                    endPtType = ConvertEndPointTypeToDimensionOptionsUI(endPts[0].EndPointType);
                                }
                            }
                        }   

                        DimensionAnchorInfo newInfo = new DimensionAnchorInfo();
                        newInfo.Enabled = anchor.Enabled;
                        newInfo.EndPointType = endPtType;
                        newInfo.Name = anchor.Name;
                        newInfo.Filter = anchor.Filter;
                        
                        // The first anchor for a category wins. If two anchors map to the same
                        // key, for example two valve filters, only the first one's Enabled and
                        // Filter are reported.
                        if(!anchorInfos.ContainsKey(ctype))
                            anchorInfos.Add(ctype, newInfo);   
                    }
                }
            }
            catch { }

            return anchorInfos;
        }

        /// <summary>
        /// Pushes UI choices back into the anchor list of one dimension type. It does nothing for a
        /// null or empty dictionary, and the modified flag is raised before the theme is looked up,
        /// so it can be set even when nothing changes.
        /// </summary>
        public void SetDimensionAnchorInfos(string strCurTheme, string strDimensionType, Dictionary<DimensionComponentsUI, DimensionAnchorInfo> infos)
        {
            if (IsoConfigDef == null || infos == null || infos.Count <= 0)
                return;

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                Iso.Config.IsoConfig theme = FetchTheme(strCurTheme, false);
                if (theme == null)
                    return;

                var dimTypeObj = GetDimensionTypeFromName(theme, strDimensionType);
                if (dimTypeObj == null)
                    return;

                var anchorList = dimTypeObj.AnchorPoints;
                if (anchorList == null)
                    anchorList = new List<DimensionAnchorPoint>();
                
                foreach (var item in infos)
                {
                    var indivInfo = item.Value;
                    // A null value for a key leaves that category's anchors untouched.
                    if (indivInfo == null)
                        continue;

                    var anchorType = item.Key;
                    var isEnabled = indivInfo.Enabled;
                    var endPtType = indivInfo.EndPointType;

                    // The single UI entry for inline instruments fans out to two config
                    // categories, FLInstruments and NonFLInstruments, which both get the same
                    // enabled state and end point choice.
                    if(anchorType == DimensionComponentsUI.InlineInstruments)
                    {
                        SetDimensionAnchorInfo(DimensionComponentsUI.FLInstruments, anchorList, indivInfo);
                        SetDimensionAnchorInfo(DimensionComponentsUI.NonFLInstruments, anchorList, indivInfo);
                    }
                    else if(anchorType == DimensionComponentsUI.Valves)
                    {
                        // Valves only switch Enabled on every anchor whose filter maps to Valves;
                        // no end points are written and no anchor is added.
                        SetEnableStatusForValves(anchorList, indivInfo);
                    }
                    else if(anchorType == DimensionComponentsUI.Valves_Mpv)
                    {
                        /* Update the exclusion list for MPV according to the enabled status for MPV. */
                        var foundMpvEx = dimTypeObj.Exclusions.FirstOrDefault((o) => { return o.Name == ExcludeMPV(); });
                        // Any existing exclusion named ExcludeMPV() is removed first, so enabling
                        // MPV or choosing a theme other than the continuation one leaves no MPV
                        // exclusion behind.
                        if (foundMpvEx != null)
                            dimTypeObj.Exclusions.Remove(foundMpvEx);

                        if(!indivInfo.Enabled)
                        {
                            // An MPV exclusion is added back only when MPV is disabled and the
                            // theme name equals Theme_Continuation, compared case-insensitively;
                            // disabling MPV on any other theme only removes it.
                            if (string.Compare(strCurTheme, Theme_Continuation, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                foundMpvEx = new DimensionComponent
                                {
                                    Enabled = true,
                                    Filter = Filter_ContinuationMultiPortValve,
                                    Name = ExcludeMPV()
                                };
                                dimTypeObj.Exclusions.Add(foundMpvEx);
                            }
                        }
                        
                        // The MPV anchor is still updated, so its Enabled flag follows the same
                        // choice that drove the exclusion.
                        SetDimensionAnchorInfo(DimensionComponentsUI.Valves_Mpv, anchorList, indivInfo);
                    }
                    else
                    {
                        SetDimensionAnchorInfo(anchorType, anchorList, indivInfo);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears Enabled on every anchor of the dimension type but keeps filters and end points,
        /// so a later SetDimensionAnchorInfos call can switch selected categories back on with
        /// their old end points.
        /// </summary>
        public void DisableAllExistingAnchorPoints(string strTheme, string strDimensionType)
        {
            if (IsoConfigDef == null)
                return;

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                Iso.Config.IsoConfig theme = FetchTheme(strTheme, false);
                if (theme == null)
                    return;

                var dimTypeObj = GetDimensionTypeFromName(theme, strDimensionType);
                if (dimTypeObj == null)
                    return;

                var anchorList = dimTypeObj.AnchorPoints;
                if (anchorList == null)
                    return;

                foreach (var anchor in anchorList)
                    anchor.Enabled = false;

            }
            catch { }
        }

        /// <summary>
        /// Returns the Exclusions list of the matching dimension type, or null when the config,
        /// theme or type is missing or an exception occurs.
        /// </summary>
        public List<DimensionComponent> GetExclusions(string strTheme, string strDimensionType)
        {
            if (IsoConfigDef == null)
                return null;
            
            try
            {
                Iso.Config.IsoConfig theme = FetchTheme(strTheme, false);
                if (theme == null)
                    return null;

                var dimTypeObj = GetDimensionTypeFromName(theme, strDimensionType);
                if (dimTypeObj == null)
                    return null;

                return dimTypeObj.Exclusions;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Matches anchors with ConvertFilterStringToDimensionComponentUI passing false, the same
        /// as GetDimensionAnchorInfos, and sets Enabled on every match; if nothing matches, no
        /// anchor is created.
        /// </summary>
        private void SetEnableStatusForValves(List<DimensionAnchorPoint> anchorPts, DimensionAnchorInfo anchorInfo)
        {
            if (anchorInfo == null)
                return;

            if (anchorPts == null)
                anchorPts = new List<DimensionAnchorPoint>();

            var enable = anchorInfo.Enabled;
            foreach (var anchor in anchorPts)
            {
                var filter = anchor.Filter;
                if (ConvertFilterStringToDimensionComponentUI(filter, false) == DimensionComponentsUI.Valves)
                {
                    anchor.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Updates every anchor whose filter converts (passing true) to the requested category,
        /// with no break after the first match, and adds a new anchor only when none matched.
        /// </summary>
        private void SetDimensionAnchorInfo(DimensionComponentsUI anchorType, List<DimensionAnchorPoint> anchorPts, DimensionAnchorInfo anchorInfo)
        {           
            if (anchorInfo == null)
                return;

            if (anchorPts == null)
                anchorPts = new List<DimensionAnchorPoint>();

            var enable = anchorInfo.Enabled;
            var selEndPt = anchorInfo.EndPointType;
            var foundAnchor = false;
            foreach (var anchor in anchorPts)
            {
                var filter = anchor.Filter;
                var foundAnchorType = ConvertFilterStringToDimensionComponentUI(filter, true);
                if (anchorType == foundAnchorType)
                {
                    foundAnchor = true;

                    // Disabling clears only Enabled and keeps the stored end points, so
                    // re-enabling with Default later brings the old end points back.
                    if (!enable)
                    {
                        anchor.Enabled = false;                        
                    }
                    else
                    {
                        anchor.Enabled = true;
                        // Default means keep the existing end points; any other choice replaces
                        // them.
                        if (selEndPt != DimensionOptionsUI.Default)
                        {
                            // The existing list is cleared in place. For an option that
                            // CreateEndPoints does not handle, it stays empty and
                            // EndPointsSpecified is left as it was.
                            var newEndPts = anchor.EndPoints;
                            if(newEndPts == null)
                                newEndPts = anchor.EndPoints = new List<EndPoint>();
                            else
                                newEndPts.Clear();

                            var endPts = CreateEndPoints(selEndPt);
                            if(endPts != null && endPts.Count > 0)
                            {
                                foreach(var endPt in endPts)
                                    newEndPts.Add(endPt);

                                // Setting the Specified companion marks the end points as present,
                                // following the usual serializer pattern for optional values.
                                anchor.EndPointsSpecified = true;
                            }
                        }
                    }
                }
            }

            /* Did not find a given anchorPt in our anchorPts Collection? create and add a new one. */
            if (!foundAnchor)
            {                
                // A new anchor uses the category's filter string as both its Filter and its Name.
                var filter = ConvertDimensionComponentsToFilterString(anchorType);
                var newItem = new DimensionAnchorPoint();
                newItem.Filter = filter;
                newItem.Name = filter;
                newItem.Enabled = enable;
                // A disabled new anchor gets no end point list. An enabled one with Default gets
                // an empty list with EndPointsSpecified left unset.
                if (enable)
                {
                    newItem.EndPoints = new List<EndPoint>();
                    var endPts = CreateEndPoints(selEndPt);
                    if (endPts != null && endPts.Count > 0)
                    {
                        foreach (var endPt in endPts)
                            newItem.EndPoints.Add(endPt);

                        newItem.EndPointsSpecified = true;
                    }
                }
                anchorPts.Add(newItem);
            }
        }

        /// <summary>
        /// Maps Center to [Center], End to [End] and OverallLength to [Start, End]; any other
        /// value, including Default, gives an empty list, never null. [Start, End] reads back as
        /// OverallLength in the getters.
        /// </summary>
        private List<EndPoint> CreateEndPoints(DimensionOptionsUI endPtType)
        {
            List<EndPoint> endPts = new List<EndPoint>();

            if(endPtType == DimensionOptionsUI.Center)
            {
                EndPoint endPt = new EndPoint(EndPointType.Center);
                endPts.Add(endPt);
            }
            else if(endPtType == DimensionOptionsUI.End)
            {
                EndPoint endPt = new EndPoint(EndPointType.End);
                endPts.Add(endPt);
            }
            else if(endPtType == DimensionOptionsUI.OverallLength)
            {
                EndPoint startPt = new EndPoint(EndPointType.Start);
                endPts.Add(startPt);

                EndPoint endPt = new EndPoint(EndPointType.End);
                endPts.Add(endPt);
            }

            return endPts;
        }

        /// <summary>
        /// Returns the first dimension type whose name matches ignoring case, or null when the
        /// theme, the name or IsoConfigDef is missing or the theme has no dimension types.
        /// </summary>
        public IsoDimensionType GetDimensionTypeFromName(IsoConfig curTheme, string strTypeName)
        {
            if (curTheme == null || string.IsNullOrEmpty(strTypeName) || IsoConfigDef == null)
                return null;

            var dims = curTheme.Dimensions.DimensionTypes;
            if (dims == null || dims.Count <= 0)
                return null;

            IsoDimensionType foundType = null;
            foreach (var dim in dims)
            {
                if (string.Compare(dim.Name, strTypeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foundType = dim;
                    break;
                }
            }

            return foundType;
        }

        /// <summary>
        /// Takes a snapshot of one theme's top-level switches and symbol scale. Any setting whose
        /// sub-config is absent, or elbow-tee makeup when the theme does not implement
        /// IIsoFittingToFittingConfig, keeps its GlobalThemeSettings default.
        /// </summary>
        public GlobalThemeSettings GetGlobalThemeSettings(string strCurrentTheme)
        {
            if (string.IsNullOrEmpty(strCurrentTheme) || IsoConfigDef == null)
                return null;

            var currentTheme = FetchTheme(strCurrentTheme, false);
            if (currentTheme == null)
                return null;

            GlobalThemeSettings settings = new GlobalThemeSettings();
            settings.IsThemeOn = currentTheme.Enabled;

            var fittingTheme = currentTheme as IIsoFittingToFittingConfig;
            if(fittingTheme != null)
            {
                settings.IsElbowTeeMakeupOn = fittingTheme.ElbowTeeMakeupDimensionEnabled;
            }

            var annConfig = currentTheme.Annotations;
            if(annConfig != null)
            {
                settings.IsAnnotationOn = annConfig.Enabled;
            }

            var dimConfig = currentTheme.Dimensions;
            if(dimConfig != null)
            {
                settings.IsDimensionOn = dimConfig.Enabled;
            }

            var symConfig = currentTheme.Symbols;
            if(symConfig != null)
            {
                settings.SymbolScale = symConfig.Scale;
            }

            settings.IsReportingOn = currentTheme.Reporting;

            return settings;
        }

        /// <summary>
        /// Looks up the theme literally named "Default" through FetchTheme rather than using
        /// IsoConfigDef.DefaultTheme, and returns 0 when that theme or its symbol block is missing,
        /// so 0 also means not available.
        /// </summary>
        public double GetDefaultThemeSymbolScale()
        {
            var defaultTheme = FetchTheme("Default", false);
            if (defaultTheme == null)
                return 0;

            double symbolScale = 0;
            var symConfig = defaultTheme.Symbols;
            if (symConfig != null)
            {
                symbolScale = symConfig.Scale;
            }

            return symbolScale;
        }

        /// <summary>
        /// Unlike the label and suffix setters, this one and the other theme setters below raise
        /// the modified flag only after the theme is found; EnabledSpecified marks the value as
        /// explicitly present.
        /// </summary>
        public void SetThemeEnabled(string strTheme, bool bEnabled)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;
            
            if(IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            config.Enabled = bEnabled;
            config.EnabledSpecified = true;
        }

        /// <summary>
        /// Only themes that implement IIsoFittingToFittingConfig hold this switch; for any other
        /// theme the call does nothing and the flag stays as it was.
        /// </summary>
        public void SetElbowTeeMakeupEnabled(string strTheme, bool bEnabled)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            var fittingTheme = config as IIsoFittingToFittingConfig;
            if (config == null || fittingTheme == null)
                return;

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            fittingTheme.ElbowTeeMakeupDimensionEnabled = bEnabled;            
        }

        public void SetThemeDimensionsEnabled(string strTheme, bool bEnabled)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;
            
            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            // A missing dimension block is created so the switch can be stored.
            var dimConfig = config.Dimensions;
            if (dimConfig == null)
                config.Dimensions = dimConfig = new IsoDimensionConfig();

            dimConfig.Enabled = bEnabled;
        }

        public void SetThemeAnnotationsEnabled(string strTheme, bool bEnabled)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;
            
            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            // A missing annotation block is created here, unlike SetThemeAnnotationScale, which
            // gives up without one.
            var annConfig = config.Annotations;
            if (annConfig == null)
                config.Annotations = annConfig = new IsoAnnotationConfig();

            annConfig.Enabled = bEnabled;
        }

        public void SetThemeBOMReportingEnabled(string strTheme, bool bEnabled)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;
            
            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            // ReportingSpecified is set alongside the value so an explicit false is kept rather
            // than treated as absent.
            config.Reporting = bEnabled;
            config.ReportingSpecified = true;
        }

        public void SetThemeSymbolScale(string strTheme, double symbolScale)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;            

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            // A missing symbol block is created, and ScaleSpecified marks the scale as explicitly
            // set, including a value of 0.
            var symConfig = config.Symbols;
            if (symConfig == null)
                config.Symbols = symConfig = new IsoSymbolConfig();

            symConfig.Scale = symbolScale;
            symConfig.ScaleSpecified = true;
        }

        public void SetThemeAnnotationScale(string strTheme, double dAnnotationScale)
        {
            if (IsoConfigDef == null || string.IsNullOrEmpty(strTheme))
                return;

            var config = FetchTheme(strTheme, false);
            if (config == null)
                return;
            
            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }
            
            // Without an annotation block the scale is not stored, although the modified flag has
            // already been raised.
            var annConfig = config.Annotations;
            if (annConfig == null)
                return;

            annConfig.ScaleFactor = dAnnotationScale;
            annConfig.ScaleFactorSpecified = true;
        }

        /// <summary>
        /// Null when the config or the theme is missing. Returns an empty list when dimensions are
        /// off for the whole theme, even if individual types are enabled, and otherwise the UI
        /// value of each enabled type in config order.
        /// </summary>
        public List<DimensionTypeUI> GetDimensionTypes(string CurrentDimensionTheme)
        {
            if (IsoConfigDef == null)
                return null;

            List<DimensionTypeUI> typesOn = new List<DimensionTypeUI>();
            try
            {                
                Iso.Config.IsoConfig curTheme = FetchTheme(CurrentDimensionTheme, false);
                if (curTheme == null)
                    return null;

                if (curTheme.Dimensions.Enabled == false)
                {
                    return typesOn;
                }

                foreach (var dimType in curTheme.Dimensions.DimensionTypes)
                {
                    // An exception while walking the types returns the types collected so far.
                    if (dimType.Enabled)
                    {
                        typesOn.Add(ConvertDimensionNameToDimensionTypeUI(dimType.Name));
                    }
                }                                
            }
            catch { }
            
            return typesOn;
        }

        /// <summary>
        /// Replaces the theme's set of enabled dimension types with exactly those in OnList. The
        /// lookup passes true to FetchTheme, whereas the readers pass false.
        /// </summary>
        public void SetDimensionTypes(List<DimensionTypeUI> OnList, string CurrentDimensionTheme)
        {
            try
            {
                if (IsoConfigDef == null || OnList == null)
                    return;

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                Iso.Config.IsoConfig curTheme = FetchTheme(CurrentDimensionTheme, true);
                if (curTheme == null)
                    return;

                // All types are switched off first, so any type not in OnList ends up disabled.
                EnableDimensionTypes(curTheme, false);

                foreach (DimensionTypeUI dimUI in OnList)
                {
                    string strType = ConvertDimensionTypeUIToDimensionName(dimUI);
                    EnableDimensionType(curTheme, strType, true);
                }

               // The theme-level switch follows the list: an empty OnList disables every type and
               // the dimension block itself, and GetDimensionTypes then reports an empty list.
               curTheme.Dimensions.Enabled = OnList.Count > 0;
            }
            catch { }
        }

        /// <summary>
        /// Fills one dictionary in two passes. The first pass reads the current theme with true;
        /// the second uses false and reads either the current theme again or, when
        /// bThemeIndependent is set, the default theme's name, which replaces CurrentDimensionTheme
        /// for that pass.
        /// </summary>
        public Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> GetDimensionTypeOptions(string CurrentDimensionTheme, DimensionComponentsUI ComponentType, bool bThemeIndependent)
        {
            if (IsoConfigDef == null)
                return null;

            var typeOptions = new Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>>();

            GetDimentsionTypeOptionsOnTheme(ref typeOptions, CurrentDimensionTheme, ComponentType, true);

            if (bThemeIndependent)
                CurrentDimensionTheme = IsoConfigDef.DefaultTheme.Name;

            GetDimentsionTypeOptionsOnTheme(ref typeOptions, CurrentDimensionTheme, ComponentType, false);

            return typeOptions;
        }        
    }
}
