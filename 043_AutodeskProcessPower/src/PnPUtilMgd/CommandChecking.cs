/*
 * Gates plant commands by drawing type. It runs the project membership check in CheckDwgInProject,
 * then looks the command up in the list of commands refused for that drawing's project part. PnId
 * drawings refuse PnIDCmdArray entries, and Piping drawings refuse PipingCmdArray entries; both of
 * these show a dialog that can open a workspace switch. Misc, ortho and iso drawings refuse
 * entries from either list without any dialog.
 */
namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.Windows;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.PnPUtilMgd.Properties;
    using System;
    using System.Windows.Forms;
    
    using Application = Autodesk.AutoCAD.ApplicationServices.Application;
    
    public class CommandChecking
    {
        /// <summary>
        /// Commands refused while the drawing belongs to the PnId part. Case is ignored, so the
        /// mixed spellings here match any capitalization typed.
        /// </summary>
        private static string[] PnIDCmdArray = new string[]
        {
            "PLANTCOMPASSCTL",
            "PLANTCOMPASS",	
			"PlantPipeAdd",			
            "PlantFittingAdd",			
            "-PlantFittingAdd",			
            "PlantFittingRotate",			
            "PlantFittingMove",			
            "PlantConvertLineToPipe",			
            "PlantTag",			
            "PlantIsolate",			
            "PlantShowAll",	
            "PlantHide",	
            "PlantSubstitute",
            "PLANTPIPESLOPE",
            "PLANTCUSTOMPARTS",
			
            "PlantEquipmentCreate",			
            "-PlantEquipmentCreate", 
            "PlantEquipmentAttach", 
            "PlantEquipmentDetach", 
            "PlantEquipmentModify", 
            "-PlantEquipmentModify", 
            "PlantEquipmentInsert", 
            "PlantEquipmentConvert", 
			
            "PlantOffsetConnect",
            "PlantPlaceholderDisplay",
            "PLANTPIDLINELIST", 
            "PLANTORTHOCUBE",

            "PLANTQUICKISO",
            "PLANTISOADDMSG", 
            "PLANTISOADDINFO",
            "PLANTISOTBDRAWAREA", 
            "PLANTISOTBCLOSE", 
            "PLANTISOTBNORTHARROW", 
            "PLANTISOTBPLACETABLE",
            "PLANTISOTBTABLESETUP",
            "PLANTISOTBATTRIBUTESETUP",
            "PLANTISOTHEMESSETUP",

            "PlantSteelSetRep", 
            "PlantSteelCut", 
            "PlantSteelEdgeCut", 
            "PlantSteelMiter",
            "PlantSteelLengthen", 
            "PlantSteelTrim", 
            "PlantSteelExtend",	
            "PlantSteelRestore", 
            "PlantSteelEdit", 
            "PlantSteelGrid",
            "PlantSteelMember", 
            "PLANTSTEELPLATE", 
            "PLANTSTEELSTAIR", 
            "PLANTSTEELLADDER",
            "PLANTSTEELRAILING", 
            "PLANTSTEELFOOTING",
            "PLANTSTEELEXPLODE",
 
            "PLANTPIPESUPPORTADD",
            "PLANTPIPESUPPORTATTACH",
            "PLANTPIPESUPPORTDETACH",
            "PLANTPIPESUPPORTCONVERT",
            "SDNFEXPORT",

            "PLANTSTEELSETUPSTAIR",
            "PLANTSTEELSETUPLADDER",
            "PLANTSTEELSETUPRAILING",
            "PLANTSTEELSETUPFOOTAGE",
            "PLANTSTEELSELECTSHAPE",
            "PLANTSTEELAUDIT",
            "PLANTPARTCONVERT",
            "PLANTGRIPEDITMODE",
            "PlantScaleUp",
            "PlantScaleDown", 
            "PlantInventorEquipmentConvert",
            "PlantNozzleAdd",
            "PlantNozzleEdit",
            
             //Autodesk connection Point
            "PlantInsertAutodeskConnectionPoint",
            "PlantEditAutodeskConnectionPoint",
            "PlantRouteFromAutodeskConnectionPoint"
        };

        /// <summary>
        /// Commands refused in a Piping drawing; this list and the one above are both refused in
        /// misc, ortho and iso drawings.
        /// </summary>
        private static string[] PipingCmdArray = new string[]
        {
            "SLINE", 
            "SLEDIT", 
            "SLGROUP", 
            "SLGROUPEDIT", 
            "SLGROUPSELECT", 
            "SLINEORTHO", 
            "SLREGROUP",
            "PIDCONVERT",
            "PIDTAG",
            "PIDANNOTATE",
            "PIDEDITBLOCK"
        };

        /// <summary>
        /// Lower-cases both sides and compares them one entry at a time, so "plantpipeadd" matches
        /// "PlantPipeAdd". An empty list gives false.
        /// </summary>
        private static bool FindInvalidCommand(string cmdName, string[] strColl)
        {
            foreach (string tempStr in strColl)
            {
                if (string.Compare(tempStr.ToLower(), cmdName.ToLower(), StringComparison.Ordinal) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true to let the command run and false to block it. ret -1 blocks. ret 1 matches
        /// none of the branches, which all require 0, so it falls through to true, as does 0 with a
        /// part name not listed below.
        /// </summary>
        public static bool CommandCheckWarning(String cmdName)
        {
            String projectPart;
            String projectFile;
            int ret = CheckDwgInProject.DoesCurrentDwgBelongtoCurrentProject(out projectPart, out projectFile);
            if (ret == -1)
            {
                return false;
            }

            // Part names are compared ignoring case, so the "PnId" part name matches "pnid".
            if (ret == 0 && (String.Compare(projectPart, "pnid", StringComparison.OrdinalIgnoreCase) == 0))
            {
                bool found = FindInvalidCommand(cmdName, PnIDCmdArray);

                if (found)
                {
                    UnSupportedCommandDlg.ContentText = Resources.IDS_2DDRAWING_WARNING;
                    // The command stays blocked whether the user confirms or not. OK only opens
                    // the workspace switching dialog as a modal window.
                    if (UnSupportedCommandDlg.Show() == DialogResult.OK)
                    {
                        WorkspaceSwitching switchworkspace = new WorkspaceSwitching();
                        Application.ShowModalDialog(null, switchworkspace, true);
                    }

                    return false;
                }
                else
                {
                    return true;
                }

            }
            else if (ret == 0 && (String.Compare(projectPart, "piping", StringComparison.OrdinalIgnoreCase) == 0))
            {
                bool found = FindInvalidCommand(cmdName, PipingCmdArray);

                if (found)
                {
                    UnSupportedCommandDlg.ContentText = Resources.IDS_3DDRAWING_WARNING;
                    if (UnSupportedCommandDlg.Show() == DialogResult.OK)
                    {
                        WorkspaceSwitching switchworkspace = new WorkspaceSwitching();
                        Application.ShowModalDialog(null, switchworkspace, true);
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (ret == 0 && (String.Compare(projectPart, "misc", StringComparison.OrdinalIgnoreCase) == 0 ||
                                  String.Compare(projectPart, "ortho", StringComparison.OrdinalIgnoreCase) == 0 ||
                                  String.Compare(projectPart, "iso", StringComparison.OrdinalIgnoreCase) == 0))
            {

                bool foundpiping = FindInvalidCommand(cmdName, PipingCmdArray);
                bool foundpnid = FindInvalidCommand(cmdName, PnIDCmdArray);
                if (foundpiping || foundpnid)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Any other combination, including a successful project switch (ret 1), lets the
            // command run.
            return true;
        }
    }
}
