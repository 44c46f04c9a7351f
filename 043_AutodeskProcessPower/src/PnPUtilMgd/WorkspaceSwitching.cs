/*
 * Dialog that lists the workspaces defined in the main customization file and, when OK is pressed
 * on a different entry, switches to it by setting WSCURRENT. The constructor reads WSCURRENT
 * first, because the list and the preselection compare against the current name and a label for
 * the active workspace built from it. The current workspace appears under that label, and the 3D
 * piping workspace is moved to the top. If the drawing belongs to the current project, the dialog
 * preselects a workspace that matches its project part, choosing by the project's standard for
 * P&ID parts.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPUtilMgd

{
    public partial class WorkspaceSwitching : Form
    {
        private CustomizationSection cs;
        private string CURRENTWORKSPACE;
        /// <summary>
        /// List label for the current workspace, made of its name followed by a resource suffix. A
        /// selection equal to this label means the user chose no change.
        /// </summary>
        private string activeWS;
        const string PRJPART_PNID = "PnId";
        const string STELLAWORKSPACE = "3D Piping";
        const string PIDPIPIMPERIALWS = "P&ID PIP";
        const string PIDPIPMETRICWS = "P&ID PIP";
        const string PIDISAIMPERIALWS = "P&ID ISA";
        const string PIDISOMETRICWS = "P&ID ISO";
        const string PIDDINMETRICWS = "P&ID DIN";
        const string PIDJISMETRICWS = "P&ID JIS-ISO";

        public WorkspaceSwitching()
        {
            InitializeComponent();
            // getData must run before InitializeListBox, because the list and the preselection use
            // CURRENTWORKSPACE and activeWS.
            getData();
            InitializeListBox();
        }

        /// <summary>
        /// Method for getting Data
        /// </summary>
        private void getData()
        {
            CURRENTWORKSPACE = (String)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
            activeWS = CURRENTWORKSPACE + Properties.Resources.IDS_ACTIVATEWORKSPACE;
        }

        /// <summary>
        /// Escape closes the form and reports the key as handled. Any other key returns false, so
        /// it goes on to normal handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handle escape
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initialize list box
        /// </summary>
        private void InitializeListBox()
        {
            // Clear the ListBox
            if (m_WorkspaceList.Items.Count > 0)
            {
                m_WorkspaceList.Items.Clear();
            }

            String menuName = (String)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("MENUNAME");
            // The .cuix extension is appended to the MENUNAME value to open the main customization
            // file.
            menuName = menuName + ".cuix";

            cs = new CustomizationSection(menuName);

            foreach (Workspace ws in cs.Workspaces)
            {
                // Add CurrentWorkspace-Active in the ListBox
                if (String.Compare(ws.Name, CURRENTWORKSPACE, StringComparison.Ordinal) == 0)
                {
                    // For example, if the current workspace is "3D Piping", its active label goes
                    // to index 0. Other workspaces keep their order from the file, and the piping
                    // workspace is always inserted at the top.
                    if (String.Compare(ws.Name, STELLAWORKSPACE, StringComparison.Ordinal) == 0)
                        m_WorkspaceList.Items.Insert(0, activeWS);
                    else
                        m_WorkspaceList.Items.Add(activeWS);
                }
                // Add Piping Design in the ListBox
                else if (String.Compare(ws.Name, STELLAWORKSPACE, StringComparison.Ordinal) == 0)
                    m_WorkspaceList.Items.Insert(0, STELLAWORKSPACE);
                //Add Design in the ListBox            
                else
                    m_WorkspaceList.Items.Add(ws.Name);                
            }
            // Set Current Workspace - Active as default
            string prjPart;
            string fileName;
            // Preselection happens only when the error count is zero and the part name matches
            // "pnid" or "piping", ignoring case; otherwise nothing is preselected.
            int errors = CheckDwgInProject.DoesCurrentDwgBelongtoCurrentProject(out prjPart, out fileName);
            if (errors == 0 && string.Compare(prjPart, "pnid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Set2DDefaultWorkspace();
            }

            else if (errors == 0 && string.Compare(prjPart, "piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Set3DDefaultWorkspace();
            }
            
        }

        /// <summary>
        /// Finds the pnid standard for existing project
        /// </summary>
        /// <returns></returns>
        private string GetPnidStandard()
        {
            // Reads the standard of the project's PnID part. An absent part yields an empty
            // string, which falls to the default case.
            Project prj = PlantInstance.PlantApplication.CurrentProject.ProjectParts["PnID"];

            if (prj != null)
                return prj.ProjectStandardAsString;

            return string.Empty;
        }

        /// <summary>
        /// Method to set Default workspace of 2D
        /// </summary>
        private void Set2DDefaultWorkspace()
        {
            // The lower-cased standard picks a workspace name. If the active label contains that
            // name, the label is selected instead, because the current workspace is listed only
            // under its label and not under its plain name. For example, standard "eIso_Metric"
            // with current workspace "P&ID ISO" selects activeWS.
            switch (GetPnidStandard().ToLower())
            {
                // PIP uses two standards names (for legacy reasons), check against both, P&ID PIP
                // is the catch-all for any pnid standard not explicitly checked for
                case "epip_imperial":
                case "epip_metric":
                    if(activeWS.Contains(PIDPIPIMPERIALWS)) 
                      m_WorkspaceList.SelectedItem = activeWS;
                    else
                      m_WorkspaceList.SelectedItem = PIDPIPIMPERIALWS;
                    break;

                case "eisa_imperial":
                     if (activeWS.Contains(PIDISAIMPERIALWS))
                      m_WorkspaceList.SelectedItem = activeWS;
                    else
                     m_WorkspaceList.SelectedItem = PIDISAIMPERIALWS;
                    break;

                case "eiso_metric":
                     if (activeWS.Contains(PIDISOMETRICWS))
                        m_WorkspaceList.SelectedItem = activeWS;
                    else
                        m_WorkspaceList.SelectedItem = PIDISOMETRICWS;
                    break;

                case "edin_metric":
                    if (activeWS.Contains(PIDDINMETRICWS))
                        m_WorkspaceList.SelectedItem = activeWS;
                    else
                        m_WorkspaceList.SelectedItem = PIDDINMETRICWS;
                    break;

                case "ejis_metric":
                    if (activeWS.Contains(PIDJISMETRICWS))
                        m_WorkspaceList.SelectedItem = activeWS;
                    else
                        m_WorkspaceList.SelectedItem = PIDJISMETRICWS;
                    break;

                default:
                    m_WorkspaceList.SelectedItem = PIDPIPIMPERIALWS;
                    break;
            }
        }

        /// <summary>
        /// Method to set Default workspace of 3D
        /// </summary>
        private void Set3DDefaultWorkspace()
        {
            // Follows the same rule as the 2D case: the active label is preferred when the piping
            // workspace is the current one.
            if (activeWS.Contains(STELLAWORKSPACE))
                m_WorkspaceList.SelectedItem = activeWS;
            else
                m_WorkspaceList.SelectedItem = STELLAWORKSPACE;
        }

        /// <summary>
        /// Event Handler for OK Button click
        /// </summary>
        private void m_Ok_Click(object sender, EventArgs e)
        {
           // With nothing selected, OK closes the dialog without changing the workspace.
           if (m_WorkspaceList.SelectedItem == null)
           {
               Close();
               return;
           }
           string selectedWorkspace = m_WorkspaceList.SelectedItem.ToString();
                // set the selected workspace as active
            if (String.Compare(selectedWorkspace, activeWS, StringComparison.Ordinal) == 0)
            {
                // Choosing the active label changes nothing, since that label is not itself a
                // workspace name.
                Close();
                return;
            }
            // Every entry other than the active label is a plain workspace name, so it can be
            // written to WSCURRENT directly to switch workspaces.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("WSCURRENT", selectedWorkspace);
            Close();
        }

        /// <summary>
        /// Event Handler for Cancel Button click
        /// </summary>
        private void m_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void WorkspaceSwitching_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
        }
    }
}
