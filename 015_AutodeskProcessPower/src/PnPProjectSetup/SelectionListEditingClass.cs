/*
 * Edits an existing selection-list column instead of adding a new one. It reuses the table's
 * column of that name and, when the dialog result is OK, rewrites its pick-list name, value and
 * type.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataLinks.Base;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class SelectionListEditingClass : SelectionListAddingClass
    {
        protected override void CreateColumn()
        {
            // If no column has this name, m_column is not assigned here.
            if (m_table.AllColumns.Contains(m_sPropertyName))
            {
                m_column = m_table.AllColumns[m_sPropertyName];
            }
        }

        /// <summary>
        /// Empty override, so editing leaves the column's common attributes as they were.
        /// </summary>
        protected override void SetCommonProperties()
        {
            // Don't call base
        }

        protected override void SetUncommonProperties()
        {
            // dr, sSelectionList and m_dlg are inherited; any result other than OK changes no
            // attributes.
            if (dr == DialogResult.OK)
            {
                m_table.SetColumnAttribute(m_sPropertyName,   "pickListName", sSelectionList);
                m_table.SetColumnAttribute(m_sPropertyName,   "value",       m_dlg.GetSelectionListValue());
                m_table.SetColumnAttribute(m_sPropertyName,   "type",        "PnPPickListType");
            }
        }
    } // End class
} // End namespace
