using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Adds (or edits) a property of a class table in project setup: Initialize takes the table and names, then
    /// the column is made, its common attributes (display name) and its kind's own attributes are written.
    /// </summary>
    public abstract class BaseDefinitionClass
    {
        protected PnPTable m_table;
        protected PnPColumn m_column;
        protected string m_sPropertyName;
        protected string m_sDisplayName;
        protected EditProjectSettingsDlg m_parentForm;
        protected IWin32Window m_owner;
        protected bool m_b2d;
        protected bool m_bSuccess = true;

        /// <summary>Defines the property colName of table; nothing is written when Initialize turns it down.</summary>
        public void DefineProperties(PnPTable table, string colName, string displayName, EditProjectSettingsDlg parentForm, IWin32Window owner, bool b2d)
        {
            if (!Initialize(table, colName, displayName, parentForm, owner, b2d))
                return;
            CreateColumn();
            SetCommonProperties();
            SetUncommonProperties();
        }

        protected virtual bool Initialize(PnPTable table, string colName, string displayName, EditProjectSettingsDlg parentForm, IWin32Window owner, bool b2d)
        {
            m_table = table;
            m_sPropertyName = colName;
            m_sDisplayName = displayName;
            m_parentForm = parentForm;
            m_owner = owner;
            m_b2d = b2d;
            return true;
        }

        /// <summary>Makes the column; the kinds that keep a table attribute instead make none.</summary>
        protected virtual void CreateColumn()
        {
        }

        /// <summary>Writes the display name of the new column.</summary>
        protected virtual void SetCommonProperties()
        {
            if (!string.IsNullOrEmpty(m_sDisplayName) && m_table.AllColumns.Contains(m_sPropertyName))
                m_table.SetColumnAttribute(m_sPropertyName, PnPDatabase.DisplayNameAttribute, m_sDisplayName);
        }

        protected abstract void SetUncommonProperties();
    }
}
