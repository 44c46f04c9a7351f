using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    using Autodesk.ProcessPower.Iso.Config;
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// defines the Iso settings 
    /// </summary>
    public partial class IsoSettingsInteractor
    {
        /// <summary>
        /// Applies the gasket handling to the string dimension of every theme.
        /// </summary>
        /// <param name="GasketSetting">How gaskets are treated in the string dimension.</param>
        public void SetGasketHandling(GasketHandlingUI GasketSetting)
        {
            if (IsoConfigDef == null)
            {
                return;
            }

            // The style is marked as modified before any change is tried, so it stays marked even
            // if the update below fails.
            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                // Every theme is updated, not only the current one, so the gasket handling stays
                // the same across themes.
                for (int i = 0; i < IsoConfigDef.Themes.Count; i++)
                {
                    IsoConfig TempTheme = IsoConfigDef.Themes[i];

                    // A null theme ends the whole pass, so themes after it in the list keep their
                    // earlier gasket settings.
                    if (TempTheme == null)
                    {
                        return;
                    }
                    string ThemeName = TempTheme.Name;

                    if (TempTheme.Dimensions == null)
                    {
                        TempTheme.Dimensions = new IsoDimensionConfig();
                    }

                    IsoDimensionType DimType = null;
                    // Names are matched without regard to case, so a stored name that differs only
                    // in case is reused and no duplicate is added.
                    foreach (IsoDimensionType DT in TempTheme.Dimensions.DimensionTypes)
                    {
                        if (string.Compare(ConvertDimensionTypeUIToDimensionName(DimensionTypeUI.String), DT.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            DimType = DT;
                            break;
                        }
                    }

                    // A theme with no string dimension type gets one added, so the gasket
                    // exclusion below always has a parent to attach to.
                    if (DimType == null)
                    {
                        DimType = new IsoDimensionType();
                        DimType.Name = ConvertDimensionTypeUIToDimensionName(DimensionTypeUI.String);
                        TempTheme.Dimensions.DimensionTypes.Add(DimType);
                    }

                    if (DimType.Exclusions == null)
                    {
                        DimType.Exclusions = new List<DimensionComponent>();
                    }

                    DimensionComponent DimCompo = null;

                    foreach (DimensionComponent DimComp in DimType.Exclusions)
                    {
                        if (string.Compare(DimComp.Filter, ConvertDimensionComponentsToFilterString(DimensionComponentsUI.Gaskets), StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            DimCompo = DimComp;
                            break;
                        }
                    }

                    // The gasket exclusion entry is created if it is missing, so every theme ends
                    // up with exactly one such entry that this method can toggle.
                    if (DimCompo == null)
                    {
                        DimCompo = new DimensionComponent();
                        DimCompo.Filter = ConvertDimensionComponentsToFilterString(DimensionComponentsUI.Gaskets);
                        DimType.Exclusions.Add(DimCompo);
                    }

                    // An exclusion that is Enabled removes gaskets from the dimension. Both
                    // dimensioning modes therefore disable it, and only DoNotDimensionGaskets
                    // enables it.
                    if (GasketSetting == GasketHandlingUI.IncludeInDimension || GasketSetting == GasketHandlingUI.DimensionGasketsIndividually)
                    {
                        DimCompo.Enabled = false;
                    }
                    else if (GasketSetting == GasketHandlingUI.DoNotDimensionGaskets)
                    {
                        DimCompo.Enabled = true;
                    }

                    // The option pair (true, OverallLength) on the string type is what
                    // GetGasketHandling reads back as DimensionGasketsIndividually.
                    if (GasketSetting == GasketHandlingUI.DimensionGasketsIndividually)
                    {
                        Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> gasketDimensionOption = new Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>>();
                        gasketDimensionOption.Add(DimensionTypeUI.String, new KeyValuePair<bool, DimensionOptionsUI>(true, DimensionOptionsUI.OverallLength));
                        SetDimensionTypeOptions(ThemeName, DimensionComponentsUI.Gaskets, gasketDimensionOption, true);
                    }
                    else if (GasketSetting == GasketHandlingUI.DoNotDimensionGaskets || GasketSetting == GasketHandlingUI.IncludeInDimension)
                    {
                        Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> gasketDimensionOption = new Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>>();
                        // The pair (false, Default) turns off individual gasket dimensioning for
                        // the string type.
                        gasketDimensionOption.Add(DimensionTypeUI.String, new KeyValuePair<bool, DimensionOptionsUI>(false, DimensionOptionsUI.Default));

                        // When gaskets are included, flanged instruments and flanged-end valves
                        // also have their string dimension options turned on for this theme,
                        // before the gasket options are cleared.
                        if (GasketSetting == GasketHandlingUI.IncludeInDimension)
                        {
                            EnableDimensionTypeOptionsOnTheme(ThemeName, DimensionComponentsUI.FLInstruments, gasketDimensionOption);
                            EnableDimensionTypeOptionsOnTheme(ThemeName, DimensionComponentsUI.Valves_FlangedEnds, gasketDimensionOption);
                        }
                        SetDimensionTypeOptions(ThemeName, DimensionComponentsUI.Gaskets, gasketDimensionOption, true);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns whether gaskets are included in dim components in the string dimension
        /// </summary>
        /// <param name="CurrentDimensionTheme">Replaced by the default theme.</param>
        /// <returns>DoNotDimensionGaskets by default</returns>
        public GasketHandlingUI GetGasketHandling(string CurrentDimensionTheme)
        {
            // DoNotDimensionGaskets is the answer whenever the settings cannot be read.
            GasketHandlingUI retVal = GasketHandlingUI.DoNotDimensionGaskets;
            if (IsoConfigDef == null)
            {
                return retVal;
            }

            try
            {
                // The caller's theme name is always replaced, so the result always comes from the
                // default theme, whatever is passed in.
                CurrentDimensionTheme = IsoConfigDef.DefaultTheme.Name;
                IsoConfig TempTheme = FetchTheme(CurrentDimensionTheme, false);
                if (TempTheme == null || TempTheme.Dimensions == null || TempTheme.Dimensions.DimensionTypes == null)
                {
                    return retVal;
                }

                foreach (IsoDimensionType DT in TempTheme.Dimensions.DimensionTypes)
                {
                    if (string.Compare(ConvertDimensionTypeUIToDimensionName(DimensionTypeUI.String), DT.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        DimensionComponent DimCompo = null;

                        foreach (DimensionComponent DimComp in DT.Exclusions)
                        {
                            if (string.Compare(DimComp.Filter, ConvertDimensionComponentsToFilterString(DimensionComponentsUI.Gaskets), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                DimCompo = DimComp;
                                break;
                            }
                        }

                        if (DimCompo == null)
                        {
                            return retVal;
                        }

                        // An enabled gasket exclusion means gaskets are left out of the string
                        // dimension. No other option is checked in that case.
                        if (DimCompo.Enabled)
                        {
                            return GasketHandlingUI.DoNotDimensionGaskets;
                        }

                        /*
                        * if Gaskets are not excluded from Dim components, then check DimensionOptions.
                        * Algorithm:
                        * if String has its option enabled, then GasketHandling is set to DimensionGasketsIndividually
                        */
                        Dictionary<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> DimOptions = GetDimensionTypeOptions(CurrentDimensionTheme, DimensionComponentsUI.Gaskets, false);
                        // Gaskets are not excluded here. With no dimension options at all, gaskets
                        // count as part of the string dimension.
                        if (DimOptions == null || DimOptions.Count <= 0)
                        {
                            return GasketHandlingUI.IncludeInDimension;
                        }

                        foreach (KeyValuePair<DimensionTypeUI, KeyValuePair<bool, DimensionOptionsUI>> DimTypeOptions in DimOptions)
                        {
                            if (DimTypeOptions.Key == DimensionTypeUI.String)
                            {
                                // The bool in the pair marks whether the string dimension is
                                // applied to gaskets on their own. True means individual gasket
                                // dimensioning.
                                if (!DimTypeOptions.Value.Key)
                                {
                                    return GasketHandlingUI.IncludeInDimension;
                                }
                                else
                                {
                                    return GasketHandlingUI.DimensionGasketsIndividually;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // This is also reached when no string dimension type exists or a lookup throws. In
            // both cases the result is DoNotDimensionGaskets.
            return retVal;
        }

        /// <summary>
        /// Returns whether or not normal is true, then traced solid double line(this returns a property on insulation, while the ui property is for tracing.)
        /// </summary>
        /// <param name="CurrentDimensionTheme">Display this setting in accordance to the current Dimenion Theme Tab.</param>
        /// <returns>This option is only enabled for metric sketches. If selected, a pair of short, angled lines are drawn around the spool, indicating the presence of insulation.For normal insulation, use double lines if your client prefers solid lines instead of two types of dashes.</returns>
        public bool GetIsShowInsulation(string CurrentDimensionTheme)
        {
            bool retVal = false;
            if (IsoConfigDef == null)
            {
                return retVal;
            }

            try
            {
                // The theme lookup passes false and the setters pass true. Judging by that, a read
                // should not create a theme, while a write may.
                IsoConfig TempTheme = FetchTheme(CurrentDimensionTheme, false);
                if (TempTheme == null || TempTheme.Insulation == null)
                {
                    return retVal;
                }

                // The insulation UI reads UseOffsetLineInsulation directly, without the inversion
                // used for tracing.
                retVal = TempTheme.Insulation.UseOffsetLineInsulation;
            }
            catch
            {
            }
            return retVal;
        }

        /// <summary>
        /// Returns whether or not normal is true, then traced solid double line(this sets a property on insulation, while the ui property is for tracing.)
        /// </summary>
        /// <param name="CurrentDimensionTheme">Applies this setting on the current Dimenion Theme Tab.</param>
        /// <param name="bShowInsulation">This option is only enabled for metric sketches. If selected, a pair of short, angled lines are drawn around the spool, indicating the presence of insulation.For normal insulation, use double lines if your client prefers solid lines instead of two types of dashes.</param>
        public void SetIsShowInsulation(string CurrentDimensionTheme, bool bShowInsulation)
        {
            if (IsoConfigDef == null)
            {
                return;
            }

            if (IsoTypeSettings != null)
            {
                // The style is marked as modified before the change. If the theme cannot be found,
                // it still stays marked.
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                // The setters fetch with true, while the getters fetch with false.
                IsoConfig TempTheme = FetchTheme(CurrentDimensionTheme, true);
                if (TempTheme == null)
                {
                    return;
                }

                if (TempTheme.Insulation == null)
                {
                    // Insulation settings are created on first write so the flag has somewhere to
                    // live.
                    TempTheme.Insulation = new IsoInsulationConifg();
                }

                TempTheme.Insulation.UseOffsetLineInsulation = bShowInsulation;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns whether or not normal is true, then traced solid double line(this returns a property on insulation, while the ui property is for tracing.)
        /// </summary>
        /// <param name="CurrentDimensionTheme">Display this setting in accordance to the current Dimenion Theme Tab.</param>
        /// <returns>For normal insulation, use double lines if your client prefers solid lines instead of two types of dashes.</returns>
        public bool GetIsShowTracing(string CurrentDimensionTheme)
        {
            bool retVal = false;
            if (IsoConfigDef == null)
            {
                return retVal;
            }

            try
            {
                IsoConfig TempTheme = FetchTheme(CurrentDimensionTheme, false);
                if (TempTheme == null || TempTheme.Insulation == null)
                {
                    return retVal;
                }
                // Tracing is the inverse of UseDoubleLineInsulation. Double-line insulation means
                // no tracing, so false here reads as true.
                retVal = (!TempTheme.Insulation.UseDoubleLineInsulation);

            }
            catch
            {
            }
            return retVal;
        }

        /// <summary>
        /// Returns whether or not normal is true, then traced solid double line(this sets a property on insulation, while the ui property is for tracing.)
        /// </summary>
        /// <param name="CurrentDimensionTheme">Applies this setting in accordance to the current Dimenion Theme Tab.</param>
        /// <param name="bShowTracing">For normal insulation, use double lines if your client prefers solid lines instead of two types of dashes.</param>
        public void SetIsShowTracing(string CurrentDimensionTheme, bool bShowTracing)
        {
            if (IsoConfigDef == null)
            {
                return;
            }

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                IsoConfig TempTheme = FetchTheme(CurrentDimensionTheme, true);
                if (TempTheme == null)
                {
                    return;
                }

                if (TempTheme.Insulation == null)
                {
                    TempTheme.Insulation = new IsoInsulationConifg();
                }

                // This stores the inverse of the UI value. Showing tracing turns double-line
                // insulation off, which matches the inversion in GetIsShowTracing.
                TempTheme.Insulation.UseDoubleLineInsulation = (!bShowTracing);
            }
            catch
            {
            }
        }

        /// <summary>
        /// This determines what symbol are used to show fall values. You can apply a different setting for 2D and 3D fall indications using their respective "show as" options.
        /// </summary>
        public ShowFallsUI ShowFallsAs
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    // Ratio is the default symbol when no configuration is loaded.
                    return ShowFallsUI.Ratio;
                }

                try
                {
                    switch (IsoConfigDef.Skew.SlopeSymbolType)
                    {
                        case SlopeSymbolType.Angle: { return ShowFallsUI.Angle; }
                        case SlopeSymbolType.Percentage: { return ShowFallsUI.Percentage; }
                        case SlopeSymbolType.Ratio: { return ShowFallsUI.Ratio; }
                        case SlopeSymbolType.Gradient: { return ShowFallsUI.Gradient; }
                        case SlopeSymbolType.ImperialIncline: { return ShowFallsUI.ImperialIncline; }
                        case SlopeSymbolType.MetricIncline: { return ShowFallsUI.MetricIncline; }
                        case SlopeSymbolType.SuppressIndication: { return ShowFallsUI.SuppressIndication; }
                    }
                }
                catch
                {
                }
                // This is reached when Skew is missing (the exception is swallowed) or when the
                // stored type has no UI match.
                return ShowFallsUI.Ratio;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    // Skew is created on demand so that a new configuration can take the symbol
                    // type.
                    if (IsoConfigDef.Skew == null)
                    {
                        IsoConfigDef.Skew = new IsoSkewConfig();
                    }

                    switch (value)
                    {
                        case ShowFallsUI.Angle: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.Angle; break; }
                        case ShowFallsUI.Percentage: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.Percentage; break; }
                        case ShowFallsUI.Ratio: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.Ratio; break; }
                        case ShowFallsUI.Gradient: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.Gradient; break; }
                        case ShowFallsUI.ImperialIncline: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.ImperialIncline; break; }
                        case ShowFallsUI.MetricIncline: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.MetricIncline; break; }
                        case ShowFallsUI.SuppressIndication: { IsoConfigDef.Skew.SlopeSymbolType = SlopeSymbolType.SuppressIndication; break; }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This determines the maximum nominal angle or "Fall Value" for which skews are created.
        /// </summary>
        public double ShowFallsUpto
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return 0.0;
                }

                try
                {
                    // A missing Skew throws. The exception is swallowed and zero is returned.
                    return IsoConfigDef.Skew.MaxSlopeAngle;
                }
                catch
                {
                }
                return 0.0;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    if (IsoConfigDef.Skew == null)
                    {
                        IsoConfigDef.Skew = new IsoSkewConfig();
                    }

                    IsoConfigDef.Skew.MaxSlopeAngle = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Get/Set whether to display angle for Fall values between zero degress and MaxSlopeAngle. If ShowSlopesUpto value is zero, the value for this setting is ignored.
        /// </summary>
        public bool DisplaySkewAngle
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    // With no configuration, the angle counts as shown. This matches the catch
                    // fallback below.
                    return true;
                }

                try
                {
                    // Any angular style other than Imperial counts as showing the angle. This
                    // covers ImperialDecimal, which the setter writes for true.
                    return (IsoConfigDef.Skew.SkewDimAngularStyle != SkewDimAngularStyle.Imperial) ? true : false;
                }
                catch
                {
                }
                return true;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    if (IsoConfigDef.Skew == null)
                    {
                        IsoConfigDef.Skew = new IsoSkewConfig();
                    }

                    if (value == true)
                    {
                        // ImperialDecimal stands for showing the angle and Imperial for hiding it.
                        // The getter depends on this pairing.
                        IsoConfigDef.Skew.SkewDimAngularStyle = SkewDimAngularStyle.ImperialDecimal;
                    }
                    else
                    {
                        IsoConfigDef.Skew.SkewDimAngularStyle = SkewDimAngularStyle.Imperial;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Hatch pattern will be displayed in the boundary of skew box. This will increase the visibility of the skew slopes. 
        /// However, the entire spool will be hidden if there is too much pattern fill (which is a function of how complex your model geometry is. 
        /// It is very rare for a small sketch to have this problem. The suggested default setting and recommended value to use is 25 %.
        /// </summary>
        public double HatchPercentage
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return 25.0;
                }

                try
                {
                    // The stored amount is a fraction, so 0.25 is shown as 25. If Skew is missing,
                    // the exception is swallowed and the default of 25 is returned.
                    return IsoConfigDef.Skew.HatchBoundaryFillAmount * 100.0;
                }
                catch
                {
                }
                return 25.0;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    // Unlike the other setters, Skew is not created here. If it is missing, the
                    // value is dropped without notice.
                    double Amount = value;
                    if (!Amount.Equals(0.0))
                    {
                        Amount /= 100.0;
                    }
                    // A zero is stored as zero; any other value is read as a percentage and stored
                    // as a fraction, so 25 becomes 0.25. The getter multiplies by 100 again, which
                    // gives back 25.
                    IsoConfigDef.Skew.HatchBoundaryFillAmount = Amount;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This determines the appearance of skews in two dimensions.
        /// </summary>
        public ShowSkewsUI Show2DSkewsAs
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return ShowSkewsUI.SkewBox;
                }

                try
                {
                    switch (IsoConfigDef.Skew.Skew2D)
                    {
                        case Skew2D.SkewBox: { return ShowSkewsUI.SkewBox; }
                        case Skew2D.SkewTriangleWithNormalDimensioning: { return ShowSkewsUI.SkewTriangleWithNormalDimensioning; }
                        case Skew2D.SkewTriangleWithAlternativeDimensioning: { return ShowSkewsUI.SkewTriangleWithAlternativeDimensioning; }
                    }
                }
                catch
                {
                }
                return ShowSkewsUI.SkewBox;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    switch (value)
                    {
                        // Unlike the other skew setters, this one does not create Skew when it is
                        // missing. A null Skew throws, the exception is swallowed, and nothing is
                        // stored.
                        case ShowSkewsUI.SkewBox: { IsoConfigDef.Skew.Skew2D = Skew2D.SkewBox; break; }
                        case ShowSkewsUI.SkewTriangleWithNormalDimensioning: { IsoConfigDef.Skew.Skew2D = Skew2D.SkewTriangleWithNormalDimensioning; break; }
                        case ShowSkewsUI.SkewTriangleWithAlternativeDimensioning: { IsoConfigDef.Skew.Skew2D = Skew2D.SkewTriangleWithAlternativeDimensioning; break; }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// This determines the appearance of horizontal skews in two dimensions.
        /// </summary>
        public ShowSkewsUI Show2DHorizontalSkewsAs
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return ShowSkewsUI.SkewBox;
                }

                try
                {
                    switch (IsoConfigDef.Skew.Slope)
                    {
                        // Slope.SkewBox is reported as SkewBox3D, not SkewBox. The setter only
                        // maps SkewBox3D back to Slope.SkewBox.
                        case Slope.SkewBox: { return ShowSkewsUI.SkewBox3D; }
                        case Slope.TwoSkewTriangles: { return ShowSkewsUI.TwoSkewTriangles; }
                        case Slope.TriangleWithFallIndicator: { return ShowSkewsUI.TriangleWithFallIndicator; }
                    }
                }
                catch
                {
                }
                return ShowSkewsUI.SkewBox;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    switch (value)
                    {
                        // Only SkewBox3D, TwoSkewTriangles and TriangleWithFallIndicator are
                        // mapped. Any other value leaves Slope unchanged.
                        case ShowSkewsUI.SkewBox3D: { IsoConfigDef.Skew.Slope = Slope.SkewBox; break; }
                        case ShowSkewsUI.TwoSkewTriangles: { IsoConfigDef.Skew.Slope = Slope.TwoSkewTriangles; break; }
                        case ShowSkewsUI.TriangleWithFallIndicator: { IsoConfigDef.Skew.Slope = Slope.TriangleWithFallIndicator; break; }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This determines the appearance of skews in three dimensions.
        /// </summary>
        public ShowSkewsUI Show3DSkewsAs
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return ShowSkewsUI.SkewBox;
                }

                try
                {
                    switch (IsoConfigDef.Skew.Skew3D)
                    {
                        // Skew3D.SkewBox is reported as SkewBox3D, the value the setter takes for it.
                        case Skew3D.SkewBox: { return ShowSkewsUI.SkewBox3D; }
                        case Skew3D.TwoSkewTriangles: { return ShowSkewsUI.TwoSkewTriangles; }
                    }
                }
                catch
                {
                }
                return ShowSkewsUI.SkewBox;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    switch (value)
                    {
                        // Only SkewBox3D and TwoSkewTriangles are mapped. Any other value,
                        // including SkewBox, leaves Skew3D unchanged.
                        case ShowSkewsUI.SkewBox3D: { IsoConfigDef.Skew.Skew3D = Skew3D.SkewBox; break; }
                        case ShowSkewsUI.TwoSkewTriangles: { IsoConfigDef.Skew.Skew3D = Skew3D.TwoSkewTriangles; break; }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If checked, a balloon or callout function with label i.d. reference data is included to identify line numbers.
        /// </summary>
        public bool EnableBOMAnnotations
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return false;
                }

                try
                {
                    // Part-number balloons are what the UI calls BOM annotations.
                    return IsAnnotationEnabled(ComponentScheme_PartNumber);
                }
                catch
                {
                }
                return false;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    EnableAnnotation(value, ComponentScheme_PartNumber);
                    // Group schemes, such as the flange groups, follow the part-number scheme so
                    // that BOM balloons are all on or all off together.
                    EnableGroupSchemeAnnotation(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If checked, a BOM balloon or callout function with label i.d. reference data is included to identify spool numbers.
        /// </summary>
        public bool EnableSpoolAnnotations
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return false;
                }

                try
                {
                    return IsAnnotationEnabled(ComponentScheme_SpoolNumber);
                }
                catch
                {
                }
                return false;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    EnableAnnotation(value, ComponentScheme_SpoolNumber);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If checked, a weld balloon or callout function with label i.d. reference data is included to identify weld numbers. 
        /// This is a dual annotation where shop annotation overrides field weld annotation.
        /// </summary>
        public bool EnableWeldAnnotations
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return false;
                }

                try
                {
                    // Weld balloons count as enabled when either the shop scheme or the field
                    // scheme is on. Both are read from the default theme only.
                    return IsAnnotationSchemeEnabled(IsoConfigDef.DefaultTheme, IsoSettingsInteractor.ComponentScheme_WeldNumberShop) || IsAnnotationSchemeEnabled(IsoConfigDef.DefaultTheme, IsoSettingsInteractor.ComponentScheme_WeldNumberField);
                }
                catch
                {
                }
                return false;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    // The setter works on the combined weld scheme, not on the separate shop and
                    // field schemes the getter reads.
                    EnableAnnotation(value, IsoSettingsInteractor.ComponentScheme_WeldNumber);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If checked, a balloon or callout function with label i.d. reference data is included to identify cut piece numbers.
        /// </summary>
        public bool EnableCutPieceAnnotations
        {
            get
            {
                if (IsoConfigDef == null)
                {
                    return false;
                }

                try
                {
                    return IsAnnotationEnabled(ComponentScheme_CutPieceNumber);
                }
                catch
                {
                }
                return false;
            }
            set
            {
                if (IsoConfigDef == null)
                {
                    return;
                }

                if (IsoTypeSettings != null)
                {
                    IsoTypeSettings.IsoStyleModified = true;
                }

                try
                {
                    EnableAnnotation(value, ComponentScheme_CutPieceNumber);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If checked, Part Numbers selected for balloon annotation appear on the isometric plane below the spool BOM.
        /// </summary>
        public bool ShowInIsoPlaneBOM
        {
            get
            {
                // An empty filter selects the scheme as a whole, with no component filter.
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_PartNumber, string.Empty);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_PartNumber, string.Empty, value);
                // The iso-plane display of group schemes is kept in step with part numbers.
                SetShowOnIsoPlaneForGroupSchemes(value);
            }
        }

        /// <summary>
        /// If checked, Part Numbers selected for balloon annotation appear on the isometric plane
        /// below the cut pipe notate.
        /// </summary>
        public bool ShowInIsoPlaneCutPiece
        {
            get
            {
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_CutPieceNumber, string.Empty);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_CutPieceNumber, string.Empty, value);
            }
        }

        /// <summary>
        /// If checked, Spool Numbers selected for balloon annotation appear on the isometric plane below the Spool BOM.
        /// </summary>
        public bool ShowInIsoPlaneSpool
        {
            get
            {
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_SpoolNumber, string.Empty);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_SpoolNumber, string.Empty, value);
            }
        }

        /// <summary>
        /// If checked, Weld Numbers selected for balloon annotation appear on the isometric plane
        /// below the spool bill of material.
        /// </summary>
        public bool ShowInIsoPlaneWeld
        {
            get
            {
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_WeldNumber, string.Empty);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_WeldNumber, string.Empty, value);
            }
        }

        /// <summary>
        /// Determines whether to display control valve tags on the iso plane.
        /// </summary>
        public bool ShowInIsoPlaneControlValve
        {
            get
            {
                // Control valves and noncontrol valves share the tag scheme. Only the filter tells
                // them apart.
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_Tag, IsoSettingsInteractor.Filter_Instruments);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_Tag, IsoSettingsInteractor.Filter_Instruments, value);
            }
        }

        /// <summary>
        /// Determines whether to display noncontrol valve tags on the iso plane.
        /// </summary>
        public bool ShowInIsoPlaneNonControlValve
        {
            get
            {
                return GetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_Tag, IsoSettingsInteractor.Filter_Valve);
            }
            set
            {
                SetShowOnIsoPlane(IsoSettingsInteractor.ComponentScheme_Tag, IsoSettingsInteractor.Filter_Valve, value);
            }
        }

        /// <summary>
        /// define the flanged annotation prefix setting. Prefix will be added to Flange, Bolts and Gasket respectively.
        /// </summary>
        /// <param name="F">Flange prefix</param>
        /// <param name="G">Gasket prefix</param>
        /// <param name="B">Bolt prefix</param>
        public void SetFlangedPrefixesOnBOMAnnotation(string F, string G, string B)
        {
            if (IsoConfigDef == null)
            {
                return;
            }

            if (IsoTypeSettings != null)
            {
                IsoTypeSettings.IsoStyleModified = true;
            }

            try
            {
                IsoGroupAnnoScheme GrpScheme = FetchGroupScheme(IsoConfigDef.DefaultTheme, IsoSettingsInteractor.GroupScheme_FlangeGroup);
                IsoGroupAnnoScheme GrpSchemeMulti = FetchGroupScheme(IsoConfigDef.DefaultTheme, IsoSettingsInteractor.GroupScheme_FlangeGroupMulti);

                // Both flange group schemes have to exist. If either is missing, neither one is
                // changed.
                if (GrpScheme == null || GrpSchemeMulti == null)
                {
                    return;
                }

                // The same prefixes are written to the single and multi flange groups so that they
                // stay the same.
                foreach (IsoAnnoFormat TempAnnoFormat in GrpScheme.Formats)
                {
                    SetFlangedAnnotationPrefix(TempAnnoFormat, F, G, B);
                }

                foreach (IsoAnnoFormat TempAnnoFormat in GrpSchemeMulti.Formats)
                {
                    SetFlangedAnnotationPrefix(TempAnnoFormat, F, G, B);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// get the flanged annotation prefix setting. Prefix will be added to Flange, Bolts and Gasket respectively.
        /// </summary>
        /// <param name="F">Flange prefix</param>
        /// <param name="G">Gasket prefix</param>
        /// <param name="B">Bolt prefix</param>
        public void GetFlangedPrefixesOnBOMAnnotation(ref string F, ref string G, ref string B)
        {
            // When there is no configuration, or no flange group, the ref arguments keep the
            // values the caller passed in.
            if (IsoConfigDef == null)
            {
                return;
            }

            try
            {
                // Prefixes are read from the single flange group only. The setter keeps the multi
                // group equal to it.
                IsoGroupAnnoScheme GrpScheme = FetchGroupScheme(IsoConfigDef.DefaultTheme, IsoSettingsInteractor.GroupScheme_FlangeGroup);

                if (GrpScheme == null)
                {
                    return;
                }

                foreach (IsoAnnoFormat TempAnnoFormat in GrpScheme.Formats)
                {
                    if (string.Compare(Component_Flange, TempAnnoFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The stored format keeps the prefix in front of a {0} placeholder.
                        // Formatting with an empty string leaves only the prefix, so "F{0}" gives
                        // "F".
                        F = string.Format(TempAnnoFormat.Format, string.Empty);
                    }
                    else if (string.Compare(Component_Bolt, TempAnnoFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        B = string.Format(TempAnnoFormat.Format, string.Empty);
                    }
                    else if (string.Compare("Gasket", TempAnnoFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        G = string.Format(TempAnnoFormat.Format, string.Empty);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// define the BOM Annotation shape. Also determines the shape of the BOM balloon.
        /// </summary>
        public EnclosureTypeUI BOMAnnotationsEnclosureType
        {
            get
            {
                return GetEnclosureType(IsoSettingsInteractor.ComponentScheme_PartNumber);
            }
            set
            {
                SetEnclosureType(value, IsoSettingsInteractor.ComponentScheme_PartNumber);
                // The group schemes take the same enclosure shape as part-number balloons.
                SetGroupSchemeEnclosureType(value);
            }
        }

        /// <summary>
        /// Define the Cut Piece Annotation shape. Also determines the shape of the BOM balloons.
        /// </summary>
        public EnclosureTypeUI CutPieceAnnotationsEnclosureType
        {
            get
            {
                return GetEnclosureType(IsoSettingsInteractor.ComponentScheme_CutPieceNumber);
            }
            set
            {
                SetEnclosureType(value, IsoSettingsInteractor.ComponentScheme_CutPieceNumber);
            }
        }

        /// <summary>
        /// Define the Spool Annotation shape. Also determines the shape of the Spool BOM balloons.
        /// </summary>
        public EnclosureTypeUI SpoolAnnotationsEnclosureType
        {
            get
            {
                return GetEnclosureType(IsoSettingsInteractor.ComponentScheme_SpoolNumber);
            }
            set
            {
                SetEnclosureType(value, IsoSettingsInteractor.ComponentScheme_SpoolNumber);
            }
        }

        /// <summary>
        /// define the weld shop annotation shape. also determines the shape of the weld shop balloon.
        /// </summary>
        public EnclosureTypeUI WeldShopAnnotationsEnclosureType
        {
            get
            {
                return GetEnclosureType(IsoSettingsInteractor.ComponentScheme_WeldNumber, IsoSettingsInteractor.Filter_WeldShopItem);
            }
            set
            {
                SetEnclosureType(value, IsoSettingsInteractor.ComponentScheme_WeldNumber, IsoSettingsInteractor.Filter_WeldShopItem);
            }
        }

        /// <summary>
        /// define the weld field annotation shape. also determines the shape of the weld field balloon.
        /// </summary>
        public EnclosureTypeUI WeldFieldAnnotationsEnclosureType
        {
            get
            {
                // The field weld filter is given as a literal, while the shop filter uses a named
                // constant. Both pick an enclosure inside the same weld scheme.
                return GetEnclosureType(IsoSettingsInteractor.ComponentScheme_WeldNumber, "WeldFieldItem");
            }
            set
            {
                SetEnclosureType(value, IsoSettingsInteractor.ComponentScheme_WeldNumber, "WeldFieldItem");
            }
        }

        /// <summary>
        /// define the BOM Annotation numbering setting. (sequential or auto)
        /// </summary>
        public NumberingTypeUI BOMAnnotationsNumbering
        {
            get
            {
                return GetNumberingType(IsoSettingsInteractor.ComponentScheme_PartNumber);
            }
            set
            {
                // This applies only to part-number balloons. Group schemes keep their own
                // numbering.
                SetNumberingType(value, IsoSettingsInteractor.ComponentScheme_PartNumber);
            }
        }

        /// <summary>
        /// define the Cut Piece Annotation numbering setting. (sequential or auto)
        /// </summary>
        public NumberingTypeUI CutPieceAnnotationsNumbering
        {
            get
            {
                return GetNumberingType(IsoSettingsInteractor.ComponentScheme_CutPieceNumber);
            }
            set
            {
                SetNumberingType(value, IsoSettingsInteractor.ComponentScheme_CutPieceNumber);
            }
        }
    }
}
