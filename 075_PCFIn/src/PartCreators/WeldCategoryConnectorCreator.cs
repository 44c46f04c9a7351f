/*
 * Builds a weld connector for PCF components that BeWeld identifies. Create rechecks IsForBlock
 * and wraps CreateConnector so that any exception yields null instead of escaping. CreateConnector
 * maps the weld connection type to a type name and builds a non-spec part size from the start
 * diameter. It then creates a Connector with one WeldSubPart whose width is the start-to-end
 * distance and places it at the start point. When start and end differ, it turns the connector to
 * meet a port facing against the start direction. The connector is then added to the current line
 * group under the weld type name.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.PartsRepository;


namespace PCFIn.PartCreators
{
    public class WeldCategoryConnectorCreator : IPartCreator
    {
        public virtual bool IsForBlock(PCFComponent connectorComp)
        {
            if (connectorComp == null)
                return false;
            return connectorComp.BeWeld();
        }

        public virtual Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;
            if (!IsForBlock(pcfComp))
                return null;

            Part success = null;
            // Catch all exceptions so that a failure here does not stop the import.
            try
            {
                success = CreateConnector(pcfComp);
            }
            catch (Exception)
            {
                success = null;
            }

            return success;
        }

        Connector CreateConnector(PCFComponent pcfComp)
        {
            Autodesk.ProcessPower.Iso.Data.Component component = pcfComp.Model;
            if (component == null)
                return null;

            string weldType;
            // Any connection type not listed here falls back to Buttweld, and FusionWeld maps to
            // the spelling Fusionweld.
            switch(pcfComp.WeldConnectionType)
            {
                case ConnectionType.Buttweld:
                    weldType = "Buttweld";
                    break;
                case ConnectionType.Socketweld:
                    weldType = "Socketweld";
                    break;
                case ConnectionType.Thread:
                    weldType = "Thread";
                    break;
                case ConnectionType.FusionWeld:
                    weldType = "Fusionweld";
                    break;
                default:
                    weldType = "Buttweld";
                    break;
            }

            // A component with no connection points yields null before any part is built.
            if (pcfComp.ConnectionPoints.Count() <= 0)
                return null;

            // Note: there will be errors if the connector is dyn port.
            Autodesk.ProcessPower.Iso.Data.IsoPoint3d ip = component.Start;
            // Only the start point supplies diameter, position and direction; the end point is
            // used just for the width and the orientation test.
            double diameter = ip.Diameter;            

            //Convert unit (USERINCHES, USERMM)
            NominalDiameter nd = PCFUnitConvertor.ConvertNominalDiameter(
                PCFSetting.CurrentPCFSetting.NDUnit, diameter);
            
            // Build part size
            string specName = PCFSetting.GetMappingSpec(component.Attributes["PIPING-SPEC"]);
            // The size is recorded both on the NominalDiameter property and as separate value and
            // unit entries, and the weld type serves as name, type and both descriptions.
            PartSizePropertiesCollection psps = new PartSizePropertiesCollection();
            PartSizeProperties partsize = new NonSpecPart();
            partsize.Name = weldType;
            partsize.Type = weldType;
            partsize.NominalDiameter = nd;
            partsize.SetPropValue("NominalDiameter", nd.Value);
            partsize.SetPropValue("NominalUnit", nd.Units);
            partsize.SetPropValue("PartSizeLongDesc", weldType);
            partsize.SetPropValue("ShortDescription", weldType);
            psps.Add(partsize);

            // Build part
            Connector connector = new Connector();
            connector.SlopeTolerance = 0.1;
            connector.OffsetTolerance = 0.0;

            //we need to get the WeldSubParts length as inputs here
            double length = (component.Start.Point - component.End.Point).Length;
            WeldSubPart subpart = new WeldSubPart();
            subpart.Width = length;
            subpart.PartSizeProperties.NominalDiameter = nd;
            subpart.PartSizeProperties.Type = weldType;
            connector.AddSubPart(subpart);

            connector.Position = ip.Point;
            // Coincident start and end points skip the orientation step, which leaves the
            // connector at the start point with no transform applied.
            if (component.Start.Point != component.End.Point)
            {
                Matrix3d mat = Matrix3d.Identity;
                Port p1 = connector.GetPorts(PortType.All)[0];
                // The temporary port points opposite the start direction; the attach matrix
                // computed from it and the connector's first port is applied to the connector, and
                // the port is disposed once the matrix exists.
                using (Port p2 = new Port())
                {
                    p2.Position = ip.Point;
                    p2.Direction = -ip.Direction;
                    mat = RoutingHelper.CalculateAttachMatrix(p1, RoutingHelper.CalculateNormal(p1, null), p2, RoutingHelper.CalculateNormal(p2, null));
                }
                connector.TransformBy(mat);
            }

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(weldType, psps, connector);
            return connector;
        }

    }
}
