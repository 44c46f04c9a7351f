/*
 * Reads and writes the annotation settings of the iso configuration held in IsoConfigDef, mostly
 * in its DefaultTheme, and translates between the stored strings and flags and the UI enums.
 * Lookup helpers scan Theme.Annotations.AnnotationSchemes by scheme type and by a case-insensitive
 * name or field. Getters read the first match and fall back to a fixed default. Setters write
 * every match and first set IsoTypeSettings.IsoStyleModified. Paired converters map enclosure,
 * leader, numbering, enclosure-plus-leader and dimension values in both directions, and enable
 * helpers switch annotation schemes and dimension types on or off, creating missing ones when
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;


namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoSettingsInteractor
    {
        #region GROUPING ANNOTATIONS
        /// <summary>
        /// Sets the alignment of the two flange group schemes in the default theme: Iso when
        /// bShowOnIsoPlane is true, None otherwise. Each scheme is looked up on its own, so if one
        /// is missing the other is still updated.
        /// </summary>
        private void SetShowOnIsoPlaneForGroupSchemes(bool bShowOnIsoPlane)
        {
            if (IsoConfigDef == null)
                return;
            // The style is flagged as modified before any lookup, so the flag stays set even when
            // neither scheme exists or the block below throws.
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
            // An exception in this block ends the update without being reported, and a scheme
            // already changed keeps its new alignment.
            try
            {
                IsoGroupAnnoScheme AnnoSchemeFlangeGroup = FetchGroupScheme(IsoConfigDef.DefaultTheme, GroupScheme_FlangeGroup);
                IsoGroupAnnoScheme AnnoSchemeFlangeGroupMulti = FetchGroupScheme(IsoConfigDef.DefaultTheme, GroupScheme_FlangeGroupMulti);

                if (AnnoSchemeFlangeGroup != null)
                    if (bShowOnIsoPlane)
                        AnnoSchemeFlangeGroup.Alignment = Alignment.Iso;
                    else
                        AnnoSchemeFlangeGroup.Alignment = Alignment.None;
                if (AnnoSchemeFlangeGroupMulti != null)
                    if (bShowOnIsoPlane)
                        AnnoSchemeFlangeGroupMulti.Alignment = Alignment.Iso;
                    else
                        AnnoSchemeFlangeGroupMulti.Alignment = Alignment.None;
            }
            catch { }
        }
        /// <summary>
        /// Returns the first IsoGroupAnnoScheme whose Name matches case-insensitively, or null when
        /// there is none. The as-cast skips schemes of other types that have the same name. Theme
        /// and its Annotations are not checked here, so callers must pass them non-null.
        /// </summary>
        private IsoGroupAnnoScheme FetchGroupScheme(IsoConfig Theme, string Name)
        {
            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoGroupAnnoScheme scheme = Theme.Annotations.AnnotationSchemes[i] as IsoGroupAnnoScheme;

                if (scheme != null && string.Compare(scheme.Name, Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return scheme;
                }
            }
            return null;
        }
        #endregion
        
        #region LEADER STYLES
        /// <summary>
        /// Component schemes whose single field is FieldName take precedence, and property-change
        /// schemes are read only when there are none. Only the first scheme found is read, although
        /// SetLeaderLineType writes all of them. The result is Arrow when there is no config, no
        /// scheme or an exception.
        /// </summary>
        private IsoSettingsInteractor.LeaderLineTypeUI GetLeaderLineType(string FieldName)
        {
            LeaderLineTypeUI LeaderLineType = LeaderLineTypeUI.Arrow;
            if (IsoConfigDef == null)
                return LeaderLineType;
            try
            {
                string LeaderStyleString = string.Empty;

                List<IsoCompAnnoScheme> SpoolIdAnnoSchemes = FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName);

                if (SpoolIdAnnoSchemes != null && SpoolIdAnnoSchemes.Count > 0)
                    LeaderStyleString = SpoolIdAnnoSchemes[0].LeaderStyle;
                else
                {
                    List<IsoPropChangeAnnoScheme> PropChangeAnnoSchemes = null;

                    PropChangeAnnoSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);

                    // With neither kind of scheme present, the Arrow default is returned without
                    // calling the converter.
                    if (PropChangeAnnoSchemes == null || PropChangeAnnoSchemes.Count <= 0)
                        return LeaderLineType;

                    LeaderStyleString = PropChangeAnnoSchemes[0].LeaderStyle;
                }
                // A leader style string the converter does not recognise, including null, becomes
                // NoArrow, not the Arrow default used above.
                LeaderLineType = ConvertLeaderStyleToLeaderLineType(LeaderStyleString);
                
            }
            catch { }
            return LeaderLineType;
        }
        /// <summary>
        /// Writes the same leader style string to every matching component scheme. Property-change
        /// schemes are written only when no component scheme matched, so for a field that has both
        /// kinds only the component schemes change.
        /// </summary>
        private void SetLeaderLineType(string FieldName, LeaderLineTypeUI LeaderLineType)
        {
            if (IsoConfigDef == null)
                return;
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
            try
            {

                // The conversion happens before any lookup. An enum value outside the three known
                // ones is written as LeaderStyle_NoArrow.
                string LeaderStyleString = ConvertLeaderLineTypeToLeaderStyle(LeaderLineType);
                List<IsoCompAnnoScheme> SpoolIdAnnoSchemes = FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName);

                if (SpoolIdAnnoSchemes != null && SpoolIdAnnoSchemes.Count > 0)
                {
                    foreach (IsoCompAnnoScheme cScheme in SpoolIdAnnoSchemes)
                        cScheme.LeaderStyle = LeaderStyleString;
                }
                else
                {
                    List<IsoPropChangeAnnoScheme> PropChangeAnnoSchemes = null;

                    PropChangeAnnoSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);

                    // With no scheme of either kind there is nothing to write, but
                    // IsoStyleModified has already been set.
                    if (PropChangeAnnoSchemes == null || PropChangeAnnoSchemes.Count <= 0)
                        return;
                    foreach (IsoPropChangeAnnoScheme cScheme in PropChangeAnnoSchemes)
                        cScheme.LeaderStyle = LeaderStyleString;
                }
            }
            catch { }
        }
        #endregion


        #region NUMBERING TYPE
        /// <summary>
        /// Finds the first aggregated data list whose Index name matches FieldName and derives the
        /// numbering type from its Characters and ModelSpecified. The model flag wins over
        /// Characters. The result stays Alphabetic when there is no config, no matching list, or an
        /// exception.
        /// </summary>
        private IsoSettingsInteractor.NumberingTypeUI GetNumberingType(string FieldName)
        {
            NumberingTypeUI CurrentNumberingType = NumberingTypeUI.Alphabetic;
            if (IsoConfigDef == null)
                return CurrentNumberingType;
            try
            {
                foreach (IsoDataListConfig DataList in IsoConfigDef.Data.AggregatedLists)
                {
                    // Lists without an Index are skipped here, whereas SetNumberingType gives such
                    // lists one.
                    if (DataList.Index != null && string.Compare(DataList.Index.Name, FieldName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        CurrentNumberingType = ConvertCharactersToNumberingTypeUI(DataList.Index.Characters, (bool)DataList.Index.ModelSpecified);
                        break;
                    }
                }
            }
            catch { }
            return CurrentNumberingType;
        }
        /// <summary>
        /// Stores the numbering choice as Characters and ModelSpecified on the Index of every
        /// aggregated list that matches FieldName. GetNumberingType reads these two values back.
        /// </summary>
        private void SetNumberingType(NumberingTypeUI NumberingType, string FieldName)
        {
            if (IsoConfigDef == null)
                return;
            if (IsoTypeSettings != null)
                IsoTypeSettings.IsoStyleModified = true;
            try
            {
                foreach (IsoDataListConfig DataList in IsoConfigDef.Data.AggregatedLists)
                {
                    // A list without an Index receives a new one named FieldName. It then passes
                    // the name test below and gets the same values, so after one call every
                    // aggregated list has an Index.
                    if (DataList.Index == null)
                    {
                        DataList.Index = new IsoIndexConfig();
                        DataList.Index.Name = FieldName;
                    }
                    if (string.Compare(DataList.Index.Name, FieldName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string Characters = string.Empty;
                        bool bUseLineNumber = false;
                        // Example: Alphabetic gives Characters equal to AlphabeticalSort and
                        // false, UsePropertyFromModel gives empty Characters and true, and Numeric
                        // gives empty Characters and false.
                        ConvertNumberingTypeUIToCharacters(NumberingType, ref Characters, ref bUseLineNumber);

                        DataList.Index.Characters = Characters;
                        DataList.Index.ModelSpecified = bUseLineNumber;
                    }
                }
            }
            catch { }
        }

        #endregion

        #region COMPONENT SCHEMES
        /// <summary>
        /// Keeps only component schemes that have exactly one field, equal to Field ignoring case.
        /// A scheme that lists this field among others is not returned. The result is never null,
        /// so callers can test Count directly.
        /// </summary>
        private List<IsoCompAnnoScheme> FetchComponentSchemes(IsoConfig Theme, string Field)
        {
            List<IsoCompAnnoScheme> CompSchemes = new List<IsoCompAnnoScheme>();

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoCompAnnoScheme scheme = Theme.Annotations.AnnotationSchemes[i] as IsoCompAnnoScheme;

                if (scheme != null && scheme.Fields.Count == 1 && string.Compare(scheme.Fields[0], Field, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    CompSchemes.Add(scheme);
                }
            }
            return CompSchemes;
        }
        /// <summary>
        /// Same as the overload above, but Filter must also match. string.Compare treats two nulls
        /// as equal, so a null Filter matches schemes whose Filter is null.
        /// </summary>
        private List<IsoCompAnnoScheme> FetchComponentSchemes(IsoConfig Theme, string Field, string Filter)
        {
            List<IsoCompAnnoScheme> CompSchemes = new List<IsoCompAnnoScheme>();

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoCompAnnoScheme scheme = Theme.Annotations.AnnotationSchemes[i] as IsoCompAnnoScheme;

                if (scheme != null &&
                    scheme.Fields.Count == 1 &&
                    string.Compare(scheme.Fields[0], Field, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(scheme.Filter, Filter, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    CompSchemes.Add(scheme);
                }
            }
            return CompSchemes;
        }
        #endregion

        #region PROPERTY SCHEMES
        /// <summary>
        /// Collects every property-change scheme whose Field matches ignoring case. A null or empty
        /// Field returns an empty list without comparing anything.
        /// </summary>
        private List<IsoPropChangeAnnoScheme> FetchPropChangeAnnoSchemes(IsoConfig Theme, string Field)
        {
            List<IsoPropChangeAnnoScheme> PropChangeAnnoSchemes = new List<IsoPropChangeAnnoScheme>();

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoPropChangeAnnoScheme AnnoScheme = Theme.Annotations.AnnotationSchemes[i] as IsoPropChangeAnnoScheme;

                if (AnnoScheme != null)
                    if (!string.IsNullOrEmpty(Field) && string.Compare(AnnoScheme.Field, Field, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        PropChangeAnnoSchemes.Add(AnnoScheme);
                    }
            }
            return PropChangeAnnoSchemes;
        }
        #endregion

        #region ENABLE/DISABLE SCHEMES

        /// <summary>
        /// Sets Enabled on every non-null scheme, whatever its subtype, and also sets
        /// EnabledSpecified to true. A null theme or null Annotations leaves everything unchanged.
        /// </summary>
        private void EnableAnnotationSchemes(IsoConfig Theme, bool bEnable)
        {
            if (Theme == null || Theme.Annotations == null)
                return;

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoAnnoScheme scheme = Theme.Annotations.AnnotationSchemes[i];
                if (scheme != null)
                {
                    scheme.Enabled = bEnable;
                    scheme.EnabledSpecified = true;
                }
            }
        }
        /// <summary>
        /// Only IsoCompAnnoScheme entries are searched, and the first match by name ignoring case
        /// is used. A scheme of another type with the same name is ignored, and with
        /// bCreateIfMissing a new component scheme is added beside it. If there is no match and
        /// creation is off, nothing changes.
        /// </summary>
        private void EnableAnnotationScheme(IsoConfig Theme, string AnnotationSchemeName, bool bEnable, bool bCreateIfMissing)
        {
            if (Theme == null || Theme.Annotations == null)
                return;
            IsoCompAnnoScheme AnnoScheme = null;

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoCompAnnoScheme  scheme = Theme.Annotations.AnnotationSchemes[i] as IsoCompAnnoScheme;
                if (scheme != null && string.Compare(scheme.Name, AnnotationSchemeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    AnnoScheme = scheme;
                    break;
                }
            }
            // A scheme created here is added to Theme.Annotations.AnnotationSchemes, so the
            // Enabled value set below is kept in the theme.
            if (AnnoScheme == null && bCreateIfMissing)
            {
                AnnoScheme = new IsoCompAnnoScheme();
                AnnoScheme.Name = AnnotationSchemeName;
                Theme.Annotations.AnnotationSchemes.Add(AnnoScheme);
            }
            if (AnnoScheme != null)
            {
                AnnoScheme.Enabled = bEnable;
                AnnoScheme.EnabledSpecified = true;
            }
        }
        /// <summary>
        /// Uses the same lookup as EnableAnnotationScheme, so it reports only the first component
        /// scheme with this name. It returns false for a null theme, null Annotations or no match,
        /// without creating anything.
        /// </summary>
        private bool IsAnnotationSchemeEnabled(IsoConfig Theme, string AnnotationSchemeName)
        {
            bool IsEnabled = false;
            if (Theme == null || Theme.Annotations == null)
                return IsEnabled;
            IsoCompAnnoScheme AnnoScheme = null;

            for (int i = 0; i < Theme.Annotations.AnnotationSchemes.Count; i++)
            {
                IsoCompAnnoScheme scheme = Theme.Annotations.AnnotationSchemes[i] as IsoCompAnnoScheme;
                if (scheme != null && string.Compare(scheme.Name, AnnotationSchemeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    AnnoScheme = scheme;
                    break;
                }
            }
            if (AnnoScheme == null)
                return IsEnabled;
            else
                return AnnoScheme.Enabled;
        }
        /// <summary>
        /// Sets Enabled on every dimension type in the theme. Unlike the annotation scheme helpers,
        /// it sets no Specified flag.
        /// </summary>
        private void EnableDimensionTypes(IsoConfig Theme, bool bEnable)
        {
            if (Theme == null || Theme.Dimensions == null)
                return;

            foreach (IsoDimensionType PropLabel in Theme.Dimensions.DimensionTypes)
            {
                PropLabel.Enabled = bEnable;
            }
        }
        private void EnableDimensionType(IsoConfig Theme, string DimensionTypeName, bool bEnable)
        {
            if (Theme == null || Theme.Dimensions == null)
                return;
            // Because a missing type is added first, the loop below finds at least one match. A
            // new type starts disabled and is then given bEnable.
            CreateDimensionTypeIfDoesNotExist(Theme, DimensionTypeName);      

            // The loop does not stop at the first match, so every type with this name, duplicates
            // included, gets the same value.
            for (int i = 0; i < Theme.Dimensions.DimensionTypes.Count; i++)
            {
                IsoDimensionType PropLabel = Theme.Dimensions.DimensionTypes[i] as IsoDimensionType;
                if (PropLabel != null && string.Compare(PropLabel.Name, DimensionTypeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    PropLabel.Enabled = bEnable;
                }
            }
        }
        /// <summary>
        /// Appends a new, disabled dimension type only when no existing type matches the name
        /// ignoring case. bDimensionTypeAdded is true when such a match already exists.
        /// </summary>
        private void CreateDimensionTypeIfDoesNotExist(IsoConfig Theme, string DimensionTypeName)
        {
            if (Theme == null || Theme.Dimensions == null)
                return;
            bool bDimensionTypeAdded = false;
            for (int i = 0; i < Theme.Dimensions.DimensionTypes.Count; i++)
            {
                IsoDimensionType PropLabel = Theme.Dimensions.DimensionTypes[i] as IsoDimensionType;
                if (PropLabel != null && string.Compare(PropLabel.Name, DimensionTypeName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bDimensionTypeAdded = true;
                    break;
                }
            }
            if (!bDimensionTypeAdded)
            {
                IsoDimensionType NewPropLabel = new IsoDimensionType();
                NewPropLabel.Name = DimensionTypeName;
                NewPropLabel.Enabled = false;
                Theme.Dimensions.DimensionTypes.Add(NewPropLabel);
            }
        }
        #endregion

        #region ENCLOSURE STYLES
        /// <summary>
        /// The ten shape style names are checked first, ignoring case. Only when none matches is
        /// Format checked for brackets, and it needs both the opening and the closing character.
        /// Example: a non-shape style with Format "(n)" gives RoundBrackets, while "(n" gives
        /// Standard. Format must be non-null on this path, since StartsWith is called on it.
        /// </summary>
        private EnclosureTypeUI ConvertAnnotationStyleToEnclosureType(string AnnotationStyleName, string Format)
        {
            if (string.Compare(AnnotationStyleName, AnnotationStyle_Circle, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.Circle;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Diamond, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.Diamond;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Hexagon, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.Hexagon;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Oval, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.Oval;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Rectangle, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.Rectangle;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SCircle, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.SCircle;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SDiamond, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.SDiamond;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SHexagon, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.SHexa;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SOval, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.SOval;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SRectangle, StringComparison.OrdinalIgnoreCase) == 0)
                return EnclosureTypeUI.SRectangle;

            if (Format.StartsWith("<", StringComparison.Ordinal) && Format.EndsWith(">", StringComparison.Ordinal))
                return EnclosureTypeUI.DiamondBrackets;
            else if (Format.StartsWith("(", StringComparison.Ordinal) && Format.EndsWith(")", StringComparison.Ordinal))
                return EnclosureTypeUI.RoundBrackets;
            else if (Format.StartsWith("[", StringComparison.Ordinal) && Format.EndsWith("]", StringComparison.Ordinal))
                return EnclosureTypeUI.SquareBrackets;
            else
                return EnclosureTypeUI.Standard;
        }
        /// <summary>
        /// Standard and the three bracket types all return AnnotationStyle_Standard. Bracket
        /// choices are kept in the format text through FormatEnclosureType, and
        /// ConvertAnnotationStyleToEnclosureType reads them back from Format.
        /// </summary>
        private string ConvertEnclosureTypeToAnnotationStyle(EnclosureTypeUI EnclosureType)
        {
            switch (EnclosureType)
            {
                case EnclosureTypeUI.Circle:
                    return AnnotationStyle_Circle;
                case EnclosureTypeUI.Diamond:
                    return AnnotationStyle_Diamond;
                case EnclosureTypeUI.Hexagon:
                    return AnnotationStyle_Hexagon;
                case EnclosureTypeUI.Oval:
                    return AnnotationStyle_Oval;
                case EnclosureTypeUI.Rectangle:
                    return AnnotationStyle_Rectangle;
                case EnclosureTypeUI.SCircle:
                    return AnnotationStyle_SCircle;
                case EnclosureTypeUI.SDiamond:
                    return AnnotationStyle_SDiamond;
                case EnclosureTypeUI.SHexa:
                    return AnnotationStyle_SHexagon;
                case EnclosureTypeUI.SOval:
                    return AnnotationStyle_SOval;
                case EnclosureTypeUI.SRectangle:
                    return AnnotationStyle_SRectangle;
            }
            return AnnotationStyle_Standard;
        }

        #endregion

        #region LEADER STYLES
        /// <summary>
        /// An unmatched name, including null, gives NoArrow. This is the same result as the
        /// explicit NoArrow test.
        /// </summary>
        private LeaderLineTypeUI ConvertLeaderStyleToLeaderLineType(string LeaderStyleName)
        {
            if (string.Compare(LeaderStyleName, LeaderStyle_NoLeader, StringComparison.OrdinalIgnoreCase) == 0)
                return LeaderLineTypeUI.NoLeader;
            else if (string.Compare(LeaderStyleName, LeaderStyle_Arrow, StringComparison.OrdinalIgnoreCase) == 0)
                return LeaderLineTypeUI.Arrow;
            else if (string.Compare(LeaderStyleName, LeaderStyle_NoArrow, StringComparison.OrdinalIgnoreCase) == 0)
                return LeaderLineTypeUI.NoArrow;
            return LeaderLineTypeUI.NoArrow;
        }
        /// <summary>
        /// Maps back the three values that ConvertLeaderStyleToLeaderLineType recognises, so those
        /// three round-trip. Any other enum value is written as the NoArrow style.
        /// </summary>
        private string ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI LeaderLineType)
        {
            switch (LeaderLineType)
            {
                case LeaderLineTypeUI.NoLeader:
                    return LeaderStyle_NoLeader;
                case LeaderLineTypeUI.Arrow:
                    return LeaderStyle_Arrow;
                case LeaderLineTypeUI.NoArrow:
                    return LeaderStyle_NoArrow;

            }
            return LeaderStyle_NoArrow;

        }
        #endregion

        #region ENCLOSURE FORMAT
        /// <summary>
        /// Removes one pair of matching outer brackets, if there is one, and then wraps the text in
        /// the brackets requested by EnclosureType. Examples: "(A1)" with SquareBrackets gives
        /// "[A1]", "(A1)" with Circle gives "A1", and "A1" with RoundBrackets gives "(A1)".
        /// UnformattedString must be non-null.
        /// </summary>
        private string FormatEnclosureType(string UnformattedString, EnclosureTypeUI EnclosureType)
        {
            string Result = UnformattedString;

            string TempString = UnformattedString;
            if ((UnformattedString.StartsWith("<", StringComparison.Ordinal) && UnformattedString.EndsWith(">", StringComparison.Ordinal)) ||
                 (UnformattedString.StartsWith("(", StringComparison.Ordinal) && UnformattedString.EndsWith(")", StringComparison.Ordinal)) ||
                 (UnformattedString.StartsWith("[", StringComparison.Ordinal) && UnformattedString.EndsWith("]", StringComparison.Ordinal)))
            {
                // Only one pair is removed: "((A))" becomes "(A)", and "<>" becomes empty. A
                // one-character string cannot pass the test, because its first and last characters
                // would have to differ.
                Result = TempString.Substring(1, UnformattedString.Length - 2);
            }

            // Any type other than the three bracket types returns the stripped text. This is why
            // changing from brackets to a shape or Standard removes the old brackets.
            if (EnclosureType != EnclosureTypeUI.DiamondBrackets &&
                EnclosureType != EnclosureTypeUI.RoundBrackets &&
                EnclosureType != EnclosureTypeUI.SquareBrackets)
            {
                return Result;
            }

            switch (EnclosureType)
            {
                case EnclosureTypeUI.DiamondBrackets:
                    TempString = string.Format("<{0}>", Result);
                    break;
                case EnclosureTypeUI.RoundBrackets:
                    TempString = string.Format("({0})", Result);
                    break;
                case EnclosureTypeUI.SquareBrackets:
                    TempString = string.Format("[{0}]", Result);
                    break;
            }
            return TempString;
        }

        #endregion

        #region NUMBERING TYPE

        /// <summary>
        /// Both outputs are reset first, so values already in the caller's variables never pass
        /// through. Any enum value not listed, such as the spool or line-number values, gives empty
        /// Characters and false.
        /// </summary>
        private void ConvertNumberingTypeUIToCharacters(NumberingTypeUI NumberingType, ref string Characters, ref bool bUseLineNumber)
        {
            Characters = "";
            bUseLineNumber = false;

            switch (NumberingType)
            {
                case NumberingTypeUI.Alphabetic:
                    Characters = AlphabeticalSort;
                    break;
                case NumberingTypeUI.UsePropertyFromModel:
                    bUseLineNumber = true;
                    break;
                case NumberingTypeUI.Numeric:
                    break;
            }
        }
        /// <summary>
        /// Reverses ConvertNumberingTypeUIToCharacters. The model flag wins over Characters, and
        /// any Characters other than AlphabeticalSort, including empty, give Numeric. The three
        /// values handled there round-trip through this method.
        /// </summary>
        private NumberingTypeUI ConvertCharactersToNumberingTypeUI(string Characters, bool bModelSpecified)
        {
            if (bModelSpecified)
                return NumberingTypeUI.UsePropertyFromModel;
            else
            {
                if (string.Compare(AlphabeticalSort, Characters, StringComparison.OrdinalIgnoreCase) == 0)
                    return NumberingTypeUI.Alphabetic;
                else
                    return NumberingTypeUI.Numeric;
            }
        }

        /// <summary>
        /// All three outputs are reset to Digit, false and false, and the switch then changes only
        /// what each choice needs. Example: LineNumAlphabetic gives Alphabet with bUseLineNumber
        /// true and bModelSpecified false. UsePropertyFromModel is not listed, so it ends up as
        /// plain Digit numbering.
        /// </summary>
        private void ConvertSpoolNumberingTypeUIToCharacters(
            NumberingTypeUI NumberingType,
            ref AutoLabelOption LabelOption,
            ref bool bModelSpecified,
            ref bool bUseLineNumber)
        {
            LabelOption = AutoLabelOption.Digit;
            bUseLineNumber = false;
            bModelSpecified = false;
            switch (NumberingType)
            {
                case NumberingTypeUI.Alphabetic:
                    LabelOption = AutoLabelOption.Alphabet;
                    break;
                case NumberingTypeUI.LineNumNumeric:
                    bUseLineNumber = true;
                    break;
                case NumberingTypeUI.LineNumAlphabetic:
                    bUseLineNumber = true;
                    LabelOption = AutoLabelOption.Alphabet;
                    break;
                case NumberingTypeUI.UseSpoolNumberFromModel:
                    bModelSpecified = true;
                    break;
                case NumberingTypeUI.Numeric:
                    break;
            }
        }
        /// <summary>
        /// The model flag wins over the other two inputs. Next, the line-number flag combined with
        /// Digit or Alphabet selects a LineNum type, then Alphabet on its own gives Alphabetic, and
        /// everything else gives Numeric. Example: Alphabet, false, true gives LineNumAlphabetic,
        /// which matches the forward mapping.
        /// </summary>
        private NumberingTypeUI ConvertSpoolCharactersToNumberingTypeUI(AutoLabelOption LabelOption, bool bModelSpecified, bool bUseLineNumber)
        {
            if (bModelSpecified)
                return NumberingTypeUI.UseSpoolNumberFromModel;
            else if (bUseLineNumber && LabelOption == AutoLabelOption.Digit)
                return NumberingTypeUI.LineNumNumeric;
            else if (bUseLineNumber && LabelOption == AutoLabelOption.Alphabet)
                return NumberingTypeUI.LineNumAlphabetic;
            else if (!bModelSpecified && !bUseLineNumber && LabelOption == AutoLabelOption.Alphabet)
                return NumberingTypeUI.Alphabetic;
            else if (!bModelSpecified && !bUseLineNumber)
                return NumberingTypeUI.Numeric;
            else
                return NumberingTypeUI.Numeric;
        }
        #endregion

        #region ENCLOSURE PLUS LEADER

        /// <summary>
        /// The default is BubbleWithleader, which is also the result for any unrecognised style
        /// name. The leader style is read only for the Standard style: NoLeader gives
        /// TextOnlyWithNoleader, and any other leader string, Arrow or NoArrow, gives
        /// TextOnlyWithleader.
        /// </summary>
        private EnclosurePlusLeaderTypeUI ConvertAnnotationStyleToEnclosurePlusLeaderType(string AnnotationStyleName, string LeaderStyleName)
        {
            EnclosurePlusLeaderTypeUI EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.BubbleWithleader;
            if (string.Compare(AnnotationStyleName, AnnotationStyle_WipeCircle, StringComparison.OrdinalIgnoreCase) == 0)
                EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.BubbleWithleader;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Rectangle, StringComparison.OrdinalIgnoreCase) == 0)
                EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.RectangleWithleader;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_SRectangle, StringComparison.OrdinalIgnoreCase) == 0)
                EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.SRectangleWithleader;
            else if (string.Compare(AnnotationStyleName, AnnotationStyle_Standard, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (ConvertLeaderStyleToLeaderLineType(LeaderStyleName) == LeaderLineTypeUI.NoLeader)
                    EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.TextOnlyWithNoleader;
                else
                    EnclosurePlusLeaderType = EnclosurePlusLeaderTypeUI.TextOnlyWithleader;
            }
            return EnclosurePlusLeaderType;
        }
        /// <summary>
        /// Every type with a leader gets the Arrow leader style, and the shape comes from the
        /// enclosure converters. Example: RectangleWithleader gives AnnotationStyle_Rectangle,
        /// which ConvertAnnotationStyleToEnclosurePlusLeaderType maps back to RectangleWithleader
        /// without reading the leader. NoAnnotation and any unlisted value leave both strings
        /// empty.
        /// </summary>
        private void ConvertEnclosurePlusLeaderTypeToAnnotationStyle(EnclosurePlusLeaderTypeUI EnclosurePlusLeaderType, ref string AnnotationStyleName, ref string LeaderStyleName)
        {
            AnnotationStyleName = string.Empty;
            LeaderStyleName = string.Empty;

            switch (EnclosurePlusLeaderType)
            {
                case EnclosurePlusLeaderTypeUI.BubbleWithleader:
                    AnnotationStyleName = AnnotationStyle_WipeCircle;
                    LeaderStyleName = ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI.Arrow);
                    break;
                case EnclosurePlusLeaderTypeUI.RectangleWithleader:
                    AnnotationStyleName = ConvertEnclosureTypeToAnnotationStyle(EnclosureTypeUI.Rectangle);
                    LeaderStyleName = ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI.Arrow);
                    break;

                case EnclosurePlusLeaderTypeUI.SRectangleWithleader:
                    AnnotationStyleName = ConvertEnclosureTypeToAnnotationStyle(EnclosureTypeUI.SRectangle);
                    LeaderStyleName = ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI.Arrow);
                    break;
                case EnclosurePlusLeaderTypeUI.TextOnlyWithleader:
                    AnnotationStyleName = ConvertEnclosureTypeToAnnotationStyle(EnclosureTypeUI.Standard);
                    LeaderStyleName = ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI.Arrow);
                    break;
                case EnclosurePlusLeaderTypeUI.TextOnlyWithNoleader:
                    AnnotationStyleName = ConvertEnclosureTypeToAnnotationStyle(EnclosureTypeUI.Standard);
                    LeaderStyleName = ConvertLeaderLineTypeToLeaderStyle(LeaderLineTypeUI.NoLeader);
                    break;
                case EnclosurePlusLeaderTypeUI.NoAnnotation:
                    break;
            }

        }
        #endregion
        #region DIMENSION TYPES
        /// <summary>
        /// An unrecognised name gives Overall, the same result as an explicit match on
        /// DimensionType_Overall. Names are compared ignoring case.
        /// </summary>
        public DimensionTypeUI ConvertDimensionNameToDimensionTypeUI(string DimensionName)
        {
            DimensionTypeUI DimType = DimensionTypeUI.Overall;
            if (string.Compare(DimensionType_Overall, DimensionName, StringComparison.OrdinalIgnoreCase) == 0)
                DimType = DimensionTypeUI.Overall;
            else if (string.Compare(DimensionType_Locating, DimensionName, StringComparison.OrdinalIgnoreCase) == 0)
                DimType = DimensionTypeUI.Locating;
            else if (string.Compare(DimensionType_String, DimensionName, StringComparison.OrdinalIgnoreCase) == 0)
                DimType = DimensionTypeUI.String;

            return DimType;
        }

        #endregion
    }
}
