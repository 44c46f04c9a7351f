/*
 * Reacts to edits in the shape parameter grid of the equipment dialog by recomputing dependent
 * sizes of the selected accessory from the primitive it is attached to. The cell-end-edit handler
 * picks a routine by the selected category and the edited parameter name, then finds the nearest
 * non-accessory entry above it in the type's category list, or the saddle's parent primitive. Each
 * update routine first captures an offset or ratio (a unit-based default when bInitial is set,
 * otherwise read from the current values), lets D be rewritten from the primitive, and then
 * rebuilds the other diameters from the new D. Distance text is converted through Converter in the
 * current unit format, and conversion failures become zero or "0.0".
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Linq;

using acad = Autodesk . AutoCAD . ApplicationServices . Application;
using AcDb = Autodesk . AutoCAD . DatabaseServices;
using acPlantDb = Autodesk . ProcessPower . PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dObjectsMgd;
using Autodesk.ProcessPower.PartsRepository;

using acGi = Autodesk.AutoCAD.GraphicsInterface;
using acadCmd = Autodesk . AutoCAD . Windows;
using acPp3dUtils = Autodesk.ProcessPower.AcPp3dObjectsUtils;
using acaComp = Autodesk . AutoCAD . ApplicationServices;
using acWin = System . Windows;
using acDbCore = Autodesk . AutoCAD . DatabaseServices;
using acPpUtils = Autodesk . ProcessPower . PartsRepository;


using PartsRepository = Autodesk.ProcessPower.PartsRepository;

using acDbMgd = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.Internal.InfoCenter;
using Autodesk.ProcessPower.ACPUtils;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        private void m_EquParameters_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Runs before any of the guards below, so it is called even when no valid primitive is
            // selected.
            UpdateInhertingParameters();

            // An out-of-range selection or a non-fabricated type returns here, and CheckErrors is
            // then not reached.
            if (m_EquPrimitiveList.SelectedIndex < 0 || m_EquPrimitiveList.SelectedIndex >= m_EquPrimitiveList.Items.Count)
                return;

            EquipmentType curType = SelectedType;
            if (!curType.IsFabricatedEquipment()) return;

            // The list's selected index is used directly as an index into Categories, so the list
            // items must stay in the same order as the categories.
            CategoryInfo curCat = curType.Categories[m_EquPrimitiveList.SelectedIndex];

            if (curCat.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE)) // body flange
            {
                // The edited parameter comes from the Tag of column 1 in the grid's current row,
                // not from e.RowIndex.
                ParameterInfo curPara = m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo;
                //get the last H, and update the diameter of the body flange if necessary
                if (curPara.Name.Equals("H") || curPara.Name.Equals("G") || curPara.Name.Equals("L"))
                {
                    // Walks upward from the entry above the flange and skips accessories; the loop
                    // stops at the first primitive it meets, whether or not an update happens.
                    for (int nIndex = m_EquPrimitiveList.SelectedIndex - 1; nIndex >= 0; nIndex--)
                    {
                        CategoryInfo neighborPrimitive = curType.Categories[nIndex];
                        if (IsEquipmentAccessoryName(neighborPrimitive.Name)) // is it a accessory?
                            continue;
                        else // if not a accessory, must be a primitive
                        {
                            // Passing false, false keeps the flange widths derived from the
                            // current values but leaves D1 and D2 untouched, so only D, E and A
                            // change.
                            if (NeedsUpdateParameterD(neighborPrimitive.Name))
                            {
                                updateBodyFlangeParameter(curCat,
                                                                 neighborPrimitive,
                                                                 false,
                                                                 false);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else if (curCat.Name.Equals(PNP3D_EQ_ACC_STIFFENINGRING) || curCat.Name.Equals(PNP3D_EQ_ACC_PLATFORM) || curCat.Name.Equals(PNP3D_EQ_ACC_LUG))
            {
                ParameterInfo curPara = m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo;
                // For these three accessories only an edit of H triggers a recompute.
                if (curPara.Name.Equals("H"))
                {
                    for (int nIndex = m_EquPrimitiveList.SelectedIndex - 1; nIndex >= 0; nIndex--)
                    {
                        CategoryInfo neighborPrimitive = curType.Categories[nIndex];
                        if (IsEquipmentAccessoryName(neighborPrimitive.Name)) // is it a accessory?
                            continue;
                        else // if not a accessory, must be a primitive
                        {
                            // Platforms have no dedicated routine and only get D refreshed through
                            // updateParameterD.
                            if (NeedsUpdateParameterD(neighborPrimitive.Name))
                            {
                                if (curCat.Name.Equals(PNP3D_EQ_ACC_STIFFENINGRING))
                                {
                                    updateStiffRingParameter(curCat,
                                                               neighborPrimitive,
                                                               false,
                                                               false);
                                }                              
                                else if(curCat.Name.Equals(PNP3D_EQ_ACC_LUG))
                                {
                                    updateLugParameters(curCat, neighborPrimitive, false);
                                }
                                else
                                {
                                    updateParameterD(curCat, neighborPrimitive);
                                }
                                break;
                            }
                            else
                            {
                                //lug could have a head above
                                if (IsEquHead(neighborPrimitive.Name) && curCat.Name.Equals(PNP3D_EQ_ACC_LUG))
                                {
                                    // A lug directly under a head still gets its lug parameters,
                                    // including the exceed flag, refreshed even though the head
                                    // does not need a D update.
                                    updateLugParameters(curCat, neighborPrimitive, false);    
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else if (curCat.Name.Equals(PNP3D_EQ_ACC_SKIRT))// Skirt
            {
                ParameterInfo curPara = m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo;
                // For a skirt, only an edit of the D0 parameter triggers a recompute.
                if (curPara.Name.Equals(PNP3D_EQ_PARAMETER_D0))//container body diameter
                {
                    for (int nIndex = m_EquPrimitiveList.SelectedIndex - 1; nIndex >= 0; nIndex--)
                    {
                        CategoryInfo neighborPrimitive = curType.Categories[nIndex];
                        if (IsEquipmentAccessoryName(neighborPrimitive.Name)) // is it a accessory?
                            continue;
                        else // if not accessory, must be a primitive
                        {
                            // The nearest primitive is passed without a NeedsUpdateParameterD
                            // check, because updateSkirtParameter makes that decision itself.
                            updateSkirtParameter(curCat, neighborPrimitive, false);
                            break;
                        }
                    }
                }
            }
            else if (curCat.Name.Equals(PNP3D_EQ_ACC_SADDLE))// Saddle
            {
                ParameterInfo curPara = m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo;
                // Saddles locate their primitive through GetParentPrimitive rather than by
                // scanning upward, and update only when that primitive needs its D recomputed.
                if (curPara.Name.Equals("L") || curPara.Name.Equals("W") || curPara.Name.Equals(PNP3D_EQ_PARAMETER_W1))//Length, Width, Ring width
                {
                        CategoryInfo parentPrimitive = GetParentPrimitive(curCat);
                        if (parentPrimitive != null && NeedsUpdateParameterD(parentPrimitive.Name))
                        {
                            //update D parameter of saddle
                            updateSaddleParameters(curCat, parentPrimitive, false);
                      }
                }
            }
            else
            {
                // Accessories not handled above get no update here; only primitives go on to
                // updateAccessoryParameters with their list index.
                if (IsEquipmentAccessoryName(curCat.Name)) // leg, saddle, skirt
                {
                    //Ignore it here, don't call updateAccessoryParameters()
                }
                else
                {
                    updateAccessoryParameters(m_EquPrimitiveList.SelectedIndex, curCat);
                }
            }
            // Runs after every branch that gets past the guards at the top.
            CheckErrors();
        }
        /// <summary>
        /// Linear scan using case-sensitive string equality; an empty parameter list returns false.
        /// Callers use it before indexing Parameters by name.
        /// </summary>
        public bool hasParameter(CategoryInfo primitive, string paraName)
        {
            bool bhasparam = false;
            foreach (ParameterInfo para in primitive.Parameters)
            {
                if (para.Name.Equals(paraName))
                {
                    bhasparam = true;
                    break;
                }
            }
            return bhasparam;
        }
        /// <summary>
        /// Any conversion exception yields 0, so malformed text cannot be told apart from a real
        /// zero distance.
        /// </summary>
        private double StringToDistance(string value)
        {
            try
            {
                return Converter.StringToDistance(value, DistanceUnitFormat.Current);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same conversion, but it reports success; on failure dValue stays 0 and the method
        /// returns false.
        /// </summary>
        private bool StringToDistance(string value, out double dValue)
        {
            dValue = 0;

            try
            {
                dValue = Converter.StringToDistance(value, DistanceUnitFormat.Current);
                return true;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Any formatting exception falls back to the literal "0.0".
        /// </summary>
        private string DistanceToString(double value)
        {
            try
            {
                return Converter.DistanceToString(value, DistanceUnitFormat.Current, -1);
            }
            catch
            {
                return "0.0";
            }
        }
        /// <summary>
        /// Produces the two end diameters of a cone, rounded rectangle or pyramid primitive and
        /// returns true if it set either one; any other shape returns false with both values at 0.
        /// The callers shown ignore the return value.
        /// </summary>
        private bool getPrimitiveDiameters(CategoryInfo neighborPrimitive,
                                                 out double D1,
                                                 out double D2)
        {
            bool bHas = false;
            D1 = 0;
            D2 = 0;

            if (neighborPrimitive.Name.Equals(PNP3D_EQ_SHAPE_EQCONE))
            {
                if (hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D1) && hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D2))
                {
                    D1 = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                    D2 = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D2].Value);
                    bHas = true;
                }
            }
            else if (neighborPrimitive.Name.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT))
            {
                if (hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D1) && hasParameter(neighborPrimitive, "W"))
                {
                    double R = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                    double W = StringToDistance(neighborPrimitive.Parameters["W"].Value);
                    // Takes the diagonal of the D1 and W values, e.g. D1 = 3 and W = 4 gives 5.
                    D1 = System.Math.Sqrt(R * R + W * W);
                    bHas = true;
                }
                if (hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D2))
                {
                    D2 = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D2].Value);
                    bHas = true;
                }
            }
            else if (neighborPrimitive.Name.Equals(PNP3D_EQ_SHAPE_EQPYRAMID))
            {
                if (hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D1) && hasParameter(neighborPrimitive, "W"))
                {
                    double R = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                    double W = StringToDistance(neighborPrimitive.Parameters["W"].Value);
                    D1 = System.Math.Sqrt(R * R + W * W);
                    bHas = true;
                }
                if (hasParameter(neighborPrimitive, PNP3D_EQ_PARAMETER_D2))
                {
                    D2 = StringToDistance(neighborPrimitive.Parameters[PNP3D_EQ_PARAMETER_D2].Value);
                    // Scales the pyramid's D2 by the square root of 2, e.g. 10 becomes about
                    // 14.142.
                    D2 = System.Math.Sqrt(2.0 * D2 * D2);
                    bHas = true;
                }
            }
            return bHas;
        }

        /// <summary>
        /// Keeps the ring width (D1 minus D) constant while D follows the neighboring primitive.
        /// </summary>
        private void updateStiffRingParameter(CategoryInfo curCat, CategoryInfo neighborPrimitive, bool bInitial, bool bShapeEdited)
        {
            double ringWidth = 0.0;
            // The initial width is 50 for millimeters or 2 for inches; any other project unit
            // leaves it at 0.
            if (bInitial)
            {
                switch (AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit)
                {
                    case (PartsRepository.Units.Millimeter):
                        ringWidth = 50.0;
                        break;
                    case (PartsRepository.Units.Inch):
                        ringWidth = 2.0;
                        break;
                }
            }
            else
            {
                double D = 0.0;
                double D1 = 0.0;

                if (hasParameter(curCat, "D"))
                {
                    D = StringToDistance(curCat.Parameters["D"].Value);
                }

                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D1))
                {
                    D1 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                }

                // The width must be read before updateParameterD rewrites D; otherwise the offset
                // would be measured against the new diameter.
                ringWidth = D1 - D;
            }

            updateParameterD(curCat, neighborPrimitive);

            // Only when the shape was edited is D1 moved, e.g. D 1000 and D1 1100 give a width of
            // 100; a new D of 1200 then gives D1 1300.
            if (bShapeEdited)
            {
                double D = StringToDistance(curCat.Parameters["D"].Value);
                double D1 = 0.0;

                D1 = D + ringWidth;

                curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value = DistanceToString(D1);
            }
        }
        /// <summary>
        /// Recomputes the body flange diameter D from the primitive at the flange's section height,
        /// keeps the D1 and D2 widths relative to D, and rescales E and copies A from the
        /// primitive.
        /// </summary>
        private void updateBodyFlangeParameter(CategoryInfo curCat,
                                                      CategoryInfo neighborPrimitive,
                                                      bool bInitial,
                                                      bool bShapeEdited)
        {
            double widthLR = 0.0;
            double widthB = 0.0;

            // Initial widths are 50/150 for millimeters or 2/6 for inches; any other unit leaves
            // both widths at 0.
            if (bInitial)
            {
                switch (AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit)
                {
                    case (PartsRepository.Units.Millimeter):
                        widthLR = 50.0;
                        widthB = 150.0;
                        break;
                    case (PartsRepository.Units.Inch):
                        widthLR = 2.0;
                        widthB = 6.0;
                        break;
                }
            }
            else
            {
                double D = 0.0;
                double D1 = 0.0;
                double D2 = 0.0;

                if (hasParameter(curCat, "D"))
                {
                    D = StringToDistance(curCat.Parameters["D"].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D1))
                {
                    D1 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D2))
                {
                    D2 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D2].Value);
                }
                widthLR = D1 - D;
                widthB = D2 - D;
            }

            double secHeight = 0.0;
            double shapeHeight = 0.0;
            double headAdjustFactor = 0.0;
            if (NeedsUpdateParameterD(neighborPrimitive.Name))
            {
                if (hasParameter(neighborPrimitive, "H")) // primitive height
                {
                    shapeHeight = StringToDistance(neighborPrimitive.Parameters["H"].Value);
                }
                // A box primitive uses its D and W diagonal as the flange diameter, and the
                // section height stays 0.
                if (neighborPrimitive.Name.Equals(PNP3D_EQ_SHAPE_EQBOX))
                {
                    if (hasParameter(neighborPrimitive, "D") && hasParameter(neighborPrimitive, "W"))
                    {
                        double width = StringToDistance(neighborPrimitive.Parameters["D"].Value);
                        double boxHeight = StringToDistance(neighborPrimitive.Parameters["W"].Value);
                        headAdjustFactor = System.Math.Sqrt(width * width + boxHeight * boxHeight);
                    }
                }
                else
                {
                    // The section height comes from H, shifted by half of G plus L upward for mode
                    // "2" or downward for mode "1". Mode "0" uses H unchanged, and a missing or
                    // other mode leaves it at 0.
                    if (hasParameter(curCat, "H") && hasParameter(curCat, "G") && hasParameter(curCat, "L")) // body flange height, flange drop depth, flange thickness
                    {
                        //If user choose this, the first diameter will be D, and the second diameter will be D2.
                        string sValueMode = string.Empty;
                        try
                        {
                            sValueMode = curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_BODYFLANGE].Value;
                        }
                        catch
                        {
                        }
                        if (sValueMode.Equals("2"))//up
                        {
                            secHeight = StringToDistance(curCat.Parameters["H"].Value) + StringToDistance(curCat.Parameters["G"].Value) / 2 + StringToDistance(curCat.Parameters["L"].Value);
                        }
                        else if (sValueMode.Equals("1"))//down
                        {
                            secHeight = StringToDistance(curCat.Parameters["H"].Value) - StringToDistance(curCat.Parameters["G"].Value) / 2 - StringToDistance(curCat.Parameters["L"].Value);
                        }
                        else if (sValueMode.Equals("0"))//none
                        {
                            secHeight = StringToDistance(curCat.Parameters["H"].Value);
                        }
                    }

                    double dia1 = 0, dia2 = 0;
                    getPrimitiveDiameters(neighborPrimitive,
                                              out dia1,
                                              out dia2);

                    // The up/down flag decides which end diameter is the top, e.g. dia1 1000 on
                    // top and dia2 2000 at the bottom with section 250 of height 1000 gives 2000 +
                    // 250 × (1000 − 2000) / 1000 = 1750.
                    if (getUpdownValue(neighborPrimitive.Parameters))
                    {
                        headAdjustFactor = getCrossSectionalDiameter(dia1, dia2, secHeight, shapeHeight);
                    }
                    else
                    {
                        headAdjustFactor = getCrossSectionalDiameter(dia2, dia1, secHeight, shapeHeight);
                    }
                }

                curCat.Parameters["D"].Value = DistanceToString(headAdjustFactor);
            }
            else
            {
                // For primitives that need no recompute, the raw D text of the primitive is copied
                // without unit conversion.
                foreach (ParameterInfo para in neighborPrimitive.Parameters)
                {
                    if (para.Name.Equals("D"))
                    {
                        curCat.Parameters["D"].Value = neighborPrimitive.Parameters["D"].Value;
                    }
                }
            }

            // D1 and D2 are rebuilt from the new diameter plus the widths captured earlier.
            if (bShapeEdited)
            {
                double bfDia = StringToDistance(curCat.Parameters["D"].Value);
                double D1 = 0.0;
                double D2 = 0.0;

                D1 = bfDia + widthLR;
                D2 = bfDia + widthB;

                curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value = DistanceToString(D1);
                curCat.Parameters[PNP3D_EQ_PARAMETER_D2].Value = DistanceToString(D2);
            }

            double thickness = 0.0;
            double height = 0.0;
            string E = string.Empty;
            string A = string.Empty;
            // Reads E and A from the primitive only when it actually has those parameters, so
            // missing ones leave the strings empty.
            foreach (ParameterInfo para in neighborPrimitive.Parameters)
            {
                if (para.Name.Equals("E"))
                    E = neighborPrimitive.Parameters["E"].Value;
                else if (para.Name.Equals("A"))
                    A = neighborPrimitive.Parameters["A"].Value;
            }

            if (!string.IsNullOrEmpty(E))
            {
                // E is parsed in the current culture, scaled by section height over shape height,
                // and written in invariant culture, e.g. 10 × 500 / 1000 gives 5. A zero shape
                // height skips the write, which includes every case where the primitive needed no
                // recompute.
                if (double.TryParse(E, out thickness) && shapeHeight != 0)
                    curCat.Parameters["E"].Value = Convert.ToString((thickness * secHeight) / shapeHeight, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(A))
            {
                // A is copied through a parse, so text that does not parse leaves the flange's A
                // unchanged.
                if (double.TryParse(A, out height))
                    curCat.Parameters["A"].Value = Convert.ToString(height, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Linearly interpolates the diameter at a height along a tapered primitive, clamping to
        /// the top diameter at or above the shape height and to the bottom diameter at or below
        /// zero.
        /// </summary>
        private double getCrossSectionalDiameter(double topDiameter,
                                                        double bottomDiameter,
                                                        double sectionHeight,
                                                        double shapeHeight)
        {
            double diameter = 0.0;
            // Testing this bound first means a zero shape height never reaches the division; a
            // section height above zero there returns the top diameter.
            if (sectionHeight >= shapeHeight)
            {
                diameter = topDiameter;
            }
            else if (sectionHeight <= 0)
            {
                diameter = bottomDiameter;
            }
            else
            {
                diameter = bottomDiameter + (sectionHeight * (topDiameter - bottomDiameter)) / shapeHeight;
            }

            return diameter;
        }
        /// <summary>
        /// Keeps four skirt relations fixed while D follows the primitive: bottom offset, top-to-D
        /// ratio, top length and ring height. The locals D1 to D4 hold the parameters
        /// PNP3D_EQ_PARAMETER_D0 to D3, shifted by one.
        /// </summary>
        private void updateSkirtParameter(CategoryInfo curCat,
                                                 CategoryInfo neighborPrimitive,
                                                 bool bInitial)
        {
            double skirtOff = 0.0;              //skirt offset (D1-D0)
            double topBottomDiaFactor = 1.2;    //skirt top bottom diameter factor  (D2/D0)
            double topOff = 0.0;                // skirt top length (D3-D2)
            double heightOnHead = 0.0;          // skirt height on head (D4-D2)

            // Defaults are no bottom offset, a ratio of 1.2, and 100 mm or 4 in for both the top
            // length and the height on head; other units leave those two at 0.
            if (bInitial)
            {
                skirtOff = 0.0;
                topBottomDiaFactor = 1.2;
                heightOnHead = 0.0;

                switch (AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit)
                {
                    case (PartsRepository.Units.Millimeter):
                        topOff = 100.0;
                        heightOnHead = 100.0;
                        break;
                    case (PartsRepository.Units.Inch):
                        topOff = 4.0;
                        heightOnHead = 4.0;
                        break;
                }
            }
            else
            {
                double D0 = 0.0;
                double D1 = 0.0;
                double D2 = 0.0;
                double D3 = 0.0;
                double D4 = 0.0;

                if (hasParameter(curCat, "D")) // neighbor primitive diameter 
                {
                    D0 = StringToDistance(curCat.Parameters["D"].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D0)) // skirt bottom diameter
                {
                    D1 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D0].Value);
                    // Unless the D0 parameter's valueMode equals false, the bottom diameter is
                    // treated as equal to D, giving a zero offset.
                    if (!curCat.Parameters[PNP3D_EQ_PARAMETER_D0].valueMode.Equals(false))
                    {
                        D1 = D0;
                    }
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D1))
                {
                    D2 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D2))
                {
                    D3 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D2].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D3))
                {
                    D4 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D3].Value);
                }
                // These differences invert the formulas further down, so a call with an unchanged
                // primitive writes back the same values.
                skirtOff = D0 - D1;
                // A zero D falls back to the default 1.2 ratio instead of dividing by zero.
                if (object.Equals(D0, 0.0))
                    topBottomDiaFactor = 1.2;
                else
                    topBottomDiaFactor = D3 / D0;
                topOff = D2 - D3;
                heightOnHead = D4 - D3;
            }

            double dia1 = 0.0, dia2 = 0.0;
            double CategoryDia = 0.0;

            if (NeedsUpdateParameterD(neighborPrimitive.Name))
            {
                if (neighborPrimitive.Name.Equals(PNP3D_EQ_SHAPE_EQBOX))
                {
                    if (hasParameter(neighborPrimitive, "D") && hasParameter(neighborPrimitive, "W"))
                    {
                        double width = StringToDistance(neighborPrimitive.Parameters["D"].Value);
                        double height = StringToDistance(neighborPrimitive.Parameters["W"].Value);
                        CategoryDia = System.Math.Sqrt(width * width + height * height);
                    }
                }
                else
                {
                    getPrimitiveDiameters(neighborPrimitive,
                                              out dia1,
                                              out dia2);
                    // The skirt uses dia2 when the up/down flag is set and dia1 otherwise.
                    if (getUpdownValue(neighborPrimitive.Parameters))
                    {
                        CategoryDia = dia2;
                    }
                    else
                    {
                        CategoryDia = dia1;
                    }
                }
                curCat.Parameters["D"].Value = DistanceToString(CategoryDia);
            }
            else
            {
                foreach (ParameterInfo para in neighborPrimitive.Parameters)
                {
                    if (para.Name.Equals("D"))
                    {
                        curCat.Parameters["D"].Value = para.Value;
                    }
                }
            }
            // With D 1000 and the initial defaults in millimeters, this gives a bottom of 1000, a
            // top of 1200, and 1300 for both PNP3D_EQ_PARAMETER_D1 and PNP3D_EQ_PARAMETER_D3.
            double fCategoryDiameter = StringToDistance(curCat.Parameters["D"].Value);
            double bottomDiameter = fCategoryDiameter - skirtOff;
            double topDiameter = fCategoryDiameter * topBottomDiaFactor;
            double belowBottomDiameter = topDiameter + topOff;
            double adjustRingSize = topDiameter + heightOnHead;

            double HeightOnHeadFromDiameter = GetHeightOnHeadFromDiameter(bottomDiameter, neighborPrimitive);

            // The bottom diameter is written back under the same valueMode condition that made it
            // follow D.
            if (!curCat.Parameters[PNP3D_EQ_PARAMETER_D0].valueMode.Equals(false))
            {
                curCat.Parameters[PNP3D_EQ_PARAMETER_D0].Value = DistanceToString(bottomDiameter);//skirt bottom diamter
            }
            curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value = DistanceToString(belowBottomDiameter);
            curCat.Parameters[PNP3D_EQ_PARAMETER_D2].Value = DistanceToString(topDiameter);
            curCat.Parameters[PNP3D_EQ_PARAMETER_D3].Value = DistanceToString(adjustRingSize);
            curCat.Parameters[PNP3D_EQ_PARAMETER_HEIGHT_ON_HEAD].Value = DistanceToString(HeightOnHeadFromDiameter);// skirt height on head            
        }
        /// <summary>
        /// Keeps the leg offset R as a fixed fraction of D; non-leg categories and legs lacking D
        /// or R are left untouched.
        /// </summary>
        private void updateLegParameters(CategoryInfo curCat, CategoryInfo parentPrimitive, bool bInitial)
        {
            if (!curCat.Name.Equals(PNP3D_EQ_ACC_LEG))
                return;
            if (!hasParameter(curCat, "D") || !hasParameter(curCat, "R"))
                return;

            double offsetFactor = 0.0;

            if (bInitial)
            {
                // The initial ratio is 0.375 of D.
                offsetFactor = 0.625 - 0.25;
            }
            else
            {
                double D = 0.0;
                D = StringToDistance(curCat.Parameters["D"].Value);
                // The ratio is taken from the current values before D changes, e.g. D 800 and R
                // 300 give 0.375, and a new D of 1000 then gives R 375.
                offsetFactor = StringToDistance(curCat.Parameters["R"].Value) / D;
            }

            updateParameterD(curCat, parentPrimitive);

            double D1 = StringToDistance(curCat.Parameters["D"].Value) * offsetFactor;
            curCat.Parameters["R"].Value = DistanceToString(D1);
        }

        /// <summary>
        /// Keeps the lug width (D1 minus D) constant, updates D from the primitive, and records
        /// whether the lug height exceeds the head's straight flange.
        /// </summary>
        private void updateLugParameters(CategoryInfo curCat,
                                                 CategoryInfo neighborPrimitive,
                                                 bool bInitial)
        {
            double widthLR = 0.0;

            if (bInitial)
            {
                switch (AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit)
                {
                    case (PartsRepository.Units.Millimeter):
                        widthLR = 200.0;
                        break;
                    case (PartsRepository.Units.Inch):
                        widthLR = 8.0;
                        break;
                }
            }
            else
            {
                double D = 0.0;
                double D1 = 0.0;

                if (hasParameter(curCat, "D"))
                {
                    D = StringToDistance(curCat.Parameters["D"].Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_D1))
                {
                    D1 = StringToDistance(curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value);
                }
                widthLR = D1 - D;
            }

            updateParameterD(curCat, neighborPrimitive);

            double height = StringToDistance(curCat.Parameters["H"].Value);

            // The flag is written as "1" only when the primitive is a head and HeightExceedsHeadSF
            // reports that H exceeds it, and as "0" otherwise.
            int iExceeds = (IsEquHead(neighborPrimitive.Name) && HeightExceedsHeadSF(height, neighborPrimitive)) ? 1 : 0;
            
            curCat.Parameters[PNP3D_EQ_PARAMETER_EXCEED_TOP_HEAD_SF].Value = Convert.ToString(iExceeds);

            // The outer diameter D1 is the new D plus the width captured before updateParameterD
            // ran.
            double outerDia = StringToDistance(curCat.Parameters["D"].Value) + widthLR;
            curCat.Parameters[PNP3D_EQ_PARAMETER_D1].Value = DistanceToString(outerDia);
        }
    }
}
