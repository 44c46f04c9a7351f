/*
 * Supplies the detail text for a duplicated-tag validation error on an object in the P&ID model.
 * Details assembles one ValidationDetail from resource strings: a title, the rule description, and
 * a helper string pairing a class display name with DisplayName. The class display name joins
 * ClassName with the subtype of the row that ObjectId resolves to through the P&ID links manager.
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
    public partial class DuplicatedPIDTagsError : DrawingError
    {
        /// <summary>
        /// Given by ref to BuildErrorClassDisplayName, so each read of Details may overwrite it.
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

                    DataLinksManager pnIDManager = PnP3dInterop.GetPIDLinksManager();
                    string groupInfo;
                    string subtype = PnP3dInteropValidate.GetSubType(pnIDManager.FindAcPpRowId(ObjectId));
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
                // Only reached when a step above threw; the exception is dropped and Details
                // yields null.
                return null;
            }
        }
    }
}
