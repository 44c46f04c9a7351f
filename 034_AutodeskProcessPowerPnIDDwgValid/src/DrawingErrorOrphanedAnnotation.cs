/*
 * Describes an annotation too far from its target, reported under the valid-annotations rule.
 * Details lists three rows: the error type, the project's allowed offset, and the measured offset.
 * Report readers can compare the last two side by side.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingErrorOrphanedAnnotation : DrawingError
    {
        public DrawingErrorOrphanedAnnotation(string drawingGuid) :
            base(LocalResources.IDS_CHILDREN_PID_ORPHANEDANNOTATIONS,
                 LocalResources.IDS_ORPHANEDANNOTATIONS_HELPER,
                 Rules.ValidAnnotations.Guid,
                 drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_OrphanedAnnotation_ACTION_HELPER;
            FixedActionDisplayString = LocalResources.IDS_Fix_ACTION_DISPLAYNAME;
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                // Error Type Detail
                ValidationDetail typeDetail = new ValidationDetail();
                typeDetail.Field = LocalResources.IDS_ERROR_TYPE;
                typeDetail.Value = LocalResources.IDS_CHILDREN_PID_ORPHANEDANNOTATIONS;
                typeDetail.HelperString = LocalResources.IDS_ORPHANEDANNOTATIONS_HELPER;
                details.AddLast(typeDetail);

                // Offset distance detail
                ValidationDetail allowedDistanceDetail = new ValidationDetail();
                allowedDistanceDetail.Field = LocalResources.IDS_ALLOWEDDISTANCE;
                // The allowed distance is read from the project's "PnId" part on every read, not
                // cached, so it follows project setting changes. It needs a current
                // PlantApplication project that has that part loaded.
                allowedDistanceDetail.Value = PlantApplication.ProjectPart("PnId").AnnotationOffsetDistance.ToString();
                allowedDistanceDetail.HelperString = LocalResources.IDS_ALLOWEDDISTANCE_HELPER;
                details.AddLast(allowedDistanceDetail);

                // Annotation-to-target distance detail
                ValidationDetail actualDistanceDetail = new ValidationDetail();
                actualDistanceDetail.Field = LocalResources.IDS_ACTUALDISTANCE;
                // OffsetToTarget comes from the base error and is shown with the default ToString
                // format, the same format used for the allowed distance above.
                actualDistanceDetail.Value = OffsetToTarget.ToString();
                actualDistanceDetail.HelperString = LocalResources.IDS_ACTUALDISTANCE_HELPER;
                details.AddLast(actualDistanceDetail);

                return details;
            }
        }
    }
}
