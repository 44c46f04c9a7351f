/*
 * Creates a clamp for PCF components that BeClamp identifies. It looks up one Clamp spec part by
 * end diameters, description and end types, builds an inline asset from that part's symbol, aligns
 * it to the component and adds it to the model on the current line group. Unlike creators derived
 * from BaseCreator, it writes no log and draws no center line; it returns null when the spec part
 * or its symbol is not found.
 */
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;

namespace PCFIn.PartCreators
{
    public class ClampCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            return pcfComp.BeClamp();
        }

        public virtual Part Create(PCFComponent pcfComp)
        { 
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreateClamp(pcfComp);
        }

        private Part CreateClamp(PCFComponent pcfComp)
        {
            var comp = pcfComp.Model;
            if (comp == null)
                return null;

            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, comp.Start.Diameter);
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, comp.End.Diameter);

            string compSpec = PCFSetting.GetMappingSpec(comp.Attributes["PIPING-SPEC"]);

            SpecPartNameValues nameValues = new SpecPartNameValues();

            nameValues.Add("NominalDiameter", startND.ToString(), false);
            nameValues.Add("NominalDiameter", endND.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", comp.Attributes["DESCRIPTION"], true);
            nameValues.Add("EndType", comp.Start.ConnectionType, false);
            nameValues.Add("EndType", comp.End.ConnectionType, false);

            string partFamilyLongDesc = @"Clamp";
            // With no matching clamp the method returns null and nothing is added to the model.
            var specPart = SpecPartHelper.TryFetchOneSpecPart(compSpec, partFamilyLongDesc, nameValues);
            if (specPart == null)
                return null;

            // Now create part, set position and rotation Euler angles
            var id = Utils.GetSpecPartSymbolId(specPart, Utils.CurrentProjectLengthUnit);
            // The symbol id is resolved in the project length unit; an invalid id also returns
            // null.
            if (!id.IsValid)
                return null;

            PipeInlineAsset clamp = new PipeInlineAsset();
            clamp.SymbolId = id;

            // Alignment is applied before the asset is added, so it enters the model already
            // positioned.
            PartAlignment.AlignPart(clamp, pcfComp);

            // Add to model
            Autodesk.ProcessPower.PnP3dObjects.PipingObjectAdder po = Utils.CreatePipingObjectAdder();
            po.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            po.Add(specPart, clamp);

            return clamp;
        }
    }
}
