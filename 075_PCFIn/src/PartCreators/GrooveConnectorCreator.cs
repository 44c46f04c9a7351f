/*
 * Creates a grooved clamp connector for a PCF component that BeClamp accepts. With exactly two
 * connection points, it queries the mapped spec for one Clamp part using both diameters and any
 * pressure or schedule class. It puts that part's symbol in a block sub-part, aligns the connector
 * to the component and adds it under the current line group as Clamped. A missing part, any other
 * port count or any exception during creation gives null.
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
    internal class GrooveConnectorCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent connectorComp)
        {
            if (null == connectorComp) return false;

            return connectorComp.BeClamp();
        }

        public virtual Part Create(PCFComponent connectorComp)
        {
            if (null == connectorComp) return null;

            // The type check is repeated in Create, so a direct call with a non-clamp component
            // returns null.
            if (false == IsForBlock(connectorComp)) return null;

            Part spart = null;
            try
            {
                spart = CreateGrooveConnector(connectorComp);
            }
            catch (Exception)
            {
                spart = null;
            }

            return spart;
        }

        private Connector CreateGrooveConnector(PCFComponent pcfComp)
        {
            var c = pcfComp.Model;
            var connectionPts = pcfComp.ConnectionPoints;

            // Only two-port components pass, and both the start and end diameters feed the query.
            if (connectionPts.Count() != 2) return null;

            NominalDiameter fND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.Start.Diameter);
            NominalDiameter tND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, c.End.Diameter);

            var values = new SpecPartNameValues();
            values.Add("NominalDiameter", fND.ToString());
            values.Add("NominalDiameter", tND.ToString());

            string pressureClass = c.Attributes["PressureClass"];
            // Pressure and schedule class narrow the lookup only when the attribute is non-empty.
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
            var sparePart = SpecPartHelper.TryFetchOneSpecPart(spec, "Clamp", values);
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

            // Alignment comes before the adder call, so the connector is positioned before it is
            // added under the line group.
            PartAlignment.AlignPart(conn, pcfComp, null);

            var partSzpCol = new PartSizePropertiesCollection();
            partSzpCol.Add(sparePart);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add("Clamped", partSzpCol, conn);

            return conn;
        }
    }
}
