/*
 * Adds a numeric property column to a plant table. It creates a double-typed PnPColumn and appends
 * it to the table, then tags the column with an empty default value and the PnPNumberUnitType
 * type.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class NumericAddingClass : BaseDefinitionClass
    {
        protected override void CreateColumn()
        {
            base.m_column = new PnPColumn(base.m_sPropertyName, typeof(double), 0);
            base.m_table.Columns.Add(base.m_column);
        }

        protected override void SetUncommonProperties()
        {
            // An empty string is stored as the value, so the new column starts with no default
            // number.
            base.m_table.SetColumnAttribute(base.m_sPropertyName, "value", "");
            base.m_table.SetColumnAttribute(base.m_sPropertyName, "type", "PnPNumberUnitType");
        }
    } // End class NumericAddingClass
} // End namespace
