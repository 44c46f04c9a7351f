/*
 * Initialize shows PickListDlg modally and records the outcome together with the chosen list's
 * name. CreateColumn adds a text column of the default string length. SetUncommonProperties tags
 * that column with the list's name, its default value and the picklist type, but only when the
 * dialog returned OK.
 */
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Adds a selection-list property: the selection list dialog picks the list and its default value, then a text
    /// column is made and tagged with the list's name.
    /// </summary>
    public class SelectionListAddingClass : BaseDefinitionClass
    {
        protected PickListDlg m_dlg;
        protected DialogResult dr = DialogResult.Cancel;
        protected string sSelectionList = string.Empty;

        protected override bool Initialize(PnPTable table, string colName, string displayName, EditProjectSettingsDlg parentForm, IWin32Window owner, bool b2d)
        {
            base.Initialize(table, colName, displayName, parentForm, owner, b2d);
            m_dlg = new PickListDlg(b2d, table, colName);
            m_dlg.Initialize(parentForm);
            m_dlg.SetPropertyNameLabel(string.IsNullOrEmpty(displayName) ? colName : displayName);
            // Inside AutoCAD, the dialog is shown modal to the parent's window handle; otherwise
            // it is shown on its own. Both calls return a bool?.
            bool? ok = parentForm != null
                ? Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(parentForm.Handle, m_dlg)
                : m_dlg.ShowDialog();
            // Only true counts as OK; false or null becomes Cancel.
            dr = ok == true ? DialogResult.OK : DialogResult.Cancel;
            // The list name is read even on Cancel, but it is used only after OK.
            sSelectionList = m_dlg.GetSelectionList();
            return dr == DialogResult.OK;
        }

        protected override void CreateColumn()
        {
            m_column = new PnPColumn(m_sPropertyName, typeof(string), PnPDatabase.DefaultStringValueLength);
            m_table.Columns.Add(m_column);
        }

        protected override void SetUncommonProperties()
        {
            // After a cancelled dialog, the column keeps no picklist attributes.
            if (dr == DialogResult.OK)
            {
                m_table.SetColumnAttribute(m_sPropertyName, "pickListName", sSelectionList);
                m_table.SetColumnAttribute(m_sPropertyName, "value", m_dlg.GetSelectionListValue());
                m_table.SetColumnAttribute(m_sPropertyName, "type", "PnPPickListType");
            }
        }
    }
}
