/*
 * Places tee-like branch fittings from PCF data: tees, teed bends and elbow side outlets, with
 * strainers excluded. Create first collects nominal diameters and end types for the start, the
 * end, the first branch of a three-port fitting and any dynamic connection points. It then picks a
 * service name of Lateral, Wye or ElbowSideOutlet from the component's checks, or else uses the
 * class name. The spec lookup falls back from Tee to Lateral or Wye, and then to a
 * cylinder-keyword search in the custom parts, and the result is logged. When no part or no valid
 * symbol is found, a center line is drawn and null is returned; otherwise the aligned asset is
 * added to the current line group.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PCFInReader;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dObjects.PartsPanel;
using Autodesk.ProcessPower.PnP3dObjects.Commands;
using Autodesk.ProcessPower.PnP3dObjects.Services;
using Autodesk.ProcessPower.PnP3dObjects.UIModel.PartsSelector;
using Autodesk.ProcessPower.PnPCommonDbxMgd.LineNumberTag;
using Autodesk.ProcessPower.PnP3dTagManagementMgd.LineNumberTag;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPProjectManagerMgd;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.OPMConnector;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dPipe3DFittingMgd;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.Project;
using Autodesk.ProcessPower.PnP3dHostMgd.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCFIn.PartCreators
{
    public class TeeCreator: BaseCreator
    {     
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            // BaseCreator's check must pass first, and a component that passes TeeIsStrainer is
            // rejected before the class-name test, so it never reaches Create here.
            if (!base.IsForBlock(pcfComp))
            {
                return false;
            }

            if (pcfComp.TeeIsStrainer())
                return false;

            Autodesk.ProcessPower.Iso.Data.Component component = pcfComp.Model;
            // Class names are compared without regard to case, so tee, Tee and TEE all match.
            return (string.Compare(component.ClassName, "TEE", StringComparison.OrdinalIgnoreCase) == 0)
                || (string.Compare(component.ClassName, "BEND-TEED", StringComparison.OrdinalIgnoreCase) == 0)
                || (pcfComp.IsElbowSideOutlet());    // belly fitting

        }

        public override Autodesk.ProcessPower.PnP3dObjects.Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreatePipeInlineAsset(pcfComp);
        }

        public Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset CreatePipeInlineAsset(PCFComponent pcfComp)
        {
            Autodesk.ProcessPower.Iso.Data.Component component = pcfComp.Model;
            // Fewer than two connection points returns null at once, before any lookup, center
            // line or log entry.
            if (pcfComp.ConnectionPoints.Count() < 2)
                return null;

            List<string> endTypes = new List<string>();
            // endTypes is built in the same order as the NominalDiameter criteria: start, end,
            // branch, then each dynamic point.
            endTypes.Add(component.Start.ConnectionType);
            endTypes.Add(component.End.ConnectionType);
            NominalDiameter nd1 = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, 
                component.Start.Diameter);
            NominalDiameter nd2 = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, 
                component.End.Diameter);
            string specName = PCFSetting.GetMappingSpec(component.Attributes["PIPING-SPEC"]);
            SpecPartNameValues nameValues = new SpecPartNameValues();
            nameValues.Add("NominalDiameter", nd1.ToString(), false);
            nameValues.Add("NominalDiameter", nd2.ToString(), false);
            // Any exception while reading the branch is swallowed, which leaves only the start and
            // end sizes and end types in the criteria.
            try
            {
                if (component is Autodesk.ProcessPower.Iso.Data.ThreePortFitting)
                {
                    Autodesk.ProcessPower.Iso.Data.ThreePortFitting fitting = component as Autodesk.ProcessPower.Iso.Data.ThreePortFitting;
                    if (fitting != null)
                    {
                        NominalDiameter nd3 = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, 
                            fitting.Branch1.Diameter);
                        nameValues.Add("NominalDiameter", nd3.ToString(), false);
                        endTypes.Add(fitting.Branch1.ConnectionType);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Each dynamic connection point adds one more diameter and end type; a three-port
            // fitting with one dynamic point yields four diameters and four end types.
            if (pcfComp.DynamicConnectionIsoPoints.Count > 0)
            {
                foreach (Autodesk.ProcessPower.Iso.Data.IsoPoint3d isoPoint in pcfComp.DynamicConnectionIsoPoints)
                {
                    NominalDiameter dynNd = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, isoPoint.Diameter);
                    nameValues.Add("NominalDiameter", dynNd.ToString(), false);
                    endTypes.Add(isoPoint.ConnectionType);
                }
            }
            // All end types go in as one list under a single EndType entry, unlike the diameters,
            // which are added one at a time.
            nameValues.Add("EndType", endTypes, false);
            nameValues.Add("PartFamilyLongDesc", component.Attributes["DESCRIPTION"], true); // For extent specpart cache.

            // The SKEY attribute narrows the search only when present; an empty or missing value
            // adds no criterion.
            string isoPartSeq = component.Attributes["SKEY"];
            if (!String.IsNullOrEmpty(isoPartSeq))
            {
                nameValues.Add("ContentIsoSymbolDefinition", isoPartSeq, false); // For extent specpart cache
            }

            //fitting end type has been defined, fitting topology not define. We will use service name to choose tee, lateral or wye.
            string partSerivceName = component.ClassName;

            bool mayWrongFitting = false;
            // Order matters: a component that passes the lateral check is never tested as a wye,
            // and TeeIsWye may set mayWrongFitting, which the fallback below reads.
            if (pcfComp.TeeIsLateral())
                partSerivceName = "Lateral";
            else if (pcfComp.TeeIsWye(ref mayWrongFitting))
                partSerivceName = "Wye";
            else if (pcfComp.IsElbowSideOutlet())
                partSerivceName = "ElbowSideOutlet";

            bool success = false;
            // success is set by each lookup and, together with specPart, decides whether the
            // custom-parts search runs.
            SpecPart specPart = SpecPartHelper.TryFetchSpecPart(specName, partSerivceName, nameValues,
                pcfComp.ConnectionPoints, Utils.CurrentProjectLengthUnit, out success);
    
            // No tee found in spec: try a lateral instead.
            if (specPart == null && partSerivceName.ToLower() == "tee")
            {
                specPart = SpecPartHelper.TryFetchSpecPart(specName, "Lateral", nameValues, pcfComp.ConnectionPoints,
                    Utils.CurrentProjectLengthUnit, out success);
            }
            // Tee found but its connection points do not match: check for a wye part.
            else if ((specPart != null) && (partSerivceName.ToLower() == "tee") && (!success))
            {
                // If TeeIsWye flagged a possible wrong fitting, the unmatched tee is discarded
                // before the wye lookup; a wye replaces specPart only when it is found and success
                // is true.
                if (mayWrongFitting)
                    specPart = null;
                SpecPart eqSpecPart = SpecPartHelper.TryFetchSpecPart(specName, "Wye", nameValues, pcfComp.ConnectionPoints,
                    Utils.CurrentProjectLengthUnit, out success);
                if ((eqSpecPart != null) & success)
                    specPart = eqSpecPart;
            }

            // The custom-parts search runs when no spec part was found or the last lookup reported
            // no match; success is reset to true first, and that is the value AddLog later
            // receives.
            if (specPart == null || !success)
            {
                success = true;
                // Add keyword only to search from cylinders 
                nameValues.Add("Keyword", "cylinder", true);
                specPart = SpecPartHelper.TryFetchCustomPartsSpecPart(partSerivceName, nameValues,
                    pcfComp.ConnectionPoints, Utils.CurrentProjectLengthUnit);
                // Update parameter values for the spec part fetched from Customparts.db
                if (specPart != null)
                    UpdateSpecPartParameters(specPart, pcfComp);
            }

            // Add Log
            AddLog(PCFInLogger.Logger, specPart, pcfComp, specName, success);

            // Both failure paths, no part or no valid symbol, draw a center line for the component
            // and return null.
            if (specPart == null)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            ObjectId symId = Utils.GetSpecPartSymbolId(specPart, Utils.CurrentProjectLengthUnit);
            if (!symId.IsValid)
            {
                DrawCenterLine(pcfComp);
                return null;
            }

            PipeInlineAsset asset = new PipeInlineAsset();
            asset.SymbolId = symId;

            // Unlike StubEndCreator, the fetched spec part is passed to the alignment together
            // with the component.
            PartAlignment.AlignPart(asset, pcfComp, specPart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(specPart, asset);
            return asset;
        }

    }
}
