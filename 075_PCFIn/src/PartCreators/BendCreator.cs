/*
 * Builds a piping part for a PCF BEND that is not classed as an elbow. The ANGLE attribute drives
 * a search in order: a strongly matched Elbow from the mapped spec, then a strongly matched Pipe
 * to bend, then a custom-parts Elbow whose parameters are filled from the PCF geometry. The result
 * is logged through the base AddLog and aligned to the component. A center-line marker is drawn
 * whenever no part is found or built.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using System;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

namespace PCFIn.PartCreators
{
    /// <summary>
    /// Handles BEND components that BendIsElbow does not report as elbows.
    /// </summary>
    public class BendCreator : BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;
            if (!base.IsForBlock(pcfComp))
                return false;

            // The class name match ignores case; bends reported by BendIsElbow are rejected here.
            return string.Compare(pcfComp.Model.ClassName, @"BEND", StringComparison.OrdinalIgnoreCase) == 0 && !pcfComp.BendIsElbow();
        }

        public override Part Create(PCFComponent pcfComp)
        {
            return CreateBend(pcfComp);
        }

        private PipeInlineAsset CreateBend(PCFComponent pcfComp)
        {
            Component comp = pcfComp.Model;

            if (comp == null)
                return null;

            double angle = 0.0;

            // A missing or unparsable ANGLE returns null before anything is logged or drawn.
            if (!Utils.TryParseInvariant(comp.Attributes["ANGLE"], out angle))
            {
                return null;
            }

            // Angles above 90 are folded to their supplement, e.g. 120 becomes 60.
            if (angle > 90)
            {
                angle = 180 - angle;
            }

            string spec = PCFSetting.GetMappingSpec(comp.Attributes["PIPING-SPEC"]);

            string partFamilyLongDesc = @"Elbow";

            SpecPartNameValues nameValues = new SpecPartNameValues();

            // The unit in definition should be as same as current units setting of project.
            Autodesk.ProcessPower.PCFIn.PCFUnits oldUnit = PCFSetting.CurrentPCFSetting.NDUnit;
            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(oldUnit, comp.Start.Diameter);
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(oldUnit, comp.End.Diameter);

            // Both end diameters are added under the same key, one per end, together with the
            // folded angle.
            nameValues.Add("NominalDiameter", startND.ToString(), false);
            nameValues.Add("NominalDiameter", endND.ToString(), false);
            nameValues.Add("PathAngle", angle.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", comp.Attributes["ITEM-DESCRIPTION"], true);

            var connectionPts = pcfComp.ConnectionPoints;
            bool stronglyMatched = false;
            SpecPart specPart = SpecPartHelper.TryFetchSpecPart(spec, partFamilyLongDesc, nameValues, connectionPts, Utils.CurrentProjectLengthUnit, out stronglyMatched);
            // A weak match counts as a miss, so the Pipe family is tried next with the same search
            // values.
            if (specPart == null || !stronglyMatched)
            {
                partFamilyLongDesc = @"Pipe";
                specPart = SpecPartHelper.TryFetchSpecPart(spec, partFamilyLongDesc, nameValues, connectionPts, Utils.CurrentProjectLengthUnit, out stronglyMatched);
            }

            // As a last resort a custom Elbow is fetched with the cylinder keyword added, and its
            // parameters are then rewritten from the PCF geometry.
            if (specPart == null || !stronglyMatched)
            {
                nameValues.Add("Keyword", @"cylinder", true);
                partFamilyLongDesc = @"Elbow";
                specPart = SpecPartHelper.TryFetchCustomPartsSpecPart(partFamilyLongDesc, nameValues, connectionPts, Utils.CurrentProjectLengthUnit);

                if (specPart != null)
                {
                    UpdateSpecPartParameters(specPart, pcfComp);
                }
            }

            // Logging happens before the part is built, so a part that then fails to build is
            // still logged from its lookup result.
            AddLog(PCFInLogger.Logger, specPart, pcfComp, spec);

            if (specPart == null)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            PipeInlineAsset bend = null;
            // The family name records which search succeeded: Elbow for the first search or the
            // custom one, Pipe for the bent-pipe search.
            if (partFamilyLongDesc == @"Elbow")
            {
                // Create elbow
                bend = CreateElbow(specPart, angle);
            }
            else
            {
                bend = CreateBend(specPart, pcfComp, angle);
            }

            if (bend != null)
            {
                PartAlignment.AlignPart(bend, pcfComp);
            }
            else
            {
                DrawCenterLine(pcfComp);
            }

            return bend;
        }

        /// <summary>
        /// Bends a pipe part by the angle, converted to radians, and then adjusts its two tangent
        /// lengths to the PCF start-to-center and end-to-center distances.
        /// </summary>
        private PipeInlineAsset CreateBend(SpecPart specPart, PCFComponent pcfComp, double angle)
        {
            if (null == specPart || pcfComp == null)
                return null;

            var comp = pcfComp.Model;
            if (comp == null)
                return null;

            BentPipe bend = null;
            using (PipePart pipePart = new PipePart(specPart))
            {
                if (pipePart == null)
                    return null;

                angle = angle * Math.PI / 180.0;
                bend = pipePart.CreateBend(angle);
            }

            if (bend != null)
            {
                // Set connection lengths according to PCF
                var ports = bend.GetPorts(PortType.Static);
                // Any count of static ports other than two returns null, so the caller draws a
                // center line.
                if (ports.Count != 2)
                {
                    return null;
                }

                // L1 is set to target - (L1_original - ND) when the two lengths differ by more
                // than 0.0001, e.g. an original of 120, ND 20 and a target of 150 give L1 = 50.
                double L1_original = ports[0].Position.DistanceTo(bend.Position);
                double L1_target = comp.Start.Point.DistanceTo(comp.CenterPoint);
                if (Math.Abs(L1_target - L1_original) > 0.0001)
                {
                    bend.L1 = L1_target - (L1_original - bend.ND);
                }

                double L2_target = comp.End.Point.DistanceTo(comp.CenterPoint);
                // The end length is also compared with the port-0 distance, so both legs are
                // adjusted against the same original length.
                if (Math.Abs(L2_target - L1_original) > 0.0001)
                {
                    bend.L2 = L2_target - (L1_original - bend.ND);
                }
            }

            return bend;
        }

        /// <summary>
        /// Builds an elbow from the spec part: the plain elbow for 45, 90 and 135 degrees (within
        /// 1e-06), and for any other angle a cutback elbow cut to that angle in radians.
        /// </summary>
        private PipeInlineAsset CreateElbow(SpecPart specPart, double angle)
        {
            if (null == specPart)
                return null;            

            ElbowWrapper elbowWrapper = null;
            using (ElbowPart pipePart = new ElbowPart(specPart))
            {
                if (pipePart == null)
                    return null;

                bool needCutback = true;

                // Corner case
                if (Math.Abs((angle - 90.0)) < 0.000001)
                    needCutback = false;

                // Restore to 45 Deg elbow
                if (Math.Abs((angle - 45.0)) < 0.000001)
                    needCutback = false;

                // Restore to 135 Deg elbow
                if (Math.Abs((angle - 135.0)) < 0.000001)
                    needCutback = false;

                if (needCutback)
                {
                    angle = angle * Math.PI / 180.0;
                    using (CutbackElbow cutback = pipePart.CreateCutbackElbow(angle))
                    {
                        elbowWrapper = cutback.CreateElbow();
                    }
                }
                else
                {
                    elbowWrapper = pipePart.CreateElbow();
                }
            }

            return elbowWrapper;
        }
    }
}
