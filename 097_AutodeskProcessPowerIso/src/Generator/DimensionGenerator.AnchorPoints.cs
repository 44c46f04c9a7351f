/*
 * Finds where a dimension type should attach along one pipe branch, and records each place as an
 * end-point kind plus the component's index in the branch. FindAllAnchorPoints runs the filter of
 * each non-locating anchor point definition against the iso model and keeps the branch components
 * it matches. For each one it picks an anchor by connection type, a reference point for
 * pulled-pipe bends, or configured end points minus flange and pulled-pipe joint points.
 * IsIgnoredFlange and ShouldFlangeIgnored drop flanges that should not be anchored, and
 * GetPointOnBranch and GetPoint turn an anchor back into coordinates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Isogen.Graphics;

using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Diagnostic;
using Autodesk.ProcessPower.SearchFramework;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Parser;
using Autodesk.ProcessPower.Iso.Core;
using ACD = Autodesk.AutoCAD.DatabaseServices;
using GM = Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Exceptions;
using Autodesk.ProcessPower.Iso.Properties;
using Component = Autodesk.ProcessPower.Iso.Data.Component;


namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class DimensionGenerator : IsoModelFilter
    {
        /// <summary>
        /// Returns an empty list when there is no iso model. Otherwise anchors accumulate across
        /// every anchor point definition and are sorted once at the end. themeComps must be
        /// non-null whenever a definition matches branch components.
        /// </summary>
        private IEnumerable<AnchorPointData> FindAllAnchorPoints(Branch branch, IsoDimensionType dimtype, HashSet<PipeRunComponent> themeComps)
        {
            List<AnchorPointData> anchors = new List<AnchorPointData>();
            if (_IsoModel == null)
            {
                return anchors;
            }

            // Locating points are excluded here, so every later step works only on the remaining
            // definitions.
            IEnumerable<DimensionAnchorPoint> daps = dimtype.AnchorPointsToApply.Where(a => !a.IsLocatingPoint);
            // Filled by IsIgnoredFlange through ShouldFlangeIgnored and shared by all definitions
            // in the loop below, so a flange marked for one definition stays skipped for the later
            // ones.
            HashSet<PipeRunComponent> inlineBranchConnComponents = new HashSet<PipeRunComponent>();


            // When dimensioning to continuation, the InlineBranch definition's filter is swapped
            // for one selecting tee or cross end connections, then restored. The definition
            // remains in daps, so it is evaluated again with its own filter in the main loop.
            if (_IsoModel.Controller.Config.Settings.DefaultTheme.Dimensions.DimensionToContinuation == true)
            {
                DimensionAnchorPoint inlineBranchDap = daps.Where(f => f.Name == "InlineBranch").FirstOrDefault();
                if (inlineBranchDap != null && inlineBranchDap.EndPoints.Count >0 )
                {
                    string filter = inlineBranchDap.Filter;
                    inlineBranchDap.Filter = "Type Like 'EndConnection' And (SymbolName Like 'TEE*' OR SymbolName Like 'CROSS*')";
                    IEnumerable<IsoComponent> inlineBranchComponent = _IsoModel.FilterComponents(inlineBranchDap);
                    HashSet<PipeRunComponent> inlineComps = new HashSet<PipeRunComponent>(inlineBranchComponent.Select(ic => ic.Representation).OfType<PipeRunComponent>());
                    if (inlineComps.Count != 0)
                    {
                        // The loop index is the branch position, which AnchorPointData stores as
                        // its Index.
                        for (int i = 0; i < branch.Count; i++)
                        {
                            PipeRunComponent inlineBranchComp = branch[i];
                            if (inlineComps.Contains(inlineBranchComp))
                            {
                                // Each matching tee or cross gets the first configured end point
                                // of the InlineBranch definition, whatever its other end points
                                // are.
                                EndPoint tempPoint = inlineBranchDap.EndPoints.First();
                                anchors.Add(new AnchorPointData(tempPoint, i));
                            }

                        }
                    }

                    inlineBranchDap.Filter = filter;

                }//IF End
            }


            foreach (DimensionAnchorPoint dap in daps)
            {
                // Model components matched by this definition are reduced to their pipe run
                // representations; a definition matching nothing adds no anchors.
                IEnumerable<IsoComponent> matchedComponents = _IsoModel.FilterComponents(dap);
                HashSet<PipeRunComponent> comps = new HashSet<PipeRunComponent>(matchedComponents.Select(ic => ic.Representation).OfType<PipeRunComponent>());
                if (comps.Count == 0)
                {
                    continue;
                }

                // For each flange, takes its first connection point whose type is not a flange
                // connection type, that is, the side away from the flanged joint. FilterEndPoints
                // later removes end points lying on these coordinates.
                IEnumerable<Point3d> flangePoints = branch.Components.Where(a => a is IFlange)
                                                .Select(a => a.ConnectionPoints.FirstOrDefault(c => !Util.IsFlangeConnectionType(c.ConnectionType)).Point);



                List<Point3d> PointsInPulledPipe = new List<Point3d>();


                // Aggregate serves as a walk over neighbouring pairs: each step compares a with b
                // and returns b, so b is compared with the next pulled pipe. With pulled pipes P1,
                // P2, P3 it checks (P1,P2) and (P2,P3), adding at most two shared joint points.
                // With fewer than two, nothing is added.
                IEnumerable<PipeRunComponent> allPulledPipeComponents = branch.OrderedComponents.Where(c => Util.IsPulledPipe(c));
                if (allPulledPipeComponents.Count() >= 2)
                {
                    allPulledPipeComponents.Aggregate((a, b) =>
                    {

                        IEnumerable<Point3d> aPoints = a.ConnectionPoints.Select(c => c.Point);
                        IEnumerable<Point3d> bPoints = b.ConnectionPoints.Select(c => c.Point);

                        IEnumerable<Point3d> common = aPoints.Intersect(bPoints, Point3dComparer.Default);
                        if (common.Count() > 0)
                        {
                            PointsInPulledPipe.Add(common.FirstOrDefault()); // FOR PULLED PIPES
                        }

                        return b;
                    });

                }

                // Union removes duplicates with the default Point3d equality, not with
                // Point3dComparer.
                flangePoints = flangePoints.Union(PointsInPulledPipe);





                for (int j = 0; j < branch.Count; j++)
                {
                    PipeRunComponent comp = branch[j];

                    // && binds tighter than ||, so a component qualifies if it is both matched and
                    // in the theme set, or if CheckBranchedComponent accepts it. The second case
                    // does not need the theme set.
                    if (comps.Contains(comp) && themeComps.Contains(comp) || CheckBranchedComponent(comp, branch, comps))
                    {

                        // If there is a connection type in dimension anchor point then use the connection point to retreive the flow direction in case of flange joint dimensioning
                        if (!string.IsNullOrEmpty(dap.ConnectionType))
                        {
                            // Only flanges can be skipped here; IsIgnoredFlange returns false for
                            // every other component.
                            if (IsIgnoredFlange(branch, comp, dap, inlineBranchConnComponents))
                            {
                                continue;
                            }

                            // Each distinct connection point of the requested type is compared,
                            // within tolerance, to the branch's Origin and OutEnd at index j. A
                            // match yields an anchor of that end type, and points matching neither
                            // end are dropped. A component with both ends of that type yields two
                            // anchors.
                            IEnumerable<IsoPoint3d> connpoints = comp.ConnectionPoints.Where(p => string.Equals(p.ConnectionType, dap.ConnectionType, StringComparison.InvariantCultureIgnoreCase));
                            List<KeyValuePair<EndPointType, Point3d>> branchPoints = new List<KeyValuePair<EndPointType, Point3d>>();
                            branchPoints.Add(new KeyValuePair<EndPointType, Point3d>(EndPointType.Origin, branch.GetPointOnBranch(j, EndPointType.Origin)));
                            branchPoints.Add(new KeyValuePair<EndPointType, Point3d>(EndPointType.OutEnd, branch.GetPointOnBranch(j, EndPointType.OutEnd)));
                            foreach (Point3d cp in connpoints.Select(p => p.Point).Distinct(Point3dComparer.Default))
                            {
                                int index = branchPoints.FindIndex(a => a.Value.IsEqualTo(cp));
                                if (index != -1)
                                {
                                    EndPointType ept = branchPoints[index].Key;
                                    AnchorPointData anchor = new AnchorPointData(ept, j);
                                    anchors.Add(anchor);
                                }
                            }
                        }

                        // Support the dimensioning of pulled pipes which are bend components.
                        else if (Util.IsPulledPipe(comp) && comp is IBendComponent)
                        {
                            // Resolved later by GetPointOnBranch as a zero-diameter connection
                            // point for sub-components, or else the component's center point.
                            anchors.Add(new AnchorPointData(EndPointType.ParallelFlangeDimensionReferencePoint, j));
                        }
                        else
                        {
                            // Other components use the configured end points, minus any lying on
                            // flange or pulled-pipe joint points.
                            foreach (EndPoint ep in FilterEndPoints(comp, flangePoints, dap.EndPoints))
                            {
                                anchors.Add(new AnchorPointData(ep, j));
                            }
                        }
                    }
                }


            }

            // Adds gaskets lying between the first and last real fittings, meaning components that
            // are not end connections, not anchor fittings and not of near-zero length. fitIndex
            // starts one past the first such fitting, and a FindIndex result of -1 becomes 0 so
            // the check fails. Example: ordered [end connection, flange, gasket, flange, end
            // connection] gives fitIndex 2 and lifIndex 3, so only index 2, the gasket, is
            // examined.
            if (dimtype.FittingToFittingGasketDimension)
            {
                int fitIndex = branch.OrderedComponents.FindIndex(a => !Util.IsEndConnection(a) && !(a is AnchorFitting) && !Util.FuzzyZero(a.Length)) + 1;
                int lifIndex = branch.OrderedComponents.FindLastIndex(a => !Util.IsEndConnection(a) && !(a is AnchorFitting) && !Util.FuzzyZero(a.Length));
                if (fitIndex > 0 && lifIndex > 0 && fitIndex < lifIndex)
                {
                    // Coordinates are taken before the loop, so gaskets added in this pass do not
                    // block one another.
                    List<Point3d> existAnchors = new List<Point3d>();
                    foreach (AnchorPointData existAnchor in anchors)
                    {
                        existAnchors.Add(GetPointOnBranch(branch, existAnchor));
                    }
                    for (int i = fitIndex; i < lifIndex; i++)
                    {
                        PipeRunComponent comp = branch[i];
                        if (comp != null && Util.IsGasket(comp) && !Util.IsEndConnection(comp))
                        {
                            Point3d start = GetPointOnBranch(branch, new AnchorPointData(EndPointType.Origin, i));
                            // Uses exact == comparison rather than IsEqualTo. A gasket is added,
                            // at its Origin only, when neither of its ends coincides with an
                            // existing anchor.
                            if (!existAnchors.Any(a => a == start))
                            {
                                Point3d end = GetPointOnBranch(branch, new AnchorPointData(EndPointType.OutEnd, i));
                                if (!existAnchors.Any(a => a == end))
                                {
                                    anchors.Add(new AnchorPointData(EndPointType.Origin, i));
                                }
                            }
                        }
                    }
                }
            }
            // Sorting is the last step, so callers get anchors ordered by AnchorPointData.Compare
            // no matter which rule produced them.
            anchors.Sort(AnchorPointData.Compare);
            return anchors;
        }
        /// <summary>
        /// Returns a new list, which is empty for a null input. Flanges, a null component, or an
        /// empty ignored set keep every end point, so flanges retain their own joint points.
        /// Otherwise it removes end points whose coordinate on comp matches an ignored point within
        /// tolerance. End points whose coordinate cannot be resolved are kept.
        /// </summary>
        private IEnumerable<EndPoint> FilterEndPoints(PipeRunComponent comp, IEnumerable<Point3d> ignoredPoints, IEnumerable<EndPoint> list)
        {
            List<EndPoint> filteredlist = new List<EndPoint>();
            if (list == null)
            {
                return filteredlist;
            }
            filteredlist.AddRange(list);

            if (ignoredPoints == null || ignoredPoints.Count() == 0 || comp == null ||
                Util.IsFlange(comp))
            {
                return filteredlist;
            }
            foreach (EndPoint ep in list)
            {
                Point3d pt = Point3d.Origin;
                if (comp.TryGetEndPoint(ep.EndPointType, out pt))
                {
                    if (ignoredPoints.Any(a => a.IsEqualTo(pt)))
                    {
                        filteredlist.Remove(ep);
                    }
                }
            }

            // If the only configured end point was removed, it falls back to the opposite end,
            // Origin for OutEnd and otherwise Origin becomes OutEnd. That end is added only if it
            // is not an ignored point either. Example: {OutEnd} on a flange's pipe-side point
            // becomes {Origin}.
            if (list.Count() == 1 && filteredlist.Count == 0)
            {
                EndPoint source = list.FirstOrDefault();
                EndPoint target = new EndPoint(source.EndPointType == EndPointType.Origin ? EndPointType.OutEnd : EndPointType.Origin);
                Point3d pt = Point3d.Origin;
                comp.TryGetEndPoint(target.EndPointType, out pt);
                if (!ignoredPoints.Any(a => a.IsEqualTo(pt)))
                {
                    filteredlist.Add(target);
                }
            }
            return filteredlist;
        }

        /// <summary>
        /// Judges the neighbour c, not flange. If c is a flange, the first connection points of the
        /// given type on each are compared with their first points of any other type. When the
        /// same-type points are no farther apart, c is added to the ignore set and false is
        /// returned. An end connection neighbour returns true, which makes the current flange
        /// ignored.
        /// </summary>
        private bool ShouldFlangeIgnored(PipeRunComponent flange, PipeRunComponent c, string ConnectionType,
                                        HashSet<PipeRunComponent> flangesToIgnore)
        {
            bool breakLoop = false;
            if (Util.IsFlange(c))
            {
                IsoPoint3d flangeRelatedConnPoint = flange.ConnectionPoints.FirstOrDefault(p => string.Equals(p.ConnectionType, ConnectionType, StringComparison.InvariantCultureIgnoreCase));
                IsoPoint3d compRelatedConnPoint = c.ConnectionPoints.FirstOrDefault(p => string.Equals(p.ConnectionType, ConnectionType, StringComparison.InvariantCultureIgnoreCase));

                IsoPoint3d flangeNotRelatedConnPoint = flange.ConnectionPoints.FirstOrDefault(p => !string.Equals(p.ConnectionType, ConnectionType, StringComparison.InvariantCultureIgnoreCase));
                IsoPoint3d compNotRelatedConnPoint = c.ConnectionPoints.FirstOrDefault(p => !string.Equals(p.ConnectionType, ConnectionType, StringComparison.InvariantCultureIgnoreCase));

                // Equal distances count as facing each other, so c is marked.
                if (compRelatedConnPoint.Point.DistanceTo(flangeRelatedConnPoint) <= compNotRelatedConnPoint.Point.DistanceTo(flangeNotRelatedConnPoint.Point))
                {
                    flangesToIgnore.Add(c);
                }
            }
            else if (Util.IsEndConnection(c))
            {
                breakLoop = true;
            }
            return breakLoop;
        }

        /// <summary>
        /// Returns false for non-flanges, a missing branch or definition, no connection type, or a
        /// flange not found in branch.Components. A flange already marked by an earlier neighbour
        /// check returns true at once.
        /// </summary>
        private bool IsIgnoredFlange(Branch branch, PipeRunComponent flange, DimensionAnchorPoint anchor,
                                        HashSet<PipeRunComponent> FlangesToIgnore)
        {
            bool shouldIgnore = false;
            if (!Util.IsFlange(flange) || branch == null || anchor == null || string.IsNullOrEmpty(anchor.ConnectionType))
            {
                return shouldIgnore;
            }

            if (FlangesToIgnore.Contains(flange))
            {
                return true;
            }


            int flangeIndex = branch.Components.IndexOf(flange);

            if (flangeIndex < 0) return false;


            // Scans forward past point components and gaskets to the first flange, end connection
            // or other non-point component, and judges only that neighbour.
            for (int i = flangeIndex + 1; i < branch.Components.Count; i++)
            {
                PipeRunComponent comp = branch.Components[i];
                if (Util.IsFlange(comp) || Util.IsEndConnection(comp) || (!Util.IsPointComponent(comp) && !Util.IsGasket(comp)))
                {
                    shouldIgnore = ShouldFlangeIgnored(flange, comp, anchor.ConnectionType, FlangesToIgnore);
                    break;
                }
            }

            // The backward scan runs only if the forward neighbour did not already cause the
            // flange to be ignored.
            if (shouldIgnore)
            {
                return shouldIgnore;
            }

            // Mirrors the forward scan toward the start of the branch. Marking a neighbour here
            // only affects flanges processed later, including in later anchor point definitions.
            for (int i = flangeIndex - 1; i >= 0; i--)
            {
                PipeRunComponent comp = branch.Components[i];
                if (Util.IsFlange(comp) || Util.IsEndConnection(comp) || (!Util.IsPointComponent(comp) && !Util.IsGasket(comp)))
                {
                    shouldIgnore = ShouldFlangeIgnored(flange, comp, anchor.ConnectionType, FlangesToIgnore);
                    break;
                }
            }

            return shouldIgnore;
        }

        private Point3d GetPointOnBranch(Branch branch, AnchorPointData anchor)
        {
            // GET SOME KIND OF POINT THAT IS NOT IN ISO
            // WE NEED THIS TO CALCULATE THE INTERSECTION        
            EndPointType ept = anchor.EndPointType;
            // For a multi-port valve body with more than one port, both Origin and OutEnd resolve
            // to its first connection point with nonzero diameter. Other components use the
            // branch's own end point at that index.
            if (ept == EndPointType.Origin || ept == EndPointType.OutEnd)
            {
                PipeRunComponent b = branch[anchor.Index];
                if ((b is MultiPortValveSubComponent) && (b as MultiPortValveSubComponent).IsBody && !(b as MultiPortValveSubComponent).IsOnePortMPVBody)
                {
                    return (Point3d)((Component)b).ConnectionPoints.FirstOrDefault(o => o.Diameter != 0.0);

                }
                return branch.GetPointOnBranch(anchor.Index, ept);
            }
            else if (ept == EndPointType.ParallelFlangeDimensionReferencePoint)
            {
                PipeRunComponent b = branch[anchor.Index];
                if (b is ISubComponent)
                {
                    return (Point3d)((Component)b).ConnectionPoints.FirstOrDefault(o => o.Diameter == 0.0);

                }
                return branch[anchor.Index].CenterPoint;
            }
            else if (ept == EndPointType.Dynamic)
            {
                // Dynamic anchors search dynamic connection points first and then regular ones,
                // taking the first whose Name compares equal to the anchor's RefDimName.
                IEnumerable<IsoPoint3d> connectionPoints = (branch[anchor.Index].DynamicConnectionPoints).Union(branch[anchor.Index].ConnectionPoints);
                return (Point3d)connectionPoints.FirstOrDefault(c => (c.Name.CompareTo(anchor.RefDimName) == 0));
            }
            // Every other end point type is resolved by the component itself through GetPoint.
            return GetPoint(branch, anchor);
        }

        /// <summary>
        /// Asks the component for the end point by type. On failure it logs a warning naming the
        /// type and returns the center point, so callers always receive a coordinate.
        /// </summary>
        private Point3d GetPoint(Branch branch, AnchorPointData anchor)
        {
            Point3d point = Point3d.Origin;
            EndPointType ept = anchor.EndPointType;
            if (branch[anchor.Index].TryGetEndPoint(ept, out point))
            {
                return point;
            }
            _log.MessageFormat(LogLevel.WARN, Properties.Resources.DimFailedToGetAnchorPoint, ept.ToString());
            return branch[anchor.Index].CenterPoint;
        }
    }//class

}
