/*
 * Creates a gland connector for a PCF component that FlangeIsGland accepts. It needs exactly two
 * connection points. It then queries the mapped spec for one Gland part by both diameters plus the
 * optional pressure and schedule classes, and wraps that part's symbol in a block sub-part of a
 * new connector. The connector is added under the current line group with the name Gland. A
 * missing spec part, a wrong port count or any thrown exception gives null.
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
    internal class GlandConnectorCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent connectorComp)
        {
            if (null == connectorComp) return false;

            return connectorComp.FlangeIsGland();
        }

        public virtual Part Create(PCFComponent connectorComp)
        {
            if (null == connectorComp) return null;

            // The type check is repeated here, so a direct call with a component that is not a
            // gland returns null.
            if (false == IsForBlock(connectorComp)) return null;

            Part spart = null;
            try
            {
                spart = CreateGlandConnector(connectorComp);
            }
            catch (Exception)
            {
                spart = null;
            }

            return spart;
        }

        private Connector CreateGlandConnector(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;
            var connectionPts = pcfComp.ConnectionPoints;

            // Two ports are required; components with one port or three ports stop here.
            if (connectionPts.Count() != 2) return null;

            NominalDiameter fND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.Start.Diameter);
            NominalDiameter tND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.End.Diameter);

            var values = new SpecPartNameValues();
            // The start diameter is added before the end diameter, matching port order.
            values.Add("NominalDiameter", fND.ToString());
            values.Add("NominalDiameter", tND.ToString());

            string pressureClass = c.Attributes["PressureClass"];
            // Empty pressure or schedule class attributes are left out of the query rather than
            // added as blank values.
            if (false == string.IsNullOrEmpty(pressureClass))
            {
                values.Add("PressureClass", pressureClass, true);
            }

            string schClass = c.Attributes["SCHClass"];
            if (false == string.IsNullOrEmpty(schClass))
            {
                values.Add("SCHClass", schClass, true);
            }

            string spec = PCFSetting.GetMappingSpec(c.Attributes["PIPING-SPEC"]);
            var sparePart = SpecPartHelper.TryFetchOneSpecPart(spec, "Gland", values);
            if (null == sparePart)
            {
                return null;
            }

            var conn = new Connector();

            // block
            var block = new BlockSubPart();
            // The symbol is resolved for the current project length unit before it is assigned to
            // the block.
            ObjectId symbolId = Utils.GetSpecPartSymbolId(sparePart, Utils.CurrentProjectLengthUnit);
            block.SymbolId = symbolId;

            conn.AddSubPart(block);

            var partSzpCol = new PartSizePropertiesCollection();
            partSzpCol.Add(sparePart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add("Gland", partSzpCol, conn);

            return conn;
        }
    }
}
