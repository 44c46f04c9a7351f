/*
 * Handles string properties by overriding two base hooks: one adds a text column to the target
 * table, the other tags that column with string attributes.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

using Autodesk.ProcessPower.PnP3dProjectParts;

using AcDbDb=Autodesk.AutoCAD.DatabaseServices;
namespace Autodesk.ProcessPower.PnPProjectSetup
{
	public class StringAddingClass : BaseDefinitionClass{
		
		#region Protected Methods
		// override the column creation
        protected override void CreateColumn()
		{
			// The column length comes from the database default, so this class gives no way to
			// size a string property individually.
			m_column= new PnPColumn( m_sPropertyName, typeof(String), PnPDatabase.DefaultStringValueLength);
			m_table.Columns.Add(m_column);		
		}

        protected override void SetUncommonProperties()
        {
            m_table.SetColumnAttribute(m_sPropertyName, "value", "");
            m_table.SetColumnAttribute(m_sPropertyName, "type", "PnPStringType");
        }

		#endregion
	}
}
