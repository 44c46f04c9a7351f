using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Adds a symbol-list property: a text column backed by the class's symbol picklist ("Class.Property"), made
    /// when missing and copied to the derived classes.
    /// </summary>
    public class SymbolListAddingClass : BaseDefinitionClass
    {
        protected override void CreateColumn()
        {
            m_column = new PnPColumn(m_sPropertyName, typeof(string), PnPDatabase.DefaultStringValueLength);
            m_table.Columns.Add(m_column);
        }

        protected override void SetUncommonProperties()
        {
            Project project = PlantApplication.ProjectPart(m_b2d ? "PnId" : "Piping");
            string sPicklist = ProjectManager.SymbolPicklists.PnPSymbolPicklistHelper.GetPicklistName(m_table.Name, m_sPropertyName);
            if (project != null && !project.Picklists.Contains(sPicklist))
                sPicklist = project.Picklists.Add(m_table.Name, m_sPropertyName, string.Empty).Name;
            m_table.SetColumnAttribute(m_sPropertyName, "pickListName", sPicklist);
            m_table.SetColumnAttribute(m_sPropertyName, "pickListType", Project.PicklistSymbol);
            m_table.SetColumnAttribute(m_sPropertyName, "type", "PnPPickListType");
            if (project != null)
                SymbolListUtility.copySymbolsList_NewProperty(project, m_table.Database, m_table.Name, m_sPropertyName);
        }
    }

    /// <summary>Edits a symbol-list property: the existing column keeps its name and display name and gets its picklist back when lost.</summary>
    public class SymbolListEditClass : SymbolListAddingClass
    {
        protected override void CreateColumn()
        {
            if (m_table.AllColumns.Contains(m_sPropertyName))
                m_column = m_table.AllColumns[m_sPropertyName];
        }

        protected override void SetCommonProperties()
        {
        }
    }

    /// <summary>
    /// Acquisition property kinds: the source of an acquired value is picked in the acquisition dialog, which the
    /// first commit does not hold; without a chosen source nothing is defined (Initialize turns it down).
    /// </summary>
    public class AcquisitionAddingClass : BaseDefinitionClass
    {
        protected override bool Initialize(PnPTable table, string colName, string displayName, EditProjectSettingsDlg parentForm, IWin32Window owner, bool b2d)
        {
            base.Initialize(table, colName, displayName, parentForm, owner, b2d);
            m_bSuccess = false;
            return false;
        }

        protected override void SetUncommonProperties()
        {
        }
    }

    public class AcquisitionEditClass : AcquisitionAddingClass
    {
    }

    /// <summary>
    /// Edits the class's bit flags (BitwiseFlagValue: bit 0 substitution, the others the supported standards); the
    /// flags dialog is not in the first commit, so the value is left as it is (Initialize turns it down).
    /// </summary>
    public class BitwiseFlagEditClass : AcquisitionAddingClass
    {
    }
}
