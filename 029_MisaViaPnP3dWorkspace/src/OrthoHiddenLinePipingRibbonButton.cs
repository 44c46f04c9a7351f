/*
 * Keeps the hidden-line split button showing the child that matches the PlantOrthoHiddenLineMode
 * system variable. Once the item raises Initialized, it hooks the application Idle event, and on
 * every Idle pass it reads the variable and sets Current to the matching child.
 */
using System;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dOrthoUtils;
using Util = Autodesk.ProcessPower.Ortho.Util;
using Builder = Autodesk.ProcessPower.Ortho.GeomBuilder;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PlantInstance;
using Proj = Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.ApplicationServices;


namespace MisaVia.PnP3dWorkspace
{
    public class OrthoHiddenLinePipingRibbonButton : RibbonSplitButton
    {
        /// <summary>
        /// Menu macro IDs of the three children for modes 0, 1 and 2, matched case-insensitively
        /// against each child's MenuMacroId.
        /// </summary>
        static string strOrthoNoHiddenLinesMenuMacroID = "ID_Ortho_No_Hidden_Lines";
        static string strOrthoHiddenLinePipingMenuMacroID = "ID_Ortho_Hidden_Line_Piping";
        static string strAllHiddenLinesMenuMacroID = "ID_Ortho_All_Hidden_Lines";

        public OrthoHiddenLinePipingRibbonButton()
        {
            this.Initialized += OrthoHiddenLinePipingRibbonButton_Initialized;
        }

        private void OrthoHiddenLinePipingRibbonButton_Initialized(object sender, EventArgs e)
        {
            //  hook up idle event. We only need to handle button update on idle event.
            AcadApp.Idle += new EventHandler(AcadApp_Idle);
        }

        private void AcadApp_Idle(object sender, EventArgs e)
        {
            //  We need to update button status everytime when we enter ORTHO editor.
            this.Current = FindCurrentButton();
        }

        /// <summary>
        /// Maps mode 0, 1 or 2 to a macro ID and returns the first RibbonCommandButton child with
        /// that ID. Any other mode leaves the target empty, and when no child matches, null is
        /// returned and assigned to Current.
        /// </summary>
        private RibbonCommandButton FindCurrentButton()
        {
            string targetMenuMacroId = string.Empty;
            short orthoHiddenLinesMode = (short)AcadApp.GetSystemVariable("PlantOrthoHiddenLineMode");
            switch (orthoHiddenLinesMode)
            {
                case 0:
                    targetMenuMacroId = OrthoHiddenLinePipingRibbonButton.strOrthoNoHiddenLinesMenuMacroID;
                    break;
                case 1:
                    targetMenuMacroId = OrthoHiddenLinePipingRibbonButton.strOrthoHiddenLinePipingMenuMacroID;
                    break;
                case 2:
                    targetMenuMacroId = OrthoHiddenLinePipingRibbonButton.strAllHiddenLinesMenuMacroID;
                    break;
            }

            //  Find out the corresponding button
            foreach (RibbonItem item in Items)
            {
                RibbonCommandButton rci = item as RibbonCommandButton;
                if (rci != null)   // RibbonButtons are all RibbonCommandButton object
                {
                    if (string.Compare(rci.MenuMacroId, targetMenuMacroId, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return rci;
                    }
                }
            }
            return null;
        }
    }
}
