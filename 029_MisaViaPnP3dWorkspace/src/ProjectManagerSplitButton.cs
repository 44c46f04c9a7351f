/*
 * Ribbon split button that enables its project setup item only while a Plant project is open. On
 * Initialized it sets the state from the current project, then follows the project opened and
 * to-be-closed events. Each of these paths goes through SetPrjSetupBtnState.
 */
using Autodesk.AutoCAD.Ribbon;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.Windows;
using System.Windows.Markup;

using System;
using Autodesk.ProjectDataManager;
using Autodesk.ProcessPower.PnPProjectManager;

namespace MisaVia.PnP3dWorkspace
{
    public class ProjectManagerSplitButton : RibbonSplitButton
    {
        public ProjectManagerSplitButton() : base()
        {
            this.Initialized += new EventHandler(ProjectManagerSplitButton_Initialized);
        }

        void ProjectManagerSplitButton_Initialized(object sender, EventArgs e)
        {
            UpdateItemState();
            Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectOpenedEvent += new Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
            Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectToBeClosedEvent += new Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectToBeClosedEventHandler(PlantApplication_CurrentProjectToBeClosedEvent);
        }

        private void PlantApplication_CurrentProjectToBeClosedEvent()
        {
            this.SetPrjSetupBtnState(false);
        }

        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            this.SetPrjSetupBtnState(true);
        }

        private void SetPrjSetupBtnState(bool state)
        {
            // It is the additional button which is specified in ribbon Menu.
            // But it will be too dangerous to get the button by this index.
            if (this.Items.Count == 0)
                return;

            // The project setup item is taken by position as the fourth entry. An empty list
            // returns early, and an entry there that is not a RibbonCommandButton is left
            // untouched.
            RibbonCommandButton button = this.Items[3] as RibbonCommandButton;
            if (button == null)
                return;

            button.IsEnabled = state;
        }

        /// <summary>
        /// Sets the starting state from whether a project is already open, since no opened event
        /// arrives for a project that is already open.
        /// </summary>
        private void UpdateItemState()
        {
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
            {
                SetPrjSetupBtnState(false);
            }
            else
            {
                SetPrjSetupBtnState(true);
            }
        }
    }
}
