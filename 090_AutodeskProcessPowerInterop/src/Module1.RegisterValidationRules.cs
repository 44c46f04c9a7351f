/*
 * The nine P&ID/3D interop rules are registered with the validation manager, which is handed over
 * as a GCHandle pointer. The code hooks the begin-validation handler that refills the tag caches,
 * adds each rule whose guid the manager lacks and enables every guid in the settings. It then
 * creates the interop rule group when absent and files the two duplicated tag rules under the P&ID
 * objects and piping groups when those exist. The guid checks let registration run again for the
 * same manager without adding a rule, an enabled guid or the interop group twice.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.Validation;

// The module's start-up half that its native export PnP3dInteropValidationManagerRegisterCallback hands the
// validation manager to (native/pnp3dinterop.c); the rest of Module1.cs is the C++ runtime's own start-up.
internal partial class Module1 {
    internal static unsafe void RegisterValidationRules(void* param) {
        // param must be a pointer from a GCHandle whose target is an AcPpValidationManager, or the
        // cast throws; the handle is only read here, not freed.
        AcPpValidationManager valMgr = (AcPpValidationManager)GCHandle.FromIntPtr(new IntPtr(param)).Target;
        // The rules read the tags this handler caches at the start of each validation run.
        Autodesk.ProcessPower.Interop.PnP3dInteropValMgrEvents.InitValidationMangerEvents(valMgr);
        String Guid1 = Autodesk.ProcessPower.Interop.Unmatched3dInlineRule.ConstGuid();
        // A rule is added only when no rule with its guid is registered yet, so a repeat call
        // keeps one instance per guid.
        if( !(valMgr.Rules.ContainsGuid(Guid1))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.Unmatched3dInlineRule());
        }
        String Guid2 = Autodesk.ProcessPower.Interop.UnmatchedPIDInlineRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid2))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.UnmatchedPIDInlineRule());
        }
        String Guid3 = Autodesk.ProcessPower.Interop.MismatchedTypeRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid3))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.MismatchedTypeRule());
        }
        String Guid4 = Autodesk.ProcessPower.Interop.MismatchedPropsRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid4))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.MismatchedPropsRule());
        }
        String Guid5 = Autodesk.ProcessPower.Interop.MismatchedLineRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid5))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.MismatchedLineRule());
        }
        String Guid6 = Autodesk.ProcessPower.Interop.ExcessNozzlesRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid6))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.ExcessNozzlesRule());
        }
        String Guid7 = Autodesk.ProcessPower.Interop.MissingNozzlesRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid7))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.MissingNozzlesRule());
        }
        String Guid8 = Autodesk.ProcessPower.Interop.DuplicatedPIDTagsRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid8))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.DuplicatedPIDTagsRule());
        }
        String Guid9 = Autodesk.ProcessPower.Interop.Duplicated3DTagsRule.ConstGuid();
        if( !(valMgr.Rules.ContainsGuid(Guid9))
          ) {
              valMgr.Rules.Add(new Autodesk.ProcessPower.Interop.Duplicated3DTagsRule());
        }
        // add the rule to ruleSettings
        AcPpValidationSettings ruleSettings = valMgr.Settings;
        // Each of the nine guids is enabled exactly once; guids already in the list are left as
        // they are.
        StringCollection rules = ruleSettings.EnabledRuleGuids;
        if (!(rules.Contains(Guid1)))
        ruleSettings.EnabledRuleGuids.Add(Guid1);
        if (!(rules.Contains(Guid2)))
        ruleSettings.EnabledRuleGuids.Add(Guid2);
        if (!(rules.Contains(Guid3)))
        ruleSettings.EnabledRuleGuids.Add(Guid3);
        if (!(rules.Contains(Guid4)))
        ruleSettings.EnabledRuleGuids.Add(Guid4);
        if (!(rules.Contains(Guid5)))
        ruleSettings.EnabledRuleGuids.Add(Guid5);
        if (!(rules.Contains(Guid6)))
        ruleSettings.EnabledRuleGuids.Add(Guid6);
        if (!(rules.Contains(Guid7)))
        ruleSettings.EnabledRuleGuids.Add(Guid7);
        if (!(rules.Contains(Guid8)))
        ruleSettings.EnabledRuleGuids.Add(Guid8);
        if (!(rules.Contains(Guid9)))
        ruleSettings.EnabledRuleGuids.Add(Guid9);
        String ruleGroupGuid = Autodesk.ProcessPower.Interop.RuleUtils.ConstRuleGroupGuid();
        // The interop group is built only when its guid is absent, so an existing group keeps its
        // name, description and rule list unchanged.
        if( !(ruleSettings.RuleGroups.ContainsGuid(ruleGroupGuid))
          ) {
              AcPpValidationRuleGroup ruleGroup = new AcPpValidationRuleGroup();
              ruleGroup.Guid = ruleGroupGuid;
              ruleGroup.Description = ResourceString(103U);
              ruleGroup.Name = ResourceString(102U);
              // Only the first seven rules join this group; the two duplicated tag rules go to the
              // groups below.
              ruleGroup.RuleGuids.Add(Guid1);
              ruleGroup.RuleGuids.Add(Guid2);
              ruleGroup.RuleGuids.Add(Guid3);
              ruleGroup.RuleGuids.Add(Guid4);
              ruleGroup.RuleGuids.Add(Guid5);
              ruleGroup.RuleGuids.Add(Guid6);
              ruleGroup.RuleGuids.Add(Guid7);
              ruleSettings.RuleGroups.Add(ruleGroup);
        }
        // The P&ID duplicated tag rule joins the P&ID objects group only if that group exists;
        // otherwise this code puts it in no group, though it is still enabled.
        if( ruleSettings.RuleGroups.ContainsGuid("PnIDObjects.Guid")
          ) {
              ruleSettings.RuleGroups["PnIDObjects.Guid"].RuleGuids.Add(Guid8);
        }
        // Likewise, the 3D duplicated tag rule joins the piping group only when that group is
        // present.
        if( ruleSettings.RuleGroups.ContainsGuid("Piping.Group.Guid")
          ) {
              ruleSettings.RuleGroups["Piping.Group.Guid"].RuleGuids.Add(Guid9);
        }
    }
}
