/*
 * Cuts gaps into pipes where two pipe components cross in the drawing, using the model's pipe
 * intersections. ProcessIsoModel scales the configured gap length for the view direction. For each
 * intersection where at least one component is a Pipe, it picks one pipe to receive the gap, or
 * lets PipeInBackground choose when both are pipes. It then centres the gap on the intersection
 * point along that pipe, clips it to the pipe's ends, and attaches a PipeGap holding the other
 * component and the point. A non-positive configured gap length turns the whole step off.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator {
    /// <summary>
    /// Generate gap on the background pipe where it intersects another component
    /// </summary>
    public class PipeGapGenerator : IsoModelFilter {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Reference to controller</param>
        public PipeGapGenerator(Controller controller)
            : base(controller) {

        }

        /// <summary>
        /// Selects which of two intersecting pipes gets the gap and returns it as pipe, with its
        /// intersection point as point and the other pipe as another. When the vector from psecond
        /// to pfirst is approximately codirectional with view, second is chosen with psecond.
        /// Otherwise first is chosen with pfirst. When the two points coincide, second is chosen.
        /// </summary>
        public void PipeInBackground(Pipe first,
                                     Pipe second,
                                     Point3d pfirst,
                                     Point3d psecond,
                                     Vector3d view,
                                     out Pipe pipe,
                                     out Point3d point,
                                     out Pipe another) {
            using (new IsoTrace(Controller,
                                System.Reflection.
                                  MethodBase.GetCurrentMethod())) {
                if (first == null || second == null)
                    throw new System.ArgumentNullException();

                Vector3d v = pfirst - psecond;

                if (!v.IsZeroLength()) {
                    if (Util.IsApproxCodirectionalTo(v, view)) {
                        pipe = second;
                        another = first;
                        point = psecond;
                    } else {
                        pipe = first;
                        another = second;
                        point = pfirst;
                    }
                } else {
                    pipe = second;
                    another = first;
                    point = psecond;
                }
            }
        }

        /// <summary>
        /// Generates pipe gap for all intersections
        /// </summary>
        /// <param name="isomodel">IsoModel</param>
        /// <returns>IsoModel</returns>
        public override IsoModel ProcessIsoModel(IsoModel isomodel) {
            using (new IsoTrace(Controller,
                                System.Reflection.
                                  MethodBase.GetCurrentMethod())) {
                // no pipe gap
                if (Controller.Config.Settings.Geometry.PipeGapLength <= 0.0) {
                    return isomodel;
                }

                // Projects the X axis onto the plane whose normal is the view direction, and the
                // length of that projection drives the scale below.
                Vector3d wcsX = Vector3d.XAxis.
                                OrthoProjectTo(isomodel.ViewDirection);

                // For example, a projected length of 0.5 with PipeGapLength 4 gives gapLength 8
                // and gapOffset 4; a zero-length projection falls back to scale 1.
                double scale = wcsX.IsZeroLength() ? 1 : 1.0 / wcsX.Length;
                double gapLength = Controller.Config.Settings.Geometry.
                                     PipeGapLength * scale;
                double gapOffset = gapLength / 2;

                List<LinearIntersection> interss =
                        isomodel.GetIntersections(ModelType.Pipe, true, true);

                foreach (LinearIntersection inters in interss) {
                    PipeRunComponent first = (PipeRunComponent)
                                               inters.IntersectingComponents.First;
                    PipeRunComponent second= (PipeRunComponent)
                                               inters.IntersectingComponents.Second;

                    //check that the intersecting components are not null
                    //will be null when cut is the model type
                    if (first == null || second == null)
                        continue;

                    Pipe firstPipe = first as Pipe;
                    Pipe secondPipe= second as Pipe;

                    Pipe pipe = null, another = null;

                    // Intersections where neither component is a Pipe are skipped, so only pipes
                    // ever receive gaps.
                    if ((firstPipe != null) ||
                        (secondPipe != null)) {
                        Point3d point;

                        // One of the component is pipe
                        // other components don't need gap.
                        if (firstPipe != null && secondPipe != null) {
                            Pipe tmp1;
                            Point3d tmp2;
                            Pipe tmp3;

                            PipeInBackground(firstPipe, secondPipe,
                                             inters.Points.First,
                                             inters.Points.Second,
                                             isomodel.ViewDirection,
                                             out tmp1,
                                             out tmp2,
                                             out tmp3);
                            pipe = tmp1;
                            point = tmp2;
                            another = tmp3;
                        } else {
                            // Only one component is a Pipe here, so another is always null, and
                            // the point used is the one paired with that pipe.
                            if (firstPipe != null) {
                                pipe = firstPipe;
                                another = secondPipe;
                                point = inters.Points.First;
                            } else {
                                pipe = secondPipe;
                                another = firstPipe;
                                point = inters.Points.Second;
                            }
                        }

                        double l = pipe.Length;
                        //skip generating pipe gap is the pipe is small
                        if (l < gapOffset)
                            continue;
                        // Offset is measured from the pipe start and places the gap's centre on
                        // the intersection point.
                        double offset = point.DistanceTo(pipe.Start) - gapOffset;
                        double gl = gapLength;
                        double right = offset + gapLength;
                        // Clipping example with pipe length 10 and gapLength 4: a point 1 from the
                        // start gives offset -1, so gl becomes 3 and offset becomes 0. A point 9
                        // from the start gives offset 7 and right 11, so gl becomes 3.
                        if (offset < 0) // start of the gap is outside the pipe
                        {
                            gl += offset;
                            offset = 0;
                        } else if (right > l) {
                            gl -= (right - l);
                        }
                        // Check if gap length and offset is valid
                        // sometimes gap length is < 0
                        if (offset >= 0 && gl > 0) {
                            PipeGap gap = new PipeGap(offset,
                                                      gl);
                            gap.Another = another;
                            gap.IntersectPoint = point;
                            // The gap records the other component and the intersection point, so a
                            // pipe crossed several times gets one gap per intersection.
                            pipe.AddGap(gap);
                        } else {
                            // The rejected gap is logged as an error instead of being added, and
                            // processing continues with the next intersection.
                            _log.MessageFormat(LogLevel.Error,
                                               "Invalid pipe gap: Offset = " +
                                                 "'{0}', Length = '{1}'",
                                               offset, gl);
                        }                        
                    }
                }

                return isomodel;
            }
        }
    }
}
