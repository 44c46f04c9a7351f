/*
 * Assigns localized tooltip text to the parameters of accessory datasets, decides which skirt, lug
 * and saddle parameters should be shown for a selected type code, and updates platform parameter
 * rows in a grid. The tooltip method picks a branch by the owner's name, then walks the parameter
 * list and matches each parameter by name. Every tooltip text comes from the project's resource
 * strings, so wording changes belong in the resources rather than here. The visibility helpers are
 * pure predicates that return true unless a rule hides the parameter. The row updater reads the
 * ParameterInfo stored in the row's second cell, then sets that row's read-only state and
 * visibility from the flags passed in.
 */
using Autodesk.ProcessPower.ACPUtils;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        /// <summary>
        /// Set dataset parameter tooltip
        /// </summary>
        /// <param name="owner">given dataset info</param>
        /// <param name="pl"> given paramterlist</param>
        private void setParameterTooltip(BaseInfo owner, ParameterList pl)
        {
            // Only the first owner name that matches gets a branch, and the comparison is ordinal
            // and case-sensitive. An owner with a null Name throws at this call rather than
            // falling through to the final else. Each branch changes the Tooltip property of the
            // ParameterInfo objects in the list in place and returns nothing.
            if (owner.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
            {
                // Accessory Platform
                foreach (ParameterInfo usp in pl)
                {
                    // A parameter whose name matches no case keeps whatever Tooltip it already
                    // had, because there is no default case. A null name also matches no case,
                    // since a string switch on null skips every constant label.
                    switch (usp.Name)
                    {
                        // The case labels mix named constants with bare single-letter literals
                        // such as "H", "G" and "W". Both kinds are plain string constants, so a
                        // parameter named exactly "H" reaches the "H" case and a parameter named
                        // "h" does not.
                        case PNP3D_EQ_PARAMETER_UPDOWN_T:
                            {
                                // Every case follows the same pattern: look up one resource string
                                // and assign it. To add a parameter, add a case with a unique
                                // label, because C# rejects duplicate constant labels in a single
                                // switch.
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_T_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_RAILING_SETTING:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_RAILING_SETTING_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_NoS:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_NOS_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_SUPPORT_SETTING:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_SUPPORT_SETTING_TLTP;
                                break;
                            }
                        case "H":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_H_TLTP;
                                break;
                            }
                        case "G":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_G_TLTP;
                                break;
                            }
                        case "W":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_W_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_A1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_A1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_A2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_A2_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_W1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_A4:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_A4_TLTP;
                                break;
                            }
                        // The ladder-related parameters that get tooltips here (ladder, align-to,
                        // config, H1, G1, A3 and "O") are the same names that
                        // UpdateParameterRowForPlatform later makes read-only or hides. Renaming
                        // one means changing both places.
                        case PNP3D_EQ_PARAMETER_UPDOWN_LADDER:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_LADDER_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_LADDERALINGTO_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_LADDERCONFIG:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_LADDERCONFIG_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_H1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_H1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_G1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_G1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_A3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_A3_TLTP;
                                break;
                            }
                        // The "O" parameter gets a tooltip here. Its row visibility is the
                        // opposite of A3's in UpdateParameterRowForPlatform, so only one of the
                        // two is visible at a time.
                        case "O":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_PLATFORM_O_TLTP;
                                break;
                            }
                    }
                }
            }
            else if (owner.Name.Equals(PNP3D_EQ_ACC_SKIRT))
            {
                // Accessory Skirt
                foreach (ParameterInfo usp in pl)
                {
                    // The skirt branch uses the same name-to-resource pattern. The letter labels
                    // "A", "H", "L", "T" and "W" are separate entries from their numbered forms
                    // such as A1 or H1, so each gets its own resource string.
                    switch (usp.Name)
                    {
                        case PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_TYPE_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_BOLTCOUNT_TLTP;
                                break;
                            }
                        case "A":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_A_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_A1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_A1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_D1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_D1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_D2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_D2_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_D3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_D3_TLTP;
                                break;
                            }
                        case "H":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_H_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_H1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_H1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_H2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_H2_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_H3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_H3_TLTP;
                                break;
                            }
                        case "L":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_L_TLTP;
                                break;
                            }
                        case "T":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_T_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_T1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_T1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_T2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_T2_TLTP;
                                break;
                            }
                        // T3 still receives a tooltip here, even though
                        // IsParameterVisibleForSkirtType returns false for T3 whatever the skirt
                        // type. The tooltip only matters if some other path shows that parameter.
                        case PNP3D_EQ_PARAMETER_T3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_T3_TLTP;
                                break;
                            }
                        case "W":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_W_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_W1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SKIRT_W2_TLTP;
                                break;
                            }
                    }
                }
            }
            else if (owner.Name.Equals(PNP3D_EQ_ACC_LEG))
            {
                //Accessory Leg
                foreach (ParameterInfo usp in pl)
                {
                    // The leg branch covers only the type, the count and five single-letter
                    // parameters. Any other leg parameter keeps its existing tooltip.
                    switch (usp.Name)
                    {
                        case PNP3D_EQ_PARAMETER_UPDOWN_LEG_TYPE:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_TYPE_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_LEG_COUNT:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_COUNT_TLTP;
                                break;
                            }
                        case "A":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_A_TLTP;
                                break;
                            }
                        case "H":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_H_TLTP;
                                break;
                            }
                        case "R":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_R_TLTP;
                                break;
                            }
                        case "T":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_T_TLTP;
                                break;
                            }
                        case "W":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LEG_W_TLTP;
                                break;
                            }
                    }
                }
            }
            else if (owner.Name.Equals(PNP3D_EQ_ACC_LUG))
            {
                //Accessory Lug
                foreach (ParameterInfo usp in pl)
                {
                    // The lug branch follows the skirt pattern, with type and bolt-count entries
                    // plus the lettered and numbered dimensions. D1, L3, W2 and T2 here are the
                    // names that IsParameterVisibleForLugType may hide.
                    switch (usp.Name)
                    {
                        case PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_TYPE_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_UPDOWN_LUG_BOLTCOUNT:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_BOLTCOUNT_TLTP;
                                break;
                            }
                        case "A":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_A_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_D1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_D1_TLTP;
                                break;
                            }
                        case "H":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_H_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_H1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_H1_TLTP;
                                break;
                            }
                        case "L":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_L_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_L1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_L2_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_L3_TLTP;
                                break;
                            }
                        case "T":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_T_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_T1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_T1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_T2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_T2_TLTP;
                                break;
                            }
                        case "W":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_W_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_W1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_LUG_W2_TLTP;
                                break;
                            }
                    }
                }
            }
            else if (owner.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE))
            {
                //Accessory Body Flange
                foreach (ParameterInfo usp in pl)
                {
                    // The body flange owner has only one parameter that gets a tooltip, so a
                    // simple equality test stands in for a switch. All other parameters in the
                    // list are left unchanged.
                    if (usp.Name == PNP3D_EQ_PARAMETER_UPDOWN_BODYFLANGE)
                    {
                        usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_BODYFLANGE_UPDOWN_BF_TLTP;
                    }
                }
            }
            else if (owner.Name.Equals(PNP3D_EQ_ACC_SADDLE))
            {
                // Accessory Saddle
                foreach (ParameterInfo usp in pl)
                {
                    // In the saddle branch, the orientation entry is the parameter whose value
                    // IsParameterVisibleForSaddleOrientation takes as its first argument.
                    switch (usp.Name)
                    {
                        case PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_ORIENTATION_TLTP;
                                break;
                            }
                        case "A":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_A_TLTP;
                                break;
                            }
                        case "H":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_H_TLTP;
                                break;
                            }
                        case "L":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_L_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_L1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_L2_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_L3:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_L3_TLTP;
                                break;
                            }
                        case "T":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_T_TLTP;
                                break;
                            }
                        case "W":
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_W_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W1:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_W1_TLTP;
                                break;
                            }
                        case PNP3D_EQ_PARAMETER_W2:
                            {
                                usp.Tooltip = Properties.Resources.IDS_P3D_EQ_ACC_SADDLE_W2_TLTP;
                                break;
                            }
                    }
                }
            }
            else
            {
                // An owner that matches none of the names falls through to here, and the list is
                // left unchanged. The method has no code after the if-chain, so this return has
                // the same effect as leaving the else empty.
                return;
            }
        }

        /// <summary>
        /// Returns whether a skirt parameter should be shown for the given skirt type code. The
        /// code is compared as an exact string, so "0" matches but "00", " 0" or null do not. An
        /// unmatched code hides only T3. For example, type "2" with "L" returns false, and type "2"
        /// with "H" returns true.
        /// </summary>
        private bool IsParameterVisibleForSkirtType(string skirtType, string paramName)
        {
            // Hide parameter T3 which is not needed
            if (paramName == PNP3D_EQ_PARAMETER_T3) return false;
            
            // Type "0" hides the most parameters: A, D1, D3, H3, L, T, T1, T2, W1, W2 and the bolt
            // count. Only the remaining dimensions, such as H, H1, H2 and D2, stay visible.
            if (skirtType == "0")
            {
                if (paramName == "A" || paramName == PNP3D_EQ_PARAMETER_D1 || 
                    paramName == PNP3D_EQ_PARAMETER_D3 || paramName == PNP3D_EQ_PARAMETER_H3 || 
                    paramName == "L" || paramName == "T" || 
                    paramName == PNP3D_EQ_PARAMETER_T1 || paramName == PNP3D_EQ_PARAMETER_T2 || 
                    paramName == PNP3D_EQ_PARAMETER_W1 || paramName == PNP3D_EQ_PARAMETER_W2 ||
                    paramName == PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT) // Hide BoltCount
                    return false;
            }
            else if (skirtType == "1")
            {
                // Type "1" hides the same set as type "0" except D1 and T. For example, type "1"
                // with D1 returns true, while type "0" with D1 returns false.
                if (paramName == "A" || paramName == PNP3D_EQ_PARAMETER_D3 || paramName == PNP3D_EQ_PARAMETER_H3 ||
                    paramName == "L" || paramName == PNP3D_EQ_PARAMETER_T1 || paramName == PNP3D_EQ_PARAMETER_T2 || 
                    paramName == PNP3D_EQ_PARAMETER_W1 || paramName == PNP3D_EQ_PARAMETER_W2 ||
                    paramName == PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT) // Hide BoltCount
                    return false;
            }
            else if (skirtType == "2")
            {
                // Type "2" hides only D3, L, T2 and W2. A, the bolt count and W1 are visible for
                // this type.
                if (paramName == PNP3D_EQ_PARAMETER_D3 || paramName == "L" || 
                    paramName == PNP3D_EQ_PARAMETER_T2 || paramName == PNP3D_EQ_PARAMETER_W2)
                    return false;
            }
            else if (skirtType == "3")
            {
                // Type "3" hides only D3, apart from the T3 rule above, so almost every skirt
                // parameter is shown.
                if (paramName == PNP3D_EQ_PARAMETER_D3)
                    return false;
            }
            else if (skirtType == "4")
            {
                // Type "4" hides L and W2 but keeps D3, which is the reverse of type "3" for D3.
                if (paramName == "L" || paramName == PNP3D_EQ_PARAMETER_W2)
                    return false;
            }
            
            // Reached when no rule hid the parameter. This covers any type code other than "0" to
            // "4", which shows everything except T3.
            return true;
        }
        
        /// <summary>
        /// Returns whether a lug parameter should be shown for the given lug type code, compared as
        /// an exact string. A null or unknown lug type hides nothing. For example, type "2" with L3
        /// returns false, and type "1" with L3 returns true.
        /// </summary>
        private bool IsParameterVisibleForLugType(string lugType, string paramName)
        {
            // A null parameter name is treated as not visible. The check runs before any
            // comparison against a type code.
            if (paramName == null)
            {
                return false;
            }
            // Type "0" hides D1, L3, W2 and T2, the most of any lug type.
            if (lugType == "0")
            {
                if (paramName == PNP3D_EQ_PARAMETER_D1 || paramName == PNP3D_EQ_PARAMETER_L3 || paramName == PNP3D_EQ_PARAMETER_W2 || paramName == PNP3D_EQ_PARAMETER_T2)
                    return false;
            }
            else if (lugType == "1")
            {
                // Type "1" hides only D1, so L3, W2 and T2 become visible again.
                if (paramName == PNP3D_EQ_PARAMETER_D1)
                    return false;
            }
            else if (lugType == "2")
            {
                // Type "2" hides L3 and W2 but keeps D1 and T2 visible.
                if (paramName == PNP3D_EQ_PARAMETER_L3 || paramName == PNP3D_EQ_PARAMETER_W2)
                    return false;
            }
            // Any parameter not hidden by the rule for its type, and every parameter for an
            // unlisted type code, is reported as visible.
            return true;
        }

        /// <summary>
        /// Returns whether a saddle parameter should be shown for the given orientation code. Only
        /// the exact strings "1" and "2" hide anything, and then only L3. For example, orientation
        /// "1" with L3 returns false, orientation "0" with L3 returns true, and orientation "1"
        /// with W1 returns true.
        /// </summary>
        private bool IsParameterVisibleForSaddleOrientation(string saddleOrientation, string paramName)
        {
            // Hide parameter L3 which is not needed
            if (saddleOrientation == "1" || saddleOrientation == "2")
            {
                // L3 is the only parameter this helper can hide.
                if (paramName == PNP3D_EQ_PARAMETER_L3)
                {
                    // Every other parameter, and every other orientation code, falls through to
                    // the true result below.
                    return false;
                }
            }
            // Visible by default, the same convention the skirt and lug helpers use.
            return true;
        }

        /// <summary>
        /// Common function to update platform parameter row visibility and styling.
        /// </summary>
        /// <param name="row">Parameter row to update</param>
        /// <param name="isCirclePlatform">Whether platform type is circle</param>
        /// <param name="isDisableLadderParameter">Whether ladder parameters should be read-only</param>
        /// <param name="isLadderAlignToVessel">Whether the ladder is aligned to the vessel</param>
        private void UpdateParameterRowForPlatform(DataGridViewRow row, bool isCirclePlatform, 
            bool isDisableLadderParameter, bool isLadderAlignToVessel)
        {
            // A null row is ignored, so callers can pass the result of a lookup without checking
            // it first.
            if (row == null)
                return;

            // This expects the cell at column index 1 to hold the ParameterInfo in its Tag. If the
            // Tag holds anything else, the as-cast yields null and reading Name throws
            // NullReferenceException.
            string paramName = ((row.Cells[1].Tag as ParameterInfo).Name);

            // Update read-only status for ladder parameters
            if (isDisableLadderParameter)
            {
                // When ladder parameters are disabled, only the ladder-dependent parameters are
                // locked: align-to, config, H1, G1, A3 and "O". The ladder parameter itself stays
                // editable.
                if (paramName == PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO ||
                    paramName == PNP3D_EQ_PARAMETER_UPDOWN_LADDERCONFIG ||
                    paramName == PNP3D_EQ_PARAMETER_H1 ||
                    paramName == PNP3D_EQ_PARAMETER_G1 ||
                    paramName == PNP3D_EQ_PARAMETER_A3 ||
                    paramName == "O")
                {
                    // This method only ever sets ReadOnly to true. Calling it again with
                    // isDisableLadderParameter false does not unlock a cell that an earlier call
                    // locked.
                    row.Cells[1].ReadOnly = true;
                    // The grey background tells the user the cell is locked. Like ReadOnly, it is
                    // never reset here.
                    row.Cells[1].Style.BackColor = SystemColors.ControlLight;
                }
            }

            // Update visibility for shape-dependent parameters
            if ((!isCirclePlatform && paramName == PNP3D_EQ_PARAMETER_A2) ||
                (isCirclePlatform && paramName == PNP3D_EQ_PARAMETER_W1) ||
                (isLadderAlignToVessel && paramName == "O") ||
                (!isLadderAlignToVessel && paramName == PNP3D_EQ_PARAMETER_A3)||
                (paramName.Equals(PNP3D_EQ_PARAMETER_LADDERSETTING))||
                (paramName.Equals("CageSetting"))||
                (paramName.Equals("RailingSetting"))||
                (paramName.Equals(PNP3D_EQ_PARAMETER_MEMBERSETTING)))
            {
                // A row is hidden if it is the shape parameter that does not apply, the ladder
                // offset that does not apply, or a settings row. For the shape, a circle platform
                // hides W1 and any other shape hides A2. For the ladder, alignment to the vessel
                // hides "O" and no alignment hides A3. So exactly one of A2 and W1, and exactly
                // one of "O" and A3, is visible. For example, with isCirclePlatform true and
                // isLadderAlignToVessel false, W1 and A3 are hidden while A2 and "O" are shown.
                // The ladder, cage, railing and member setting rows are always hidden.
                row.Visible = false;
            }
            else
            {
                // Every row that is not hidden is set visible explicitly. That lets a later call
                // with changed flags bring back a row an earlier call hid, unlike the read-only
                // state above.
                row.Visible = true;
            }
        }
    }
}
