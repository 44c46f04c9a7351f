/*
 * Explains an excess-nozzles validation error by counting how many more nozzles an equipment item
 * owns in the 3D model than its P&ID counterpart. Details resolves ObjectId to a 3D row, reads
 * that row's tag, and finds the P&ID item with the same tag. It then counts the rows each model
 * links to its equipment through AssetOwnership, with the equipment as Owner. The difference fills
 * the helper string of one ValidationDetail; any exception yields null.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.DataObjects;
using System;

namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class ExcessNozzlesError : DrawingError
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
                    generalInformation.Value = RuleUtils.ResourceString(ResourcesIndex.EXCESSNOZZLES_INFO_ERROR);

                    DataLinksManager manager3D = PnP3dInterop.Get3dLinksManager();
                    DataLinksManager managerPID = PnP3dInterop.GetPIDLinksManager();

                    int linkedEquipment3DId = manager3D.FindAcPpRowId(ObjectId);
                    string equipment3Dtag = PnP3dInteropValidate.Get3DTagByRowId(linkedEquipment3DId);
                    // The P&ID equipment is found through the 3D tag text, not through a shared
                    // id.
                    int equipmentPIDid = PnP3dInterop.FindTaggedItemInPID(equipment3Dtag, string.Empty);

                    //Nozzles in PnP3D
                    PnPRowIdArray nozzles3D = manager3D.GetRelatedRowIds("AssetOwnership", "Owner", linkedEquipment3DId, "Owned");
                    PnPRowIdArray nozzlesPID = managerPID.GetRelatedRowIds("AssetOwnership", "Owner", equipmentPIDid, "Owned");

                    // The result is 3D minus P&ID: 5 nozzles in 3D and 3 in P&ID gives 2. It can
                    // be zero or negative if the counts come out the other way.
                    int nozzlesDiff = nozzles3D.Count - nozzlesPID.Count;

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
