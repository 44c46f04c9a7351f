/*
 * Builds the detail for a P&ID inline object that has no 3D match, using only P&ID data. It finds
 * the row from the error's ObjectId through the P&ID links manager and reads the class display
 * name, size, spec, tag and line group tag. Size and spec become "?" when empty, while the two
 * tags are passed as they are. These values fill the UNMATCHEDMODEL message, and an exception
 * makes Details return null.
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
    public partial class UnmatchedPIDInlineError : DrawingError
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
                    detail.Value = ResourceString(ValidationResourceType.UNMATCHEDMODELINFO);

                    DataLinksManager pidLinksManager = PnP3dInterop.GetPIDLinksManager();
                    Assert(pidLinksManager);

                    PpObjectId pidId = ObjectId;
                    // The error's ObjectId names a P&ID object here, so the P&ID links manager
                    // resolves the row.
                    int pidRowId = pidLinksManager.FindAcPpRowId(pidId);

                    string pidClassName = pidLinksManager.GetObjectClassname(pidRowId);
                    // This lookup is cached and returns null after an exception, so an empty
                    // result falls back to the raw class name.
                    string pidClassDisplayName = RuleUtils.GetPIDClassDisplayName(pidClassName);
                    if (string.IsNullOrEmpty(pidClassDisplayName))
                    {
                        pidClassDisplayName = pidClassName;
                    }
                    string pidSize = null;
                    string nd = string.Empty;
                    // The returned size string goes into the message, and an empty one becomes
                    // "?".
                    pidSize = PnP3dInterop.GetPIDSize(pidRowId, out nd);
                    if (string.IsNullOrEmpty(pidSize))
                    {
                        pidSize += "?";
                    }
                    string pidSpec = PnP3dInterop.GetPIDSpec(pidRowId);
                    if (string.IsNullOrEmpty(pidSpec))
                    {
                        pidSpec += "?";
                    }

                    string pidTag = PnP3dInteropValidate.GetPIDTagByRowId(pidRowId);
                    // The line group tag is read with the flag false, as for other P&ID rows, and
                    // is not replaced by "?", so an empty tag prints blank.
                    string lineGroupTag = PnP3dInteropValidate.LineGroupTag(pidRowId, false);

                    detail.HelperString = string.Format(
                        ResourceString(ValidationResourceType.UNMATCHEDMODEL), 
                        pidClassDisplayName,
                        pidTag,
                        pidSize,
                        pidSpec,
                        lineGroupTag);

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
