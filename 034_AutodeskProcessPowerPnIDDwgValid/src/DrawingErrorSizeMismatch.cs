/*
 * Represents a size mismatch between a component and its line. The abstract base passes the
 * size-mismatch rule Guid to DrawingError, sets the fix label, and exposes three detail rows built
 * from Name, Description, AssetSize and LineSize. The two sealed variants differ only in their
 * action helper text and in whether FixErrorInheritProperty is set.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public abstract class DrawingErrorSizeMismatch : DrawingError
    {
        public DrawingErrorSizeMismatch(string drawingGuid)
            : base(LocalResources.IDS_CHILDREN_PID_SIZEMISMATCHES, LocalResources.IDS_SIZE_MISMATCH_HELPER, Rules.SizeMismatch.Guid, drawingGuid)
        {
            FixedActionDisplayString = LocalResources.IDS_Inherit_line_size_ACTION_DISPLAYNAME;
        }

        #region ValidationError Member Implementations

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // Rebuilt on every read, always in the same order: error type, component size,
                // line size.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                ValidationDetail detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_ERROR_TYPE;
                detail.Value = Name;
                detail.HelperString = Description;
                details.AddLast(detail);

                detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_COMPONENT_SIZE;
                // AssetSize and LineSize are already strings, so ToString hands back the stored
                // text unchanged.
                detail.Value = AssetSize.ToString();
                detail.HelperString = LocalResources.IDS_COMPONENT_SIZE_HELPER;
                details.AddLast(detail);

                detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_LINE_SIZE;
                detail.Value = LineSize.ToString();
                detail.HelperString = LocalResources.IDS_LINE_SIZE_HELPER;
                details.AddLast(detail);

                return details;
            }
        }
        #endregion
    }

    public sealed class DrawingErrorSizeMismatchBasic : DrawingErrorSizeMismatch
    {
        public DrawingErrorSizeMismatchBasic(string drawingGuid) : base(drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_SizeMismatchBasic_ACTION_HELPER;
            // Names the property the fix inherits; the reducer variant below leaves it unset.
            FixErrorInheritProperty = "Size";
        }
    }

    public sealed class DrawingErrorSizeMismatchReducer : DrawingErrorSizeMismatch
    {
        public DrawingErrorSizeMismatchReducer(string drawingGuid) : base(drawingGuid)
        {
            // Sets only its helper text and leaves FixErrorInheritProperty alone, unlike the basic
            // variant.
            ActionHelperString = LocalResources.IDS_SizeMismatchReducer_ACTION_HELPER;
        }
    }
}
