/*
 * Explains a missing-nozzles validation error by counting how many more nozzles the P&ID equipment
 * owns than the matching 3D equipment. Details maps ObjectId to a 3D row, takes its tag, and looks
 * up the P&ID item with that tag. It then counts the rows each model relates to its equipment
 * through AssetOwnership, from Owner to Owned. The count difference fills the helper string of one
 * ValidationDetail; if any step throws, Details returns null.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDDataLinks;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.DataObjects;
using System;

namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class MissingNozzlesError : DrawingError
    {
        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                try
                {
                    LinkedList<ValidationDetail> errorDetails = new LinkedList<ValidationDetail>();

                    ValidationDetail generalInformation = new ValidationDetail();
                    generalInformation.Field = RuleUtils.ResourceString(ResourcesIndex.ErrorTitle);
                    generalInformation.Value = RuleUtils.ResourceString(ResourcesIndex.MISSINGNOZZLES_INFO_ERROR);

                    DataLinksManager manager3D = PnP3dInterop.Get3dLinksManager();
                    DataLinksManager managerPID = PnP3dInterop.GetPIDLinksManager();

                    // ObjectId belongs to the 3D model; the P&ID side is reached only through the
                    // tag read from this row.
                    int linkedEquipment3DId = manager3D.FindAcPpRowId(ObjectId);
                    string equipment3Dtag = PnP3dInteropValidate.Get3DTagByRowId(linkedEquipment3DId);
                    int equipmentPIDid = PnP3dInterop.FindTaggedItemInPID(equipment3Dtag, string.Empty);

                    //Nozzles in PnP3D
                    PnPRowIdArray nozzles3D = manager3D.GetRelatedRowIds("AssetOwnership", "Owner", linkedEquipment3DId, "Owned");
                    PnPRowIdArray nozzlesPID = managerPID.GetRelatedRowIds("AssetOwnership", "Owner", equipmentPIDid, "Owned");

                    // This is the reverse of the excess check, P&ID minus 3D: 4 nozzles in P&ID
                    // and 1 in 3D gives 3.
                    int nozzlesDiff = nozzlesPID.Count - nozzles3D.Count;

                    generalInformation.HelperString =
                        string.Format(RuleUtils.ResourceString(ResourcesIndex.GENERIC_NOZZLES_NOTDIFFERENCES), nozzlesDiff);

                    errorDetails.AddLast(generalInformation);

                    return errorDetails;
                }
                catch (Exception)
                {
                }
                return null;
            }
        }
    }
}
