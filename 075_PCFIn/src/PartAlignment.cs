/*
 * Moves piping parts in the drawing so their ports land on the connection points of imported PCF
 * components. Most alignments go through CalculateMatrix, which builds a coordinate frame from
 * three source points and another from three target points, then maps one frame onto the other;
 * the result is applied with Part.TransformBy. The AlignPart overloads choose those three points
 * per case: flange glands, overlapped ports, single-port parts, two-port parts, olets, valves with
 * a spindle direction, and multi-port parts. The second AlignPart overload (outside its olet
 * branch) and AlignECCReducer then call SetPCFINTolerance. That call widens the shared
 * TranslateHelper.PCFINTolerance, so the tolerance is global state that grows across calls.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using PnPCAD.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Exception = System.Exception;

namespace PCFIn
{
    public static class PartAlignment
    {
        /// <summary>
        /// Returns true on the Model tab (TILEMODE on) and also in a layout when the active
        /// viewport is not CVPORT 1. CVPORT 1 is the paper space viewport itself, so only editing
        /// paper space directly returns false.
        /// </summary>
        public static bool IsModelSpace()
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            if (db.TileMode == true)
                return true;

            int nCurrentView = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("CVPORT"));
            if (nCurrentView != 1)
                return true;

            return false;
        }

        /// <summary>
        /// Midpoint, found by summing the coordinates and scaling by 0.5; for example (0,0,0) and
        /// (2,4,6) give (1,2,3).
        /// </summary>
        public static Point3d GetCenter(Point3d p1, Point3d p2)
        {
            Point3d result = new Point3d(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
            result = result * 0.5;
            return result;
        }

        /// <summary>
        /// Z axis of the current UCS, as the cross product of its X and Y directions; the paper
        /// space UCS is used when IsModelSpace is false.
        /// </summary>
        public static Vector3d GetUCSZAxis()
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            if (IsModelSpace())
            {
                return db.Ucsxdir.CrossProduct(db.Ucsydir);
            }
            else
            {
                return db.Pucsxdir.CrossProduct(db.Pucsydir);
            }
        }

        /// <summary>
        /// Returns a unit vector perpendicular to wcsXVec. If any component is zero, the matching
        /// world axis is already perpendicular. Z is tested first, so (1,0,0) gets ZAxis and
        /// (1,0,2) gets YAxis.
        /// </summary>
        public static Vector3d CreateNormal(Vector3d wcsXVec)
        {
            if (wcsXVec.Z == 0.0)
            {
                return Vector3d.ZAxis;
            }
            if (wcsXVec.Y == 0.0)
            {
                return Vector3d.YAxis;
            }
            if (wcsXVec.X == 0.0)
            {
                return Vector3d.XAxis;
            }

            // No zero component, so the UCS Z axis is used. It is projected to be perpendicular to
            // the input, or an arbitrary perpendicular is taken when the two are parallel.
            Vector3d ucsZAxis = GetUCSZAxis();
            if (ucsZAxis.IsParallelTo(wcsXVec))
            {
                ucsZAxis = wcsXVec.GetPerpendicularVector();
            }
            else
            {
                // The double cross product gives a vector in the plane of ucsZAxis and wcsXVec
                // that is perpendicular to wcsXVec, the UCS Z with its along-axis part removed.
                Vector3d normal = ucsZAxis.CrossProduct(wcsXVec);
                ucsZAxis = wcsXVec.CrossProduct(normal);
            }
            ucsZAxis = ucsZAxis.GetNormal();
            return ucsZAxis;

        }

        /// <summary>
        /// Unit normal of the plane through the three points, built from the vectors pt1→pt0 and
        /// pt2→pt0. A zero vector means pt0 coincides with another point, and CalculateMatrix
        /// treats that as a reason to return Identity. Collinear points have no unique plane, so
        /// CreateNormal supplies any perpendicular; this is the usual path when the third point is
        /// a midpoint.
        /// </summary>
        public static Vector3d CalculateNormal(Point3d pt0, Point3d pt1, Point3d pt2)
        {
            if (pt0 == pt1 || pt0 == pt2)
            {
                return new Vector3d(0, 0, 0);
            }

            Vector3d v1 = (pt0 - pt1).GetNormal();
            Vector3d v2 = (pt0 - pt2).GetNormal();
            if (!v1.IsParallelTo(v2))
            {
                return v1.CrossProduct(v2).GetNormal();
            }
            return CreateNormal(v1);
        }

        /// <summary>
        /// Maps a frame at pt0 onto a frame at toPt0. Each frame's X axis points from the second
        /// point toward the first, Z is the plane normal of the three points, and Y = Z × X.
        /// Coincident or degenerate input gives Identity, so the part is left where it is.
        /// </summary>
        private static Matrix3d CalculateMatrix(Point3d pt0, Point3d pt1, Point3d pt2,
            Point3d toPt0, Point3d toPt1, Point3d toPt2)
        {
            if (pt0 == pt1 || pt0 == pt2 || toPt0 == toPt1 || toPt0 == toPt2)
            {
                return Matrix3d.Identity;
            }

            Vector3d zvec = CalculateNormal(pt0, pt1, pt2);
            if (zvec.IsZeroLength())
            {
                return Matrix3d.Identity;
            }
            Vector3d toZvec = CalculateNormal(toPt0, toPt1, toPt2);
            if (toZvec.IsZeroLength())
            {
                return Matrix3d.Identity;
            }
            Point3d orgin = pt0;
            Vector3d xvec = (pt0 - pt1).GetNormal();

            Vector3d yvec = zvec.CrossProduct(xvec).GetNormal();

            Point3d toOrigin = toPt0;
            Vector3d toXvec = (toPt0 - toPt1).GetNormal();

            Vector3d toYvec = toZvec.CrossProduct(toXvec).GetNormal();

            Matrix3d mat = Matrix3d.AlignCoordinateSystem(orgin, xvec, yvec, zvec,
                                        toOrigin, toXvec, toYvec, toZvec);
            // After the alignment, pt1's image is compared with toPt1 before and after a half turn
            // about the target X axis through toPt0.
            Point3d newPt = pt1.TransformBy(mat);
            double oldDist = newPt.DistanceTo(toPt1);
            Matrix3d move180 = Matrix3d.Rotation(Math.PI, (toPt0 - toPt1).GetNormal(), toPt0);
            newPt = newPt.TransformBy(move180);
            double newDist = newPt.DistanceTo(toPt1) - oldDist;

            // The flip is kept only when it brings pt1 closer by more than 1e-6. PreMultiplyBy
            // makes the flip run after the alignment, not before it.
            if (Math.Abs(newDist) > 0.000001 && newDist < 0.0)
            {
                mat = mat.PreMultiplyBy(move180);
            }



            return mat;
        }

        /// <summary>
        /// Turns a two-port part end to end by mapping port 0 onto port 1's position and port 1
        /// onto port 0's, pivoting about their midpoint. The three points are collinear, so the
        /// plane comes from CreateNormal. A part without exactly two static ports is left
        /// unchanged.
        /// </summary>
        public static void ReversePart(Part part)
        {
            if (part == null)
                return;

            PortCollection ports = part.GetPorts(PortType.Static);
            if (ports.Count != 2)
                return;

            Point3d pt0 = ports[0].Position;
            Point3d pt1 = ports[1].Position;
            Point3d orgin = GetCenter(pt0, pt1);
            Matrix3d mat = CalculateMatrix(pt0, pt1, orgin, pt1, pt0, orgin);
            part.TransformBy(mat);
        }

        public static void ReversePart(ObjectId partId, PCFComponent comp)
        {
            if (!partId.IsValid)
                return;

            // The part must be open for write for TransformBy. IsReversePart is set after the
            // commit even when the object is not a Part.
            using (Transaction trans = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Part part = trans.GetObject(partId, OpenMode.ForWrite) as Part;
                if (part != null)
                {
                    ReversePart(part);
                }
                trans.Commit();
            }
            comp.IsReversePart = true;
        }

        /// <summary>
        /// Handles only two cases, a flange gland and overlapped ports; any other component returns
        /// true without moving the part. False comes from null input, missing connection points, no
        /// flange relation, an unresolved port, or no gasket/pipe neighbour.
        /// </summary>
        public static bool AlignPart(Part part, PCFModel pcfModel, PCFComponent pcfComp)
        {
            if (part == null || pcfModel == null || pcfComp == null || pcfComp.Model == null)
                return false;

            var compModel = pcfComp.Model;
            List<Point3d> compPts = pcfComp.ConnectionPoints;
            if (compPts.Count == 0)
                return false;

            PortCollection ports = part.GetPorts(PortType.Both);
            if (pcfComp.FlangeIsGland()) //flange
            {
                // Only the first Flange relation is used.
                IEnumerable<PCFConnection<PCFComponent>> conns = pcfModel.FindRelations(Autodesk.ProcessPower.Iso.Data.RelationType.Flange, pcfComp).OfType<PCFConnection<PCFComponent>>();

                if (conns.Count() == 0)
                    return false;

                PCFConnection<PCFComponent> conn = conns.First();
                PCFComponent source = conn.Source;
                string srcPointName = conn.SourcePointName;
                PCFComponent target = conn.Target;
                string tarPointName = conn.TargetPointName;

                PCFComponent nextComp = null;
                string currPointName = null;
                Port currPort = null;
                // Finds which end of the relation is this component. currPort is this part's port
                // named by this side's point name. currPointName is the neighbour's point name,
                // looked up below.
                if (source.Id == pcfComp.Id)
                {
                    nextComp = target;
                    currPointName = tarPointName;
                    currPort = part.FindPort(srcPointName, PortType.Both);

                }
                else
                {
                    nextComp = source;
                    currPointName = srcPointName;
                    currPort = part.FindPort(tarPointName, PortType.Both);
                }

                Port nextPort = null;
                // Builds a port at the neighbour's matching iso point, with its direction reversed
                // so the two ports face each other. If several points share the name, the last one
                // wins.
                foreach (var pt in nextComp.ConnectionIsoPoints)
                {
                    if (currPointName == pt.Name)
                    {
                        nextPort = new Port();
                        nextPort.Position = pt.Point;
                        nextPort.Direction = -pt.Direction;
                    }
                }

                if (nextComp == null || null == currPort || null == nextPort)
                    return false;


                // The attach matrix comes from the routing library, with a normal computed for
                // each port by RoutingHelper.CalculateNormal.
                Matrix3d mat = Autodesk.ProcessPower.PnP3dPipeRouting.RoutingHelper.CalculateAttachMatrix(currPort,
                    Autodesk.ProcessPower.PnP3dPipeRouting.RoutingHelper.CalculateNormal(currPort),
                    nextPort,
                    Autodesk.ProcessPower.PnP3dPipeRouting.RoutingHelper.CalculateNormal(nextPort));
                part.TransformBy(mat);
            }
            else if (pcfComp.IsTwoPortsOverlapped() || Utils.IsTwoPortsOverlapped(part))
            {
                // With the two ports at one position, no axis can be read from the positions. A
                // second point is made this far along a direction instead.
                double zeroPort = 1;

                IEnumerable<PCFComponent> conns = pcfModel.FindConnected(pcfComp);
                List<PCFComponent> cl = conns.ToList();
                if (cl.Count > 0)
                {
                    PCFComponent compConn = null;
                    try
                    {
                        // A gasket neighbour is preferred, then a pipe; class names are compared
                        // in upper case. An exception while reading them leaves compConn null,
                        // which returns false below.
                        compConn = cl.Where(c => c.Model.ClassName.ToUpper() == "GASKET").FirstOrDefault();
                        if (compConn == null)
                            compConn = cl.Where(c => c.Model.ClassName.ToUpper() == "PIPE").FirstOrDefault();
                    }
                    catch (Exception)
                    {
                    }

                    if (compConn == null)
                        return false;

                    List<Point3d> connPts = compConn.ConnectionPoints;
                    // The direction runs from the neighbour's second point to its first. It is
                    // flipped when the neighbour's first point equals this component's first
                    // point, or when the neighbour is a pipe.
                    if (connPts.Count == 2 && connPts[0] != connPts[1])
                    {
                        Vector3d direPort = connPts[0] - connPts[1];
                        if (connPts[0] == compPts[0] || compConn.Model.ClassName.ToUpper() == "PIPE")
                            direPort = -direPort;

                        // The source axis is built from the part's first port and its own
                        // direction; the target axis from compPts[0] and direPort. For example, a
                        // gasket with points (0,0,0) and (10,0,0), where compPts[0] is (0,0,0),
                        // gives direPort (10,0,0) and endPort (-10,0,0).
                        Point3d targetBeginPort = ports[0].Position;
                        Point3d targetEndPort = targetBeginPort - ports[0].Direction * zeroPort;
                        Point3d targetAOrigin = GetCenter(targetBeginPort, targetEndPort);

                        Point3d beginPort = compPts[0];
                        Point3d endPort = compPts[0] - direPort * zeroPort;
                        Point3d AOrigin = GetCenter(beginPort, endPort);
                        Matrix3d mat = CalculateMatrix(targetBeginPort, targetEndPort, targetAOrigin,
                            beginPort, endPort, AOrigin);
                        part.TransformBy(mat);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Main alignment, chosen by the number of part ports and component points. It rejects
        /// overlapped components and parts whose first two ports coincide, since neither gives an
        /// axis. specPart is only needed for single-port length, bleed-ring and slip-on flange
        /// checks.
        /// </summary>
        public static bool AlignPart(Part part, PCFComponent pcfComp, SpecPart specPart = null)
        {
            if (part == null || pcfComp == null || pcfComp.Model == null)
                return false;

            if (pcfComp.IsTwoPortsOverlapped())
                return false;

            var compModel = pcfComp.Model;
            List<Point3d> compPts = pcfComp.ConnectionPoints;
            if (compPts.Count == 0)
                return false;

            PortCollection ports = part.GetPorts(PortType.Both);
            if (ports.Count > 1 && ports[0].Position == ports[1].Position)
                return false;

            bool bleedRingCheck = SpecPartHelper.IsBleedRing(specPart);
            // A single-port part has no second port. A point is made behind the port at the part's
            // length, so the port maps to compPts[0] and the body runs toward compPts[1].
            if ((ports.Count == 1) &&
                    specPart != null &&
                    compPts.Count > 1)
            {
                double length = Utils.GetAssetPartLength(specPart, part);
                // A near-zero length would collapse the axis, so the nominal diameter of the first
                // spec port is used instead.
                if (length < 0.000001)
                {
                    StringCollection pn = specPart.PortNames;
                    length = specPart.Port(pn[0]).NominalDiameter.Value;
                }

                Point3d beginPort = ports[0].Position;
                Point3d endPort = beginPort - ports[0].Direction * length;
                Point3d AOrigin = GetCenter(beginPort, endPort);
                Matrix3d mat = CalculateMatrix(beginPort, endPort, AOrigin, compPts[0], compPts[1],
                    GetCenter(compPts[0], compPts[1]));
                part.TransformBy(mat);
            }
            else if ((ports.Count == 2 && compPts.Count >= 2) || ((bleedRingCheck == true) && (ports.Count > 2 && compPts.Count == 2)))
            {

                // For an olet, port 1 maps to the branch point, the port midpoint to the midpoint
                // between start and branch, and port 0 to the start point. It returns before the
                // tolerance update.
                if (compModel.ClassName == "OLET")
                {
                    var olet = compModel as Autodesk.ProcessPower.Iso.Data.ThreePortFitting;
                    if (olet != null)
                    {
                        var inceptor = (Point3d)compModel.Start;
                        var branch = olet.Branch1.Point;
                        var mat = CalculateMatrix(ports[1].Position, GetCenter(ports[0].Position, ports[1].Position), ports[0].Position,
                                                  branch, GetCenter(inceptor, branch), inceptor);
                        part.TransformBy(mat);

                        return true;
                    }
                }

                // A third reference point is needed. For parallel port directions
                // (straight-through parts) it is the port midpoint. Otherwise it is where the two
                // port rays cross when extended both ways, such as an elbow corner. Without a
                // single intersection it stays at the default Point3d, the world origin.
                bool useCenter = false;
                Point3d target2ndPort = new Point3d();
                if (ports[0].Direction.IsParallelTo(ports[1].Direction))
                {
                    target2ndPort = GetCenter(ports[0].Position, ports[1].Position);
                    useCenter = true;
                }
                else
                {
                    Ray t0Ray = new Ray();
                    t0Ray.BasePoint = ports[0].Position;
                    t0Ray.UnitDir = ports[0].Direction;

                    Ray t1Ray = new Ray();
                    t1Ray.BasePoint = ports[1].Position;
                    t1Ray.UnitDir = ports[1].Direction;

                    Point3dCollection iPs = new Point3dCollection();
                    t0Ray.IntersectWith(t1Ray, Intersect.ExtendBoth, iPs,
                        IntPtr.Zero, IntPtr.Zero);
                    if (iPs.Count == 1)
                        target2ndPort = iPs[0];
                }

                // The matching target point is the midpoint of the component's ends for straight
                // parts. Otherwise it is the component's own center point, falling back to that
                // midpoint.
                Point3d? pfCenterPt = null;
                if (useCenter)
                {
                    pfCenterPt = GetCenter(compPts[0], compPts[1]);
                }
                else
                {
                    pfCenterPt = compModel.CenterPoint;
                    if (pfCenterPt.HasValue == false)
                        pfCenterPt = (GetCenter(compPts[0], compPts[1]));
                }

                Matrix3d finalMatrix = Matrix3d.Identity;
                // Slip-on flanges use port 0 as origin, with X from port 1 toward it. Other parts
                // use the corner or center point as origin, with X pointing from port 0 toward it.
                if (SpecPartHelper.IsSlipOnFlange(specPart))
                    finalMatrix = CalculateMatrix(ports[0].Position, ports[1].Position, target2ndPort,
                                                  compPts[0], compPts[1], pfCenterPt.Value);
                else
                    finalMatrix = CalculateMatrix(target2ndPort, ports[0].Position, ports[1].Position,
                                              pfCenterPt.Value, compPts[0], compPts[1]);

                // For a valve, the part's local Z after alignment is compared with the spindle
                // direction from the attributes. Any difference is removed by rotating about the
                // pipe axis through the center point.
                if (compModel.ClassName == "VALVE")
                {

                    Vector3d finalDir = new Vector3d(0, 0, 1);
                    finalDir = finalDir.TransformBy(finalMatrix);
                    string spindleDir = compModel.Attributes["SPINDLE-DIRECTION"];
                    string direction = compModel.Attributes["DIRECTION"];
                    var targetDriDir = GetRealSpindleDirection(spindleDir, direction);
                    double angle = finalDir.GetAngleTo(targetDriDir);
                    if (Math.Abs(angle) > 0.000001)
                    {
                        Vector3d normalDir = (compPts[1] - compPts[0]).GetNormal();
                        // GetAngleTo with a reference axis returns the counterclockwise angle
                        // about that axis, from 0 to 2π. If it differs from the unsigned angle
                        // (say 270° against 90°), the turn is clockwise, so the axis is reversed
                        // to make a positive rotation correct.
                        if (Math.Abs(finalDir.GetAngleTo(targetDriDir, normalDir) - angle) > 0.000001)
                            normalDir = -normalDir;

                        Matrix3d rotationMat = Matrix3d.Rotation(angle, normalDir, pfCenterPt.Value);
                        finalMatrix = finalMatrix.PreMultiplyBy(rotationMat);
                    }
                }
                part.TransformBy(finalMatrix);
            }
            else if (ports.Count > 2 && compPts.Count > 2)
            {
                Matrix3d finalMatrix = CalculateMatrix(ports[0].Position, ports[1].Position, ports[2].Position,
                                              compPts[0], compPts[1], compPts[2]);
                part.TransformBy(finalMatrix);

            }
            // Runs even when no branch moved the part, so the gaps before alignment still widen
            // the tolerance.
            SetPCFINTolerance(part, pcfComp);
            return true;
        }

        /// <summary>
        /// Aligns a two-port reducer to the end of the component that touches connectPort, found by
        /// exact Point3d equality. The part port at that end takes connectPort's direction and the
        /// other end the opposite. If connectPort matches neither point, the part is not moved.
        /// </summary>
        public static void AlignECCReducer(Part part, PCFComponent pcfComp, Port connectPort)
        {
            if (part == null || pcfComp == null || pcfComp.Model == null || connectPort == null)
                return;

            PortCollection ports = part.GetPorts(PortType.Static);
            if (ports.Count != 2)
                return;

            Port p0 = null;
            Port p1 = null;

            List<Point3d> compPts = pcfComp.ConnectionPoints;
            if (compPts.Count != 2)
                return;

            Port targetP0 = null;
            Port targetP1 = null;

            if (connectPort.Position == compPts[0])
            {
                p0 = ports[0];
                targetP0 = new Port();
                targetP0.Position = compPts[0];
                targetP0.Direction = connectPort.Direction;

                p1 = ports[1];
                targetP1 = new Port();
                targetP1.Position = compPts[1];
                targetP1.Direction = -connectPort.Direction;
            }
            else if (connectPort.Position == compPts[1])
            {
                p0 = ports[1];
                targetP0 = new Port();
                targetP0.Position = compPts[1];
                targetP0.Direction = connectPort.Direction;

                p1 = ports[0];
                targetP1 = new Port();
                targetP1.Position = compPts[0];
                targetP1.Direction = -connectPort.Direction;
            }
            if (targetP0 == null || targetP1 == null)
                return;

            // The align matrix comes from the routing library, given the two part ports and the
            // two target ports.
            Matrix3d mat = RoutingHelper.CalculateAlignMatrix(p0, p1, targetP0, targetP1);
            part.TransformBy(mat);

            SetPCFINTolerance(part, pcfComp);
        }

        /// <summary>
        /// Maps an exact, case-sensitive word to a world axis: DOWN -Z, SOUTH -Y, NORTH +Y, EAST
        /// +X, WEST -X. Empty or unknown text gives +Z.
        /// </summary>
        private static Vector3d GetSpindleDirection(string spindleDir)
        {
            Vector3d targetDriDir = new Vector3d(0, 0, 1);
            if (String.IsNullOrEmpty(spindleDir))
                return targetDriDir;

            if (spindleDir == "DOWN")
            {
                targetDriDir = new Vector3d(0, 0, -1);
            }
            else if (spindleDir == "SOUTH")
            {
                targetDriDir = new Vector3d(0, -1, 0);
            }
            else if (spindleDir == "NORTH")
            {
                targetDriDir = new Vector3d(0, 1, 0);
            }
            else if (spindleDir == "EAST")
            {
                targetDriDir = new Vector3d(1, 0, 0);
            }
            else if (spindleDir == "WEST")
            {
                targetDriDir = new Vector3d(-1, 0, 0);
            }

            return targetDriDir;
        }

        /// <summary>
        /// Only the first character is checked, with ordinal comparison, so "UP" and "U" both give
        /// +Z. Any other first letter returns false with vec left as +X.
        /// </summary>
        private static bool GetStandardDirection(string direction, out Vector3d vec)
        {
            vec = Vector3d.XAxis;
            if (direction.StartsWith("U", StringComparison.Ordinal))
            {
                vec = Vector3d.ZAxis;
            }
            else if (direction.StartsWith("D", StringComparison.Ordinal))
            {
                vec = -Vector3d.ZAxis;
            }
            else if (direction.StartsWith("E", StringComparison.Ordinal))
            {
                vec = Vector3d.XAxis;
            }
            else if (direction.StartsWith("W", StringComparison.Ordinal))
            {
                vec = -Vector3d.XAxis;
            }
            else if (direction.StartsWith("S", StringComparison.Ordinal))
            {
                vec = -Vector3d.YAxis;
            }
            else if (direction.StartsWith("N", StringComparison.Ordinal))
            {
                vec = Vector3d.YAxis;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// DIRECTION is read as "axis angle axis", and the first axis is rotated toward the second
        /// by the angle. For "N 30 E", vec0 is +Y, vec2 is +X, the rotation axis Y×X is -Z, and the
        /// result is (0.5, 0.866, 0). If DIRECTION does not have three tokens, valid axes and a
        /// numeric angle, SPINDLE-DIRECTION is used.
        /// </summary>
        private static Vector3d GetRealSpindleDirection(string spindleDir, string direction)
        {
            Vector3d targetDriDir = new Vector3d(0, 0, 1);
            if (String.IsNullOrEmpty(spindleDir) && String.IsNullOrEmpty(direction))
                return targetDriDir;

            bool isJsonValid = false;
            if (!string.IsNullOrEmpty(direction))
            {
                string[] parts = direction.Split(' ');
                if (parts.Length == 3)
                {
                    Vector3d vec0;
                    if (GetStandardDirection(parts[0], out vec0))
                    {
                        Vector3d vec2;
                        if (GetStandardDirection(parts[2], out vec2))
                        {
                            double deg = 0;
                            if (Utils.TryParseInvariant(parts[1], out deg))
                            {
                                targetDriDir = vec0.RotateBy(deg * Math.PI / 180, vec0.CrossProduct(vec2));
                                isJsonValid = true;
                            }
                        }
                    }
                }
            }

            if (!isJsonValid)
            {
                targetDriDir = GetSpindleDirection(spindleDir);
            }
            return targetDriDir;
        }

        /// <summary>
        /// Pairs port i with connection point i, up to the shorter of the two counts, and measures
        /// each gap.
        /// </summary>
        private static void SetPCFINTolerance(Part part, PCFComponent pcfComponent)
        {
            PortCollection ports = part.GetPorts(PortType.Both);
            List<Point3d> compPts = pcfComponent.ConnectionPoints;
            for (int i = 0; i < ports.Count && i < compPts.Count; i++)
            {
                Point3d conPt = compPts[i];
                Port port = ports[i];
                SetPCFINTolerance(conPt, port.Position);
            }
        }


        /// <summary>
        /// Raises the shared EqualPoint tolerance to the gap when the gap is larger and keeps
        /// EqualVector; it is never lowered. For example, 0.01 with a gap of 0.5 becomes 0.5, and a
        /// later gap of 0.2 changes nothing.
        /// </summary>
        private static void SetPCFINTolerance(Point3d port, Point3d transPort)
        {
            var distance = transPort.DistanceTo(port);
            if (distance > TranslateHelper.PCFINTolerance.EqualPoint)
            {
                TranslateHelper.PCFINTolerance = new Tolerance(TranslateHelper.PCFINTolerance.EqualVector, distance);
            }
        }
    }
}
