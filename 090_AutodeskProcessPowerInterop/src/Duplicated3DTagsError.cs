/*
 * Supplies the detail text for a duplicated-tag validation error on an object in the 3D model.
 * Reading Details builds one ValidationDetail from resource strings: a title, the rule
 * description, and a helper string that combines a class display name with the error's
 * DisplayName. The class display name comes from ClassName plus the subtype of the row that
 * ObjectId maps to in the 3D links manager.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.PnIDDataLinks;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using System;

namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class Duplicated3DTagsError : DrawingError
    {
        /// <summary>
        /// Passed by ref when the display name is built, so reading Details can change this field.
        /// </summary>
        public string ClassName;
        public int GroupId = 0;

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                try
                {
                    LinkedList<ValidationDetail> errorDetails = new LinkedList<ValidationDetail>();

                    ValidationDetail generalInformation = new ValidationDetail();
                    generalInformation.Field = RuleUtils.ResourceString(ResourcesIndex.ErrorTitle);
                    generalInformation.Value = RuleUtils.ResourceString(ResourcesIndex.CHECK08_RULE_DESCRIPTION);

                    DataLinksManager threeMLinksManager = PnP3dInterop.Get3dLinksManager();
                    string groupInfo;
                    string subtype = PnP3dInteropValidate.GetSubType(threeMLinksManager.FindAcPpRowId(ObjectId));
                    groupInfo = RuleUtils.BuildErrorClassDisplayName(ref ClassName, subtype);
                    string duplicatedTagName = DisplayName;
                    generalInformation.HelperString = string.Format(RuleUtils.ResourceString(ResourcesIndex.Check08DuplicatedDataInformation),
                        groupInfo, duplicatedTagName);

                    errorDetails.AddLast(generalInformation);

                    return errorDetails;
                }
                catch (Exception)
                {
                }
                // Reached only after an exception; callers get null, not an empty list.
                return null;
            }
        }
    }
}
