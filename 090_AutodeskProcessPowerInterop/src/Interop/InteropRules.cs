/*
 * Seven rules compare the P&ID data with the 3D data; their error types and InteropRuleErrors,
 * which turns a query result into errors, sit alongside them. Each SubEvaluate works out the
 * drawing ids to validate, runs one PnP3dInteropValidate query and passes the result to one of two
 * Report overloads with a factory that builds the rule's error type. The dictionary overload takes
 * 3D row ids paired with P&ID row ids and always looks objects up in the 3D links manager. The row
 * id overload takes the links manager to use and passes -1 as the P&ID row. Both end in AddErrors,
 * which adds one error per object in the validated drawings and notifies the owner manager once
 * per row.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.Interop
{
    // The rules comparing the P&ID part with the 3D part: each asks its query of PnP3dInteropValidate (over the tags
    // cached when the validation run began, PnP3dInteropValMgrEvents) and reports one error on each object, in the
    // drawings validated, of the items found.

    public partial class UnmatchedPIDInlineRule
    {
        public UnmatchedPIDInlineRule() : base("P&ID inline items without a 3D item of the same tag", ConstGuid(), "Unmatched P&ID inline items") { }

        public static string ConstGuid() { return "PnP3dInterop.UnmatchedPIDInlineRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            // This query gets the project drawings themselves rather than drawing ids, and Report
            // gets null ids, so every P&ID object of each row returned is given an error.
            PnPRowIdArray rowIds = PnP3dInteropValidate.UnmatchedPIDInlines(drawings == null ? null : DuplicatedPIDTagsRule.ProjectDrawingsOf(drawings));
            // The factory ignores its third argument, which this overload always sets to -1.
            InteropRuleErrors.Report(this, drawings, PnP3dInterop.GetPIDLinksManager(), rowIds, null, (ruleGuid, dwgGuid, pidRowId) => new UnmatchedPIDInlineError(Name, Description, ruleGuid, dwgGuid));
        }
    }

    public partial class Unmatched3dInlineRule
    {
        public Unmatched3dInlineRule() : base("3D inline items without a P&ID item of the same tag", ConstGuid(), "Unmatched 3D inline items") { }

        public static string ConstGuid() { return "PnP3dInterop.Unmatched3dInlineRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            // The same ids go to the query and to Report, so items are chosen and their objects
            // filtered by one drawing selection; null means every drawing.
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            InteropRuleErrors.Report(this, drawings, PnP3dInterop.Get3dLinksManager(), PnP3dInteropValidate.Unmatched3dInlines(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new Unmatched3dInlineError(Name, Description, ruleGuid, dwgGuid));
        }
    }

    public partial class MismatchedTypeRule
    {
        public MismatchedTypeRule() : base("3D items whose class differs from the P&ID item of the same tag", ConstGuid(), "Mismatched classes") { }

        public static string ConstGuid() { return "PnP3dInterop.MismatchedTypeRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            // The dictionary overload passes each P&ID row id through to the error as PidRowId,
            // tying the 3D object to the P&ID item it was compared with.
            InteropRuleErrors.Report(this, drawings, PnP3dInteropValidate.MismatchedTypes(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new MismatchedTypeError(Name, Description, ruleGuid, dwgGuid) { PidRowId = pidRowId });
        }
    }

    public partial class MismatchedPropsRule
    {
        public MismatchedPropsRule() : base("3D items whose mapped properties differ from the P&ID item of the same tag", ConstGuid(), "Mismatched properties") { }

        public static string ConstGuid() { return "PnP3dInterop.MismatchedPropsRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            InteropRuleErrors.Report(this, drawings, PnP3dInteropValidate.MismatchedProperties(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new MismatchedPropsError(Name, Description, ruleGuid, dwgGuid) { PidRowId = pidRowId });
        }
    }

    public partial class MismatchedLineRule
    {
        public MismatchedLineRule() : base("3D items on another line group than the P&ID item of the same tag", ConstGuid(), "Mismatched line groups") { }

        public static string ConstGuid() { return "PnP3dInterop.MismatchedLineRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            // For example, 3D row 40 on a line group tagged L-1, whose P&ID twin row 7 lies on
            // L-2, comes back as the pair (40, 7). Each object of row 40 in the validated drawings
            // then gets an error whose PidRowId is 7.
            InteropRuleErrors.Report(this, drawings, PnP3dInteropValidate.MismatchedLines(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new MismatchedLineError(Name, Description, ruleGuid, dwgGuid) { PidRowId = pidRowId });
        }
    }

    public partial class ExcessNozzlesRule
    {
        public ExcessNozzlesRule() : base(RuleUtils.ResourceString(ValidationRules.ResourcesIndex.EXCESSNOZZLES_INFO_ERROR), ConstGuid(), "Excess nozzles") { }

        public static string ConstGuid() { return "PnP3dInterop.ExcessNozzlesRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            // Nozzle results are 3D row ids, so objects are looked up in the 3D links manager and
            // the errors carry no P&ID row.
            InteropRuleErrors.Report(this, drawings, PnP3dInterop.Get3dLinksManager(), PnP3dInteropValidate.ExcessNozzles(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new ExcessNozzlesError(Name, Description, ruleGuid, dwgGuid));
        }
    }

    public partial class MissingNozzlesRule
    {
        public MissingNozzlesRule() : base(RuleUtils.ResourceString(ValidationRules.ResourcesIndex.MISSINGNOZZLES_INFO_ERROR), ConstGuid(), "Missing nozzles") { }

        public static string ConstGuid() { return "PnP3dInterop.MissingNozzlesRule.Guid"; }

        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            List<int> dwgIds = InteropRuleErrors.Selected3dDrawings(drawings);
            InteropRuleErrors.Report(this, drawings, PnP3dInterop.Get3dLinksManager(), PnP3dInteropValidate.MissingNozzles(dwgIds), dwgIds, (ruleGuid, dwgGuid, pidRowId) => new MissingNozzlesError(Name, Description, ruleGuid, dwgGuid));
        }
    }

    public partial class UnmatchedPIDInlineError { public UnmatchedPIDInlineError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class Unmatched3dInlineError { public Unmatched3dInlineError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class MismatchedTypeError { public MismatchedTypeError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class MismatchedPropsError { public MismatchedPropsError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class MismatchedLineError { public MismatchedLineError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class ExcessNozzlesError { public ExcessNozzlesError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    public partial class MissingNozzlesError { public MissingNozzlesError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid, drawingGuid) { } }

    /// <summary>Reports the items a query found, one error on each of their objects in the drawings validated.</summary>
    internal static class InteropRuleErrors
    {
        /// <summary>The 3D drawings validated; null (all) without a drawing manager.</summary>
        internal static List<int> Selected3dDrawings(IAcPpValidationDrawingManager drawings)
        {
            // Shared by the 3D rules; it uses the same project drawings filter as the duplicated
            // tag rules, with null entries dropped.
            return drawings == null ? null : PnP3dInteropValidate.Selected3dDrawings(DuplicatedPIDTagsRule.ProjectDrawingsOf(drawings));
        }

        /// <summary>The 3D items paired with their P&amp;ID items (3D row id to P&amp;ID row id); a failed query (null) reports nothing.</summary>
        internal static void Report(ProjectRule rule, IAcPpValidationDrawingManager drawings, Dictionary<int, int> pairs, List<int> dwgIds, Func<string, string, int, DrawingError> newError)
        {
            // A query that caught an exception returns null, so a failed query adds no errors and
            // sends no notifications rather than throwing here.
            if (pairs == null)
                return;
            // The keys are 3D rows, so the 3D links manager is fetched once and used for every
            // pair.
            DataLinksManager pLm = PnP3dInterop.Get3dLinksManager();
            foreach (KeyValuePair<int, int> pair in pairs)
                AddErrors(rule, drawings, pLm, pair.Key, pair.Value, dwgIds, newError);
        }

        /// <summary>
        /// Used when the query yields bare row ids; pLm decides whose objects, drawing guids, tags
        /// and class names are read.
        /// </summary>
        internal static void Report(ProjectRule rule, IAcPpValidationDrawingManager drawings, DataLinksManager pLm, PnPRowIdArray rowIds, List<int> dwgIds, Func<string, string, int, DrawingError> newError)
        {
            if (rowIds == null)
                return;
            foreach (int rowId in rowIds)
                AddErrors(rule, drawings, pLm, rowId, -1, dwgIds, newError);
        }

        private static void AddErrors(ProjectRule rule, IAcPpValidationDrawingManager drawings, DataLinksManager pLm, int rowId, int pidRowId, List<int> dwgIds, Func<string, string, int, DrawingError> newError)
        {
            // Only objects in dwgIds count; with null ids every object of the row counts, and a
            // row with no such objects adds no error.
            foreach (PpObjectId id in PnP3dInteropValidate.ObjectsInDrawings(rowId, pLm, dwgIds))
            {
                // The factory gets the rule's guid, the guid of the drawing holding this object
                // and the paired P&ID row, and returns the rule's own error type.
                DrawingError error = newError(rule.Guid, pLm.GetDrawingGuid(id.DwgId), pidRowId);
                error.ObjectId = id;
                // The tag is read as a 3D tag unless pLm is the P&ID links manager, so the display
                // name follows the side the row came from.
                error.DisplayName = PnP3dInteropValidate.GetTagByRowIdCommon(rowId, pLm, pLm != PnP3dInterop.GetPIDLinksManager());
                rule.OwnerManager.Errors.Add(error);
            }
            // The owner manager is notified once per row with the row's class name, after that
            // row's errors, whether or not any error was added.
            rule.OwnerManager.ProjectRuleItemNotify(drawings, (IAcPpProjectValidationRule)rule, pLm.GetObjectClassname(rowId));
        }
    }
}
