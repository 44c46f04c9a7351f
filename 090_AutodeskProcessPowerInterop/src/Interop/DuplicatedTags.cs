/*
 * Two project validation rules report items that share a tag, one over the P&ID links manager and
 * one over the 3D links manager; their error types sit alongside them. Each rule asks
 * PnP3dInteropValidate.DuplicatedTags for every row whose tag another row also carries. It adds
 * one error per object of that row lying in the validated drawings, then notifies the owner
 * manager once per row with the tag. ProjectDrawingsOf turns the drawing manager into the project
 * drawings both rules use to choose drawing ids; without a drawing manager the ids stay null and
 * every drawing counts.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.ValidationRules;

namespace Autodesk.ProcessPower.Interop
{
    public partial class DuplicatedPIDTagsRule
    {
        /// <summary>
        /// Both duplicated tag rules share the CHECK08 description resource and differ only by guid
        /// and name.
        /// </summary>
        public DuplicatedPIDTagsRule()
            : base(RuleUtils.ResourceString(ResourcesIndex.CHECK08_RULE_DESCRIPTION), ConstGuid(), "Duplicated P&ID tags")
        {
        }

        /// <summary>
        /// Registration looks this guid up so it adds the rule only once, enables it and puts it in
        /// the P&amp;ID objects group.
        /// </summary>
        public static string ConstGuid()
        {
            return "PnP3dInterop.DuplicatedPIDTagsRule.Guid";
        }

        /// <summary>
        /// Reports every object, in the P&amp;ID drawings validated (all of them without a drawing manager), of an
        /// item whose tag another P&amp;ID item carries too.
        /// </summary>
        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            DataLinksManager pidManager = PnP3dInterop.GetPIDLinksManager();
            // Without a P&ID links manager the rule reports nothing at all.
            if (pidManager == null)
                return;
            List<int> dwgIds = drawings == null ? null : PnP3dInteropValidate.SelectedPIDDrawings(ProjectDrawingsOf(drawings));
            // Tags are compared ordinally, so case matters: rows 5 and 9 tagged P-101 both come
            // back, a lone row 12 tagged p-101 does not pair with them, and any tag holding a
            // question mark is skipped.
            foreach (KeyValuePair<int, string> item in PnP3dInteropValidate.DuplicatedTags(pidManager, false))
            {
                foreach (PpObjectId id in PnP3dInteropValidate.ObjectsInDrawings(item.Key, pidManager, dwgIds))
                {
                    // The error carries the drawing of this object, so a row with objects in two
                    // drawings yields one error in each.
                    OwnerManager.Errors.Add(new DuplicatedPIDTagsError(Name, Description, Guid, pidManager.GetDrawingGuid(id.DwgId))
                    {
                        ObjectId = id,
                        DisplayName = item.Value,
                        ClassName = pidManager.GetObjectClassname(item.Key)
                    });
                }
                // The owner manager is notified once per duplicated row with its tag, even when
                // none of that row's objects lies in the validated drawings.
                OwnerManager.ProjectRuleItemNotify(drawings, this, item.Value);
            }
        }

        /// <summary>
        /// The result is a new list with null entries dropped, so later changes to the drawing
        /// manager do not alter it.
        /// </summary>
        internal static ICollection<PnPProjectDrawing> ProjectDrawingsOf(IAcPpValidationDrawingManager drawings)
        {
            // A drawing manager of opened drawings has no project drawing for a drawing outside the project.
            return drawings.ProjectDrawings.Where(drawing => drawing != null).ToList();
        }
    }

    public partial class Duplicated3DTagsRule
    {
        public Duplicated3DTagsRule()
            : base(RuleUtils.ResourceString(ResourcesIndex.CHECK08_RULE_DESCRIPTION), ConstGuid(), "Duplicated 3D tags")
        {
        }

        public static string ConstGuid()
        {
            return "PnP3dInterop.Duplicated3DTagsRule.Guid";
        }

        /// <summary>Reports every object, in the 3D drawings validated, of an item whose tag another 3D item carries too.</summary>
        public override void SubEvaluate(IAcPpValidationDrawingManager drawings)
        {
            DataLinksManager modelManager = PnP3dInterop.Get3dLinksManager();
            if (modelManager == null)
                return;
            List<int> dwgIds = drawings == null ? null : PnP3dInteropValidate.Selected3dDrawings(DuplicatedPIDTagsRule.ProjectDrawingsOf(drawings));
            foreach (KeyValuePair<int, string> item in PnP3dInteropValidate.DuplicatedTags(modelManager, true))
            {
                foreach (PpObjectId id in PnP3dInteropValidate.ObjectsInDrawings(item.Key, modelManager, dwgIds))
                {
                    OwnerManager.Errors.Add(new Duplicated3DTagsError(Name, Description, Guid, modelManager.GetDrawingGuid(id.DwgId))
                    {
                        ObjectId = id,
                        DisplayName = item.Value,
                        ClassName = modelManager.GetObjectClassname(item.Key)
                    });
                }
                OwnerManager.ProjectRuleItemNotify(drawings, this, item.Value);
            }
        }
    }

    public partial class DuplicatedPIDTagsError
    {
        public DuplicatedPIDTagsError(string name, string description, string ruleGuid, string drawingGuid)
            : base(name, description, ruleGuid, drawingGuid)
        {
        }
    }

    public partial class Duplicated3DTagsError
    {
        public Duplicated3DTagsError(string name, string description, string ruleGuid, string drawingGuid)
            : base(name, description, ruleGuid, drawingGuid)
        {
        }
    }
}
