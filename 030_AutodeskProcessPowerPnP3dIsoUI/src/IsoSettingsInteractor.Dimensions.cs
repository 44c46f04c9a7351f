/*
 * Reads and writes the dimension section of isometric themes for the settings dialogs. Each getter
 * fetches a theme with FetchTheme(name, false) and returns a default (false, 0 or an empty string)
 * when there is no config definition, no theme, no Dimensions block, or an exception. Each setter
 * fetches with FetchTheme(name, true), creates a missing Dimensions block and writes one value,
 * usually after raising IsoTypeSettings.IsoStyleModified. Per-dimension-type choices travel as a
 * dictionary from DimensionTypeUI to a pair of enabled flag and DimensionOptionsUI:
 * GetDimentsionTypeOptionsOnTheme fills it from a theme's anchor points, and
 * SetDimensionTypeOptions writes it back through the enable and anchor-point methods, which match
 * anchor points by Filter, ignoring case, and create them on demand.
 */
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// User interactor methods for isometric options between the Dialog boxes and the PnP3dIsoConfig Dlls.
    /// </summary>
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Fills RetDict with one entry per dimension type found in the theme, keyed by
        /// DimensionTypeUI, holding an enabled flag and the option shown in the dialog for the
        /// given component. Entries already in RetDict are kept and only overwritten when the theme
        /// has a matching anchor point, so the caller can pre-seed values. With
        /// bRetrieveOnlyTheEnabledStatus set, each matched entry reports On or Off from the anchor
        /// point's Enabled flag instead of decoding its endpoints. An exception stops the loop and
        /// leaves the dictionary as filled so far.
        /// </summary>
        public void GetDimentsionTypeOptionsOnTheme(ref Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> RetDict,
            string CurrentDimensionTheme, DimensionComponentsUI ComponentType, bool bRetrieveOnlyTheEnabledStatus)
        {
            // Without a loaded config definition there is nothing to read, and RetDict is left
            // untouched.
            if (IsoConfigDef == null)
                return;

            try
            {
                // Reads pass false to FetchTheme, while every writer in this class passes true.
                IsoConfig TestTheme = FetchTheme(CurrentDimensionTheme, false);

                if (TestTheme == null || TestTheme.Dimensions == null || TestTheme.Dimensions.DimensionTypes == null)
                    return ;

                // Inline instruments are read from the FLInstruments anchor point;
                // SetDimensionTypeOptions writes inline choices to both the FLInstruments and
                // NonFLInstruments anchors, so reading either one gives the same result.
                if (ComponentType == DimensionComponentsUI.InlineInstruments)
                    ComponentType = DimensionComponentsUI.FLInstruments;

                foreach (IsoDimensionType oIsoDimension in TestTheme.Dimensions.DimensionTypes)
                {
                    DimensionTypeUI dimTypeUI = ConvertDimensionNameToDimensionTypeUI(oIsoDimension.Name);

                    // A dimension type seen for the first time starts as (true, Off); if no anchor
                    // point matches the component, that starting pair is what the dialog gets.
                    if (!RetDict.ContainsKey(dimTypeUI))
                        RetDict.Add(dimTypeUI, new KeyValuePair<bool, DimensionOptionsUI>(true, DimensionOptionsUI.Off));

                    // The component is turned into its filter string and compared with each anchor
                    // point's Filter, ignoring case; the first match wins.
                    DimensionAnchorPoint dimAnchorPt = oIsoDimension.AnchorPoints.FirstOrDefault(o => (string.Compare(ConvertDimensionComponentsToFilterString(ComponentType), o.Filter, StringComparison.OrdinalIgnoreCase) == 0));

                    if (dimAnchorPt != null)
                    {
                        // For MPV valves, a dimension type that carries the MPV exclusion, or
                        // whose anchor point is disabled, is shown as (false, Off) and the
                        // endpoint checks below are skipped. This mirrors SetAnchorPoints, which
                        // stores Off for MPV by disabling the anchor point.
                        if (ComponentType == DimensionComponentsUI.Valves_Mpv && ((oIsoDimension.Exclusions.Any(exclude => string.Compare(exclude.Name, ExcludeMPV(), StringComparison.Ordinal) == 0)) || (dimAnchorPt.Enabled == false)))
                        {
                            
                            RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(false, DimensionOptionsUI.Off);
                            continue;
                        }

                        // An anchor point with no endpoints is reported as (false, Default),
                        // whichever mode the caller asked for.
                        if (dimAnchorPt.EndPoints == null || dimAnchorPt.EndPoints.Count <= 0)
                            RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(false, DimensionOptionsUI.Default);
                        else if (bRetrieveOnlyTheEnabledStatus)
                        {
                            // In this mode the flag is always true and only the On/Off state of
                            // the anchor point matters.
                            if(dimAnchorPt.Enabled)
                                RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(true, DimensionOptionsUI.On);
                            else
                                RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(true, DimensionOptionsUI.Off);
                        }
                        else
                        {
                            // The enabled flag placed in the new pair comes from whether the
                            // entry's current option is On. A type first seen in this call was
                            // seeded as (true, Off), so it yields false here; a pre-seeded (x, On)
                            // entry yields true.
                            bool bEnabled = (RetDict[dimTypeUI].Value == DimensionOptionsUI.On) ? true : false;

                            // Exactly two endpoints mean overall length only when one is Start and
                            // the other End, in either order; any other pair of endpoint types
                            // leaves the entry as it was.
                            if (dimAnchorPt.EndPoints.Count == 2)
                            {
                                if ((dimAnchorPt.EndPoints[0].EndPointType == EndPointType.Start && dimAnchorPt.EndPoints[1].EndPointType == EndPointType.End) ||
                                    (dimAnchorPt.EndPoints[1].EndPointType == EndPointType.Start && dimAnchorPt.EndPoints[0].EndPointType == EndPointType.End)) 
                                {
                                    RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(bEnabled, DimensionOptionsUI.OverallLength);
                                }
                            }
                            else
                            {
                                // With one endpoint, or three or more, only the first endpoint's
                                // type decides the option; for example a single Center endpoint,
                                // as written by SetAnchorPoints for Center, is converted back
                                // here.
                                DimensionOptionsUI dimOption = ConvertEndPointTypeToDimensionOptionsUI(dimAnchorPt.EndPoints[0].EndPointType);
                                RetDict[dimTypeUI] = new KeyValuePair<bool, DimensionOptionsUI>(bEnabled, dimOption);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes the dialog's dictionary back into the themes: first the enabled flag of every
        /// listed dimension type, then the endpoint layout chosen for it. The style is marked
        /// modified before anything is written, even if the later calls fail or find no theme.
        /// </summary>
        public void SetDimensionTypeOptions(string CurrentDimensionTheme, DimensionComponentsUI ComponentType, 
            Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> DictDimTypeOptions, bool bThemeIndependent)
        {
            if (IsoConfigDef == null)
                return ;

            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                if (ComponentType == DimensionComponentsUI.InlineInstruments)
                {
                    // Inline instruments get their enabled flags on the FLInstruments anchor only,
                    // but their endpoints on both the FLInstruments and NonFLInstruments anchors,
                    // so the two instrument filters share the same layout.
                    EnableDimensionTypeOptionsOnTheme(CurrentDimensionTheme, DimensionComponentsUI.FLInstruments, DictDimTypeOptions);
                    
                    SetAnchorPointsOnTheme(CurrentDimensionTheme, DimensionComponentsUI.FLInstruments, DictDimTypeOptions);
                    SetAnchorPointsOnTheme(CurrentDimensionTheme, DimensionComponentsUI.NonFLInstruments, DictDimTypeOptions);
                }
                else
                {
                    // Enabled flags are written to the named theme only, even when the endpoint
                    // layout below is spread across themes.
                    EnableDimensionTypeOptionsOnTheme(CurrentDimensionTheme, ComponentType, DictDimTypeOptions);
                    
                    // When the choice is theme independent, the same endpoint layout is applied to
                    // every theme in DimensionThemes, not just the current one.
                    if (bThemeIndependent)
                    {
                        foreach (var dimensionTheme in DimensionThemes)
                        {
                            CurrentDimensionTheme = dimensionTheme;
                            SetAnchorPointsOnTheme(CurrentDimensionTheme, ComponentType, DictDimTypeOptions);
                        }
                    }
                    else
                        SetAnchorPointsOnTheme(CurrentDimensionTheme, ComponentType, DictDimTypeOptions);
                }
                
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies the enabled flag (the pair's Key) of every entry in the dictionary to the
        /// component's anchor point in the named theme; the option half of each pair is ignored
        /// here. An exception stops the remaining entries from being written.
        /// </summary>
        public void EnableDimensionTypeOptionsOnTheme(string CurrentDimensionTheme, DimensionComponentsUI ComponentType,
            Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> DictDimTypeOptions)
        {
            if (IsoConfigDef == null)
                return ;

            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                foreach (var dimTypeItem in DictDimTypeOptions)
                {
                    DimensionTypeUI dimType = dimTypeItem.Key;
                    bool bEnabledStatus = dimTypeItem.Value.Key;

                    EnableDimensionTypeOptions(CurrentDimensionTheme, ComponentType, dimType, bEnabledStatus);
                }
                   
            }
            catch
            {

            }
        }

        /// <summary>
        /// Finds or creates, in order, the theme's Dimensions block, its dimension type list, the
        /// dimension type matching DimensionType, and that type's anchor point for the component,
        /// then sets only its Enabled flag. Endpoints are not touched, so a newly created anchor
        /// point has none until SetAnchorPoints runs. The method does not check IsoConfigDef itself
        /// and relies on callers such as EnableDimensionTypeOptionsOnTheme for that.
        /// </summary>
        public void EnableDimensionTypeOptions(string CurrentDimensionTheme, DimensionComponentsUI ComponentType, DimensionTypeUI DimensionType, bool enabled)
        {
            try
            {
                // Passing true to FetchTheme, as every writer here does, is what gives back the
                // theme object whose fields are changed in place.
                IsoConfig IsoDimensionsConfig = FetchTheme(CurrentDimensionTheme, true);

                if (IsoDimensionsConfig == null)
                    return ;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                if (IsoDimensionsConfig.Dimensions.DimensionTypes == null)
                    IsoDimensionsConfig.Dimensions.DimensionTypes = new System.Collections.ObjectModel.Collection <IsoDimensionType>();

                string strDimensionCompType = ConvertDimensionComponentsToFilterString(ComponentType);
                string strDimensionType = ConvertDimensionTypeUIToDimensionName(DimensionType);

                // The lookup below still matches by converting each stored name to
                // DimensionTypeUI, and a new type is created after it if nothing matched.
                CreateDimensionTypeIfDoesNotExist(IsoDimensionsConfig, strDimensionType);

                IsoDimensionType dimensionType = null;

                foreach (IsoDimensionType oDimensionType in IsoDimensionsConfig.Dimensions.DimensionTypes)
                {
                    DimensionTypeUI dimTypeUI = ConvertDimensionNameToDimensionTypeUI(oDimensionType.Name);

                    if ((DimensionType == dimTypeUI))
                    {
                        dimensionType = oDimensionType;
                        break;
                    }
                }

                // A type is added only when no stored name converts to the requested
                // DimensionTypeUI.
                if (dimensionType == null)
                {
                    dimensionType = new IsoDimensionType();
                    dimensionType.Name = ConvertDimensionTypeUIToDimensionName(DimensionType);
                    IsoDimensionsConfig.Dimensions.AddType(dimensionType, true);
                }

                DimensionAnchorPoint dimAnchorPt = null;

                foreach (DimensionAnchorPoint oDimAnchorPt in dimensionType.AnchorPoints)
                {
                    if (string.Compare(ConvertDimensionComponentsToFilterString(ComponentType), oDimAnchorPt.Filter, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        dimAnchorPt = oDimAnchorPt;
                        break;
                    }
                }

                // A new anchor point uses the component's filter string as both its Filter and its
                // Name, so later lookups by Filter find it.
                if (dimAnchorPt == null)
                {
                    dimAnchorPt = new DimensionAnchorPoint();
                    dimAnchorPt.Filter = dimAnchorPt.Name = strDimensionCompType;
                    dimensionType.AnchorPoints.Add(dimAnchorPt);
                }

                dimAnchorPt.Enabled = enabled;

                return ;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Applies the option (the pair's Value) of every entry in the dictionary to the
        /// component's anchor point in the named theme; the enabled half of each pair is ignored
        /// except where SetAnchorPoints changes Enabled for MPV valves.
        /// </summary>
        public void SetAnchorPointsOnTheme(string CurrentDimensionTheme, DimensionComponentsUI ComponentType, 
            Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> DictDimTypeOptions)
        {
            if (IsoConfigDef == null)
                return ;

            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                foreach (var dimTypeItem in DictDimTypeOptions)
                {
                    DimensionTypeUI dimType = dimTypeItem.Key;
                    DimensionOptionsUI dimOption = dimTypeItem.Value.Value;

                    SetAnchorPoints(CurrentDimensionTheme, ComponentType, dimType, dimOption);
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Translates one dialog option into the anchor point's endpoint list, creating the
        /// Dimensions block, dimension type and anchor point if they are missing and setting the
        /// matching Specified flags. Center writes one Center endpoint, On one End endpoint, and
        /// OverallLength a Start then an End endpoint. Off is only acted on for MPV valves; Off for
        /// other components and any other option leave the endpoints as they were.
        /// </summary>
        public void SetAnchorPoints(string CurrentDimensionTheme, DimensionComponentsUI ComponentType, DimensionTypeUI DimensionType, DimensionOptionsUI DimensionOptions)
        {
            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(CurrentDimensionTheme, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                if (IsoDimensionsConfig.Dimensions.DimensionTypes == null)
                {
                    IsoDimensionsConfig.Dimensions.DimensionTypes = new System.Collections.ObjectModel.Collection<IsoDimensionType>();
                    IsoDimensionsConfig.Dimensions.DimensionTypesSpecified = true;
                }

                string strDimensionCompType = ConvertDimensionComponentsToFilterString(ComponentType);

                // The dimension type is matched by converting each stored name to DimensionTypeUI,
                // the same rule GetDimentsionTypeOptionsOnTheme uses when reading.
                IsoDimensionType dimensionType = IsoDimensionsConfig.Dimensions.DimensionTypes.FirstOrDefault(IsoDimensionType => DimensionType == ConvertDimensionNameToDimensionTypeUI(IsoDimensionType.Name));

                if (dimensionType == null)
                {
                    dimensionType = new IsoDimensionType();
                    dimensionType.Name = ConvertDimensionTypeUIToDimensionName(DimensionType);
                    IsoDimensionsConfig.Dimensions.AddType(dimensionType, true);
                    IsoDimensionsConfig.Dimensions.DimensionTypesSpecified = true;
                }

                DimensionAnchorPoint dimAnchorPt = dimensionType.AnchorPoints.FirstOrDefault(DimAnchorPt => string.Compare(ConvertDimensionComponentsToFilterString(ComponentType), DimAnchorPt.Filter, StringComparison.OrdinalIgnoreCase) == 0);

                if (dimAnchorPt == null)
                {
                    dimAnchorPt = new DimensionAnchorPoint();
                    dimAnchorPt.Filter = dimAnchorPt.Name = strDimensionCompType;
                    dimensionType.AnchorPoints.Add(dimAnchorPt);
                    dimensionType.AnchorPointsSpecified = true;
                }

                // A missing endpoint list is created so the Clear and Add calls below always have
                // a list to work on.
                if (dimAnchorPt.EndPoints == null)
                    dimAnchorPt.EndPoints = new List<EndPoint>();

                if (DimensionOptions == DimensionOptionsUI.Center)
                {
                    // For MPV valves, choosing Center removes the MPV exclusion from the dimension
                    // type and re-enables the anchor point, undoing what the Off choice below
                    // stores; without this the reader would still report the type as (false, Off).
                    if (ComponentType == DimensionComponentsUI.Valves_Mpv)
                    {
                        var exclusion = dimensionType.Exclusions.FirstOrDefault(o => o.Name == ExcludeMPV());

                        if (exclusion != null)
                            dimensionType.Exclusions.Remove(exclusion);

                        dimAnchorPt.Enabled = true;
                    }

                    // Endpoints are replaced, not appended, so the list always holds exactly the
                    // layout for the chosen option.
                    dimAnchorPt.EndPoints.Clear();
                    var endPoint = new EndPoint(EndPointType.Center);
                    dimAnchorPt.EndPoints.Add(endPoint);
                    dimAnchorPt.EndPointsSpecified = true;
                }
                else if (DimensionOptions == DimensionOptionsUI.On)
                {
                    dimAnchorPt.EndPoints.Clear();
                    var endPoint = new EndPoint(EndPointType.End);
                    dimAnchorPt.EndPoints.Add(endPoint);
                    dimAnchorPt.EndPointsSpecified = true;
                }
                else if (DimensionOptions == DimensionOptionsUI.OverallLength)
                {
                    // Same MPV handling as for Center: the exclusion is removed and the anchor
                    // point enabled so the reader shows overall length rather than Off.
                    if (ComponentType == DimensionComponentsUI.Valves_Mpv)
                    {
                        var exclusion = dimensionType.Exclusions.FirstOrDefault(o => o.Name == ExcludeMPV());

                        if (exclusion != null)
                            dimensionType.Exclusions.Remove(exclusion);

                        dimAnchorPt.Enabled = true;
                    }

                    dimAnchorPt.EndPoints.Clear();
                    dimAnchorPt.EndPointsSpecified = true;
                    var endPointStart = new EndPoint(EndPointType.Start);
                    dimAnchorPt.EndPoints.Add(endPointStart);
                    var endPointEnd = new EndPoint(EndPointType.End);
                    dimAnchorPt.EndPoints.Add(endPointEnd);
                }
                else if (DimensionOptions == DimensionOptionsUI.Off && ComponentType == DimensionComponentsUI.Valves_Mpv) 
                {
                    dimAnchorPt.EndPoints.Clear();
                    var endPointOff1 = new EndPoint(EndPointType.Start);
                    dimAnchorPt.EndPoints.Add(endPointOff1);
                    var endPointOff2 = new EndPoint(EndPointType.End);
                    dimAnchorPt.EndPoints.Add(endPointOff2);                    
                    dimAnchorPt.EndPointsSpecified = true;
                    dimAnchorPt.Enabled = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the inverse of the Constrained flag on the first dimension type whose name
        /// converts to DimensionTypeUI.String. If no such type exists, the theme or its Dimensions
        /// block is missing, or an exception occurs, the result is false.
        /// </summary>
        public bool GetDontOverconstrainStringDims(string CurrentDimensionTheme)
        {
            bool bDontOverconstrainStrings = false;

            if (IsoConfigDef == null)
                return bDontOverconstrainStrings;

            try
            {
                IsoConfig TestTheme = FetchTheme(CurrentDimensionTheme, false);

                if (TestTheme == null || TestTheme.Dimensions == null || TestTheme.Dimensions.DimensionTypes == null)
                    return bDontOverconstrainStrings;

                foreach (IsoDimensionType oIsoDimension in TestTheme.Dimensions.DimensionTypes)
                {
                    DimensionTypeUI dimTypeUI = ConvertDimensionNameToDimensionTypeUI(oIsoDimension.Name);

                    if (dimTypeUI == DimensionTypeUI.String)
                    {
                        bDontOverconstrainStrings = !oIsoDimension.Constrained;
                        break;
                    }
                }
            }
            catch
            {

            }

            return bDontOverconstrainStrings;
        }

        /// <summary>
        /// Stores the inverse of bDontOverConstrain as the Constrained flag of the String dimension
        /// type, creating the Dimensions block, the type list and the String type if they are
        /// missing. Passing true therefore writes Constrained = false, which
        /// GetDontOverconstrainStringDims turns back into true.
        /// </summary>
        public void SetDontOverconstrainStringDims(string CurrentDimensionTheme, bool bDontOverConstrain)
        {
            if (IsoConfigDef == null)
                return;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                var IsoDimensionsConfig = FetchTheme(CurrentDimensionTheme, true);

                if (IsoDimensionsConfig == null)
                    return ;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                if (IsoDimensionsConfig.Dimensions.DimensionTypes == null)
                {
                    IsoDimensionsConfig.Dimensions.DimensionTypes = new System.Collections.ObjectModel.Collection<IsoDimensionType>();
                    IsoDimensionsConfig.Dimensions.DimensionTypesSpecified = true;
                }

                IsoDimensionType dimensionType = null;

                foreach (IsoDimensionType oDimensionType in IsoDimensionsConfig.Dimensions.DimensionTypes)
                {
                    DimensionTypeUI dimTypeUI = ConvertDimensionNameToDimensionTypeUI(oDimensionType.Name);

                    if (dimTypeUI == DimensionTypeUI.String)
                    {
                        dimensionType = oDimensionType;
                        break;
                    }
                }

                // The String dimension type is created only when none of the stored names converts
                // to DimensionTypeUI.String.
                if (dimensionType == null)
                {
                    dimensionType = new IsoDimensionType();
                    dimensionType.Name = ConvertDimensionTypeUIToDimensionName(DimensionTypeUI.String);
                    IsoDimensionsConfig.Dimensions.AddType(dimensionType, true);
                }

                dimensionType.Constrained = !bDontOverConstrain;

                return ;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Method to save the offset distance option
        /// </summary>
        /// <param name="strThemeName">Name of the theme as string.</param>
        /// <param name="OffsetDistance">double type,offset value.</param>
        public void SetOffsetDistance(string strThemeName, double OffsetDistance)
        {
            // The style is marked modified before the theme is fetched, so the flag is raised even
            // if no theme is found or the write fails.
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                
                IsoConfig IOffsetDistConfig = FetchTheme(strThemeName, true);

                if (IOffsetDistConfig == null)
                    return;

                // A theme without a Dimensions block gets a new one so the offset has somewhere to
                // be stored.
                if (IOffsetDistConfig.Dimensions == null)
                    IOffsetDistConfig.Dimensions = new IsoDimensionConfig();

                IOffsetDistConfig.Dimensions.OffsetDistance = OffsetDistance;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Method to fetch the OffSetDistance of a Theme.
        /// </summary>
        /// <param name="strThemeName">Theme Name,that is selected in Combo box.</param>
        /// <returns>value of OffSetdistance .(i.e..double )</returns>
        public double GetOffsetDistance(string strThemeName)
        {
            // 0.0 is returned when there is no config definition, no theme, no Dimensions block,
            // or an exception.
            double dOffsetDist = 0.0;

            if (IsoConfigDef == null)
                return dOffsetDist;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return dOffsetDist;

                dOffsetDist = testConfig.Dimensions.OffsetDistance;
            }
            catch
            {

            }

            return dOffsetDist;
        }

        /// <summary>
        /// Method to save Stacking distance option.
        /// </summary>
        /// <param name="strThemeName">Name of the theme as string.</param>
        /// <param name="StackingDistance">double type,stacking distance value.</param>
        public void SetStackingDistance(string strThemeName, double StackingDistance)
        {
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                // Same pattern as SetOffsetDistance: the modified flag is raised first, then the
                // Dimensions block is created if missing and the value written.
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.StackingDistance = StackingDistance;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Method to fetch the Stacking distance of a theme.
        /// </summary>
        /// <param name="strThemeName">Theme Name,that is selected in Combo box.</param>
        /// <returns>value of Stacking Distance.(i.e...double.)</returns>
        public double GetStackingDistance(string strThemeName)
        {
            // 0.0 is returned when there is no config definition, no theme, no Dimensions block,
            // or an exception.
            double dStackingDistance = 0.0;

            if (IsoConfigDef == null)
                return dStackingDistance;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null) 
                    return dStackingDistance;

                dStackingDistance = testConfig.Dimensions.StackingDistance;
            }
            catch
            {

            }
            return dStackingDistance;
        }

        /// <summary>
        /// Reads the HacheMarkOffset of the theme's Dimensions block, returning 0.0 when there is
        /// no config definition, theme or Dimensions block, or when an exception occurs.
        /// </summary>
        public double GetHacheMarkOffset(string strThemeName)
        {
            double dOffHacheDist = 0.0;

            if (IsoConfigDef == null)
                return dOffHacheDist;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return dOffHacheDist;

                dOffHacheDist = testConfig.Dimensions.HacheMarkOffset;
            }
            catch
            {

            }
            return dOffHacheDist;
        }

        /// <summary>
        /// Raises the modified flag, creates the Dimensions block if missing and stores the given
        /// HacheMarkOffset in the fetched theme.
        /// </summary>
        public void SetHacheMarkOffset(string strThemeName, double hacheMarkOffset)
        {
            if (IsoConfigDef == null) 
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.HacheMarkOffset = hacheMarkOffset;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Returns the theme's HacheMarkSymbol as stored, or an empty string when there is no
        /// config definition, theme or Dimensions block, or when an exception occurs.
        /// </summary>
        public string GetHacheMarkSymbol(string strThemeName)
        {
            string strHacheMarkSymbol = string.Empty;

            if (IsoConfigDef == null)
                return strHacheMarkSymbol;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return strHacheMarkSymbol;

                strHacheMarkSymbol = testConfig.Dimensions.HacheMarkSymbol;
            }
            catch
            {

            }
            return strHacheMarkSymbol;
        }

        /// <summary>
        /// Raises the modified flag, creates the Dimensions block if missing and stores the given
        /// HacheMarkSymbol unchanged.
        /// </summary>
        public void SetHacheMarkSymbol(string strThemeName, string hacheMarkSymbol)
        {
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.HacheMarkSymbol = hacheMarkSymbol;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Reads AddMakeupLengthForSpool, defaulting to false when there is no config definition,
        /// theme or Dimensions block, or when an exception occurs.
        /// </summary>
        public bool GetAddMakeupLengthForSpool(string strThemeName)
        {
            bool bIncludeMLinSpool = false;

            if (IsoConfigDef == null)
                return bIncludeMLinSpool;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return bIncludeMLinSpool;

                bIncludeMLinSpool = testConfig.Dimensions.AddMakeupLengthForSpool;
            }
            catch
            {

            }
            return bIncludeMLinSpool;
        }

        /// <summary>
        /// Unlike the other setters, the modified flag is not raised up front; it is raised only
        /// when the stored value actually changes.
        /// </summary>
        public void SetAddMakeupLengthForSpool(string strThemeName, bool addMakeupLengthForSpool)
        {
            if (IsoConfigDef == null)
                return ;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                // The value is written only when IsoTypeSettings exists and differs from what is
                // stored, so setting the same value again leaves both the theme and
                // IsoStyleModified as they were.
                if (IsoTypeSettings != null && IsoDimensionsConfig.Dimensions.AddMakeupLengthForSpool != addMakeupLengthForSpool)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                    IsoDimensionsConfig.Dimensions.AddMakeupLengthForSpool = addMakeupLengthForSpool;
                }
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Reads DimensionToContinuation, defaulting to false when there is no config definition,
        /// theme or Dimensions block, or when an exception occurs.
        /// </summary>
        public bool GetDimensionToContinuation(string strThemeName)
        {
            bool bAlsoDimensionToContinuation = false;

            if (IsoConfigDef == null)
                return bAlsoDimensionToContinuation;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return bAlsoDimensionToContinuation;

                bAlsoDimensionToContinuation = testConfig.Dimensions.DimensionToContinuation;
            }
            catch
            {

            }
            return bAlsoDimensionToContinuation;
        }

        /// <summary>
        /// Raises the modified flag, creates the Dimensions block if missing and stores
        /// DimensionToContinuation.
        /// </summary>
        public void SetDimensionToContinuation(string strThemeName, bool dimensionToContinuation)
        {
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.DimensionToContinuation = dimensionToContinuation;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Reads ShowReferenceDimensions, defaulting to false when there is no config definition,
        /// theme or Dimensions block, or when an exception occurs.
        /// </summary>
        public bool GetShowReferenceDimensions(string strThemeName)
        {
            bool bShowAllReferenceDims = false;

            if (IsoConfigDef == null)
                return bShowAllReferenceDims;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return bShowAllReferenceDims;

                bShowAllReferenceDims = testConfig.Dimensions.ShowReferenceDimensions;
            }
            catch
            {

            }
            return bShowAllReferenceDims;
        }

        /// <summary>
        /// Raises the modified flag, creates the Dimensions block if missing and stores
        /// ShowReferenceDimensions.
        /// </summary>
        public void SetShowReferenceDimensions(string strThemeName, bool showReferenceDimensions)
        {
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.ShowReferenceDimensions = showReferenceDimensions;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Reads ShowHacheMarks, defaulting to false when there is no config definition, theme or
        /// Dimensions block, or when an exception occurs.
        /// </summary>
        public bool GetShowHacheMarks(string strThemeName)
        {
            bool bShowHacheMarks = false;

            if (IsoConfigDef == null)
                return bShowHacheMarks;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return bShowHacheMarks;

                bShowHacheMarks = testConfig.Dimensions.ShowHacheMarks;
            }
            catch
            {

            }
            return bShowHacheMarks;
        }

        /// <summary>
        /// Raises the modified flag, creates the Dimensions block if missing and stores
        /// ShowHacheMarks.
        /// </summary>
        public void SetShowHacheMarks(string strThemeName, bool showHacheMarks)
        {
            if (IsoConfigDef == null)
                return ;

            if(IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                IsoDimensionsConfig.Dimensions.ShowHacheMarks = showHacheMarks;
            }
            catch
            {

            }

            return ;
        }

        /// <summary>
        /// Get the ImperialDimensionInchCutoff from the theme
        /// </summary>
        /// <param name="strThemeName">current theme name</param>
        /// <returns>the imperial dimension in inch</returns>
        public int GetImperialDimensionInchCutoff(string strThemeName)
        {
            // 0 is returned when there is no config definition, no theme, no Dimensions block, or
            // an exception.
            int dInchCutoff = 0;

            if (IsoConfigDef == null)
                return dInchCutoff;

            try
            {
                IsoConfig testConfig = FetchTheme(strThemeName, false);

                if (testConfig == null || testConfig.Dimensions == null)
                    return dInchCutoff;

                dInchCutoff = testConfig.Dimensions.ImperialDimensionInchCutoff;
            }
            catch
            {

            }

            return dInchCutoff;
        }

        /// <summary>
        /// Save the changes of ImperialDimensionInchCutoff in the theme
        /// </summary>
        /// <param name="strThemeName">the name of the current theme</param>
        public void SetImperialDimensionInchCutoff(string strThemeName, int imperialDimensionInchCutoff)
        {
            if (IsoConfigDef == null)
                return;

            // The modified flag is raised before the theme is fetched, as in the other
            // unconditional setters.
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;

            try
            {
                IsoConfig IsoDimensionsConfig = FetchTheme(strThemeName, true);

                if (IsoDimensionsConfig == null)
                    return;

                if (IsoDimensionsConfig.Dimensions == null)
                    IsoDimensionsConfig.Dimensions = new IsoDimensionConfig();

                // The integer is stored as given; no range check is made here.
                IsoDimensionsConfig.Dimensions.ImperialDimensionInchCutoff = imperialDimensionInchCutoff;
            }
            catch
            {

            }
        }
    }
}
