/*
 * Builds the detail for a P&ID object and a 3D object whose classes differ. The model row comes
 * from ModelGroupId when set, or from the error's ObjectId. The 3D side supplies its class display
 * name with subtype and its tag; the P&ID side, read from PidRowId, supplies its class display
 * name and drawing name. These four values fill the MISMATCHEDTYPE_HELPER message, and any
 * exception makes Details return null.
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
    public partial class MismatchedTypeError : DrawingError
    {
        private int pidRowId;

        public int PidRowId
        {
            get { return pidRowId; }
            set { pidRowId = value; }
        }

        /// <summary>
        /// -1 marks ModelGroupId as unset, which sends Details to the ObjectId lookup.
        /// </summary>
        private int group3dId = -1;

        public int ModelGroupId
        {
            set { group3dId = value; }
            get { return group3dId; }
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
                    detail.Value = ResourceString(ValidationResourceType.MISMATCHEDTYPE);


                    DataLinksManager modelLinksManager = PnP3dInterop.Get3dLinksManager();

                    DataLinksManager pidLinksManager = PnP3dInterop.GetPIDLinksManager();
       
                    Assert(modelLinksManager);
                    Assert(pidLinksManager);
                    
                    int modelRowId;
                    // A set group id takes priority over the error's own object.
                    if (group3dId != -1)
                    {
                        modelRowId = group3dId;
                    }
                    else
                    {
                        PpObjectId modelId = ObjectId;
                        modelRowId = modelLinksManager.FindAcPpRowId(modelId);
                    }
                    //get 3d errorobject info
                    string modelClassName = modelLinksManager.GetObjectClassname(modelRowId);
                    string subType = PnP3dInteropValidate.GetSubType(modelRowId);
                    string modelClassDisplayName = RuleUtils.BuildErrorClassDisplayName(ref modelClassName, subType);

	                string modelTag = PnP3dInteropValidate.Get3DTagByRowId(modelRowId);

                    string pidClassName = pidLinksManager.GetObjectClassname(pidRowId);
                    // This lookup is cached and returns null after an exception, so an empty
                    // result falls back to the raw P&ID class name.
                    string pidClassDisplayName = RuleUtils.GetPIDClassDisplayName(pidClassName);
                    if(string.IsNullOrEmpty(pidClassDisplayName))
                    {
                        pidClassDisplayName = pidClassName;
                    }
                    string pidDrawingName = PnP3dInteropValidate.DrawingNameFromRowId(pidRowId, pidLinksManager);

                    // The arguments are in this order: 3D class display, 3D tag, P&ID class
                    // display, P&ID drawing name.
                    detail.HelperString = string.Format(
                        ResourceString(ValidationResourceType.MISMATCHEDTYPE_HELPER), 
                        modelClassDisplayName,
                        modelTag,
                        pidClassDisplayName,  
                        pidDrawingName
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
