/*
 * Builds an elbow part for a PCF component whose class is an elbow variant or whose bend counts as
 * an elbow. It looks up a spec part in the mapped piping spec using both end diameters, both end
 * types, the angle and the description. If that lookup misses or matches only partly, it tries a
 * custom part with the cylinder keyword instead. The chosen part becomes a standard elbow at 90,
 * 45 or 135 degrees and a cutback elbow at any other angle, and is then aligned to the component.
 * Whenever no part results, DrawCenterLine is called and null is returned.
 */
using System;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    public class ElbowCreator : BaseCreator
    {
        public ElbowCreator() : base() { }

        /// <summary>
        /// Only "ELBOW" is compared ignoring case, while "ELBOW-REDUCING" and "ELBOW-TEED" must
        /// match exactly; BendIsElbow also admits a bend, but only after the base check passes.
        /// </summary>
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (null == pcfComp || null == pcfComp.Model) return false;

            if (false == base.IsForBlock(pcfComp)) return false;

            var c = pcfComp.Model;

            return 0 == string.Compare(c.ClassName, "ELBOW", StringComparison.OrdinalIgnoreCase) ||
                   c.ClassName == "ELBOW-REDUCING" ||
                   c.ClassName == "ELBOW-TEED" ||
                   pcfComp.BendIsElbow();
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (null == pcfComp || null == pcfComp.Model)
            {
                return null;
            }

            return CreateElbow(pcfComp);
        }

        private ElbowWrapper CreateElbow(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;

            if (null == c) return null;

            string spec = PCFSetting.GetMappingSpec(c.Attributes["PIPING-SPEC"]);
            string part = "Elbow";
            // The family switches to Swage when ElbowIsSwage holds, so the same lookup path serves
            // both kinds.
            if (pcfComp.ElbowIsSwage()) part = "Swage";

            var values = new SpecPartNameValues();
            
            NominalDiameter fromND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.Start.Diameter);
            NominalDiameter toND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.End.Diameter);
            // The start diameter and end type are added before the end ones, so each
            // NominalDiameter pairs with its EndType in port order.
            values.Add("NominalDiameter", fromND.ToString());
            values.Add("EndType", c.Start.ConnectionType);
            values.Add("NominalDiameter", toND.ToString());
            values.Add("EndType", c.End.ConnectionType);

            double degree;
            Utils.TryParseInvariant(c.Attributes["ANGLE"], out degree);
            // The angle goes into the query in degrees, as parsed; it is converted to radians only
            // later, for the cutback.
            values.Add("PathAngle", degree.ToString());

            values.Add("PartFamilyLongDesc", c.Attributes["DESCRIPTION"], true);

            var pts = pcfComp.ConnectionPoints;
            bool isCompleteMatch = false;
            var sparePart = SpecPartHelper.TryFetchSpecPart(spec, part, values, pts, Utils.CurrentProjectLengthUnit, out isCompleteMatch);
            if (null == sparePart || isCompleteMatch == false)
            {
                isCompleteMatch = true; //the returned part from TryFetchCustomPartsSpecPart must be matched
                values.Add("Keyword", "cylinder", true);
                sparePart = SpecPartHelper.TryFetchCustomPartsSpecPart(part, values, pts, Utils.CurrentProjectLengthUnit);
                if (null != sparePart)
                {
                    UpdateSpecPartParameters(sparePart, pcfComp);
                }
            }

            // Logging runs before the null check, so misses are recorded too; on the custom-part
            // route isCompleteMatch has been forced to true.
            AddLog(PCFInLogger.Logger, sparePart, pcfComp, spec, isCompleteMatch);
            if (null == sparePart)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            ElbowWrapper eb = null;
            using (ElbowPart ep = new ElbowPart(sparePart))
            {
                if (null == ep)
                {
                    DrawCenterLine(pcfComp);
                    return null;
                }

                // Angles within 1e-6 of 90, 45 or 135 degrees use the catalog elbow directly, and
                // every other angle is cut back from it.
                bool bNeedBackOff = true;
                if (Math.Abs(degree - 90) < 1e-6
                 || Math.Abs(degree - 45) < 1e-6
                 || Math.Abs(degree - 135) < 1e-6)
                {
                    bNeedBackOff = false;
                }

                if (bNeedBackOff == true) //cutback
                {
                    // The cutback is given an angle of at most 90 degrees. For example, 120
                    // becomes 60, and 60 * PI / 180 ≈ 1.047 radians; 30 stays 30 and becomes ≈
                    // 0.524.
                    if (degree > 90) //internal angle
                    {
                        degree = 180 - degree; //external angle
                    }
                    degree = degree * Math.PI / 180.0;

                    // The cutback helper and the elbow part are disposed when their using blocks
                    // end, after the wrapper has been taken from them.
                    using (CutbackElbow cb = ep.CreateCutbackElbow(degree))
                    {
                        eb = cb.CreateElbow();
                    }
                }
                else
                {
                    eb = ep.CreateElbow();
                }
            }

            if (null == eb)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            // Alignment is called with no spec part argument, so only the PCF component is passed
            // for placing the wrapper.
            PartAlignment.AlignPart(eb, pcfComp, null);

            return eb;
        }
    }
}
