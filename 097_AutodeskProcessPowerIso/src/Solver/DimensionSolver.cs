/*
 * Chooses a ribbon plane, the plane in which dimension lines are stacked, for each branch and each
 * skew of an iso model, picking among candidate Y axes by how few intersections each candidate
 * plane has with the model's other branches and skews. ProcessIsoModel reads the dimension config,
 * rebuilds the static RibbonPlane.offsets list, fills the Branches and Skews fields and then calls
 * GenerateDimensionPlanes. Branches are handled as chains linked by IsConnectedTo: SetRibbon walks
 * a chain forward and either pairs neighbouring branches through SetConnectedRibbons or gives a
 * branch its own plane through SetDefaultRibbon. Skews are split into segments whose planes are
 * chosen pairwise first and then one segment at a time. Every Set* method reads the Branches and
 * Skews fields, so these must be filled before any of them runs, and DistanceScales, when set,
 * scales the offset of matching branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnPIsoFrustum;
using Autodesk.ProcessPower.Iso.Generator;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Represents the filter for solving the RibbonPlanes for the branches for DiemsnionLine 
    /// </summary>
    public class DimensionSolver : IsoModelFilter
    {
        /// <summary>
        /// Total width of the ribbon that holds all the dimensions.
        /// </summary>
        private Double RibbonWidth { get; set; }

        /// <summary>
        /// Lists all the branches represented in the model.
        /// </summary>
        private IList<IsoComponent> Branches { get; set; }

        /// <summary>
        /// Lists all the skews represented in the model.
        /// </summary>
        private IEnumerable<IsoComponent> Skews { get; set; }

        /// <summary>
        /// DimensionLine Scales
        /// </summary>
        public ScaleBranchItem[] DistanceScales;

        /// <summary>
        /// Initializes a new instance of the ProcessPower.Iso.Solver.DimensionSolver class.
        /// </summary>
        /// <param name="controller">The IsoController object that acts as controller.</param>
        public DimensionSolver(Controller controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Calculate RibbonWidth for specific branch
        /// </summary>
        /// <param name="branch">target branch</param>
        /// <param name="model">model contain target branch</param>
        /// <returns>return result</returns>
        private double GetRibbonWidth(Branch branch, IsoModel model)
        {
            // Width is the branch's scaled offset plus one unscaled stacking distance for each
            // dimension type after the first. For example, offset 5 with scale 2, three types and
            // stacking 3 gives 10 + 2 * 3 = 16. With no types at all, the result is the offset
            // minus one stacking distance.
            var config = model.Dimensions;
            var ribbonOffset = GetRibbonOffset(branch, model);
            return ribbonOffset + (config.TypesToApply.Count() - 1) * config.StackingDistance;
        }

        /// <summary>
        /// Calculate Ribbon Offset for specific branch
        /// </summary>
        /// <param name="branch">target branch</param>
        /// <param name="model">model contain target branch</param>
        /// <returns>return result</returns>
        private double GetRibbonOffset(Branch branch, IsoModel model)
        {
            // Starts from the configured offset. Without DistanceScales the offset is returned
            // unchanged.
            var config = model.Dimensions;
            var offset = config.OffsetDistance;
            if (this.DistanceScales == null)
            {
                return offset;
            }
            // Scale entries are matched on equal start and end points rather than on the same
            // Branch object, and only the first match counts. For example, offset 5 with a
            // matching scale of 1.5 gives 7.5; when nothing matches, 5 is returned.
            var distanceScales = this.DistanceScales.Where(d => d.Br.Start == branch.Start && d.Br.End == branch.End).Select(d => d.Scale);
            if (distanceScales.Count() > 0)
            {
                var scale = distanceScales.First();
                offset *= scale;
            }
            return offset;
        }

        /// <summary>
        /// Set branch ribbon offset.
        /// </summary>
        /// <param name="plane">RibbonPlane contain the DimensionLine</param>
        /// <param name="branch">target branch</param>
        /// <param name="model">model contain target branch</param>
        private void SetBranchRibbonOffset(RibbonPlane plane, Branch branch, IsoModel model)
        {
            // Fills every slot the plane already has: slot i gets the branch's scaled offset plus
            // i stacking distances. Offset 7.5 and stacking 3 give 7.5, 10.5 and 13.5 for three
            // slots. The number of slots comes from the plane, not from the config.
            var config = model.Dimensions;
            for (var index = 0; index < plane.DimensionOffsets.Count(); index++)
            {
                var ribbonOffset = GetRibbonOffset(branch, model);
                plane.DimensionOffsets[index] = ribbonOffset + index * config.StackingDistance;
            }
        }

        /// <summary>
        /// Initiates the ribbon solve.
        /// </summary>
        /// <param name="isomodel">The IsoModel that is to be solved.</param>
        /// <returns>The iso model that has been solved.</returns>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            // The trace scope spans the whole solve, including the early returns.
            using (new IsoTrace(this.Controller, MethodBase.GetCurrentMethod()))
            {
                if (isomodel == null)
                {
                    throw new ArgumentNullException();
                }

                var config = isomodel.Dimensions;
                // The model-wide width uses the unscaled offset, unlike GetRibbonWidth. A width of
                // about zero, for example offset 0 with a single type, means there is nothing to
                // stack, so the model is returned with its existing planes untouched.
                RibbonWidth = config.OffsetDistance + (config.TypesToApply.Count() - 1) * config.StackingDistance;
                if (Util.FuzzyZero(RibbonWidth))
                {
                    return isomodel;
                }
                // The shared static list is cleared and refilled with one entry per dimension type
                // before GenerateDimensionPlanes builds any plane in this pass. For example,
                // offset 5, stacking 3 and two types give 5 and 8.
                RibbonPlane.offsets.Clear();
                for (var index = 0; index < config.TypesToApply.Count(); index++)
                {
                    RibbonPlane.offsets.Add(config.OffsetDistance + index * config.StackingDistance);
                }

                // These two fields hold the obstacles that every candidate plane is scored
                // against, and the branches that get planes.
                Branches = Util.GetBranchesToDimension(isomodel);
                Skews = isomodel.Find(RelationType.Contains);

                // The summed intersection score is discarded here; the result is the RibbonPlane
                // values stored on the branches and skews.
                GenerateDimensionPlanes(isomodel);
                return isomodel;
            }
        }
        #region Set Default Dimension Plane for Skew geometry
        /// <summary>
        /// Analyze two skew and return connected skew's dimension plane.
        /// </summary>
        /// <param name="b0">The previous branch.</param>
        /// <param name="b1">The branch which SetRibbon started at.</param>
        /// <param name="branch2">Connected branch.</param>
        /// <param name="model">The IsoModel that is being examined.</param>
        /// <returns>Return the IsoComponent of the branch that has been stagger checked and analyzed, this may need need some other ones to be stagger checked as well. In that case return the value of the other IsoComponent. If no other IsoComponent needs to be stagger checked , return null.</returns>
        private IsoComponent SetConnectedRibbons(Branch b0, Branch b1, IsoComponent branch2, List<Vector3d> ribbonYAxes, IsoModel model,
            out Intersections intersections)
        {
            // Default output for the early returns, which report no intersections.
            intersections = Intersections.None;
            Vector3d n = model.ViewDirection;
            // Gives b1 a default plane if it has none, or just scores the plane it already has.
            // Together with b2's default below, this sum is the baseline that a shared candidate
            // axis may not exceed.
            var interXPrev = SetDefaultRibbon(b1, b0, model);
            Branch b2 = (Branch)branch2.Representation;

            // b2 is already solved, so the caller resumes its walk at branch2, where SetRibbon
            // stops at once.
            if (b2.RibbonPlane != null)
            {
                return branch2;
            }
            // b2's default plane is created now so that it stays in place if pairing is abandoned
            // below.
            interXPrev += SetDefaultRibbon(b2, b1, model);
            
            // The next branch in the chain is the first IsConnectedTo target of branch2, or null
            // at the end of the chain.
            var connected3 = model.FindRelatedTo(RelationType.IsConnectedTo, branch2);
            IsoComponent branch3 = connected3 == null || connected3.Count() <= 0 ? null : connected3.First();

            bool is3dSkew = false;

            // If b2 is skewed only in 2D, both default planes stay and the walk continues past b2.
            if (Util.IsSkewed(b2.XAxis, out is3dSkew) && !is3dSkew)
            {
                return branch3;
            }
            // If b1 is skewed only in 2D, b2's default plane is dropped and branch2 is returned,
            // so SetRibbon solves it again from scratch with b1 as its previous branch.
            if (Util.IsSkewed(b1.XAxis, out is3dSkew) && !is3dSkew)
            {
                b2.RibbonPlane = null;
                return branch2;
            }

            // With no candidates passed in, which is the case at the head of a pairing, two are
            // built: the normal of the plane spanned by the two branch axes, given b1's ribbon
            // width through Get3dOffset, in both directions.
            if (ribbonYAxes == null || ribbonYAxes.Count() <= 0)
            {
                var branch1RibbonWidth = GetRibbonWidth(b1, model);
                // Despite its name, this variable holds b2's axis, so the cross product is b2 ×
                // b1.
                Vector3d branch1XAxis = b2.XAxis;
                var v = Util.Get3dOffset(branch1RibbonWidth, branch1XAxis.CrossProduct(b1.XAxis), n);
                ribbonYAxes = new List<Vector3d>();
                ribbonYAxes.Add(v);
                ribbonYAxes.Add(v.Negate());
            }
            {
                var branch1XAxis = b1.XAxis;
                // Pairing is skipped if either branch axis or any candidate has zero length, and
                // the default planes set above are kept.
                if (!(!branch1XAxis.IsZeroLength() && !b2.XAxis.IsZeroLength() && !ribbonYAxes.Any(y => y.IsZeroLength())))
                {
                    _log.Message(LogLevel.Warning, "Tiny ribbonplane trying to be created!");
                    return branch3;
                }
            }
            IEnumerable<Skew> skews = Skews.Select(s => (Skew)s.Representation);
            IEnumerable<Branch> branches = Branches.Select(b => (Branch)b.Representation);
            Intersections interMin = Intersections.None;
            // The loop walks a copy so that candidates can be removed from ribbonYAxes while
            // iterating. When the list came from a caller, those removals also narrow the caller's
            // candidates.
            List<Vector3d> copyRibbonYAxes = new List<Vector3d>(ribbonYAxes);
            // Both planes are cleared while candidates are tried. b1's earlier plane is kept so it
            // can be restored if no candidate survives.
            RibbonPlane prev0 = b1.RibbonPlane;
            b1.RibbonPlane = null;
            b2.RibbonPlane = null;
            for (int j = 0; j < copyRibbonYAxes.Count; j++)
            {
                Vector3d v = copyRibbonYAxes[j];
                // ri1 and ri3 are the angles between the view direction and the normals that each
                // branch plane would have with this candidate.
                Vector3d n0 = (b1.XAxis.CrossProduct(v));
                var ri1 = n0.GetAngleTo(n);
                Vector3d n2 = (b2.XAxis.CrossProduct(v));
                var ri3 = n2.GetAngleTo(n);
                var oc1 = b1.Components.FirstOrDefault(c => Util.IsPlanarComponent(c));
                var oc2 = b2.Components.FirstOrDefault(c => Util.IsPlanarComponent(c));
                // A skewed candidate is accepted only when both branches are skewed.
                if (Util.IsSkewed(v) && !(Util.IsSkewed(b1.XAxis) &&
                    Util.IsSkewed(b2.XAxis)))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                // The candidate must be roughly perpendicular to b1's axis, and the angle of the
                // plane normal to the view must not fall strictly between the two constants. The
                // next check applies the same rule to b2.
                if (!Util.IsApproxPerpendicularTo(v, b1.XAxis) || (ri1 > 1.1344640137963142 && ri1 < 2.007128639793479))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                if (!Util.IsApproxPerpendicularTo(v, b2.XAxis) || (ri3 > 1.1344640137963142 && ri3 < 2.007128639793479))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                // When a branch carries its own Y axis, the candidate must be parallel to it. The
                // same rule follows for b2.
                if (!b1.YAxis.IsZeroLength() && !Util.IsApproxParallelTo(v, b1.YAxis))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                if (!b2.YAxis.IsZeroLength() && !Util.IsApproxParallelTo(v, b2.YAxis))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                // When a branch has no Y axis but holds a planar component, the candidate must be
                // perpendicular to that component's normal. This is waived when the branch is
                // unskewed and the component normal is skewed.
                if (b1.YAxis.IsZeroLength() && oc1 != null && !(!Util.IsSkewed(b1.XAxis) && Util.IsSkewed(oc1.NormalVector)) && !Util.IsApproxPerpendicularTo(v, oc1.NormalVector))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                if (b2.YAxis.IsZeroLength() && oc2 != null && !(!Util.IsSkewed(b2.XAxis) && Util.IsSkewed(oc2.NormalVector)) && !Util.IsApproxPerpendicularTo(v, oc2.NormalVector))
                {
                    ribbonYAxes.Remove(v);
                    continue;
                }

                RibbonPlane x = new RibbonPlane(b1.Start, b1.End, b1.XAxis, v);
                SetBranchRibbonOffset(x, b1, model);

                RibbonPlane y = new RibbonPlane(b2.Start, b2.End, b2.XAxis, v);
                SetBranchRibbonOffset(y, b2, model);

                // The score counts the intersections of both trial planes with every other branch
                // and with all skews.
                Intersections interX = x.IntersectWith(branches.Where(b => b != b1), n) +
                    y.IntersectWith(branches.Where(b => b != b2), n) + x.IntersectWith(skews, n) +
                    y.IntersectWith(skews, n);
                                                                             
                // A candidate worse than the default baseline is dropped. A later candidate that
                // is worse than the previous one is dropped, and a better one removes the list
                // head instead. For example, with baseline 2, a first candidate scoring 1 and a
                // second scoring 0, the second removes the first and becomes the survivor.
                if (interXPrev < interX)
                {
                    ribbonYAxes.Remove(v);
                }
                else if (j > 0 && interX > interMin)
                {
                    ribbonYAxes.Remove(v);
                }
                else if (j > 0 && interX < interMin && ribbonYAxes.Count > 1)
                {
                    ribbonYAxes.RemoveAt(0);
                }

                // interMin holds the score of the last candidate tried, not the lowest score seen.
                interMin = interX;
            }

            // If no candidate survives, b1 gets back its earlier plane and b2 stays unsolved.
            // branch2 is returned so that SetRibbon gives it a plane of its own.
            if (ribbonYAxes.Count <= 0)
            {
                intersections = interMin;
                b1.RibbonPlane = prev0;
                return branch2;
            }

            // The first surviving candidate becomes the shared Y axis of both planes.
            Vector3d vmin = ribbonYAxes.First();
            b1.RibbonPlane = new RibbonPlane(b1.Start, b1.End, b1.XAxis, vmin);
            SetBranchRibbonOffset(b1.RibbonPlane, b1, model);

            b2.RibbonPlane = new RibbonPlane(b2.Start, b2.End, b2.XAxis, vmin);
            SetBranchRibbonOffset(b2.RibbonPlane, b2, model);
            // The next branch is tried with the same surviving candidates, so up to three branches
            // can share one axis. Because the recursion can remove candidates, b1 and b2 are
            // rebuilt afterwards from whatever candidate is now first.
            if (branch3 != null && ((Branch)branch3.Representation).RibbonPlane == null)
            {
                branch3 = SetConnectedRibbons(b1, b2, branch3, ribbonYAxes, model, out intersections);
                intersections = intersections + interMin;
                if (ribbonYAxes.Count > 0)
                {
                    vmin = ribbonYAxes.First();
                    b1.RibbonPlane = new RibbonPlane(b1.Start, b1.End, b1.XAxis, vmin);
                    SetBranchRibbonOffset(b1.RibbonPlane, b1, model);

                    b2.RibbonPlane = new RibbonPlane(b2.Start, b2.End, b2.XAxis, vmin);
                    SetBranchRibbonOffset(b2.RibbonPlane, b2, model);
                }
            }
            // The branch where SetRibbon should continue its walk.
            return branch3;
        }
        /// <summary>
        /// Get default dimension plane of not only one skew but also consider the previous IsoComponent
        /// </summary>
        /// <param name="branch">Target Branch</param>
        /// <param name="prevBranch">Prev Target</param>
        /// <param name="model">The parent model</param>
        /// <returns>Return Intersection result with default dimension plane.</returns>
        private Intersections SetDefaultRibbon(Branch branch, Branch prevBranch, IsoModel model)
        {
            // A zero-length axis cannot define a plane: the branch is left without one and scores
            // None.
            if (branch.XAxis.IsZeroLength())
            {
                _log.Message(LogLevel.Warning, "Tiny ribbonplane trying to be created!");
                return Intersections.None;
            }

            Vector3d n = model.ViewDirection;
            IEnumerable<Skew> sks = Skews.Select(s => (Skew)s.Representation);
            // Obstacles for this branch are all other branches plus all skews.
            IEnumerable<Branch> bs = Branches.Select(b => (Branch)b.Representation).Where(b => b != branch);

            // An existing plane is only scored and never replaced; SetConnectedRibbons relies on
            // this for its baseline.
            if (branch.RibbonPlane != null)
            {
                return branch.RibbonPlane.IntersectWith(bs, n) + branch.RibbonPlane.IntersectWith(sks, n);
            }

            RibbonPlane d1 = null;
            Intersections interMin = Intersections.None;
            var oc = branch.Components.FirstOrDefault(c => Util.IsPlanarComponent(c));

            // The first candidate inherits the previous branch's ribbon Y axis. This needs that
            // axis to be perpendicular to this branch, and the resulting plane normal not to be
            // perpendicular to the view, since such a plane would be seen edge-on. The same Y-axis
            // and planar-component rules as in SetConnectedRibbons also apply.
            if (prevBranch != null && prevBranch.RibbonPlane != null
                && !prevBranch.RibbonPlane.YAxis.IsZeroLength()
                && Util.IsApproxPerpendicularTo(prevBranch.RibbonPlane.YAxis, branch.XAxis)
                && !Util.IsApproxPerpendicularTo(branch.XAxis.CrossProduct(prevBranch.RibbonPlane.YAxis), n)
                && (branch.YAxis.IsZeroLength() || Util.IsApproxParallelTo(prevBranch.RibbonPlane.YAxis, branch.YAxis))
                && (!branch.YAxis.IsZeroLength() || oc == null || Util.IsApproxPerpendicularTo(prevBranch.RibbonPlane.YAxis, oc.NormalVector) || (Util.IsSkewed(oc.NormalVector) && !Util.IsSkewed(branch.XAxis))))
            {
                d1 = new RibbonPlane(branch.Start, branch.End, branch.XAxis, prevBranch.RibbonPlane.YAxis);
                SetBranchRibbonOffset(d1, branch, model);

                interMin = d1.IntersectWith(bs, n) + d1.IntersectWith(sks, n);
            }

            // Default Y axis: the branch normal crossed with its X axis.
            var nB = branch.NormalVector.CrossProduct(branch.XAxis);
            bool shortPlane = false;
            Vector3d dimensionYAxis;

            try
            {
                // For a branch holding an olet, the boss is followed to the connector at its
                // centre point and on to the component on the far side. If neither the boss nor
                // that component is skewed, the component's direction is taken, which is its start
                // direction for end connections and its X axis otherwise. That direction replaces
                // the default axis when it is not parallel to the boss Y axis or when the
                // component is an elbow, and shortPlane is then set.
                var hasOlet = branch.Components.Any(c => Util.IsOlet(c));
                if (hasOlet)
                {
                    var index = branch.Components.FindIndex(c => Util.IsOlet(c));
                    var boss = branch.Components[index];
                    if (boss != null)
                    {
                        var isoc = Util.GetIsoComponent(model, boss, ModelType.Boss);
                        var connections = model.FindConnections(isoc).Where(c => c.Target.Model is Connector);
                        var c1 = connections.FirstOrDefault(c => c.Target.Model.ConnectionPoints.Any(p => isoc.Model.CenterPoint.IsEqualTo(p)));
                        if (c1 != null)
                        {
                            var connected = model.FindRelated(RelationType.Connects, c1.Target).Except(new[] { isoc });
                            var comp = connected.Select(p => p.Representation).FirstOrDefault();
                            if (comp != null && !Util.IsSkewed(boss) && !Util.IsSkewed(comp))
                            {
                                var v1 = comp is EndConnection ? comp.Start.Direction : comp.XAxis;
                                var endcf = comp is Elbow;
                                if (!Util.IsApproxParallelTo(v1, boss.YAxis) || endcf)
                                {
                                    nB = v1;
                                    shortPlane = true;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // The chosen direction is turned into an offset of the full ribbon width in view
            // space. A zero result means no usable plane.
            dimensionYAxis = Util.Get3dOffset(GetRibbonWidth(branch, model), nB, n);
            if (dimensionYAxis.IsZeroLength())
            {
                _log.Message(LogLevel.Warning, "Tiny ribbonplane trying to be created!");
                return Intersections.None;
            }
            // Up to four candidates are tried: v, -v, then v rotated 90° about the branch axis and
            // its negation. The loop stops after -v when the branch has its own Y axis or when a
            // planar component rules out rotation.
            for (int i = 0; i < 4; ++i)
            {
                RibbonPlane d = new RibbonPlane(branch.Start, branch.End, branch.XAxis, dimensionYAxis);
                SetBranchRibbonOffset(d, branch, model);

                Intersections inter = d.IntersectWith(bs, n) + d.IntersectWith(sks, n);
                // For olet-driven axes, a score of exactly Overlap is reduced by Overlap, so that
                // overlap alone does not count against the plane.
                if (shortPlane && inter == Intersections.Overlap)
                {
                    inter -= Intersections.Overlap;
                }
                // A strict comparison keeps the earliest candidate on ties, so an inherited plane
                // beats computed ones that score the same.
                if (d1 == null || inter < interMin)
                {
                    interMin = inter;
                    d1 = d;
                }

                if (i % 2 == 0)
                {
                    dimensionYAxis = dimensionYAxis.Negate();
                }
                else if (!branch.YAxis.IsZeroLength() || (oc != null && (!Util.IsSkewed(oc.NormalVector) || Util.IsSkewed(branch.XAxis))))
                {
                    break;
                }
                else
                {
                    // For an unskewed branch the rotated axis is used directly. For a skewed one,
                    // the loop stops if the rotated plane's normal is nearer perpendicular to the
                    // view than the current one. Otherwise the rotated axis is rebuilt at full
                    // width and the best-so-far is reset, so that the rotated pair competes on its
                    // own, even against an inherited plane.
                    var dim2 = dimensionYAxis.RotateBy(Math.PI / 2, branch.XAxis);
                    if (!Util.IsSkewed(branch.XAxis))
                    {
                        dimensionYAxis = dim2;
                    }
                    else
                    {
                        var dot1 = branch.XAxis.CrossProduct(dimensionYAxis);
                        var dot2 = branch.XAxis.CrossProduct(dim2);

                        if (Math.Abs(Math.Cos(n.GetAngleTo(dot2))) < Math.Abs(Math.Cos(n.GetAngleTo(dot1))))
                        {
                            break;
                        }
                        dimensionYAxis = Util.Get3dOffset(GetRibbonWidth(branch, model), dim2, n);
                        d1 = null;
                        interMin = Intersections.None;
                    }
                }
            }
            // d1 can only be null here if no candidate was built, which the zero-length guards
            // above rule out.
            if (NeedReverseRibbonYAxis(n, branch, d1, prevBranch))
            {
                d1 = new RibbonPlane(d1.Start, d1.End, d1.XAxis, d1.YAxis.Negate());
            }
            branch.RibbonPlane = d1;
            return interMin;
        }
        /// <summary>
        /// Determine whether we need to reverse the YAxis of the ribbon plane.
        /// </summary>
        /// <param name="viewDir"></param>
        /// <param name="branch">this </param>
        /// <param name="ribbonPlane"></param>
        /// <param name="preBranch"></param>
        /// <returns></returns>
        private bool NeedReverseRibbonYAxis(Vector3d viewDir, Branch branch, RibbonPlane ribbonPlane, Branch preBranch)
        {
            // A flip is considered only when both branches have planes and meet at a point where
            // each holds an angle valve body.
            if (branch == null || ribbonPlane == null || preBranch == null || preBranch.RibbonPlane == null)
            {
                return false;
            }
            Point3d connectPoint;
            // The connection check is made against preBranch.
            var isConnectTo = branch.IsConnectedTo(preBranch, out connectPoint);
            if (!isConnectTo)
            {
                return false;
            }

            var t = branch.GetComponentAtPoint(connectPoint);
            var p = preBranch.GetComponentAtPoint(connectPoint);
            if (t == null || !(t is AngleValveBody) || p == null || !(p is AngleValveBody))
            {
                return false;
            }

            var tc = branch.CenterPoint;
            var td = ribbonPlane.DimensionLine.MidPoint;
            var pc = preBranch.CenterPoint;
            var pd = preBranch.RibbonPlane.DimensionLine.MidPoint;

            // Rays from each branch centre towards its own dimension line midpoint are intersected
            // as projected along the view. If they cross, the caller negates this branch's Y axis.
            var l1 = new Ray3d(tc, td - tc);
            var l2 = new Ray3d(pc, pd - pc);
            var inter = l1.ProjectedIntersectWith(l2, viewDir);
            return inter != null && inter.Count() > 0;
        }
        #endregion
        /// <summary>
        /// Analyze current branch and return current IsoComponent.
        /// </summary>
        /// <param name="branch">The current branch which SetRibbon started at.</param>
        /// <param name="model">The IsoModel that is being examined.</param>
        /// <returns>Return the IsoComponent of the branch that has been stagger checked and analyzed, this may need need some other ones to be stagger checked as well. In that case return the value of the other IsoComponent. If no other IsoComponent needs to be stagger checked , return null.</returns>
        private Intersections SetRibbon(IsoComponent branch, IsoModel model)
        {
            // Walks a chain forward from this branch and returns the summed intersection score of
            // the planes it set.
            Intersections inter = Intersections.None;
            Branch b = (Branch)branch.Representation;

            // A solved branch ends the walk, which is also what stops the recursion at the end of
            // a chain.
            if (b.RibbonPlane != null)
            {
                return Intersections.None;
            }

            // The next branch is the first IsConnectedTo target and the previous one is the first
            // IsConnectedTo source; either can be null.
            var connectedTo1 = model.FindRelatedTo(RelationType.IsConnectedTo, branch);
            IsoComponent connectedIsoComponent1 = connectedTo1 == null || connectedTo1.Count() < 1 ? null : connectedTo1.First();
            var connectedTo2 = model.FindRelatedFrom(RelationType.IsConnectedTo, branch);
            IsoComponent connectedIsoComponent2 = connectedTo2 == null || connectedTo2.Count() < 1 ? null : connectedTo2.First();
            Branch prevBranch = connectedIsoComponent2 == null ? null : (Branch)(connectedIsoComponent2.Representation);

            // An unsolved next branch is paired with this one. Passing null candidates makes
            // SetConnectedRibbons build fresh ones, and its return value tells the walk where to
            // continue.
            if (connectedIsoComponent1 != null && ((Branch)connectedIsoComponent1.Representation).RibbonPlane == null)
            {
                List<Vector3d> ribbonPlanes = null;
                connectedIsoComponent1 = SetConnectedRibbons(prevBranch, b, connectedIsoComponent1, ribbonPlanes,
                                                             model, out inter);
            }
            else
            {
                // With no next branch, or an already solved one, this branch gets a plane of its
                // own.
                inter = SetDefaultRibbon(b, prevBranch, model);
            }

            if (connectedIsoComponent1 != null)
            {
                // Recursion depth grows with the length of the chain.
                inter = inter + SetRibbon(connectedIsoComponent1, model);
            }

            return inter;
        }

        /// <summary>
        /// Chooses planes for two skew segments that share a Y axis and reports their intersection
        /// score through ribbonPlanes, which it overwrites.
        /// </summary>
        private Intersections SetConnectedRibbons(LinearEntity3d seg1, LinearEntity3d seg2,
            IsoModel model, List<RibbonPlane> ribbonPlanes, Boolean bZeroOffset)
        {
            Vector3d n = model.ViewDirection;
            IsoDimensionConfig config = model.Dimensions;
            // Vertical 2D skews use NearZeroOffset (0.001) instead of the configured offset. The
            // shared axis o lies along the normal of the plane spanned by the two segments.
            Double offset = (bZeroOffset == true) ? NearZeroOffset : config.OffsetDistance;
            Vector3d o = Util.Get3dOffset(offset, seg2.Direction.CrossProduct(seg1.Direction), n);

            // For a degenerate pair the list is emptied and Regular is returned. SetRibbon(Skew)
            // ignores results with no planes, so the other pairs and skews still get solved.
            if (seg1.Direction.IsZeroLength() || seg2.Direction.IsZeroLength() || o.IsZeroLength())
            {
                _log.Message(LogLevel.Warning, "Very tiny skew encountered!");
                // skip this skew in generating dim string, but continue with other skews
                ribbonPlanes.RemoveAll(r => true);
                return Intersections.Regular;
            }

            // With a near-zero offset each segment's axis points along the other segment, with the
            // sign depending on which endpoints coincide under exact equality. For example, if
            // seg1 ends where seg2 starts, seg1 gets -seg2.Direction and seg2 gets seg1.Direction.
            // If no endpoints coincide, both offsets stay zero vectors.
            if (bZeroOffset == true)
            {
                //Clear already generated ribbonplanes
                ribbonPlanes.Clear();
                Vector3d offset1 = new Vector3d();
                Vector3d offset2 = new Vector3d();
                if (seg1.StartPoint == seg2.StartPoint)
                {
                    offset1 = -seg2.Direction;
                    offset2 = -seg1.Direction;
                }
                else if (seg1.StartPoint == seg2.EndPoint)
                {
                    offset1 = seg2.Direction;
                    offset2 = -seg1.Direction;
                }
                else if (seg1.EndPoint == seg2.StartPoint)
                {
                    offset1 = -seg2.Direction;
                    offset2 = seg1.Direction;
                }
                else if (seg1.EndPoint == seg2.EndPoint)
                {
                    offset1 = -seg2.Direction;
                    offset2 = -seg1.Direction;
                }
                ribbonPlanes.Add(new RibbonPlane(seg1.StartPoint, seg1.EndPoint, seg1.Direction, Util.Get3dOffset(offset, offset1, n)));
                ribbonPlanes.Add(new RibbonPlane(seg2.StartPoint, seg2.EndPoint, seg2.Direction, Util.Get3dOffset(offset, offset2, n)));
                // This branch reports None without scoring, so these planes beat any scored
                // alternative.
                return Intersections.None;
            }

            IEnumerable<Skew> sks = Skews.Select(s => (Skew)s.Representation);
            IEnumerable<Branch> bs = Branches.Select(b => (Branch)b.Representation);
            Intersections min = Intersections.None;
            // Tries o, then -o, keeping the lower-scoring pair. A score of None ends the search
            // early.
            for (int times = 0; times < 2; ++times)
            {
                RibbonPlane d1 = new RibbonPlane(seg1.StartPoint, seg1.EndPoint, seg1.Direction, o);
                RibbonPlane d2 = new RibbonPlane(seg2.StartPoint, seg2.EndPoint, seg2.Direction, o);

                Intersections inter = d1.IntersectWith(bs, n) + d2.IntersectWith(bs, n) + d1.IntersectWith(sks, n) +
                                      d2.IntersectWith(sks, n);
                if (Intersections.None == min || inter < min)
                {
                    min = inter;

                    ribbonPlanes.Clear();
                    ribbonPlanes.Add(d1);
                    ribbonPlanes.Add(d2);
                }

                if (Intersections.None == inter)
                {
                    break;
                }

                o = o.Negate();
            }

            return min;
        }

        private Intersections SetDefaultRibbon(LinearEntity3d seg, IsoModel model, ref RibbonPlane ribbonPlane)
        {
            // Shorthand that uses the full configured offset.
            return SetDefaultRibbon(seg, model, ref ribbonPlane, false);
        }
        /// <summary>
        /// Constant defined for TFS 626875 for easy handling of # (Macro-like function)
        /// </summary>
        private readonly Double NearZeroOffset = 0.001;
        private Intersections SetDefaultRibbon(LinearEntity3d seg, IsoModel model, ref RibbonPlane ribbonPlane, Boolean bZeroOffset)
        {
            // A zero-length segment gets no plane: the ref is set to null and Regular is returned.
            if (seg.Direction.IsZeroLength())
            {
                _log.Message(LogLevel.Warning, "Very tiny skew encountered!");
                // skipping this skew, but continue with other skews
                ribbonPlane = null;
                return Intersections.Regular;
            }

            Vector3d n = model.ViewDirection;
            IEnumerable<Skew> sks = Skews.Select(s => (Skew)s.Representation);
            IEnumerable<Branch> bs = Branches.Select(b => (Branch)b.Representation);
            IsoDimensionConfig config = model.Dimensions;
            Double offset = (bZeroOffset == true) ? NearZeroOffset : config.OffsetDistance;
            // The starting axis is world Z, or world X when the segment itself runs along Z, so
            // that the starting axis is not parallel to the segment.
            Vector3d d = Util.Get3dOffset(offset, Util.IsApproxParallelTo(seg.Direction, Vector3d.ZAxis) ? Vector3d.XAxis : Vector3d.ZAxis, n);
            Intersections min = Intersections.None;
            // The candidates in order are d, -d, -d rotated 90° about the segment, and that
            // rotated axis negated. The first candidate with no intersections ends the search.
            for (int times = 0; times < 4; ++times)
            {
                RibbonPlane ribbonPlane1 = 
                    new RibbonPlane(seg.StartPoint, seg.EndPoint, seg.Direction, d);
                Intersections inter = ribbonPlane1.IntersectWith(bs, n) + ribbonPlane1.IntersectWith(sks, n);
                if (Intersections.None == min || inter < min)
                {
                    min = inter;
                    ribbonPlane = ribbonPlane1;
                }

                if (Intersections.None == inter)
                {
                    break;
                }

                if (times % 2 == 0)
                {
                    d = d.Negate();
                }
                else
                {
                    d = d.RotateBy(Math.PI / 2, seg.Direction);
                }
            }

            return min;
        }

        private void SetRibbon(Skew skew, IsoModel model)
        {
            // Segments parallel to Z count as sloped, and those along X or Y within the slope
            // tolerance count as flat. One flat plus one sloped segment become a single pair. Two
            // of each are interleaved as flat, sloped, flat, sloped, giving the pairs (0,1) and
            // (2,3).
            List<LinearEntity3d> segs = skew.Segments;
            List<LinearEntity3d> slopedSegs = segs.Where(s => Util.IsApproxParallelTo(s.Direction, Vector3d.ZAxis)).ToList();
            List<LinearEntity3d> flatSegs = segs.Where(s => Util.IsApproxParallelTo_WithSlopeFactor(s.Direction, Vector3d.XAxis) || Util.IsApproxParallelTo_WithSlopeFactor(s.Direction, Vector3d.YAxis)).ToList();
            if (flatSegs.Count == 1 && slopedSegs.Count == 1)
            {
                flatSegs = flatSegs.Union(slopedSegs).ToList();
                slopedSegs.Clear();
            }
            else if (flatSegs.Count == 2 && slopedSegs.Count == 2)
            {
                flatSegs.Insert(1, slopedSegs.FirstOrDefault());
                flatSegs.Add(slopedSegs.LastOrDefault());
                slopedSegs.Clear();
            }

            Intersections min = Intersections.None;
            // Consecutive pairs are solved together, and the lowest-scoring pair that produced
            // planes replaces the skew's planes.
            for (int i = 0; i + 1 < flatSegs.Count; i += 2)
            {
                List<RibbonPlane> ribbonPlanes = new List<RibbonPlane>();
                Intersections inter = SetConnectedRibbons(flatSegs[i], flatSegs[i + 1], model, ribbonPlanes, (skew.Is2d == true && skew.Skew2d == Skew2D.Vertical) ? true : false);
                if (Intersections.None == min || inter < min)
                {
                    if (ribbonPlanes.Count > 0)
                    {
                        min = inter;
                        skew.RibbonPlanes.Clear();
                        skew.RibbonPlanes.AddRange(ribbonPlanes);
                    }
                }

                if (Intersections.None == inter)
                {
                    break;
                }
            }

            // If the best shared pair still intersects something, each pair is retried with
            // independent default planes. These replace the stored planes only when strictly
            // better and when both planes exist.
            if (Intersections.None < min)
            {
                for (int i = 0; i + 1 < flatSegs.Count; i += 2)
                {
                    RibbonPlane plane1 = null;
                    RibbonPlane plane2 = null;
                    Intersections inter = SetDefaultRibbon(flatSegs[i], model, ref plane1);
                    // Only the second segment of a vertical 2D skew uses the near-zero offset
                    // here.
                    inter += SetDefaultRibbon(flatSegs[i + 1], model, ref plane2, (skew.Is2d == true && skew.Skew2d == Skew2D.Vertical) ? true : false);
                    if (inter < min)
                    {
                        if (plane1 != null && plane2 != null)
                        {
                            min = inter;
                            skew.RibbonPlanes.Clear();
                            skew.RibbonPlanes.Add(plane1);
                            skew.RibbonPlanes.Add(plane2);
                        }
                    }

                    if (Intersections.None == inter)
                    {
                        break;
                    }
                }
            }

            // Sloped segments that were not merged into pairs get single planes; the best one is
            // stored as the third entry, replacing any third entry already there.
            min = Intersections.None;
            RibbonPlane plane = null;
            for (int i = 0; i < slopedSegs.Count; i++)
            {
                Intersections inter = SetDefaultRibbon(slopedSegs[i], model, ref plane);
                if (Intersections.None == min || inter < min)
                {
                    if (plane != null)
                    {
                        min = inter;
                        if (skew.RibbonPlanes.Count > 2)
                        {
                            skew.RibbonPlanes.RemoveAt(2);
                        }
                        // An equal plane is not added a second time.
                        if (!skew.RibbonPlanes.Any(o => o.Equals(plane)))
                        {
                            skew.RibbonPlanes.Add(plane);
                        }
                    }
                }

                if (Intersections.None == inter)
                {
                    break;
                }
            }

            // The segments are disposed once all planes are chosen; nothing here reads them
            // afterwards.
            foreach (var l in segs)
            {
                l.Dispose();
            }
        }
        private Intersections GenerateDimensionPlanes(IsoModel model)
        {
            // Every branch plane is cleared first, so each solve starts fresh.
            Intersections inter = Intersections.None;
            {
                IsoComponent firstBranch = null;
                foreach (var branch in Branches)
                {
                    Branch b = (Branch)branch.Representation;
                    b.RibbonPlane = null;
                    // A chain head has outgoing IsConnectedTo relations but no incoming ones. If
                    // several exist, the last one in Branches is used.
                    if (!model.HasFromRelations(RelationType.IsConnectedTo, branch) && model.HasToRelations(RelationType.IsConnectedTo, branch))
                    {
                        firstBranch = branch;
                    }
                }
                if (firstBranch != null)
                {
                    // The head is solved first so that its chain is walked from the start, with
                    // each previous branch already solved before its successor.
                    inter = inter + SetRibbon(firstBranch, model);
                }

                // The remaining branches are solved in list order; branches already solved return
                // None at once.
                foreach (var branch in Branches)
                {
                    inter = inter + SetRibbon(branch, model);
                }
            }
            // Skews come last; their scores do not affect the returned total.
            foreach (var sk in Skews.Select(s => (Skew)s.Representation))
            {
                SetRibbon(sk, model);
            }

            return inter;
        }
    }
}
