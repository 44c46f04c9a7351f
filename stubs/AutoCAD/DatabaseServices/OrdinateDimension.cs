// Stand-in for the CAD host's ordinate dimension (Autodesk.AutoCAD.DatabaseServices.OrdinateDimension): the X or Y
// distance of its defining point from its origin, drawn as a leader from the defining point to the leader end.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class OrdinateDimension : Dimension
    {
        public OrdinateDimension() { }

        public bool UsingXAxis { get; set; }
        public Point3d Origin { get; set; }
        public Point3d DefiningPoint { get; set; }
        public Point3d LeaderEndPoint { get; set; }

        public override double Measurement => Math.Abs(UsingXAxis ? DefiningPoint.X - Origin.X : DefiningPoint.Y - Origin.Y);

        internal override IEnumerable<(Point3d start, Point3d end)> Lines() { yield return (DefiningPoint, LeaderEndPoint); }

        internal override Point3d DefaultTextPosition() => LeaderEndPoint;

        internal override Vector3d TextDirection() => (LeaderEndPoint - DefiningPoint).GetNormal();
    }
}
