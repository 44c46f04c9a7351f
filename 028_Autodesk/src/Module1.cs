/*
 * Exposes static entry points that run the plant connector commands (insert, edit, and route a
 * pipe from a connector) and thin wrappers that show piping task dialogs. It also registers three
 * piping validation rules with the validation manager singleton, enables them in its settings and
 * puts them in one rule group. Every add during registration is guarded by a GUID lookup, so
 * repeated calls keep one entry per rule.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using Autodesk.ProcessPower.P3D2ACP;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PipingValidation;

internal static partial class Module1
{
	internal static void AcPp3dInsertJalranixConnectorFunc()
	{
		// The using block disposes the command after run returns or throws.
		using (PlantInsertACPCmd cmd = new PlantInsertACPCmd())
		{
			cmd.run();
		}
	}

	internal static void AcPp3dEditJalranixConnectorFunc()
	{
		using (PlantEditACPCmd cmd = new PlantEditACPCmd())
		{
			cmd.run();
		}
	}

	internal static void AcPp3dRoutePipeFromJalranixConnectorFunc()
	{
		using (PlantRouteFromACPCmd cmd = new PlantRouteFromACPCmd())
		{
			cmd.run();
		}
	}

	internal static PnPTaskDialogResult ShowCannotDetermineAutorouteAlert()
	{
		// Passing null as the owner control shows the dialog without a parent window, and the
		// user's choice is returned to the caller.
		return TaskDialogs.ShowCannotDetermineAutorouteAlertDialog((Control)null);
	}

	internal static PnPTaskDialogResult ShowLineLockedAlert()
	{
		return TaskDialogs.ShowLineLockedAlertDialog((Control)null);
	}

	internal static PnPTaskDialogResult ShowDestinationLineLockedAlert()
	{
		return TaskDialogs.ShowDestinationLineLockedAlertDialog((Control)null);
	}

	internal static void acppInitPipingValidationRules()
	{
		AcPpValidationManager manager = AcPpValidationManager.Instance;
		// With no manager instance, registration is skipped and no rule is enabled.
		if (manager == null)
		{
			return;
		}

		string disconnectedGuid = DisconnectedRule.ConstGuid();
		string mismatchGuid = PropertyMismatchRule.ConstGuid();
		string placeholderGuid = PlaceholderRule.ConstGuid();

		// Each rule is added only when its GUID is absent, so calling this again does not
		// duplicate rules.
		if (!manager.Rules.ContainsGuid(disconnectedGuid))
		{
			manager.Rules.Add(new DisconnectedRule());
		}
		if (!manager.Rules.ContainsGuid(mismatchGuid))
		{
			manager.Rules.Add(new PropertyMismatchRule());
		}
		if (!manager.Rules.ContainsGuid(placeholderGuid))
		{
			manager.Rules.Add(new PlaceholderRule());
		}

		AcPpValidationSettings settings = manager.Settings;
		StringCollection enabledGuids = settings.EnabledRuleGuids;
		// Enabling is checked apart from registration, so a rule that is already registered but
		// missing from the enabled list gets added to it here.
		if (!enabledGuids.Contains(disconnectedGuid))
		{
			settings.EnabledRuleGuids.Add(disconnectedGuid);
		}
		if (!enabledGuids.Contains(mismatchGuid))
		{
			settings.EnabledRuleGuids.Add(mismatchGuid);
		}
		if (!enabledGuids.Contains(placeholderGuid))
		{
			settings.EnabledRuleGuids.Add(placeholderGuid);
		}

		string groupGuid = "Piping.Group.Guid";
		// The group is built only once. If a group with this GUID already exists, its rule list is
		// left as it is, even when it lacks one of the three rules.
		if (!settings.RuleGroups.ContainsGuid(groupGuid))
		{
			AcPpValidationRuleGroup group = new AcPpValidationRuleGroup();
			group.Guid = groupGuid;
			group.Description = axd(173u);
			group.Name = axd(172u);
			group.RuleGuids.Add(disconnectedGuid);
			group.RuleGuids.Add(placeholderGuid);
			group.RuleGuids.Add(mismatchGuid);
			settings.RuleGroups.Add(group);
		}
	}

	internal static bool acppShowPlantXrefLocationWarningDialog()
	{
		return TaskDialogs.ShowPlantXrefLocationWarningDialog();
	}

	internal static bool acppShowPlantXrefMovedWarningDialog()
	{
		return TaskDialogs.ShowPlantXrefMovedWarningDialog();
	}

	internal static void acppShowImperialMetricConnectionHasBeenMadeDlgDialog()
	{
		TaskDialogs.ShowImperialMetricConnectionHasBeenMadeDlg();
	}
}
