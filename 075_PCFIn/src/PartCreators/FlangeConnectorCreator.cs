/*
 * Creates a flanged joint connector for a PCF component that is a gasket. It needs both a Gasket
 * part and a BoltSet part from the mapped spec, queried by the component's diameters and its
 * optional pressure and schedule classes; if either part is missing, nothing is created. The
 * connector gets two sub-parts: a block sized at the start diameter, which takes the gasket's
 * symbol when the gasket defines content geometry, and a bolt set. It is aligned to the component
 * and then added through a piping object adder under the current line group with the name Flanged.
 * Any exception during creation yields null.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PartsRepository;
using CompInfo = Autodesk.ProcessPower.Iso.Data.Component;

namespace PCFIn.PartCreators
{
    public class FlangeConnectorCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent connectorComp)
        {
            if (null == connectorComp) return false;

            return connectorComp.BeGasket();
        }

        public virtual Part Create(PCFComponent connectorComp)
        {
            if (null == connectorComp) return null;

            // Create repeats the IsForBlock check, so a direct call with a non-gasket component
            // returns null instead of building a part.
            if (false == IsForBlock(connectorComp)) return null;

            Part spart = null;
            try
            {
                spart = CreateFlangeConnector(connectorComp);
            }
            catch (Exception)
            {
                spart = null;
            }

            return spart;
        }

        private Connector CreateFlangeConnector(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;
            var connectionPts = pcfComp.ConnectionPoints;

            if (connectionPts.Count() <= 0) return null;
            // Components with no connection points, or whose two ports overlap, produce no
            // connector.
            if (pcfComp.IsTwoPortsOverlapped()) return null;

            NominalDiameter fND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.Start.Diameter);
            NominalDiameter tND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.End.Diameter);

            string spec = PCFSetting.GetMappingSpec(c.Attributes["PIPING-SPEC"]);

            var values = new SpecPartNameValues();
            values.Add("NominalDiameter", fND.ToString());
            values.Add("NominalDiameter", tND.ToString());

            string pressureClass = c.Attributes["PressureClass"];
            // Pressure and schedule class are added only when present, so an empty attribute does
            // not narrow the lookup.
            if (false == string.IsNullOrEmpty(pressureClass))
            {
                values.Add("PressureClass", pressureClass, true);
            }

            string schClass = c.Attributes["SCHClass"];
            if (false == string.IsNullOrEmpty(schClass))
            {
                values.Add("SCHClass", schClass, true);
            }

            var gasketSparePart = SpecPartHelper.TryFetchOneSpecPart(spec, "Gasket", values);
            // The extra -NominalDiameter entry is added after the gasket lookup, so only the bolt
            // set query sees it; moving it earlier would change what the gasket query is given.
            values.Add("-NominalDiameter", tND.ToString());
            var boltSetSparePart = SpecPartHelper.TryFetchOneSpecPart(spec, "BoltSet", values);
            if (null == gasketSparePart || null == boltSetSparePart)
            {
                return null;
            }

            var connector = new Connector();
            connector.SlopeTolerance = 0.1;
            connector.OffsetTolerance = 0;

            //block
            var block = new BlockSubPart();
            if (gasketSparePart.PropValue("ContentGeometryParamDefinition") != null)
            {
                ObjectId symbolId = Utils.GetSpecPartSymbolId(gasketSparePart, Utils.CurrentProjectLengthUnit);
                block.SymbolId = symbolId;
            }

            block.PartSizeProperties.NominalDiameter = fND;
            connector.AddSubPart(block);

            //bolt set
            var boltSet = new BoltSetSubPart();
            boltSet.PartSizeProperties.NominalDiameter = fND;
            var lengthUnit = Utils.CurrentProjectLengthUnit;
            double scale = NominalDiameter.GetScale(fND.EUnits, lengthUnit);
            // Bolt length is twice the start diameter in project length units: with a scale of
            // 25.4 and an ND value of 4, this gives 4 * 25.4 * 2 = 203.2.
            boltSet.Length = fND.Value * scale * 2;
            connector.AddSubPart(boltSet);

            // Alignment happens before the adder call, so the connector is already positioned when
            // it is added.
            PartAlignment.AlignPart(connector, pcfComp, null);


            var partSzpCol = new PartSizePropertiesCollection();
            partSzpCol.Add(gasketSparePart);
            partSzpCol.Add(boltSetSparePart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;

            adder.Add("Flanged", partSzpCol, connector);

            return connector;
        }
    }
}
