/*
 * Builds a stub-end or collar inline part for a PCF component by looking up a matching spec part
 * and placing it in the drawing. IsForBlock and Create both reject a null component or model.
 * Create then hands off to CreateStubEnd, which converts both end diameters to nominal sizes and
 * queries the mapped piping spec with LAP and BW end types. It then resolves the part's symbol,
 * aligns a new PipeInlineAsset to the component and adds it to the current line group. A missing
 * spec part or an invalid symbol yields null.
 */
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PCFInReader;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dHostMgd.Extensions;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dObjects.DataLinks;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnP3dPartsRepository.AttachmentDataBase;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    public class StubEndCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            return pcfComp.BeStubEnd();
        }

        public virtual Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;
           
            return CreateStubEnd(pcfComp);
        }

        Autodesk.ProcessPower.PnP3dObjects.Part CreateStubEnd(PCFComponent pcfComp)
        {
            Autodesk.ProcessPower.Iso.Data.Component component = pcfComp.Model;
            if (component == null)
                return null;
            // Start and end diameters are both converted with the nominal-diameter unit from the
            // current PCF setting, and each is added as its own NominalDiameter criterion below.
            NominalDiameter nd1 = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, component.Start.Diameter);
            NominalDiameter nd2 = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, component.End.Diameter);

            SpecPartNameValues nameValues = new SpecPartNameValues();
            nameValues.Add("NominalDiameter", nd1.ToString(), false);
            nameValues.Add("NominalDiameter", nd2.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", component.Attributes["DESCRIPTION"], true); // For extent specpart cache.
            nameValues.Add("EndType", "LAP", false);
            nameValues.Add("EndType", "BW", false);

            string serviceName = "StubEnd";
            // Collar-type stub ends are looked up under the Collar service name instead of
            // StubEnd, with the same criteria.
            if (pcfComp.BeCollarTypeStubEnd())
            {
                serviceName = "Collar";
            }
            SpecPart specPart = SpecPartHelper.TryFetchOneSpecPart(PCFSetting.GetMappingSpec(component.Attributes["PIPING-SPEC"]), serviceName, nameValues);
            if (specPart == null)
                return null;

            ObjectId symId = Utils.GetSpecPartSymbolId(specPart, Utils.CurrentProjectLengthUnit);
            if (!symId.IsValid)
                return null;
            PipeInlineAsset inlineAsset = new PipeInlineAsset();
            inlineAsset.SymbolId = symId;

            // Alignment happens before the asset is added; null is passed for the spec part here,
            // whereas TeeCreator passes the fetched one.
            PartAlignment.AlignPart(inlineAsset, pcfComp, null);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(specPart, inlineAsset);
            return inlineAsset;
        }
    }
}
