/*
 * Shows a calculated-property dialog for a table column, using the project's display names for the
 * class and column when they can be found. When the user accepts, the dialog's column is taken as
 * the result, and the column is later marked read-only.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class CalcPropertyAddEditClass : BaseDefinitionClass
    {
        protected override bool Initialize(PnPTable table,
                            string colName,
                            string displayName,
                            EditProjectSettingsDlg parentForm,
                            IWin32Window owner,
                            bool b2d)
        {
            base.Initialize(table, colName, displayName, parentForm, owner, b2d);

            // When m_parentForm is null after base initialization, no dialog is shown and false is
            // returned.
            if (m_parentForm == null)
            {
                return false;
            }

            string sClassName = table.Name;

            // With b2d set, names come from the P&ID project part; otherwise they come from the
            // piping part.
            string sPartName = (b2d ? "PnId" : "Piping");

            // If the part is null, the raw table name and the given display name go to the dialog
            // unchanged.
            Project project = PlantApplication.ProjectPart(sPartName);
            if (project != null)
            {
                // Set the display name of the table
                sClassName = project.GetClassDisplayName(table.Name);

                // Set the display name of the column (already set for the edit case)
                if (String.IsNullOrEmpty(displayName))
                {
                    displayName = project.GetColumnDisplayName(table, colName);
                }
            }

            CalcPropertyDlg dlg = new CalcPropertyDlg(table, sClassName, colName, displayName);
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(parentForm.Handle, dlg) == true)
            {
                m_column = dlg.Column;
                m_bSuccess = true;
                return true;
            }
            
            // m_bSuccess records the outcome, so SetUncommonProperties writes isReadOnly only
            // after an accepted dialog.
            m_bSuccess = false;
            return false;
        }

        protected override void SetUncommonProperties()
        {
            if (m_bSuccess)
            {
                m_table.SetColumnAttribute(m_sPropertyName, "isReadOnly", "true");
            }
        }
        
    } // End class
} // End namespace
