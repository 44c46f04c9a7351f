using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class ClassBooleanAddingClass : BaseDefinitionClass
    {
        /// <summary>
        /// A class-level boolean is a table attribute, not a column, so the common column
        /// attributes do not apply.
        /// </summary>
        protected override void SetCommonProperties()
        {
            // Don't do anything since it doesn't have these  attributes
        }

        protected override void SetUncommonProperties()
        {
            // Written as a table attribute with default "false" and the class-boolean type marker.
            base.m_table.SetTableAttribute(base.m_sPropertyName, "false", "PnPClassBooleanType");
        }
    } // End class ClassBooleanAddingClass
} // End namespace
