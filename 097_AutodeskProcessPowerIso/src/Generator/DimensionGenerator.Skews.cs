/*
 * Builds dimension components for skewed pipe runs and angular dimensions for valve operators in
 * the isometric model, and records gasket hatch-mark positions on existing dimensions. The skew
 * linear pass walks each ribbon plane of every skew reached through the Pipe2Skew relation and
 * picks which stored length (X, Y, Z or eccentric height) to show from the coordinate the plane
 * spans. The skew angular pass takes one or two vertex triangles from the skew representation and
 * feeds each through the angle, arc-point and H/V helpers before building an AngDimension. The
 * operator pass measures the turn between a valve spindle and its primary direction. Every new
 * dimension is wrapped in a fresh IsoComponent and tied to its source component with a
 * Dimension2Component relation on the shared _IsoModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Drawing;
using System.Data;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using LogLevel = Autodesk.ProcessPower.Iso.Data.LogLevel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPObjects;
using Autodesk.ProcessPower.Spec;
using PnP3dWrapper = Autodesk.ProcessPower.P3dWrapper;
using Autodesk.ProcessPower.P3dWrapper;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Iso.Factory.AutoCAD;
using Autodesk.ProcessPower.Iso.Factory.Attachments;
using Autodesk.ProcessPower.Iso.Factory.Traversal;
using Autodesk.ProcessPower.PnPLogger4Net;
using Autodesk.ProcessPower.WinForm.DataLinks;
using Autodesk.ProcessPower.NisoCore;

using IsoPoint3d = Autodesk.ProcessPower.Iso.Data.IsoPoint3d;
using Diagnostics = System.Diagnostics;
using Dimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace Autodesk.ProcessPower.Iso.Generator
    {
        /// <summary>
    /// Filter to generate the dimension components from recognized components.
    /// </summary>
    public partial class DimensionGenerator : IsoModelFilter
    {
        /// <summary>
        /// Creates one linear Dimension per ribbon plane of each skew, as long as both the chosen
        /// length and the ribbon plane's span are non-zero; the whole pass is skipped when skew
        /// dimensioning is turned off in the settings.
        /// </summary>
        private void GenerateDimensionForSkews(string dimStyleName)
        {
            bool canEnableDimension = _IsoModel.Controller.Config.Settings.Skew.EnableDimension;
            if (false == canEnableDimension)
            {
                return;
            }
            // The relation result is copied into a list, so the loop works on a fixed snapshot
            // while Relate adds dimension components to the model.
            List<IsoComponent> skews = new List<IsoComponent>(_IsoModel.Find(RelationType.Pipe2Skew));

            foreach (IsoComponent skewIsoComp in skews)
            {
                // Both the representation and the model are cast directly, so a component under
                // Pipe2Skew whose parts are not Skew objects throws InvalidCastException here.
                Skew skewRep = (Skew)skewIsoComp.Representation;
                Skew skewModel = (Skew)skewIsoComp.Model;
                bool bFall = skewModel.Fall;
                bool isSkew2d = skewModel.Is2d;
                List<RibbonPlane> ribbonPlanes = skewRep.RibbonPlanes;
                foreach (RibbonPlane ribbonPlane1 in ribbonPlanes)
                {
                    // XLength is the fallback; a 3D skew keeps it when its ribbon plane changes in
                    // neither Y nor Z.
                    double skewLength = skewModel.XLength;
                    if (isSkew2d)
                    {
                        // For 2D skews, a ribbon plane whose start and end share X (within fuzzy
                        // tolerance) defaults to the eccentric height instead of XLength.
                        skewLength = Util.FuzzyEqual(ribbonPlane1.Start.X, ribbonPlane1.End.X) ? skewModel.EccHeight : skewModel.XLength;

                        if (bFall)
                        {
                            // The ascending sort followed by First picks the coordinate with the
                            // smallest length, with ties resolved in X, Y, Z order; for example
                            // X=200, Y=150, Z=0 gives Z.
                            Tuple<double, Coordinate3D>[] pts = new Tuple<double, Coordinate3D>[] {new Tuple<double, Coordinate3D>(skewModel.XLength,Coordinate3D.X),
                                                                                                   new Tuple<double, Coordinate3D>(skewModel.YLength,Coordinate3D.Y),
                                                                                                   new Tuple<double, Coordinate3D>(skewModel.ZLength,Coordinate3D.Z)};
                            Coordinate3D longEdge = pts.OrderBy((t) => t.Item1).First().Item2;

                            // Y wins over Z: Z is tried only when the plane does not span Y, Y is
                            // the selected edge, or YLength matches the eccentric height. If
                            // neither test passes, the default chosen above is kept.
                            if (!Util.FuzzyEqual(ribbonPlane1.Start.Y, ribbonPlane1.End.Y) && longEdge != Coordinate3D.Y && !Util.FuzzyEqual(skewModel.YLength, skewModel.EccHeight))
                            {
                                skewLength = skewModel.YLength;
                            }
                            else if (!Util.FuzzyEqual(ribbonPlane1.Start.Z, ribbonPlane1.End.Z) && longEdge != Coordinate3D.Z && !Util.FuzzyEqual(skewModel.ZLength, skewModel.EccHeight))
                            {
                                skewLength = skewModel.ZLength;
                            }
                        }
                        else
                        {
                            // A zero-length X axis falls back to the Y axis. Any world axis this
                            // direction is roughly perpendicular to is excluded from the Y/Z
                            // choice below.
                            Vector3d skewAxis = (skewModel.XAxis.IsZeroLength() ? skewModel.YAxis : skewModel.XAxis);
                            bool perpendicularY = Util.IsApproxPerpendicularTo(skewAxis, Vector3d.YAxis);
                            bool perpendicularZ = Util.IsApproxPerpendicularTo(skewAxis, Vector3d.ZAxis);
                            if (!Util.FuzzyEqual(ribbonPlane1.Start.Y, ribbonPlane1.End.Y) && !perpendicularY && !Util.FuzzyEqual(skewModel.YLength, skewModel.EccHeight))
                            {
                                skewLength = skewModel.YLength;
                            }
                            else if (!Util.FuzzyEqual(ribbonPlane1.Start.Z, ribbonPlane1.End.Z) && !perpendicularZ && !Util.FuzzyEqual(skewModel.ZLength, skewModel.EccHeight))
                            {
                                skewLength = skewModel.ZLength;
                            }
                        }
                    }
                    else
                    {
                        // A 3D skew takes YLength if its ribbon plane changes in Y, otherwise
                        // ZLength if it changes in Z, with no eccentric-height check.
                        if (!Util.FuzzyEqual(ribbonPlane1.Start.Y, ribbonPlane1.End.Y))
                        {
                            skewLength = skewModel.YLength;
                        }
                        else if (!Util.FuzzyEqual(ribbonPlane1.Start.Z, ribbonPlane1.End.Z))
                        {
                            skewLength = skewModel.ZLength;
                        }
                    }

                    // A zero length or a ribbon plane whose start and end coincide yields no
                    // dimension, which keeps degenerate dimension lines out of the model.
                    if (!Util.FuzzyZero(skewLength))
                    {
                        if (!Util.FuzzyZero(ribbonPlane1.Start.DistanceTo(ribbonPlane1.End)))
                        {
                            // The returned text is handed to the Dimension constructor alongside
                            // the numeric length. It depends on the length and on whether
                            // coordinate units are metric.
                            string unAssignedText = TryGetImperialDimensionInchCutoffText(skewLength, _IsoModel.Units.Coordinates.IsMetric);
                            Dimension dimension = new Dimension(ribbonPlane1.Start,
                                                                ribbonPlane1.End,
                                                                ribbonPlane1,
                                                                skewLength,
                                                                unAssignedText,
                                                                dimStyleName);
                            // Extension lines are checked for suppression only when the
                            // alternative-dimension update reports that it did not apply.
                            if (false == TryUpdateForAlternativeDimension(dimension, skewRep))
                            {
                                CheckAndSupressExtensionLine(dimension, null);
                            }

                            _IsoModel.Relate(RelationType.Dimension2Component,
                                             new IsoComponent(dimension), skewIsoComp);                                 
                        }                    
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the linear pass, this pass selects skews by model type over all components and
        /// snapshots them with ToList. A skew is skipped when its representation is not a Skew or
        /// its angular style is None.
        /// </summary>
        private void GenerateAngDimForSkews(string dimStyleName)
        {
            List<IsoComponent> skews = _IsoModel.Components.Where(a => a.Model is Skew).ToList();
            foreach (IsoComponent currentSkew in skews)
            {
                Skew skewRep = currentSkew.Representation as Skew;
                if (skewRep == null || skewRep.SkewDimAngularStyle == SkewDimAngularStyle.None)
                {
                    continue;
                }

                var vertices = skewRep.Vertices;
                Point3dCollection trianglePts = new Point3dCollection();
                Point3dCollection anotherTrianglePts = new Point3dCollection();
                double angle = 0;
                double anotherAngle = 0;
                Point3d ptArc = Point3d.Origin;
                Point3d anotherPtArc = Point3d.Origin;
                bool bHAngle = false;
                bool bAnotherHAngle = false;
                // Both arc offsets start equal. The second one is shortened later only when the
                // two triangles share an apex.
                double dimAngularOffset = skewRep.DimAngularTextOffset;
                double anDimAngularOffset = skewRep.DimAngularTextOffset;

                // A 2D skew uses vertices 0, 1 and 2 with vertex 0 as the apex. It needs at least
                // three vertices, and non-fall VH skews get no angular dimension.
                if (skewRep.Is2d)
                {
                    if (vertices.Count < 3 || (!skewRep.Fall && skewRep.Skew2d == Skew2D.VH))
                    {
                        continue;
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        trianglePts.Add((Point3d)vertices[i]);
                    }
                    Get2DSkewTriangleDirection(skewRep.Vertices[0].Point, skewRep.Vertices[1].Point, skewRep.Vertices[2].Point, out bHAngle);
                    angle = GetAngle(skewRep, skewRep.Vertices[0].Point, skewRep.Vertices[1].Point, skewRep.Vertices[2].Point);
                    GetAngularArcPoint(trianglePts, dimAngularOffset, skewRep, out ptArc);
                }
                else if ((!skewRep.Fall && (skewRep.Skew3d == Skew3D.Skew3d2Plane || skewRep.Skew3d == Skew3D.Skew3d3Plane))
                        || (skewRep.Fall && skewRep.Slope == Slope.Slope3))
                {
                    // This branch covers non-fall 2-plane and 3-plane skews and falls with Slope3;
                    // other 3D skews leave both collections empty, so nothing is created.
                    // Two-plane and Slope3 skews need exactly 6 vertices. Three-plane skews need
                    // 14 and use vertices 8 to 13 through the offset, which also shifts the
                    // indices read from skewRep.Vertices further down.
                    int offset = 0;
                    if (((!skewRep.Fall && skewRep.Skew3d == Skew3D.Skew3d2Plane) || (skewRep.Fall && skewRep.Slope == Slope.Slope3)) && vertices.Count != 6)
                    {
                        continue;
                    }
                    if (!skewRep.Fall && skewRep.Skew3d == Skew3D.Skew3d3Plane)
                    {
                        if (skewRep.Vertices.Count != 14)
                        {
                            continue;
                        }
                        offset = 8;
                        IsoPoint3d[] temp = vertices.Skip(offset).ToArray();
                        vertices = new Collection<IsoPoint3d>(temp);
                    }

                    // The first triangle is ordered 2, 0, 1, which makes vertex 2 its apex. The
                    // angle and arc helpers measure at the first point of a collection.
                    trianglePts.Add((Point3d)vertices[2]);
                    trianglePts.Add((Point3d)vertices[0]);
                    trianglePts.Add((Point3d)vertices[1]);
                    GetTriangleDirection(vertices[2].Point, vertices[0].Point, vertices[1].Point, out bHAngle);
                    angle = GetAngle(skewRep, vertices[2].Point, vertices[0].Point, vertices[1].Point);
                    GetAngularArcPoint(trianglePts, dimAngularOffset, skewRep, out ptArc);
                    // The second triangle uses vertices 3, 4 and 5 with vertex 3 as its apex. The
                    // reads from skewRep.Vertices with the offset address the same points as the
                    // re-based collection.
                    for (int i = 3; i <= 5; i++)
                    {
                        anotherTrianglePts.Add((Point3d)vertices[i]);
                    }
                    GetTriangleDirection(skewRep.Vertices[offset + 3].Point, skewRep.Vertices[offset + 4].Point, skewRep.Vertices[offset + 5].Point, out bAnotherHAngle);
                    anotherAngle = GetAngle(skewRep, skewRep.Vertices[offset + 3].Point, skewRep.Vertices[offset + 4].Point, skewRep.Vertices[offset + 5].Point);
                    // When both triangles share an apex, the second arc sits closer to it by the
                    // stacking ratio; for example, offset 10 with ratio 0.4 gives 6.
                    if (trianglePts[0].IsEqualTo(anotherTrianglePts[0]))
                    {
                        anDimAngularOffset = (1 - skewRep.StackingRatio) * anDimAngularOffset;
                    }
                    GetAngularArcPoint(anotherTrianglePts, anDimAngularOffset, skewRep, out anotherPtArc);

                }
                // Each triangle that was filled gets its own dimension, so a 3D skew can carry two
                // angular dimensions. A null result from the builder is skipped.
                if (trianglePts.Count == 3)
                {
                    AngDimension angularDim = CreateAngularDimensionForSkew(skewRep, trianglePts, angle, ptArc, bHAngle, dimStyleName);
                    if (angularDim != null)
                    {
                        _IsoModel.Relate(RelationType.Dimension2Component, new IsoComponent(angularDim), currentSkew);
                    }
                }
                if (anotherTrianglePts.Count == 3)
                {
                    AngDimension angularDim = CreateAngularDimensionForSkew(skewRep, anotherTrianglePts, anotherAngle, anotherPtArc, bAnotherHAngle, dimStyleName);
                    if (angularDim != null)
                    {
                        _IsoModel.Relate(RelationType.Dimension2Component, new IsoComponent(angularDim), currentSkew);
                    }
                }
                trianglePts.Dispose();
                anotherTrianglePts.Dispose();                
            }
        }

        /// <summary>
        /// Returns an angle in [0, π/2] measured between the skew direction (passed through
        /// OrthoProjectTo with Z for 3D skews) and a triangle leg. It tries leg U first, then leg
        /// W, whichever lies near a world axis within NonSkewAngleTolerance; if neither does, it
        /// falls back to the skew direction itself.
        /// </summary>
        private double GetAngle(Skew skew, Point3d pt0, Point3d pt1, Point3d pt2)
        {
            double angle = 0;
            Vector3d vUVec = pt0.GetVectorTo(pt1).GetSafeNormal();
            Vector3d vWVec = pt0.GetVectorTo(pt2).GetSafeNormal();
            Vector3d skewNormal = skew.GeoDirection;

            Vector3d projectZNoraml = skew.Is2d ? skewNormal : skewNormal.OrthoProjectTo(Vector3d.ZAxis);

            double dUNormalAngle = projectZNoraml.GetAngleTo(vUVec);
            double dWNormalAngle = projectZNoraml.GetAngleTo(vWVec);
            double tol = Controller.Config.Settings.Skew.NonSkewAngleTolerance;

            if (Util.IsApproxParallelTo(vUVec, Vector3d.XAxis, tol) || Util.IsApproxParallelTo(vUVec, Vector3d.YAxis, tol) || Util.IsApproxParallelTo(vUVec, Vector3d.ZAxis, tol))
            {
                angle = dUNormalAngle;
            }
            else if (Util.IsApproxParallelTo(vWVec, Vector3d.XAxis, tol) || Util.IsApproxParallelTo(vWVec, Vector3d.YAxis, tol) || Util.IsApproxParallelTo(vWVec, Vector3d.ZAxis, tol))
            {
                angle = dWNormalAngle;
            }
            else
            {
                angle = skewNormal.GetAngleTo(Util.IsApproxParallelTo(vUVec, Vector3d.ZAxis, tol) ? Vector3d.ZAxis : projectZNoraml);
                // When that fallback gives zero, each leg angle is folded into [0, π/2] and the
                // larger is taken; for example, U at 2.5 rad folds to 0.64 and W at 0.3 stays 0.3,
                // giving 0.64.
                if (Util.FuzzyEqual(angle, 0))
                {
                    dUNormalAngle = (dUNormalAngle > Math.PI / 2) ? Math.PI - dUNormalAngle : dUNormalAngle;
                    dWNormalAngle = (dWNormalAngle > Math.PI / 2) ? Math.PI - dWNormalAngle : dWNormalAngle;
                    angle = (dUNormalAngle > dWNormalAngle) ? dUNormalAngle : dWNormalAngle;
                }
            }


            // Folds obtuse results to their acute supplement, so 120° is reported as 60°.
            if (angle > (Math.PI / 2))
            {
                angle = Math.PI - angle;
            }
            return angle;
        }

        /// <summary>
        /// Places the arc point on the bisector of the two unit legs, at the offset distance from
        /// the apex once the offset has been adjusted for the view direction. For legs along X and
        /// Y, the sum is (1,1,0) with length 1.414, so an offset of 5 moves the point by about
        /// (3.54, 3.54, 0).
        /// </summary>
        private void GetAngularArcPoint(Point3dCollection pts, double dDimAngularOffset, Skew skew, out Point3d ptArc)
        {
            ptArc = Point3d.Origin;
            if (pts.Count != 3)
            {
                return;
            }
            Point3d pt0 = pts[0];
            Point3d pt1 = pts[1];
            Point3d pt2 = pts[2];

            Vector3d uVec = pt0.GetVectorTo(pt1).GetSafeNormal();
            Vector3d vVec = pt0.GetVectorTo(pt2).GetSafeNormal();
            Vector3d uvVec = uVec.Add(vVec);
            dDimAngularOffset = Util.Get3dOffsetDistance(dDimAngularOffset, uvVec, Controller.Config.Settings.View.Direction);
            ptArc = pt0;
            // Opposite legs sum to a zero vector, and the point then stays at the apex. A
            // collection without exactly three points leaves the point at the origin.
            if (!Util.FuzzyZero(uvVec.Length))
            {
                ptArc = ptArc.Add(uvVec.MultiplyBy(dDimAngularOffset / uvVec.Length));
            }
        }

        /// <summary>
        /// Marks the angle as horizontal when the triangle's normal, the cross product of its two
        /// consecutive edges, is parallel to Z, meaning the triangle lies in a horizontal plane.
        /// Any coincident points leave the flag false.
        /// </summary>
        private void GetTriangleDirection(Point3d pt0, Point3d pt1, Point3d pt2, out bool bHAngle)
        {
            bHAngle = false;
            if (pt0.Equals(pt1) || pt0.Equals(pt2) || pt2.Equals(pt1))
            {
                return;
            }
            Vector3d uVec = pt0.GetVectorTo(pt1);
            Vector3d vVec = pt1.GetVectorTo(pt2);
            //Check for either ZAxis or -ZAxis Direction.
            bHAngle = Util.IsApproxParallelTo(uVec.CrossProduct(vVec), Vector3d.ZAxis); // To identify the H-Angle
        }

        /// <summary>
        /// Same test as the 3D version, but it also accepts a normal within 0.5 rad (about 28.6°)
        /// of Z or -Z. A 2D triangle tilted 0.4 rad from horizontal therefore still counts as an H
        /// angle.
        /// </summary>
        private void Get2DSkewTriangleDirection(Point3d pt0, Point3d pt1, Point3d pt2, out bool bHAngle)
        {
            bHAngle = false;
            if (pt0.Equals(pt1) || pt0.Equals(pt2) || pt2.Equals(pt1))
            {
                return;
            }
            Vector3d uVec = pt0.GetVectorTo(pt1);
            Vector3d vVec = pt1.GetVectorTo(pt2);
            Vector3d uAndvVec = uVec.CrossProduct(vVec);
            bool bApproxParallel = Util.IsApproxParallelTo(uAndvVec, Vector3d.ZAxis);
            double angle = uAndvVec.GetAngleTo(Vector3d.ZAxis);
            bool isApproxPerpendicular = (angle < 0.5 || (Math.PI - angle) < 0.5);
            bHAngle = bApproxParallel || isApproxPerpendicular;
        }

        /// <summary>
        /// Builds the angular dimension with both legs drawn from the apex, each scaled to the text
        /// offset after it has been adjusted for the view direction. The text is the angle
        /// formatted in angle units, optionally followed by the H or V suffix.
        /// </summary>
        private AngDimension CreateAngularDimensionForSkew(Skew skew, Point3dCollection pts, double dSkewAngle, Point3d ptArc, bool bHAngle, string dimStyleName)
        {
            if (pts.Count != 3)
            {
                return null;
            }
            Point3d pt0 = pts[0];
            Point3d pt1 = pts[1];
            Point3d pt2 = pts[2];
            Vector3d uVec = pt0.GetVectorTo(pt1).GetSafeNormal();
            Vector3d vVec = pt0.GetVectorTo(pt2).GetSafeNormal();
            uVec = uVec * Util.Get3dOffsetDistance(skew.DimAngularTextOffset, uVec, Controller.Config.Settings.View.Direction);
            vVec = vVec * Util.Get3dOffsetDistance(skew.DimAngularTextOffset, vVec, Controller.Config.Settings.View.Direction);

            string strText = Util.FormatMeasurement(_IsoModel.Controller.Config.Settings.Units, dSkewAngle, dimStyleName, false, Controller.Symbol, false, _IsoModel.Units[MeasurementType.Angle].IsMetric, true);

            // Zero or parallel legs, as in a collinear triangle, cannot define an angle. They are
            // logged at INFO level and the method returns null.
            if (uVec.IsZeroLength() || vVec.IsZeroLength() || uVec.IsParallelTo(vVec))
            {
                _log.MessageFormat(LogLevel.INFO, "Failed to create angular dimension: EndPt1 = '{0:F4}', EndPt2 = '{1:F4}', AnglePt = '{2:F4}', Angle = '{3:F4}'", pt1, pt2, pt0, strText);
                return null;
            }



            AngDimension angularDim = new AngDimension(pt0, pt0 + uVec, pt0 + vVec, ptArc, dimStyleName);
            angularDim.DimText = strText;

            // The dimension plane's normal comes from the two scaled legs, so its sign follows the
            // order of the triangle's points.
            angularDim.NormalVector = uVec.CrossProduct(vVec);

            bool supressArc = false, supressSuffix = false;

            // Cases as coded: ArcNSuffixOff hides both the arc and the suffix, ArcNSuffixOn hides
            // only the arc, ArcOffNSuffixOn hides only the suffix, and ArcOffNSuffixoff or any
            // other value hides neither.
            switch (skew.SkewDimAngularStyle)
            {
                case SkewDimAngularStyle.ArcNSuffixOff:
                    supressArc = true;
                    supressSuffix = true;
                    break;
                case SkewDimAngularStyle.ArcNSuffixOn:
                    supressArc = true;
                    break;
                case SkewDimAngularStyle.ArcOffNSuffixOn:
                    supressSuffix = true;
                    break;
                case SkewDimAngularStyle.ArcOffNSuffixoff:
                    break;
            }

            angularDim.SupressArc = supressArc;
            if (!supressSuffix)
            {
                angularDim.DimText += @" " + (bHAngle ? skew.HAngleSuffix : skew.VAngleSuffix);
            }

            // Skew angular dimensions always set both Dimse flags to true. Dimtad becomes 4 when
            // the leg bisector points toward +Y and 1 otherwise.
            angularDim.Dimse1 = true;
            angularDim.Dimse2 = true;
            angularDim.Dimtih = false;
            angularDim.Dimtad = (uVec.Add(vVec).DotProduct(Vector3d.YAxis) > 0) ? 4 : 1;
            angularDim.IsForSkew = true;

            return angularDim;
        }

        /// <summary>
        /// This method creates the angular dimension for valve operator's
        /// </summary>
        /// <param name="dimstyle"></param>
        private void GenerateAngularDimensionForOperator(string dimstyle)
        {
            // Runs only when the valve-operator dimension type is Angle. Operators are fittings
            // whose representation has a spindle direction.
            if (_IsoModel.Controller.Config.Settings.DefaultTheme.Dimensions.ValveOperatorDimension.DimensionType == ValveOperatorDimension.Angle)
            {
                IEnumerable<IsoComponent> valveOperators = from c in _IsoModel.Components select new { c, fitting = c.Representation as Fitting } into a where a.fitting != null && a.fitting.SpindleDirection != null select a.c;
                // Create a new list beucase we are adding new dimension components to _IsoModel
                List<IsoComponent> valveOperatorsSet = new List<IsoComponent>(valveOperators);

                foreach (IsoComponent valveOptrIsoComp in valveOperatorsSet)
                {
                    Fitting fitting = valveOptrIsoComp.Representation as Fitting;
                    string blockName = Util.ActuatorType(fitting);
                    // An operator is skipped when it has an actuator block name but the block
                    // cannot be cloned into _db (if a database is set) or found in the symbol
                    // library. An empty name does not cause a skip.
                    if (!string.IsNullOrEmpty(blockName) && (_db != null ? _IsoModel.Controller.Symbol.CloneBlock(blockName, _db) : _IsoModel.Controller.Symbol.FindBlock(blockName)).IsNull)
                    {
                        continue;
                    }
                    Vector3d spindleDirVec1 = new Vector3d(fitting.SpindleDirection);
                    Vector3d primaryDirVec1 = FactoryUtils.GetPrimaryDirectionFromOrientation(spindleDirVec1);

                    // Only spindles that are not parallel to their primary direction are
                    // dimensioned. spindleDirVec1 is then replaced by the calculated drawing
                    // direction, while spindleDirVec keeps the raw spindle direction used for the
                    // angle value.
                    if (!Util.IsApproxParallelTo(spindleDirVec1, primaryDirVec1))
                    {
                        spindleDirVec1 = FactoryUtils.CalculateSpindleRepDirection(fitting, spindleDirVec1, primaryDirVec1, base.Controller.Config, _db);
                        Point3d spindleCenter = fitting.CenterPoint;
                        Vector3d spindleDirVec = new Vector3d(fitting.SpindleDirection);
                        Vector3d primaryDirVec = FactoryUtils.GetPrimaryDirectionFromOrientation(spindleDirVec);
                        // Leg endpoints lie 1.2 fitting lengths out and the arc point 1.0 length
                        // out along the bisector; a length of 10 gives legs of 12 and an arc point
                        // at 10.
                        Point3d primaryDirConnectPoint = spindleCenter.Add(primaryDirVec.GetSafeNormal().MultiplyBy(fitting.Length * 1.2));
                        Point3d type1ConnectPoint = spindleCenter.Add(spindleDirVec1.GetSafeNormal().MultiplyBy(fitting.Length * 1.2));

                        //arc point is a point on the arc, that point was chosen between primaryDirVec and type1Direction
                        Vector3d arcPointUnitDir = primaryDirVec.Add(spindleDirVec1).GetSafeNormal().MultiplyBy(fitting.Length);
                        Point3d arcPoint = spindleCenter.Add(arcPointUnitDir);
                        string direction = fitting.Attributes[DIRECTION];

                        IsoValveOperatorDimensionConfig valveOprDimConfig = base.Controller.Config.Settings.DefaultTheme.Dimensions.ValveOperatorDimension;
                        // The angle counts as vertical when the plane spanned by the primary and
                        // drawn directions has a normal perpendicular to Z, which means the plane
                        // contains the Z axis.
                        bool isVertical = Util.IsApproxPerpendicularTo(primaryDirVec.CrossProduct(spindleDirVec1), Vector3d.ZAxis);
                        double angle = primaryDirVec.GetAngleTo(spindleDirVec);
                        string text = string.Empty;
                        // With primary-direction annotation, the Direction attribute must split on
                        // spaces into exactly three words, or the text stays empty. For "A x B"
                        // the text is OperatorTxt, A, the rounded degrees, AngleSymbol and B, and
                        // the middle word is dropped.
                        if (valveOprDimConfig.Dimensioned.AnnoWithPrimaryDirections)
                        {
                            string txtPrimaryDir = direction;
                            if (!string.IsNullOrEmpty(txtPrimaryDir))
                            {
                                string[] spDirspliTxtArr = txtPrimaryDir.Split(' ');
                                if (spDirspliTxtArr.Length == 3)
                                {
                                    string spDirTxt1 = spDirspliTxtArr[0];
                                    string spDirTxt2 = spDirspliTxtArr[2];
                                    string comaSprepPrmDirTxt = "{0} {1} {2} {3} {4}";
                                    text = string.Format(comaSprepPrmDirTxt, valveOprDimConfig.Dimensioned.OperatorTxt, spDirTxt1, ((int)Math.Round(angle * 180 / Math.PI)).ToString(), valveOprDimConfig.Dimensioned.AngleSymbol, spDirTxt2);
                                }
                            }
                        }
                        else
                            text = ((int)Math.Round(angle * 180 / Math.PI)).ToString() + valveOprDimConfig.Dimensioned.AngleSymbol + " " + (isVertical ? valveOprDimConfig.Dimensioned.VerticalAngleText : valveOprDimConfig.Dimensioned.HorizontalAngleText);

                        AngDimension angularDim = new AngDimension(fitting.CenterPoint, primaryDirConnectPoint, type1ConnectPoint, arcPoint, dimstyle);
                        angularDim.NormalVector = primaryDirVec.CrossProduct(spindleDirVec1);

                        angularDim.DimText = text;
                        // Dimtad uses the same +Y rule as the skew dimensions. Unlike those, both
                        // Dimse flags are false and IsForSkew is false.
                        angularDim.Dimtad = (primaryDirVec.Add(spindleDirVec1).DotProduct(Vector3d.YAxis) > 0) ? 4 : 1;
                        angularDim.Dimtih = false;
                        angularDim.Dimse1 = false;
                        angularDim.Dimse2 = false;
                        angularDim.IsForSkew = false;

                        _IsoModel.Relate(RelationType.Dimension2Component, new IsoComponent(angularDim), valveOptrIsoComp);
                    }
                }
            }
        }
        /// <summary>
        /// For gasket components, records a hatch-mark point on the dimension. The point lies on
        /// the gasket end found by GetGasketPosition, moved along the first extension line's
        /// direction by the computed offset.
        /// </summary>
        private void SetGasketHacheMarkPosition(IsoComponent isoComp, IsoComponent dimension)
        {
            if (Util.IsGasket(isoComp.Model))
            {
                Fitting gasket = isoComp.Representation as Fitting;
                Dimension dim = dimension.Representation as Dimension;
                if (gasket != null && dim != null)
                {
                    Point3d gasketPos = GetGasketPosition(gasket, dim);
                    double gasketHacheMarkOffset = GetGasketHacheMarkOffset(isoComp, dim);

                    var dimExtLines = dim.ExtensionLines;
                    // The direction is read before the extension lines are disposed, so the
                    // dimension must have at least one extension line or indexing throws.
                    Vector3d extDir = dimExtLines[0].Direction;
                    foreach (var line in dimExtLines)
                    {
                        line.Dispose();
                    }
                    Point3d hacheMarkPos = gasketPos + extDir * gasketHacheMarkOffset;

                    dim.GasketHacheMarkPositions.Add(new IsoPoint3d(hacheMarkPos));
                }
            }
        }

        /// <summary>
        /// Returns the gasket's end point unless either dimension endpoint coincides with it, in
        /// which case it returns the start point. For example, a dimension ending at the gasket's
        /// end yields the gasket's start.
        /// </summary>
        private Point3d GetGasketPosition(Fitting gasket, Dimension dimension)
        {
            Point3d gasketStartPt = gasket.Start.Point;
            Point3d gasketEndPt = gasket.End.Point;
            Point3d dimStartPt = dimension.Start.Point;
            Point3d dimEndPt = dimension.End.Point;

            Point3d gasketCoordPos = gasketEndPt;
            if (dimStartPt.IsEqualTo(gasketEndPt) || dimEndPt.IsEqualTo(gasketEndPt))
            {
                gasketCoordPos = gasketStartPt;
            }
            return gasketCoordPos;
        }
    }
}
