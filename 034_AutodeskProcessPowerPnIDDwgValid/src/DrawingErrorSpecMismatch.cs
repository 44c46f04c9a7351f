/*
 * Represents a material spec mismatch between a component and its line. The abstract base passes
 * the spec-mismatch rule Guid to DrawingError, sets the fix label, and lists three detail rows
 * from Name, Description, AssetSpec and LineSpec. The sealed basic and break variants differ only
 * in their action helper text and in whether FixErrorInheritProperty is set.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public abstract class DrawingErrorSpecMismatch : DrawingError
    {
        public DrawingErrorSpecMismatch(string drawingGuid)
            : base(LocalResources.IDS_CHILDREN_PID_SPECMISMATCHES, LocalResources.IDS_SPEC_MISMATCH_HELPER, Rules.SpecMismatch.Guid, drawingGuid)
        {
            FixedActionDisplayString = LocalResources.IDS_Inherit_line_spec_ACTION_DISPLAYNAME;
        }

        #region ValidationError Member Implementations

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // Built anew on each read; the rows come out as error type, then component spec,
                // then line spec.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                ValidationDetail detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_ERROR_TYPE;
                detail.Value = Name;
                detail.HelperString = Description;
                details.AddLast(detail);

                detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_COMPONENT_SPEC;
                // Spec values are plain strings and go into the row unchanged.
                detail.Value = AssetSpec;
                detail.HelperString = LocalResources.IDS_COMPONENT_MATERIAL_SPEC_HELPER;
                details.AddLast(detail);

                detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_LINE_SPEC;
                detail.Value = LineSpec;
                detail.HelperString = LocalResources.IDS_LINE_MATERIAL_SPEC_HELPER;
                details.AddLast(detail);

                return details;
            }
        }
        #endregion
    }

    public sealed class DrawingErrorSpecMismatchBasic : DrawingErrorSpecMismatch
    {
        public DrawingErrorSpecMismatchBasic(string drawingGuid) : base(drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_SpecMismatchBasic_ACTION_HELPER;
            // Gives the fix the property name Spec to inherit; the break variant leaves it unset.
            FixErrorInheritProperty = "Spec";
        }
    }

    public sealed class DrawingErrorSpecMismatchBreak : DrawingErrorSpecMismatch
    {
        public DrawingErrorSpecMismatchBreak(string drawingGuid) : base(drawingGuid)
        {
            // Sets only its helper text and leaves FixErrorInheritProperty untouched.
            ActionHelperString = LocalResources.IDS_SpecMismatchBreak_ACTION_HELPER;
        }
    }
}
