/*
 * Builds offset-line insulation and heat-tracing drawing data for the pipe run components of an
 * isometric model, flattened to 2D drawing coordinates. ProcessIsoModel runs fixed stages over one
 * shared InsulationContext. First, elbow-like fittings and stub-in welds get insulation and are
 * recorded in MapElbowInsulation, while other pipe run components wait in PipeLikes. Next,
 * straight stretches between fittings are insulated by walking branches and scaling lengths so
 * both offset lines meet the fitting segments; leftover pipe-likes get plain parallel pairs.
 * Finally, layer names spread along the BindSibling and BindOtherSide links, and insulation on
 * components outside a type filter is flagged as filtered out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using System.Diagnostics;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Factory;
using InsulationSegment = Autodesk.ProcessPower.Iso.Data.Insulation.InsulationSegment;

namespace Autodesk.ProcessPower.Iso.Generator
{
  /// <summary>
  /// A model filter whose only public entry point is ProcessIsoModel; every other member is a stage
  /// or a geometry helper of that pipeline and shares state only through the InsulationContext
  /// passed in.
  /// </summary>
  internal class InsulationGenerator : IsoModelFilter
  {
    public InsulationGenerator(Controller controller) :
      base(controller)
    {
    }

    /// <summary>
    /// Sorts every pipe run component into one of two groups: non-olet elbows and stub-in welds get
    /// their own insulation now and are recorded in the context, and all remaining pipe run
    /// components are queued in PipeLikes for the later straight-line stages. Components whose
    /// model is not a PipeRunComponent are ignored entirely.
    /// </summary>
    private void ProcessElbowLikes(InsulationContext context)
    {
      foreach (IsoComponent comp in context.Model.Components)
      {
        IsoComponent newComp = null;

        if (comp.Model is PipeRunComponent)
        {
          if (comp.Model is Elbow && !Util.IsOlet(comp.Model))
          {
            // Elbow here covers the three- and four-port fittings as well, since
            // GenerateInsulationForElbow dispatches on those subtypes.
            newComp = GenerateInsulationForElbow(context, comp);
          }
          else if (comp.Model is Connector && IsStubInWeld(context.Model, comp))
          {
            // GenerateInsulationForStubIn can return null when fewer than three projected rays are
            // found; such a connector is then neither mapped nor queued, so it gets no insulation
            // at all.
            newComp = GenerateInsulationForStubIn(context, comp);
          }
          else
          {
            // Connectors that are not stub-in welds, olets and straight pipes all land here and
            // are insulated later, either as part of a branch between fittings or on their own.
            context.PipeLikes.Add(comp);
          }

          if (null != newComp)
          {
            // The fitting itself is the key, so later lookups by FindInsulationSegmentAtElbowPoint
            // and FindInsulationSegmentAtTapWeld can go from a fitting found on a branch straight
            // to its insulation segments.
            context.MapElbowInsulation[comp] = newComp;
            context.Elbows.Add(comp);
          }
        }
      }
      // Add all the generated insulations to the model
      context.Model.AddRange(context.MapElbowInsulation.Values);
    }

    /// <summary>
    /// Handles a stretch between two fittings that is shorter than the fitting insulation reaching
    /// into it. For each of the two offset lines, and for each end, it compares the distance
    /// between the paired angle points with the flattened length of the fitting segment at that
    /// end. If the segment is longer, its endpoint on the branch side is pulled to the angle point
    /// at the other end and the remaining pipe length becomes 0, so no pipe insulation is drawn on
    /// that line. Example: angle points 2.0 apart and StartSegs[0] flattened length 3.0 gives 2.0
    /// &lt; 3.0, so StartSegs[0] is cut back to AnglePointEnd1 and dLeftLen1 is 0.
    /// </summary>
    private static void CorrectElbowInsulationForLargeDistance(
      ElbowBranchDescribleInfo info,
      ref double dLeftLen1, ref double dLeftLen2,
      ref Point2d flattenedStart1, ref Point2d flattenedEnd1,
      ref Point2d flattenedStart2, ref Point2d flattenedEnd2
      )
    {
      bool endSwaped = info.EndSwaped;

      if ((info.AnglePointEnd1 - info.AnglePointStart1).Length <
        info.StartSegs[0].FlattenedLength)
      {
        // Of the segment's two flattened endpoints, only the one that equals the branch-side start
        // point is moved; the other endpoint stays at the fitting corner.
        if (info.StartSegs[0].FlattenedPointStart == flattenedStart1)
        {
          info.StartSegs[0].FlattenedPointStart = info.AnglePointEnd1;
        }
        else
        {
          info.StartSegs[0].FlattenedPointEnd = info.AnglePointEnd1;
        }

        flattenedStart1 = info.AnglePointEnd1;
        dLeftLen1 = 0;
      }

      if ((info.AnglePointEnd1 - info.AnglePointStart1).Length <
        info.EndSegs[endSwaped ? 1 : 0].FlattenedLength)
      {
        if (info.EndSegs[endSwaped ? 1 : 0].FlattenedPointStart == flattenedEnd1)
        {
          info.EndSegs[endSwaped ? 1 : 0].FlattenedPointStart = info.AnglePointStart1;
        }
        else
        {
          info.EndSegs[endSwaped ? 1 : 0].FlattenedPointEnd = info.AnglePointStart1;
        }

        dLeftLen1 = 0;
      }

      if ((info.AnglePointEnd2 - info.AnglePointStart2).Length <
        info.StartSegs[1].FlattenedLength)
      {
        if (info.StartSegs[1].FlattenedPointStart == flattenedStart2)
        {
          info.StartSegs[1].FlattenedPointStart = info.AnglePointEnd2;
        }
        else
        {
          info.StartSegs[1].FlattenedPointEnd = info.AnglePointEnd2;
        }

        flattenedStart2 = info.AnglePointEnd2;
        dLeftLen2 = 0;
      }

      if ((info.AnglePointEnd2 - info.AnglePointStart2).Length <
        info.EndSegs[endSwaped ? 0 : 1].FlattenedLength)
      {
        if (info.EndSegs[endSwaped ? 0 : 1].FlattenedPointStart == flattenedEnd2)
        {
          info.EndSegs[endSwaped ? 0 : 1].FlattenedPointStart = info.AnglePointStart2;
        }
        else
        {
          info.EndSegs[endSwaped ? 0 : 1].FlattenedPointEnd = info.AnglePointStart2;
        }

        flattenedEnd2 = info.AnglePointStart2;
        dLeftLen2 = 0;
      }
    }

    /// <summary>
    /// Insulates the straight stretches that touch a fitting. For every fitting insulation, each
    /// attached pipe is followed in both directions with BuildBranch up to the next fitting or a
    /// tap weld. A stretch found from both of its end fittings is handled only once. The method
    /// then works out the start and end points, the fitting segments at both ends, the remaining
    /// lengths and the scale factors, and hands the result to ProcessAllPipesConnectedWithElbow. At
    /// the end, every branch member is removed from PipeLikes so ProcessPipeLikes does not draw it
    /// a second time.
    /// </summary>
    private void ProcessPipeLikesConnectedWithElbows(InsulationContext context)
    {
      // HashSet<T> does not override equality, so the outer set compares inner sets by reference;
      // duplicates are caught by the IsAllIn check below, not by this set.
      HashSet<HashSet<IsoComponent>> branches = new HashSet<HashSet<IsoComponent>>();

      foreach (KeyValuePair<IsoComponent, IsoComponent> kp in context.MapElbowInsulation)
      {
        var isoModel = context.Model;
        var insulation = kp.Value.Model as Insulation;
        var elbow = insulation.AttachedComponent;
        var component = elbow.Representation;
        var pipeLikes = isoModel.FindRelated(RelationType.PipeAttachedToPipeRun, elbow).ToList();

        // Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
        for (var i = pipeLikes.Count - 1; i >= 0; i--)
        {
          // && binds tighter than ||, so supports are always dropped, while tap welds are dropped
          // only when the fitting itself is not a stub-in weld.
          if ((IsStubInWeld(context.Model, elbow) == false) && Util.IsTapWeld(pipeLikes[i], context.Model) || Util.IsSupport(pipeLikes[i].Representation))
          {
            pipeLikes.RemoveAt(i);
          }
        }

        foreach (var pipeLike in pipeLikes)
        {
          // Both directions are tried because BuildBranch returns an empty list unless pipeLike is
          // the fitting's direct neighbour on the branch in the requested direction.
          foreach (var direction in new[] { true, false })
          {
            IsoComponent nextElbow;
            var branchComps = BuildBranch(isoModel, elbow, pipeLike, out nextElbow, direction);
            // This looks for a stretch already reached from its other end. Example: with fitting
            // A, pipe P and fitting B, starting from A stores {P, A, B}; starting from B yields
            // branchComps {P} and nextElbow A, which that set already holds, so it is skipped. A
            // null nextElbow is stored in the set as a null entry and compared the same way.
            var isExist = branches.Where(
                s => IsAllIn(branchComps, s) && s.Contains(elbow) && s.Contains(nextElbow)).Count() > 0;
            if (!isExist)
            {
              HashSet<IsoComponent> newHashSet = new HashSet<IsoComponent>(branchComps) { elbow, nextElbow };
              branches.Add(newHashSet);
              
              // The stretch is drawn only if it has components and at least one of them is still
              // unclaimed in PipeLikes.
              if (branchComps.Count > 0 && !IsAllNotIn(branchComps, context.PipeLikes))
              {
                // 寻找elbow1与branch0的连接点
                var connectedPt = FindElbowConnectPoint(elbow, pipeLike);
                // Item1 is the point on the fitting side of the closest port pair, so the stretch
                // is measured from the fitting's port.
                var startPoint = connectedPt.Item1;

                IsoComponent lastComponent = branchComps.ElementAt(branchComps.Count - 1);

                Point3d endPoint;

                if (nextElbow != null)
                {
                  // 寻找lastComponent与nextElbow的连接点
                  var connectedEndPt = FindElbowConnectPoint(nextElbow, lastComponent);
                  endPoint = connectedEndPt.Item1;
                }
                else
                {
                  // Without a closing fitting, the stretch ends at whichever endpoint of its last
                  // component lies farther from the start point.
                  var vecStart = lastComponent.Representation.Start.Point - startPoint;
                  var vecEnd = lastComponent.Representation.End.Point - startPoint;

                  if (vecStart.Length > vecEnd.Length)
                  {
                    endPoint = lastComponent.Representation.Start.Point;
                  }
                  else
                  {
                    endPoint = lastComponent.Representation.End.Point;
                  }
                }

                // The -1 values act as flags read by GenerateInsulationForPipe: a negative left
                // length means the drawn length is not capped, and a negative scale means
                // flattened lengths are used instead of scaled 3D lengths. A zero direction is
                // filled in there from the pipe's own geometry.
                double leftLen1 = -1;
                double leftLen2 = -1;
                Vector2d dir1 = new Vector2d(0, 0);
                Vector2d dir2 = dir1;
                Point2d flattenedStart1 = new Point2d();
                Point2d flattenedStart2 = new Point2d();
                Point2d anglePointStart1 = new Point2d();
                Point2d anglePointStart2 = new Point2d();
                double scale1 = -1;
                double scale2 = -1;
                double lenClip1 = 0;
                double lenClip2 = 0;
                double shrinkDistance1 = 0;
                double shrinkDistance2 = 0;
                double pipelenflattened = 0;
                double pipelen = 0;
                double pipelenend = 0;
                List<InsulationSegment> segments;

                // A stub-in start takes its two lines from the stub-in's three zero-length
                // segments. Their ShrinkLength, set in GenerateInsulationForStubIn, becomes the
                // distance to skip at the start of the first pipe.
                if (IsStubInWeld(isoModel, elbow))
                {
                  segments = FindInsulationSegmentAtTapWeld(context, elbow, pipeLike, direction);

                  flattenedStart1 = segments[0].FlattenedPointStart;
                  flattenedStart2 = segments[1].FlattenedPointStart;

                  shrinkDistance1 = segments[0].ShrinkLength;
                  shrinkDistance2 = segments[1].ShrinkLength;
                  Vector3d vec;
                  if (Util.IsOlet(pipeLike.Representation))
                  {
                    ThreePortFitting pipeOlet = pipeLike.Representation as ThreePortFitting;
                    vec = direction
                      ? pipeOlet.Branch1 - component.Start
                      : component.Start - pipeOlet.Branch1;
                  }
                  else
                  {
                    // The 3D vector runs from the weld point to the far end of the attached pipe,
                    // or to the olet's branch port, in the walk direction; its length is the start
                    // pipe's tap-weld length.
                    vec = direction
                      ? pipeLike.Representation.Start - component.Start
                      : pipeLike.Representation.End - component.Start;
                  }
                  Vector2d vec2d = context.Flatten.GetXY2D(vec);

                  pipelenflattened = vec2d.Length;
                  pipelen = vec.Length;

                  // The weld point replaces the port point so that the scale computed below
                  // measures the stretch from the weld.
                  startPoint = (Point3d)elbow.Representation.Start;
                }
                else
                {
                  // This matches on exact Point3d equality with the fitting's original port
                  // points, and the code after it expects at least two matching segments, one for
                  // each offset line.
                  segments = FindInsulationSegmentAtElbowPoint(context, elbow, startPoint);

                  // The flag passed tells GetStartDisplayInfo whether the segment begins or ends
                  // at the connection point.
                  segments[0].GetStartDisplayInfo(out flattenedStart1, out dir1, out anglePointStart1, segments[0].OriginalPointStart == startPoint);
                  segments[1].GetStartDisplayInfo(out flattenedStart2, out dir2, out anglePointStart2, segments[1].OriginalPointStart == startPoint);

                  if (segments[0].Opposite)
                  {
                    // A fitting segment marked Opposite has its whole flattened length skipped at
                    // the start of the pipe line.
                    shrinkDistance1 = (segments[0].FlattenedPointEnd - segments[0].FlattenedPointStart).Length;
                  }
                  if (segments[1].Opposite)
                  {
                    shrinkDistance2 = (segments[1].FlattenedPointEnd - segments[1].FlattenedPointStart).Length;
                  }
                }

                InsulationSegment lastEndSegment1 = null;
                InsulationSegment lastEndSegment2 = null;

                if (nextElbow != null)
                {
                  Point2d flattenedEnd1, flattenedEnd2;

                  Point2d anglePointEnd1, anglePointEnd2;

                  if (IsStubInWeld(isoModel, nextElbow))
                  {
                    // !direction is passed because the closing stub-in is reached from the
                    // opposite side of the walk.
                    var stubwelds = FindInsulationSegmentAtTapWeld(context, nextElbow, lastComponent, !direction);

                    flattenedEnd1 = stubwelds[0].FlattenedPointStart;
                    flattenedEnd2 = stubwelds[1].FlattenedPointStart;

                    lenClip1 = 0;
                    lenClip2 = 0;

                    // The end points are paired so that each start-to-end vector is the more
                    // parallel choice. Example: starts (0,1) and (0,-1), ends (10,-1) and (10,1).
                    // The straight pairing gives (10,-2)·(10,2) = 96 and the crossed pairing gives
                    // (10,0)·(10,0) = 100; since 96 < 100 the ends are swapped.
                    if ((flattenedEnd1 - flattenedStart1).DotProduct(flattenedEnd2 - flattenedStart2) <
                      (flattenedEnd2 - flattenedStart1).DotProduct(flattenedEnd1 - flattenedStart2))
                    {
                      Util.Swap(ref flattenedEnd1, ref flattenedEnd2);
                      lastEndSegment1 = stubwelds[1];
                      lastEndSegment2 = stubwelds[0];
                    }
                    else
                    {
                      lastEndSegment1 = stubwelds[0];
                      lastEndSegment2 = stubwelds[1];
                    }

                    // The straight flattened distance between the paired points is the most each
                    // line may draw across the whole stretch.
                    leftLen1 = (flattenedEnd1 - flattenedStart1).Length;
                    leftLen2 = (flattenedEnd2 - flattenedStart2).Length;
                    dir1 = flattenedEnd1 - flattenedStart1;
                    dir2 = flattenedEnd2 - flattenedStart2;
                    Vector3d vec;
                    if (Util.IsOlet(lastComponent.Representation))
                    {
                      ThreePortFitting lastOlet = lastComponent.Representation as ThreePortFitting;                      
                      vec = direction
                        ? lastOlet.Branch1 - nextElbow.Representation.Start
                        : nextElbow.Representation.Start - lastOlet.Branch1;
                    }
                    else
                    {
                      vec = direction
                        ? lastComponent.Representation.End - nextElbow.Representation.Start
                        : lastComponent.Representation.Start - nextElbow.Representation.Start;
                    }                       
                    
                    // This length is used as PipeLen for the last component of the branch in
                    // ProcessAllPipesConnectedWithElbow.
                    pipelenend = vec.Length;
                    endPoint = (Point3d)nextElbow.Representation.Start;
                  }
                  else
                  {
                    var endSegs = FindInsulationSegmentAtElbowPoint(context, nextElbow, endPoint);

                    endSegs[0].GetEndDisplayInfo(out flattenedEnd1, out anglePointEnd1, endSegs[0].OriginalPointStart == endPoint);
                    endSegs[1].GetEndDisplayInfo(out flattenedEnd2, out anglePointEnd2, endSegs[1].OriginalPointStart == endPoint);

                    // Here the angle points are swapped together with the end points, and
                    // EndSwaped records the swap for CorrectElbowInsulationForLargeDistance.
                    bool endSwaped = false;
                    if ((flattenedEnd1 - flattenedStart1).DotProduct(flattenedEnd2 - flattenedStart2) <
                      (flattenedEnd2 - flattenedStart1).DotProduct(flattenedEnd1 - flattenedStart2))
                    {
                      Util.Swap(ref flattenedEnd1, ref flattenedEnd2);
                      Util.Swap(ref anglePointEnd1, ref anglePointEnd2);
                      lastEndSegment1 = endSegs[1];
                      lastEndSegment2 = endSegs[0];
                      endSwaped = true;
                    }
                    else
                    {
                      lastEndSegment1 = endSegs[0];
                      lastEndSegment2 = endSegs[1];
                    }

                    leftLen1 = (flattenedEnd1 - flattenedStart1).Length;
                    leftLen2 = (flattenedEnd2 - flattenedStart2).Length;

                    ElbowBranchDescribleInfo info = new ElbowBranchDescribleInfo()
                    {
                      StartSegs = segments,
                      EndSegs = endSegs,
                      EndSwaped = endSwaped,
                      AnglePointStart1 = anglePointStart1,
                      AnglePointStart2 = anglePointStart2,
                      AnglePointEnd1 = anglePointEnd1,
                      AnglePointEnd2 = anglePointEnd2,
                    };

                    CorrectElbowInsulationForLargeDistance(
                      info,
                      ref leftLen1, ref leftLen2,
                      ref flattenedStart1, ref flattenedEnd1,
                      ref flattenedStart2, ref flattenedEnd2);

                    // The directions are taken only after the correction, because that step may
                    // have moved the start and end points.
                    dir1 = flattenedEnd1 - flattenedStart1;
                    dir2 = flattenedEnd2 - flattenedStart2;

                    if (endSegs[0].Opposite)
                    {
                      // An Opposite end segment's flattened length counts toward the total scaled
                      // length but is not drawn as pipe insulation.
                      lenClip1 = (endSegs[0].FlattenedPointEnd - endSegs[0].FlattenedPointStart).Length;
                    }
                    if (endSegs[1].Opposite)
                    {
                      lenClip2 = (endSegs[1].FlattenedPointEnd - endSegs[1].FlattenedPointStart).Length;
                    }
                  }

                  double dis1Flattened1Elbow = (endPoint - startPoint).Length;
                  double dis1Flattened1EndSegs = (leftLen1 + shrinkDistance1) + lenClip1;
                  double dis2Flattened1EndSegs = (leftLen2 + shrinkDistance2) + lenClip2;
                  scale1 = dis1Flattened1EndSegs / dis1Flattened1Elbow;
                  scale2 = dis2Flattened1EndSegs / dis1Flattened1Elbow;
                }

                // This object carries running state across the branch's pipes:
                // GenerateInsulationForPipe updates the left lengths, the shrink distances, the
                // directions and DirOfPipe, and its caller moves the flattened starts forward
                // after each pipe.
                PipeInsulationCreateInfoEx createInfo = new PipeInsulationCreateInfoEx()
                {
                  
                  LeftLen1 = leftLen1,
                  LeftLen2 = leftLen2,
                  ShrinkDistanceStart1 = shrinkDistance1,
                  ShrinkDistanceStart2 = shrinkDistance2,
                  FlattenedStart1 = flattenedStart1,
                  FlattenedStart2 = flattenedStart2,
                  FlattenedDir1 = dir1,
                  FlattenedDir2 = dir2,
                  Scale1 = scale1,
                  Scale2 = scale2,
                  DirOfPipe = direction,
                  LastEndSegment1 = lastEndSegment1,
                  LastEndSegment2 = lastEndSegment2,
                  BranchComps = branchComps,
                  StartSegs = segments,
                  TapWeldPipeLengthFlattened = pipelenflattened,
                  TapWeldPipeLengthStart = pipelen,
                  TapWeldPipeLengthEnd = pipelenend,
                };

                // pipeLike and lastComponent are passed so the first and last components of the
                // stretch can receive the tap-weld lengths.
                ProcessAllPipesConnectedWithElbow(context, createInfo, pipeLike, lastComponent);
              }
            }
          }
        }
      }

      // Removing every claimed member only after all fittings are handled keeps the IsAllNotIn
      // check above working for stretches met again from another fitting.
      foreach (HashSet<IsoComponent> ik in branches)
      {
        foreach (IsoComponent tmpCom in ik)
        {
          if (context.PipeLikes.Contains(tmpCom))
          {
            context.PipeLikes.Remove(tmpCom);
          }
        }
      }
    }

    /// <summary>
    /// Insulates each pipe of one stretch in branch order, placing the pieces end to end: each
    /// pipe's flattened end points become the next pipe's start points. Only components still in
    /// PipeLikes with non-zero length, or olets, are drawn. Sibling links run from the start
    /// fitting's segments through every pipe's segment pairs to the end fitting's segments, so
    /// ProcessLayerName can follow each offset line as one chain.
    /// </summary>
    private void ProcessAllPipesConnectedWithElbow(
      InsulationContext context,
      PipeInsulationCreateInfoEx info,
      IsoComponent originalStartCom,
      IsoComponent originalEndCom
      )
    {
      Point2d endPoint1, endPoint2;
      InsulationSegment prevSegment1 = info.StartSegs[0];
      InsulationSegment prevSegment2 = info.StartSegs[1];
      IsoComponent newComp;
      // BuildBranch can list the starting component more than once, so this set keeps a pipe from
      // being drawn twice.
      var processedComponents = new HashSet<IsoComponent>();

      foreach (var comp in info.BranchComps)
      {
        if (context.PipeLikes.Contains(comp))
        {
          PipeRunComponent pipe = comp.Representation as PipeRunComponent;

          if (pipe.Length != 0 || Util.IsOlet(pipe))
          {
            if (!processedComponents.Contains(comp))
            {
              processedComponents.Add(comp);
              // A zero PipeLen tells GenerateInsulationForPipe to use the pipe's own length; only
              // the first and last components of a stub-in stretch get a tap-weld length instead.
              info.PipeLen = 0;
              info.PipeLenFlattened = 0;
              if (comp == originalStartCom)
              {
                info.PipeLenFlattened = info.TapWeldPipeLengthFlattened;
                info.PipeLen = info.TapWeldPipeLengthStart;
              }
              else if (comp == originalEndCom)
              {
                info.PipeLen = info.TapWeldPipeLengthEnd;
              }


              info.Comp = comp;
              newComp = GenerateInsulationForPipe(context, info, out endPoint1, out endPoint2);

              context.Model.Add(newComp);
              info.FlattenedStart1 = endPoint1;
              info.FlattenedStart2 = endPoint2;
              Insulation insulation = newComp.Model as Insulation;
              if (insulation.Segs.Count >= 2)
              {
                prevSegment1.BindSibling(insulation.Segs[0]);
                prevSegment2.BindSibling(insulation.Segs[1]);
                prevSegment1 = insulation.Segs[insulation.Segs.Count - 2];
                prevSegment2 = insulation.Segs[insulation.Segs.Count - 1];
              }
              if (insulation.Segs.Count > 2)
              {
                // This chains a pipe's inner pairs to each other. Example: with four segments, i =
                // 2 binds Segs[2] to Segs[0] and Segs[3] to Segs[1].
                for (int i = 2; i < insulation.Segs.Count - 1; i += 2)
                {
                  insulation.Segs[i].BindSibling(insulation.Segs[i - 2]);
                  insulation.Segs[i + 1].BindSibling(insulation.Segs[i - 1]);
                }
              }
            }
          }
        }
      }
      // When the stretch closes at a fitting, its paired end segments are joined to the last drawn
      // pipe segments, which completes the chain on each line.
      if (null != info.LastEndSegment1 && null != info.LastEndSegment2)
      {
        info.LastEndSegment1.BindSibling(prevSegment1);
        info.LastEndSegment2.BindSibling(prevSegment2);

      }
    }

    /// <summary>
    /// Runs the stages in a fixed order that the code depends on. Elbow-likes must fill
    /// MapElbowInsulation and PipeLikes before branch processing; branch processing must claim its
    /// pipes before ProcessPipeLikes; layer naming needs every segment to exist; and filtering
    /// comes last. The model is returned unchanged when offset-line insulation is off or when no
    /// pipe run has insulation or heat tracing.
    /// </summary>
    public override IsoModel ProcessIsoModel(IsoModel isoModel)
    {

      if (!Controller.Config.Settings.DefaultTheme.Insulation.UseOffsetLineInsulation)
        return isoModel;

      var insulationApplyingPipeRuns = isoModel
        .Components.Where(C => C.Model is PipeRunComponent)
        .Select(MC => MC.Model as PipeRunComponent)
        .Where(PC => PC.HasInsulation || PC.HasHeatTracing).Count();

      if (insulationApplyingPipeRuns == 0)
        return isoModel;


      // The context creates the flattening utility and reads the offset distance and layer names
      // from configuration once, for all stages.
      InsulationContext context = new InsulationContext(isoModel, _log, Controller);

      try
      {
        ProcessElbowLikes(context);

        ProcessPipeLikesConnectedWithElbows(context);

        ProcessPipeLikes(context);

        ProcessLayerName(context);

        // This runs on the original model reference, the same object the stages added insulation
        // components to through context.Model.
        FilterOutInlineFitting(isoModel);
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        // Do clean
        // DO NOT forget to clean the Flatten's AcDbEntity Memroy.
        context.Reset();
      }
      return isoModel;
    }

    /// <summary>
    /// Marks insulation whose attached component does not match a type filter. The default
    /// expression admits pipes, elbows, bends, crosses, olets and tees, and a non-empty filter from
    /// configuration replaces it. Matching insulation is only flagged with IsFilterOut; it stays in
    /// the model.
    /// </summary>
    private void FilterOutInlineFitting(IsoModel isoModel)
    {
      Autodesk.ProcessPower.Iso.Config.IsoFilter filter = new Autodesk.ProcessPower.Iso.Config.IsoFilter();
      filter.Name = "InsulationShowFor";
      filter.Filter = "Type LIKE 'Pipe*' OR Type LIKE 'Elbow*' OR Type LIKE 'Bend*' OR Type LIKE 'Cross*' OR Type='Olet' OR Type LIKE 'Tee*'";

      if (!string.IsNullOrEmpty(this.Controller.Config.Settings.DefaultTheme.Insulation.Filter))
      {
        filter.Filter = this.Controller.Config.Settings.DefaultTheme.Insulation.Filter;
      }

      IEnumerable<IsoComponent> components = isoModel.FilterComponents(filter);

      foreach (IsoComponent component in isoModel.Components)
      {
        if (component.Representation is Insulation)
        {
          Insulation tmpInsulation = component.Representation as Insulation;

          if (!components.Contains(tmpInsulation.AttachedComponent))
          {
            tmpInsulation.IsFilterOut = true;
          }
        }
      }
    }

    /// <summary>
    /// Returns the segments that share an endpoint with seg within fuzzy tolerance, testing all
    /// four start and end combinations, so pieces that touch are found regardless of how each one
    /// is oriented.
    /// </summary>
    private static IEnumerable<InsulationSegment> FindSlibingSegs(IEnumerable<InsulationSegment> allSegs, InsulationSegment seg)
    {
      return allSegs.Where(s =>
        Util.FuzzyZero((s.FlattenedPointStart - seg.FlattenedPointStart).Length) ||
        Util.FuzzyZero((s.FlattenedPointEnd - seg.FlattenedPointStart).Length) ||
        Util.FuzzyZero((s.FlattenedPointStart - seg.FlattenedPointEnd).Length) ||
        Util.FuzzyZero((s.FlattenedPointEnd - seg.FlattenedPointEnd).Length));
    }

    /// <summary>
    /// Draws the pipe-likes that no branch claimed. Each one with positive length gets two parallel
    /// segments, offset to either side by GetOffset and flattened, and bound as each other's other
    /// side. Each new segment is also bound as a sibling to any earlier segment from this method
    /// that it touches. Only segments made here are searched, not fitting segments. Zero-length
    /// components get no insulation, and PipeLikes is emptied at the end.
    /// </summary>
    private static void ProcessPipeLikes(InsulationContext context)
    {
      List<InsulationSegment> segs = new List<InsulationSegment>();

      foreach (IsoComponent comp in context.PipeLikes)
      {
        if (comp.Representation.Length > 0)
        {
          Component pipeLike = comp.Representation;
          Point3d start = pipeLike.Start.Point;
          Point3d end = pipeLike.End.Point;
          // GetOffset scales the 3D offset so the flattened lines appear InsulationDistance apart
          // from the pipe axis.
          Vector3d offset = GetOffset(pipeLike.XAxis, pipeLike.NormalVector.GetNormal(), context.InsulationDistance, context.Flatten);
          Point2d p1 = context.Flatten.GetXY2D(start + offset);
          Point2d p2 = context.Flatten.GetXY2D(end + offset);
          Point2d p3 = context.Flatten.GetXY2D(start - offset);
          Point2d p4 = context.Flatten.GetXY2D(end - offset);

          Insulation insulation = new Insulation() { AttachedComponent = comp };
          InsulationSegment seg1, seg2;

          seg1 = new InsulationSegment(p1, p2, false);
          insulation.Segs.Add(seg1);

          seg2 = new InsulationSegment(p3, p4, false);
          insulation.Segs.Add(seg2);

          seg2.BindOtherSide(seg1);

          // Check for the heat tracing & dis wash insulations.
          foreach (InsulationSegment s in FindSlibingSegs(segs, seg1))
          {
            s.BindSibling(seg1);
          }

          foreach (InsulationSegment s in FindSlibingSegs(segs, seg2))
          {
            s.BindSibling(seg2);
          }

          segs.Add(seg1);
          segs.Add(seg2);
          context.Model.Add(new IsoComponent(insulation));
        }
      }

      context.PipeLikes.Clear();
    }

    /// <summary>
    /// Returns the segments of a fitting's insulation that start or end exactly at pt. The list is
    /// empty when the fitting has no recorded insulation, and callers index [0] and [1] directly.
    /// </summary>
    private static List<InsulationSegment> FindInsulationSegmentAtElbowPoint(InsulationContext context, IsoComponent elbow, Point3d pt)
    {
      var outputSegments = new List<InsulationSegment>();

      if (context.MapElbowInsulation.ContainsKey(elbow))
      {
        IsoComponent img = context.MapElbowInsulation[elbow];
        Insulation insulation = img.Model as Insulation;

        outputSegments.AddRange(insulation.Segs.Where(
          seg => seg.OriginalPointStart == pt || seg.OriginalPointEnd == pt));
      }

      return outputSegments;
    }

    /// <summary>
    /// Picks two of the three stub-in segments made by GenerateInsulationForStubIn: index 0 lies on
    /// the stub axis, and indices 1 and 2 are the offset-line corners that carry a shrink length.
    /// </summary>
    private static List<InsulationSegment> FindInsulationSegmentAtTapWeld(InsulationContext context, IsoComponent weld, IsoComponent connectedPipe, bool direction)
    {
      var outputSegments = new List<InsulationSegment>();

      if (context.MapElbowInsulation.ContainsKey(weld))
      {
        IsoComponent img = context.MapElbowInsulation[weld];
        Insulation insulation = img.Model as Insulation;

        // we need to test if the weld stubin is pointing down
        // if the weld start point is the connected pipe start or end point
        // all, then we need to add both segments of the stubin insulation
        // otherwise we need to alternate the segment we add between start/end points of

        if (weld.Model.Start == (Point3d)connectedPipe.Model.Start ||
          weld.Model.Start == (Point3d)connectedPipe.Model.End)
        {
          outputSegments.Add(insulation.Segs[1]);
          outputSegments.Add(insulation.Segs[2]);
        }
        else
        {
          outputSegments.Add(insulation.Segs[0]);
          outputSegments.Add(direction ?
            insulation.Segs[1] : insulation.Segs[2]);
        }


      }

      return outputSegments;
    }


    /// <summary>
    /// Finds the closest pair of ports between two components, returning the point on `from` first.
    /// The run ports are tried first, then Branch1 of a three-port fitting, then Branch2 of a
    /// four-port fitting. The search stops early once a fuzzy-zero distance is found. Ties keep the
    /// earlier pair because the comparison is strict.
    /// </summary>
    private static Tuple<Point3d, Point3d> FindElbowConnectPoint(IsoComponent from, IsoComponent to)
    {
      Component component1 = from.Representation;
      Component component2 = to.Representation;

      List<Tuple<Point3d, Point3d>> PointsList = new List<Tuple<Point3d, Point3d>>()
      {
        new Tuple<Point3d, Point3d>(component1.Start.Point, component2.Start.Point),
        new Tuple<Point3d, Point3d>(component1.End.Point, component2.Start.Point),
        new Tuple<Point3d, Point3d>(component1.Start.Point, component2.End.Point),
        new Tuple<Point3d, Point3d>(component1.End.Point, component2.End.Point),
      };

      // The first pair seeds the minimum; checking it again in the loop changes nothing.
      var pt1 = PointsList[0];

      double dLen = (pt1.Item2 - pt1.Item1).Length;

      foreach (var pt in PointsList)
      {
        var vec = pt.Item2 - pt.Item1;
        if (vec.Length < dLen)
        {
          pt1 = pt;
          dLen = vec.Length;
        }

        if (Util.FuzzyZero(dLen))
        {
          break;
        }
      }

      // Check the connected component's branch
      // 避免管线与Tee弯头的Branch相连
      if (component1 is ThreePortFitting && !Util.FuzzyZero(dLen))
      {
        var p3 = component1 as ThreePortFitting;

        var pointsList3 = new List<Tuple<Point3d, Point3d>>()
        {
          new Tuple<Point3d, Point3d>(p3.Branch1.Point, component2.Start.Point),
          new Tuple<Point3d, Point3d>(p3.Branch1.Point, component2.End.Point)
        };

        foreach (var pt in pointsList3)
        {
          var vec = pt.Item2 - pt.Item1;
          if (vec.Length < dLen)
          {
            pt1 = pt;
            dLen = vec.Length;
          }

          if (Util.FuzzyZero(dLen))
          {
            break;
          }
        }

        // This Branch2 check is nested, so it runs only when component1 also passed the
        // ThreePortFitting test above.
        if (component1 is FourPortFitting && !Util.FuzzyZero(dLen))
        {
          var p4 = component1 as FourPortFitting;

          var pointsList4 = new List<Tuple<Point3d, Point3d>>()
        {
          new Tuple<Point3d, Point3d>(p4.Branch2.Point, component2.Start.Point),
          new Tuple<Point3d, Point3d>(p4.Branch2.Point, component2.End.Point)
        };

          foreach (var pt in pointsList4)
          {
            var vec = pt.Item2 - pt.Item1;
            if (vec.Length < dLen)
            {
              pt1 = pt;
              dLen = vec.Length;
            }

            if (Util.FuzzyZero(dLen))
            {
              break;
            }
          }
        }
      }
      return new Tuple<Point3d, Point3d>(pt1.Item1, pt1.Item2);
    }

    /// <summary>
    /// Collects the components of a branch that lie past `from` in one direction, starting at
    /// nextComp. Only the first branch holding both `from` and nextComp is used, and nextComp must
    /// sit right after `from` (direction true) or right before it (false); otherwise the list is
    /// empty. The walk stops at a non-olet elbow or a stub-in weld, which is returned as nextElbow,
    /// or at a tap weld or the branch end, which leave nextElbow null. Example: branch [A, P1, P2,
    /// B] from A with P1 and true gives [P1, P2] and nextElbow B.
    /// </summary>
    private static List<IsoComponent> BuildBranch(IsoModel isoModel, IsoComponent from, IsoComponent nextComp, out IsoComponent nextElbow, bool direction)
    {
      var bodyComponents = new List<IsoComponent>();
      nextElbow = null;

      var bodies = isoModel.Find(RelationType.BranchMembership).ToList();

      foreach (var body in bodies)
      {
        var branchModel = body.Model as Branch;
        var hasFrom = branchModel.OrderedComponents.Contains(from.Model);
        var hasNext = branchModel.OrderedComponents.Contains(nextComp.Model);
        if (hasFrom && hasNext)
        {
          int iCount = branchModel.OrderedComponents.Count();
          // If `from` is not in the ordered list, j ends at iCount and both adjacency checks below
          // fail.
          int j = 0;
          for (; j < iCount; j++)
          {
            if (branchModel[j] == from.Model)
            {
              break;
            }
          }

          var hasNextToNext = direction && j < iCount - 1 && branchModel[j + 1] == nextComp.Model;
          var hasPrevToNext = (!direction) && j > 0 && branchModel[j - 1] == nextComp.Model;
          if (hasNextToNext)
          {
            while (true)
            {
              j++;
              if (j >= iCount)
                break;
              var elem = branchModel[j];
              var iso = Util.GetIsoComponent(isoModel, elem, ModelType.Unknown);
              if ((elem is Elbow && !Util.IsOlet(elem)) || IsStubInWeld(isoModel, iso))
              {
                nextElbow = iso;
                break;
              }
              else if (Util.IsTapWeld(iso, isoModel))
              {
                break;
              }
              else
              {
                // Components already collected are skipped, except `from` itself, which may be
                // added again.
                if (!(bodyComponents.Contains(iso)) || (iso == from))
                {
                  bodyComponents.Add(iso);
                }
              }
            }
            break;
          }
          else if (hasPrevToNext)
          {
            while (true)
            {
              j--;
              if (j < 0)
                break;
              var elem = branchModel[j];
              var iso = Util.GetIsoComponent(isoModel, elem, ModelType.Unknown);
              if ((elem is Elbow && !Util.IsOlet(elem)) || IsStubInWeld(isoModel, iso))
              {
                nextElbow = iso;
                break;
              }
              else if (Util.IsTapWeld(iso, isoModel))
              {
                break;
              }
              else
              {
                if (!(bodyComponents.Contains(iso)) || (iso == from))
                {
                  bodyComponents.Add(iso);
                }
              }
            }
            break;
          }
          else
          {
            break;
          }
        }
      }

      return bodyComponents;
    }

    /// <summary>
    /// Builds one pipe's insulation as a pair of flattened lines. Each line runs from its current
    /// flattened start along its direction for a length chosen as follows: the 3D length times the
    /// scale when scales are set, otherwise the flattened pipe length or the tap-weld length. That
    /// length is then reduced by any pending start shrink and capped by the remaining left length.
    /// The line end points are returned so the next pipe can continue from them. A Pipe with gaps
    /// is split where a crossing component interrupts it.
    /// </summary>
    private IsoComponent GenerateInsulationForPipe(
      InsulationContext context, PipeInsulationCreateInfo info,
      out Point2d endPoint1, out Point2d endPoint2)
    {
      List<InsulationSegment> segs = new List<InsulationSegment>();
      var pipe = info.Comp.Representation as PipeRunComponent;
      endPoint1 = info.FlattenedStart1;
      endPoint2 = info.FlattenedStart2;

      var viewDir = Controller.Config.Settings.View.Direction;
      Vector3d xNormal = pipe.NormalVector.GetNormal();
      // Rotating the pipe axis a quarter turn about its normal gives the side direction for the
      // offset; Util.Get3dOffset then adjusts it for the configured view direction.
      Vector3d yNormal = pipe.XAxis.RotateBy(Math.PI / 2.0, xNormal).GetNormal();
      Vector3d xOffset = yNormal * context.InsulationDistance;
      xOffset = Util.Get3dOffset(context.InsulationDistance, xOffset, viewDir);

      Point3d startP = pipe.Start.Point;
      Point3d startP2 = startP + xOffset;

      Point3d endP = pipe.End.Point;
      Point3d endP2 = endP + xOffset;
      Point2d startPt1 = context.Flatten.GetXY2D(startP2); // In isogen the insulations appear in upper side.
      Point2d endPt1 = context.Flatten.GetXY2D(endP2);

      var pipelen = pipe.Length;

      // For an olet, the center-to-branch vector is used as the pipe, with its straight 3D length.
      if (Util.IsOlet(pipe))
      {
        var pipeOlet = pipe as ThreePortFitting;
        //Use vector3D.Length rather than pipe.Length(3d path length).
        //because pipe.Length could be shorter,that led to the result of mismatch to OriginalSegment.
        //when  orthogonal projecting and tangent segments.
        startP = pipeOlet.Center.Point;
        startP2 = startP + xOffset;

        endP = pipeOlet.Branch1.Point;
        endP2 = endP + xOffset;

        startPt1 = context.Flatten.GetXY2D(startP2); // In isogen the insulations appear in upper side.
        endPt1 = context.Flatten.GetXY2D(endP2);
        var tmpVec = endP - startP;
        pipelen = tmpVec.Length;
      }

      // This finds the branch that holds the pipe; its start-to-end direction is the reference for
      // DirOfPipe.
      var newelbows = context.Model.Find(RelationType.BranchMembership).ToList();
      var bodyy = newelbows.Where(b => (b.Representation as Branch).Contains(pipe)).Select(b => b.Representation as Branch).FirstOrDefault();

      // If the branch orientation of pipeLine is the Opposite, we need to minus Insulation Distance
      var vec = pipe.End - pipe.Start;
      // DirOfPipe is flipped when the pipe runs against its branch. An olet is tested a second
      // time with its center-to-branch vector, and each failed test flips the flag again.
      if (vec.DotProduct(bodyy.End - bodyy.Start) < 0)
      {
        // Because of skewd pipe.DotProduct Results should < 0
        info.DirOfPipe = !info.DirOfPipe;
      }

      if (Util.IsOlet(pipe))
      {
        vec = endP - startP;
        if (vec.DotProduct(bodyy.End - bodyy.Start) < 0)
        {
          // Because of skewd pipe.DotProduct Results should < 0
          info.DirOfPipe = !info.DirOfPipe;
        }
      }

      if (info.FlattenedDir1.IsZeroLength())
      {
        info.FlattenedDir1 = info.DirOfPipe ? endPt1 - startPt1 : startPt1 - endPt1;
      }

      if (info.FlattenedDir2.IsZeroLength())
      {
        info.FlattenedDir2 = info.DirOfPipe ? endPt1 - startPt1 : startPt1 - endPt1;
      }

      // Get the leftLen ,flattened Line 
      // calc with scale.
      
      double len1, len2;
      // Example: a pipe 4 long with Scale1 = 2.0 and PipeLen 0 gives len1 = 8; with a tap-weld
      // PipeLen of 3 instead, len1 = 6.
      if (info.Scale1 >= 0 && info.Scale2 >= 0)
      {
        Debug.Assert(info.PipeLenFlattened == 0, "The pipe is StubiN");
        if (info.PipeLen == 0)
        {
          len1 = pipelen * info.Scale1;
          len2 = pipelen * info.Scale2;
        }
        else // Should be Stubin. PipeLen = tapweld length.
        {
          len1 = info.PipeLen * info.Scale1;
          len2 = info.PipeLen * info.Scale2;
        }
      }
      else
      {
        if (info.PipeLenFlattened == 0)
        {
          len1 = (endPt1 - startPt1).Length;
          len2 = len1;
        }
        else
        {
          len1 = len2 = info.TapWeldPipeLengthFlattened;
        }
      }
      
      if (info.ShrinkDistanceStart1 > 0)
      {
        // The area need to be ignoored.
        double shrink = Math.Min(len1, info.ShrinkDistanceStart1);
        info.ShrinkDistanceStart1 -= shrink;
        len1 -= shrink;
      }
      if (info.ShrinkDistanceStart2 > 0)
      {
        // The area need to be ignoored.
        double shrink = Math.Min(len2, info.ShrinkDistanceStart2);
        info.ShrinkDistanceStart2 -= shrink;
        len2 -= shrink;
      }

      // A negative left length, such as the -1 flag, never caps. After the subtraction it becomes
      // more negative (for example -1 - 5 = -6), so it stays uncapped for later pipes.
      if (info.LeftLen1 < len1 && info.LeftLen1 >= 0)
      {
        len1 = info.LeftLen1;
      }
      if (info.LeftLen2 < len2 && info.LeftLen2 >= 0)
      {
        len2 = info.LeftLen2;
      }
      info.LeftLen1 -= len1;
      info.LeftLen2 -= len2;
      // The end points are offset from the current flattened starts, not from the pipe's own
      // projected points, so consecutive pipes join without gaps.
      endPoint1 = info.FlattenedStart1 + info.FlattenedDir1.GetNormal() * len1;
      endPoint2 = info.FlattenedStart2 + info.FlattenedDir2.GetNormal() * len2; // shrinkDistance0 need to be flattened

      Pipe pipeNormal = pipe as Pipe;
      if (pipeNormal != null && pipeNormal.Gaps.Count() > 0)
      {
        var xAxis = pipe.XAxis;
        var xAxisNormal = xAxis.GetNormal();
        Vector2d flattenedXAxisNormal = context.Flatten.GetVector2D(xAxisNormal).GetNormal();

        Point2d firstStart = info.FlattenedStart1;
        Point2d secondStart = info.FlattenedStart2;
        Point2d firstEnd = endPoint1;
        Point2d secondEnd = endPoint2;


        for (int i = 0; i < pipeNormal.Gaps.Count(); i++)
        {
          PipeGap gap = pipeNormal.Gaps.ElementAt(i);
          // A gap that reaches past the pipe's length is skipped.
          if ((gap.StartOffset + gap.Length) > pipeNormal.Length)
            continue;

          PipeGap nextGap = null;
          if (i + 1 < pipeNormal.Gaps.Count())
          {
            nextGap = pipeNormal.Gaps.ElementAt(i + 1);
          }

          if (null != gap.Another)
          {
            var anotherXAxis = ((Component)gap.Another).XAxis;
            var flattenedAnotherXAxisNormal = context.Flatten.GetVector2D(anotherXAxis).GetNormal();

            // Along the crossing component, the insulation lines lie d / sin(alpha) from the
            // intersection point, where d is InsulationDistance. Example: alpha = 90° gives d, and
            // alpha = 30° gives 2d. The sign is dropped, and InsulationGap is added to form the
            // clearance along the pipe axis.
            var alpha = flattenedAnotherXAxisNormal.GetAngleTo(flattenedXAxisNormal);
            var distance2PointOfLine = context.InsulationDistance / Math.Sin(alpha);
            if (distance2PointOfLine < 0)
            {
              distance2PointOfLine = -distance2PointOfLine;
            }
            var weldStubInLen = distance2PointOfLine + context.InsulationGap;

            Vector2d weldStubInVec = flattenedXAxisNormal * weldStubInLen;


            var processPt1 = context.Flatten.GetXY2D(gap.IntersectPoint) + flattenedAnotherXAxisNormal * distance2PointOfLine;
            var processPt2 = context.Flatten.GetXY2D(gap.IntersectPoint) - flattenedAnotherXAxisNormal * distance2PointOfLine;

            Vector2d cross1 = (firstEnd - info.FlattenedStart1).GetNormal();
            var tmpVec = processPt1 - info.FlattenedStart1;
            var dot = cross1.DotProduct(tmpVec.GetNormal());
            if (!Util.FuzzyEqual(dot, 1) && !Util.FuzzyEqual(dot, -1))
            {
              Util.Swap(ref processPt1, ref processPt2);
            }

            tmpVec = processPt1 - info.FlattenedStart1;
            dot = flattenedXAxisNormal.DotProduct(tmpVec.GetNormal());
            // dir is the sign that moves from a crossing point back toward the line start along
            // the flattened pipe axis, so each line stops short of the crossing and resumes past
            // it.
            int dir = 1;
            if (dot < 0)
            {
              dir = -1;
            }

            var stubInStartPt1 = processPt1 - weldStubInVec * dir;
            InsulationSegment processSeg1;
            processSeg1 = CreateInsulationSegmentForPipeLike(firstStart, stubInStartPt1);
            segs.Add(processSeg1);
            firstStart = processPt1 + weldStubInVec * dir;

            var stubInStartPt2 = processPt2 - weldStubInVec * dir;
            InsulationSegment processSeg2 = CreateInsulationSegmentForPipeLike(secondStart, stubInStartPt2);
            segs.Add(processSeg2);
            secondStart = processPt2 + weldStubInVec * dir;

            processSeg1.BindOtherSide(processSeg2);

            if (nextGap == null)
            {
              InsulationSegment seg1, seg2;
              Vector2d vecX = endPoint1 - firstStart;
              Vector2d vecY = endPoint2 - secondStart;
              dot = cross1.DotProduct(vecX);
              if (dot < 0)
              {
                firstStart = endPoint1;
              }
              seg1 = CreateInsulationSegmentForPipeLike(firstStart, endPoint1);

              dot = cross1.DotProduct(vecY);
              if (dot < 0)
              {
                secondStart = endPoint2;
              }
              seg2 = CreateInsulationSegmentForPipeLike(secondStart, endPoint2);

              segs.Add(seg1);
              segs.Add(seg2);
              seg1.BindOtherSide(seg2);
            }
          }
          else
          {
            // A gap with no crossing component creates segments only when it is the last gap, and
            // then it draws from the current starts to the ends.
            if (nextGap == null)
            {
              InsulationSegment seg1, seg2;

              seg1 = CreateInsulationSegmentForPipeLike(firstStart, firstEnd);
              segs.Add(seg1);

              seg2 = CreateInsulationSegmentForPipeLike(secondStart, secondEnd);
              segs.Add(seg2);
              seg1.BindOtherSide(seg2);
            }
          }
        }
      }
      else
      {
        InsulationSegment seg1, seg2;

        seg1 = CreateInsulationSegmentForPipeLike(info.FlattenedStart1, endPoint1);
        segs.Add(seg1);

        seg2 = CreateInsulationSegmentForPipeLike(info.FlattenedStart2, endPoint2);
        segs.Add(seg2);
        seg1.BindOtherSide(seg2);
      }

      Insulation insulation = new Insulation()
      {
        Segs = segs,
        AtachedToElbow = false,
        AttachedComponent = info.Comp
      };
      return new IsoComponent(insulation);
    }

    /// <summary>
    /// Makes the corner insulation where a stub pipe meets a header pipe at a connector. A branch
    /// that ends at the connector gives one ray, placed first; a branch passing through gives two
    /// rays, one in each direction. With the two attached pipes of a stub-in this orders the rays
    /// as stub, then header in both directions. After projection to the view plane, offset lines
    /// around the stub and the header meet at three points. Each point becomes a zero-length
    /// segment marked Opposite and IsForStubIn, and the three are bound as each other's other
    /// sides.
    /// </summary>
    private IsoComponent GenerateInsulationForStubIn(InsulationContext context, IsoComponent comp)
    {
      var stubin = comp.Representation as Connector;
      var neighbors = context.Model.FindRelated(RelationType.PipeAttachedToPipeRun,
        comp).ToList();
      var pipes = neighbors.Select(
          p => p.Representation as PipeRunComponent).ToList();
      var bodies = context.Model.Find(RelationType.BranchMembership).ToList();
      List<Ray3d> vecs = new List<Ray3d>();

      foreach (var pipe in pipes)
      {
        var body = bodies.Where(
          b => (b.Representation as Branch).Contains(pipe)).Select(b => b.Representation as Branch).FirstOrDefault();

        if (body.Start == (Point3d)stubin.Start)
        {
          vecs.Insert(0, new Ray3d(
            (Point3d)stubin.Start,
            body.End - stubin.Start));
        }
        else if (body.End == (Point3d)stubin.Start)
        {
          vecs.Insert(0, new Ray3d(
           (Point3d)stubin.Start,
           body.Start - stubin.Start));
        }
        else
        {
          vecs.Add(new Ray3d(
            (Point3d)stubin.Start,
            body.Start - stubin.Start));

          vecs.Add(new Ray3d(
            (Point3d)stubin.Start,
            body.End - stubin.Start));
        }
      }

      var viewDir = context.Flatten.ViewDirection;
      var viewplane = new Plane(Point3d.Origin, viewDir);

      var vecs2 = vecs.Select(pipeVec => OrthoProjectTo(pipeVec, viewplane)).ToList();

      // Two rays or fewer, for example when both branches end at the connector, give no corner
      // geometry, and null is returned.
      if (vecs2.Count <= 2)
        return null;

      // calculate the insulation line
      var tmpVec = vecs2[0].Direction;
      tmpVec = tmpVec.GetPerpendicularVector();
      var offset1 = tmpVec.GetNormal() * context.InsulationDistance;

      // The stub's offset is oriented toward the ray at index 2, and the header's offset toward
      // the stub ray.
      if (offset1.DotProduct(vecs2[2].Direction) < 0)
        offset1 = -offset1;

      var line1 = new Ray2d(vecs2[0].StartPoint + offset1, vecs2[0].Direction).GetLine();
      var line2 = new Ray2d(vecs2[0].StartPoint - offset1, vecs2[0].Direction).GetLine();

      tmpVec = vecs2[1].Direction;
      tmpVec = tmpVec.GetPerpendicularVector();
      var offset2 = tmpVec.GetNormal() * context.InsulationDistance;

      if (offset2.DotProduct(vecs2[0].Direction) < 0)
        offset2 = -offset2;

      var line3 = new Ray2d(vecs2[1].StartPoint + offset2, vecs2[1].Direction).GetLine();
      var line4 = new Ray2d(vecs2[1].StartPoint - offset2, vecs2[1].Direction).GetLine();

      // the intersection points
      var pt1 = line1.IntersectWith(line3).FirstOrDefault();
      var pt2 = line2.IntersectWith(line3).FirstOrDefault();
      var pt3 = line4.IntersectWith(vecs2[0].GetLine()).FirstOrDefault();

      tmpVec = pt3 - vecs2[0].StartPoint;

      // This distance from the connector to pt3 along the stub axis becomes the shrink length that
      // the first stub pipe skips.
      double weldStubInLen = tmpVec.Length;

      Insulation insulation = new Insulation();
      insulation.Segs = new List<InsulationSegment>();

      var seg1 = CreateInsulationSegment((Point3d)stubin.Start, (Point3d)stubin.Start, pt3, pt3, true);
      seg1.ShrinkLength = 0;
      insulation.Segs.Add(seg1);

      var seg2 = CreateInsulationSegment((Point3d)stubin.Start, (Point3d)stubin.Start, pt1, pt1, true);
      seg2.ShrinkLength = weldStubInLen;
      insulation.Segs.Add(seg2);
      var seg3 = CreateInsulationSegment((Point3d)stubin.Start, (Point3d)stubin.Start, pt2, pt2, true);
      seg3.ShrinkLength = weldStubInLen;
      insulation.Segs.Add(seg3);

      seg1.IsForStubIn = true;
      seg2.IsForStubIn = true;
      seg3.IsForStubIn = true;

      seg2.BindOtherSide(seg3);
      seg2.BindOtherSide(seg1);
      seg3.BindOtherSide(seg1);

      insulation.AttachedComponent = comp;

      viewplane.Dispose();

      return new IsoComponent(insulation);
    }

    /// <summary>
    /// Returns a 3D offset perpendicular to the axis within the normal's plane, scaled so that once
    /// flattened it lies insulationDistance from the projected axis line. Example: if a unit offset
    /// flattens to 0.5 from that line, the result is 2 × insulationDistance long. A fuzzy-zero
    /// projected distance is treated as 1, and a zero axis is returned unchanged.
    /// </summary>
    private static Vector3d GetOffset(Vector3d axis, Vector3d normalVector, double insulationDistance, FlattenUtil flatten)
    {
      if (axis.IsZeroLength())
        return axis;

      var offsetDirection = axis.RotateBy(Math.PI / 2.0, normalVector).GetNormal();
      var startOnView = flatten.GetXY2D(Point3d.Origin + offsetDirection);
      var line = new Line2d(flatten.GetXY2D(Point3d.Origin), flatten.GetXY2D(Point3d.Origin + axis));
      var distance = line.GetDistanceTo(startOnView);

      if (Util.FuzzyZero(distance))
        distance = 1;

      return offsetDirection * (insulationDistance / distance);
    }

    /// <summary>
    /// Does the same scaling as GetOffset but returns the flattened offset vector itself, so
    /// callers can work entirely in view-plane coordinates.
    /// </summary>
    private static Vector2d Get2DOffset(Vector3d axis, Vector3d normalVector, double insulationDistance, FlattenUtil flatten)
    {
      if (axis.IsZeroLength())
        return new Vector2d(0, 0);

      var offsetDirection = axis.RotateBy(Math.PI / 2.0, normalVector).GetNormal();
      var start = flatten.GetXY2D(Point3d.Origin);
      var startOnView = flatten.GetXY2D(Point3d.Origin + offsetDirection);
      var line = new Line2d(start, flatten.GetXY2D(Point3d.Origin + axis));
      var distance = line.GetDistanceTo(startOnView);

      if (Util.FuzzyZero(distance))
        distance = 1;

      return start.GetVectorTo(startOnView) * (insulationDistance / distance);
    }

    /// <summary>
    /// Insulates a skewed elbow in view-plane 2D. On each side, lines offset from the start and end
    /// ports are extended toward the center until they meet, giving two segments per side: start to
    /// corner and corner to end. The two sides are bound as other sides, and each side's two
    /// segments as siblings. The Opposite flags come from which rays GetInsulationLineCenter had to
    /// reverse.
    /// </summary>
    private static List<InsulationSegment> GenerateInsulationSegsForSkewElbow(
      FlattenUtil flatten, Elbow elbow, double insulationDistance)
    {
      var segs = new List<InsulationSegment>();
      var viewDir = flatten.ViewDirection;
      var viewPlane = new Plane(Point3d.Origin, viewDir);
      var start = elbow.Start.Point.Convert2d(viewPlane);
      var center = elbow.Center.Point.Convert2d(viewPlane);
      var end = elbow.End.Point.Convert2d(viewPlane);
      var normVector = elbow.NormalVector;
      var xOffset = Get2DOffset(elbow.XAxis, normVector, insulationDistance, flatten);
      var yOffset = Get2DOffset(elbow.YAxis, normVector, insulationDistance, flatten);

      viewPlane.Dispose();

      var originalStart1 = start + xOffset;
      var originalEnd1 = end + yOffset;
      var result = GetInsulationLineCenter(originalStart1, originalEnd1, start, end, center);
      var seg1 = CreateInsulationSegment((Point3d)elbow.Start, (Point3d)elbow.Center, originalStart1, result.Item1, result.Item2);
      segs.Add(seg1);
      var seg2 = CreateInsulationSegment((Point3d)elbow.Center, (Point3d)elbow.End, result.Item1, originalEnd1, result.Item3);
      segs.Add(seg2);

      originalStart1 = start - xOffset;
      originalEnd1 = end - yOffset;
      result = GetInsulationLineCenter(originalStart1, originalEnd1, start, end, center);
      var seg1b = CreateInsulationSegment((Point3d)elbow.Start, (Point3d)elbow.Center, originalStart1, result.Item1, result.Item2);
      segs.Add(seg1b);
      var seg2b = CreateInsulationSegment((Point3d)elbow.Center, (Point3d)elbow.End, result.Item1, originalEnd1, result.Item3);
      segs.Add(seg2b);

      seg1.BindOtherSide(seg1b);
      seg2.BindOtherSide(seg2b);

      seg1.BindSibling(seg2);
      seg1b.BindSibling(seg2b);

      return segs;
    }

    /// <summary>
    /// Insulates a non-skewed elbow in 3D: the offset port points are extended toward the center,
    /// their intersection is the corner, and all four resulting segments are flattened afterwards.
    /// Both segments on each side take the 3D overload's single flag as Opposite.
    /// </summary>
    private static List<InsulationSegment> GenerateInsulationSegsForNonSkewElbow(FlattenUtil flatten, Elbow elbow, Vector3d offset1, Vector3d offset2)
    {
      var segs = new List<InsulationSegment>();
      var start1 = elbow.Start.Point + offset1;
      var end1 = elbow.End.Point + offset2;
      var result = GetInsulationLineCenter(start1, end1,
        elbow.Start.Point, elbow.End.Point, elbow.Center.Point);
      var intersectPt = result.Item1;

      var seg1 = CreateInsulationSegment(elbow.Start.Point,
        elbow.Center.Point, flatten.GetXY2D(start1), flatten.GetXY2D(intersectPt), result.Item2);
      segs.Add(seg1);

      var seg2 = CreateInsulationSegment(elbow.Center.Point,
        elbow.End.Point, flatten.GetXY2D(intersectPt), flatten.GetXY2D(end1), result.Item2);
      segs.Add(seg2);

      start1 = elbow.Start.Point - offset1;
      end1 = elbow.End.Point - offset2;
      result = GetInsulationLineCenter(start1, end1,
        elbow.Start.Point, elbow.End.Point, elbow.Center.Point);
      intersectPt = result.Item1;

      var seg3 = CreateInsulationSegment(elbow.Start.Point,
        elbow.Center.Point, flatten.GetXY2D(start1), flatten.GetXY2D(intersectPt), result.Item2);
      segs.Add(seg3);

      var seg4 = CreateInsulationSegment(elbow.Center.Point,
        elbow.End.Point, flatten.GetXY2D(intersectPt), flatten.GetXY2D(end1), result.Item2);
      segs.Add(seg4);

      seg1.BindOtherSide(seg3);
      seg2.BindOtherSide(seg4);

      seg1.BindSibling(seg2);
      seg3.BindSibling(seg4);

      return segs;
    }

    /// <summary>
    /// Insulates a four-port fitting as four corner paths, each of two segments, from corner points
    /// built by adding the two offsets. Each path is marked Opposite when its two offset port rays
    /// cannot meet heading toward the center. The sibling and other-side bindings pair paths that
    /// lie on opposite sides of the same port.
    /// </summary>
    private static List<InsulationSegment> GenerateInsulationSegsForFourPortFitting(
      FlattenUtil flatten, FourPortFitting p4Fitting, Vector3d offset1, Vector3d offset2)
    {
      var segs = new List<InsulationSegment>();
      var start1 = p4Fitting.Start.Point + offset1;
      var start2 = p4Fitting.Start.Point - offset1;
      var center1 = p4Fitting.Center.Point + offset1 + offset2;
      var center2 = p4Fitting.Center.Point - offset1 + offset2;

      var branch1 = p4Fitting.Branch1.Point + offset2;
      var branch4 = p4Fitting.Branch1.Point - offset2;
      var center3 = p4Fitting.Center.Point + offset1 - offset2;
      var branch2 = p4Fitting.Branch2.Point + offset2;
      var end1 = p4Fitting.End.Point + offset1;
      var end2 = p4Fitting.End.Point - offset1;
      var center4 = p4Fitting.Center.Point - offset1 - offset2;
      var branch3 = p4Fitting.Branch2.Point - offset2;

      bool shouldFlagOpp = CanInsulationLineIntersect(start1, branch1,
        p4Fitting.Start.Point, p4Fitting.Branch1.Point, p4Fitting.Center.Point);
      var seg1 = CreateInsulationSegment(flatten, p4Fitting.Start.Point,
        p4Fitting.Center.Point, start1, center1, !shouldFlagOpp);
      segs.Add(seg1);

      var seg2 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.Branch1.Point, center1, branch1, !shouldFlagOpp);
      segs.Add(seg2);

      bool shouldFlagOpp2 = CanInsulationLineIntersect(start2, branch2,
        p4Fitting.Start.Point, p4Fitting.Branch2.Point, p4Fitting.Center.Point);
      var seg3 = CreateInsulationSegment(flatten, p4Fitting.Start.Point,
        p4Fitting.Center.Point, start2, center2, !shouldFlagOpp2);
      segs.Add(seg3);

      var seg4 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.Branch2.Point, center2, branch2, !shouldFlagOpp2);
      segs.Add(seg4);

      bool shouldFlagOpp3 = CanInsulationLineIntersect(branch4, end1,
        p4Fitting.Branch1.Point, p4Fitting.End.Point, p4Fitting.Center.Point);
      var seg5 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.Branch1.Point, center3, branch4, !shouldFlagOpp3);
      segs.Add(seg5);

      var seg6 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.End.Point, center3, end1, !shouldFlagOpp3);
      segs.Add(seg6);

      bool shouldFalgOpp4 = CanInsulationLineIntersect(branch3, end2,
        p4Fitting.Branch2.Point, p4Fitting.End.Point, p4Fitting.Center.Point);
      var seg7 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.End.Point, center4, end2, !shouldFalgOpp4);
      segs.Add(seg7);

      var seg8 = CreateInsulationSegment(flatten, p4Fitting.Center.Point,
        p4Fitting.Branch2.Point, center4, branch3, !shouldFalgOpp4);
      segs.Add(seg8);

      seg1.BindOtherSide(seg3);
      seg2.BindOtherSide(seg5);
      seg6.BindOtherSide(seg7);
      seg4.BindOtherSide(seg8);

      seg1.BindSibling(seg2);
      seg5.BindSibling(seg6);
      seg3.BindSibling(seg4);
      seg8.BindSibling(seg7);

      return segs;
    }

    /// <summary>
    /// The skewed four-port version of the same layout. It works in view-plane 2D and finds each
    /// corner with GetInsulationLineCenter instead of summing offsets, so each segment can carry
    /// its own Opposite flag.
    /// </summary>
    private static List<InsulationSegment> GenerateInsulationSegsForSkewFourPortFitting(
      FlattenUtil flatten, FourPortFitting p4Fitting, double insulationDistance)
    {
      var segs = new List<InsulationSegment>();
      var viewDir = flatten.ViewDirection;
      var viewPlane = new Plane(Point3d.Origin, viewDir);
      var start = p4Fitting.Start.Point.Convert2d(viewPlane);
      var center = p4Fitting.Center.Point.Convert2d(viewPlane);
      var end = p4Fitting.End.Point.Convert2d(viewPlane);
      var branch1 = p4Fitting.Branch1.Point.Convert2d(viewPlane);
      var branch2 = p4Fitting.Branch2.Point.Convert2d(viewPlane);
      var normVector = p4Fitting.NormalVector;
      var xOffset = Get2DOffset(p4Fitting.XAxis, normVector, insulationDistance, flatten);
      var yOffset = Get2DOffset(p4Fitting.YAxis, normVector, insulationDistance, flatten);

      viewPlane.Dispose();

      var start1 = start - xOffset;
      var start2 = end - xOffset;
      var start3 = start + xOffset;
      var center1 = branch1 + yOffset;
      var center2 = end + xOffset;
      var center3 = branch1 - yOffset;
      var center4 = branch2 + yOffset;
      var end1 = branch2 - yOffset;

      var result1 = GetInsulationLineCenter(start3, center1, start, branch1, center);
      var seg1 = CreateInsulationSegment((Point3d)p4Fitting.Start, (Point3d)p4Fitting.Center,
        start3, result1.Item1, result1.Item2);
      segs.Add(seg1);
      var seg2 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.Branch1,
        result1.Item1, center1, result1.Item3);
      segs.Add(seg2);

      var result2 = GetInsulationLineCenter(center2, center3, end, branch1, center);
      var seg3 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.End,
        result2.Item1, center2, result2.Item2);
      segs.Add(seg3);
      var seg4 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.Branch1,
        result2.Item1, center3, result2.Item3);
      segs.Add(seg4);

      var result3 = GetInsulationLineCenter(start1, center4, start, branch2, center);
      var seg5 = CreateInsulationSegment((Point3d)p4Fitting.Start, (Point3d)p4Fitting.Center,
        start1, result3.Item1, result3.Item2);
      segs.Add(seg5);
      var seg6 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.Branch2,
        result3.Item1, center4, result3.Item3);
      segs.Add(seg6);

      var result4 = GetInsulationLineCenter(start2, end1, end, branch2, center);
      var seg7 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.End,
        result4.Item1, start2, result4.Item2);
      segs.Add(seg7);
      var seg8 = CreateInsulationSegment((Point3d)p4Fitting.Center, (Point3d)p4Fitting.Branch2,
        result4.Item1, end1, result4.Item3);
      segs.Add(seg8);

      seg1.BindOtherSide(seg5);
      seg2.BindOtherSide(seg4);
      seg3.BindOtherSide(seg7);
      seg6.BindOtherSide(seg8);

      seg1.BindSibling(seg2);
      seg4.BindSibling(seg3);
      seg5.BindSibling(seg6);
      seg8.BindSibling(seg7);

      return segs;
    }

    /// <summary>
    /// Insulates a three-port fitting. The run side opposite the branch is one straight segment
    /// from start to end. The branch side has two corner paths, start to branch and branch to end,
    /// each of two segments, with Opposite set when the rays cannot meet toward the center. The
    /// straight run segment is the other side of both paths.
    /// </summary>
    private static List<InsulationSegment> GenerateInsulationSegsForThreePortFitting(FlattenUtil flatten, ThreePortFitting p3Fitting, Vector3d offset1, Vector3d offset2)
    {
      var segs = new List<InsulationSegment>();
      var start1 = p3Fitting.Start.Point - offset1;
      var end1 = p3Fitting.End.Point - offset1;

      var start2 = p3Fitting.Start.Point + offset1;
      var center1 = p3Fitting.Center.Point + offset1 + offset2;
      var branch1 = p3Fitting.Branch1.Point + offset2;
      var center2 = p3Fitting.Center.Point + offset1 - offset2;
      var end2 = p3Fitting.End.Point + offset1;
      var branch2 = p3Fitting.Branch1.Point - offset2;

      var shouldFlag = CanInsulationLineIntersect(start2, branch1,
        p3Fitting.Start.Point, p3Fitting.Branch1.Point, p3Fitting.Center.Point);
      var seg1 = CreateInsulationSegment(flatten, p3Fitting.Start.Point,
        p3Fitting.Center.Point, start2, center1, !shouldFlag);
      segs.Add(seg1);

      var seg2 = CreateInsulationSegment(flatten, p3Fitting.Center.Point,
        p3Fitting.Branch1.Point, center1, branch1, !shouldFlag);
      segs.Add(seg2);

      var shouldFlag2 = CanInsulationLineIntersect(branch2, end2,
        p3Fitting.Branch1.Point, p3Fitting.End.Point, p3Fitting.Center.Point);
      var seg3 = CreateInsulationSegment(flatten, p3Fitting.Center.Point,
        p3Fitting.End.Point, center2, end2, !shouldFlag2);
      segs.Add(seg3);

      var seg4 = CreateInsulationSegment(flatten, p3Fitting.Center.Point,
        p3Fitting.Branch1.Point, center2, branch2, !shouldFlag2);
      segs.Add(seg4);

      // process two latterals
      var seg5 = CreateInsulationSegment(flatten, p3Fitting.Start.Point,
        p3Fitting.End.Point, start1, end1, false);
      segs.Add(seg5);

      seg1.BindOtherSide(seg5);
      seg3.BindOtherSide(seg5);
      seg2.BindOtherSide(seg4);

      seg1.BindSibling(seg2);
      seg4.BindSibling(seg3);

      return segs;
    }

    private static List<InsulationSegment> GenerateInsulationSegsForSkewThreePortFitting(FlattenUtil flatten, ThreePortFitting p3Fitting, double insulationDistance)
    {
      var segs = new List<InsulationSegment>();
      var viewDir = flatten.ViewDirection;
      var viewPlane = new Plane(Point3d.Origin, viewDir);
      var start = p3Fitting.Start.Point.Convert2d(viewPlane);
      var center = p3Fitting.Center.Point.Convert2d(viewPlane);
      var end = p3Fitting.End.Point.Convert2d(viewPlane);
      var branch1 = p3Fitting.Branch1.Point.Convert2d(viewPlane);
      var normVector = p3Fitting.NormalVector;
      var xOffset = Get2DOffset(p3Fitting.XAxis, normVector, insulationDistance, flatten);
      var yOffset = Get2DOffset(p3Fitting.YAxis, normVector, insulationDistance, flatten);

      viewPlane.Dispose();

      var start1 = start - xOffset;
      var end1 = end - xOffset;
      var start2 = start + xOffset;
      var center1 = branch1 + yOffset;
      var center2 = branch1 - yOffset;
      var end2 = end + xOffset;

      var result1 = GetInsulationLineCenter(start2, center1, start, branch1, center);
      var seg1 = CreateInsulationSegment((Point3d)p3Fitting.Start,
        (Point3d)p3Fitting.Center, start2, result1.Item1, result1.Item2);
      segs.Add(seg1);
      var seg2 = CreateInsulationSegment((Point3d)p3Fitting.Center,
        (Point3d)p3Fitting.Branch1, result1.Item1, center1, result1.Item3);
      segs.Add(seg2);

      var result2 = GetInsulationLineCenter(end2, center2, end, branch1, center);
      var seg3 = CreateInsulationSegment((Point3d)p3Fitting.Center, (Point3d)p3Fitting.End,
        result2.Item1, end2, result2.Item2);
      segs.Add(seg3);
      var seg4 = CreateInsulationSegment((Point3d)p3Fitting.Center, (Point3d)p3Fitting.Branch1,
        result2.Item1, center2, result2.Item3);
      segs.Add(seg4);

      // process two latterals
      if (!p3Fitting.IsTrueWye)
      {
        // the two latCenters are on same position
        var seg5 = CreateInsulationSegment((Point3d)p3Fitting.Start, (Point3d)p3Fitting.End,
          start1, end1, false);
        segs.Add(seg5);

        seg1.BindOtherSide(seg5);
        seg3.BindOtherSide(seg5);
      }
      else
      {
        // the two latCenters are on different position
        var result3 = GetInsulationLineCenter(start1, end1, start, end, center);
        var seg5 = CreateInsulationSegment((Point3d)p3Fitting.Start, (Point3d)p3Fitting.Center,
          start1, result3.Item1, result3.Item3);
        segs.Add(seg5);

        var seg6 = CreateInsulationSegment((Point3d)p3Fitting.Center, (Point3d)p3Fitting.End,
          result3.Item1, end1, result3.Item2);
        segs.Add(seg6);

        seg5.BindSibling(seg6);
        seg5.BindOtherSide(seg1);
        seg6.BindOtherSide(seg3);
      }

      seg2.BindOtherSide(seg4);

      seg1.BindSibling(seg2);
      seg4.BindSibling(seg3);

      return segs;
    }

    /// <summary>
    /// Picks the insulation layout for a fitting by its type and by whether it is skewed; true wyes
    /// take the view-plane path even when not skewed. When the Y axis is zero, both offsets use the
    /// X axis offset. The result is marked as attached to an elbow.
    /// </summary>
    private IsoComponent GenerateInsulationForElbow(InsulationContext context, IsoComponent comp)
    {
      List<InsulationSegment> segs = null;

      var elbow = comp.Representation as Elbow;
      var normVector = elbow.NormalVector;
      var offset1 = GetOffset(elbow.XAxis, normVector, context.InsulationDistance, context.Flatten);
      var offset2 = offset1;

      if (!elbow.YAxis.IsZeroLength())
        offset2 = GetOffset(elbow.YAxis, normVector, context.InsulationDistance, context.Flatten);

      if (elbow is FourPortFitting)
      {
        if (Util.IsSkewed(elbow))
        {
          segs = GenerateInsulationSegsForSkewFourPortFitting(context.Flatten,
              elbow as FourPortFitting, context.InsulationDistance);
        }
        else
        {
          segs = GenerateInsulationSegsForFourPortFitting(context.Flatten,
                      elbow as FourPortFitting, offset1, offset2);
        }
      }
      else if (elbow is ThreePortFitting)
      {
        if (Util.IsSkewed(elbow) || (elbow as ThreePortFitting).IsTrueWye)
        {
          // make a rotation and project the rotation to viewplane is not 
          // a good idea since rotation -> get the equations of the axis ->
          // calc the offset when projecting it to view plane. So we need to 
          // calc it on view plane.

          segs = GenerateInsulationSegsForSkewThreePortFitting(context.Flatten,
            elbow as ThreePortFitting, context.InsulationDistance);
        }
        else
        {

          segs = GenerateInsulationSegsForThreePortFitting(context.Flatten,
                      elbow as ThreePortFitting, offset1, offset2);
        }
      }
      else
      {
        // just deal with non orthogonal lines
        if (Util.IsSkewed(elbow))
        {
          segs = GenerateInsulationSegsForSkewElbow(context.Flatten,
              elbow, context.InsulationDistance);
        }
        else
        {
          segs = GenerateInsulationSegsForNonSkewElbow(context.Flatten,
            elbow, offset1, offset2);
        }
      }

      Insulation insulation = new Insulation();
      insulation.Segs = segs;
      insulation.AtachedToElbow = true;
      insulation.AttachedComponent = comp;
      return new IsoComponent(insulation);
    }

    /// <summary>
    /// Takes flattened points as given, as used by the view-plane builders.
    /// </summary>
    private static InsulationSegment CreateInsulationSegment(Point3d orgStart, Point3d orgEnd, Point2d flattenedStart, Point2d flattenedEnd, bool opposite)
    {
      InsulationSegment seg = new InsulationSegment();
      seg.OriginalPointStart = orgStart;
      seg.OriginalPointEnd = orgEnd;
      seg.FlattenedPointStart = flattenedStart;
      seg.FlattenedPointEnd = flattenedEnd;
      seg.Opposite = opposite;
      return seg;
    }

    /// <summary>
    /// Flattens the offset 3D points through the flattening utility while keeping the unoffset 3D
    /// port points as the original points, which the exact-match lookups at fitting ports rely on.
    /// </summary>
    private static InsulationSegment CreateInsulationSegment(
      FlattenUtil flatten,
      Point3d orgStart, Point3d orgEnd, Point3d offsetedStart, Point3d offsetedEnd, bool opposite)
    {
      InsulationSegment seg = new InsulationSegment();
      seg.OriginalPointStart = orgStart;
      seg.OriginalPointEnd = orgEnd;
      seg.FlattenedPointStart = flatten.GetXY2D(offsetedStart);
      seg.FlattenedPointEnd = flatten.GetXY2D(offsetedEnd);
      seg.Opposite = opposite;
      return seg;
    }

    /// <summary>
    /// Pipe segments carry no original 3D points, so port lookups never match them.
    /// </summary>
    private static InsulationSegment CreateInsulationSegmentForPipeLike(Point2d flattenedStart, Point2d flattenedEnd)
    {
      InsulationSegment seg = new InsulationSegment();
      seg.FlattenedPointStart = flattenedStart;
      seg.FlattenedPointEnd = flattenedEnd;
      return seg;
    }

    /// <summary>
    /// Tests whether rays cast from both ends of an offset line, each heading from its port toward
    /// the center, meet. The rays are disposed as soon as the intersection is known.
    /// </summary>
    private static bool CanInsulationLineIntersect(
      Point3d ptInsulationLineStart, Point3d ptInsulationLineEnd,
      Point3d ptStart, Point3d ptEnd, Point3d ptCenter)
    {
      Ray3d ray1 = new Ray3d(ptInsulationLineStart, ptStart.GetVectorTo(ptCenter));
      Ray3d ray2 = new Ray3d(ptInsulationLineEnd, ptEnd.GetVectorTo(ptCenter));
      var result = ray1.IntersectWith(ray2);
      ray1.Dispose();
      ray2.Dispose();
      return null != result && result.Count() > 0;
    }

    /// <summary>
    /// Returns the corner where rays from both offset ends, heading toward the center, meet, with
    /// false. Failing that, it tries both rays reversed and returns true. It returns null if
    /// neither pair meets.
    /// </summary>
    private static Tuple<Point3d, bool> GetInsulationLineCenter(
      Point3d ptInsulationLineStart, Point3d ptInsulationLineEnd,
      Point3d ptStart, Point3d ptEnd, Point3d ptCenter)
    {
      Ray3d ray1 = new Ray3d(ptInsulationLineStart, ptStart.GetVectorTo(ptCenter));
      Ray3d ray2 = new Ray3d(ptInsulationLineEnd, ptEnd.GetVectorTo(ptCenter));
      var result = ray1.IntersectWith(ray2);
      ray1.Dispose();
      ray2.Dispose();
      if (null != result && result.Count() > 0)
      {
        return new Tuple<Point3d, bool>(result[0], false);
      }
      else
      {
        Ray3d ray3 = new Ray3d(ptInsulationLineStart, ptCenter.GetVectorTo(ptStart));
        Ray3d ray4 = new Ray3d(ptInsulationLineEnd, ptCenter.GetVectorTo(ptEnd));
        var result2 = ray3.IntersectWith(ray4);

        ray3.Dispose();
        ray4.Dispose();

        if (null != result2 && result2.Count() > 0)
        {
          return new Tuple<Point3d, bool>(result2[0], true);
        }
      }

      return null;
    }

    /// <summary>
    /// Tries four ray pairings in turn: both toward the center, both reversed, only the end ray
    /// reversed, and only the start ray reversed. Item2 reports whether the start-side ray was
    /// reversed and Item3 whether the end-side ray was, and callers use these as the Opposite flags
    /// of the two segments. It returns null if no pairing meets.
    /// </summary>
    private static Tuple<Point2d, bool, bool> GetInsulationLineCenter(
      Point2d ptInsulationLineStart, Point2d ptInsulationLineEnd,
      Point2d ptStart, Point2d ptEnd, Point2d ptCenter)
    {
      Ray2d ray1 = new Ray2d(ptInsulationLineStart, ptStart.GetVectorTo(ptCenter));
      Ray2d ray2 = new Ray2d(ptInsulationLineEnd, ptEnd.GetVectorTo(ptCenter));
      var result = ray1.IntersectWith(ray2);
      ray1.Dispose();
      ray2.Dispose();
      if (null != result && result.Count() > 0)
      {
        return new Tuple<Point2d, bool, bool>(result[0], false, false);
      }
      else
      {
        Ray2d ray3 = new Ray2d(ptInsulationLineStart, ptCenter.GetVectorTo(ptStart));
        Ray2d ray4 = new Ray2d(ptInsulationLineEnd, ptCenter.GetVectorTo(ptEnd));
        var result1 = ray3.IntersectWith(ray4);

        ray3.Dispose();
        ray4.Dispose();

        if (null != result1 && result1.Count() > 0)
        {
          return new Tuple<Point2d, bool, bool>(result1[0], true, true);
        }
        else
        {
          Ray2d ray5 = new Ray2d(ptInsulationLineStart, ptStart.GetVectorTo(ptCenter));
          Ray2d ray6 = new Ray2d(ptInsulationLineEnd, ptCenter.GetVectorTo(ptEnd));
          var result2 = ray5.IntersectWith(ray6);

          ray5.Dispose();
          ray6.Dispose();

          if (null != result2 && result2.Count() > 0)
          {
            return new Tuple<Point2d, bool, bool>(result2[0], false, true);
          }
          else
          {
            Ray2d ray7 = new Ray2d(ptInsulationLineStart, ptCenter.GetVectorTo(ptStart));
            Ray2d ray8 = new Ray2d(ptInsulationLineEnd, ptEnd.GetVectorTo(ptCenter));
            var result3 = ray7.IntersectWith(ray8);

            ray7.Dispose();
            ray8.Dispose();
            if (null != result3 && result3.Count() > 0)
            {
              return new Tuple<Point2d, bool, bool>(result3[0], true, false);
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Assigns a layer to every insulation segment. Each pass picks a start segment, preferring a
    /// chain end, then an unnamed segment next to a named one, then an isolated one. It walks
    /// sibling links to gather one run, which takes a layer from a neighbouring named segment or
    /// the default insulation layer. The other-side segments of the run then get the alternate
    /// layer, spreading outward and flipping at each step. Each pass removes at least its start
    /// segment from the pool, so the loop ends.
    /// </summary>
    static void ProcessLayerName(InsulationContext context)
    {
      var segs = GetAllInsulationSegment(context.Model);

      while (true)
      {
        var sStart = FindFirstOpenInsulationSegment(segs);
        string autoLayerName = null;

        if (null == sStart)
        {
          sStart = FindFirstFakeOpenInsulationSegment(segs, out autoLayerName);

          if (null == sStart)
          {
            sStart = FindFirstIsolatedInsulationSegments(segs, out autoLayerName);
          }
        }

        if (null == sStart)
          break;

        // process all siblings and othersides of sStart
        var inProcessSegs = new List<InsulationSegment>();
        var otherSideSegs = new List<InsulationSegment>();
        InsulationSegment prevSeg = null;

        while (null != sStart)
        {
          inProcessSegs.Add(sStart);
          otherSideSegs.AddRange(sStart.OtherSide);

          InsulationSegment lastSeg = null;

          foreach (InsulationSegment seg in sStart.Sibling)
          {
            // The walk never turns back, never revisits a segment and never crosses onto a segment
            // already known to be on the other side.
            if (seg == prevSeg || inProcessSegs.Contains(seg) || otherSideSegs.Contains(seg))
              continue;

            // An unnamed sibling, or a non-stub-in one already holding the current name, continues
            // the run.
            if (null == seg.LayerName ||
              (autoLayerName == seg.LayerName && !seg.IsForStubIn))
            {
              prevSeg = sStart;
              lastSeg = seg;
              break;
            }
            else if (seg.IsForStubIn)
            {
              // A stub-in segment is crossed when the sibling beyond it is unnamed or carries the
              // current name; otherwise the name beyond it becomes the run's name if none is
              // chosen yet.
              if (seg.Sibling[0] == sStart
                && seg.Sibling[1].LayerName == null
                || (seg.Sibling[1].LayerName == autoLayerName
                || (seg.Sibling[1] == sStart
                && (seg.Sibling[0].LayerName == null
                || seg.Sibling[0].LayerName == autoLayerName))))
              {
                prevSeg = sStart;
                lastSeg = seg;
                break;
              }
              else if (seg.Sibling[0] == sStart
                && null != seg.Sibling[1].LayerName)
              {
                if (null == autoLayerName)
                {
                  autoLayerName = seg.Sibling[1].LayerName;
                }
              }
              else if (seg.Sibling[1] == sStart
                && null != seg.Sibling[0].LayerName)
              {
                if (null == autoLayerName)
                {
                  autoLayerName = seg.Sibling[0].LayerName;
                }
              }
              else if (null == autoLayerName)
              {
                autoLayerName = seg.LayerName;
              }
            }
            else
            {
              // A sibling named differently ends the walk on that link and gives its name to the
              // whole run.
              autoLayerName = seg.LayerName;
            }
          }

          sStart = lastSeg;
        }

        if (autoLayerName == null)
        {
          autoLayerName = context.InsulationLineLayerName;
        }

        foreach (InsulationSegment seg in inProcessSegs)
        {
          seg.LayerName = autoLayerName;
          segs.Remove(seg);
        }

        while (otherSideSegs.Count > 0)
        {
          // Test if all Segs are processed
          var otherSideHeatTracing = autoLayerName == context.InsulationLineLayerName ?
            context.HeatTracingLineLayerName : context.InsulationLineLayerName;
          autoLayerName = otherSideHeatTracing;

          // Other side segs don't need to traverse.

          var toProceses = new List<InsulationSegment>();

          foreach (var otherSegment in otherSideSegs)
          {
            otherSegment.LayerName = autoLayerName;

            foreach (var o in otherSegment.OtherSide)
            {
              if (null == o.LayerName)
              {
                toProceses.Add(o);
              }
            }
            segs.Remove(otherSegment);
          }

          otherSideSegs = toProceses;
        }
      }
    }

    /// <summary>
    /// A segment with exactly one sibling is the end of a chain, so a walk from it covers the whole
    /// chain in one direction.
    /// </summary>
    private static InsulationSegment FindFirstOpenInsulationSegment(List<InsulationSegment> allSegs)
    {
      return allSegs.FirstOrDefault(
        seg => seg.Sibling.Count == 1);
    }

    /// <summary>
    /// Returns an unnamed two-sibling segment along with a layer hint. If its first sibling is
    /// unnamed, the hint is the second sibling's name, which may be null; if only the first is
    /// named, the hint is the first sibling's name. Segments with both siblings named are left for
    /// FindFirstIsolatedInsulationSegments.
    /// </summary>
    private static InsulationSegment FindFirstFakeOpenInsulationSegment(
      IEnumerable<InsulationSegment> allSegs, out string layerName)
    {
      layerName = null;

      foreach (var seg in allSegs)
      {
        if (null == seg.LayerName &&
            seg.Sibling.Count == 2)
        {
          if (null == seg.Sibling[0].LayerName
            && null != seg.Sibling[1])
          {
            layerName = seg.Sibling[1].LayerName;
            return seg;
          }
          else if (seg.Sibling[0].LayerName != null
            && seg.Sibling[1].LayerName == null)
          {
            layerName = seg.Sibling[0].LayerName;
            return seg;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns an unnamed segment whose two siblings are both named, using the second sibling's
    /// name, or a segment with no siblings at all, which gets no hint and so falls back to the
    /// default layer.
    /// </summary>
    private static InsulationSegment FindFirstIsolatedInsulationSegments(
      IEnumerable<InsulationSegment> allSegs, out string layerName)
    {
      layerName = null;

      foreach (var seg in allSegs)
      {
        if (null == seg.LayerName &&
            seg.Sibling.Count == 2)
        {
          if (null == seg.Sibling[0].LayerName
            || null == seg.Sibling[1].LayerName)
            continue;

          layerName = seg.Sibling[1].LayerName;
          return seg;
        }
        if (null == seg.LayerName &&
          seg.Sibling.Count == 1)
        {
          if (null == seg.Sibling[0].LayerName)
            continue;

          layerName = seg.Sibling[1].LayerName;
          return seg;
        }
        if (seg.Sibling.Count == 0)
        {
          return seg;
        }
      }

      return null;
    }

    // Add all InsulationSegments to allSegs
    private static List<InsulationSegment> GetAllInsulationSegment(IsoModel isoModel)
    {
      var allSegs = new List<InsulationSegment>();
      foreach (var c in isoModel.Components)
      {
        if (c.Model is Insulation)
        {
          Insulation insulation = c.Model as Insulation;
          allSegs.AddRange(insulation.Segs);
        }
      }
      return allSegs;
    }

    /// <summary>
    /// True for pipe run components that are not elbows.
    /// </summary>
    static bool IsPipeLike(IsoComponent comp)
    {
      var comp0 = comp.Model;
      if ((comp0 is PipeRunComponent) &&
        !(comp0 is Elbow))
        return true;
      return false;
    }

    /// <summary>
    /// True when no member of sets is in set2; an empty sequence gives true.
    /// </summary>
    static bool IsAllNotIn(IEnumerable<IsoComponent> sets, ICollection<IsoComponent> set2)
    {
      return sets.All(com => !set2.Contains(com));
    }

    /// <summary>
    /// True when every member of sets is in set2; an empty sequence gives true, so an empty branch
    /// matches any stored set.
    /// </summary>
    static bool IsAllIn(IEnumerable<IsoComponent> sets, IEnumerable<IsoComponent> set2)
    {
      return sets.All(com => set2.Contains(com));
    }

    /// <summary>
    /// A connector counts as a stub-in weld when exactly two components are attached to it, both
    /// pipes or olets and both pipe run components, and no single branch contains both. In other
    /// words, the two pipes belong to different branches that meet at the connector.
    /// </summary>
    static bool IsStubInWeld(IsoModel model, IsoComponent component)
    {
      var rtn = false;
      var stubin = component.Model as Connector;
      if (null != stubin)
      {
        var connectedComps = model.FindRelated(RelationType.PipeAttachedToPipeRun, component);
        if (connectedComps.Count() == 2)
        {
          if (connectedComps.Where(c => c.Representation is Pipe ||
                                        Util.IsOlet(c.Representation)).Count() == 2)
          {
            if (connectedComps.Where(c => c.Model is PipeRunComponent).Count() == connectedComps.Count())
            {
              // no pipe in this pipeline
              var pipeSegs = model.Find(RelationType.BranchMembership).ToList();
              if (pipeSegs.Where(
                b => connectedComps.Where(
                  c => (b.Model as Branch).Contains(c.Model as PipeRunComponent)).Count() == connectedComps.Count()).Count() == 0)
              {
                rtn = true;
              }
            }
          }
        }
      }

      return rtn;
    }

    // Project into ViewPlane.
    private static Ray2d OrthoProjectTo(Ray3d ray, Autodesk.AutoCAD.Geometry.Plane viewplane)
    {
      Point2d origin = ray.StartPoint.Convert2d(viewplane);
      Vector2d direction;
      {
        Vector3d pipeVec = ray.Direction;
        pipeVec = pipeVec.OrthoProjectTo(viewplane.Normal);

        direction = pipeVec.Convert2d(viewplane);
        return new Ray2d(origin, direction);
      }
    }
    /// <summary>
    /// Shared state for one run of ProcessIsoModel. Reset, called from its finally block,
    /// terminates the flattening utility and empties every collection.
    /// </summary>
    class InsulationContext
    {
      public InsulationContext(IsoModel model, Autodesk.ProcessPower.Iso.Core.ILogger log, Controller controller)
      {
        this.Model = model;
        this.Flatten = new FlattenUtil(log) { Config = controller.Config.Settings };
        this.InsulationDistance = controller.Config.Settings.DefaultTheme.Insulation.InsulationTracingOffsetDistance;
        this.InsulationLineLayerName = controller.Config.Settings.DefaultTheme.Insulation.InsulationLineLayerName;
        this.HeatTracingLineLayerName = controller.Config.Settings.DefaultTheme.Insulation.HeatTracingLineLayerName;
      }

      public void Reset()
      {
        this.Flatten.Terminate();
        this.PipeLikes.Clear();
        this.Elbows.Clear();
        this.MapElbowInsulation.Clear();
      }

      public readonly IsoModel Model;
      /// <summary>
      /// Pipe run components waiting for straight insulation; ProcessPipeLikesConnectedWithElbows
      /// removes the ones it claims, and ProcessPipeLikes draws and clears the rest.
      /// </summary>
      public readonly List<IsoComponent> PipeLikes = new List<IsoComponent>();
      public readonly List<IsoComponent> Elbows = new List<IsoComponent>();
      /// <summary>
      /// Maps each fitting or stub-in to the insulation component built for it; filled by
      /// ProcessElbowLikes and read by the segment lookups.
      /// </summary>
      public readonly Dictionary<IsoComponent, IsoComponent> MapElbowInsulation = new Dictionary<IsoComponent, IsoComponent>();
      public readonly FlattenUtil Flatten;
      /// <summary>
      /// Extra clearance added to the crossing distance at pipe gaps in GenerateInsulationForPipe.
      /// </summary>
      public readonly double InsulationGap = 0.0831;
      public readonly string InsulationLineLayerName;
      public readonly string HeatTracingLineLayerName;
      public readonly double InsulationDistance;
    }

    /// <summary>
    /// Bundles the fitting segments and angle points at both ends of a stretch for
    /// CorrectElbowInsulationForLargeDistance.
    /// </summary>
    class ElbowBranchDescribleInfo
    {
      public List<InsulationSegment> StartSegs;
      public List<InsulationSegment> EndSegs;
      public Point2d AnglePointStart1;
      public Point2d AnglePointStart2;
      public Point2d AnglePointEnd1;
      public Point2d AnglePointEnd2;
      public bool EndSwaped;
    }

    /// <summary>
    /// Per-pipe input that is also running state: the caller and GenerateInsulationForPipe update
    /// the starts, left lengths, shrink distances and directions as pipes are laid end to end.
    /// </summary>
    class PipeInsulationCreateInfo
    {
      public IsoComponent Comp;

      public Point2d FlattenedStart1;
      public Point2d FlattenedStart2;
      public Vector2d FlattenedDir1;
      public Vector2d FlattenedDir2;
      /// <summary>
      /// A negative scale means no scale, and lengths come from the flattened geometry instead.
      /// </summary>
      public double Scale1;
      public double Scale2;
      /// <summary>
      /// Remaining drawable length on each line; a negative value means uncapped.
      /// </summary>
      public double LeftLen1;
      public double LeftLen2;
      /// <summary>
      /// Distance still to skip at the start of the line; it is used up across consecutive pipes.
      /// </summary>
      public double ShrinkDistanceStart1;
      public double ShrinkDistanceStart2;
      public bool DirOfPipe;
      /// <summary>
      /// A non-zero value replaces the pipe's own 3D length when scaling; it is set only for the
      /// first or last component of a stub-in stretch.
      /// </summary>
      public double PipeLen;
      public double PipeLenFlattened;
      public double TapWeldPipeLengthFlattened;
      public double TapWeldPipeLengthStart;
      public double TapWeldPipeLengthEnd;
    }

    /// <summary>
    /// Adds the branch-level data that ProcessAllPipesConnectedWithElbow needs: the components in
    /// order and the fitting segments at both ends that the pipe segments are chained between.
    /// </summary>
    class PipeInsulationCreateInfoEx : PipeInsulationCreateInfo
    {
      public List<IsoComponent> BranchComps;
      public List<InsulationSegment> StartSegs;
      public InsulationSegment LastEndSegment1;
      public InsulationSegment LastEndSegment2;
    }
  }
}
