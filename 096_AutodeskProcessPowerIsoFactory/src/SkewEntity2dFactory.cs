/*
 * Turns a skew component into drawing geometry for an isometric drawing. AsEntities flattens the
 * skew's vertices, then builds two groups of entities: box outlines (closed quadrilaterals and
 * side lines) and triangle entities (open or closed triangle outlines, right-angle corner marks
 * and hatches). It checks each group's size against an expected count for the skew type, logs a
 * message when they differ, and returns both groups together. The triangle helpers pass point
 * collections to one another in a fixed vertex order. They also report skipped hatches and
 * right-angle marks through two instance counters that AsEntities resets before each triangle
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Data.Extension;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// Class used to create DrawingEntities representing a Skew.
    /// </summary>
    public class SkewEntity2dFactory : BaseEntityFactory
    {
        /// <summary>
        /// Flattens skew vertex positions; its Config is refreshed from the controller settings at
        /// the start of every AsEntities call.
        /// </summary>
        private FlattenUtil _flatUtil;
        /// <summary>
        /// Hatches that CreateHatch gave up on because the angular text point fell outside the
        /// triangle; AsEntities adds these to the triangle count so the check still passes.
        /// </summary>
        private int iNumOfIgnoredSmallSkewHatches;
        /// <summary>
        /// Right-angle marks that CreateRightAngle skipped because the size was zero or negative or
        /// longer than a triangle leg; these also count toward the expected triangle total.
        /// </summary>
        private int iNumOfIgnoredRightAngles;

        /// <summary>
        /// Creates a new instance of the <see cref="SkewEntity2dFactory" /> class.
        /// </summary>
        /// <param name="controller">The <see cref="Controller" /> instance to use when generating entities.</param>
        public SkewEntity2dFactory(Controller controller)
            : base(controller)
        {
            // The utility is built once per factory and reused across all skews, with only its
            // configuration replaced per call.
            this._flatUtil = new FlattenUtil(_log);
        }

        /// <summary>
        /// Delegates to the shared component settings; no skew-specific settings are applied here.
        /// </summary>
        [ComponentType(typeof(Skew))]
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
        {
            ApplyComponentSettings(component, entities);
        }

        #region Skew rendering

        /// <summary>
        /// Converts the skew component instance into an enumerable of DrawingEntities
        /// </summary>
        /// <param name="component">The Skew component to generate the entities for</param>
        /// <returns>An enumerable of Drawing Entities.</returns>
        /// <remarks>If the component is not a usable skew null will be returned.</remarks>
        [ComponentType(typeof(Skew))]
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
        {
            // A component that is not a Skew gives null rather than an empty list.
            Skew skew = component as Skew;

            if (skew == null)
                return null;

            // Must happen before any GetXY3D call so flattening uses the current settings.
            _flatUtil.Config = this.Controller.Config.Settings;
            SymbolService symbolService = this.Controller.Symbol;
            Database db = this.Database;
            // A skew with no vertices is still processed when it is both 2D and a fall; every
            // other vertex-less skew yields null.
            if ((skew.Vertices == null || skew.Vertices.Count == 0) && !(skew.Is2d && skew.Fall))
                return null;
            // Each vertex is flattened by GetXY3D before any geometry is built, so all later
            // distance and normal checks use flattened positions.
            Collection<IsoPoint3d> SkewVertices = new Collection<IsoPoint3d>();
            for (int i = 0; skew.Vertices != null && i < skew.Vertices.Count; i++)
            {
                Point3d pt = skew.Vertices[i].Point;
                pt = _flatUtil.GetXY3D(pt);
                SkewVertices.Add(new IsoPoint3d(pt));
            }


            List<DrawingEntity> createdEntities;

            bool bChkResut = true;
            createdEntities = null;
            //create skew box.
            createdEntities = CreateSkewBoxEntities(skew, SkewVertices, component);
            // Expected box counts: 6 for a negative-slope fall or a 3D XY/Y skew (four side lines
            // plus top and bottom quadrilaterals), 1 for a 2D XY/X skew, and 0 otherwise. A side
            // line with a zero-length edge or a degenerate face lowers the count.
            int iCreatedBoxCount = createdEntities.Count;
            if (skew.Fall)
            {
                switch (skew.Slope)
                {
                    case Slope.Negative:
                        if (iCreatedBoxCount != 6)
                            bChkResut = false;
                        break;
                    default:
                        if (iCreatedBoxCount != 0)
                            bChkResut = false;
                        break;
                }
            }
            else
            {
                if (skew.Is2d)
                {
                    switch (skew.Skew2d)
                    {
                        case Skew2D.XY:
                        case Skew2D.X:
                            if (iCreatedBoxCount != 1)
                                bChkResut = false;
                            break;
                        default:
                            if (iCreatedBoxCount != 0)
                                bChkResut = false;
                            break;
                    }
                }
                else
                {
                    switch (skew.Skew3d)
                    {
                        case Skew3D.XY:
                        case Skew3D.Y:
                            if (iCreatedBoxCount != 6)
                                bChkResut = false;
                            break;
                        default:
                            if (iCreatedBoxCount != 0)
                                bChkResut = false;
                            break;
                    }
                }
            }
            // The counters are reset only here, after the box pass, because only the triangle
            // helpers increment them; resetting after the triangle pass would lose the skipped
            // items.
            iNumOfIgnoredSmallSkewHatches = iNumOfIgnoredRightAngles = 0;
            //create skew triangle
            List<DrawingEntity> triangleEntities;
            triangleEntities = null;
            triangleEntities = CreateSkewTriangleEntities(skew, SkewVertices, component);
            // Skipped hatches and right-angle marks are added back so that a deliberately omitted
            // item does not count as a failure.
            int iCreatedTriangleCount = triangleEntities.Count + iNumOfIgnoredSmallSkewHatches + iNumOfIgnoredRightAngles;
            if (skew.Fall)
            {
                switch (skew.Slope)
                {
                    // For example, a neutral-slope fall gives 3: the triangle outline, its
                    // right-angle mark and the hatch.
                    case Slope.Neutral:
                        if (iCreatedTriangleCount != 3)
                            bChkResut = false;
                        break;
                    case Slope.Positive:
                        if (iCreatedTriangleCount != 5)
                            bChkResut = false;
                        break;
                    default:
                        if (iCreatedTriangleCount != 0)
                            bChkResut = false;
                        break;
                }

            }
            else
            {
                if (skew.Is2d)
                {
                    switch (skew.Skew2d)
                    {
                        case Skew2D.X:
                            if (iCreatedTriangleCount != 2)
                                bChkResut = false;
                            break;
                        case Skew2D.Y:
                        case Skew2D.Square:
                            if (iCreatedTriangleCount != 3)
                                bChkResut = false;
                            break;
                        default:
                            if (iCreatedTriangleCount != 0)
                                bChkResut = false;
                            break;
                    }
                }
                else
                {
                    switch (skew.Skew3d)
                    {
                        case Skew3D.Y:
                            if (iCreatedTriangleCount != 5)
                                bChkResut = false;
                            break;
                        case Skew3D.X:
                            if (iCreatedTriangleCount != 6)
                                bChkResut = false;
                            break;
                        default:
                            if (iCreatedTriangleCount != 0)
                                bChkResut = false;
                            break;
                    }
                }
            }
            // A mismatch is only logged at the informatics level; the entities that were created
            // are still returned.
            if (!bChkResut)
                _log.Message(LogLevel.Informatics, Resources.SkewEntityCreationFailure);
            //create skew entity
            List<DrawingEntity> skewEntities = new List<DrawingEntity>();
            // Box entities come before triangle entities in the returned list.
            skewEntities.AddRange(createdEntities);
            skewEntities.AddRange(triangleEntities);
            return skewEntities;
        }

        /// <summary>
        /// Create a list of skew box Entities using the specified angular arc points.
        /// </summary>
        /// <param name="skew">The skew.</param>
        /// <param name="skewVertices">The angular arc points.</param>
        /// <param name="component">The component.</param>
        /// <returns></returns>
        private List<DrawingEntity> CreateSkewBoxEntities(Skew skew, Collection<IsoPoint3d> skewVertices, Component component)
        {
            //   Create entities to represent the specified angular arc points.
            List<DrawingEntity> entities = new List<DrawingEntity>();

            Point3dCollection pointsU = null;
            Point3dCollection pointsL = null;

            // A 2D skew that is not XY or X produces no box, and the method does not go on to the
            // 3D branch.
            if (!skew.Fall && skew.Is2d)
            {
                if (skew.Skew2d == Skew2D.XY || skew.Skew2d == Skew2D.X)
                {
                    // A 2D box needs exactly four vertices, which become one closed quadrilateral.
                    if (skewVertices.Count != 4)
                        return entities;
                    pointsU = new Point3dCollection();
                    for (int i = 0; i < 4; i++)
                    {
                        pointsU.Add(skewVertices[i]);
                    }
                }
            }
            else if (!skew.Fall && (skew.Skew3d == Skew3D.XY || skew.Skew3d == Skew3D.Y) ||
                skew.Fall && skew.Slope == Slope.Negative)
            {
                // Vertices 0–3 form the top face and 4–7 the bottom face; any vertices after index
                // 7 are ignored here.
                if (skewVertices.Count < 8)
                    return entities;
                #region top cover

                pointsU = new Point3dCollection();
                for (int i = 0; i < 4; i++)
                {
                    pointsU.Add(skewVertices[i]);
                }
                #endregion

                #region bottom cover

                pointsL = new Point3dCollection();
                for (int i = 4; i < 8; i++)
                {
                    pointsL.Add(skewVertices[i]);
                }
                #endregion

                #region side
                Line lnSide = null;
                // Each side line joins top vertex i to the bottom vertex i + 4 below it.
                for (int i = 0; i < 4; i++)
                {
                    lnSide = new Line();
                    lnSide.StartPoint = skewVertices[i];
                    lnSide.EndPoint = skewVertices[i + 4];


                    #region set line normal
                    // The line normal is the cross product of the side direction and the top edge
                    // starting at i (wrapping from 3 to 0). Both vectors must be non-zero,
                    // otherwise the cross product is undefined and the side line is dropped.
                    Vector3d vectorEndHei = lnSide.EndPoint - lnSide.StartPoint;
                    Vector3d vectorStart = (skewVertices[(i + 1) % 4] - skewVertices[i]);
                    if (!vectorEndHei.IsZeroLength() && !vectorStart.IsZeroLength())
                    {
                        lnSide.Normal = vectorEndHei.CrossProduct(vectorStart);
                        entities.Add(new ModelEntity(component, lnSide));
                    }
                    #endregion
                }
                #endregion
            }
            // A face quadrilateral is added only when CreateHatchBoundary accepts its first three
            // points as distinct.
            if (pointsU != null && pointsU.Count == 4)
            {
                Polyline closePoly = CreateHatchBoundary(pointsU, true);
                if (closePoly != null)
                {
                    entities.Add(new ModelEntity(component, closePoly));
                }
            }
            if (pointsL != null && pointsL.Count == 4)
            {
                Polyline bottomClosePoly = CreateHatchBoundary(pointsL, true);
                if (bottomClosePoly != null)
                {
                    entities.Add(new ModelEntity(component, bottomClosePoly));
                }
            }

            // The temporary point collections are disposed here; the polylines were already built
            // from their points.
            if (pointsU != null)
                pointsU.Dispose();
            if (pointsL != null)
                pointsL.Dispose();
            return entities;
        }
        /// <summary>
        /// Create a list of skew triangle Entities using the specified angular arc points.
        /// </summary>
        /// <param name="skew">The skew.</param>
        /// <param name="SkewVertices">The angular arc points.</param>
        /// <param name="component">The component.</param>
        /// <returns></returns>
        private List<DrawingEntity> CreateSkewTriangleEntities(Skew skew, Collection<IsoPoint3d> SkewVertices, Component component)
        {
            //   Create entities to represent the specified angular arc points.
            List<DrawingEntity> entities = new List<DrawingEntity>();
            // Top and bottom triangles each have three collections: the outline points, the hatch
            // points and the points used to place the angular dimension arc.
            Point3dCollection pHypotenuses = null;
            Point3dCollection pAnnotatedHatch = null;
            Point3dCollection pBottomHypotenuses = null;
            Point3dCollection pBottomAnnotatedHatch = null;
            Point3dCollection pRightTrianglePoints = null;
            Point3dCollection pBottomRightTrianglePoints = null;
            // When false, the outline is left open so that only its two legs are drawn.
            bool bCreateTopHypotenuse = true;
            bool bCreateBottomHypotenuse = true;
            Point3d ptArc = Point3d.Origin;
            Point3d ptBottomArc = Point3d.Origin;
            double dOffset = skew.DimAngularTextOffset;
            double dBottomOffset = skew.DimAngularTextOffset;
            // The angular arc point is computed only when an angular dimension style is set;
            // otherwise ptArc stays at the origin.
            bool bDrawAngular = (skew.SkewDimAngularStyle != SkewDimAngularStyle.None);

            //Create 2d skew triangle
            if (!skew.Fall && skew.Is2d)
            {
                // A 2D XY skew is drawn only as a box, so it has no triangle.
                if (skew.Skew2d == Skew2D.XY || SkewVertices.Count < 3)
                    return entities;
                pHypotenuses = new Point3dCollection();
                pAnnotatedHatch = new Point3dCollection();
                pRightTrianglePoints = new Point3dCollection();
                for (int i = 0; i < 3; i++)
                {
                    // A 2D X skew gets a hatch but no triangle outline or right-angle mark.
                    if (skew.Skew2d != Skew2D.X)
                        pHypotenuses.Add(SkewVertices[i]);
                    pAnnotatedHatch.Add(SkewVertices[i]);
                    pRightTrianglePoints.Add(SkewVertices[i]);
                }
                // Vertex 0 is the corner of the dimensioned angle.
                if (bDrawAngular)
                    GetAngularArcPoint(pRightTrianglePoints, dOffset, skew, out ptArc);
                // The hatch uses the inset points, while the outline and arc use the original
                // vertices.
                pAnnotatedHatch = OffSetHatch(pAnnotatedHatch);
                bCreateTopHypotenuse = false;
            }
            else if (!skew.Fall && (skew.Skew3d == Skew3D.X ||
                                    skew.Skew3d == Skew3D.Y) ||
                                    skew.Fall && skew.Slope == Slope.Positive)
            {
                int iFacetNum = 0;
                // A 3D X skew and a positive-slope fall need exactly six flattened vertices: 0–2
                // for the top triangle and 3–5 for the bottom one.
                if ((!skew.Fall && skew.Skew3d == Skew3D.X) ||
                    (skew.Fall && skew.Slope == Slope.Positive))
                {
                    if (SkewVertices.Count != 6)
                        return entities;
                }
                if (!skew.Fall && skew.Skew3d == Skew3D.Y)
                {
                    // A 3D Y skew is checked against the raw vertex count of 14. Its first 8
                    // vertices are the ones the box pass uses for the top and bottom faces, so
                    // they are dropped to leave the 6 triangle vertices.
                    if (skew.Vertices.Count != 14)
                        return entities;
                    iFacetNum = 8;
                    IsoPoint3d[] vertices = SkewVertices.Skip(iFacetNum).ToArray();
                    SkewVertices = new Collection<IsoPoint3d>(vertices);
                }
                pHypotenuses = new Point3dCollection();
                pAnnotatedHatch = new Point3dCollection();
                pRightTrianglePoints = new Point3dCollection();
                for (int i = 0; i < 3; i++)
                {
                    pHypotenuses.Add(SkewVertices[i]);
                }
                if (bDrawAngular)
                {
                    // The order is reversed to 2, 0, 1 so that vertex 2 becomes the angle corner,
                    // which GetAngularArcPoint reads as index 0.
                    pRightTrianglePoints.Add(pHypotenuses[2]);
                    pRightTrianglePoints.Add(pHypotenuses[0]);
                    pRightTrianglePoints.Add(pHypotenuses[1]);
                    GetAngularArcPoint(pRightTrianglePoints, dOffset, skew, out ptArc);

                }
                // The inset top triangle is reordered the same way (2, 0, 1) so that CreateHatch
                // scales toward vertex 2.
                Point3dCollection pOffsetTop = OffSetHatch(pHypotenuses);
                bCreateTopHypotenuse = false;
                if (pOffsetTop.Count == 3)
                {
                    pAnnotatedHatch.Add(pOffsetTop[2]);
                    pAnnotatedHatch.Add(pOffsetTop[0]);
                    pAnnotatedHatch.Add(pOffsetTop[1]);
                }
                pOffsetTop.Dispose();
                // For a 3D Y skew the top outline and right-angle mark are dropped, but the top
                // hatch is kept.
                if (!skew.Fall && skew.Skew3d == Skew3D.Y)
                    pHypotenuses.Clear();

                pBottomHypotenuses = new Point3dCollection();
                pBottomAnnotatedHatch = new Point3dCollection();
                pBottomRightTrianglePoints = new Point3dCollection();
                // The bottom triangle keeps vertex 3 as its corner and its hatch is not inset.
                for (int i = 3; i < 6; i++)
                {
                    pBottomHypotenuses.Add(SkewVertices[i]);
                    pBottomAnnotatedHatch.Add(SkewVertices[i]);
                    pBottomRightTrianglePoints.Add(SkewVertices[i]);
                }
                //set bottom arc and dimangularoffset
                if (bDrawAngular)
                {
                    // When both triangles share a corner, the bottom arc is pulled in so the two
                    // dimension texts do not sit on top of each other. For example, an offset of
                    // 10 with a StackingRatio of 0.4 becomes 6.
                    if (pRightTrianglePoints[0].IsEqualTo(pBottomRightTrianglePoints[0]))
                        dBottomOffset = (1 - skew.StackingRatio) * dBottomOffset;
                    GetAngularArcPoint(pBottomRightTrianglePoints, dBottomOffset, skew, out ptBottomArc);
                }
            }
            else if (skew.Fall && skew.Slope == Slope.Neutral)
            {
                // A neutral-slope fall uses its three vertices directly, in their given order.
                if (SkewVertices.Count != 3)
                    return entities;
                pHypotenuses = new Point3dCollection();
                pAnnotatedHatch = new Point3dCollection();
                pRightTrianglePoints = new Point3dCollection();
                foreach (IsoPoint3d skewvertex in SkewVertices)
                {
                    Point3d pt = skewvertex;
                    pHypotenuses.Add(pt);
                    pAnnotatedHatch.Add(pt);
                    pRightTrianglePoints.Add(pt);
                }
                if (bDrawAngular)
                    GetAngularArcPoint(pRightTrianglePoints, dOffset, skew, out ptArc);
                pAnnotatedHatch = OffSetHatch(pAnnotatedHatch);
                bCreateTopHypotenuse = false;
            }
            if (pHypotenuses != null && pHypotenuses.Count == 3)
            {
                // The outline and the right-angle mark are both drawn on the inset points, so they
                // match the hatch.
                pHypotenuses = OffSetHatch(pHypotenuses);

                // Vertex 1 is the right-angle corner of the outline; an open outline shows only
                // legs 0–1 and 1–2.
                Polyline triangle = CreateHatchBoundary(pHypotenuses, false, bCreateTopHypotenuse);
                if (triangle != null)
                {
                    entities.Add(new ModelEntity(component, triangle));
                    //Draw right angle triangle mark 
                    triangle = CreateRightAngle(skew, pHypotenuses);
                    // The right-angle mark is tried only when the outline could be built, so a
                    // degenerate outline is not counted as a skipped mark.
                    if (triangle != null)
                    {
                        entities.Add(new ModelEntity(component, triangle));
                    }
                }
            }
            if (pAnnotatedHatch != null && pAnnotatedHatch.Count == 3)
            {
                // CreateHatch scales the points of pAnnotatedHatch in place and may insert extra
                // points into it.
                Hatch hatch = CreateHatch(skew, pAnnotatedHatch, ptArc);
                if (hatch != null)
                {
                    entities.Add(new ModelEntity(component, hatch));
                }
            }
            if (pBottomHypotenuses != null && pBottomHypotenuses.Count == 3)
            {
                // The bottom outline is always closed because bCreateBottomHypotenuse never
                // changes from true.
                Polyline triangle = CreateHatchBoundary(pBottomHypotenuses, false, bCreateBottomHypotenuse);
                if (triangle != null)
                {
                    entities.Add(new ModelEntity(component, triangle));
                    //Draw right angle triangle mark 
                    triangle = CreateRightAngle(skew, pBottomHypotenuses);
                    if (triangle != null)
                    {
                        entities.Add(new ModelEntity(component, triangle));
                    }
                }
            }
            if (pBottomAnnotatedHatch != null && pBottomAnnotatedHatch.Count == 3)
            {
                Hatch hatch = CreateHatch(skew, pBottomAnnotatedHatch, ptBottomArc);
                if (hatch != null)
                {
                    entities.Add(new ModelEntity(component, hatch));
                }
            }

            #region Clear collect
            // All temporary collections are disposed; the created entities do not hold references
            // to them.
            if (pAnnotatedHatch != null)
                pAnnotatedHatch.Dispose();
            if (pBottomAnnotatedHatch != null)
                pBottomAnnotatedHatch.Dispose();
            if (pHypotenuses != null)
                pHypotenuses.Dispose();
            if (pBottomHypotenuses != null)
                pBottomHypotenuses.Dispose();
            if (pRightTrianglePoints != null)
                pRightTrianglePoints.Dispose();
            if (pBottomRightTrianglePoints != null)
                pBottomRightTrianglePoints.Dispose();
            #endregion
            return entities;
        }
        /// <summary>
        /// Create a new Right angle triangle for skew
        /// </summary>
        /// <param name="skew">skew component</param>
        /// <param name="points">all points for skew</param>
        /// <returns></returns>
        private Polyline CreateRightAngle(Skew skew, Point3dCollection points)
        {
            Polyline rightTriangle = null;
            // A non-positive size turns the mark off, but it is still counted as skipped so the
            // triangle count check passes.
            if (skew.RightAngleSize > 0)
            {
                //Make sure it's not an error triangle (legs are too long)
                if (skew.RightAngleSize < points[0].DistanceTo(points[1]))
                {
                    // Each mark leg must be shorter than the triangle leg it lies on.
                    if (skew.RightAngleSize < points[1].DistanceTo(points[2]))
                    {
                        //Create Right Angle Triangle
                        Vector3d vectorInPlane1 = points[1].GetVectorTo(points[0]).GetNormal();
                        Vector3d vectorInPlane2 = points[1].GetVectorTo(points[2]).GetNormal();
                        // pt1 and pt2 lie on the two legs at RightAngleSize from corner points[1],
                        // and pt3 completes the square. For example, with size 2, the corner at
                        // the origin and legs along +X and +Y, the mark runs (2,0) → (2,2) →
                        // (0,2).
                        Point3d pt1 = points[1].Add(vectorInPlane1 * skew.RightAngleSize);
                        Point3d pt2 = points[1].Add(vectorInPlane2 * skew.RightAngleSize);
                        Point3d pt3 = pt1.Add(vectorInPlane2 * skew.RightAngleSize);
                        rightTriangle = new Polyline();
                        // The normal is taken from the triangle legs so the mark lies in the
                        // triangle's plane, and the 2D vertices are expressed in a plane with that
                        // normal.
                        Vector3d normal = vectorInPlane1.CrossProduct(vectorInPlane2).GetNormal();
                        rightTriangle.Normal = normal;
                        rightTriangle.Closed = false;
                        using (Plane trianglePlane = new Plane(Point3d.Origin, normal))
                        {
                            rightTriangle.AddVertexAt(rightTriangle.NumberOfVertices, pt1.Convert2d(trianglePlane), 0, 0, 0);
                            rightTriangle.AddVertexAt(rightTriangle.NumberOfVertices, pt3.Convert2d(trianglePlane), 0, 0, 0);
                            rightTriangle.AddVertexAt(rightTriangle.NumberOfVertices, pt2.Convert2d(trianglePlane), 0, 0, 0);
                            rightTriangle.ColorIndex = (int)skew.RightAngleColorIndex;
                        }
                    }
                    else
                    {
                        // The leg from the corner to points[2] is too short for the mark.
                        iNumOfIgnoredRightAngles++;
                    }
                }
                else
                {
                    iNumOfIgnoredRightAngles++;
                }
            }
            else
            {
                iNumOfIgnoredRightAngles++;
            }
            return rightTriangle;
        }
        /// <summary>
        /// Create a dim angular arc for skew.
        /// </summary>
        /// <param name="pts">All points in skew.</param>
        /// <param name="dDimAngularOffset">The loation of dim angular arc.</param>
        /// <param name="skew">skew component.</param>
        /// <param name="ptArc">output value,stall dim angular arc.</param>
        private void GetAngularArcPoint(Point3dCollection pts, double dDimAngularOffset, Skew skew, out Point3d ptArc)
        {
            ptArc = Point3d.Origin;
            // A collection without exactly three points leaves the arc point at the origin.
            if (pts.Count != 3)
                return;
            Point3d pt1 = pts[0];
            Point3d pt2 = pts[1];
            Point3d pt3 = pts[2];
            Vector3d vecFront = pt1.GetVectorTo(pt2).GetNormal();
            Vector3d vecBack = pt1.GetVectorTo(pt3).GetNormal();
            // The sum of the two unit leg vectors points along the bisector of the angle at
            // pts[0].
            Vector3d vecSum = vecFront.Add(vecBack);
            ptArc = pt1; //If cannot get plane blisector,stall arc as right angle point.
            if (!Util.FuzzyZero(vecSum.Length))
            {
                // The corner is moved along the bisector by the offset. For example, legs along +X
                // and +Y with an offset of 10 give a sum of (1,1) with length √2, and the arc
                // point is about (7.07, 7.07).
                ptArc = ptArc.Add(vecSum.MultiplyBy(dDimAngularOffset / vecSum.Length));
            }
        }
        /// <summary>
        /// Used to create a <see cref="Polyline" /> instance to represent the outer boundary of a Skew.
        /// </summary>
        /// <param name="points">The corner points of the Skew box.</param>
        /// <returns>A closed <see cref="Polyline" />instance.</returns>
        private Polyline CreateHatchBoundary(Point3dCollection points, bool box)
        {
            // The hypotenuse flag only matters for triangles; a box is always closed.
            return CreateHatchBoundary(points, box, true);
        }
        /// <summary>
        /// Creates a triangle or quadrilateral for use with being returned my AsEntities.
        /// </summary>
        /// <param name="points">The points to create the geometry on.</param>
        /// <param name="box">Whether to create a quadrilateral.</param>
        /// <param name="bCreateHypotenuse">Whether to create hypotenuse.</param>
        /// <returns></returns>
        private Polyline CreateHatchBoundary(Point3dCollection points, bool box, bool bCreateHypotenuse)
        {
            if (points.Count < 3)
                return null;
            // Only the first three points are checked for coincidence, because they define the
            // normal.
            if ((Point3dComparer.Default.Equals(points[0], points[1])) ||
                (Point3dComparer.Default.Equals(points[1], points[2])) ||
                (Point3dComparer.Default.Equals(points[2], points[0])))
                return null;
            Polyline skewPolyLine = null;
            skewPolyLine = new Polyline();

            //get normal
            Vector3d normal = points[1].GetVectorTo(points[0])
                           .CrossProduct(
                               points[1].GetVectorTo(points[2])
                           )
                           .GetNormal();

            skewPolyLine.Normal = normal;
            // A triangle is closed only when its hypotenuse should be drawn; a quadrilateral is
            // always closed.
            skewPolyLine.Closed = box ? true : bCreateHypotenuse;

            //get plane
            Plane normalPlane = new Plane(Point3d.Origin, normal);

            // The vertices are converted into 2D coordinates of a plane through the world origin
            // with the computed normal. The fourth vertex of a box also uses the plane of the
            // first three.
            skewPolyLine.AddVertexAt(skewPolyLine.NumberOfVertices, points[0].Convert2d(normalPlane), 0, 0, 0);
            skewPolyLine.AddVertexAt(skewPolyLine.NumberOfVertices, points[1].Convert2d(normalPlane), 0, 0, 0);
            skewPolyLine.AddVertexAt(skewPolyLine.NumberOfVertices, points[2].Convert2d(normalPlane), 0, 0, 0);
            if (box)
                skewPolyLine.AddVertexAt(skewPolyLine.NumberOfVertices, points[3].Convert2d(normalPlane), 0, 0, 0);

            // The elevation is the distance of the points' plane from the origin along the normal,
            // which lifts the 2D polyline onto the original 3D triangle or face.
            skewPolyLine.Elevation = normal.DotProduct(points[0].GetAsVector());

            normalPlane.Dispose();
            return skewPolyLine;
        }

        /// <summary>
        /// Creates a <see cref="Hatch" /> entity using the specified skew and corner points.
        /// </summary>
        /// <param name="skew">The <see cref="Skew" /> used to generate the entity.</param>
        /// <param name="points">The corner points.</param>
        /// <returns>A new <see cref="Hatch" />, null if the creation of the entity fails.</returns>
        /// <exception cref="System.ArgumentException">If points is null or does not contain exactly 3 points.</exception>
        private Hatch CreateHatch(Skew skew, Point3dCollection points, Point3d ptDimAngularArc)
        {
            if (points == null || points.Count != 3)
            {
                // Callers check for three points first, so this exception is not normally reached
                // from AsEntities.
                throw new ArgumentException();
            }
            // if points are duplicated points then return null
            if ((Point3dComparer.Default.Equals(points[0], points[1])) ||
                (Point3dComparer.Default.Equals(points[1], points[2])) ||
                (Point3dComparer.Default.Equals(points[2], points[0])))
                return null;

            // The unscaled leg ends are kept before scaling, because the angular text calculation
            // below works on the original triangle.
            Point3d startPoint = points[1];
            Point3d endPoint = points[2];

            #region new skew hatch methed by scalling
            double fillScale = GetHatchFillScale(skew);

            // Points 1 and 2 are scaled toward apex points[0], which shrinks the filled area. For
            // example, with a fill scale of 0.25, an apex at the origin and points[1] at (8,0),
            // points[1] becomes (2,0).
            Point3d ptNewFillPoint1 = points[1].ScaleBy(fillScale, points[0]);
            Point3d ptNewFillPoint2 = points[2].ScaleBy(fillScale, points[0]);

            // This writes into the caller's collection, so the caller sees the scaled points.
            points[1] = ptNewFillPoint1;
            points[2] = ptNewFillPoint2;
            #endregion

            #region // Build points of hatch for angular dimension for 2D skew
            // The left vertex of this points is the dim angular text insertion point.
            if (points.Count == 3 &&
                skew.SkewDimAngularStyle != SkewDimAngularStyle.None &&
                skew.DimAngularTextOffset > 0)
            {
                // The two original leg directions from the apex are used to place the cut-off
                // points for the dimension text.
                Vector3d vBisector = points[0].GetVectorTo(startPoint); //primary bisector direction
                Vector3d vBisector2 = points[0].GetVectorTo(endPoint); //secondary bisector direction
                Vector3d vTriangle = startPoint.GetVectorTo(endPoint); //generic triangle direction
                double dOffset = points[0].DistanceTo(ptDimAngularArc);//Get point offset from skew origin feature
                // The plane contains the original edge from start to end and is perpendicular to
                // the triangle. Projecting the apex onto it gives the apex's height above that
                // edge.
                Plane tempPlane = new Plane(startPoint, vBisector.CrossProduct(vTriangle).CrossProduct(vTriangle));
                Point3d tempPoint = points[0].OrthoProject(tempPlane);
                double dPlanePointDistance = tempPoint.DistanceTo(points[0]);
                tempPlane.Dispose();
                // Each leg is walked by the fraction t = arc distance / height. For example, a
                // height of 5 and an arc distance of 3 give t = 0.6, placing the points 60% of the
                // way from the apex along each leg.
                Point3d angularPoint = points[0].Add(vBisector.MultiplyBy(dOffset / dPlanePointDistance)); //Calculate angular arc loacation
                Point3d angularPoint2 = points[0].Add(vBisector2.MultiplyBy(dOffset / dPlanePointDistance)); //Calculate angular arc loacation
                // The two vectors point the same way only when t > 1, meaning the arc point lies
                // beyond the edge opposite the apex and the triangle is too small for the text.
                if (!angularPoint.GetVectorTo(points[0]).IsCodirectionalTo(angularPoint.GetVectorTo(startPoint)))
                {
                    // The apex is replaced by the two leg points, so the hatch becomes a
                    // four-sided shape that leaves the apex area clear for the angular text.
                    points.RemoveAt(0);
                    points.Insert(0, angularPoint);
                    points.Add(angularPoint2);
                }
                else
                {
                    // The skipped hatch is counted so that AsEntities still accepts the triangle
                    // total.
                    _log.Message(LogLevel.Errors, Resources.SmallSkewHatchCreateFailure);
                    iNumOfIgnoredSmallSkewHatches++;
                    return null;
                }
            }
            #endregion
            Hatch skewHatch = new Hatch();

            try
            {
                // The hatch normal must be set before the ECS is read, because the ECS depends on
                // it.
                Plane plane = new Plane(points[0], points[1], points[2]);

                skewHatch.Normal = plane.Normal;
                plane.Dispose();

                // The inverse ECS maps the world points into the hatch's own coordinates, where
                // only X and Y go into the loop.
                Matrix3d m = skewHatch.Ecs.Inverse();

                HatchLoop hloop = new HatchLoop(HatchLoopTypes.Polyline);
                Point3d vertex = new Point3d();
                foreach (Point3d point in points)
                {
                    vertex = point.TransformBy(m);
                    hloop.Polyline.Add(new BulgeVertex(new Point2d(vertex.X, vertex.Y), 0));
                }

                // The loop is closed explicitly by repeating its first vertex with the same bulge.
                hloop.Polyline.Add(new BulgeVertex(hloop.Polyline[0].Vertex, hloop.Polyline[0].Bulge));

                SetHatchParams(skew, skewHatch);

                // All points lie in one plane, so the Z of the last transformed vertex serves as
                // the elevation.
                skewHatch.Elevation = vertex.Z;
                skewHatch.HatchStyle = HatchStyle.Normal;
                skewHatch.Associative = false;
                // Loop vertices 1 and 2 are the scaled leg ends, so the pattern angle follows a
                // line parallel to the original edge from start to end.
                skewHatch.PatternAngle = this.CalcHatchAngle(hloop.Polyline, Controller.Config.Settings.View.Direction);
                skewHatch.AppendLoop(hloop);
                skewHatch.EvaluateHatch(true);
            }
            catch (System.Exception ex)
            {
                _log.MessageFormat(LogLevel.Errors, Resources.HatchCreateFailed, ex.Message);
                _log.Message(LogLevel.Errors, ex);
                skewHatch.Dispose();
                return null;
            }


            return skewHatch;
        }

        /// <summary>
        /// Offsets the hatch vertices by the amount stored in the configuration settings
        /// </summary>
        /// <param name="pts">The points of the hatch to offset</param>
        /// <returns>The new hatch</returns>
        private Point3dCollection OffSetHatch(Point3dCollection pts)
        {
            Point3dCollection ptRet = new Point3dCollection();
            if (pts.Count < 3)
                return ptRet;
            // The input is copied so the caller's collection is not changed.
            foreach (Point3d pt in pts)
            {
                ptRet.Add(pt);
            }
            // Coincident vertices, or a non-positive HatchOffset, return the copy unchanged.
            if ((Point3dComparer.Default.Equals(ptRet[0], ptRet[1])) ||
                (Point3dComparer.Default.Equals(ptRet[1], ptRet[2])) ||
                (Point3dComparer.Default.Equals(ptRet[2], ptRet[0])))
                return ptRet;
            double dCreatOffset = Controller.Config.Settings.Skew.HatchOffset;
            //don't need to offset if create offset is minus or 0
            if (dCreatOffset < 0 || Util.FuzzyZero(dCreatOffset))
                return ptRet;
            Vector3d vFront = ptRet[0].GetVectorTo(ptRet[1]);
            Vector3d vBack = ptRet[0].GetVectorTo(ptRet[2]);
            Vector3d vMid = ptRet[2].GetVectorTo(ptRet[1]);
            // The vector has length HatchOffset and is perpendicular to edge 0→2 within the
            // triangle plane. It is then projected along edge 0→2 onto legs 0→1 and 2→1, which
            // gives the shifts that move vertices 0 and 2 toward vertex 1.
            Vector3d vDiff0 = vBack.CrossProduct(vBack.CrossProduct(vMid) * -1).GetNormal();
            vDiff0 = vDiff0.MultiplyBy(dCreatOffset);
            Vector3d vFrontDiff = vDiff0.ProjectTo(vFront.RotateBy(Math.PI / 2, vFront.CrossProduct(vBack)), vBack);
            Vector3d vMidDiff = vDiff0.ProjectTo(vMid.RotateBy(Math.PI / 2, vBack.CrossProduct(vMid)), vBack);
            // The shift is applied only when each one is shorter than the leg it moves along;
            // otherwise the points are returned unchanged.
            if (vFrontDiff.Length < vFront.Length && vMidDiff.Length < vMid.Length)
            {
                Point3d pt01 = ptRet[0].Add(vFrontDiff);
                Point3d pt21 = ptRet[2].Add(vMidDiff);
                // If a shift would leave less than 80% of either leg, both shifts are scaled by
                // 0.8. For example, a leg of 10 with a shift of 3 leaves 7 (ratio 0.7), so the
                // shift becomes 2.4.
                if ((pt01.GetVectorTo(ptRet[1]).Length / vFront.Length) < 0.8 || (pt21.GetVectorTo(ptRet[1]).Length / vMid.Length) < 0.8)
                {
                    vFrontDiff = vFrontDiff * 0.8;
                    vMidDiff = vMidDiff * 0.8;
                }
                // Vertex 1 never moves.
                ptRet[0] = ptRet[0].Add(vFrontDiff);
                ptRet[2] = ptRet[2].Add(vMidDiff);
            }
            return ptRet;
        }
        /// <summary>
        /// get current skew fill boundary scale value
        /// </summary>
        /// <param name="skew"></param>
        /// <returns></returns>
        private double GetHatchFillScale(Skew skew)
        {
            double skewHatchFillBoundaryAmount = skew.HatchBoundaryFillAmount;
            // Values outside 0–1 fall back to 0.25; for example, 1.5 gives 0.25, while 0 and 1 are
            // returned as they are.
            if (skewHatchFillBoundaryAmount < 0 || skewHatchFillBoundaryAmount > 1)
            {
                return 0.25;
            }
            else
            {
                return skewHatchFillBoundaryAmount;
            }
        }

        /// <summary>
        /// Sets the hatch parameters from those set on the skew.
        /// </summary>
        /// <param name="skew"></param>
        /// <param name="hatch"></param>
        private void SetHatchParams(Skew skew, Hatch hatch)
        {
            string hatchPatternName = skew.HatchPatternName;
            // An empty or null pattern name falls back to the predefined LINE pattern.
            if (string.IsNullOrEmpty(hatchPatternName))
            {
                hatchPatternName = "LINE";
            }

            // setting the pattern
            hatch.SetHatchPattern(HatchPatternType.PreDefined, hatchPatternName);
            hatch.ColorIndex = skew.HatchColorIndex;

            //get scale value
            double dScale = (skew.HatchPatternScale <= 0) ? 1 : skew.HatchPatternScale;
            // Scales of zero or below are replaced with 1.
            hatch.PatternScale = dScale;
        }

        /// <summary>
        /// calculate hatch pattern angle for 2D skew triangle
        /// </summary>
        /// <param name="polyline"></param>
        /// <returns></returns>
        private double CalcHatchAngle(BulgeVertexCollection polyline, Vector3d normal)
        {
            // Only loop vertices 1 and 2 set the angle; vertex 0 is read but not used.
            if (polyline == null || polyline.Count < 3)
                return 0;

            Point2d cornerPoint = polyline[0].Vertex;
            Point2d topPoint = polyline[1].Vertex;
            Point2d trianglePoint = polyline[2].Vertex;

            // Exactly vertical and horizontal edges are returned directly as π/2 and 0.
            if (Util.FuzzyZero(trianglePoint.X - topPoint.X))
                return Math.PI / 2;

            if (Util.FuzzyZero(trianglePoint.Y - topPoint.Y))
                return 0;

            // The angle is measured from the X axis to the edge 1→2 around the given normal.
            if (!(trianglePoint - topPoint).IsZeroLength() && !normal.IsZeroLength())
            {
                Point3d pt1 = new Point3d(topPoint.X, topPoint.Y, 0);
                Point3d pt2 = new Point3d(trianglePoint.X, trianglePoint.Y, 0);
                Vector3d vPt = pt1.GetVectorTo(pt2);
                double dAngle = Vector3d.XAxis.GetAngleTo(vPt, normal);
                // The result is reduced in steps of π until it is no greater than π, because a
                // line pattern repeats every half turn. For example, 4.0 rad becomes about 0.858
                // rad.
                for (; dAngle > Math.PI; dAngle -= Math.PI) ;
                return dAngle;
            }
            return 0;

        }

        #endregion
    }
}
