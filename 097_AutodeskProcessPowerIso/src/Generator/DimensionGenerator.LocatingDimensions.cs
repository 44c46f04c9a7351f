/*
 * Builds locating dimensions and overall string dimensions along a pipe branch, and measures how
 * far drawn components reach past an overall dimension. GenerateLocatingDimensions gathers
 * locating points and reference-dimension locations into sections. Each section is keyed by a
 * reference anchor: the branch start or end, or an inline three-port fitting found by
 * FindAllInlineBranches. It then chains CreateDimension calls from each key through its list.
 * GenerateOverallStringDimensions chains ProcessSection between consecutive anchor points and
 * afterwards restores the caller's component set to its contents on entry. GetOffset appends
 * entities to the factory's database model space before intersecting them with the rotated
 * dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Dimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace Autodesk.ProcessPower.Iso.Generator
{
    public partial class DimensionGenerator : IsoModelFilter
    {
        //Maximum offset value down the overall dimension.
        double GetOffset(IEntityFactory _factory, IEnumerable<Component> comps, Dimension dim)
        {
            // Stays 0 when the dimension yields no entities or no intersection lands on the
            // dimension's own geometry, so callers get 0 as "no offset".
            double val = 0.0;

            //retrieve overall dimension from factory
            IEnumerable<DrawingEntity> dimEnts = _factory.AsEntities(dim);

            // No drawing entities for the dimension means nothing can be measured, so the zero
            // offset is returned.
            if (dimEnts == null)
                return val;
            // Copied into a list so the overall entity can be removed while the rest are disposed.
            List<DrawingEntity> dimComps = dimEnts.ToList<DrawingEntity>();

            //Also get rid of extra overall dims from the set of redundant dims
            DrawingEntity overallEnt = dimComps.FirstOrDefault((DrawingEntity c) =>
            { return c.Entity is RotatedDimension; });

            //ignore secondary dims
            dimComps.Remove(overallEnt);
            // Only the rotated (overall) dimension is used below; every other entity produced for
            // the dimension is disposed here.
            foreach (DrawingEntity e in dimComps)
            { e.Entity.Dispose(); }

            // The dimension must be database-resident so it can be opened through the transaction
            // and used with IntersectWith and Explode.
            ObjectId dimId = Util.AppendToModelSpace(overallEnt.Entity, _factory.Database);
            using (Transaction tr = _factory.Database.TransactionManager.StartTransaction())
            {
                // The cast yields null when the appended object is not a RotatedDimension, and the
                // method then returns 0.
                RotatedDimension rotdim = tr.GetObject(dimId, OpenMode.ForRead) as RotatedDimension;
                if (rotdim == null) return val;

                // Offsets are measured from the segment joining the two extension-line origins;
                // e.g. origins (0,0,0) and (10,0,0) with an intersection at (5,3,0) give an offset
                // of 3.
                LineSegment3d dimline = new LineSegment3d(rotdim.XLine1Point, rotdim.XLine2Point);

                // Shared by every component entity and cleared before each one, so only the
                // current entity's intersections are evaluated.
                Point3dCollection pts = new Point3dCollection();

                foreach (Component c in comps)
                {
                    //intersect each overall entity over the dimension to find the maximum offset.
                    IEnumerable<DrawingEntity> new_dimEnt = _factory.AsEntities(c);

                    if (new_dimEnt != null)
                    {
                        // Each drawing entity of the component is tested separately against the
                        // dimension.
                        foreach (Entity ent in new_dimEnt.Select((DrawingEntity e) => { return e.Entity; }))
                        {
                            // Appended so it can be read back through the same transaction as the
                            // dimension.
                            ObjectId ent_id = Util.AppendToModelSpace(ent, _factory.Database);
                            Entity e2 = tr.GetObject(ent_id, OpenMode.ForRead) as Entity;

                            if (null == e2)
                            {
                                continue;
                            }

                            // Without clearing, points from the previous entity would be measured
                            // again.
                            pts.Clear();

                            //clean up the exploded elbow component to prepare for Intersect
                            //Got to remove all the dimenion lines as well as the point entity
                            if (c is Elbow)
                            {
                                // Elbows are exploded so each piece can be filtered before
                                // intersecting.
                                DBObjectCollection newObjs = new DBObjectCollection();
                                try
                                {
                                    e2.Explode(newObjs);
                                }
                                catch
                                {
                                    // If exploding fails, the whole elbow entity is intersected
                                    // instead, as the collection's only member.
                                    newObjs.Clear();
                                    newObjs.Add(e2);
                                }
                                for (int i = 0; i < newObjs.Count; i++)
                                {
                                    // Keeps curves, or the unexploded elbow in the fallback case;
                                    // other pieces such as points are skipped.
                                    if (!((newObjs[i] is Curve) || (newObjs[i].Equals(e2))))
                                        continue;

                                    if (newObjs[i] is Line)
                                    {
                                        Line li = newObjs[i] as Line;
                                        // Zero-length lines are skipped, since they contribute no
                                        // real geometry to intersect.
                                        if (Util.FuzzyZero(li.Length))
                                            continue;
                                    }
                                    else if (newObjs[i] is Curve)
                                    {
                                        Curve cu = newObjs[i] as Curve;
                                        // Non-line curves with an area of fuzzy zero are skipped.
                                        if (Util.FuzzyZero(cu.Area))
                                        {
                                            continue;
                                        }
                                        else if (newObjs[i] is Polyline)
                                        {
                                            // Polylines whose normal is not parallel to the
                                            // dimension's normal lie in another plane and are
                                            // skipped.
                                            Polyline pl = newObjs[i] as Polyline;
                                            Vector3d dirvec = rotdim.Normal;
                                            if (!dirvec.IsParallelTo(pl.Normal))
                                                continue;
                                        }

                                    }

                                    // Collects only points lying on both the dimension and the
                                    // piece, and appends them to pts.
                                    rotdim.IntersectWith(newObjs[i], Intersect.OnBothOperands,
                                        pts, IntPtr.Zero, IntPtr.Zero);

                                }
                                // Every object in the collection is disposed, including the elbow
                                // entity itself when the fallback placed it there.
                                foreach (DBObject intobj in newObjs)
                                {
                                    intobj.Dispose();
                                }

                            }
                            else
                                rotdim.IntersectWith(e2, Intersect.OnBothOperands,
                                        pts, IntPtr.Zero, IntPtr.Zero);

                            // Intersections are kept only if they fall on the dimension's visible
                            // geometry, checked against its exploded pieces.
                            if (pts.Count != 0)
                            {
                                DBObjectCollection objs = new DBObjectCollection();
                                try
                                {
                                    // If the dimension cannot be exploded, objs is empty, so no
                                    // point matches and the offset is unchanged.
                                    rotdim.Explode(objs);
                                }
                                catch
                                {
                                    objs.Clear();
                                }

                                foreach (Point3d pt in pts)
                                {
                                    bool foundpoint = false;

                                    for (int i = 0; i < objs.Count; i++)
                                    {
                                        Curve obj = objs[i] as Curve;
                                        if (obj == null)
                                            continue;
                                        // A point counts when it is within 0.001 drawing units of
                                        // one of the dimension's exploded curves.
                                        if (obj.GetClosestPointTo(pt, false).DistanceTo(pt) < 0.001)
                                        {
                                            foundpoint = true;
                                            break;
                                        }
                                    }
                                    if (foundpoint)
                                    {
                                        // The largest distance from the extension-origin segment
                                        // over all matched points becomes the result.
                                        double ptOffset = dimline.GetDistanceTo(pt);
                                        if (ptOffset > val)
                                        {
                                            val = ptOffset;
                                        }
                                    }
                                }
                                foreach (DBObject obj in objs)
                                {
                                    obj.Dispose();
                                }

                            }
                        }
                    }
                }
                // Temporary geometry objects are released before the transaction ends.
                dimline.Dispose();
                pts.Dispose();

            }
            return val;
        }
        /// <summary>
        /// Returns Middle anchors at three-port fittings, skipping the first counted component.
        /// Example: [end connection, pipe, tee, pipe, tee] gives anchors at indexes 2 and 4,
        /// because the pipe at 1 clears firstEnd.
        /// </summary>
        private List<AnchorPointData> FindAllInlineBranches(IsoComponent branch)
        {
            List<AnchorPointData> anchors = new List<AnchorPointData>();
            //collect all SIF components
            Branch branchRep = branch.Representation as Branch;

            // True until the first component that is neither an end connection nor zero-length;
            // that component is the branch endpoint.
            bool firstEnd = true;

            for (int index = 0; index < branchRep.Count; index++)
            {
                PipeRunComponent comp = branchRep[index];

                //goto next component if component is an end connection or has zero length
                if (Util.IsEndConnection(comp) || Util.FuzzyZero(comp.Length))
                    continue;

                // A three-port fitting at the branch endpoint is not added; later ones become
                // Middle anchors.
                if (comp is ThreePortFitting && !firstEnd)
                    anchors.Add(new AnchorPointData(EndPointType.Middle, index));

                //Found branch endpoint - it is not an inline branch.
                if (firstEnd)
                {
                    firstEnd = false;
                }
            }
            // Sorted with AnchorPointData.Compare so callers can insert start and end anchors
            // around an ordered list.
            anchors.Sort(AnchorPointData.Compare);
            return anchors;
        }
        /// <summary>
        /// The first list stored for a key wins; a later list for the same key is dropped.
        /// </summary>
        private void AddToSections(Dictionary<AnchorPointData, List<AnchorPointData>> sections, AnchorPointData key, List<AnchorPointData> value)
        {
            if (!sections.Keys.Contains(key))
                sections.Add(key, value);
        }

        /// <summary>
        /// True when at least one anchor point of the dimension type is marked as a locating point.
        /// </summary>
        private bool IsLocatingDimension(IsoDimensionType dimtype)
        {
            return dimtype.AnchorPointsToApply.Count((DimensionAnchorPoint a) => { return a.IsLocatingPoint; }) > 0;
        }

        private bool GenerateLocatingDimensions(IsoComponent branch,
            HashSet<PipeRunComponent> Comps,
            IsoDimensionConfig dimConfig, string dimStyleName, IsoDimensionType dimType)
        {
            bool retVal = false;
            // Maps a reference anchor to the points dimensioned one after another from it.
            Dictionary<AnchorPointData, List<AnchorPointData>> locSections = new Dictionary<AnchorPointData, List<AnchorPointData>>();
            Branch branchRep = branch.Representation as Branch;

            //find all anchor points for the branch
            List<AnchorPointData> locatingPointIndexes = FindAllLocatingPoints(
                branchRep, dimType, Comps).ToList();

            List<AnchorPointData> lstRefDims = FindAllRefDimLocations(branchRep, Comps).ToList();

            // With no locating points and no reference-dimension locations there is nothing to
            // dimension, so false is returned.
            if (locatingPointIndexes.Count == 0 && lstRefDims.Count == 0)
                return retVal;
            //start anchor should be at the first component on the branch that is not an end connection.
            PipeRunComponent startComp = branchRep.OrderedComponents.FirstOrDefault((PipeRunComponent a) =>
            { return (!Util.FuzzyZero(a.Length) && (!Util.IsEndConnection(a))); });
            PipeRunComponent endComp = branchRep.OrderedComponents.LastOrDefault((PipeRunComponent a) =>
            { return (!Util.FuzzyZero(a.Length) && (!Util.IsEndConnection(a))); });

            if ((null == startComp) || (null == endComp))
                return retVal;

            int startIndex = branchRep.OrderedComponents.IndexOf(startComp);
            int endIndex = branchRep.OrderedComponents.LastIndexOf(endComp);
            if (startIndex < 0 || endIndex < 0)
                return retVal;

            // An elbow or three-port fitting at an end is dimensioned from its middle rather than
            // its open end.
            bool startAtMiddle = startComp is ThreePortFitting || startComp is Elbow;
            bool endAtMiddle = endComp is ThreePortFitting || endComp is Elbow;

            List<AnchorPointData> anchpts = FindAllInlineBranches(branch);

            AnchorPointData secondRef;
            // Branch-as-reference mode only applies when inline branches exist; otherwise a single
            // section runs from one end.
            if (dimType.UseBranchAsRefPoint && anchpts.Count > 0)
            {
                // The inline anchors are bracketed by the branch start and end so every locating
                // point lies between two anchors.
                anchpts.Insert(0, new AnchorPointData(startAtMiddle ? EndPointType.Middle : EndPointType.Start, startIndex));
                anchpts.Add(new AnchorPointData(endAtMiddle ? EndPointType.Middle : EndPointType.End, endIndex));

                if (locatingPointIndexes.Count > 1)
                {
                    int locIndex = 0;
                    // Walks forward: points before anchpts[i] go to the section keyed by
                    // anchpts[i-1], and locIndex carries over so each point is used once. With
                    // anchors 1, 4, 8 and points 2, 3, 6 this gives key 1 with [2,3] and key 4
                    // with [6].
                    if (!endAtMiddle)
                    {
                        for (int i = 1; i < anchpts.Count; i++)
                        {
                            AnchorPointData first = anchpts[i - 1];
                            List<AnchorPointData> dimComps = new List<AnchorPointData>();
                            //on the way, look for the locating points
                            for (; locIndex < locatingPointIndexes.Count; locIndex++)
                            {
                                if (locatingPointIndexes[locIndex].Index >= anchpts[i].Index)
                                    break;
                                dimComps.Add(locatingPointIndexes[locIndex]);
                            }
                            if (dimComps.Count > 0)
                            {
                                AddToSections(locSections, first, dimComps);
                            }
                        }
                    }
                    else
                    {
                        // Walks backward from the end: each section is keyed by anchpts[i+1] and
                        // collects points after anchpts[i]. With anchors 1, 4, 8 and points 2, 3,
                        // 6 this gives key 8 with [6] and key 4 with [3,2].
                        locIndex = locatingPointIndexes.Count - 1;
                        for (int i = anchpts.Count - 2; i >= 0; i--)
                        {
                            AnchorPointData first = anchpts[i + 1];
                            List<AnchorPointData> dimComps = new List<AnchorPointData>();
                            for (; locIndex >= 0; locIndex--)
                            {
                                if (locatingPointIndexes[locIndex].Index <= anchpts[i].Index)
                                    break;
                                dimComps.Add(locatingPointIndexes[locIndex]);
                            }
                            if (dimComps.Count > 0)
                            {
                                AddToSections(locSections, first, dimComps);
                            }
                        }
                    }
                }
                else if (locatingPointIndexes.Count == 1)
                {
                    // A single locating point gets one section, keyed by the reference anchor
                    // chosen below.
                    AnchorPointData curLoc = locatingPointIndexes.FirstOrDefault();
                    AnchorPointData refAnch1 = anchpts.First();
                    AnchorPointData refAnch2 = anchpts.Last();

                    Point3d curPt = GetPointOnBranch(branchRep, curLoc);
                    PipeRunComponent curComp = branchRep.GetComponentAtPoint(curPt);

                    Point3d refAnchPt1 = GetPointOnBranch(branchRep, refAnch1);
                    PipeRunComponent refComp1 = branchRep.GetComponentAtPoint(refAnchPt1);

                    Point3d refAnchPt2 = GetPointOnBranch(branchRep, refAnch2);
                    PipeRunComponent refComp2 = branchRep.GetComponentAtPoint(refAnchPt2);


                    // Counts the components between the point and each outer anchor, ignoring end
                    // connections and welds; these counts decide whether a section is added.
                    IEnumerable<PipeRunComponent> sectCount1 = branchRep.GetComponentsBetween(curComp, refComp1, typeof(PipeRunComponent))
                        .Where((PipeRunComponent c) => { return !Util.IsEndConnection(c) && !Util.IsWeld(c); });
                    IEnumerable<PipeRunComponent> sectCount2 = branchRep.GetComponentsBetween(curComp, refComp2, typeof(PipeRunComponent))
                        .Where((PipeRunComponent c) => { return !Util.IsEndConnection(c) && !Util.IsWeld(c); });



                    AnchorPointData loc;
                    // Exactly one end of the branch is a middle point.
                    if (startAtMiddle ^ endAtMiddle)
                    {
                        // Counts Middle anchors on each side of the point; a middle-type start or
                        // end anchor is included in these counts.
                        int myinline = anchpts.Count((AnchorPointData s) =>
                        { return s.Index < curLoc.Index && s.EndPointType == EndPointType.Middle; });
                        int myinline2 = anchpts.Count((AnchorPointData s) =>
                        { return s.Index > curLoc.Index && s.EndPointType == EndPointType.Middle; });
                        if (myinline > 0 && myinline2 == 0)
                        {
                            // All middle anchors lie before the point, so the outer end anchor is
                            // used.
                            loc = refAnch2;
                        }
                        else if (myinline2 > 0 && myinline == 0)
                        {
                            loc = refAnch1;
                        }
                        else
                            loc = startAtMiddle ? refAnch1 : refAnch2;
                    }
                    else
                    {
                        // Narrows refAnch1 and refAnch2 to the consecutive anchor pair around the
                        // point, testing against the original first anchor's index.
                        for (int i = 1; i < anchpts.Count; i++)
                        {
                            if (curLoc.Index > refAnch1.Index && curLoc.Index < anchpts[i].Index)
                            {
                                refAnch1 = anchpts[i - 1];
                                refAnch2 = anchpts[i];
                                break;
                            }
                        }

                        // The distances use the outer anchors' points computed earlier; loc takes
                        // the nearer side from the possibly narrowed pair.
                        bool istwoOrMore = refAnchPt1.DistanceTo(curPt) < refAnchPt2.DistanceTo(curPt);
                        loc = istwoOrMore ? refAnch1 : refAnch2;
                    }



                    // A section is added only when more than one counted component lies between
                    // the point and the chosen anchor; e.g. a count of 1 on the chosen side adds
                    // nothing.
                    if ((sectCount1.Count() > 1 && AnchorPointData.Compare(loc, refAnch1) == 0)
                        || (sectCount2.Count() > 1 && AnchorPointData.Compare(loc, refAnch2) == 0))
                    {
                        AddToSections(locSections, loc, locatingPointIndexes);
                    }
                }
            }
            else if (!endAtMiddle)
            {
                // Without branch references, one chain runs from the start anchor through every
                // locating point.
                AddToSections(locSections,
                    new AnchorPointData(startAtMiddle ? EndPointType.Middle : EndPointType.Start, startIndex),
                    locatingPointIndexes);
            }
            else
            {
                // Reversed so the chain runs from the end anchor back along the branch.
                locatingPointIndexes.Reverse();
                AddToSections(locSections,
                    new AnchorPointData(endAtMiddle ? EndPointType.Middle : EndPointType.End, endIndex),
                    locatingPointIndexes);
            }

            // Default key for reference dimensions when no section has points.
            secondRef = new AnchorPointData(startAtMiddle ? EndPointType.Middle : EndPointType.Start, startIndex);

            foreach (AnchorPointData data in lstRefDims)
            {
                bool bm = false;
                bool bCollinear = false;
                foreach (KeyValuePair<AnchorPointData, List<AnchorPointData>> item in locSections)
                {
                    // Only the first section in enumeration order is examined, since every path
                    // through this loop body breaks; an empty first list leaves bm false.
                    if (item.Value.Count() == 0)
                        break;
                    bm = true;
                    secondRef = item.Key;

                    Point3d startPoint = GetPointOnBranch(branchRep, item.Key);
                    Point3d endPoint = GetPointOnBranch(branchRep, item.Value.Last());
                    Vector3d vec = startPoint.GetVectorTo(endPoint);
                    Point3d tipPoint = GetPointOnBranch(branchRep, data);
                    Vector3d refDirVec = startPoint.GetVectorTo(tipPoint);

                    // A reference point in the section's direction is placed by distance from the
                    // key. E.g. points at 2 and 5 from the start with the reference at 3 give
                    // index 1, so it goes between them.
                    if (vec.IsCodirectionalTo(refDirVec))
                    {
                        int index = item.Value.Select((AnchorPointData c) => { return GetPointOnBranch(branchRep, c); }).
                                                ToList().FindIndex(0, (Point3d c) => { return startPoint.DistanceTo(c) > refDirVec.Length; });
                        if (index >= 0)
                            item.Value.Insert(index, data);
                        else
                            item.Value.Add(data);
                        break;
                    }
                    else
                    {
                        // A reference point in any other direction is dimensioned in its own
                        // section, back to secondRef.
                        bCollinear = true;
                        break;
                    }
                }
                // No populated section was found, so the reference point joins the section keyed
                // by secondRef.
                if (!bm)
                {
                    if (locSections.ContainsKey(secondRef))
                    {
                        locSections[secondRef].Add(data);
                    }
                    else
                    {
                        AddToSections(locSections, secondRef, new List<AnchorPointData> { data });
                    }
                }
                if (bCollinear)
                {
                    if (locSections.ContainsKey(data))
                        locSections[secondRef].Add(secondRef);
                    else
                        AddToSections(locSections, data, new List<AnchorPointData> { secondRef });
                }
            }

            // Each section is dimensioned as a chain: key to first point, then point to point.
            // Coincident points are skipped but still advance firstLoc, and the result is true if
            // any dimension is created.
            foreach (KeyValuePair<AnchorPointData, List<AnchorPointData>> sect in locSections)
            {
                AnchorPointData firstLoc = sect.Key;
                foreach (AnchorPointData locPoint in sect.Value)
                {
                    if (!GetPointOnBranch(branchRep, firstLoc).IsEqualTo(GetPointOnBranch(branchRep, locPoint)) &&
                        CreateDimension(branch, Comps, dimConfig, firstLoc, locPoint, dimStyleName,
                        dimType))
                    {
                        retVal = true;
                    }

                    firstLoc = locPoint;
                }
            }
            return retVal;
        }
        private bool GenerateOverallStringDimensions(IsoComponent branch,
            HashSet<PipeRunComponent> Comps,
            IsoDimensionConfig dimConfig, string dimStyleName,
            IsoDimensionType dimType, bool bConstrained)
        {
            Branch branchRep = branch.Representation as Branch;
            Branch branchModel = branch.Model as Branch;

            // The chain starts at the start of component 0.
            AnchorPointData firstAnchor = new AnchorPointData(EndPointType.Start, 0);

            // Snapshot of the caller's set, used to restore Comps after ProcessSection runs.
            HashSet<PipeRunComponent> unrootedComps = new HashSet<PipeRunComponent>(Comps);
            List<AnchorPointData> anchorPointIndexes = FindAllAnchorPoints(branchRep, dimType, Comps).ToList();

            if (anchorPointIndexes.Count > 0)
            {
                AnchorPointData startAnchor = anchorPointIndexes.First();
                PipeRunComponent c = branchRep[startAnchor.Index];
                // A pulled-pipe bend at the first anchor is measured from its middle: on
                // firstAnchor if that anchor is component 0, otherwise on startAnchor.
                if (Util.IsPulledPipe(c))
                    if (c is IBendComponent)
                    {
                        if (firstAnchor.Index == startAnchor.Index)
                            firstAnchor.EndPointType = EndPointType.Middle;
                        else
                            startAnchor.EndPointType = EndPointType.Middle;
                    }

            }

            // When constrained, or when there are no anchors, the end of the last component is
            // appended so the chain reaches the branch end.
            if (bConstrained || anchorPointIndexes.Count <= 0)
            {
                anchorPointIndexes.Add(new AnchorPointData(EndPointType.End, branchRep.Count - 1));
            }

            for (int j = 0; j < anchorPointIndexes.Count; j++)
            {
                // Drops anchors whose point coincides with the previous kept anchor, or with the
                // start for the first one; j-- keeps the loop on the next element after removal.
                Point3d anchPt = GetPointOnBranch(branchRep, anchorPointIndexes[j]);
                Point3d TempPt;
                if (j > 0)
                {
                    TempPt = GetPointOnBranch(branchRep, anchorPointIndexes[j - 1]);
                }
                else
                {
                    TempPt = GetPointOnBranch(branchRep, firstAnchor);
                }
                if (anchPt.IsEqualTo(TempPt))
                {
                    anchorPointIndexes.RemoveAt(j--);
                    continue;
                }
            }

            bool retVal = false;

            // ProcessSection runs for each consecutive pair, starting from firstAnchor; the result
            // is true if any call succeeds.
            foreach (AnchorPointData anchor in anchorPointIndexes)
            {
                if (ProcessSection(branch, Comps, dimConfig, firstAnchor, anchor, dimStyleName,
                    dimType))
                {
                    retVal = true;
                }
                firstAnchor = anchor;
            }

            // Comps is restored from the snapshot, so changes made during processing do not reach
            // the caller.
            Comps.Clear();
            foreach (PipeRunComponent comp in unrootedComps)
            {
                Comps.Add(comp);
            }
            return retVal;
        }
        /// <summary>
        /// Returns the dimension types with the overall dimension type moved to the end.
        /// </summary>
        /// <param name="dimTypes">The dimension types to sort</param>
        /// <returns>The sorted list of dimension types</returns>
        private IEnumerable<IsoDimensionType> SortDimType(IEnumerable<IsoDimensionType> dimTypes)
        {
            // Works on a copy so the input sequence is not changed.
            List<IsoDimensionType> ltypes = new List<IsoDimensionType>();
            ltypes.AddRange(dimTypes);
            int count = 0;
            foreach (IsoDimensionType d in dimTypes)
            {
                // The overall type is moved to the end unless it is already last; e.g. [overall,
                // A, B] becomes [A, B, overall].
                if (d.Name == OVERALLDIM)
                {
                    if (count != dimTypes.Count() - 1)
                    {
                        ltypes.RemoveAt(count);
                        ltypes.Add(d);
                    }
                }
                count++;
            }
            return ltypes;
        }
    }//end of class
}//end of namespace
