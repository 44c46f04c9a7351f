/*
 * Serves as the AutoCAD extension application that keeps the dynamic tool palettes in line with
 * the current project and spec. Initialize subscribes to the project-opened and Idle events, and
 * Terminate unsubscribes them. Opening a project sets IsProjectChanged. When dynamic palettes are
 * on, the Idle handler rebuilds palettes only if the project or current spec changed and the
 * palette set is visible and relevant. Its static fields are shared with Commands, which sets
 * IsDynamicTP and clears LastSpecInDynamicToolPalette.
 */
using System;
using ACETLIST = Autodesk.AutoCAD.EditorInput;
using ACCOCOAX = Autodesk.AutoCAD.Colors;
using ACCOGEOM = Autodesk.AutoCAD.Geometry;
using ACCODBMG = Autodesk.AutoCAD.DatabaseServices;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using ACCOCOMP = Autodesk.AutoCAD.Runtime;
using ACAPLIC = Autodesk.AutoCAD.ApplicationServices;
using ACERINST = Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using System.Xml.XPath;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    // This class is instantiated by AutoCAD once the app is loaded
    public class SpecUIApp : IExtensionApplication
    {
        /// <summary>
        /// Compared with Setting.CurrentSpec, ignoring case. It is set only after the palette is
        /// created successfully, so a failed build is retried on later idle events.
        /// </summary>
        public static string LastSpecInDynamicToolPalette = String.Empty; //Last used sepcification name to update tool palette
        public static bool IsProjectChanged; //set when new project or new subproject is created.        
        /// <summary>
        /// Null means the environment variable has not been read yet. The first idle event reads
        /// it.
        /// </summary>
        public static bool? IsDynamicTP = null;
        public static string LastDwgName = String.Empty;
        public static bool IsLastDwg3d = false;

        public static UISettings Setting = new UISettings();

        static SpecUIApp()
        {
            // Runs once before the class is first used.
            SpecCheckConfiguration.IsUpdateCheckInAction = false;
        }

        public void Initialize()
        {
            try
            {
                PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
                CadApp.Idle += new EventHandler(AcadApp_Idle);

                // Any exception is swallowed, and every statement after the one that throws is
                // skipped.
                PnPSpecUIHelper.P3dSpecChecker = new PnP3dSpecChecker();
            }
            catch (System.Exception)
            {
                // Sanitizing the exception information
            }
        }

        public void Terminate()
        {
            try
            {
                // Removing a new delegate instance works because delegate equality compares target
                // and method.
                PlantApplication.CurrentProjectOpenedEvent -= new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);                
                CadApp.Idle -= new EventHandler(AcadApp_Idle);
            }
            catch (System.Exception)
            {
                // Sanitizing the exception information
            }
        }

        /// <summary>handler for current project open event.</summary>
        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            // IsProjectChanged is consumed by the idle handler, not here.
            PnPSpecCheckTrayItem.LastUpdateTimeStamp = PnPSpecUIHelper.GetProjectEnvUpdateTimeStamp();
            IsProjectChanged = true;
        }

        private void AcadApp_Idle(object sender, EventArgs e)
        {
            if (IsDynamicTP == null)
            {
                IsDynamicTP = PnP3dSpecUIHelper.IsDynamicTPEnvVarOn();
            }

            if (!IsDynamicTP.Value)
                return;

            // These cheap flag checks come before IsNeedingUpdate, which queries system variables
            // and palette state.
            if (!IsProjectChanged && !IsSpecChanged)
                return;

            if (!IsNeedingUpdate())
                return;            

            // A project change also rebuilds the instrument and pipe-support palettes and
            // activates the project's palette group. A spec change alone rebuilds only the spec
            // palette.
            if (IsProjectChanged)
            {
                UpdateDynamicInstrumentsPalette();
                UpdateDynamicPipeSupportsPalette();
            }

            UpdateDynamicToolPalette();

            if (IsProjectChanged)
                SetActivePaletteGroup();

            // This is reached only when IsNeedingUpdate returns true. Otherwise the flag stays
            // set, and the rebuild waits until the palette is visible.
            IsProjectChanged = false;
        }

        //Only user able to add P&ID support, today the others part is added programatically.
        private bool SetActivePaletteGroup()
        {
            // Group names come from the "PnId" project part. The method returns false when that
            // part is missing or not loaded.
            Project project = PlantApplication.ProjectPart("PnId");
            if (project == null || !project.Isloaded())
                return false;

            string targetPalette = string.Empty;
            // Plant 3D uses the piping group name, and other products use the P&ID group name.
            if (ProductInfo.isProductPlant3D())
            {
                targetPalette = project.ToolPaletteGroupNameForPiping;
            }
            else
            {
                targetPalette = project.ToolPaletteGroupNameForPnid;
            }

            // An empty group name leaves the active group unchanged but still returns true.
            if (string.IsNullOrEmpty(targetPalette))
                return true;//No refered palette group will populate nothing.

            return CommonUIUtils.setActivePaletteGroup(targetPalette);
        }

        /// <summary>
        /// When updating tool palette will wipe out the 
        /// existing tool palette and the error garmet message
        /// might appear.
        /// </summary>
        private bool IsNeedingUpdate()
        {
            //If Tool Palette Set is not open, we should not update it.
            if (!IsToolPaletteVisible)
            {
                return false;
            }

            // A rolled-up palette set is not rebuilt.
            if (CommonUIUtils.IsToolPaletteSetRollup())
                return false;
            
            //if curr active tool palette is 3D Piping group, we should update it always.
            if (String.Compare(CommonUIUtils.getActivePaletteGroup(), LocalResources.IDS_TP_3D_PIPING_GROUP, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // When the 3D piping group is active, an update happens whatever drawing is open.
                return true;
            }

            Document doc = CadApp.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            // Caches the drawing type by name, ignoring case. For example, switching from A.dwg to
            // B.dwg calls IsCurrentDrawingP3D again, while repeated idle events in B.dwg reuse
            // IsLastDwg3d.
            if (String.Compare(doc.Name, LastDwgName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                LastDwgName = doc.Name;
                IsLastDwg3d = CommonUIUtils.IsCurrentDrawingP3D();
            }

            return IsLastDwg3d;
        }

        /// <summary>Checks whether the Tool Palette is visible or not.</summary>
        private bool IsToolPaletteVisible
        {
            get
            {
                // Only a TPSTATE value of 1 counts as visible, and any other value returns false.
                if ( Convert.ToInt32(CadApp.GetSystemVariable("TPSTATE")) == 1)
                {
                    return true;
                }

                return false;
            }
        }

        private bool IsSpecChanged
        {
            get
            {
                // For example, "ABC" and "abc" count as unchanged, while an empty last spec with a
                // non-empty current spec counts as changed.
                return string.Compare(SpecUIApp.LastSpecInDynamicToolPalette, Setting.CurrentSpec, StringComparison.OrdinalIgnoreCase) != 0;
            }
        }

        public static void UpdateDynamicPipeSupportsPalette()
        {
            try
            {
                // Exceptions are swallowed, so a failed palette build leaves the caller running.
                PnP3dSpecUIHelper.CreateDynamicPipeSupportsPalette();
            }
            catch
            {
            }
        }

        public static void UpdateDynamicInstrumentsPalette()
        {
            try
            {
                // Exceptions are swallowed, so a failed palette build leaves the caller running.
                PnP3dSpecUIHelper.CreateDynamicInstrumentsPalette();
            }
            catch
            {
            }
        }

        private void UpdateDynamicToolPalette()
        {
            string strCurrentSpec = Setting.CurrentSpec;
            // With no current spec, neither the palette nor LastSpecInDynamicToolPalette is
            // touched.
            if (string.IsNullOrEmpty(strCurrentSpec))
                return;

            //Create new one
            try
            {
                PnP3dSpecUIHelper.CreateDynamicPaletteFromSpec(strCurrentSpec);
                // If creation throws, this line is skipped, so IsSpecChanged stays true for the
                // next idle pass.
                LastSpecInDynamicToolPalette = strCurrentSpec;
            }
            catch
            {
            }
        }
    }
}
