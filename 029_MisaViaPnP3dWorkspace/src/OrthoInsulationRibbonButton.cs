/*
 * Keeps the insulation split button in step with the PlantOrthoInsulationMode system variable and,
 * inside the ortho editor, keeps PlantInsulationDisplay consistent with that mode. The button is
 * set from the variable once on Initialized and again on each change of it. When display has to be
 * switched on during an insulation edit whose cube has not been marked as changed, a one-shot Idle
 * handler compares the drawing extents with a stored box. If they fall outside it, the handler
 * refits the cube through ReInitializeCube and then refreshes the shared OrthoCubeTextBoxData.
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
    public class OrthoInsulationRibbonButton : RibbonSplitButton
    {
        /// <summary>
        /// Menu macro IDs of the three children for insulation modes 0, 1 and 2.
        /// </summary>
        static string strOrthoInsulationNoMenuMacroID = "ID_Ortho_Insulation_No";
        static string strOrthoInsulationSolidMenuMacroID = "ID_Ortho_Insulation_Solid";
        static string strOrthoInsulationHiddenMenuMacroID = "ID_Ortho_Insulation_Hidden";
        /// <summary>
        /// The mode variable drives the button, and the display variable is switched to follow it
        /// inside the editor.
        /// </summary>
        static string strOrthoInsulationModeVar = "PlantOrthoInsulationMode";
        static string strInsulationDisplayVar = "PlantInsulationDisplay";
        /// <summary>
        /// Box that the drawing extents are compared against in AcadApp_Idle. Both corners start at
        /// the origin, so, for example, extents from (0,0,0) to (10,5,3) fall outside it and
        /// trigger a refit.
        /// </summary>
        private Point3d ExtMin{ get; set; } = Point3d.Origin;
        private Point3d ExtMax{ get; set; } = Point3d.Origin;

        public OrthoInsulationRibbonButton()
        {
            this.Initialized += OrthoInsulationRibbonButton_Initialized;
        }
        private void OrthoInsulationRibbonButton_Initialized(object sender, EventArgs e)
        {
            short orthoInsulationMode = (short)AcadApp.GetSystemVariable(OrthoInsulationRibbonButton.strOrthoInsulationModeVar);          
            //  Match the current value with ribbon button
            this.Current = FindCurrentButton(orthoInsulationMode);   // We keep the default as "No", all other actions will be system variable driven.
            // Every later system-variable change reaches the handler below, which filters by name.
            AcadApp.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
        }

        /// <summary>
        /// Ignores every variable except the insulation mode, compared case-insensitively. On a
        /// match it reselects the button. If ORTHOEDITOR is exactly 1, it turns display on when
        /// mode is above 0 and display is 0, or off when mode is 0 and display is above 0; other
        /// combinations leave display alone.
        /// </summary>
        private void AcadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            if (string.Compare(e.Name, OrthoInsulationRibbonButton.strOrthoInsulationModeVar, StringComparison.OrdinalIgnoreCase) == 0)
            {
                //  Update the control
                short orthoInsulationMode = (short)AcadApp.GetSystemVariable(OrthoInsulationRibbonButton.strOrthoInsulationModeVar);
                this.Current = FindCurrentButton(orthoInsulationMode);
                // Change insulation display status
                //  We only need update your interface when we are in Ortho Editor
                short orthoEditor = (short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["ORTHOEDITOR"].Value;
                if (orthoEditor == 1)
                {
                    short orthoInsulationDisplay = (short)AcadApp.GetSystemVariable(OrthoInsulationRibbonButton.strInsulationDisplayVar);
                    if (orthoInsulationDisplay == 0 && orthoInsulationMode > 0)
                    {
                        // True only during an INS edit with OrthoCubeTextBoxData available and
                        // CubeChanged false; in that case the cube is refitted on the next Idle
                        // pass.
                        bool isConduitModified = false;
                        PlantOrthoView curOrtho = Commands.OrthoView;
                        if (curOrtho != null)
                        {
                            if (curOrtho.commandType == UIUtils.EditType.INS)
                            {
                                OrthoCubeTextBoxData curData = PnPRibbonUI.orthoCubeControls as OrthoCubeTextBoxData;
                                if(curData != null)
                                {
                                    isConduitModified = !curData.CubeChanged;
                                }                               
                            }
                        }
                        // Display is switched on before the Idle handler is attached, so the refit
                        // runs after the display change.
                        AcadApp.SetSystemVariable(OrthoInsulationRibbonButton.strInsulationDisplayVar, 1);  // 1 (On)
                        if (isConduitModified)
                        {
                            // Each qualifying change adds one handler, and the handler removes
                            // itself on its first run.
                            AcadApp.Idle += new EventHandler(AcadApp_Idle);
                        }
                    }
                    else if (orthoInsulationDisplay > 0 && orthoInsulationMode == 0)
                    {
                        AcadApp.SetSystemVariable(OrthoInsulationRibbonButton.strInsulationDisplayVar, 0);  // 0 (Off)
                    }                    
                }
            }
        }

        /// <summary>
        /// Runs once per registration because it unhooks itself before doing anything. It refits
        /// only when the view is still an INS edit, the cube exists and its box lives in the active
        /// document's database, and the database extents are not inside ExtMin..ExtMax on every
        /// axis.
        /// </summary>
        private void AcadApp_Idle(object sender, EventArgs e)
        {
            AcadApp.Idle -= new EventHandler(AcadApp_Idle);
            PlantOrthoView curOrtho = Commands.OrthoView;
            if (curOrtho != null)
            {
                if (curOrtho.commandType == UIUtils.EditType.INS)
                {
                    Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube cube = curOrtho.OrthoCube;
                    if (cube != null)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Database curDb = cube.BoxId.Database;
                        if (curDb != null && curDb == AcadApp.DocumentManager.MdiActiveDocument.Database)
                        {
                            Point3d currentExtmin = curDb.Extmin;
                            Point3d currentExtmax = curDb.Extmax;
                            // Inside on all three axes means there is nothing to do; a single
                            // coordinate beyond the box, e.g. Extmax.X = 10 against ExtMax.X = 0,
                            // leads to a refit.
                            if (currentExtmin.X >= ExtMin.X && currentExtmin.Y >= ExtMin.Y && currentExtmin.Z >= ExtMin.Z
                                && currentExtmax.X <= ExtMax.X && currentExtmax.Y <= ExtMax.Y && currentExtmax.Z <= ExtMax.Z)
                            {
                            }
                            else
                            {                              
                                OrthoCubeTextBoxData curData = PnPRibbonUI.orthoCubeControls as OrthoCubeTextBoxData;
                                if (curData != null)
                                {

                                    Extents3d extents = new Extents3d(currentExtmin, currentExtmax);

                                    // The cube is rebuilt to the full drawing extents; CubeChanged
                                    // is then cleared, and UpdateOrthoCubeData copies the new size
                                    // into the ribbon values.
                                    cube.ReInitializeCube(extents);
                                    curData.CubeChanged = false;
                                    curData.UpdateOrthoCubeData();
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Same lookup as the hidden-line button: modes 0, 1 and 2 map to the no, solid and hidden
        /// IDs, and any other value or a missing child gives null.
        /// </summary>
        private RibbonCommandButton FindCurrentButton(short currentMode)
        {
            string targetMenuMacroId = string.Empty;
            switch (currentMode)
            {
                case 0:
                    targetMenuMacroId = OrthoInsulationRibbonButton.strOrthoInsulationNoMenuMacroID;
                    break;
                case 1:
                    targetMenuMacroId = OrthoInsulationRibbonButton.strOrthoInsulationSolidMenuMacroID;
                    break;
                case 2:
                    targetMenuMacroId = OrthoInsulationRibbonButton.strOrthoInsulationHiddenMenuMacroID;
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
