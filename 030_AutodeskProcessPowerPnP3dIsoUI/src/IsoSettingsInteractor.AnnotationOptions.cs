/*
 * Exposes the annotation options of an isometric style as UI-level enum and string properties,
 * read from and written into the configuration held in IsoConfigDef. Getters fall back to a fixed
 * default when there is no configuration or when reading throws. Most setters return early without
 * a configuration, set IsoTypeSettings.IsoStyleModified, edit the configuration and swallow
 * exceptions. Most options find annotation schemes in the default theme through
 * FetchComponentSchemes, and use the schemes from FetchPropChangeAnnoSchemes only when no
 * component scheme matches. Weld numbering ties the RowFilter of the aggregated "Welds" list to
 * the enabled state of the shop and field weld number schemes, and the flange group helpers switch
 * between the two group schemes "FlangeGroup" and "FlangeGroupMulti".
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.PnP3dIsoUI;

public partial class IsoSettingsInteractor
{
	/// <summary>
	/// Read from and written to the spool name format's SpoolNumber entry, and only when that
	/// entry's Name is "SpoolNumber" (case-insensitive). The UI value combines three stored facts:
	/// the auto-label option, the use-model-property flag and whether a PIPELINE-REFERENCE prefix
	/// property exists.
	/// </summary>
	public NumberingTypeUI SpoolAnnotationsNumbering
	{
		get
		{
			// Returned unchanged when there is no configuration, no SpoolNumber entry, an entry
			// with another name, or any exception.
			NumberingTypeUI result = NumberingTypeUI.Alphabetic;
			if (IsoConfigDef == null)
			{
				return result;
			}
			try
			{
				IsoSpoolNumberConfig spoolNumber = IsoConfigDef.Split.Spool.SpoolNameFormat.SpoolNumber;
				if (spoolNumber == null)
				{
					return result;
				}
				if (string.Compare(spoolNumber.Name, "SpoolNumber", StringComparison.OrdinalIgnoreCase) == 0)
				{
					bool pipelineRefEnabled = false;
					// Only whether a matching prefix property exists matters here, not its
					// delimiter or its position in the list.
					foreach (IsoModelPropertyInName item in IsoConfigDef.Split.Spool.SpoolNameFormat.PrefixModelProperties)
					{
						if (string.Compare(item.Name, "PIPELINE-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0)
						{
							pipelineRefEnabled = true;
							break;
						}
					}
					// The cast throws if the entry is not an IsoAutoNumberingConfig; the catch
					// below then yields Alphabetic.
					result = ConvertSpoolCharactersToNumberingTypeUI(((IsoAutoNumberingConfig)spoolNumber).AutoLabelOption, spoolNumber.UseModelPropertyAsSpoolNumber, pipelineRefEnabled);
				}
				return result;
			}
			catch
			{
				return result;
			}
		}
		set
		{
			if (IsoConfigDef == null)
			{
				return;
			}
			if (IsoTypeSettings != null)
			{
				// The style is flagged as modified before the SpoolNumber entry is checked, so it
				// stays flagged even when the checks below return without a change.
				IsoTypeSettings.IsoStyleModified = true;
			}
			try
			{
				IsoSpoolNumberConfig spoolNumber = IsoConfigDef.Split.Spool.SpoolNameFormat.SpoolNumber;
				if (spoolNumber == null || string.Compare(spoolNumber.Name, "SpoolNumber", StringComparison.OrdinalIgnoreCase) != 0)
				{
					return;
				}
				bool useModelPropertyAsSpoolNumber = false;
				bool pipelineRefEnabled = false;
				// All three locals are overwritten through ref by the conversion; their starting
				// values matter only if the conversion leaves one of them alone.
				AutoLabelOption labelOption = (AutoLabelOption)0;
				ConvertSpoolNumberingTypeUIToCharacters(value, ref labelOption, ref useModelPropertyAsSpoolNumber, ref pipelineRefEnabled);
				((IsoAutoNumberingConfig)spoolNumber).AutoLabelOption = labelOption;
				spoolNumber.UseModelPropertyAsSpoolNumber = useModelPropertyAsSpoolNumber;
				if (spoolNumber.UseModelPropertyAsSpoolNumber)
				{
					// When the model property is not used, ModelPropertyForSpoolNumber keeps
					// whatever value it had.
					spoolNumber.ModelPropertyForSpoolNumber = "SpoolNumber";
				}
				IsoModelPropertyInName pipelineProp = null;
				foreach (IsoModelPropertyInName item in IsoConfigDef.Split.Spool.SpoolNameFormat.PrefixModelProperties)
				{
					if (string.Compare(item.Name, "PIPELINE-REFERENCE", StringComparison.OrdinalIgnoreCase) == 0)
					{
						pipelineProp = item;
						break;
					}
				}
				// Keeps at most one PIPELINE-REFERENCE prefix: a new one with a "-" delimiter is
				// added only when none exists and one is wanted, and the first match is removed
				// when none is wanted. Setting the same value twice therefore changes nothing the
				// second time.
				if (pipelineProp == null && pipelineRefEnabled == true)
				{
					pipelineProp = new IsoModelPropertyInName();
					pipelineProp.Name = "PIPELINE-REFERENCE";
					pipelineProp.Delimiter = "-";
					IsoConfigDef.Split.Spool.SpoolNameFormat.PrefixModelProperties.Add(pipelineProp);
				}
				else if (pipelineProp != null && pipelineRefEnabled == false)
				{
					IsoConfigDef.Split.Spool.SpoolNameFormat.PrefixModelProperties.Remove(pipelineProp);
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// The getter returns ISOTITLEBLOCKDEFSYMBOL only when there is no configuration or reading
	/// TitleBlock throws; otherwise it returns the stored symbol as is.
	/// </summary>
	public string TitleBlockSymbol
	{
		get
		{
			string result = ISOTITLEBLOCKDEFSYMBOL;
			if (IsoConfigDef == null)
			{
				return result;
			}
			try
			{
				result = IsoConfigDef.TitleBlock.Symbol;
				return result;
			}
			catch
			{
				return result;
			}
		}
		set
		{
			// A null or empty symbol is ignored entirely, so the style is not flagged as modified
			// in that case.
			if (IsoConfigDef == null || string.IsNullOrEmpty(value))
			{
				return;
			}
			if (IsoTypeSettings != null)
			{
				IsoTypeSettings.IsoStyleModified = true;
			}
			try
			{
				IsoConfigDef.TitleBlock.Symbol = value;
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Delegates to the shared numbering helpers keyed by the "WeldNumber" field.
	/// </summary>
	public NumberingTypeUI WeldAnnotationsNumbering
	{
		get
		{
			return GetNumberingType("WeldNumber");
		}
		set
		{
			SetNumberingType(value, "WeldNumber");
		}
	}

	/// <summary>
	/// Each leader line property passes its annotation field name to the shared leader helpers; BOM
	/// annotations use "PartNumber".
	/// </summary>
	public LeaderLineTypeUI BOMAnnotationsLeaderLineType
	{
		get
		{
			return GetLeaderLineType("PartNumber");
		}
		set
		{
			SetLeaderLineType("PartNumber", value);
		}
	}

	public LeaderLineTypeUI CutPieceAnnotationsLeaderLineType
	{
		get
		{
			return GetLeaderLineType("CutPieceNumber");
		}
		set
		{
			SetLeaderLineType("CutPieceNumber", value);
		}
	}

	public LeaderLineTypeUI SpoolAnnotationsLeaderLineType
	{
		get
		{
			return GetLeaderLineType("SpoolNumber");
		}
		set
		{
			SetLeaderLineType("SpoolNumber", value);
		}
	}

	public LeaderLineTypeUI WeldAnnotationsLeaderLineType
	{
		get
		{
			return GetLeaderLineType("WeldNumber");
		}
		set
		{
			SetLeaderLineType("WeldNumber", value);
		}
	}

	/// <summary>
	/// The getter looks at the first aggregated list named "Welds" that has a "WeldNumber" index
	/// and a RowFilter. "WeldShopItem" maps to ShopWelds and "WeldFieldItem" to FieldWelds. "Weld"
	/// stands for both All and None, so the weld number schemes decide between them.
	/// </summary>
	public WeldsToNumberUI WeldsToNumber
	{
		get
		{
			WeldsToNumberUI result = WeldsToNumberUI.All;
			if (IsoConfigDef == null)
			{
				return result;
			}
			try
			{
				foreach (IsoDataListConfig aggregatedList in IsoConfigDef.Data.AggregatedLists)
				{
					if (aggregatedList.Index != null && string.Compare(aggregatedList.Index.Name, "WeldNumber", StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(aggregatedList.Name, "Welds", StringComparison.OrdinalIgnoreCase) == 0 && aggregatedList.RowFilter != null)
					{
						if (string.Compare(aggregatedList.RowFilter.Filter, "Weld", StringComparison.OrdinalIgnoreCase) == 0)
						{
							// Example: filter "Weld", WeldNumberShop disabled and WeldNumberField
							// disabled gives None; if either scheme is enabled the result is All.
							if (IsAnnotationSchemeEnabled(IsoConfigDef.DefaultTheme, "WeldNumberShop") || IsAnnotationSchemeEnabled(IsoConfigDef.DefaultTheme, "WeldNumberField"))
							{
								result = WeldsToNumberUI.All;
								break;
							}
							result = WeldsToNumberUI.None;
							break;
						}
						if (string.Compare(aggregatedList.RowFilter.Filter, "WeldShopItem", StringComparison.OrdinalIgnoreCase) == 0)
						{
							result = WeldsToNumberUI.ShopWelds;
							break;
						}
						if (string.Compare(aggregatedList.RowFilter.Filter, "WeldFieldItem", StringComparison.OrdinalIgnoreCase) == 0)
						{
							result = WeldsToNumberUI.FieldWelds;
						}
						// Reached for an unrecognised filter as well, so the search still ends at
						// the first qualifying list and the result stays All.
						break;
					}
				}
				return result;
			}
			catch
			{
				return result;
			}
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
				// Unlike the getter, the setter updates every qualifying "Welds" list. Lists that
				// are not named "Welds" are skipped whether or not they have an index.
				foreach (IsoDataListConfig aggregatedList in IsoConfigDef.Data.AggregatedLists)
				{
					// A Welds list without an index is given a WeldNumber index here. Other lists
					// without an index are skipped.
					if (aggregatedList.Index == null && string.Compare(aggregatedList.Name, "Welds", StringComparison.OrdinalIgnoreCase) == 0)
					{
						aggregatedList.Index = new IsoIndexConfig();
						aggregatedList.Index.Name = "WeldNumber";
					}
					if (aggregatedList.Index == null || string.Compare(aggregatedList.Index.Name, "WeldNumber", StringComparison.OrdinalIgnoreCase) != 0 || string.Compare(aggregatedList.Name, "Welds", StringComparison.OrdinalIgnoreCase) != 0)
					{
						continue;
					}
					if (aggregatedList.RowFilter == null)
					{
						// A missing RowFilter is created so the filter string below has somewhere
						// to go.
						aggregatedList.RowFilter = new global::Autodesk.ProcessPower.Iso.Config.RowFilter();
					}
					// None and All both write "Weld"; the only stored difference between them is
					// the enabled state of the two weld number schemes, which is what the getter
					// reads back. A value outside these four cases leaves the filter unchanged.
					switch (value)
					{
					case WeldsToNumberUI.ShopWelds:
						aggregatedList.RowFilter.Filter = "WeldShopItem";
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberShop", true, false);
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberField", false, false);
						break;
					case WeldsToNumberUI.None:
						aggregatedList.RowFilter.Filter = "Weld";
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberShop", false, false);
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberField", false, false);
						break;
					case WeldsToNumberUI.FieldWelds:
						aggregatedList.RowFilter.Filter = "WeldFieldItem";
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberShop", false, false);
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberField", true, false);
						break;
					case WeldsToNumberUI.All:
						aggregatedList.RowFilter.Filter = "Weld";
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberShop", true, false);
						EnableAnnotationScheme(IsoConfigDef.DefaultTheme, "WeldNumberField", true, false);
						break;
					}
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Uses the component schemes for field "TAG" with filter "Instrument". The getter reads only
	/// the first scheme: disabled gives NoAnnotation, otherwise its annotation and leader styles
	/// are converted. The setter writes every scheme in the list.
	/// </summary>
	public EnclosurePlusLeaderTypeUI ShowAnnotationsForControlValves
	{
		get
		{
			EnclosurePlusLeaderTypeUI result = EnclosurePlusLeaderTypeUI.NoAnnotation;
			if (IsoConfigDef == null)
			{
				return result;
			}
			try
			{
				List<IsoCompAnnoScheme> list = FetchComponentSchemes(IsoConfigDef.DefaultTheme, "TAG", "Instrument");
				if (list == null || list.Count == 0)
				{
					return result;
				}
				if (!list[0].Enabled)
				{
					return EnclosurePlusLeaderTypeUI.NoAnnotation;
				}
				return ConvertAnnotationStyleToEnclosurePlusLeaderType(list[0].AnnotationStyle, list[0].LeaderStyle);
			}
			catch
			{
				return result;
			}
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
			// This setter has no try block, so exceptions from the fetch or the conversion reach
			// the caller.
			List<IsoCompAnnoScheme> list = FetchComponentSchemes(IsoConfigDef.DefaultTheme, "TAG", "Instrument");
			if (list == null || list.Count == 0)
			{
				return;
			}
			string annotationStyle = string.Empty;
			string leaderStyle = string.Empty;
			foreach (IsoCompAnnoScheme item in list)
			{
				// The conversion gives the same pair for every scheme. Two empty strings mean no
				// annotation: the scheme is disabled and its old styles stay in place.
				// EnabledSpecified is set in both branches.
				ConvertEnclosurePlusLeaderTypeToAnnotationStyle(value, ref annotationStyle, ref leaderStyle);
				if (string.IsNullOrEmpty(annotationStyle) && string.IsNullOrEmpty(leaderStyle))
				{
					item.Enabled = false;
				}
				else
				{
					item.Enabled = true;
					item.AnnotationStyle = annotationStyle;
					item.LeaderStyle = leaderStyle;
				}
				item.EnabledSpecified = true;
			}
		}
	}

	/// <summary>
	/// Same logic as the control valve property, but for "TAG" schemes filtered by "Valve".
	/// </summary>
	public EnclosurePlusLeaderTypeUI ShowAnnotationsForNonControlValves
	{
		get
		{
			EnclosurePlusLeaderTypeUI result = EnclosurePlusLeaderTypeUI.NoAnnotation;
			if (IsoConfigDef == null)
			{
				return result;
			}
			try
			{
				List<IsoCompAnnoScheme> list = FetchComponentSchemes(IsoConfigDef.DefaultTheme, "TAG", "Valve");
				if (list == null || list.Count == 0)
				{
					return result;
				}
				if (!list[0].Enabled)
				{
					return EnclosurePlusLeaderTypeUI.NoAnnotation;
				}
				return ConvertAnnotationStyleToEnclosurePlusLeaderType(list[0].AnnotationStyle, list[0].LeaderStyle);
			}
			catch
			{
				return result;
			}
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
			List<IsoCompAnnoScheme> list = FetchComponentSchemes(IsoConfigDef.DefaultTheme, "TAG", "Valve");
			if (list == null || list.Count == 0)
			{
				return;
			}
			string annotationStyle = string.Empty;
			string leaderStyle = string.Empty;
			foreach (IsoCompAnnoScheme item in list)
			{
				ConvertEnclosurePlusLeaderTypeToAnnotationStyle(value, ref annotationStyle, ref leaderStyle);
				if (string.IsNullOrEmpty(annotationStyle) && string.IsNullOrEmpty(leaderStyle))
				{
					item.Enabled = false;
				}
				else
				{
					item.Enabled = true;
					item.AnnotationStyle = annotationStyle;
					item.LeaderStyle = leaderStyle;
				}
				item.EnabledSpecified = true;
			}
		}
	}

	/// <summary>
	/// Returns the first theme whose name matches ThemeName case-insensitively, skipping null
	/// entries. If none matches and bCreateIfMissing is true, a new IsoConfig with only Name set is
	/// appended and returned. Otherwise the result is null, and it is also null when there is no
	/// configuration.
	/// </summary>
	public IsoConfig FetchTheme(string ThemeName, bool bCreateIfMissing)
	{
		if (IsoConfigDef == null)
		{
			return null;
		}
		IsoConfig theme = null;
		for (int i = 0; i < IsoConfigDef.Themes.Count; i++)
		{
			IsoConfig candidate = IsoConfigDef.Themes[i];
			if (candidate != null && string.Compare(candidate.Name, ThemeName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				theme = IsoConfigDef.Themes[i];
				break;
			}
		}
		if (theme == null && bCreateIfMissing)
		{
			theme = new IsoConfig();
			theme.Name = ThemeName;
			IsoConfigDef.Themes.Add(theme);
		}
		return theme;
	}

	/// <summary>
	/// The single-argument overloads pass an empty filter, which selects the unfiltered
	/// FetchComponentSchemes overload.
	/// </summary>
	private EnclosureTypeUI GetEnclosureType(string FieldName)
	{
		return GetEnclosureType(FieldName, string.Empty);
	}

	/// <summary>
	/// Component schemes are checked first; property-change schemes are used only if none match.
	/// The first scheme's AnnotationStyle and Format are converted, and Circle is the default when
	/// nothing is found or an exception occurs.
	/// </summary>
	private EnclosureTypeUI GetEnclosureType(string FieldName, string Filter)
	{
		EnclosureTypeUI result = EnclosureTypeUI.Circle;
		if (IsoConfigDef == null)
		{
			return result;
		}
		try
		{
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			if (list != null && list.Count > 0)
			{
				result = ConvertAnnotationStyleToEnclosureType(list[0].AnnotationStyle, list[0].Format);
			}
			else
			{
				List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
				// The fallback lookup uses only the field name; Filter is not applied to
				// property-change schemes.
				propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
				if (propChangeSchemes != null && propChangeSchemes.Count != 0)
				{
					result = ConvertAnnotationStyleToEnclosureType(propChangeSchemes[0].AnnotationStyle, propChangeSchemes[0].Format);
				}
			}
			return result;
		}
		catch
		{
			return result;
		}
	}

	private bool IsAnnotationEnabled(string FieldName)
	{
		return IsAnnotationEnabled(FieldName, string.Empty);
	}

	/// <summary>
	/// Uses the same lookup order as GetEnclosureType and returns the first scheme's Enabled flag.
	/// It returns false when there is no configuration, no scheme, or an exception.
	/// </summary>
	private bool IsAnnotationEnabled(string FieldName, string Filter)
	{
		if (IsoConfigDef == null)
		{
			return false;
		}
		try
		{
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			if (list != null && list.Count > 0)
			{
				return list[0].Enabled;
			}
			List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
			propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
			if (propChangeSchemes == null || propChangeSchemes.Count == 0)
			{
				return false;
			}
			return propChangeSchemes[0].Enabled;
		}
		catch
		{
			return false;
		}
	}

	private void EnableAnnotation(bool bEnable, string FieldName)
	{
		EnableAnnotation(bEnable, FieldName, string.Empty);
	}

	/// <summary>
	/// Writes the flag to every scheme from the first source that returns schemes, so
	/// property-change schemes are changed only when no component scheme matches. The style is
	/// flagged as modified even if no scheme is found.
	/// </summary>
	private void EnableAnnotation(bool bEnable, string FieldName, string Filter)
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
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			if (list != null && list.Count > 0)
			{
				foreach (IsoCompAnnoScheme item in list)
				{
					item.Enabled = bEnable;
					item.EnabledSpecified = true;
				}
				return;
			}
			List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
			propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
			if (propChangeSchemes == null || propChangeSchemes.Count == 0)
			{
				return;
			}
			foreach (IsoPropChangeAnnoScheme propChangeScheme in propChangeSchemes)
			{
				propChangeScheme.Enabled = bEnable;
				propChangeScheme.EnabledSpecified = true;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Changes nothing unless both group schemes exist. FlangeGroup takes bEnable and
	/// FlangeGroupMulti is always disabled, so turning grouping on leaves only the single group
	/// scheme active.
	/// </summary>
	private void EnableGroupSchemeAnnotation(bool bEnable)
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
			IsoGroupAnnoScheme flangeGroup = FetchGroupScheme(IsoConfigDef.DefaultTheme, "FlangeGroup");
			IsoGroupAnnoScheme flangeGroupMulti = FetchGroupScheme(IsoConfigDef.DefaultTheme, "FlangeGroupMulti");
			if (flangeGroup == null || flangeGroupMulti == null)
			{
				return;
			}
			flangeGroup.Enabled = bEnable;
			flangeGroupMulti.Enabled = false;
		}
		catch
		{
		}
	}

	private void SetEnclosureType(EnclosureTypeUI EnclosureType, string FieldName)
	{
		SetEnclosureType(EnclosureType, FieldName, string.Empty);
	}

	/// <summary>
	/// The annotation style is computed once for all schemes, but each scheme's Format is rebuilt
	/// from its own current Format by FormatEnclosureType.
	/// </summary>
	private void SetEnclosureType(EnclosureTypeUI EnclosureType, string FieldName, string Filter)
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
			string annotationStyle = ConvertEnclosureTypeToAnnotationStyle(EnclosureType);
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			string format;
			if (list != null && list.Count > 0)
			{
				foreach (IsoCompAnnoScheme item in list)
				{
					item.AnnotationStyle = annotationStyle;
					format = FormatEnclosureType(item.Format, EnclosureType);
					item.Format = format;
				}
				return;
			}
			List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
			propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
			if (propChangeSchemes == null || propChangeSchemes.Count == 0)
			{
				return;
			}
			foreach (IsoPropChangeAnnoScheme propChangeScheme in propChangeSchemes)
			{
				propChangeScheme.AnnotationStyle = annotationStyle;
				string propChangeFormat = FormatEnclosureType(propChangeScheme.Format, EnclosureType);
				propChangeScheme.Format = propChangeFormat;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Matches Component case-insensitively and stores the chosen prefix followed by a literal
	/// "{0}" placeholder, because the doubled braces in the interpolated string escape the braces.
	/// For example, F = "F" gives "F{0}" for a flange. Components other than Flange, Bolt and
	/// Gasket keep their Format.
	/// </summary>
	private void SetFlangedAnnotationPrefix(IsoAnnoFormat AnnotationFormat, string F, string G, string B)
	{
		if (string.Compare("Flange", AnnotationFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
		{
			AnnotationFormat.Format = $"{F}{{0}}";
		}
		else if (string.Compare("Bolt", AnnotationFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
		{
			AnnotationFormat.Format = $"{B}{{0}}";
		}
		else if (string.Compare("Gasket", AnnotationFormat.Component, StringComparison.OrdinalIgnoreCase) == 0)
		{
			AnnotationFormat.Format = $"{G}{{0}}";
		}
	}

	/// <summary>
	/// Showing on the iso plane sets Alignment 2 on every component scheme. Turning it off sets 1
	/// for "CutPieceNumber" and "PartNumberAligned" and 0 for the rest. Property-change schemes
	/// only ever get 2 or 0.
	/// </summary>
	private void SetShowOnIsoPlane(string FieldName, string Filter, bool bShowOnIsoPlane)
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
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			if (list != null && list.Count > 0)
			{
				foreach (IsoCompAnnoScheme item in list)
				{
					if (bShowOnIsoPlane)
					{
						item.Alignment = (Alignment)2;
					}
					else if (item.Name == "CutPieceNumber" || item.Name == "PartNumberAligned")
					{
						item.Alignment = (Alignment)1;
					}
					else
					{
						item.Alignment = (Alignment)0;
					}
				}
				return;
			}
			List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
			propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
			if (propChangeSchemes == null || propChangeSchemes.Count == 0)
			{
				return;
			}
			foreach (IsoPropChangeAnnoScheme propChangeScheme in propChangeSchemes)
			{
				propChangeScheme.Alignment = (Alignment)(bShowOnIsoPlane ? 2 : 0);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Returns true only when the first scheme found has Alignment 2, so a scheme with Alignment 1
	/// reads as false. Property-change schemes are consulted only when no component scheme matches.
	/// </summary>
	private bool GetShowOnIsoPlane(string FieldName, string Filter)
	{
		if (IsoConfigDef == null)
		{
			return false;
		}
		try
		{
			List<IsoCompAnnoScheme> list = null;
			list = ((!string.IsNullOrEmpty(Filter)) ? FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName, Filter) : FetchComponentSchemes(IsoConfigDef.DefaultTheme, FieldName));
			if (list != null && list.Count > 0)
			{
				if (list[0].Alignment == (Alignment)2)
				{
					return true;
				}
			}
			else
			{
				List<IsoPropChangeAnnoScheme> propChangeSchemes = null;
				propChangeSchemes = FetchPropChangeAnnoSchemes(IsoConfigDef.DefaultTheme, FieldName);
				if (propChangeSchemes == null || propChangeSchemes.Count == 0)
				{
					return false;
				}
				if (propChangeSchemes[0].Alignment == (Alignment)2)
				{
					return true;
				}
			}
			return false;
		}
		catch
		{
			return false;
		}
	}

	private void SetGroupSchemeEnclosureType(EnclosureTypeUI EnclosureType)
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
			// Both group schemes must exist, otherwise neither one is changed.
			IsoGroupAnnoScheme flangeGroup = FetchGroupScheme(IsoConfigDef.DefaultTheme, "FlangeGroup");
			IsoGroupAnnoScheme flangeGroupMulti = FetchGroupScheme(IsoConfigDef.DefaultTheme, "FlangeGroupMulti");
			if (flangeGroup == null || flangeGroupMulti == null)
			{
				return;
			}
			// Circle and Oval go to the multi group scheme, and every other value goes
			// to the single group scheme. Exactly one of the two schemes ends up enabled.
			if (EnclosureType == EnclosureTypeUI.Circle || EnclosureType == EnclosureTypeUI.Oval)
			{
				flangeGroup.Enabled = false;
				flangeGroupMulti.Enabled = true;
				string annotationStyle = ConvertEnclosureTypeToAnnotationStyle(EnclosureType);
				flangeGroupMulti.AnnotationStyle = annotationStyle;
			}
			else
			{
				flangeGroup.Enabled = true;
				flangeGroupMulti.Enabled = false;
				string annotationStyle = ConvertEnclosureTypeToAnnotationStyle(EnclosureType);
				// Only the single group scheme renames "Rectangle" to "SRectangle"; other styles
				// are stored as converted.
				if (annotationStyle == "Rectangle")
				{
					annotationStyle = "SRectangle";
				}
				flangeGroup.AnnotationStyle = annotationStyle;
			}
		}
		catch
		{
		}
	}
}
