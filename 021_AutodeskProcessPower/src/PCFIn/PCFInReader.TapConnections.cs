namespace Autodesk.ProcessPower.PCFIn
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.ProcessPower.Iso.Core.Service;
    using Autodesk.ProcessPower.Iso.Data;
    using Autodesk.ProcessPower.Iso.IO;

    public partial class PCFInReader
    {
        /// <summary>
        /// A stub-in branch (a block with TAP-CO-ORDS) is tapped onto a pipe of its run at the tap
        /// point: the tap is kept in the shared tap connection table and the pipe gets a connection
        /// point there.
        /// </summary>
        private void RestoreTapConnectionForStubin(PCFModel model, Dictionary<Point3d, List<PCFComponent>> componentDictionary)
        {
            foreach (PCFComponent component in componentDictionary.Values.SelectMany(list => list).Distinct().ToList())
            {
                double[] tap = PCFBlock.ParsePoint(component.Model.Attributes["TAP-CO-ORDS"]);
                if (tap == null)
                    continue;

                var tapPoint = new Point3d(tap);
                DataService._dictTapConnectionInfo[component.Id] = tapPoint;

                // The run the branch is tapped onto gets a connection point at the tap, so the
                // graph relates the two there.
                PCFComponent run = componentDictionary.Values.SelectMany(list => list)
                    .FirstOrDefault(c => c != component && c.Model is Pipe && c.Model.Start.Point.DistanceTo(tapPoint) + tapPoint.DistanceTo(c.Model.End.Point) - c.Model.Length <= Tolerance.Global.EqualPoint + 1e-9);
                if (run == null || run.Model.DynamicConnectionPoints.Any(p => p.Point.IsEqualTo(tapPoint)))
                    continue;

                IsoPoint3d branchEnd = component.Model.Start.Point.DistanceTo(tapPoint) <= component.Model.End.Point.DistanceTo(tapPoint)
                    ? component.Model.Start : component.Model.End;
                var tapConnection = new IsoPoint3d("D" + (run.Model.DynamicConnectionPoints.Count + 1), tapPoint, branchEnd.Diameter, branchEnd.ConnectionType);
                tapConnection.Direction = tapPoint.GetVectorTo(branchEnd.Point).IsZeroLength() ? branchEnd.Direction : tapPoint.GetVectorTo(branchEnd.Point).GetNormal();
                run.Model.DynamicConnectionPoints.Add(tapConnection);
                List<PCFComponent> atTap;
                if (!componentDictionary.TryGetValue(tapPoint, out atTap))
                    componentDictionary[tapPoint] = atTap = new List<PCFComponent>();
                atTap.Add(run);
            }
        }
    }
}
