/*
 * Copies a distance typed into the equipment parameter grid into matching size parameters of
 * neighbouring categories of the selected fabricated equipment type. The edited cell's
 * ParameterInfo tag takes the cell's acquire flag. Only when acquire is on is the text parsed,
 * stored, and default acquire modes filled in for D, D1, D2 and W. The method then walks the
 * type's Categories upward from the primitive selected in m_EquPrimitiveList, then downward,
 * skipping accessory categories and stopping at the first shape IsAcquireRelationship rejects. For
 * each neighbour, the shape names and the UPDOWN_ flags decide whether D, D1, D2 or W receives the
 * value, and a target takes it only when its own mode is true.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPProjectManager;

using Autodesk.ProcessPower.PnPCommonUIMgd;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using DlMgd = Autodesk.ProcessPower.DataLinks;
using AcadAp = Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dEquipmentUI;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing. It reads the grid's current cell, SelectedType
        /// and m_EquPrimitiveList, and writes into the ParameterInfo objects held by SelectedType's
        /// categories. When the cell is not in acquire mode, the only effect is storing the mode on
        /// the edited parameter.
        /// </summary>
        private void UpdateInhertingParameters(){
        // The current cell must be the custom textbox-button cell. For any other cell type the
        // as-cast gives null and the method returns without changing anything.
        PnP3dDataGridViewTextboxButtonCell _curCell_1 = this.m_EquParameters.CurrentCell as PnP3dDataGridViewTextboxButtonCell;
        if (_curCell_1 is null)
        {
            return;
        }
        // The row's ParameterInfo travels in the cell's Tag. A missing or differently typed tag
        // ends the method before any state is touched.
        if (!(_curCell_1.Tag is ParameterInfo prop))
        {
            return;
        }
        // The mode is stored before the acquire test, so turning a cell off acquire is still
        // recorded even though nothing is propagated in that case.
        prop.valueMode = _curCell_1.IsAcquire;

        // All propagation lives inside this branch. When IsAcquire is false the method ends right
        // after recording the mode.
        if (_curCell_1.IsAcquire.Equals( true))
        {
           //Equipment type
            EquipmentType modifiedType = this.SelectedType;
            // do not change type properties if is not a fabricated equipment.
            if (!modifiedType.IsFabricatedEquipment())
            {
                // Only fabricated equipment types propagate sizes. For other types the edited
                // parameter keeps its new mode and nothing else changes.
                return;
            }
            // A blank cell value leaves the recorded mode in place and propagates nothing.
            if (_curCell_1.Value is null)
            {
                return;
            }
            //if the width of the primitive is still new, do not inherit
            if (!this.StringToDistance(_curCell_1.Value.ToString(), out double primitiveDPrameter))
            {
                // Text that StringToDistance cannot parse leaves prop.valueMode already set to
                // true but writes no value, here or in any other category.
                return;
            }

            (prop as PropertyInfo).Value = primitiveDPrameter.ToString();

            //Update all categories in the type to acquire
            for (int i = 0; i < modifiedType.Categories.Count; i++)
            {
                // Before propagating, every non-accessory category in the type gets a default
                // acquire mode for its D, D1, D2 and W parameters when none is set, while modes
                // already true or false are kept. The writes further down require a target's
                // valueMode to equal true, which a null mode would fail.
                for (int j = 0; j < modifiedType.Categories[i].Parameters.Count; j++)
                {
                    string ParaName = modifiedType.Categories[i].Parameters[j].Name;
                    // Only these four size names receive defaults. For any other parameter name, a
                    // null mode still counts as not acquiring in the checks below.
                    if (ParaName.Equals("D") || ParaName.Equals(PNP3D_EQ_PARAMETER_D1) || ParaName.Equals(PNP3D_EQ_PARAMETER_D2) || ParaName.Equals("W"))
                    {
                        // Accessory categories are left alone here, just as the two walks below
                        // pass over them.
                        if (!IsEquipmentAccessoryName(modifiedType.Categories[i].Name.ToString()))
                        {
                            if (modifiedType.Categories[i].Parameters[j].valueMode is null)
                            {
                                modifiedType.Categories[i].Parameters[j].valueMode = true;
                            }
                        }
                    }
                }
            }

            //Use the primitive primitive list selected index
            int primitivesSelectedIndex = this.m_EquPrimitiveList.SelectedIndex;
            // The primitive list's selected index is used directly as a position in Categories, so
            // both lists must stay in the same order. primitivesTypeName is the shape name
            // compared against each neighbour's category name in both walks.
            string primitivesTypeName = modifiedType.Categories[primitivesSelectedIndex].Name;


            // Upward walk over the categories after the edited primitive. Accessories are passed
            // over, an unrelated shape ends the walk, and most shape-specific paths end it after
            // the first neighbour. Only a direct D match or a neighbour without an UPDOWN_ flag
            // lets the walk reach the next category.
            for (int t = primitivesSelectedIndex + 1; t < modifiedType.Categories.Count; t++)
            {
                // prop.valueMode was set from IsAcquire, which is true in this branch. Nullable
                // Equals(false) is true only for a stored false, so a null mode also lets the walk
                // go on.
                if (!prop.valueMode.Equals(false))
                {

                    string aboveCatName = modifiedType.Categories[t].Name;

                    // An accessory neighbour is neither updated nor treated as the end of the
                    // chain; the loop just moves to the next index.
                    if (!IsEquipmentAccessoryName(aboveCatName))//only types will inherit
                    {
                        // IsAcquireRelationship decides from the two shape names whether the
                        // neighbour may take values from the edited primitive. The first rejected
                        // pair ends the upward walk, so categories beyond it are never reached
                        // even if they would match.
                        if (!IsAcquireRelationship(primitivesTypeName, aboveCatName))
                        {
                            break;
                        }
                        else
                        {

                            // A neighbour whose first parameter name starts with UPDOWN_ carries a
                            // flag whose string value, "0" or "1", is compared below with the
                            // edited primitive's flag to choose whether D1 or D2 receives the
                            // value.
                            if (modifiedType.Categories[t].Parameters[0].Name.StartsWith("UPDOWN_", StringComparison.Ordinal))
                            {
                                // Row 0, column 1 of the grid is read as the edited primitive's
                                // first parameter. Despite its name, parmD2 is treated as the
                                // edited shape's UPDOWN_ flag only after the prefix test below. A
                                // tag that is not a ParameterInfo ends the upward walk.
                                if (!(_curCell_1.OwningRow.DataGridView.Rows[0].Cells[1].Tag is ParameterInfo parmD2) || parmD2 is null)
                                {
                                    break;
                                }
                                // Both the edited shape and the neighbour carry a flag here. The
                                // edited flag picks the branch: "0" below, and any other value in
                                // the else branch.
                                if (parmD2.Name.StartsWith("UPDOWN_", StringComparison.Ordinal))
                                {
                                    // With the edited flag at "0", a neighbour whose flag is also
                                    // "0" is left unchanged by the equality test further down.
                                    // Only a neighbour with a different flag can receive the
                                    // value, apart from the cone and round rectangle pair.
                                    if (parmD2.Value.Equals("0"))//d1=d2
                                    {
                                        // Contains is passed the edited ParameterInfo itself. A
                                        // neighbour with no matching parameter ends the upward
                                        // walk unchanged.
                                        if (!modifiedType.Categories[t].Parameters.Contains(prop))// no des1/des2/d1/d2 parameter
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Cone below, round rectangle above: only an edited D1
                                            // is passed on, and it lands in the neighbour's D2
                                            // rather than its D1.
                                            if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE)&& aboveCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) )//cone as well as roundrect.
                                            {
                                                // Both flags must be equal and the edited name must
                                                // be D1; any other combination stops the walk
                                                // without a write.
                                                if (!prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) || !parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value))//des2=des1
                                                {
                                                    break;
                                                }
                                                else if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))// d2 is not in acquire mode.
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    // Example: cone flag "0", round rectangle flag "0",
                                                    // cone D1 set to 800. The round rectangle holds a
                                                    // D1, so its D2 becomes 800, provided its D2 mode is
                                                    // true.
                                                    modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;
                                                }
                                                // The cone and round rectangle case ends the walk
                                                // whatever the outcome. The break leaves the loop
                                                // before updateAccessoryParameters at the end of its
                                                // body, so that call does not run for this
                                                // neighbour.
                                                break;
                                            }
                                           
                                            // No copy happens when the two flags are equal, when
                                            // an edited D2 goes from pyramid to pyramid, or when
                                            // an edited D2 goes from round rectangle to pyramid.
                                            // Each of these ends the upward walk.
                                            if (parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) || (primitivesTypeName.Equals( aboveCatName)&& aboveCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID)&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D2)) || (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT)&& aboveCatName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID)&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D2)))//pyramid as well as roundrect.
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // Otherwise the neighbour's parameter of the same
                                                // name is written, but only if its own mode is true.
                                                // A neighbour held at a fixed value halts
                                                // propagation.
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }
                                            // The "0" branch handles at most one neighbour. Both
                                            // outcomes end the upward walk, and the accessory
                                            // refresh at the bottom of the loop body is not
                                            // reached.
                                            break;
                                        }
                                    }
                                    else// updown = 1
                                    {
                                        // Edited flag other than "0". Every shape-pair check in
                                        // this branch requires prop to be D2, so an edited D1 or
                                        // any other name writes nothing here. Pyramid to pyramid
                                        // copies D2 into D2 only when the flags differ.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID)&& primitivesTypeName.Equals( aboveCatName))//if primitive  is pyramid, and other is pyramid
                                        {
                                            if (!parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                // As everywhere in these branches, a target whose
                                                // mode is not true ends the whole upward walk, not
                                                // just this neighbour's update.
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }//if
                                        }
                                        // An edited round rectangle is matched against a round
                                        // rectangle or a cone neighbour. Other neighbour shapes
                                        // fall through with no write.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT))//if primitive  is roundrect
                                        {
                                            if (primitivesTypeName.Equals(aboveCatName))
                                            {//if the cur is also roundrect
                                                // Round rectangle to round rectangle: D2 goes into
                                                // the neighbour's D2 only when their flags differ.
                                                if (!parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;

                                                }

                                            }
                                            // Round rectangle to cone: with differing flags D2
                                            // goes into the cone's D2, and with equal flags into
                                            // the cone's D1. Example: round rectangle flag "1",
                                            // cone flag "1", D2 of 600 sets the cone's D1 to 600
                                            // if that D1 is acquiring.
                                            if (aboveCatName.Equals( PNP3D_EQ_SHAPE_EQCONE))
                                            {
                                                if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && !parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && modifiedType.Categories[t].Parameters.Contains(prop))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                                }
                                                // The equal-flag case writes D1 by name without
                                                // first testing Contains, unlike the differing-flag
                                                // case above.
                                                if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                                }
                                            }
                                        }  // if
                                        // Cone to cone: equal flags send D2 into the neighbour's
                                        // D1, and differing flags into its D2. Cone to round
                                        // rectangle copies D2 into D2 only when the flags differ.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE))//if primitive  is cone
                                        {
                                            if (primitivesTypeName.Equals( aboveCatName) && parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                            }
                                            if (primitivesTypeName.Equals( aboveCatName) && !parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }
                                            // The round rectangle target is written by prop's
                                            // name, which the test above has already fixed as D2.
                                            if (aboveCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) && prop.Name.Equals(PNP3D_EQ_PARAMETER_D2) && !parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }


                                        }

                                        // The non-"0" branch ends the upward walk after one
                                        // neighbour whether or not anything was written, again
                                        // skipping the accessory refresh for that neighbour.
                                        break;
                                    }



                                }
                                else if (prop.Name.Equals("D"))
                                {

                                    // The edited shape has no UPDOWN_ flag but the neighbour does,
                                    // and the edited name is D. A neighbour holding an acquiring D
                                    // takes the value directly.
                                    if (modifiedType.Categories[t].Parameters.Contains(prop))// des1/des2/d1/d2 parameter
                                    {
                                        if (modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals(true))
                                        {
                                            modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            // continue goes to the next index and skips
                                            // updateAccessoryParameters. A run of neighbours that
                                            // each hold an acquiring D is therefore updated in one
                                            // call.
                                            continue;
                                        }

                                    }
                                    // Otherwise the neighbour's flag maps D onto one of its ends.
                                    // If the edited shape is not a box, a round rectangle with
                                    // flag "0" takes D in D2. A cone takes it in D1 with flag "1"
                                    // and in D2 with flag "0".
                                    if (!primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQBOX) && aboveCatName.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) && modifiedType.Categories[t].Parameters[0].Value.Equals("0"))
                                    {
                                        //d1=d2
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;

                                    }
                                    if (aboveCatName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[t].Parameters[0].Value.Equals("1"))
                                    {
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                    }
                                    if (aboveCatName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[t].Parameters[0].Value.Equals("0"))
                                    {
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;
                                    }

                                    // By operator precedence this reads (not pyramid and not round
                                    // rectangle) or flag not "1". Only a pyramid or round
                                    // rectangle with flag "1" goes on to take D in D1. Every other
                                    // case, including a round rectangle just written at D2, ends
                                    // the walk here.
                                    if (!aboveCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID) && !aboveCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) || !modifiedType.Categories[t].Parameters[0].Value.Equals("1"))
                                    {
                                        break;
                                    }
                                    if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                    {
                                        break;
                                    }
                                    modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                    // After the D1 write the upward walk ends, again without
                                    // updateAccessoryParameters for this neighbour.
                                    break;
                                }
                                else
                                {
                                    // Same precedence as above. Only W passed to a pyramid or
                                    // round rectangle whose flag is "1" is copied into the
                                    // neighbour's W; any other edited name ends the walk with no
                                    // write.
                                    if (!(prop.Name.Equals("W")) || !aboveCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID) && !aboveCatName.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) || !modifiedType.Categories[t].Parameters[0].Value.Equals("1"))
                                    {
                                        break;
                                    }
                                    if (!modifiedType.Categories[t].Parameters["W"].valueMode.Equals( true))
                                    {
                                        break;
                                    }
                                    modifiedType.Categories[t].Parameters["W"].Value = (prop as PropertyInfo).Value;
                                    // The W path also stops after one neighbour.
                                    break;
                                }

                            }
                            else
                            {
                                // The neighbour has no UPDOWN_ flag. If it holds a parameter
                                // matching prop, the value is copied by name. This branch then
                                // falls through to updateAccessoryParameters and the next index,
                                // so the walk can cross several such neighbours.
                                if(modifiedType.Categories[t].Parameters.Contains(prop))
                                {
                                    // The first grid row is read again. If its tag is not a
                                    // ParameterInfo, no copy is made, but the accessory refresh
                                    // and the walk still go on.
                                    if (_curCell_1.OwningRow.DataGridView.Rows[0].Cells[1].Tag is ParameterInfo parmD)
                                    {
                                        if (parmD.Name.StartsWith("UPDOWN_", StringComparison.Ordinal))
                                        {
                                            // An edited pyramid or round rectangle with a flag
                                            // copies only when its flag is "0". An edited cone
                                            // with a flag falls through without copying. Without a
                                            // flag on the edited shape, the copy happens whenever
                                            // the neighbour's mode is true.
                                            if (primitivesTypeName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID) || primitivesTypeName.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) )
                                            {
                                                if (!parmD.Value.Equals("0"))
                                                {
                                                    break;
                                                }
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }
                                        }
                                        else
                                        {
                                            if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                        }
                                    }

                                }
                                else
                                {
                                    // The neighbour lacks prop's name, so the edited end size may
                                    // still map onto the neighbour's plain D. newPara carries only
                                    // the name D and is passed to Contains the same way prop is
                                    // above.
                                    ParameterInfo newPara=new ParameterInfo();
                                    string newName = "D";
                                    newPara.Name = newName;

                                    // For a non-box neighbour, the edited primitive's flag, read
                                    // from its own category rather than the grid, picks which end
                                    // feeds D: round rectangle "1" with D2, cone "1" with D2, or
                                    // cone "0" with D1. Example: cone flag "0", D1 of 400, so a
                                    // neighbour with an acquiring D gets D = 400.
                                    if (!aboveCatName.Equals( PNP3D_EQ_SHAPE_EQBOX))//no updown for box
                                    {
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("1") && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(newPara))// roundrect
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;//d1=d2
                                        }
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE)&& modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("1")  && prop.Name.Equals(PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(newPara))// cone
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;//d1=d2
                                        }
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("0")&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) && modifiedType.Categories[t].Parameters.Contains(newPara))
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;
                                        }
                                    }
                                    else
                                    {
                                        // Box neighbour: only an edited round rectangle or pyramid
                                        // feeds it, and only from D1 when the edited flag is "0",
                                        // into the box's D.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) || primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID))//roundrect pyramid
                                        {
                                            if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("0"))
                                            {
                                                if (!modifiedType.Categories[t].Parameters["D"].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters["D"].Value = (prop as PropertyInfo).Value;
                                            }
                                            // An edited D2 ends the walk at the box. Other names
                                            // fall through to the accessory refresh and the walk
                                            // continues upward.
                                            if (prop.Name.Equals(PNP3D_EQ_PARAMETER_D2))//if d1  we will do,else do not.(cone,roundrect mutli the same)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                
                                }
                            }
                            // Refreshes the accessories of the neighbour just processed, given its
                            // index and category. Paths above that end with break or continue
                            // never get here.
                            updateAccessoryParameters(t, modifiedType.Categories[t]);
                        }
                    }
                 }
                else
                    {
                        // A stored false on the edited parameter stops the upward walk; the
                        // downward walk still runs.
                        break;
                    }
            }
            // Downward walk from the nearest lower category to index 0, mirroring the upward one
            // with "0" and "1" swapped in the flag tests. Because nothing follows this loop, break
            // and return both end the method here. Return paths call updateAccessoryParameters
            // first, but break paths do not.
            for (int t = primitivesSelectedIndex - 1; t >= 0; t--)
            {
                // Same mode test as the upward walk; only a stored false stops it.
                if (!prop.valueMode.Equals(false))
                {
                    string belowCatName = modifiedType.Categories[t].Name;
                    if (!IsEquipmentAccessoryName(belowCatName))//only types will inherit
                    {

                        // The first shape IsAcquireRelationship rejects ends the downward walk,
                        // and with it the method.
                        if (!IsAcquireRelationship(primitivesTypeName, belowCatName))
                        {
                            break;
                        }
                        else
                        {
                            if (modifiedType.Categories[t].Parameters[0].Name.StartsWith("UPDOWN_", StringComparison.Ordinal))
                            {
                                // The edited primitive's first parameter is again taken from row
                                // 0, column 1 of the grid, and a non-ParameterInfo tag ends the
                                // method.
                                if (!(_curCell_1.OwningRow.DataGridView.Rows[0].Cells[1].Tag is ParameterInfo parmD2) || parmD2 is null)
                                {
                                    break;
                                }
                                if (parmD2.Name.StartsWith("UPDOWN_", StringComparison.Ordinal))
                                {
                                    // Mirror of the upward "0" case: here an edited flag of "1"
                                    // forms the branch in which a neighbour with an equal flag
                                    // gets no copy.
                                    if (parmD2.Value.Equals("1"))//d1=d2
                                    {
                                        if (!modifiedType.Categories[t].Parameters.Contains(prop))// no des1/des2/d1/d2 parameter
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Cone above, round rectangle below: an edited D1 with
                                            // equal flags is written into the round rectangle's
                                            // D2. Unlike the upward case, this path refreshes the
                                            // neighbour's accessories before leaving.
                                            if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE)&& belowCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) )//cone as well as roundrect.
                                            {
                                                if (!prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) || !parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value))//des2=des1
                                                {
                                                    break;
                                                }
                                                else if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))// d2 is not in acquire mode.
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;
                                                }
                                                updateAccessoryParameters(t, modifiedType.Categories[t]);

                                                return;

                                            }
                                          
                                            // Pyramid to round rectangle with D2, or any edited
                                            // round rectangle with D2, ends the method without a
                                            // write or an accessory refresh.
                                            if ((primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID)&& belowCatName.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT)&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D2)) || (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT)&& prop.Name.Equals(PNP3D_EQ_PARAMETER_D2)))//pyramid as well as roundrect.
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                // Only a neighbour whose flag differs receives the
                                                // same-named value, except pyramid to pyramid with
                                                // D2, which stops. With equal flags nothing is
                                                // written, but accessories are still refreshed
                                                // before the return.
                                                if (!parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value))
                                                {
                                                    if (primitivesTypeName.Equals (belowCatName) && belowCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2))
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                        {
                                                            break;
                                                        }
                                                        modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                                    }
                                                }
                                                updateAccessoryParameters(t, modifiedType.Categories[t]);

                                                return;
                                            }
                                        }
                                    }
                                    else// updown = 0
                                    {
                                        // Edited flag other than "1": the same pairings as the
                                        // upward non-"0" branch, each requiring prop to be D2.
                                        // Pyramid to pyramid copies D2 only when the flags differ.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID)&& primitivesTypeName.Equals( belowCatName))//if primitive  is pyramid, and other is pyramid
                                        {
                                            if (!parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }//if
                                        }
                                        // Round rectangle to round rectangle with differing flags
                                        // copies D2 into D2. Round rectangle to cone sends D2 to
                                        // the cone's D2 when flags differ and to its D1 when they
                                        // match.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT))//if primitive  is roundrect
                                        {
                                            if (primitivesTypeName.Equals(belowCatName))
                                            {//if the cur is also roundrect
                                                if (!parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;

                                                }

                                            }
                                            if (belowCatName.Equals( PNP3D_EQ_SHAPE_EQCONE))
                                            {
                                                if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && !parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value) && modifiedType.Categories[t].Parameters.Contains(prop))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                                }
                                                if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && parmD2.Value.Equals(modifiedType.Categories[t].Parameters[0].Value))
                                                {
                                                    if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                                    {
                                                        break;
                                                    }
                                                    modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                                }
                                            }
                                        }  // if
                                        // Cone to cone: equal flags send D2 into D1 and differing
                                        // flags into D2. Cone to round rectangle writes D2 only
                                        // when the flags differ.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE))//if primitive  is cone
                                        {
                                            if (primitivesTypeName.Equals( belowCatName) && parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                            }
                                            if (primitivesTypeName.Equals( belowCatName) && !parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }
                                            if (belowCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && !parmD2.Value.Equals( modifiedType.Categories[t].Parameters[0].Value) && modifiedType.Categories[t].Parameters.Contains(prop))
                                            {
                                                if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            }
                                        }
                                        // This branch refreshes the single neighbour's accessories
                                        // and ends the method, unless a non-acquiring target broke
                                        // out earlier.
                                        updateAccessoryParameters(t, modifiedType.Categories[t]);
                                        return;
                                    }
                                }
                                else if (prop.Name.Equals("D"))
                                {

                                    // D path downward: a neighbour holding an acquiring D is
                                    // written and refreshed, then continue moves to the next lower
                                    // category, so consecutive such neighbours are all updated.
                                    if (modifiedType.Categories[t].Parameters.Contains(prop))// des1/des2/d1/d2 parameter
                                    {
                                        if (modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals(true))
                                        {
                                            modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value;
                                            updateAccessoryParameters(t, modifiedType.Categories[t]);
                                            continue;
                                        }

                                    }
                                    // Flags are reversed from the upward D path. A round rectangle
                                    // with "1" takes D in D2, a cone with "0" in D1, a cone with
                                    // "1" in D2, and a pyramid or round rectangle with "0" in D1.
                                    if (!belowCatName.Equals( PNP3D_EQ_SHAPE_EQBOX) && belowCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) && modifiedType.Categories[t].Parameters[0].Value.Equals("1"))
                                    {
                                        //d1=d2
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;

                                    }
                                    if (belowCatName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[t].Parameters[0].Value.Equals("0"))
                                    {
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                    }
                                    if (belowCatName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[t].Parameters[0].Value.Equals("1"))
                                    {
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D2].Value = (prop as PropertyInfo).Value;
                                    }
                                    if ((belowCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID) || belowCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT)) && modifiedType.Categories[t].Parameters[0].Value.Equals("0"))
                                    {
                                        if (!modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].valueMode.Equals( true))
                                        {
                                            break;
                                        }
                                        modifiedType.Categories[t].Parameters[PNP3D_EQ_PARAMETER_D1].Value = (prop as PropertyInfo).Value;
                                    }

                                    // Unlike the upward D path, this one refreshes accessories and
                                    // returns whether or not any write matched, unless a
                                    // non-acquiring target broke out first.
                                    updateAccessoryParameters(t, modifiedType.Categories[t]);
                                    return;
                                }
                                else
                                {
                                    // By precedence, only W sent to a pyramid or round rectangle
                                    // whose flag is "0" is copied into W. The copy ends the method
                                    // without an accessory refresh.
                                    if (!(prop.Name.Equals("W")) || !belowCatName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID) && !belowCatName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) || !modifiedType.Categories[t].Parameters[0].Value.Equals("0"))
                                    {
                                        break;
                                    }
                                    if (!modifiedType.Categories[t].Parameters["W"].valueMode.Equals( true))
                                    {
                                        break;
                                    }
                                    modifiedType.Categories[t].Parameters["W"].Value = (prop as PropertyInfo).Value;
                                    break;
                                }
                            }
                            else
                            {
                              
                                // No-flag neighbour below: the copy by name does not look at the
                                // grid's first row, unlike the upward walk, and a non-acquiring
                                // target ends the method.
                                if (modifiedType.Categories[t].Parameters.Contains(prop))
                                {
                                    if (!modifiedType.Categories[t].Parameters[prop.Name].valueMode.Equals( true))
                                    {
                                        break;
                                    }
                                    modifiedType.Categories[t].Parameters[prop.Name].Value = (prop as PropertyInfo).Value; 
                                    // After a successful write the accessories are refreshed and
                                    // the walk continues with the next lower category.
                                    updateAccessoryParameters(t, modifiedType.Categories[t]);
                                    
                                }
                                else
                                {
                                    // Name probe for D, used with Contains the same way as in the
                                    // upward walk.
                                    ParameterInfo newPara = new ParameterInfo();
                                    string newName = "D";
                                    newPara.Name = newName;

                                    // Non-box neighbour below: round rectangle "0" with D2, cone
                                    // "0" with D2, or cone "1" with D1 feeds D. Example: cone flag
                                    // "1", D1 of 300, so an acquiring D becomes 300. Accessories
                                    // are refreshed even when nothing matched, and the walk
                                    // continues.
                                    if (!belowCatName.Equals( PNP3D_EQ_SHAPE_EQBOX))//no updown for box
                                    {
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("0") && prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(newPara))// roundrect
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;//d1=d2
                                        }
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE)&& modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("0")&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D2) && modifiedType.Categories[t].Parameters.Contains(newPara))// cone
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;//d1=d2
                                        }
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQCONE) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("1")&& prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) && modifiedType.Categories[t].Parameters.Contains(newPara))
                                        {
                                            if (!modifiedType.Categories[t].Parameters[newName].valueMode.Equals( true))
                                            {
                                                break;
                                            }
                                            modifiedType.Categories[t].Parameters[newName].Value = (prop as PropertyInfo).Value;
                                        }
                                        updateAccessoryParameters(t, modifiedType.Categories[t]);
                                    }
                                    else
                                    {
                                        // Box neighbour below: D1 from an edited round rectangle
                                        // or pyramid with flag "1" goes into the box's D and
                                        // refreshes its accessories.
                                        if (primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQROUNDRECT) || primitivesTypeName.Equals( PNP3D_EQ_SHAPE_EQPYRAMID))//roundrect pyramid
                                        {
                                            if (prop.Name.Equals( PNP3D_EQ_PARAMETER_D1) && modifiedType.Categories[primitivesSelectedIndex].Parameters[0].Value.Equals("1"))
                                            {
                                                if (!modifiedType.Categories[t].Parameters["D"].valueMode.Equals( true))
                                                {
                                                    break;
                                                }
                                                modifiedType.Categories[t].Parameters["D"].Value = (prop as PropertyInfo).Value;
                                                updateAccessoryParameters(t, modifiedType.Categories[t]);
                                            }
                                            // An edited D2 ends the method at the box; other names
                                            // let the walk continue to lower categories.
                                            if (prop.Name.Equals(PNP3D_EQ_PARAMETER_D2))
                                            {
                                                break;
                                            }

                                        }
                                    }
                                
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A stored false on prop ends the downward walk and with it the method.
                    break;
                }
            }// for
        }
    }
    }
}
