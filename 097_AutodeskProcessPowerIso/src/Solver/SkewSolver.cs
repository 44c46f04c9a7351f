/*
 * Rebuilds skew markers in an iso model: ProcessIsoModel first removes every non-end-connection
 * Skew component along with the components related to it as OptionalStart. It then creates a new
 * Skew for each qualifying skewed branch, or one per three-port fitting when the skew config
 * excludes branches. Each new skew carries model points and configuration copies on its Model side
 * and representation points on its Representation side. CalcParams sets its axis lengths and its
 * outline vertices; the vertices are projected onto a plane normal to the configured view
 * direction. The vertex choices come from projected orientation and from counting how many other
 * branches a candidate triangle would cross.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Iso model filter that edits the model it is given in place; the SolveSkews pipeline and the
    /// geometry helpers below share no instance state apart from the inherited Controller and log.
    /// </summary>
    public class SkewSolver : Autodesk.ProcessPower.Iso.Core.IsoModelFilter
    {
        public SkewSolver(Controller controller)
            : base(controller)
        {
        }
        /// <summary>
        /// Returns the same IsoModel instance it received, after SolveSkews has changed it; the
        /// IsoTrace scope brackets the whole call.
        /// </summary>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            using (IsoTrace traceFuncName = new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
            {
                SolveSkews(isomodel);

                return isomodel;
            }
        }
        /// <summary>
        /// Runs in two phases: it strips old skews, then filters the merge-blocked branches and
        /// adds a skew for each branch whose direction is skewed.
        /// </summary>
        private void SolveSkews(IsoModel isomodel)
        {
            // The matches are copied into a list so that the removals below do not change the
            // sequence being iterated.
            List<IsoComponent> isoLines = new List<IsoComponent>(isomodel.Components.Where(c => !Util.IsEndConnection(c.Model) && c.Model is Skew));

            foreach (IsoComponent isoLine in isoLines)
            {
                // The OptionalStart components are gathered while isoLine is still in the model,
                // and isoLine is removed only after them.
                List<IsoComponent> optStarts = new List<IsoComponent>(isomodel.FindRelatedFrom(RelationType.OptionalStart, isoLine));

                foreach (IsoComponent optStart in optStarts)
                {
                    isomodel.Remove(optStart);
                }

                isomodel.Remove(isoLine);
            }

            // The branches handled here are exactly the components the model finds under the
            // DoNotCombineAndMergeWith relation.
            List<IsoComponent> isoBraches = new List<IsoComponent>(isomodel.Find(RelationType.DoNotCombineAndMergeWith));

            isoBraches = isoBraches.Where(c => !Util.IsReferenceDimensionBranch(c.Model)).ToList();

            // Skip the Branches whose components are all Existing, of zero length or Connectors.
            isoBraches = isoBraches.Where(c =>
            {
                // All() is true for an empty component list, so a branch with no components is
                // also dropped by this filter.
                Branch branch = c.Model as Branch;

                if(branch.Components.All(a => (a.Existing || Util.FuzzyZero(a.Length) || a is Connector)))
                {
                    return false;
                }

                return true;
            }).ToList();

            // Skip the Branches whose only component with a length is an Elbow.
            isoBraches = isoBraches.Where(c =>
            {
                Branch branch = c.Model as Branch;
                // Example: a branch of a zero-length pipe, an elbow with a length and a connector
                // leaves only the elbow here, so the branch is skipped.
                IEnumerable<PipeRunComponent> comps = branch.Components.Where(comp => !Util.FuzzyZero(comp.Length) && (!(comp is Connector)));

                if (comps.Count() == 1 && comps.FirstOrDefault() is Elbow)
                {
                    return false;
                }

                return true;
            }).ToList();

            foreach (IsoComponent isoBranch in isoBraches)
            {
                Branch branchMdl = isoBranch.Model as Branch;
                Branch branchRep = isoBranch.Representation as Branch;
                bool isSlope = false;
                // The out value named isSlope from IsSkewed is passed later as the b2d argument,
                // while Util.IsSlope(branchMdl) is what feeds the isSlope parameter.
                bool hasSkewOnOneDimention = Util.IsSkewed(branchMdl.XAxis, out isSlope);
                Vector3d xaxis = branchMdl.XAxis;
                bool hasSkewOnXYPlane = Util.HasSkewOnXYPlane(xaxis);

                // Sloped branches qualify only when skewed on the XY plane; other branches qualify
                // when IsSkewed reports a skew.
                if ((Util.IsSlope(branchMdl) && hasSkewOnXYPlane) || 
                    (!Util.IsSlope(branchMdl) && hasSkewOnOneDimention))
                {
                    // Model and representation components are paired by position below, so both
                    // filtered sequences must have the same count.
                    IEnumerable<PipeRunComponent> mdlLeverCmps = branchMdl.Components.Where(comp => !Util.IsEndConnection(comp));
                    IEnumerable<PipeRunComponent> repLeverCmps = branchRep.Components.Where(comp => !Util.IsEndConnection(comp));

                    // The non-zero check matters because GetBranchExactStartEndPoints calls
                    // First() and Last(), which throw on an empty sequence.
                    if (System.Linq.Enumerable.Count(mdlLeverCmps) == System.Linq.Enumerable.Count(repLeverCmps) && System.Linq.Enumerable.Count(mdlLeverCmps) != 0)
                    {
                        Point3d ptMdlStart = new Point3d();
                        Point3d ptMdlEnd = new Point3d();
                        Point3d ptRepStart = new Point3d();
                        Point3d ptRepEnd = new Point3d();

                        // GetBranchExactStartEndPoints returns true whenever it does not throw, so
                        // in practice this only guards the out values.
                        if (GetBranchExactStartEndPoints(branchMdl, mdlLeverCmps, out ptMdlStart, out ptMdlEnd) &&
                            GetBranchExactStartEndPoints(branchRep, repLeverCmps, out ptRepStart, out ptRepEnd))
                        {
                            bool containThreePortFitting = mdlLeverCmps.Any(comp => comp is ThreePortFitting);
                            // Split the skew at each ThreePort Fitting unless branches are included.
                            if (!isomodel.Controller.Config.Settings.Skew.IncludeBranches && containThreePortFitting)
                            {
                                // Each three-port fitting's center point closes one skew and opens
                                // the next. Example: [pipe, tee, pipe] gives one skew from the
                                // branch start to the tee center; [pipe, tee, pipe, tee] adds a
                                // second from tee to tee.
                                for (int i = 0; i < System.Linq.Enumerable.Count(mdlLeverCmps); i++)
                                {
                                    // The model and representation components at the same index
                                    // are taken as the same part, which relies on the equal counts
                                    // checked above.
                                    PipeRunComponent mdlCmp = mdlLeverCmps.ElementAt(i);
                                    PipeRunComponent repCmp = repLeverCmps.ElementAt(i);

                                    if (mdlCmp is ThreePortFitting)
                                    {
                                        ptMdlEnd = mdlCmp.CenterPoint;
                                        ptRepEnd = repCmp.CenterPoint;
                                        AddSkewToComponentGraph(isomodel, isomodel.Controller.Config.Settings.Skew, isSlope, branchRep, ptMdlStart, ptMdlEnd, ptRepStart, ptRepEnd, Util.IsSlope(branchMdl), isoBranch.Model.Height);

                                        // The next segment starts where this one ended, in both
                                        // model and representation coordinates.
                                        ptMdlStart = ptMdlEnd;
                                        ptRepStart = ptRepEnd;
                                    }
                                }
                            }
                            else
                            {                                
                                AddSkewToComponentGraph(isomodel, isomodel.Controller.Config.Settings.Skew, isSlope, branchRep, ptMdlStart, ptMdlEnd, ptRepStart, ptRepEnd, Util.IsSlope(branchMdl), isoBranch.Model.Height);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the branch's own start or end point when the filtered components reach the branch
        /// ends. Otherwise it uses the joint between the first or last kept component and its
        /// neighbour. Throws if components is empty.
        /// </summary>
        private bool GetBranchExactStartEndPoints(Branch branch, IEnumerable<PipeRunComponent> components, out Point3d ptStart, out Point3d ptEnd)
        {
            if (branch == null)
                throw new ArgumentNullException();

            if (components.First() == branch.Components.First())
            {
                ptStart = branch.Start.Point;
            }
            else
            {
                ptStart = GetEndPoint(branch, components.First(), true);
            }

            if (components.Last() == branch.Components.Last())
            {
                ptEnd = branch.End.Point;
            }
            else
            {
                ptEnd = GetEndPoint(branch, components.Last(), false);
            }

            return true;
        }
        /// <summary>
        /// Returns the connection point that comp shares with its neighbour, the previous one when
        /// start is true and the next one otherwise. The branch endpoint is returned when no
        /// neighbour exists. If comp is not in the list, FindIndex gives -1: for start that becomes
        /// -2 and returns the branch start, while for end it becomes 0 and compares with the first
        /// component.
        /// </summary>
        private Point3d GetEndPoint(Branch branch, PipeRunComponent comp, bool start)
        {
            if (branch == null || comp == null)
                throw new ArgumentNullException();

            int index = branch.Components.FindIndex(c => c == comp);
            int anotherIndex = start ? index - 1 : index + 1;

            if (anotherIndex < 0 || anotherIndex >= branch.Components.Count)
            {
                return start ? branch.Start.Point : branch.End.Point;
            }

            PipeRunComponent anotherComp = branch.Components[anotherIndex];

            // Points are matched with Point3dComparer.Default; if no connection point is shared,
            // FirstOrDefault yields a default Point3d.
            return comp.GetConnectionPoints().Intersect(anotherComp.GetConnectionPoints(), Point3dComparer.Default).FirstOrDefault();
        }
        /// <summary>
        /// A zero-length representation span is only logged. Otherwise the skew is built and its
        /// parameters calculated before the touching representation components are looked up, so
        /// the vertices already exist when the relations are made.
        /// </summary>
        private void AddSkewToComponentGraph(IsoModel isomodel, IsoSkewConfig skewConfig, bool b2d, Branch branchRep, Point3d mdlStartPt, Point3d mdlEndPt, Point3d repStartPt, Point3d repEndPt, bool isSlope, double height)
        {
            if (repStartPt.IsEqualTo(repEndPt))
            {
                _log.Message(LogLevel.WARNING, "Skew is too small to create");
                return;
            }
            IsoComponent isoSkew = CreateIsoSkew(skewConfig, mdlStartPt, mdlEndPt, repStartPt, repEndPt, b2d, isSlope, height);
            CalcParams(isomodel, isoSkew, Controller.Config.Settings.View);

            // The lookups use representation points against branchRep, so they must be
            // representation coordinates, not model ones.
            IsoComponent startSkew = Util.GetIsoComponent(isomodel, branchRep.GetComponentAtPoint(repStartPt), ModelType.Representation);
            IsoComponent endSkew = Util.GetIsoComponent(isomodel, branchRep.GetComponentAtPoint(repEndPt), ModelType.Representation);

            // If either end has no component, no Relate call is made for this skew.
            if(startSkew == null || endSkew == null)
            {
                return;
            }
            // Relate IsoSkew to Component that touches its start point with the specified RelationType
            isomodel.Relate(RelationType.IsSubtendedBy, isoSkew, startSkew);

            // Relate IsoSkew to Component that touches its end point with the specified RelationType
            isomodel.Relate(RelationType.IsParallelTo, isoSkew, endSkew);
        }
        /// <summary>
        /// Builds the Model-side Skew from model points and skew config, then sets only the start
        /// and end points on the representation created by the IsoComponent constructor. When
        /// isSlope is true, Is2d depends on whether the config Slope is None; otherwise b2d decides
        /// it.
        /// </summary>
        private IsoComponent CreateIsoSkew(IsoSkewConfig skewConfig, Point3d mdlStartPt, Point3d mdlEndPt, Point3d repStartPt, Point3d repEndPt, bool b2d, bool isSlope, double height)
        {
            Skew skewMdl = new Skew();
            skewMdl.Is2d = isSlope ? skewConfig.Slope == Slope.None : b2d;
            skewMdl.Fall = isSlope;
            skewMdl.Start.Point = mdlStartPt;
            skewMdl.End.Point = mdlEndPt;
            skewMdl.Skew2d = skewConfig.Skew2D;
            skewMdl.Skew3d = skewConfig.Skew3D;
            skewMdl.Slope = skewConfig.Slope;
            skewMdl.MaxSlopeAngle = skewConfig.MaxSlopeAngle;
            skewMdl.NonSkewAngleTolerance = skewConfig.NonSkewAngleTolerance;
            skewMdl.HatchColorIndex = skewConfig.HatchColorIndex;
            skewMdl.HatchBoundaryFillAmount = skewConfig.HatchBoundaryFillAmount;
            skewMdl.HatchPatternName = skewConfig.HatchPatternName;
            skewMdl.HatchPatternScale = skewConfig.HatchPatternScale;
            skewMdl.SkewDimAngularStyle = skewConfig.SkewDimAngularStyle;
            skewMdl.DimAngularTextOffset = skewConfig.DimAngularTextOffset;
            skewMdl.StackingRatio = skewConfig.StackingRatio;
            skewMdl.HAngleSuffix = skewConfig.HAngleSuffix;
            skewMdl.VAngleSuffix = skewConfig.VAngleSuffix;
            // GeoDirection spans the model points, not the representation points, so it keeps the
            // true 3D direction.
            skewMdl.GeoDirection = mdlStartPt.GetVectorTo(mdlEndPt);
            skewMdl.RightAngleColorIndex = skewConfig.RightAngleColorIndex;
            skewMdl.RightAngleSize = skewConfig.RightAngleSize;
            skewMdl.EccHeight = height;

            IsoComponent isoSkew = new IsoComponent(skewMdl);

            Skew skewRep = isoSkew.Representation as Skew;
            skewRep.Start.Point = repStartPt;
            skewRep.End.Point = repEndPt;

            return isoSkew;
        }
        /// <summary>
        /// Dimensions are taken from the Model skew and vertices from the Representation skew, so
        /// the two calls work on different objects.
        /// </summary>
        private void CalcParams(IsoModel isomodel, IsoComponent isoskew, IsoViewConfig viewConfig)
        {
            // calculate skew attributes: xlength, ylength, zlength
            CalcSkewDimensions(isoskew.Model as Skew);

            // calculate skew vertices
            CalcSkewVertices(isomodel, isoskew, viewConfig);
        }
        /// <summary>
        /// Example: start (0,0,0) and end (3,-4,2) give XLength 3, YLength 4 and ZLength 2, as
        /// absolute per-axis spans. A Model that is not a Skew throws here.
        /// </summary>
        private void CalcSkewDimensions(Skew skew)
        {
            if (skew == null)
                throw new InvalidOperationException("Skew");

            skew.XLength = System.Math.Abs(skew.End.Point.X - skew.Start.Point.X);
            skew.YLength = System.Math.Abs(skew.End.Point.Y - skew.Start.Point.Y);
            skew.ZLength = System.Math.Abs(skew.End.Point.Z - skew.Start.Point.Z);
        }
        /// <summary>
        /// Fills the representation skew's vertex list from scratch. The 2D path gives a rectangle,
        /// or a triangle with an optional fourth point. The axonometric path gives an eight-point
        /// box, a six-point pair of triangles, or both when the two conditions overlap.
        /// </summary>
        private void CalcSkewVertices(IsoModel isomodel, IsoComponent isoskew, IsoViewConfig viewConfig)
        {
            Skew skew = isoskew[ModelType.Representation] as Skew;
            Point3d startPt = skew.Start;
            Point3d endPt = skew.End;

            skew.Vertices.Clear();

            // plan and isometric view
            if (skew.Is2d)
            {
                Point3d ptAnother1;
                Point3d ptAnother2;
                bool isConcurrency2d = false;
                bool isConcurrency2dPlan = false;

                // When all three coordinates differ, the axis with the smallest span is treated as
                // flat. Example: start (0,0,0) and end (1,5,3) give diffx=1 as the minimum, so
                // isConcurrency2d is set. On a tie, X is tested before Y.
                if (!Util.FuzzyEqual(startPt.X, endPt.X) && !Util.FuzzyEqual(startPt.Y, endPt.Y) && !Util.FuzzyEqual(startPt.Z, endPt.Z))
                {
                    double diffx = Math.Abs(startPt.X - endPt.X);
                    double diffy = Math.Abs(startPt.Y - endPt.Y);
                    double diffz = Math.Abs(startPt.Z - endPt.Z);
                    double min = Math.Min(diffx, Math.Min(diffy, diffz));

                    if (diffx == min)
                    {
                        isConcurrency2d = true;
                    }
                    else if (diffy == min)
                    {
                        isConcurrency2dPlan = true;
                    }
                }

                // The single | evaluates both operands but gives the same result as ||. The X-flat
                // and Y-flat cases both build the corners by exchanging Z. Example: (0,0,0) to
                // (0,4,3) gives (0,0,3) and (0,4,0).
                if (Util.FuzzyEqual(startPt.X, endPt.X) | isConcurrency2d)
                {
                    ptAnother1 = new Point3d(startPt.X, startPt.Y, endPt.Z);
                    ptAnother2 = new Point3d(endPt.X, endPt.Y, startPt.Z);
                }
                else if (Util.FuzzyEqual(startPt.Y, endPt.Y) | isConcurrency2dPlan)
                {
                    ptAnother1 = new Point3d(startPt.X, startPt.Y, endPt.Z);
                    ptAnother2 = new Point3d(endPt.X, endPt.Y, startPt.Z);
                }
                else
                {
                    // In the remaining case the corners are built by exchanging Y between start
                    // and end.
                    ptAnother1 = new Point3d(startPt.X, endPt.Y, startPt.Z);
                    ptAnother2 = new Point3d(endPt.X, startPt.Y, endPt.Z);
                }

                // Without a 2D skew style and without fall, the four points go around the
                // rectangle in perimeter order: start, corner, end, corner.
                if (skew.Skew2d == Skew2D.None && !skew.Fall)
                {
                    skew.Vertices.Add(new IsoPoint3d(startPt));
                    skew.Vertices.Add(new IsoPoint3d(ptAnother1));
                    skew.Vertices.Add(new IsoPoint3d(endPt));
                    skew.Vertices.Add(new IsoPoint3d(ptAnother2));
                }
                else
                {
                    // Get the view plane whose normal is the view direction
                    Vector3d normal = viewConfig.Direction;
                    // The plane passes through startPt and is disposed once the triangle has been
                    // ordered.
                    Plane viewPlane = new Plane(startPt, normal);

                    // For Skew 2D, we add a triangle
                    Point3d pt3DCan1;
                    Point3d pt3DCan2;
                    // The start point wins when it projects higher in the view; the resulting
                    // candidate order decides which end becomes the first triangle vertex.
                    Point3d startSkewPt = ChooseStartPointOnViewPlane(viewPlane, startPt, endPt);

                    if (startSkewPt.IsEqualTo(startPt))
                    {
                        pt3DCan1 = startPt;
                        pt3DCan2 = endPt;
                    }
                    else
                    {
                        pt3DCan1 = endPt;
                        pt3DCan2 = startPt;
                    }

                    // step 0: determin start vertex projecting on viewPlane
                    startSkewPt = Choose2DTriangleVertexOnViewPlane(isomodel, viewPlane, ptAnother1, ptAnother2, pt3DCan1, pt3DCan2);

                    Point3d vertex;

                    if (startSkewPt.IsEqualTo(ptAnother1))
                    {
                        vertex = ptAnother1;
                    }
                    else
                    {
                        vertex = ptAnother2;
                    }

                    skew.Vertices.Add(new IsoPoint3d(pt3DCan1));
                    skew.Vertices.Add(new IsoPoint3d(vertex));
                    skew.Vertices.Add(new IsoPoint3d(pt3DCan2));

                    // Ordering happens before the optional fourth point is added, while the list
                    // still holds exactly three points, which is the only case
                    // SwapTriangleVertices acts on.
                    SwapTriangleVertices(viewPlane, skew.Vertices);
                    viewPlane.Dispose();

                    if (skew.Skew2d == Skew2D.Skew && !skew.Fall)
                    {
                        // The fourth point is vertex 0 moved by the vector from vertex 1 to vertex
                        // 2, which completes a parallelogram. Example: (0,0,0), (0,0,3), (0,4,3)
                        // give (0,4,0).
                        Vector3d xLengthVector = skew.Vertices[1].Point.GetVectorTo(skew.Vertices[2]);
                        Point3d extPoint = skew.Vertices[0].Point.Add(xLengthVector);

                        skew.Vertices.Add(new IsoPoint3d(extPoint));
                    }
                }
            }
            // axonometric
            else
            {
                // Adds the eight box corners: four at start Z, then four at end Z, each group in
                // the order start-corner, Y moved, both moved, X moved. Skew3D.Y also meets the
                // next condition, so that style gets these eight points and then six more.
                if ((!skew.Fall && (skew.Skew3d == Skew3D.None || skew.Skew3d == Skew3D.Y)) ||
                    (skew.Fall && skew.Slope == Slope.Horizontal))
                {
                    skew.Vertices.Add(new IsoPoint3d(startPt));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(startPt.X, endPt.Y, startPt.Z)));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(endPt.X, endPt.Y, startPt.Z)));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(endPt.X, startPt.Y, startPt.Z)));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(startPt.X, startPt.Y, endPt.Z)));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(startPt.X, endPt.Y, endPt.Z)));
                    skew.Vertices.Add(new IsoPoint3d(endPt));
                    skew.Vertices.Add(new IsoPoint3d(new Point3d(endPt.X, startPt.Y, endPt.Z)));
                }

                if ((!skew.Fall && (skew.Skew3d == Skew3D.X || skew.Skew3d == Skew3D.Y)) ||
                    (skew.Fall && skew.Slope == Slope.Vertical))
                {
                    // Get the view plane whose normal is the view direction
                    Vector3d normal = viewConfig.Direction;
                    // The plane passes through startPt with the configured view direction as its
                    // normal, and is disposed at the end of this block.
                    Plane viewPlane = new Plane(startPt, normal);

                    // fill proper vertices --> define pt3DCan1 pt3DCan2 pt3DStart pt3DEnd
                    Point3d startSkewPt = ChooseStartPointOnViewPlane(viewPlane, startPt, endPt);
                    Point3d pt3DCan1;
                    Point3d pt3DCan2;
                    Point3d pt3DStart;
                    Point3d pt3DEnd;

                    if (startSkewPt.IsEqualTo(startPt))
                    {
                        pt3DCan1 = startPt;
                        pt3DCan2 = endPt;
                    }
                    else
                    {
                        pt3DCan1 = endPt;
                        pt3DCan2 = startPt;
                    }

                    // Each of these points keeps one candidate's X and Y and takes the other
                    // candidate's Z, which makes them the vertical corners of the skew box.
                    Point3d pt3DSkewCan1 = new Point3d(pt3DCan1.X, pt3DCan1.Y, pt3DCan2.Z);
                    Point3d pt3DSkewCan2 = new Point3d(pt3DCan2.X, pt3DCan2.Y, pt3DCan1.Z);

                    // step 0: validate triangle made by pt3DCan1 pt3DSkewCan1 pt3DSkewCan2
                    startSkewPt = Choose2DTriangleVertexOnViewPlane(isomodel, viewPlane, pt3DSkewCan1, pt3DSkewCan2, pt3DCan1, pt3DCan2);

                    // When the second vertical corner is chosen, the candidates are swapped so
                    // that pt3DCan1 is always the end that shares X and Y with pt3DStart.
                    if (startSkewPt.IsEqualTo(pt3DSkewCan1))
                    {
                        pt3DStart = pt3DSkewCan1;
                    }
                    else
                    {
                        pt3DStart = pt3DSkewCan2;
                        Point3d tmpPt = pt3DCan1;
                        pt3DCan1 = pt3DCan2;
                        pt3DCan2 = tmpPt;
                    }

                    // determin pt3DEnd
                    Point3d ptAnother1 = new Point3d(pt3DCan1.X, pt3DCan2.Y, pt3DCan2.Z);
                    Point3d ptAnother2 = new Point3d(pt3DCan2.X, pt3DCan1.Y, pt3DCan2.Z);

                    // step 1:
                    startSkewPt = Choose3DTriangleVertexOnViewPlane(viewPlane, ptAnother1, ptAnother2, pt3DCan1, pt3DCan2, pt3DStart, skew.Fall && skew.Slope == Slope.None);
                    if (startSkewPt.IsEqualTo(ptAnother1))
                    {
                        pt3DEnd = ptAnother1;
                    }
                    else
                    {
                        pt3DEnd = ptAnother2;
                    }

                    // Only the second triangle (pt3DCan2, pt3DEnd, pt3DStart) is reordered for the
                    // view. The vertical triangle pt3DCan1, pt3DStart, pt3DCan2 is then put in
                    // front, giving six vertices.
                    Collection<IsoPoint3d> vertices = new Collection<IsoPoint3d>();
                    vertices.Add(new IsoPoint3d(pt3DCan2));
                    vertices.Add(new IsoPoint3d(pt3DEnd));
                    vertices.Add(new IsoPoint3d(pt3DStart));

                    // step 2:
                    SwapTriangleVertices(viewPlane, vertices);

                    vertices.Insert(0, new IsoPoint3d(pt3DCan1));
                    vertices.Insert(1, new IsoPoint3d(pt3DStart));
                    vertices.Insert(2, new IsoPoint3d(pt3DCan2));

                    foreach (IsoPoint3d vertex in vertices)
                    {
                        skew.Vertices.Add(vertex);
                    }

                    viewPlane.Dispose();
                }
            }
        }
        /// <summary>
        /// Drops the point perpendicularly onto the plane, then expresses it in the plane's own 2D
        /// coordinates, so X and Y here are in-view directions.
        /// </summary>
        private Point2d Convert2dOnViewPlane(Plane viewPlane, Point3d point3d)
        {
            Point3d orthpoint = point3d.OrthoProject(viewPlane);
            return orthpoint.Convert2d(viewPlane);
        }
        /// <summary>
        /// The point projecting higher in the view wins; on equal Y the one further right wins.
        /// Exactly equal projections return point2. The comparisons are exact, not fuzzy.
        /// </summary>
        private Point3d ChooseStartPointOnViewPlane(Plane viewPlane, Point3d point1, Point3d point2)
        {
            Point2d pt1 = Convert2dOnViewPlane(viewPlane, point1);
            Point2d pt2 = Convert2dOnViewPlane(viewPlane, point2);

            if (pt1.Y != pt2.Y)
            {
                return pt1.Y > pt2.Y ? point1 : point2;
            }

            return pt1.X > pt2.X ? point1 : point2;
        }
        /// <summary>
        /// Counts the merge-blocked branches that conflict with the two legs ptStart–pt and
        /// pt–ptEnd in the view. A branch counts once when one of its crossings falls away from
        /// both end points. A branch that does not cross counts when one of its endpoints lies
        /// strictly inside the triangle. Point tests use the SkewToleranceEqualPoint tolerance.
        /// </summary>
        private int Validate2DSkewTriangleVertex(IsoModel isomodel, Plane viewPlane, Point3d ptStart, Point3d pt, Point3d ptEnd)
        {
            if (isomodel == null || viewPlane == null)
                throw new ArgumentNullException();

            Point2d ptStart2D = Convert2dOnViewPlane(viewPlane, ptStart);
            Point2d pt2D = Convert2dOnViewPlane(viewPlane, pt);
            Point2d ptEnd2D = Convert2dOnViewPlane(viewPlane, ptEnd);

            List<LineSegment2d> pielinecobe = new List<LineSegment2d>();
            pielinecobe.Add(new LineSegment2d(ptStart2D, pt2D));
            pielinecobe.Add(new LineSegment2d(pt2D, ptEnd2D));

            int cnt = 0;
            bool isOneSegmentIntersected = false;
            List<IsoComponent> branches = new List<IsoComponent>(isomodel.Find(RelationType.DoNotCombineAndMergeWith));
            Point2d[] point2ds = null;

            Tolerance tolor = new Tolerance(Tolerance.Global.EqualVector, isomodel.Controller.Config.Settings.Skew.SkewToleranceEqualPoint);

            foreach (IsoComponent branch in branches)
            {
                isOneSegmentIntersected = false;
                Branch branchRep = branch.Representation as Branch;
                Point2d state2D = Convert2dOnViewPlane(viewPlane, branchRep.Start);
                Point2d end2D = Convert2dOnViewPlane(viewPlane, branchRep.End);

                using (LineSegment2d linecobe = new LineSegment2d(state2D, end2D))
                {
                    // Skip the branch that contains both end points
                    if (linecobe.IsOn(ptStart2D, tolor) && linecobe.IsOn(ptEnd2D, tolor))
                    {
                        // A branch whose projected line holds both triangle end points is the one
                        // the skew belongs to, so it is not counted against itself.
                        continue;
                    }

                    for (int i = 0; i < pielinecobe.Count; i++)
                    {
                        point2ds = linecobe.IntersectWith(pielinecobe[i], tolor);

                        // Only the first intersection point is checked; a crossing at either
                        // triangle end point is where the legs meet the pipe and is not a
                        // conflict.
                        if (point2ds != null && point2ds.Count() != 0 && !ptStart2D.IsEqualTo(point2ds.First(), tolor) && !ptEnd2D.IsEqualTo(point2ds.First(), tolor))
                        {
                            isOneSegmentIntersected = true;
                            cnt++;
                            break;
                        }
                    }

                    // isOneSegmentIntersected is reset for each branch. A branch that crosses a
                    // leg skips the inside-triangle test, so it counts only once.
                    if (!isOneSegmentIntersected)
                    {
                        if (IsPointInsideTriangle(state2D, ptStart2D, pt2D, ptEnd2D) || IsPointInsideTriangle(end2D, ptStart2D, pt2D, ptEnd2D))
                        {
                            cnt++;
                        }
                    }
                }
            }

            for (int i = 0; i < pielinecobe.Count; i++)
            {
                pielinecobe[i].Dispose();
            }

            return cnt;
        }
        /// <summary>
        /// Takes the geometric choice first and keeps it when no branch conflicts. Otherwise it
        /// counts conflicts for the other candidate and switches only on a strictly smaller count.
        /// Example: 2 conflicts for the first and 1 for the other picks the other; a tie keeps the
        /// first.
        /// </summary>
        private Point3d Choose2DTriangleVertexOnViewPlane(IsoModel isomodel, Plane viewPlane, Point3d pt3DCan1, Point3d pt3DCan2, Point3d pt3DStart, Point3d pt3DEnd)
        {
            Point3d ptCanuseMdl = Choose2DTriangleVertexOnViewPlane(viewPlane, pt3DCan1, pt3DCan2, pt3DStart, pt3DEnd);
            int nCntCanUse = Validate2DSkewTriangleVertex(isomodel, viewPlane, pt3DStart, ptCanuseMdl, pt3DEnd);
            if (nCntCanUse == 0)
                return ptCanuseMdl;

            // ptCanuseMdl is always one of the two inputs, so comparing it with pt3DCan1
            // identifies which candidate remains.
            Point3d ptCantry = object.Equals(ptCanuseMdl, pt3DCan1) ? pt3DCan2 : pt3DCan1;

            int nCntCanTry = Validate2DSkewTriangleVertex(isomodel, viewPlane, pt3DStart, ptCantry, pt3DEnd);
            return (nCntCanTry < nCntCanUse) ? ptCantry : ptCanuseMdl;
        }
        /// <summary>
        /// Chooses the candidate corner that projects on the lower side of the slanted line between
        /// the two end points. A vertical line, or degenerate vectors, fall back to the larger X
        /// and then the smaller Y. Only the candidates' 2D projections matter; the 3D point is
        /// returned.
        /// </summary>
        private Point3d Choose2DTriangleVertexOnViewPlane(Plane viewPlane, Point3d pt3DCan1, Point3d pt3DCan2, Point3d pt3DStart, Point3d pt3DEnd)
        {
            // step 0: get 2d points
            Point2d pt2DCan1 = Convert2dOnViewPlane(viewPlane, pt3DCan1);
            Point2d pt2DCan2 = Convert2dOnViewPlane(viewPlane, pt3DCan2);
            Point2d pt2DStart = Convert2dOnViewPlane(viewPlane, pt3DStart);
            Point2d pt2DEnd = Convert2dOnViewPlane(viewPlane, pt3DEnd);

            // Make pt2DStart the upper point
            if (pt2DStart.Y < pt2DEnd.Y)
            {
                Point2d pt2DTemp = pt2DStart;
                pt2DStart = pt2DEnd;
                pt2DEnd = pt2DTemp;
            }

            Point3d pt3DStart0 = new Point3d(pt2DStart.X, pt2DStart.Y, 0.0);
            Point3d pt3DEnd0 = new Point3d(pt2DEnd.X, pt2DEnd.Y, 0.0);
            Point3d pt3DCan10 = new Point3d(pt2DCan1.X, pt2DCan1.Y, 0.0);
            Point3d pt3DCan20 = new Point3d(pt2DCan2.X, pt2DCan2.Y, 0.0);

            // step 1: check
            Vector3d vecDCS0 = Vector3d.ZAxis;
            // With all points at Z=0, the Z sign of (candidate − end) × (start − end) tells which
            // side of the end-to-start line the candidate is on.
            Vector3d vecDSE0 = pt3DStart0 - pt3DEnd0;
            Vector3d vecD10 = pt3DCan10 - pt3DEnd0;
            Vector3d vecD20 = pt3DCan20 - pt3DEnd0;

            if (pt2DStart.X > pt2DEnd.X)
            {
                // Example with start up-right of end, vecDSE0 (1,1) and vecD10 (1,0): the cross
                // product Z is 1·1−0·1 = 1, which is along +Z, so Can1 lies below the line and is
                // chosen.
                if (!(vecDSE0.IsZeroLength()) && !(vecD10.IsZeroLength()) && IsCodirectionalTo(vecD10.CrossProduct(vecDSE0), vecDCS0))
                {
                    return pt3DCan1;
                }
                else if (!(vecDSE0.IsZeroLength()) && !(vecD20.IsZeroLength()) && IsCodirectionalTo(vecD20.CrossProduct(vecDSE0), vecDCS0))
                {
                    return pt3DCan2;
                }
                else if (pt2DCan1.X > pt2DCan2.X)
                {
                    return pt3DCan1;
                }
                else if (pt2DCan1.X < pt2DCan2.X)
                {
                    return pt3DCan2;
                }
                else
                {
                    return pt2DCan1.Y < pt2DCan2.Y ? pt3DCan1 : pt3DCan2;
                }
            }
            else if (pt2DStart.X < pt2DEnd.X)
            {
                // With start up-left of end, the test is inverted. Example: vecDSE0 (−1,1) and
                // vecD10 (−1,0) give Z = −1, which is not along +Z, so Can1, lying below, is
                // chosen. A collinear candidate also passes this test.
                if (!(vecDSE0.IsZeroLength()) && !(vecD10.IsZeroLength()) && !IsCodirectionalTo(vecD10.CrossProduct(vecDSE0), vecDCS0))
                {
                    return pt3DCan1;
                }
                else if (!(vecDSE0.IsZeroLength()) && !(vecD20.IsZeroLength()) && !IsCodirectionalTo(vecD20.CrossProduct(vecDSE0), vecDCS0))
                {
                    return pt3DCan2;
                }
                else if (pt2DCan1.X < pt2DCan2.X)
                {
                    return pt3DCan1;
                }
                else if (pt2DCan1.X > pt2DCan2.X)
                {
                    return pt3DCan2;
                }
                else
                {
                    return pt2DCan1.Y < pt2DCan2.Y ? pt3DCan1 : pt3DCan2;
                }
            }
            else
            {
                // Start and end share the same projected X, so the side test is skipped and X,
                // then Y, decide.
                if (pt2DCan1.X > pt2DCan2.X)
                {
                    return pt3DCan1;
                }
                else if (pt2DCan1.X < pt2DCan2.X)
                {
                    return pt3DCan2;
                }
                else
                {
                    return pt2DCan1.Y < pt2DCan2.Y ? pt3DCan1 : pt3DCan2;
                }
            }
        }
        /// <summary>
        /// The point is inside when the cross products of the vectors to each corner, taken in
        /// turn, all point the same way. A point on a corner or an edge gives a zero vector, and
        /// IsCodirectionalTo rejects zero vectors, so boundary points count as outside.
        /// </summary>
        private bool IsPointInsideTriangle(Point2d pt, Point2d pt1, Point2d pt2, Point2d pt3)
        {
            Point3d pt0 = new Point3d(pt.X, pt.Y, 0);
            Point3d pt01 = new Point3d(pt1.X, pt1.Y, 0);
            Point3d pt02 = new Point3d(pt2.X, pt2.Y, 0);
            Point3d pt03 = new Point3d(pt3.X, pt3.Y, 0);
            Vector3d v1 = pt01 - pt0;
            Vector3d v2 = pt02 - pt0;
            Vector3d v3 = pt03 - pt0;

            if (v1.IsZeroLength() || v2.IsZeroLength() || v3.IsZeroLength())
            {
                return false;
            }

            Vector3d v4 = v1.CrossProduct(v2);
            Vector3d v5 = v2.CrossProduct(v3);
            Vector3d v6 = v3.CrossProduct(v1);

            return IsCodirectionalTo(v4, v5) && IsCodirectionalTo(v5, v6);
        }
        /// <summary>
        /// Zero-length vectors never count as codirectional, which keeps degenerate cross products
        /// from passing orientation tests.
        /// </summary>
        public static bool IsCodirectionalTo(Vector3d vec1, Vector3d vec2)
        {
            if (vec1.IsZeroLength() || vec2.IsZeroLength())
                return false;
            return Util.IsApproxCodirectionalTo(vec1, vec2);
        }
        /// <summary>
        /// Accepts a candidate only if the segments from end to it and from pt3DBelowStart to it
        /// cross neither start–pt3DBelowStart nor start–end in the view, and it lies outside that
        /// triangle. Can1 is tried first, then Can2; if both fail, the plain 2D side rule decides.
        /// IntersectWith returns null when segments do not meet.
        /// </summary>
        private Point3d Choose3DTriangleVertexOnViewPlane(Plane viewPlane, Point3d pt3DCan1, Point3d pt3DCan2, Point3d pt3DStart, Point3d pt3DEnd, Point3d pt3DBelowStart, bool showFallIndicator)
        {
            if (showFallIndicator)
            {
                return Choose2DTriangleVertexOnViewPlane(viewPlane, pt3DCan1, pt3DCan2, pt3DStart, pt3DEnd);
            }

            Point2d pt2DCan1 = Convert2dOnViewPlane(viewPlane, pt3DCan1);
            Point2d pt2DCan2 = Convert2dOnViewPlane(viewPlane, pt3DCan2);
            Point2d pt2DStart = Convert2dOnViewPlane(viewPlane, pt3DStart);
            Point2d pt2DEnd = Convert2dOnViewPlane(viewPlane, pt3DEnd);
            Point2d pt2DBelowStart = Convert2dOnViewPlane(viewPlane, pt3DBelowStart);

            LineSegment2d StartToEndLine = new LineSegment2d(pt2DStart, pt2DEnd);
            LineSegment2d StartToBelowStartLine = new LineSegment2d(pt2DStart, pt2DBelowStart);
            LineSegment2d EndToCAN1Line = new LineSegment2d(pt2DEnd, pt2DCan1);
            LineSegment2d BelowStartToCAN1Line = new LineSegment2d(pt2DBelowStart, pt2DCan1);
            Point2d[] point2ds = null;

            point2ds = StartToBelowStartLine.IntersectWith(EndToCAN1Line);

            if (point2ds == null)
            {
                point2ds = StartToEndLine.IntersectWith(BelowStartToCAN1Line);

                if (point2ds == null)
                {
                    if (!IsPointInsideTriangle(pt2DCan1, pt2DStart, pt2DEnd, pt2DBelowStart))
                    {
                        StartToEndLine.Dispose();
                        StartToBelowStartLine.Dispose();
                        EndToCAN1Line.Dispose();
                        BelowStartToCAN1Line.Dispose();
                        return pt3DCan1;
                    }
                }
            }

            EndToCAN1Line.Dispose();
            // The segment objects are reused for Can2 despite their CAN1 names; the old ones are
            // disposed before being replaced.
            EndToCAN1Line = new LineSegment2d(pt2DEnd, pt2DCan2);
            point2ds = StartToBelowStartLine.IntersectWith(EndToCAN1Line);

            if (point2ds == null)
            {
                BelowStartToCAN1Line.Dispose();
                BelowStartToCAN1Line = new LineSegment2d(pt2DBelowStart, pt2DCan2);
                point2ds = StartToEndLine.IntersectWith(BelowStartToCAN1Line);

                if (point2ds == null)
                {
                    if (!IsPointInsideTriangle(pt2DCan2, pt2DStart, pt2DEnd, pt2DBelowStart))
                    {
                        StartToEndLine.Dispose();
                        StartToBelowStartLine.Dispose();
                        EndToCAN1Line.Dispose();
                        BelowStartToCAN1Line.Dispose();
                        return pt3DCan2;
                    }
                }
            }

            StartToEndLine.Dispose();
            StartToBelowStartLine.Dispose();
            EndToCAN1Line.Dispose();
            BelowStartToCAN1Line.Dispose();

            return Choose2DTriangleVertexOnViewPlane(viewPlane, pt3DCan1, pt3DCan2, pt3DStart, pt3DEnd);
        }
        /// <summary>
        /// Acts only on exactly three vertices and reverses their order when the projected angle at
        /// vertex 0 is smaller than at vertex 2. On equal angles it reverses when vertex 0 is
        /// higher, or level and further right. Example: angles of 30°, 90° and 60° at vertices 0, 1
        /// and 2 lead to a reversal, so the 60° corner comes first.
        /// </summary>
        private void SwapTriangleVertices(Plane viewPlane, Collection<IsoPoint3d> vertices)
        {
            if (vertices == null || vertices.Count != 3)
                return;

            // 0 --- a
            IsoPoint3d point1 = vertices[0];
            // 1 --- b
            IsoPoint3d point2 = vertices[1];
            // 2 -- c
            IsoPoint3d point3 = vertices[2];

            Point2d pt2D0 = Convert2dOnViewPlane(viewPlane, point1);
            Point2d pt2D1 = Convert2dOnViewPlane(viewPlane, point2);
            Point2d pt2D2 = Convert2dOnViewPlane(viewPlane, point3);

            //
            //    0       2
            //     \     /
            //      \   /
            //        1
            //
            double dbAngle0 = Math.Abs((pt2D2 - pt2D0).GetAngleTo(pt2D1 - pt2D0));
            // The angle at the middle vertex is computed but only the angles at vertices 0 and 2
            // decide the order.
            double dbAngle1 = Math.Abs((pt2D0 - pt2D1).GetAngleTo((pt2D2 - pt2D1)));
            double dbAngle2 = Math.Abs((pt2D1 - pt2D2).GetAngleTo((pt2D0 - pt2D2)));

            if ((Util.FuzzyEqual(dbAngle0, dbAngle2) && ((!Util.FuzzyEqual(pt2D0.Y, pt2D2.Y) && pt2D0.Y > pt2D2.Y) || (Util.FuzzyEqual(pt2D0.Y, pt2D2.Y) && pt2D0.X > pt2D2.X))) ||
                dbAngle0 < dbAngle2)
            {
                vertices.Clear();
                vertices.Add(point3);
                vertices.Add(point2);
                vertices.Add(point1);
            }
        }
    }
}
