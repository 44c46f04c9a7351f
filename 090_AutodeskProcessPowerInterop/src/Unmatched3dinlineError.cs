/*
 * Builds the detail for a 3D inline object that has no P&ID match, using only 3D data. It finds
 * the row from the error's ObjectId and reads the class display name with subtype, the tag, the
 * nominal diameter, the spec and the line group tag. Missing values other than the tag are shown
 * as "?". These five values fill the UNMATCHED3DMODEL message, and an exception makes Details
 * return null.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using static Module1;

namespace Autodesk.ProcessPower.Interop
{
    public partial class Unmatched3dInlineError : DrawingError
    {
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
                    detail.Value = ResourceString(ValidationResourceType.UNMATCHED3DMODELINFO);

                    DataLinksManager modelLinksManager = PnP3dInterop.Get3dLinksManager();
                    Assert(modelLinksManager);

                    PpObjectId modelId = ObjectId;
                    // The error's ObjectId names the 3D object, and every lookup below keys on
                    // this row.
                    int modelRowId = modelLinksManager.FindAcPpRowId(modelId);

                    string modelClassName = modelLinksManager.GetObjectClassname(modelRowId);
                    string subType = PnP3dInteropValidate.GetSubType(modelRowId);
                    string modelClassDisplayName = RuleUtils.BuildErrorClassDisplayName(ref modelClassName, subType);

                    string modelTag = PnP3dInteropValidate.Get3DTagByRowId(modelRowId);

                    // Null or empty becomes "?", because appending to null gives just "?".
                    string modelND = PnP3dInterop.Get3dNominalDiameter(modelRowId);
                    if (string.IsNullOrEmpty(modelND))
                    {
                        modelND += "?";
                    }
                    string modelSpec = PnP3dInterop.Get3dSpec(modelRowId);
                    if (string.IsNullOrEmpty(modelSpec))
                    {
                        modelSpec += "?";
                    }

                    // A model row is passed with the flag true, where P&ID rows elsewhere use
                    // false.
                    string lineGroupTag = PnP3dInteropValidate.LineGroupTag(modelRowId, true);
                    if (string.IsNullOrEmpty(lineGroupTag))
                    {
                        lineGroupTag += "?";
                    }
                   

                    // The arguments are class display, tag, diameter, spec and line group tag, in
                    // that order.
                    detail.HelperString = string.Format(
                        ResourceString(ValidationResourceType.UNMATCHED3DMODEL),
                        modelClassDisplayName,
                        modelTag,
                        modelND,
                        modelSpec,
                        lineGroupTag
                        );

                    details.AddLast(detail);
                    return details;

                }
                catch (Exception ex)
                {
                }
                // Reached only after an exception was caught.
                return null;
            }

        }

    }
}
