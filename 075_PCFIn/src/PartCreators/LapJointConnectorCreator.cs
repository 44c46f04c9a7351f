/*
 * Creates a lap-joint connector for a stub end PCF component. Create checks BeStubEnd itself,
 * because the class has no base type, and turns any exception into null. The builder needs two
 * connection points and picks the StubEnd or Collar family. It fetches one spec part using both
 * diameters and any pressure or schedule class, and wraps that part's symbol in a block sub-part.
 * It then aligns the connector and adds it under the current line group.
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
    internal class LapJointConnectorCreator
    {
        public Part Create(PCFComponent pcfComp)
        {
            if (null == pcfComp || null == pcfComp.Model)
            {
                return null;
            }

            if (false == pcfComp.BeStubEnd()) return null;

            Part spart = null;
            try
            {
                spart = CreateLapJointConnector(pcfComp);
            }
            catch (Exception)
            {
                spart = null;
            }

            return spart;
        }

        private Connector CreateLapJointConnector(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;
            var connectionPts = pcfComp.ConnectionPoints;

            // Components without exactly two ports are not built.
            if (connectionPts.Count() != 2) return null;

            NominalDiameter fND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.Start.Diameter);
            NominalDiameter tND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.End.Diameter);

            var values = new SpecPartNameValues();
            values.Add("NominalDiameter", fND.ToString());
            values.Add("NominalDiameter", tND.ToString());

            string pressureClass = c.Attributes["PressureClass"];
            // An empty pressure or schedule class is skipped, leaving the lookup unrestricted on
            // that property.
            if (false == string.IsNullOrEmpty(pressureClass))
            {
                values.Add("PressureClass", pressureClass, true);
            }

            string schClass = c.Attributes["SCHClass"];
            if (false == string.IsNullOrEmpty(schClass))
            {
                values.Add("SCHClass", schClass, true);
            }

            // Collar-type stub ends use the Collar family. The chosen name also names the
            // connection in the adder call, so the two stay in step.
            string partFamily = "StubEnd";
            if (pcfComp.BeCollarTypeStubEnd())
            {
                partFamily = "Collar";
            }

            string spec = PCFSetting.GetMappingSpec(c.Attributes["PIPING-SPEC"]);
            var sparePart = SpecPartHelper.TryFetchOneSpecPart(spec, partFamily, values);
            if (null == sparePart)
            {
                return null;
            }

            var conn = new Connector();

            // block
            var block = new BlockSubPart();
            ObjectId symbolId = Utils.GetSpecPartSymbolId(sparePart, Utils.CurrentProjectLengthUnit);
            block.SymbolId = symbolId;

            conn.AddSubPart(block);

            // The connector is aligned before it is added.
            PartAlignment.AlignPart(conn, pcfComp, null);

            var partSzpCol = new PartSizePropertiesCollection();
            partSzpCol.Add(sparePart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(partFamily, partSzpCol, conn);

            return conn;
        }
    }
}
