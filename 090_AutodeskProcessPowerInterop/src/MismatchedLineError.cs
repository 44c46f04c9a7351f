/*
 * Builds the one validation detail for a 3D object whose line link disagrees with a P&ID line.
 * Details finds the model row from the error's ObjectId through the 3D links manager and gathers
 * the class display name with its subtype, the tag, the nominal diameter and the spec. It then
 * reads the P&ID line group tag and drawing name for PidRowId and formats everything into one of
 * two helper messages. PidRowId must be set before Details is read, and any exception makes
 * Details return null instead of a list.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using static Module1;

namespace Autodesk.ProcessPower.Interop
{
    public partial class MismatchedLineError : DrawingError
    {
        /// <summary>
        /// Row id of the P&amp;ID object this model object is compared with; it stays 0 unless the
        /// caller sets PidRowId before reading Details.
        /// </summary>
        private int pidRowId;

        public int PidRowId
        {
            get { return pidRowId; }
            set { pidRowId = value; }
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                try
                {
                    LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();
                    Assert(details);
                    ValidationDetail detail = new ValidationDetail();
                    Assert(detail);

                    detail.Field = ResourceString(ValidationResourceType.PIDPROPNAME);
                    detail.Value = ResourceString(ValidationResourceType.MISMATCHEDLINK);


                    DataLinksManager modelLinksManager = PnP3dInterop.Get3dLinksManager();

                    DataLinksManager pidLinksManager = PnP3dInterop.GetPIDLinksManager();

                    Assert(modelLinksManager);
                    Assert(pidLinksManager);

                    PpObjectId modelId = ObjectId;
                    // The error's ObjectId names the 3D object, and its row id keys every 3D
                    // lookup below.
                    int modelRowId = modelLinksManager.FindAcPpRowId(modelId);

                    //get 3d errorobject info
                    string modelClassName = modelLinksManager.GetObjectClassname(modelRowId);
                    string subType = PnP3dInteropValidate.GetSubType(modelRowId);
                    // A subtype is appended in parentheses, so a class shown as "X" with subtype
                    // display "Y" becomes "X (Y)".
                    string modelClassDisplayName = RuleUtils.BuildErrorClassDisplayName(ref modelClassName, subType);

                    string modelTag = PnP3dInteropValidate.Get3DTagByRowId(modelRowId);

                    string modelND = PnP3dInterop.Get3dNominalDiameter(modelRowId);
                    // Appending to a null or empty string gives "?", so a missing diameter shows
                    // as "?" in the message.
                    if (string.IsNullOrEmpty(modelND))
                    {
                        modelND += "?";
                    }
                    string modelSpec = PnP3dInterop.Get3dSpec(modelRowId);
                    if (string.IsNullOrEmpty(modelSpec))
                    {
                        modelSpec += "?";
                    }

                    // The P&ID row is read with the flag false, as for every P&ID row in these
                    // errors; an empty result picks the message below.
                    string pidTag = PnP3dInteropValidate.LineGroupTag(pidRowId, false);
                    string pidDrawingName = PnP3dInteropValidate.DrawingNameFromRowId(pidRowId, pidLinksManager);
                    // With no P&ID line group tag, the NEWLINEGROUP message takes five arguments
                    // and no tag. Otherwise the message takes six, with pidTag placed just before
                    // the drawing name.
                    if (string.IsNullOrEmpty(pidTag))
                    {
                        detail.HelperString = string.Format(
                        ResourceString(ValidationResourceType.MISMATCHED_HELPER_NEWLINEGROUP), 
                        modelClassDisplayName,
                        modelTag,
                        modelND,
                        modelSpec,
                        pidDrawingName
                        );
                    }
                    else
                    {
                        detail.HelperString = string.Format(
                        ResourceString(ValidationResourceType.MISMATCHED_HELPER),
                        modelClassDisplayName,
                        modelTag,
                        modelND,
                        modelSpec,
                        pidTag,
                        pidDrawingName
                        );
                    }

                    details.AddLast(detail);
                    return details;

                }
                catch (Exception ex)
                {
                }
                // Reached only after an exception was caught, so callers get null rather than an
                // empty list.
                return null;
            }

        }

    }
    
}
