/*
 * Adds a boolean property column to a plant table. It creates a bool-typed PnPColumn and appends
 * it to the table, then tags the column with a default value of "false" and the PnPBooleanType
 * type.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class BooleanAddingClass : BaseDefinitionClass
    {
        protected override void CreateColumn()
        {
            base.m_column = new PnPColumn(base.m_sPropertyName, typeof(bool), 0);
            base.m_table.Columns.Add(base.m_column);
        }

        protected override void SetUncommonProperties()
        {
            base.m_table.SetColumnAttribute(base.m_sPropertyName, "value", "false");
            base.m_table.SetColumnAttribute(base.m_sPropertyName, "type", "PnPBooleanType");
        }
    } // End class
} // End namespace
