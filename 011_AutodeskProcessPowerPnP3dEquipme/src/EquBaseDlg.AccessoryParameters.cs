/*
 * Keeps the parameters of equipment accessories (skirt, platform, lug, saddle, leg, body flange,
 * stiffening ring) in step with the shape they sit on, and picks the preview image for the
 * accessory being edited. Accessories are entries in SelectedType.Categories that follow their
 * parent shape, so updates walk that list forward from a shape, or backward from an accessory to
 * find its shape. Platform and lug diameters come from updateParameterD, which reads the
 * neighbouring shape's D, H, box sides or head geometry. For dished heads, height above the
 * straight flange and diameter are converted both ways with one profile: straight flange, then a
 * knuckle arc of radius E, then a crown arc of radius F.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.ProcessPower.PnPCIP;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        private void UpdateAccessoryPreviewImage(CategoryInfo curCategr)
        {
            if (IsEquipmentAccessoryName(curCategr.Name))
            {
                // Needs m_EquParameters.CurrentRow to be set and its value cell tagged with a
                // ParameterInfo, else this throws before any preview is chosen.
                string curParamName = (m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo).Name;
                string curPreviewImageName = curCategr.Name.ToLower();

                // For a skirt, the skirt type value is appended first, then the selected row picks
                // the view: for example, A gives name+type+"_planview", T or W1 give
                // name+type+"_1", and any other row keeps the plain type image.
                if (curCategr.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SKIRT))
                {
                    curPreviewImageName += curCategr.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T].Value;
                    if (curParamName.Equals("A") || curParamName.Equals(PNP3D_EQ_PARAMETER_A1))
                    {
                        curPreviewImageName += "_planview";
                    }
                    else if (curParamName.Equals("T") ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_T1) ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_T2) ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_W1) ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_W2) ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_H3) ||
                        curParamName.Equals("L") ||
                        curParamName.Equals(PNP3D_EQ_PARAMETER_D3))
                    {
                        curPreviewImageName += "_1";
                    }
                }
                else if (curCategr.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_PLATFORM))
                {
                    // For a platform, A4, H and H1 show the side view; every other row appends
                    // both the platform type and the ladder-alignment value, so the image follows
                    // both drop-downs.
                    if (curParamName.Equals(PNP3D_EQ_PARAMETER_A4) || curParamName.Equals("H") || curParamName.Equals(PNP3D_EQ_PARAMETER_H1))
                    {
                        curPreviewImageName += "_sideview";
                    }
                    else
                    {
                        curPreviewImageName = curPreviewImageName +
                            curCategr.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T].Value +
                            curCategr.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO].Value;
                    }

                }
                else if (curCategr.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_LUG))
                {
                    // The lug type is always appended; only row A switches to the plan view.
                    curPreviewImageName += curCategr.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE].Value;
                    if (curParamName.Equals("A"))
                    {
                        curPreviewImageName += "_planview";
                    }
                }
                else if (curCategr.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SADDLE))
                {
                    // For a saddle, the end-view rows drop the orientation, while every other row
                    // appends the saddle orientation value instead.
                    if (curParamName.Equals("A") || curParamName.Equals("H") || curParamName.Equals(PNP3D_EQ_PARAMETER_L1) || curParamName.Equals(PNP3D_EQ_PARAMETER_L2) || curParamName.Equals("T"))
                    {
                        curPreviewImageName += "_endview";
                    }
                    else
                    {
                        curPreviewImageName += curCategr.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION].Value;
                    }
                }
                else if (curCategr.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_LEG))
                {
                    // For legs, only A and R use a plan view; other rows show the bare leg image.
                    if (curParamName.Equals("A") || curParamName.Equals("R"))
                    {
                        curPreviewImageName += "_planview";
                    }
                }
                // Non-accessory categories never reach this call, so their preview is left as it
                // was.
                updatePreview(m_ShapeSize, curPreviewImageName);
            }
        }

        /// <summary>
        /// Reacts only to edits in the value column (index 1), and does work only for a skirt whose
        /// value cell is a textbox-button cell. Every exception is swallowed, so a failure part-way
        /// can leave skirt values half updated with no message. The early returns also skip
        /// BringToFront.
        /// </summary>
        private void m_EquParameters_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0 && e.ColumnIndex == 1)
                {
                    // SelectedIndex is -1 when nothing is selected; this guard stops indexing
                    // Categories with it.
                    if (m_EquPrimitiveList.SelectedIndex < 0 || m_EquPrimitiveList.SelectedIndex >= m_EquPrimitiveList.Items.Count)
                    {
                        return;
                    }
                    CategoryInfo curCat = SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
                    if (curCat != null && curCat.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SKIRT))
                    {
                        System.Windows.Forms.DataGridViewCell curCell = m_EquParameters.Rows[e.RowIndex].Cells[1];
                        if (curCell == null)
                        {
                            return;
                        }
                        PnP3dDataGridViewTextboxButtonCell btnCell = curCell as PnP3dDataGridViewTextboxButtonCell;
                        if (btnCell == null)
                        {
                            return;
                        }

                        CategoryInfo categoryInfo = null;

                        // Get equipment catergory
                        for (int i = m_EquPrimitiveList.SelectedIndex; i >= 0; i--)
                        {
                            CategoryInfo nCat = SelectedType.Categories[i];
                            if (!IsEquipmentAccessoryName(nCat.Name))
                            {
                                categoryInfo = nCat;
                                break;
                            }
                        }

                        if (categoryInfo != null)
                        {
                            // D0's valueMode is copied from the cell's acquire state before
                            // updateSkirtParameter runs, so the recompute sees the current mode.
                            curCat.Parameters[EquBaseDlg.PNP3D_EQ_PARAMETER_D0].valueMode = btnCell.IsAcquire;

                            updateSkirtParameter(curCat, categoryInfo, false);

                            // In acquire mode the recomputed D0 is written back into the cell, and
                            // RefreshEdit shows it in the open editor. Otherwise the typed value
                            // stays.
                            if (!btnCell.IsAcquire.Equals(false))
                            {
                                curCell.Value = curCat.Parameters[EquBaseDlg.PNP3D_EQ_PARAMETER_D0].Value;
                                m_EquParameters.RefreshEdit();
                            }
                        }
                    }
                }
                this.BringToFront();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recomputes the accessories that follow the primitive at index i against curCat, scanning
        /// forward. Recognised accessory kinds are dispatched to their own update methods. An
        /// accessory name outside this list is passed over. The scan ends at the first
        /// non-accessory entry, which is the next primitive, so it depends on accessories being
        /// listed directly after their shape.
        /// </summary>
        private void updateAccessoryParameters(int i, CategoryInfo curCat)
        {
            for (int j = i + 1; j < SelectedType.Categories.Count; j++)
            {
                CategoryInfo curPrimitive = SelectedType.Categories[j];
                if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_BODYFLANGE))
                {
                    updateBodyFlangeParameter(curPrimitive, curCat, false, true);
                }
                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_STIFFENINGRING))
                {
                    updateStiffRingParameter(curPrimitive, curCat, false, true);
                }
                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SKIRT))
                {
                    updateSkirtParameter(curPrimitive, curCat, false);
                }

                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_PLATFORM))
                {
                    updateParameterD(curPrimitive, curCat);
                }
                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_LUG))
                {
                    updateLugParameters(curPrimitive, curCat, false);
                }
                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SADDLE))
                {
                    updateSaddleParameters(curPrimitive, curCat, false);
                }
                else if (curPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_LEG))
                {
                    updateLegParameters(curPrimitive, curCat, false);
                }
                else if (!IsEquipmentAccessoryName(curPrimitive.Name))
                {
                    break;
                }
            }
        }

        private double GetCrossSectionHeight(CategoryInfo curCat, CategoryInfo neighborPrimitive)
        {
            double cheight = 0;
            // Saddles are measured by their L parameter, and every other accessory by H; both are
            // parsed with StringToDistance.
            if (curCat.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_SADDLE))
            {
                cheight = StringToDistance(curCat.Parameters["L"].Value);
            }
            else
            {
                cheight = StringToDistance(curCat.Parameters["H"].Value);
            }
            return cheight;
        }

        //refresh D of curwhere cur=compound except H,D of neighbors
        private void updateParameterD(CategoryInfo curCat, CategoryInfo neighborPrimitive)
        {
            // Sets the accessory's D from its neighbouring shape in one of three ways: a computed
            // cross-section, a head diameter at the lug's height, or a plain copy of the
            // neighbour's D.
            double H = 0.0;
            double topDiameter = 0.0;
            double bottomDiameter = 0.0;
            double cheight = 0.0;
            double crossSectionDiameter = 0.0;

            if (NeedsUpdateParameterD(neighborPrimitive.Name))
            {
                // check if there is H parameter
                if (hasParameter(neighborPrimitive, "H"))
                {
                    H = StringToDistance(neighborPrimitive.Parameters["H"].Value);
                }

                if (neighborPrimitive.Name.Equals(EquBaseDlg.PNP3D_EQ_SHAPE_EQBOX))
                {
                    if (hasParameter(neighborPrimitive, "D") && hasParameter(neighborPrimitive, "W"))
                    {
                        double D = StringToDistance(neighborPrimitive.Parameters["D"].Value);
                        double W = StringToDistance(neighborPrimitive.Parameters["W"].Value);
                        // A box has no single diameter, so its plan diagonal is used: D=3, W=4
                        // gives sqrt(9+16)=5. If D or W is missing, the value stays 0 and the
                        // accessory's D is written as zero.
                        crossSectionDiameter = Math.Sqrt(D * D + W * W);
                    }
                }
                else
                {
                    // calculate D from head and skirt parameters
                    cheight = GetCrossSectionHeight(curCat, neighborPrimitive);

                    getPrimitiveDiameters(neighborPrimitive, out topDiameter, out bottomDiameter);

                    // getUpdownValue on the neighbour's parameters decides which end diameter is
                    // passed first to getCrossSectionalDiameter; when it is false, bottom and top
                    // are swapped.
                    if (getUpdownValue(neighborPrimitive.Parameters))
                    {
                        crossSectionDiameter = getCrossSectionalDiameter(topDiameter, bottomDiameter, cheight, H);
                    }
                    else
                    {
                        crossSectionDiameter = getCrossSectionalDiameter(bottomDiameter, topDiameter, cheight, H);
                    }
                }
                curCat.Parameters["D"].Value = DistanceToString(crossSectionDiameter);
            }
            else
            {
                // A lug on a dished head takes the head's diameter at the lug's own height. A lug
                // without H keeps its current D.
                if ((curCat.Name.Equals(EquBaseDlg.PNP3D_EQ_ACC_LUG)) && (IsEquHead(neighborPrimitive.Name)))
                {
                    if (hasParameter(curCat, "H"))
                    {
                        double curH = StringToDistance(curCat.Parameters["H"].Value);
                        crossSectionDiameter = GetParameterDFromHead(curH, neighborPrimitive);
                        curCat.Parameters["D"].Value = DistanceToString(crossSectionDiameter);
                    }
                }
                else
                {
                    // In the remaining cases the neighbour's D string is copied unchanged. If D is
                    // absent, the accessory's D is left as it was.
                    foreach (ParameterInfo param in neighborPrimitive.Parameters)
                    {
                        if (param.Name.Equals("D"))
                        {
                            curCat.Parameters["D"].Value = param.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the neighbour is a head with an SF parameter and h is strictly above SF.
        /// A height equal to SF still counts as within the straight flange.
        /// </summary>
        private bool HeightExceedsHeadSF(double h, CategoryInfo neighborPrimitive)
        {
            if (!IsEquHead(neighborPrimitive.Name) || !hasParameter(neighborPrimitive, EquBaseDlg.PNP3D_EQ_PARAMETER_SF))
                return false;

            double SF = StringToDistance(neighborPrimitive.Parameters[EquBaseDlg.PNP3D_EQ_PARAMETER_SF].Value);
            if (h > SF)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the diameter of a dished head at height h measured from its base, using the
        /// head's D, SF and T. Up to SF the head is cylindrical. Above SF it follows a knuckle arc
        /// of radius E centred at radial offset Ri-E and height SF. Above the tangent point it
        /// follows a crown arc of radius F, centred on the axis at height SF-partD.
        /// </summary>
        private double GetParameterDFromHead(double h, CategoryInfo neighborPrimitive)
        {
            double D = 0.0;
            double E = 0.0;
            double F = 0.0;
            double toloe = 0.0;
            double toolb = 0.0;

            double Ri = StringToDistance(neighborPrimitive.Parameters["D"].Value) * 0.5;
            double SF = StringToDistance(neighborPrimitive.Parameters[EquBaseDlg.PNP3D_EQ_PARAMETER_SF].Value);
            double T = StringToDistance(neighborPrimitive.Parameters["T"].Value);
            double DI = 2 * Ri;
            // toloe and toolb are the knuckle and crown radii for each head kind, derived from D,
            // and in the 2:1 ellipsoid case from D-2T. Adding T gives E and F.
            switch (neighborPrimitive.Name)
            {
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2TO1:
                    toloe = 0.17 * (DI - 2 * T);
                    toolb = 0.9 * (DI - 2 * T);
                    break;
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2TO1:
                    toloe = 0.1 * DI; //ie, Ic              
                    toolb = DI; // ie, DI
                    break;
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQSEMIELLIPSOIDHEAD:
                    toloe = 0.154 * DI; //k = 0.154 = 0.5 - 0.346
                    toolb = 0.8 * DI;
                    break;
            }
            E = toloe + T;
            F = toolb + T;
            // A negative h matches neither branch, so D stays 0.
            if (h >= 0 && h <= SF)
                D = 2 * Ri;
            else if (h > SF)
            {
                // partD is the axial offset between the crown centre and the knuckle centre; the
                // two centres lie F-E apart. partC is the height above SF of the knuckle-crown
                // tangent point. partE is the height of the crown top above SF.
                double partA = (Ri - E) / (1.0 * (F - E));
                double partB = E * partA;
                double partC = Math.Sqrt(E * E - partB * partB);
                double partD = Math.Sqrt((F - E) * (F - E) - (Ri - E) * (Ri - E));
                double partE = F - partD;
                // Example for a torispherical head with D=1000, T=0, SF=50: E=100, F=1000,
                // partD≈806.2, partC≈89.6. At h=100 the knuckle gives
                // 2*(400+sqrt(10000-2500))≈973.2. At h=200 the crown gives
                // 2*sqrt(1e6-956.2²)≈585.4. Above SF+partE the full 2*Ri is returned.
                if (h > (partE + SF))
                    D = 2 * (Ri);
                else if (h >= (SF + partC))
                    D = 2 * (Math.Sqrt(F * F - (partD + h - SF) * (partD + h - SF)));
                else
                    D = 2 * (Ri - E + Math.Sqrt(E * E - (h - SF) * (h - SF)));
            }
            return D;
        }
        /// <summary>
        /// Inverse of GetParameterDFromHead: returns the height above the head's base at which its
        /// diameter equals d. It returns 0 for a negative d, a non-head neighbour, or d at or above
        /// the head's full D.
        /// </summary>
        private double GetHeightOnHeadFromDiameter(double d, CategoryInfo neighborPrimitive)
        {
            if (d < 0 || !IsEquHead(neighborPrimitive.Name))
                return 0;

            double D = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(neighborPrimitive.Parameters["D"].Value);
            if (d >= D)
                return 0;

            double Ri = 0.5 * D;
            double SF = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(neighborPrimitive.Parameters[EquBaseDlg.PNP3D_EQ_PARAMETER_SF].Value);
            double T = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(neighborPrimitive.Parameters["T"].Value);

            double toloe = 0.0;
            double toolb = 0.0;

            switch (neighborPrimitive.Name)
            {
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2TO1:
                    toloe = 0.17 * (D - 2 * T);
                    toolb = 0.9 * (D -  2 * T);
                    break;
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2TO1:
                    toloe = 0.1 * D; //ie, Ic              
                    toolb = D; // ie, DI
                    break;
                case EquBaseDlg.PNP3D_EQ_SHAPE_EQSEMIELLIPSOIDHEAD:
                    toloe = 0.154 * D; //k = 0.154 = 0.5 - 0.346
                    toolb = 0.8 * D;
                    break;
            }
            double E = toloe + T; //Ie
            double F = toolb + T;

            double partA = (Ri - E) / (1.0 * (F - E));
            double partB = E * partA;
            double partC = Math.Sqrt(E * E - partB * partB);
            double partD = Math.Sqrt((F - E) * (F - E) - (Ri - E) * (Ri - E));
            // Unlike GetParameterDFromHead, partE here is the diameter at the knuckle-crown
            // tangent point. Smaller diameters lie on the crown, and larger ones on the knuckle.
            double partE = 2 * Math.Sqrt(F * F - (partD + partC) * (partD + partC));

            double h = 0.0;
            double partF = 0.5 * d;
            // With the head from the example above, the tangent diameter is ≈889. d=585.4 lies on
            // the crown and gives sqrt(1e6-292.7²)-806.2+50≈200. d=973.2 lies on the knuckle and
            // gives 50+sqrt(10000-86.6²)≈100. d=0 falls to the last branch and gives 0.
            if (d > 0 && d <= partE)
                h = Math.Sqrt(F * F - partF * partF) - partD + SF;
            else if (d > partE && d < D)
            {
                double partG = Math.Sqrt(E * E - (partF - (Ri - E)) * (partF - (Ri - E)));
                h = SF + partG;
            }
            else
                h = 0;
            return h;
        }
    }
}
