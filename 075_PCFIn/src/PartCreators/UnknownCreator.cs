/*
 * Catch-all creator for components that have no specific part. It accepts any component that
 * passes the base check, has at least two distinct connection points, and is not a connector, end
 * connection, support, gasket, bolt or weld. Create places nothing: it draws a center line, logs
 * the component with no spec part, an empty spec name and a failed result, and then returns null.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCFIn.PartCreators
{
    public class UnknownCreator: BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            if (!base.IsForBlock(pcfComp))
            {
                return false;
            }

            //Unknown component should not be an end-connection,port2...
            //Unknown component should have 2 connection points at least.
            List<Point3d> points = pcfComp.ConnectionPoints;
            // Distinct removes repeated points, so a component whose two points coincide counts as
            // having one point and is rejected.
            if (points == null || points.Distinct() == null || points.Distinct().ToList().Count < 2)
                return false;


            Autodesk.ProcessPower.Iso.Data.Component component = pcfComp.Model;
            // Class names are upper-cased before comparison, so the exclusions match regardless of
            // case.
            if (component is Autodesk.ProcessPower.Iso.Data.Connector ||
                component is Autodesk.ProcessPower.Iso.Data.EndConnection ||
                component.ClassName.ToUpper() == "SUPPORT" || 
                component.ClassName.ToUpper() == "CONNECTOR" || 
                component.ClassName.ToUpper() == "GASKET"||
                component.ClassName.ToUpper() == "BOLT"||
                component.ClassName.ToUpper() == "WELD")
                return false;

            return true;        
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            // Draw a center line in place of the part.
            DrawCenterLine(pcfComp);

            //Add log
            AddLog(PCFInLogger.Logger, null, pcfComp, string.Empty, false);

            return null;
        }
    }
}
