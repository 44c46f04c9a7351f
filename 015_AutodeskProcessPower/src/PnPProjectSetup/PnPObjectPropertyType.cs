/*
 * Lists the kinds of property the setup code handles. The last five names are aliases that share
 * values with earlier members; for example, PnPPickListProperty equals eSelectionList, which is 4.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>The kinds of class property project setup adds or edits (PropertyDefinitionFactory).</summary>
    public enum PnPObjectPropertyType
    {
        eString,
        eNumeric,
        eBoolean,
        eClassBoolean,
        eSelectionList,
        eSymbolList,
        eCalculated,
        eSelectionListEdit,
        eSymbolListEdit,
        eAcquisitionEdit,
        eAcquisition,
        eBitwiseFlagEdit,
        eCalculatedEdit,
        PnPPickListProperty = eSelectionList,
        PnPSymbolPicklistProperty = eSymbolList,
        PnPCalculatedProperty = eCalculated,
        PnPAcquisitionProperty = eAcquisition,
        PnPBitwiseFlagProperty = eBitwiseFlagEdit
    }
}
