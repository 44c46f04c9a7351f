/*
 * Creates a half coupling as an inline asset, either from an olet that is a three-port fitting or
 * from a coupling flagged as a half coupling. The branch or end diameter and its end type become
 * the second port; the start diameter becomes the first, and falls back to the second when it is
 * zero. These values, the end types, the description, the SKEY and a half keyword form the spec
 * query for a COUPLING part, and a missed or partial match falls back to a custom cylinder part.
 * The resulting symbol is placed in a PipeInlineAsset, aligned using the spec part and added under
 * the current line group. Any failure calls DrawCenterLine and returns null.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    public class HalfCouplingCreator : BaseCreator
    {
        public HalfCouplingCreator() : base() { }

        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (null == pcfComp || null == pcfComp.Model) return false;

            if (false == base.IsForBlock(pcfComp)) return false;

            return pcfComp.OletIsHalfCoupling() || pcfComp.CouplingIsHalfCoupling();
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (null == pcfComp || null == pcfComp.Model)
            {
                return null;
            }

            return CreatePipeInlineAsset(pcfComp);
        }

        public PipeInlineAsset CreatePipeInlineAsset(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;

            // At least one connection point is needed before any lookup is made.
            if (pcfComp.ConnectionPoints.Count < 1) return null;

            var values = new SpecPartNameValues();

            //check if it is a np3 (pcf does not have np2 fitting so we make np2 by np3)
            string npName = string.Empty;
            double np = 0; ;
            // A three-port fitting supplies its first branch as the second port; a half coupling
            // uses its end instead, and anything else is rejected.
            if (c is Autodesk.ProcessPower.Iso.Data.ThreePortFitting)
            {
                Autodesk.ProcessPower.Iso.Data.ThreePortFitting tpfitting = c as Autodesk.ProcessPower.Iso.Data.ThreePortFitting;
                if (null != tpfitting)
                {
                    np = tpfitting.Branch1.Diameter;
                    npName = tpfitting.Branch1.ConnectionType;
                }
            }
            else if (pcfComp.CouplingIsHalfCoupling())
            {
                np = c.End.Diameter;
                npName = c.End.ConnectionType;
            }
            else
            {
                return null;
            }

            // A zero diameter (below 1e-6) or a blank connection type on that port ends creation.
            if (Math.Abs(np) < 1e-6 || string.IsNullOrEmpty(npName)) return null;

            double nh = c.Start.Diameter;
            // A start diameter of 0 takes the port's value, so a branch of 2 with a start of 0
            // gives 2 and 2 in the query.
            if (Math.Abs(nh) < 1e-6) nh = np;

            NominalDiameter fromND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, nh);
            NominalDiameter toND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, np);
            values.Add("NominalDiameter", fromND.ToString());
            values.Add("NominalDiameter", toND.ToString());
            var endtypes = new List<string>();
            // A coupling keeps its own start end type, while an olet's first end is given as PL;
            // either way it is paired with the second port's type.
            if (pcfComp.CouplingIsHalfCoupling())
            {
                endtypes.Add(c.Start.ConnectionType);
                endtypes.Add(npName);
            }
            else
            {
                endtypes.Add("PL");
                endtypes.Add(npName);
            }
            values.Add("EndType", endtypes);

            values.Add("PartFamilyLongDesc", c.Attributes["DESCRIPTION"], true);

            string skey = c.Attributes["SKEY"];
            if (false == string.IsNullOrEmpty(skey))
            {
                values.Add("ContentIsoSymbolDefinition", skey);
            }
            // The half keyword is part of the first query; the fallback adds cylinder to the same
            // values.
            values.Add("Keyword", "half");

            string spec = PCFSetting.GetMappingSpec(c.Attributes["PIPING-SPEC"]);
            string part = "COUPLING";
            bool isCompleteMatch = false;
            var pts = pcfComp.ConnectionPoints;
            var sparePart = SpecPartHelper.TryFetchSpecPart(spec, part, values, pts, Utils.CurrentProjectLengthUnit, out isCompleteMatch);
            if (null == sparePart || isCompleteMatch == false)
            {
                isCompleteMatch = true;
                values.Add("Keyword", "cylinder", true);
                sparePart = SpecPartHelper.TryFetchCustomPartsSpecPart(part, values, pts, Utils.CurrentProjectLengthUnit);
                if (null != sparePart)
                {
                    UpdateSpecPartParameters(sparePart, pcfComp);
                }
            }

            // The lookup is logged whether or not a part was found.
            AddLog(PCFInLogger.Logger, sparePart, pcfComp, spec, isCompleteMatch);
            if (null == sparePart)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            var symbolId = Utils.GetSpecPartSymbolId(sparePart, Utils.CurrentProjectLengthUnit);
            // An invalid symbol id is treated like a missing part: the centre line is drawn and
            // null is returned.
            if (false == symbolId.IsValid)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            var half = new PipeInlineAsset();
            half.SymbolId = symbolId;
            // Unlike the connector creators, alignment here receives the spec part as well as the
            // component.
            PartAlignment.AlignPart(half, pcfComp, sparePart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;

            adder.Add(sparePart, half);

            return half;
        }
    }
}
