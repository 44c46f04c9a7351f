/*
 * Maps a property type value to a new definition object, so callers can pick adding or editing
 * behaviour by type alone and then work through the shared BaseDefinitionClass result.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class PropertyDefinitionFactory
    {
        /// <summary>
        /// Each call builds a new instance and nothing is cached, so the caller owns the returned
        /// object and any state it later holds.
        /// </summary>
        public static BaseDefinitionClass CreateDefinitionClass(PnPObjectPropertyType type)
        {
            switch(type)
            {
                case PnPObjectPropertyType.eString:
                    return new StringAddingClass();
                case PnPObjectPropertyType.eNumeric:
                    return new NumericAddingClass();
                case PnPObjectPropertyType.eBoolean:
                    return new BooleanAddingClass();
                case PnPObjectPropertyType.eClassBoolean:
                    return new ClassBooleanAddingClass();
                case PnPObjectPropertyType.eSelectionList:
                    return new SelectionListAddingClass();
                case PnPObjectPropertyType.eSymbolList:
                    return new SymbolListAddingClass();
                // Calculated properties use one class for both adding and editing; eCalculatedEdit
                // below returns the same type.
                case PnPObjectPropertyType.eCalculated:
                    return new CalcPropertyAddEditClass();
                case PnPObjectPropertyType.eSelectionListEdit:
                    return new SelectionListEditingClass();
                case PnPObjectPropertyType.eSymbolListEdit:  
                    return new SymbolListEditClass();
                case PnPObjectPropertyType.eAcquisitionEdit:
                    return new AcquisitionEditClass();
                case PnPObjectPropertyType.eAcquisition:
                    return new AcquisitionAddingClass();
                case PnPObjectPropertyType.eBitwiseFlagEdit:
                    return new BitwiseFlagEditClass();
                case PnPObjectPropertyType.eCalculatedEdit:
                    return new CalcPropertyAddEditClass();
                // Any type value not listed above yields null, so callers must check the result
                // before using it.
                default:
                    return null;
            }
        }
    }

}
