/*
 * Resizes the pipes and scales the fittings of an isometric model so that it fits its drawing
 * canvas, and then stretches pipes to reduce crossing or too-close components. ProcessIsoModel
 * times DoWork. DoWork first rebuilds the model graph, keeping only its largest connected set,
 * then runs ProcessIntersection: it clones the model, derives an elbow size from generated
 * dimensions, and wraps the clone in a FrustumConstraintManager. Through that manager it resizes
 * pipes by ratio, scales fittings, fits the model into the canvas and optionally runs backtracking
 * stretch searches. Shared state ties the steps together: m_dElbowSize is set once per pass and
 * read by most sizing rules, m_PipeDistortionRatios is rebuilt by OrderedPipes and updated by
 * every stretch, and m_tabExtents caches table extents between no-draw checks. Finally, offsets
 * are set on lap-joint flanges and clamps, and Severity is scored on the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Solver;
using System.Diagnostics;
using System.Reflection;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Generator;
using QuickGraph;
using QuickGraph.Algorithms;
using Autodesk.ProcessPower.Iso.Core.Service;

namespace Autodesk.ProcessPower.Iso.Solver
{
    public class ResizeSolver : IsoModelFilter
    {
        /// <summary>
        /// Unit length for most sizing rules, taken from Util.GetElbowSize after dimensions are
        /// generated in each ProcessIntersection pass. It sets the minimum pipe length
        /// (MIN_PIPE_LENGTH_FACTOR times this), vent/drain targets, the room per annotation and the
        /// severity terms, so those rules only become meaningful once a pass has set it.
        /// </summary>
        private double m_dElbowSize;
        /// <summary>
        /// Running stretch ratio per pipe, starting at 1.0. OrderedPipes creates the dictionary
        /// anew, each accepted stretch multiplies an entry by (1 + fraction), and each rollback
        /// divides it back. With IntersectionType.MaxDistortionRatio, it rejects stretch options
        /// that would push a pipe past the configured limit.
        /// </summary>
        private Dictionary<IsoComponent, double> m_PipeDistortionRatios;
        private SkewSolver m_skewSolver;
        private DimensionSolver m_dimensionSolver;
        /// <summary>
        /// Fallback scale when the branch formula gives a negative scale; it is also the upper cap
        /// after a sub-1 scale is doubled to protect pipes with inline fittings or heavy
        /// annotation.
        /// </summary>
        private const double MinPipeScale = 0.75;
        private List<Extents3d> m_tabExtents;
        /// <summary>
        /// Default for TargetInitialSeverity: ProcessIntersection skips intersection solving when
        /// the first severity score is above this.
        /// </summary>
        private const int InitialSeverityTrashold = 100000;
        /// <summary>
        /// Flat penalty that InitializeSeverity adds once when ModelFitIntoCanvas is false; it
        /// dominates any realistic count of intersections.
        /// </summary>
        private const int NotInCanvasSeverity = 10000;
        /// <summary>
        /// Weight per intersection in the inline list; the other intersections are weighted by
        /// ComponentTooCloseFactor, so one inline crossing counts as ten near misses.
        /// </summary>
        private const int ComponentCrossingFactor = 10;
        private const int ComponentTooCloseFactor = 1;
        /// <summary>
        /// Shared cap: the greedy loop in SolveFittingIntersections and the recursive search in
        /// SolveIntersections each stop after this many stretch attempts.
        /// </summary>
        private const int INTERSECTION_ITERATIONS = 50;
        private const int CONNECTOR_MODIFIER = 3;
        /// <summary>
        /// A pipe is expected to span this many elbow sizes. Shorter pipes raise severity, are
        /// lengthened by the ratio resizing, and flag a split need in the scale routines.
        /// </summary>
        private const int MIN_PIPE_LENGTH_FACTOR = 3;
        private const int VENT_PIPE_FACTOR = 3;
        /// <summary>
        /// Multiplier of the too-short penalty: a pipe of half the minimum length adds 2.5 times 2,
        /// i.e. 5 points.
        /// </summary>
        private const double TOO_SHORT_SEVERITY_FACTOR = 2.5;
        /// <summary>
        /// Multiplier of the congestion ratio when dynamic connection points need more room than
        /// the pipe has.
        /// </summary>
        private const int INLINE_CONGESTION_FACTOR = 10;

        /// <summary>
        /// When false, ProcessIntersection only resizes and fits, and FitModelInCanvas returns
        /// early on a split need without handling no-draw areas.
        /// </summary>
        protected bool ProcessIntersections { get; set; }
        /// <summary>
        /// Lets ForceModelInCanvas stop iterating as soon as a resize step reports that a pipe
        /// needs splitting.
        /// </summary>
        internal bool StopOnSplitNeed { get; set; }
        /// <summary>
        /// When the first forced fit fails, a second ForceModelInCanvas run is allowed with
        /// bAllPipes true, which also scales vent and drain pipes.
        /// </summary>
        internal bool NoExclusionsIfFailed { get; set; }
        /// <summary>
        /// Number of iterations of the resize loop in ForceModelInCanvas; a fit counts as
        /// successful only when the loop exits before this count.
        /// </summary>
        internal int NumberOfResizeAttemps { get; set; }
        /// <summary>
        /// Written by SetModelFitIntoCanvas at the end of each canvas fit and read by
        /// InitializeSeverity.
        /// </summary>
        public bool ModelFitIntoCanvas { get; set; }

        /// <summary>
        /// Records whether the logical model extents are no wider and no taller than canvasExt.
        /// Only sizes are compared, not position, so a model of the right size that sits off-canvas
        /// still counts as fitting.
        /// </summary>
        internal void SetModelFitIntoCanvas(IsoModel model, Extents3d canvasExt)
        {
            Extents3d modelExt = model.GetExtents(ModelType.LOGICAL);
            ModelFitIntoCanvas = IsModelSmallerThanCanvas(modelExt, canvasExt);

            if (!ModelFitIntoCanvas)
                _log.Message(LogLevel.INFO, string.Format("Model doesn't fit into canvas M={0},E={1}", modelExt, canvasExt));
            else
                _log.Message(LogLevel.INFO, string.Format("Model fit into canvas M={0},E={1}", modelExt, canvasExt));
        }

        /// <summary>
        /// The skew and dimension solvers are owned here; Init and Terminate pass their lifecycle
        /// on to them. Five resize attempts and the retry with vent/drain pipes are the defaults.
        /// </summary>
        public ResizeSolver(Controller controller)
            : base(controller)
        {
            m_skewSolver = new SkewSolver(controller);
            m_dimensionSolver = new DimensionSolver(controller);
            NumberOfResizeAttemps = 5;
            NoExclusionsIfFailed = true;
            ModelFitIntoCanvas = false;
            Severity = 0;
            TargetInitialSeverity = InitialSeverityTrashold;
            m_tabExtents = null;
        }

        /// <summary>
        /// Lower is better. ProcessIntersection uses it to gate intersection solving, and DoWork
        /// recomputes it on the final model so callers can compare results.
        /// </summary>
        public int Severity { get; internal set; }
        /// <summary>
        /// Threshold compared with the first severity of each pass; a caller may raise or lower it
        /// to allow or skip intersection solving.
        /// </summary>
        public int TargetInitialSeverity { get; set; }

        // Vent&Drain pipes gets a fixed multipler that can be relatively large
        // hence it doesn't make sense to penalize a model with long Vent&Drain pipes
        private void InitializeSeverity(IsoModel model)
        {
            // Two intersection queries are used: the second is the inline subset, and the
            // difference from the first gives the remaining near-miss count. Either list may be
            // null and is then counted as zero.
            List<LinearIntersection> allIntersections = model.GetIntersections(ModelType.LOGICAL, false, true);
            List<LinearIntersection> inline = model.GetIntersections(ModelType.LOGICAL, false, false);

            int inlineTrouble = inline == null ? 0 : inline.Count;
            int trouble = allIntersections == null ? 0 : allIntersections.Count;

            // Vent and drain pipes are left out, since their lengths come from fixed rules and
            // would otherwise inflate the too-short and congestion terms.
            IEnumerable<IsoComponent> comps = model.Components.Where(p => p.Model is Pipe && !(p.Config is IIsoVentAndDrainConfig));
            int tooShortSeverity = 0;
            int inlineSeverity = 0;

            foreach (IsoComponent comp in comps)
            {
                // Too-short term, for example: with elbow 10 the minimum is 30, so a 15-long pipe
                // adds (int)(2.5 * 30 / 15) = 5.
                if (comp.Representation.Length < m_dElbowSize * MIN_PIPE_LENGTH_FACTOR)
                {
                    tooShortSeverity += (int)(TOO_SHORT_SEVERITY_FACTOR * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR / comp.Representation.Length);
                }

                // Each dynamic connection point wants two elbow sizes of pipe. For example, three
                // points with elbow 10 need 60; on a 40-long pipe that adds (int)(60 / 40 * 10) =
                // 15.
                int dynamicConnections = comp.Representation.DynamicConnectionPoints.Count;
                if (dynamicConnections * m_dElbowSize * 2 > comp.Representation.Length)
                    inlineSeverity += (int)((dynamicConnections * m_dElbowSize * 2 / comp.Representation.Length) * INLINE_CONGESTION_FACTOR);
            }

            _log.Message(LogLevel.INFO, string.Format("$$ Too short severity {0}", tooShortSeverity));
            _log.Message(LogLevel.INFO, string.Format("$$ Inline severity {0}", inlineSeverity));

            // For example, a model that does not fit the canvas, with 2 inline and 7 total
            // intersections plus 5 too-short and 15 congestion points, scores 10000 + 20 + 5 + 5 +
            // 15 = 10045.
            Severity = (ModelFitIntoCanvas ? 0 : NotInCanvasSeverity) + inlineTrouble * ComponentCrossingFactor + (trouble - inlineTrouble) * ComponentTooCloseFactor + tooShortSeverity + inlineSeverity;
        }

        /// <summary>
        /// m_tabExtents is cleared so that table extents from an earlier drawing are not reused by
        /// the no-draw checks.
        /// </summary>
        public override void Init()
        {
            base.Init();
            m_skewSolver.Init();
            m_dimensionSolver.Init();
            m_tabExtents = null;
        }

        /// <summary>
        /// Teardown runs in the reverse order of Init, and base.Terminate runs last.
        /// </summary>
        public override void Terminate()
        {
            m_dimensionSolver.Terminate();
            m_skewSolver.Terminate();
            m_tabExtents = null;
            base.Terminate();
        }

        /// <summary>
        /// The finally block stops the stopwatch and logs the elapsed time even when DoWork throws;
        /// the exception itself still propagates.
        /// </summary>
        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                return DoWork(isomodel);
            }
            finally
            {
                sw.Stop();

                if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.Message(LogLevel.INFO, "=============================================");
                    _log.Message(LogLevel.INFO, string.Format("Resized in {0}", sw.Elapsed));
                    _log.Message(LogLevel.INFO, "=============================================");
                }
            }
        }

        /// <summary>
        /// Prepares the input model in place: reference-dimension parts are taken out, the logical
        /// graph is reconnected or pruned to one connected set, and the reference-dimension
        /// components are then put back. A null model throws.
        /// </summary>
        private void PretreatModelBeforeResize(IsoModel isomodel)
        {
            if (isomodel == null)
                throw new ArgumentNullException();

            // Reference-dimension components are captured before removal so that
            // Util.AddReferenceDimensionToGraph can add them back after the graph repair; the
            // removal set may contain them as well.
            IsoComponent[] refDimStuffs = isomodel.Components.Where(c => c.Model is ReferenceDimensionComponent).ToArray();
            IsoComponent[] compsToRemove = isomodel.Components.Where(c => Util.IsReferenceDimensionStuff(c.Model) || Util.IsReferenceDimensionBranch(c.Model)).ToArray();
            foreach (IsoComponent comp in compsToRemove)
            {
                isomodel.Remove(comp);
            }

            // Filled by WeaklyConnectedComponents with a set number for each vertex; more than one
            // distinct number means the logical graph is split.
            Dictionary<IsoComponent, int> connectedSets = new Dictionary<IsoComponent, int>();
            var graph = isomodel.GetGraph(RelationType.LOGICAL);
            AlgorithmExtensions.WeaklyConnectedComponents(graph, connectedSets);
            //if we have 0 sets or 1 then the model has 0 or all of its components connected, no problem
            //otherwise remove components from sets except for the biggest one
            if (connectedSets.Values.Distinct().Count() > 1)
            {
                _log.Message(LogLevel.INFO, "Component graph is disconnected. Trying to reconstruct.");
                // Every logical relation is dropped and rebuilt from coincident physical points,
                // so components that touch in space become related again.
                foreach(var edge in graph.Edges)
                {
                    isomodel.Unrelate(RelationType.LOGICAL, edge.Source, edge.Target);
                }

                // Point3dComparer groups the components by endpoint, so components sharing a point
                // land in the same list.
                var dictionary = new Dictionary<Point3d, List<IsoComponent>>(new Point3dComparer());
                foreach (var comp in graph.Vertices)
                {
                    Util.AddToComponentDictionary(dictionary, comp, ModelType.PHYSICAL);
                }
                Util.AddComponentsToComponentGraph(dictionary, isomodel, RelationType.LOGICAL);
            }
            // The same dictionary is refilled from the rebuilt graph, so a reconnection that
            // succeeded leaves a single set number.
            AlgorithmExtensions.WeaklyConnectedComponents(isomodel.GetGraph(RelationType.LOGICAL), connectedSets);
            if (connectedSets.Values.Distinct().Count() > 1)
            {
                // Sets are grouped by number and sorted by ascending size, so the last group is
                // the largest. Every earlier group is removed; on equal sizes, the group that
                // sorts last survives.
                var connectedSetsList = connectedSets.Select(c => c).GroupBy(c => c.Value, c => c.Key).ToList();
                connectedSetsList.Sort((a, b) => a.Count().CompareTo(b.Count()));
                _log.MessageFormat(LogLevel.INFO, "Component graph could not be connected. Removing {0} connected sets.", connectedSetsList.Count() - 1);
                for (int i = 0; i < connectedSetsList.Count() - 1; ++i)
                {
                    foreach (var comp in connectedSetsList[i])
                    {
                        isomodel.Remove(comp);
                    }
                }
            }
            // Reference-dimension components go back only after pruning, so they cannot keep a
            // removed set connected; fitting orientations are then set on the final graph.
            Util.AddReferenceDimensionToGraph(isomodel, refDimStuffs.ToList());
            SymbolSolver.SetSpecialConnectionFittingOrientations(isomodel);

        }

        /// <summary>
        /// Runs at most two passes, each on a fresh clone of the pretreated model. A pass stops the
        /// loop early when connection and run-direction checks both pass; otherwise the second
        /// pass's model is returned whatever its checks say. When the first severity is too high,
        /// the partly processed model is returned at once.
        /// </summary>
        private IsoModel ProcessIntersection(IsoModel isomodel)
        {
            IsoModel bestIsomodel = isomodel;
            bool bVerticalPipesInBranches = true;
            bool bPipeValidOrientation = true;
            for (int i = 0; i < 2; i++)
            {
                // Each pass starts from the untouched input, so a failed first pass leaves no
                // changes behind for the second.
                bestIsomodel = isomodel.Clone();

                // Tag pipes in branches with their branch's number.
                bestIsomodel.SetBranches();

                // generate dimensions in order to get elbow size (first element of branch)
                bestIsomodel = m_dimensionSolver.ProcessIsoModel(bestIsomodel);
                // The elbow size must be read after dimension generation, because it is taken from
                // the first element of a branch; every sizing rule below depends on it.
                m_dElbowSize = Util.GetElbowSize(bestIsomodel);

                Vector3d viewDir = bestIsomodel.View.Direction;
                FrustumConstraintManager fcm = new FrustumConstraintManager(bestIsomodel, ModelType.LOGICAL, viewDir, _log);
                // Skews are exaggerated along the view direction before any pipe resizing, so the
                // resize rules work on the exaggerated shape.
                fcm.ExaggerateSkewsInViewDirection();

                GeomStatus status = ResizePipesAndScaleFittings(fcm);

                // To fit model into  canvas at the beginning is a sine qua non for solving intersections 
                FitModelInCanvas(fcm, false, false);

                if (ProcessIntersections)
                {
                    // The gate is scored on the fitted model. Severity is then reset to 0 and
                    // recomputed at the end of DoWork.
                    InitializeSeverity(fcm.Model);
                    if (Severity > TargetInitialSeverity)
                    {
                        _log.Message(LogLevel.INFO, string.Format("Skip intersection solving since the inital severity is too big {0}", Severity));
                        bestIsomodel = fcm.Model;
                        fcm.Dispose();
                        return bestIsomodel;
                    }
                    Severity = 0;

                    _log.Message(LogLevel.INFO, string.Format("Solving intersections for {0}, E={1}", fcm.Model.DrawingName, fcm.Model.GetExtents(ModelType.LOGICAL)));
                    // At most two rounds of fitting stretches, graph search and refit; a second
                    // round happens only when the search returned a better model that was not
                    // fully solved.
                    for (int j = 0; j < 2; j++)
                    {
                        Extents3d canvasExt0 = Util.GetDrawingAreaExtentsWithoutRestriction(fcm.Model.View, 0, 0);
                        double width = Math.Abs(canvasExt0.MaxPoint.X - canvasExt0.MinPoint.X);
                        double height = Math.Abs(canvasExt0.MaxPoint.Y - canvasExt0.MinPoint.Y);
                        // The cap on any single pipe stretch is half of the smaller canvas side;
                        // for example, a 400 by 280 canvas limits each stretch to 140.
                        bool bFittedIntoCanvas = SolveFittingIntersections(fcm, Math.Min(width, height) / 2);

                        bool bSolvedIntersections = false;
                        bool bIntersectionSuccessful = false;
                        IsoModel periodicalBestModel = null;
                        if (Controller.Config.Settings.Geometry.IntersectionType != IntersectionType.Off)
                        {
                            // periodicalBestModel is set only when the search fails but still
                            // recorded a clone with fewer intersections.
                            bSolvedIntersections = SolveIntersections(fcm, ref periodicalBestModel);
                            bIntersectionSuccessful = bSolvedIntersections || periodicalBestModel != null;
                        }
                        // The manager is switched to the best clone so that the refit and any
                        // second round work on it. The old manager is disposed after the new one
                        // is built.
                        if (bIntersectionSuccessful && periodicalBestModel != null)
                        {
                            FrustumConstraintManager tempFcn = fcm;
                            bestIsomodel = periodicalBestModel;
                            fcm = new FrustumConstraintManager(bestIsomodel, ModelType.LOGICAL, viewDir, _log);
                            tempFcn.Dispose();
                        }
                        // The model is refitted only if some stretch was applied, because
                        // stretching can push it out of the canvas again.
                        if (bIntersectionSuccessful || bFittedIntoCanvas)
                            FitModelInCanvas(fcm, true, true);

                        // Stops after a full solve, after a failed search with no improvement, or
                        // when intersection handling is off, because in those cases another round
                        // would start from the same state.
                        if (!bIntersectionSuccessful || periodicalBestModel == null)
                        {
                            _log.Message(LogLevel.INFO, string.Format("No intersections to solve"));
                            break;
                        }
                    }
                }

                fcm.Dispose();

                // Both checks run on bestIsomodel; if either fails, the next pass starts again
                // from a new clone of the input.
                bVerticalPipesInBranches = Util.VerifyComponentConnections(bestIsomodel, _log);
                bPipeValidOrientation = Util.VerifyPipeRunDirections(bestIsomodel, _log);
                if (bVerticalPipesInBranches == true && bPipeValidOrientation == true)
                    break;
            }

            return bestIsomodel;
        }

        private IsoModel DoWork(IsoModel isomodel)
        {
            using (new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
            {
                // The table-extents cache is cleared on entry and on exit so that
                // ComponentOverlapsNoDrawArea reloads it for this model.
                m_tabExtents = null;

                if (isomodel == null)
                    throw new ArgumentNullException();

                PretreatModelBeforeResize(isomodel);
                IsoModel res = ProcessIntersection(isomodel);

                // The offsets are computed from final representation centers, so they must follow
                // all resizing and moving.
                SetLapJointFlangeOffsets(res);
                SetClampOffsets(res);

                // Scores the final model for callers; ModelFitIntoCanvas holds whatever the last
                // canvas fit recorded.
                InitializeSeverity(res);

                m_tabExtents = null;

                return res;
            }
        }

        /// <summary>
        /// For each flange, a LAPJOINT-STUBEND whose start or end point coincides with the flange's
        /// start point gets the flange's offset set to half the vector between the two centers. For
        /// example, a flange at (0,0,0) and a stub end at (4,0,0) give an offset of (2,0,0).
        /// </summary>
        private void SetLapJointFlangeOffsets(IsoModel model)
        {
            IEnumerable<IsoComponent> flanges = model.Components.Where((c) => c.Model is IFlange);

            foreach (IsoComponent flange in flanges)
            {
                // The query is deferred and runs once per flange against all components, so the
                // cost grows with flanges times components.
                IEnumerable<IsoComponent> finds =
                    model.Components.Where(
                        comp => comp.Model.OrigClassName == "LAPJOINT-STUBEND" &&
                        (comp.Model.Start.Point.IsEqualTo(flange.Model.Start.Point) || comp.Model.End.Point.IsEqualTo(flange.Model.Start.Point)));

                if (finds != null)
                {
                    IsoComponent find = finds.FirstOrDefault(l => l.Model.OrigClassName == "LAPJOINT-STUBEND");

                    if (find != null)
                    {
                        Fitting flangeFitting = (Fitting)flange.Representation;
                        // Only the first matching stub end is used when several share the flange's
                        // start point.
                        flangeFitting.Offset = flangeFitting.CenterPoint.GetVectorTo(find.Representation.CenterPoint) / 2;
                    }
                }
            }
        }

        /// <summary>
        /// Each CLAMP that is logically related to a GASKET gets an offset equal to the full vector
        /// from the clamp's center to the gasket's center; clamps without a related gasket are left
        /// unchanged.
        /// </summary>
        private void SetClampOffsets(IsoModel model)
        {
            IEnumerable<IsoComponent> clamps = model.Components.Where(c => c.Model.OrigClassName == "CLAMP");

            foreach (IsoComponent clamp in clamps)
            {
                IEnumerable<IsoComponent> finds = model.FindRelated(RelationType.LOGICAL, clamp, c => Util.IsPointComponent(c.Model));

                IsoComponent find = finds.FirstOrDefault(l => l.Model.OrigClassName == "GASKET");

                if (find != null)
                {
                    Fitting clampFitting = (Fitting)clamp.Representation;
                    clampFitting.Offset = clampFitting.CenterPoint.GetVectorTo(find.Representation.CenterPoint);
                }
            }
        }

        /// <summary>
        /// Refreshes the derived annotation after geometry changes: branches are retagged, then
        /// skews and dimensions are regenerated. If the controller has a GeneratorBlock with an
        /// AdvancedAnnotationDimensionGenerator, its dimension generator also runs with
        /// OptimizeGenerator switched on for the call.
        /// </summary>
        private void GenerateSkewsAndDimensions(FrustumConstraintManager fcm)
        {
            fcm.SetBranches();
            m_skewSolver.ProcessIsoModel(fcm.Model);
            m_dimensionSolver.ProcessIsoModel(fcm.Model);

            // Both lookups may find nothing, in which case only the skew and dimension solvers
            // run.
            GeneratorBlock generator = (GeneratorBlock)Controller.Filters.Find(f => f is GeneratorBlock);
            if (generator == null)
                return;

            AdvancedAnnotationDimensionGenerator dims = (AdvancedAnnotationDimensionGenerator)generator.Generators.Find(g => g is AdvancedAnnotationDimensionGenerator);
            if (dims == null)
                return;
            DimensionGenerator d = dims.DimensionGenerator;

            if (d != null)
            {
                d.OptimizeGenerator = true;
                d.ProcessIsoModel(fcm.Model);
                d.OptimizeGenerator = false;
            }
        }

        /// <summary>
        /// Greedy fitting pass before the graph search. Each stretch option pairs a length to add
        /// with the pipes that share it, and the length is split in proportion to pipe length. If
        /// the evaluation fails, the next option is tried; if it succeeds, the list is rebuilt from
        /// the new intersections and the search restarts at the first option. Returns true if any
        /// stretch evaluated successfully.
        /// </summary>
        private bool SolveFittingIntersections(FrustumConstraintManager fcm, double linear_measure)
        {
            // No intersections, or none with a usable stretch option, means nothing to stretch,
            // and false is returned.
            List<LinearIntersection> intersects = fcm.Model.GetIntersections(ModelType.LOGICAL, false, true);

            if (intersects == null || intersects.Count <= 0)
                return false;

            var stretchOptions = intersects.Select(i => i.GetFittingStretchOption()).Where(p => (p.Value != null) && (p.Value.Count() > 0));
            if (stretchOptions == null || stretchOptions.Count() <= 0)
                return false;

            bool bFittedIntoCanvas = false;

            int i = 0;
            int j = 0;
            while (true) // try to fit it into canvas
            {
                // i indexes the current deferred option list, and ElementAt re-runs the query on
                // each call.
                KeyValuePair<double, IEnumerable<IsoComponent>> pair = stretchOptions.ElementAt(i);

                // ppp is the fraction to add. For example, a key of 20 over pipes of 30 and 70
                // gives 0.2, so the pipes grow by 6 and 14 respectively.
                double ppp = pair.Key / pair.Value.Sum(p => p.Representation.Length);
                foreach (IsoComponent pipe in pair.Value)
                {
                    double dlen = pipe.Representation.Length * ppp;
                    double dppp = ppp;
                    // Clamped to linear_measure: with a limit of 10, the 70-long pipe grows by 10
                    // instead of 14, and its recorded ratio uses 10 / 70.
                    if (dlen > linear_measure)
                    {
                        dlen = linear_measure;
                        dppp = dlen / pipe.Representation.Length;
                    }
                    fcm.StretchPipe(pipe, dlen, EndPointType.BOTH);
                    if (m_PipeDistortionRatios.ContainsKey(pipe))
                    {
                        m_PipeDistortionRatios[pipe] *= (1 + dppp);
                    }
                }


                // On failure the ratios are divided back and i moves to the next option; on
                // success i returns to 0 for the fresh list.
                if (fcm.Evaluate() != GeomStatus.Success)
                {
                    // rollback on failure
                    foreach (IsoComponent pipe in pair.Value)
                    {
                        if (m_PipeDistortionRatios.ContainsKey(pipe))
                        {
                            m_PipeDistortionRatios[pipe] /= (1 + ppp);
                        }
                    }
                    i++;
                }

                else
                {
                    // bFittedIntoCanvas records that at least one stretch was accepted, which lets
                    // ProcessIntersection refit the model afterwards.
                    i = 0;
                    bFittedIntoCanvas = true;
                    intersects = fcm.Model.GetIntersections(ModelType.LOGICAL, false, true);
                    if (intersects == null)
                        break;
                    stretchOptions = intersects.Select(k => k.GetFittingStretchOption()).Where(p => (p.Value != null) && (p.Value.Count() > 0));
                }

                // Stops when options run out or i passes the last option, that is, when every
                // option in the current list has failed.
                if (stretchOptions == null || stretchOptions.Count() <= 0 || i >= stretchOptions.Count())
                    break;

                // j counts every attempt, successful or not, so the loop ends after at most
                // INTERSECTION_ITERATIONS stretches.
                if (++j >= INTERSECTION_ITERATIONS)
                    break;
            }
            return bFittedIntoCanvas;
        }

        /// <summary>
        /// Entry point of the recursive search: it starts with no intersection marked and uses the
        /// current intersection count as the bar a clone must beat. The return value is true only
        /// when every intersection is gone; on failure, the clone with the fewest intersections, if
        /// any, is handed out through periodicalBestModel.
        /// </summary>
        private bool SolveIntersections(FrustumConstraintManager fcm, ref IsoModel periodicalBestModel)
        {
            List<LinearIntersection> intersects = fcm.Model.GetIntersections(ModelType.LOGICAL, false, true);
            if (intersects == null || intersects.Count <= 0)
                return false;

            IsoModel bestModel = null;
            int iterations = 0;
            bool solved = SolveIntersections(intersects, new List<LinearIntersection>(), fcm, ref bestModel, intersects.Count, ref iterations);

            if (!solved)
            {
                if (bestModel != null)
                    periodicalBestModel = bestModel;
            }
            return solved;
        }

        /// <summary>
        /// Depth-first backtracking. Each unmarked intersection is marked, and each of its stretch
        /// options is applied and evaluated. On success the intersections are re-read: none left
        /// means true; fewer than dMinIntersects means a dimensioned clone is stored in bestModel,
        /// and the search recurses. When recursion fails, the evaluation and the ratios are rolled
        /// back and the next option is tried. The intersection is unmarked after all its options,
        /// so other branches of the search can try it.
        /// </summary>
        private bool SolveIntersections(List<LinearIntersection> intersects, List<LinearIntersection> solved, FrustumConstraintManager fcm, ref IsoModel bestModel, int dMinIntersects, ref int iterations)
        {
            IsoGeometryConfig geomConfig = Controller.Config.Settings.Geometry;

            // The loop keeps iterating over the list it started with, since reassigning intersects
            // below does not change the running enumerator.
            foreach (LinearIntersection inter in intersects)
            {
                if (!solved.Contains(inter))
                {
                    solved.Add(inter);
                    foreach (var stretchOption in inter.GetStretchOptions())
                    {
                        // stretchPercent is the fraction each option pipe grows; for example, a
                        // key of 15 over pipes totalling 60 gives 0.25.
                        var stretchPercent = stretchOption.Key / stretchOption.Value.Sum(p => p.Representation.Length);
                        // In MaxDistortionRatio mode an option is skipped if any tracked pipe
                        // would exceed the limit. For example, a ratio of 1.1 times 1.25 gives
                        // 1.375, which is rejected against a limit of 1.3.
                        if (IntersectionType.MaxDistortionRatio != geomConfig.IntersectionType ||
                            !stretchOption.Value.Any(p => m_PipeDistortionRatios.ContainsKey(p) &&
                                       m_PipeDistortionRatios[p] * (1 + stretchPercent) > geomConfig.MaxDistortionRatio))
                        {
                            foreach (var pipe in stretchOption.Value)
                            {
                                fcm.StretchPipe(pipe, pipe.Representation.Length * stretchPercent, EndPointType.BOTH);
                                if (m_PipeDistortionRatios.ContainsKey(pipe))
                                    m_PipeDistortionRatios[pipe] *= (1 + stretchPercent);
                            }

                            // A failed evaluation only divides the ratios back before moving on to
                            // the next option.
                            if (fcm.Evaluate() != GeomStatus.Success)
                            {
                                // rollback on failure
                                foreach (var pipe in stretchOption.Value)
                                {
                                    if (m_PipeDistortionRatios.ContainsKey(pipe))
                                        m_PipeDistortionRatios[pipe] /= (1 + stretchPercent);
                                }
                                continue;
                            }

                            // we need a stable resolution loop as much as possible
                            intersects = fcm.Model.GetIntersections(ModelType.LOGICAL, false, true);

                            // exit :succ
                            if (intersects == null || intersects.Count <= 0)
                                return true;
                            // dMinIntersects is passed by value, so each level compares against
                            // the best count known when it was entered; the clone is dimensioned
                            // so that it can be used directly as a result.
                            if (intersects.Count < dMinIntersects)
                            {
                                dMinIntersects = intersects.Count;
                                bestModel = fcm.Model.Clone();
                                bestModel.SetBranches();
                                m_dimensionSolver.ProcessIsoModel(bestModel);
                            }

                            // milestone
                            if (++iterations < INTERSECTION_ITERATIONS && SolveIntersections(intersects, solved, fcm, ref bestModel, dMinIntersects, ref iterations))
                                return true;

                            // Reached when the deeper search failed or the iteration cap was hit;
                            // the stretch is undone before the next option so that options are
                            // tried from the same state.
                            fcm.RollbackEvaluation();

                            foreach (var pipe in stretchOption.Value)
                            {
                                if (m_PipeDistortionRatios.ContainsKey(pipe))
                                    m_PipeDistortionRatios[pipe] /= (1 + stretchPercent);
                            }
                        }
                    }
                    // Unmarking lets this intersection be tried again by searches that start from
                    // other intersections.
                    solved.Remove(inter);
                }
            }
            return false;
        }

        private int ComparePipes(Tuple<IsoComponent, int> a, Tuple<IsoComponent, int> b)
        {
            // Orders pipes by ascending fitting count first, then by ascending model length, so
            // ties in fitting count run from short to long.
            int iCompare = a.Item2.CompareTo(b.Item2);
            if (iCompare == 0)
                iCompare = a.Item1.Model.Length.CompareTo(b.Item1.Model.Length);
            return iCompare;
        }

        /// <summary>
        /// Builds the resize order, and as a side effect resets m_PipeDistortionRatios to 1.0 for
        /// exactly these pipes. Pipes not listed here are not tracked, and the ratio checks ignore
        /// them.
        /// </summary>
        private List<Tuple<IsoComponent, int>> OrderedPipes(IsoModel model, IEnumerable<IsoComponent> pipes)
        {
            List<Tuple<IsoComponent, int>> header = new List<Tuple<IsoComponent, int>>();

            m_PipeDistortionRatios = new Dictionary<IsoComponent, double>();

            if (pipes != null)
            {
                foreach (var pipe in pipes)
                {
                    // Fittings on a pipe are its logical neighbours minus its two ends, floored at
                    // zero; for example, five related components give 3.
                    int iFittings = Math.Max(0, model.FindRelated(RelationType.LOGICAL, pipe).Count() - 2);
                    header.Add(new Tuple<IsoComponent, int>(pipe, iFittings));
                    m_PipeDistortionRatios.Add(pipe, 1);
                }
            }

            header.Sort(ComparePipes);
            return header;
        }

        /// <summary>
        /// Ratio-based resizing. Vent/drain pipes are sized first, and only that happens when
        /// bFullResize is false. Other pipes are ordered by OrderedPipes, and each desired length
        /// is at most dNPRRatio times the previous one. Each pipe is then lengthened for inline
        /// fittings and branch annotation, and the lengths are applied with or without
        /// reference-dimension handling. Returns whether any pipe was changed.
        /// </summary>
        private bool ResizePipesWithNPR(FrustumConstraintManager fcm, Dictionary<long, int> branchAnno, bool bFullResize = true)
        {
            bool m_bChanged = false;
            IsoModel model = fcm.Model;
            List<IsoComponent> ventDrainPipes = GetVentDrainPipes(model);
            if (ventDrainPipes == null)
                ventDrainPipes = new List<IsoComponent>();

            List<IsoComponent> branchPipes = ventDrainPipes;

            // Vent and drain pipes are resized without evaluation; later Evaluate calls apply the
            // change.
            bool bVentChanged = ResizeVentDrainPipes(fcm, ventDrainPipes);
            m_bChanged |= bVentChanged;

            if (!bFullResize)
                return m_bChanged;

            IEnumerable<IsoComponent> pipes;
            if (fcm.ModelHasLoops)
                pipes = model.Components.Where(c => c.Model is Pipe && !branchPipes.Contains(c));
            else
                pipes = fcm.Model.Components.Where(c => c.Model is Pipe && !(c.Config is IIsoVentAndDrainConfig));
            // With loops, every pipe except the vent/drain list is resized; without loops, pipes
            // with a vent/drain config are excluded.
            List<Tuple<IsoComponent, int>> orderedPipes = OrderedPipes(fcm.Model, pipes);

            // Try to resize the pipes.
            if (orderedPipes == null || orderedPipes.Count <= 0)
                return m_bChanged;

            // Vents, drains and connections are too short and may surrender interferences.
            // So, extend main run's row on drains e vents to calculate NPR.
            if (orderedPipes.Count < 2 && ventDrainPipes.Count == 0)
                return m_bChanged;

            // Neighbouring desired lengths may differ by at most this factor, which keeps short
            // and long runs visually comparable.
            double dNPRRatio = 1.2;
            List<double> pipeLengths = new List<double>(orderedPipes.Count);
            List<double> pipeDesiredLengths = new List<double>(orderedPipes.Count);

            // The first pipe keeps its length but is raised to the minimum. For example, with
            // elbow 10 a 20-long pipe becomes 30.
            double dFirst = Math.Max(orderedPipes[0].Item1.Representation.Length, MIN_PIPE_LENGTH_FACTOR * m_dElbowSize);
            pipeDesiredLengths.Add(dFirst);
            pipeLengths.Add(dFirst);
            for (int index = 1; index < orderedPipes.Count; ++index)
            {
                // Chained lengths: with model lengths 100, 150 and 160 after the first, the
                // desired lengths go 30, 36 (capped by 1.2), then 38.4 (ratio 1.067). Because the
                // order is by fitting count first, a ratio below 1 shrinks the next length.
                pipeDesiredLengths.Add(pipeDesiredLengths[index - 1] * Math.Min(dNPRRatio, orderedPipes[index].Item1.Model.Length / orderedPipes[index - 1].Item1.Model.Length));

                double dChecked = 0;
                // A pipe carrying k inline fittings needs k times the minimum length; for example,
                // 2 fittings with elbow 10 need 60.
                if (orderedPipes[index].Item2 > 0 && pipeDesiredLengths[index] < orderedPipes[index].Item2 * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR)
                {
                    dChecked = orderedPipes[index].Item2 * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR;
                }
                else
                {
                    dChecked = pipeDesiredLengths[index];
                }

                int annotationCount = 0;
                // The owning branch is found through CONTAINS_REVERSE, and its annotation count
                // gives one elbow size of room per annotation.
                IsoComponent compBranch = model.FindRelated(RelationType.CONTAINS_REVERSE, orderedPipes[index].Item1).FirstOrDefault();
                if (compBranch != null)
                    branchAnno.TryGetValue(compBranch.Id, out annotationCount);
                // Annotation room is skipped for models with loops, where pipe lengths follow the
                // loop rules instead.
                if (annotationCount > 0 && dChecked < m_dElbowSize * annotationCount && !fcm.ModelHasLoops)
                {
                    _log.Message(LogLevel.INFO, "Ensure sufficient length for annotation");
                    dChecked = m_dElbowSize * annotationCount;
                }

                pipeLengths.Add(dChecked);
            }

            // The maximum is taken over the non-reference-dimension pipes and starts at the
            // minimum, so it is never below 3 elbow sizes.
            double dMinPipeLength = MIN_PIPE_LENGTH_FACTOR * m_dElbowSize;
            double dMaxPipeLength = dMinPipeLength;
            for (int i = 0; i < orderedPipes.Count; ++i)
            {
                // skip reference dimension pipe from calculating maximum pipe length
                if (orderedPipes[i].Item1.Model.ClassName == "REFERENCE-DIMENSION")
                    continue;
                double dPipeLength = pipeLengths[i];
                if (dPipeLength > dMaxPipeLength)
                    dMaxPipeLength = dPipeLength;
            }

            PipeLengthInfo plInfo = new PipeLengthInfo();
            plInfo.MaxLength = dMaxPipeLength;
            plInfo.MinLength = dMinPipeLength;

            Dictionary<IsoComponent, double> pipeDesiredLengthCache = new Dictionary<IsoComponent, double>();
            for (int listIndex = 0; listIndex < orderedPipes.Count; ++listIndex)
            {
                double dDesiredLen = pipeLengths[listIndex];
                IsoComponent comp = orderedPipes[listIndex].Item1;

                // A reference-dimension pipe is bounded by the lengths of its neighbours in the
                // sorted list and then clamped by CorrectDesiredLengthOfDummyPipe.
                if (comp.Model.ClassName == "REFERENCE-DIMENSION")
                {
                    // to keep the original pipe's length, save the pipe's length with temprary value.
                    if (listIndex == 0)
                    {
                        plInfo.HasShorterLength = false;
                        plInfo.HasLongerLength = true;
                        plInfo.LongerPipeLength = pipeLengths[1];
                    }
                    else if (listIndex == orderedPipes.Count - 1)
                    {
                        plInfo.HasShorterLength = true;
                        plInfo.ShorterPipeLength = pipeLengths[listIndex - 1];
                        plInfo.HasLongerLength = false;
                    }
                    else
                    {
                        plInfo.HasShorterLength = true;
                        plInfo.ShorterPipeLength = pipeLengths[listIndex - 1];
                        plInfo.HasLongerLength = true;
                        plInfo.LongerPipeLength = pipeLengths[listIndex + 1];
                    }

                    CorrectDesiredLengthOfDummyPipe(plInfo, dNPRRatio, ref dDesiredLen);
                }

                // A pipe listed twice keeps its first desired length.
                if (!pipeDesiredLengthCache.ContainsKey(comp))
                    pipeDesiredLengthCache.Add(comp, dDesiredLen);
            }

            IEnumerable<IsoComponent> refDimStuffs = fcm.Model.Components.Where(c => c.Model is ReferenceDimensionComponent);
            bool bFoundRefDims = refDimStuffs != null && refDimStuffs.Count() > 0;

            // With reference dimensions, related dummy pipes are rescaled to match their longest
            // sibling and applied stepwise; otherwise each pipe is changed by the difference to
            // its desired length and evaluated at once.
            if (bFoundRefDims)
            {
                List<DummyPipeInfo> dummyPipeInfos = GetDummyPipeInfos(model);
                CorrectDesiredLengthOfDummyPipes(pipeDesiredLengthCache, dummyPipeInfos, dMinPipeLength, dNPRRatio);
                foreach (KeyValuePair<IsoComponent, double> pair in pipeDesiredLengthCache)
                {
                    bool bScaledBySteps = ScalePipeBySteps(fcm, pair.Key, pair.Value);
                    m_bChanged |= bScaledBySteps;
                }
            }
            else
            {
                foreach (KeyValuePair<IsoComponent, double> pair in pipeDesiredLengthCache)
                {
                    bool bScaled = ScalePipeWithEvaluation(fcm, pair.Key, pair.Value - pair.Key.Representation.Length);
                    m_bChanged |= bScaled;
                }
            }

            return m_bChanged;
        }

        /// <summary>
        /// With a loop the vent/drain pipes come from Util.GetVentDrainPipesFromModelWithLoop;
        /// otherwise they are the pipes whose config is a vent/drain config. A null model returns
        /// null.
        /// </summary>
        private List<IsoComponent> GetVentDrainPipes(IsoModel model)
        {
            if (model == null)
                return null;

            List<IsoComponent> pipes;

            if (SplitUtilities.HasLoop(model) == true)
            {
                pipes = Util.GetVentDrainPipesFromModelWithLoop(model); // from a model with paths created on an user input
            }
            else
            {
                pipes = model.Components.Where(c => c.Model is Pipe && (c.Config is IIsoVentAndDrainConfig)).ToList();
            }

            return pipes;
        }
        /// <summary>
        /// Sets every listed pipe to five elbow sizes without evaluation; for example, with elbow
        /// 10 a 35-long pipe grows by 15. Returns true if any pipe changed.
        /// </summary>
        private bool ResizeLoopBranchPipes(FrustumConstraintManager fcm, List<IsoComponent> loopBranchPipes)
        {
            if (fcm == null || loopBranchPipes == null || loopBranchPipes.Count <= 0)
                return false;

            bool bResized = false;

            // Single pipe lines of a model with loops need more opacity on sizing 
            // in order to fit CenterPoint Tag/flange/Dimension across drawings 
            // that are flipped rightleft in case of alternate drawing
            double dFinalLoopBranchSize = 5 * m_dElbowSize;

            foreach (IsoComponent pipe in loopBranchPipes)
            {
                double dDesiredLen = dFinalLoopBranchSize;
                double dPipeGrowth = dDesiredLen - pipe.Representation.Length;
                if (!Util.FuzzyZero(dPipeGrowth))
                {
                    bool bResizeSuccessful = ScalePipeWithoutEvaluation(fcm, pipe, dPipeGrowth);
                    if (!bResized && bResizeSuccessful)
                        bResized = true;
                }
            }
            return bResized;
        }
        /// <summary>
        /// All listed pipes get one target length, applied without evaluation. With loops the
        /// target is the minimum length; otherwise the longest vent/drain run is clamped between 3
        /// and 4 elbow sizes. Returns true if any pipe changed.
        /// </summary>
        private bool ResizeVentDrainPipes(FrustumConstraintManager fcm, List<IsoComponent> ventDrainPipes)
        {
            if (fcm == null || ventDrainPipes == null || ventDrainPipes.Count <= 0)
                return false;

            bool bResized = false;

            // For example, with elbow 10 a longest run of 25 gives a target of 30, and a longest
            // run of 55 gives 40.
            double dMaxRunLength = ventDrainPipes.Max(c => c.Representation.Length);
            foreach (IsoComponent pipe in ventDrainPipes)
            {
                double dDesiredLen = pipe.Representation.Length;
                if (fcm.ModelHasLoops)
                {
                    dDesiredLen = MIN_PIPE_LENGTH_FACTOR * m_dElbowSize;   // Vent pipes must be manageable
                }
                else
                {
                    // Vent pipes must be manageable
                    dDesiredLen = Math.Min(4 * m_dElbowSize, Math.Max(dMaxRunLength, MIN_PIPE_LENGTH_FACTOR * m_dElbowSize));
                }

                // Near-zero growth is skipped, so pipes already at the target count as unchanged.
                double dPipeGrowth = dDesiredLen - pipe.Representation.Length;
                if (!Util.FuzzyZero(dPipeGrowth))
                {
                    bool bResizeSuccessful = ScalePipeWithoutEvaluation(fcm, pipe, dPipeGrowth);
                    if (!bResized && bResizeSuccessful)
                        bResized = true;
                }
            }
            return bResized;
        }

        /// <summary>
        /// After the longest dummy pipe of each reference dimension is given its desired length,
        /// the related dummy pipes are scaled by the same factor. Results below the minimum are
        /// raised to the minimum times the ratio. Only pipes already in the dictionary are updated.
        /// </summary>
        private void CorrectDesiredLengthOfDummyPipes(Dictionary<IsoComponent, double> pipeDesiredLengths, List<DummyPipeInfo> dummyPipeInfos, double dMinPipeLength, double dNPRRatio)
        {
            if (pipeDesiredLengths == null || pipeDesiredLengths.Count <= 0)
                return;

            if (dummyPipeInfos == null || dummyPipeInfos.Count <= 0)
                return;

            foreach (DummyPipeInfo dpInfo in dummyPipeInfos)
            {
                IsoComponent refDimComp = dpInfo.MaxLengthDummyPipe;
                if (refDimComp == null)
                    continue;

                double dMaxLengthDummyPipeDesiredLen = GetCachedDesiredLength(refDimComp, pipeDesiredLengths);
                if (Util.FuzzyZero(dMaxLengthDummyPipeDesiredLen))
                    continue;

                List<IsoComponent> relatedcomps = dpInfo.RelatedDummyPipes;
                if (relatedcomps == null || relatedcomps.Count <= 0)
                    continue;

                // maximum length dummy pipe was resized. So, other dummy pipes must be adjusted.
                foreach (IsoComponent dummyPipe in relatedcomps)
                {
                    // For example, a longest dummy pipe going from 50 to 75 takes a 20-long
                    // sibling to 30; with a minimum of 30, a result of 25 would become 36 instead.
                    double dResizedDLen = dMaxLengthDummyPipeDesiredLen * dummyPipe.Representation.Length / refDimComp.Representation.Length;
                    if (dResizedDLen < dMinPipeLength)
                    {
                        dResizedDLen = dMinPipeLength * dNPRRatio;
                    }

                    if (pipeDesiredLengths.ContainsKey(dummyPipe))
                    {
                        pipeDesiredLengths[dummyPipe] = dResizedDLen;
                    }
                }
            }
        }

        /// <summary>
        /// Linear lookup by reference; 0 means absent, and the caller treats 0 as skip.
        /// </summary>
        private double GetCachedDesiredLength(IsoComponent dummyPipe, Dictionary<IsoComponent, double> dummyPipeDesiredLengths)
        {
            if (dummyPipe == null || dummyPipeDesiredLengths == null || dummyPipeDesiredLengths.Count <= 0)
                return 0;

            foreach (KeyValuePair<IsoComponent, double> pair in dummyPipeDesiredLengths)
            {
                if (dummyPipe == pair.Key)
                    return pair.Value;
            }

            return 0;
        }

        /// <summary>
        /// Splits a large change into equal evaluated steps. For example, current 100 and desired
        /// 30 give a growth of -70 and floor(70 / 30) = 2, so two steps of -35 are taken. Current
        /// 10 and desired 40 give floor(0.75) = 0, so a single step is taken. Returns true whenever
        /// the growth is non-zero, whatever the evaluations report.
        /// </summary>
        private bool ScalePipeBySteps(FrustumConstraintManager fcm, IsoComponent comp, double dDesiredLength)
        {
            if (fcm == null || comp == null)
                return false;

            bool bScaled = false;
            double dPipeGrowth = dDesiredLength - comp.Representation.Length;
            if (!Util.FuzzyZero(dPipeGrowth))
            {
                bScaled = true;
                double dQuo = Math.Floor(Math.Abs(dPipeGrowth) / dDesiredLength);
                if (dQuo > 1)
                {
                    double dGrowth = dPipeGrowth / dQuo;
                    for (double d = 0; d < dQuo; d++)
                    {
                        ScalePipeWithEvaluation(fcm, comp, dGrowth);
                    }
                }
                else
                {
                    ScalePipeWithEvaluation(fcm, comp, dPipeGrowth);
                }
            }

            return bScaled;
        }

        /// <summary>
        /// True only if the pipe was stretched or shrunk and the evaluation afterwards returned
        /// Success.
        /// </summary>
        private bool ScalePipeWithEvaluation(FrustumConstraintManager fcm, IsoComponent comp, double desiredGrowth)
        {
            if (fcm == null || comp == null)
                return false;

            bool bScaled = ScalePipeWithoutEvaluation(fcm, comp, desiredGrowth);
            if (bScaled)
            {
                GeomStatus geomStatus = fcm.Evaluate();
                if (geomStatus != GeomStatus.Success)
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Positive growth stretches both ends and negative growth shrinks them, with the amount
        /// passed as a positive length; near-zero growth changes nothing and returns false.
        /// </summary>
        private bool ScalePipeWithoutEvaluation(FrustumConstraintManager fcm, IsoComponent comp, double desiredGrowth)
        {
            if (fcm == null || comp == null)
                return false;

            if (Util.FuzzyZero(desiredGrowth))
                return false;

            if (desiredGrowth > 0)
                fcm.StretchPipe(comp, desiredGrowth, EndPointType.BOTH);
            else
                fcm.ShrinkPipe(comp, -desiredGrowth, EndPointType.BOTH);

            return true;
        }

        /// <summary>
        /// Clamps a dummy pipe's desired length to the window between MinPipeLength and
        /// MaxPipeLength, with both ends capped at MaxLength. Above the window it is set to the
        /// top; below it, to the bottom times the ratio. For example, a window of 20 to 60 with
        /// MaxLength 50 turns 70 into 50 and 10 into 24.
        /// </summary>
        private bool CorrectDesiredLengthOfDummyPipe(PipeLengthInfo plInfo, double dNPRatio, ref double dDesiredLen)
        {
            if (plInfo == null)
                return false;
            double dMaxPipeLength = Math.Max(plInfo.MaxPipeLength, plInfo.MinPipeLength); // reference dimension line's maximum length
            dMaxPipeLength = Math.Min(dMaxPipeLength, plInfo.MaxLength);
            double dMinPipeLength = Math.Min(plInfo.MinPipeLength, plInfo.MaxPipeLength); // reference dimension line's minimum length
            dMinPipeLength = Math.Min(dMinPipeLength, plInfo.MaxLength);

            if (dDesiredLen > dMaxPipeLength)
            {
                dDesiredLen = dMaxPipeLength;
            }
            else if (dDesiredLen < dMinPipeLength)
            {
                dDesiredLen = dMinPipeLength * dNPRatio;
            }

            return true;
        }

        /// <summary>
        /// For each reference-dimension component, its REFDIM-related components are split into the
        /// longest one, the first found winning on ties, and the rest. Returns null when the model
        /// has no reference-dimension components.
        /// </summary>
        private List<DummyPipeInfo> GetDummyPipeInfos(IsoModel model)
        {
            if (model == null)
                return null;

            List<IsoComponent> refDimComps = model.Components.Where(c => c.Model is ReferenceDimensionComponent).ToList();
            if (refDimComps == null || refDimComps.Count <= 0)
                return null;

            List<DummyPipeInfo> dummyPipeInfos = new List<DummyPipeInfo>();
            foreach (IsoComponent refDimComp in refDimComps)
            {
                // reference dimension can provide maximum related dummy pipe
                List<IsoComponent> relcomps = model.FindRelated(RelationType.REFDIM, refDimComp).ToList();
                if (relcomps == null || relcomps.Count <= 0)
                    continue;

                IsoComponent maxLenComp = relcomps[0];
                double dMaxLen = relcomps[0].Representation.Length;
                foreach (IsoComponent relComp in relcomps)
                {
                    double dRelLen = relComp.Representation.Length;
                    if (dRelLen > dMaxLen)
                    {
                        dMaxLen = dRelLen;
                        maxLenComp = relComp;
                    }
                }

                DummyPipeInfo dummyPipeInfo = new DummyPipeInfo();
                dummyPipeInfo.MaxLengthDummyPipe = maxLenComp;
                List<IsoComponent> tempRelComps = new List<IsoComponent>();
                foreach (IsoComponent relComp in relcomps)
                {
                    if (relComp == maxLenComp)
                        continue;

                    tempRelComps.Add(relComp);
                }

                dummyPipeInfo.RelatedDummyPipes = tempRelComps;

                if (!dummyPipeInfos.Contains(dummyPipeInfo))
                    dummyPipeInfos.Add(dummyPipeInfo);
            }

            return dummyPipeInfos;
        }

        /// <summary>
        /// Brings each fitting's geometry to its symbol size. The block extents are multiplied by
        /// the configured symbol scale and divided by the fitting's length and height to give the
        /// scale factors. Skewed fittings then get their skews or geometry re-evaluated. Returns
        /// true if any fitting was scaled.
        /// </summary>
        private bool ScaleFittings(FrustumConstraintManager fcm)
        {
            List<int> mpvMasters = Util.GetSkewedMPVIdsOnLoop(fcm.Model);

            bool bScaledFittings = false;
            IEnumerable<IsoComponent> componentList = fcm.Model.Components.Where(c => c.Representation is Fitting);
            foreach (IsoComponent component in componentList)
            {
                double dModelScale = component.Config.Symbols.Scale;

                Fitting fitting = component.Representation as Fitting;
                bool bSymbolsOnly = !(fitting is Connector) && !(fitting is EndConnection);
                ObjectId blockTableRecordId = Controller.Symbol.FindBlock(fitting.SymbolName, bSymbolsOnly);
                Extents3d extents = Controller.Symbol.GetBlockExtents(blockTableRecordId, fitting);

                // For example, a symbol 2 units wide at scale 5 is 10 wide; on an 8-long fitting
                // that gives deltaW 1.25.
                double symbolW = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X) * dModelScale;
                double symbolH = Math.Abs(extents.MaxPoint.Y - extents.MinPoint.Y) * dModelScale;

                // Establish a minimum size for the fitting (for buttwelds)
                if (Util.FuzzyZero(symbolW) && !Util.FuzzyZero(fitting.Length))
                    symbolW = 10.0 * Autodesk.AutoCAD.Geometry.Tolerance.Global.EqualPoint;
                // A zero-size symbol on a fitting with real size gets a tiny width or height, so
                // the fitting is shrunk towards it instead of being left at its geometric size.
                if (Util.FuzzyZero(symbolH) && !Util.FuzzyZero(fitting.Height))
                    symbolH = 10.0 * Autodesk.AutoCAD.Geometry.Tolerance.Global.EqualPoint;

                // A zero symbol or fitting size gives a factor of 1, meaning no scaling along that
                // axis.
                double deltaW = Util.FuzzyZero(symbolW) || Util.FuzzyZero(fitting.Length) ? 1.0 : symbolW / fitting.Length;
                double deltaH = Util.FuzzyZero(symbolH) || Util.FuzzyZero(fitting.Height) ? 1.0 : symbolH / fitting.Height;

                if (!Util.FuzzyEqual(deltaW, 1.0) || !Util.FuzzyEqual(deltaH, 1.0))
                {
                    fcm.ScaleFitting(component, deltaW, deltaH);

                    if (Util.IsSkewed(component.Model))
                    {
                        // Skewed MPV need its master to be fixed to update the skews accordingly
                        if (component.Model is MultiPortValveSubComponent)
                        {
                            // A skewed valve subcomponent triggers a skew exaggeration unless its
                            // parent is in the list of skewed valves on a loop.
                            if (mpvMasters == null || !mpvMasters.Contains(Util.GetMPVParentId(component.Model)))
                                fcm.ExaggerateSkews();
                        }
                        else
                        {
                            fcm.Evaluate();
                        }
                    }
                    bScaledFittings = true;
                }
            }
            return bScaledFittings;
        }

        private GeomStatus ResizePipesAndScaleFittings(FrustumConstraintManager fcm)
        {
            // try just NPR pipes first (keeping in mind branch annotations)
            // then if still in no drawing areas, scale single pipes
            // keeping overall model shape

            Dictionary<long, int> annosPerBranch = GetAnnotationsPerBranch(fcm.Model);
            // Two rounds are possible: a full resize first, then a vent/drain-only round. The
            // second round runs only when the evaluation reports a canvas overlap on a model with
            // loops.
            GeomStatus status = GeomStatus.Unchanged;
            for (int i = 0; i < 2; i++)
            {
                bool bResized = ResizePipesWithNPR(fcm, annosPerBranch, i == 0 ? true : false);

                bool bScaledFittings = ScaleFittings(fcm);

                if ((status = fcm.Evaluate()) != GeomStatus.CanvasOverlap || !fcm.ModelHasLoops)
                {
                    // If any branch is skewed, slopes are fixed first and then skews are
                    // exaggerated, because pipe moves reposition the attached fittings.
                    bool bExaggerateSkew = fcm.Model.Find(RelationType.BRANCH).Any(b => Util.IsSkewed(b[ModelType.LOGICAL].XAxis));
                    if (!bExaggerateSkew)
                        break;

                    // Fix slopped pipes before exaggerating the skews.
                    fcm.ManipulateSlopes();
                    fcm.ExaggerateSkews(); // pipe moves do their homework positioning fittings attached to them, skews will need be exaggerated again if there are any
                    break;
                }
            }
            return status;
        }

        /// <summary>
        /// True as soon as any no-draw area of the title block is overlapped. With comps null, all
        /// logical and annotation components are checked.
        /// </summary>
        private bool OverlapsAnyNoDrawArea(IsoModel model, IEnumerable<IsoComponent> comps = null)
        {
            // get the nodrawing areas
            var noDrawings = from a in model.View.TitleBlockArea.DrawingAreas where AreaType.No_Draw == a.AreaType select a;

            // The component set is built once here, so that each area does not rebuild it.
            if (comps == null)
            {
                comps = model.Find(RelationType.LOGICAL).Union(model.Find(RelationType.ANNOTATION));
            }

            foreach (var area in noDrawings)
            {
                if (OverlapsNoDrawArea(model, area, comps))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The area's outline is built as a closed four-vertex polyline from its origin, width and
        /// height, and is disposed after the test.
        /// </summary>
        private bool OverlapsNoDrawArea(IsoModel model, IsoTitleBlockArea drawarea, IEnumerable<IsoComponent> comps = null)
        {
            if (drawarea == null)
                return false;

            if (comps == null)
            {
                comps = model.Find(RelationType.LOGICAL).Union(model.Find(RelationType.ANNOTATION));
            }

            Point2d minPoint = new Point2d(drawarea.Origin);
            Point2d maxPoint = new Point2d(drawarea.Origin[0] + drawarea.Width, drawarea.Origin[1] + drawarea.Height);

            bool overlaps = false;
            using (Polyline areaPolyline = new Polyline())
            {
                areaPolyline.AddVertexAt(0, minPoint, 0, 0, 0);
                areaPolyline.AddVertexAt(1, new Point2d(maxPoint.X, minPoint.Y), 0, 0, 0);
                areaPolyline.AddVertexAt(2, maxPoint, 0, 0, 0);
                areaPolyline.AddVertexAt(3, new Point2d(minPoint.X, maxPoint.Y), 0, 0, 0);
                areaPolyline.Closed = true;

                overlaps = ComponentOverlapsNoDrawArea(model, areaPolyline, minPoint, maxPoint, comps);
            }

            return overlaps;
        }

        /// <summary>
        /// Tests component entities against a no-draw outline. Each entity is moved into view space
        /// and intersected with the outline. A crossing point counts as an overlap unless it falls
        /// in the table region from DrawAreaUtils, which is enlarged by 0.2 and tested again. An
        /// entity wholly inside or outside the outline yields no points.
        /// </summary>
        private bool ComponentOverlapsNoDrawArea(IsoModel model, Polyline AreaPline, Point2d minPt, Point2d maxPt, IEnumerable<IsoComponent> comps)
        {
            bool bFirstTuring = true;
            bool res = false;
            DrawAreaUtils util = new DrawAreaUtils();

            foreach (IsoComponent comp in comps)
            {
                IEnumerable<DrawingEntity> entities = model.AsEntities(comp, ModelType.LOGICAL);
                if (entities == null)
                    continue;

                // some components have no entities: tee or end connectors
                IEnumerable<Entity> compEntities = entities.Select(e => e.Entity);

                // Angular dimensions are skipped and rotated dimensions are replaced by a
                // polyline, since intersections are not computed on the dimension object itself.
                foreach (Entity entity in compEntities)
                {
                    if (entity is Point3AngularDimension)
                        continue;

                    try
                    {
                        // A transform that fails is logged and the entity is tested as it is.
                        entity.TransformBy(model.ViewTransform);
                    }
                    catch
                    {
                        // to understand why some times this is degenerate, we need building some diagnostics tool
                        _log.Message(LogLevel.INFO, "Degenerate geometry");
                    }
                    RotatedDimension dim = entity as RotatedDimension;
                    Polyline3d dimRep = null;
                    // on angled dimensions intersectwith doesnt work 
                    // so try searching on the dimension's bounding box's intersection points
                    // it will not cover cases where there is no intersection points at bounding area however the dimension resides in its entirety on nodraw area
                    if (null != dim)
                    {
                        dimRep = Util.ConvertDimensionToPolyline(dim);
                    }
                    Point3dCollection pts = new Point3dCollection();
                    AreaPline.IntersectWith(dimRep == null ? entity : (Entity)dimRep, Intersect.OnBothOperands, new Plane(Point3d.Origin, Vector3d.ZAxis), pts, IntPtr.Zero, IntPtr.Zero);
                    if (null != pts && pts.Count > 0)
                    {
                        // Table extents are loaded once per cache lifetime. If that first load
                        // leaves the cache null, any later crossing counts as an overlap.
                        if (m_tabExtents == null)
                        {
                            if (bFirstTuring)
                            {
                                m_tabExtents = util.GetAllTablesExtents(model);
                                bFirstTuring = false;
                            }
                            else
                            {
                                res = true;
                                pts.Dispose();
                                if (null != dimRep)
                                {
                                    dimRep.Dispose();
                                    dimRep = null;
                                }
                                break;
                            }
                        }
                        // A null region means the crossing cannot be excused by a table, so it is
                        // an overlap.
                        Extents3d? extRot = util.FindExtents(model, minPt, maxPt, m_tabExtents);
                        if (null == extRot)
                        {
                            res = true;
                            pts.Dispose();
                            if (null != dimRep)
                            {
                                dimRep.Dispose();
                                dimRep = null;
                            }
                            break;
                        }
                        else
                        {
                            Polyline _areaPline = new Polyline();
                            // scale extests a little bit
                            double eps = 0.2;
                            // The region is widened by 0.2 on every side; crossing it means the
                            // entity reaches past the table region into the no-draw area.
                            _areaPline.AddVertexAt(0, new Point2d(extRot.Value.MinPoint.X - eps, extRot.Value.MinPoint.Y - eps), 0, 0, 0);
                            _areaPline.AddVertexAt(1, new Point2d(extRot.Value.MaxPoint.X + eps, extRot.Value.MinPoint.Y - eps), 0, 0, 0);
                            _areaPline.AddVertexAt(2, new Point2d(extRot.Value.MaxPoint.X + eps, extRot.Value.MaxPoint.Y + eps), 0, 0, 0);
                            _areaPline.AddVertexAt(3, new Point2d(extRot.Value.MinPoint.X - eps, extRot.Value.MaxPoint.Y + eps), 0, 0, 0);
                            _areaPline.Closed = true;

                            pts.Clear();
                            _areaPline.IntersectWith(dimRep == null ? entity : (Entity)dimRep, Intersect.OnBothOperands, new Plane(Point3d.Origin, Vector3d.ZAxis), pts, IntPtr.Zero, IntPtr.Zero);
                            if (null != pts && pts.Count > 0)
                            {
                                res = true;
                                pts.Dispose();
                                if (null != dimRep)
                                {
                                    dimRep.Dispose();
                                    dimRep = null;
                                }
                                break;
                            }

                            _areaPline.Dispose();
                        }
                    }
                    if (null != dimRep)
                    {
                        dimRep.Dispose();
                        dimRep = null;
                    }
                }

                // NOTE never call dispose for comp!
                foreach (DrawingEntity e in entities)
                    e.Entity.Dispose();

                if (res)
                    break;
            }

            return res;
        }

        /// <summary>
        /// Before intersection solving, scales come from the weighted branch formula; after it, the
        /// proportional variant is used, which avoids the negative scales the subtraction can
        /// produce. Either result goes through CorrectPipeScales.
        /// </summary>
        private Dictionary<IsoComponent, double> GetPipeScales(IsoModel model, double dModelScaleX, double dModelScaleY, bool bAllPipes, bool bAfterSolvedIntersections, Dictionary<long, int> branchAnno, out bool bNeedsSplit)
        {
            Dictionary<IsoComponent, double> pipeScale;
            if (!bAfterSolvedIntersections)
            { // this is used before intersections are evaluated
                pipeScale = GetPipeScalesImp(model, dModelScaleX, dModelScaleY, bAllPipes, branchAnno, out bNeedsSplit);
            }
            else
            {  // Since the Pipe scales are calculated substracting the lengths of pipes the result can lead to negative scales
               // so this is used to get positive hopefully proportional pipe lengths
                pipeScale = GetPipeScalesProportionally(model, dModelScaleX, dModelScaleY, bAllPipes, out bNeedsSplit);
            }
            // Correct pipe scales that are too small or too large.
            return CorrectPipeScales(model, pipeScale);
        }

        private Dictionary<IsoComponent, double> GetPipeScalesImp(IsoModel model, double dModelScaleX, double dModelScaleY, bool bAllPipes, Dictionary<long, int> branchAnno, out bool bNeedsSplit)
        {
            Dictionary<IsoComponent, double> pipeScale = new Dictionary<IsoComponent, double>();
            bNeedsSplit = false;
            // The smaller of the two axis scales drives every pipe, so the model shrinks or grows
            // uniformly enough to fit both axes.
            double scaleDelta = Math.Min(dModelScaleX, dModelScaleY);

            Dictionary<IsoComponent, bool> pipeOrientationDict = GetPipeOrientation(model, bAllPipes);

            // This weight factor increases resizing according to pipe orientations.
            int nOrizontalPipeCount = pipeOrientationDict.Count(a => a.Value == true);
            int nVerticalPipeCount = pipeOrientationDict.Count - nOrizontalPipeCount;
            // Weight for one orientation class: with 4 horizontal pipes it is 1 + 0.5 / 4 = 1.125,
            // so the fewer pipes share an axis, the more each one grows.
            double dOrizontalWeightFactor = 1 + ((nOrizontalPipeCount > 0) ? 0.5 / nOrizontalPipeCount : 0);
            double dVerticalWeightFactor = 1 + ((nVerticalPipeCount > 0) ? 0.5 / nVerticalPipeCount : 0);

            foreach (IsoComponent branch in model.Find(RelationType.BRANCH))
            {
                IEnumerable<IsoComponent> branchPipes = model.FindRelated(RelationType.CONTAINS_REVERSE, branch);
                // Only pipes that GetPipeOrientation listed are resized; the other branch members
                // are treated as fixed length.
                IEnumerable<IsoComponent> pipesComps = branchPipes.Where(p => pipeOrientationDict.Keys.Contains(p));
                if (pipesComps.Count() <= 0)
                    continue;

                // dTotalInValue is the resizable pipe length of the branch, and dTotalOutValue is
                // the span of its fixed components measured along the branch.
                double dTotalInValue = pipesComps.Sum(p => p.Representation.Length);
                if (Util.FuzzyZero(dTotalInValue))
                    continue;

                IEnumerable<PipeRunComponent> comps = branchPipes.Except(pipesComps).Select(c => (PipeRunComponent)c.Representation);
                Branch branchRep = (Branch)branch.Representation;
                //get sum of branch's other components' length

                double dTotalOutValue = comps.Sum(f => branchRep.GetPointOnBranch(f, EndPointType.START).DistanceTo(branchRep.GetPointOnBranch(f, EndPointType.BOTH)));
                double scale;

                foreach (IsoComponent pipe in pipesComps)
                {
                    double dOrentWeight = 1;
                    bool bIsHorizontal = pipeOrientationDict[pipe];
                    if (bIsHorizontal)
                    {
                        // Extra weight applies only when this axis could grow by more than 1.2 and
                        // is not the limiting axis.
                        if (dModelScaleX > 1.2 && scaleDelta != dModelScaleX) // dModelScaleX is greater than 1.2 and at the same time differs from minimum scale value
                            dOrentWeight = dOrizontalWeightFactor;
                    }
                    else
                    {
                        if (dModelScaleY > 1.2 && scaleDelta != dModelScaleY) // dModelScaleY is greater than 1.2 and at the same time differs from minimum scale value
                            dOrentWeight = dVerticalWeightFactor;
                    }

                    // The fixed parts are compensated by the pipes. For example, with scale 0.8,
                    // fixed length 40 and pipe length 160, the scale is 0.8 - 0.2 * 40 / 160 =
                    // 0.75, and the 200-long branch becomes 120 + 40 = 160.
                    scale = dOrentWeight * scaleDelta + ((dOrentWeight * scaleDelta - 1) * dTotalOutValue / dTotalInValue);

                    // A negative result, from large fixed parts with a shrink, falls back to
                    // MinPipeScale.
                    if (scale < 0)
                        scale = MinPipeScale;

                    // Avoid resizing that generate pipes smaller than the elbow.
                    int dynamicCPs = pipe.Representation.DynamicConnectionPoints.Count;
                    // A shrinking pipe with dynamic connection points has its scale doubled and
                    // capped at 0.75; for example, 0.3 becomes 0.6, and 0.5 or 0.9 become 0.75.
                    if (scale < 1 && dynamicCPs > 0)
                    {
                        scale *= 2;
                        scale = Math.Min(scale, MinPipeScale);
                    }
                    IsoComponent branchTag = model.FindRelated(RelationType.CONTAINS_REVERSE, pipe).FirstOrDefault();
                    int annoCount = 0;
                    if (branchTag != null)
                        branchAnno.TryGetValue(branchTag.Id, out annoCount);

                    // The same rule applies to pipes in branches with more than five annotations
                    // that are not longer than one elbow size per annotation.
                    if (scale < 1 && annoCount > 5 && pipe.Representation.Length <= annoCount * m_dElbowSize)
                    {
                        scale *= 2;
                        scale = Math.Min(scale, MinPipeScale);

                    }
                    // Also avoid resizing that breaks NPR.
                    if (scale * pipe.Representation.Length >= scale * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR)
                        pipeScale.Add(pipe, scale);
                    else
                    {
                        // For a positive scale the test reduces to the pipe being shorter than the
                        // minimum length, which flags a split. The scale is then chosen so the
                        // pipe ends at scale times the minimum; for example, elbow 10, length 20
                        // and scale 0.75 give 1.125.
                        bNeedsSplit = true;
                        pipeScale.Add(pipe, scale * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR / pipe.Representation.Length);
                    }

                }
            }
            return pipeScale;
        }

        /// <summary>
        /// Same branch formula with no orientation weight. Pipes below the minimum length get the
        /// raised scale only if it is below 1 or the pipe lies on a loop connection; otherwise they
        /// keep scale 1.
        /// </summary>
        private Dictionary<IsoComponent, double> GetPipeScalesProportionally(IsoModel model, double dModelScaleX, double dModelScaleY, bool bAllPipes, out bool bNeedsSplit)
        {
            Dictionary<IsoComponent, double> pipeScale = new Dictionary<IsoComponent, double>();
            bNeedsSplit = false;

            IEnumerable<Connection<IsoComponent>> loopConnections = SplitterBase.FindLoopsInModel(model);

            double scaleDelta = Math.Min(dModelScaleX, dModelScaleY);

            foreach (IsoComponent branch in model.Find(RelationType.BRANCH))
            {
                IEnumerable<IsoComponent> branchPipes = model.FindRelated(RelationType.CONTAINS_REVERSE, branch);
                IEnumerable<IsoComponent> pipesToResize = branchPipes.Where(p => p.Model is Pipe && (bAllPipes || !(p.Config is IIsoVentAndDrainConfig)));
                if (pipesToResize.Count() <= 0)
                    continue;

                double dTotalInValue = pipesToResize.Sum(p => p.Representation.Length);
                if (Util.FuzzyZero(dTotalInValue))
                    continue;

                IEnumerable<PipeRunComponent> comps = branchPipes.Except(pipesToResize).Select(c => (PipeRunComponent)c.Representation);
                Branch branchRep = (Branch)branch.Representation;
                //get sum of branch's other components' length
                double dTotalOutValue = comps.Sum(f => branchRep.GetPointOnBranch(f, EndPointType.START).DistanceTo(branchRep.GetPointOnBranch(f, EndPointType.BOTH)));
                double scale;

                foreach (IsoComponent pipe in pipesToResize)
                {
                    // What happens when a pipe is in a loop spool? 
                    // We can assume anything outside branches is a loop spool pipe
                    bool bIsInLoopSpool = loopConnections != null && loopConnections.Any(a => a.Target == pipe || a.Source == pipe);
                    // The weight stays 1 here, so every pipe in a branch gets the same base scale.
                    double dOrentWeight = 1;

                    scale = dOrentWeight * scaleDelta + ((dOrentWeight * scaleDelta - 1) * dTotalOutValue / dTotalInValue);

                    if (scale < 0)
                        scale = MinPipeScale;

                    // Also avoid resizing that breaks NPR.
                    if (scale * pipe.Representation.Length >= scale * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR)
                        pipeScale.Add(pipe, scale);
                    else
                    {
                        bNeedsSplit = true;
                        // For example, elbow 10, length 20 and scale 0.5 give 0.75, which is below
                        // 1 and is used; scale 0.8 gives 1.2, which is kept only for loop-spool
                        // pipes.
                        if (scale * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR / pipe.Representation.Length < 1 || bIsInLoopSpool)
                            pipeScale.Add(pipe, scale * m_dElbowSize * MIN_PIPE_LENGTH_FACTOR / pipe.Representation.Length);
                        else
                        {
                            // might need a different way of addressing this if they ever want proportional
                            pipeScale.Add(pipe, 1);
                        }
                    }

                }
            }
            return pipeScale;
        }

        /// <summary>
        /// Maps each resizable branch pipe to true when its projected direction is within 45
        /// degrees of the X axis in view space. With bAllPipes false, vent/drain pipes are left
        /// out.
        /// </summary>
        private Dictionary<IsoComponent, bool> GetPipeOrientation(IsoModel model, bool bAllPipes)
        {
            Dictionary<IsoComponent, bool> pipeOrientation = new Dictionary<IsoComponent, bool>();

            foreach (IsoComponent branch in model.Find(RelationType.BRANCH))
            {
                IEnumerable<IsoComponent> branchPipes = model.FindRelated(RelationType.CONTAINS_REVERSE, branch);
                IEnumerable<IsoComponent> pipesToResize = branchPipes.Where(p => p.Model is Pipe && (bAllPipes || !(p.Config is IIsoVentAndDrainConfig)));
                if (pipesToResize.Count() <= 0)
                    continue;

                foreach (IsoComponent pipe in pipesToResize)
                {
                    // Get pipe orientation
                    Point3d startPoint = pipe.Representation.Start.Point.TransformBy(model.ViewTransform);
                    Point3d endPoint = pipe.Representation.End.Point.TransformBy(model.ViewTransform);
                    Point2d minPoint = new Point2d(startPoint.X, startPoint.Y);
                    Point2d maxPoint = new Point2d(endPoint.X, endPoint.Y);

                    Vector2d vec = maxPoint - minPoint;
                    double dAngleToXAxis = vec.GetAngleTo(Vector2d.XAxis);
                    // GetAngleTo returns 0 to pi, so both directions along X count: below pi/4 or
                    // above 3pi/4.
                    bool bIsHorizontal = false;

                    // a pipe within 45 degrees of the X axis is considered horizontal
                    if (dAngleToXAxis < (Math.PI / 4) || dAngleToXAxis > (3 * Math.PI / 4))
                        bIsHorizontal = true;

                    // Add a flag indicating whether the pipe is horizontal
                    pipeOrientation.Add(pipe, bIsHorizontal);
                }
            }
            return pipeOrientation;
        }

        /// <summary>
        /// Limits reference-dimension pipes to the longest scaled ordinary pipe. Pipes whose
        /// consecutive dynamic connection points lie closer than one elbow size get a fixed scale
        /// of 1.3333333333333333, which overrides the limit.
        /// </summary>
        private Dictionary<IsoComponent, double> CorrectPipeScales(IsoModel model, Dictionary<IsoComponent, double> pipeScales)
        {
            if (pipeScales.Count <= 0)
                return pipeScales;

            // Pipes that have NPR pipes introduced as a dummy pipes must be fixed at each different scaling ratio. 
            // So, these must not be bigger than longest pipe.

            double dLongestLength, dShortestLength;
            GetPipeLengthLimit(pipeScales, out dLongestLength, out dShortestLength);

            Dictionary<IsoComponent, double> modifiedScales = new Dictionary<IsoComponent, double>();

            // check if pipe scales are appropriate.        
            foreach (KeyValuePair<IsoComponent, double> pair in pipeScales)
            {
                IsoComponent pipe = pair.Key;
                double dScale = pair.Value;

                if (pipe != null && pipe.Model.ClassName == "REFERENCE-DIMENSION")
                {
                    double dPipeLength = pipe.Representation.Length * pair.Value;
                    // reference dimension pipe must not be larger than maximum length run except dummy pipe
                    if (dPipeLength > dLongestLength)
                    {
                        dScale = dLongestLength / pipe.Representation.Length;
                    }
                }

                if (pipe != null && pipe.Model.DynamicConnectionPoints.Count > 1)
                {
                    double minimum = double.MaxValue;
                    // Points are projected onto the view plane and compared in the order they are
                    // listed; coincident points are ignored.
                    var points = pipe.Representation.DynamicConnectionPoints.Select(c => c.Point.OrthoProject(model.ViewPlane));
                    for (int i = 0; i < points.Count() - 1; i++)
                    {
                        Point3d p = points.ElementAt(i);
                        Point3d q = points.ElementAt(i + 1);
                        double dPointsDistance = p.DistanceTo(q);
                        if (!Util.FuzzyZero(dPointsDistance) && dPointsDistance < minimum)
                            minimum = dPointsDistance;
                    }
                    // double.MaxValue stays as the minimum when every gap is zero, so that case
                    // does not trigger the fixed scale.
                    if (minimum < m_dElbowSize)
                        dScale = 1.3333333333333333;
                }
                modifiedScales.Add(pipe, dScale);
            }
            return modifiedScales;
        }

        /// <summary>
        /// Scans the scaled lengths of non-reference-dimension pipes; 0 acts as the unset marker,
        /// so a zero-length result does not set either limit.
        /// </summary>
        private void GetPipeLengthLimit(Dictionary<IsoComponent, double> pipeScales, out double longestLength, out double shortestLength)
        {
            longestLength = 0.0;
            shortestLength = 0.0;

            if (pipeScales == null || pipeScales.Count <= 0)
                return;

            // always reference line's pipe length must not be larger than maximum length rundummy pipes are not taken into consideration". In addition, the other dummy pipe lengts so that length must be calculated excepting dummy pipes.
            foreach (KeyValuePair<IsoComponent, double> pair in pipeScales)
            {
                IsoComponent pipe = pair.Key;

                if (pipe == null || pipe.Model.ClassName == "REFERENCE-DIMENSION")
                    continue;

                // get pipe's length
                double dPipeLength = pipe.Representation.Length * pair.Value;

                if (Util.FuzzyZero(longestLength))
                    longestLength = dPipeLength;

                if (Util.FuzzyZero(shortestLength))
                    shortestLength = dPipeLength;

                if (dPipeLength > longestLength)
                    longestLength = dPipeLength;

                if (dPipeLength < shortestLength)
                    shortestLength = dPipeLength;
            }
        }

        /// <summary>
        /// Sizes each reference dimension's dummy pipe so that the dimension overlaps other pipe
        /// extents by at most 10 percent. Default scale is 1; otherwise clones of the dimension are
        /// shifted along the dummy pipe in both directions and the best distance is turned into a
        /// scale. All scales are applied at once through ResizePipes.
        /// </summary>
        private void UpdateRefDimDummyPipe(FrustumConstraintManager fcm)
        {
            IsoModel model = fcm.Model;

            IEnumerable<IsoComponent> refDimComps = model.Components.Where(c => c.Model is ReferenceDimensionComponent);
            if (refDimComps.Count() == 0)
                return;

            Dictionary<IsoComponent, double> pipeScales = new Dictionary<IsoComponent, double>();

            // Extents come from temporary entities moved into view space; each entity is disposed,
            // and failures are logged and skipped.
            Func<IsoComponent, Extents3d> RepExtents = (IsoComponent c) =>
            {
                Extents3d compExts = new Extents3d();
                foreach (DrawingEntity ent in model.AsEntities(c, ModelType.LOGICAL))
                {
                    if (ent == null)
                        continue;
                    try
                    {
                        ent.Entity.TransformBy(model.ViewTransform);
                        compExts.AddExtents(ent.Entity.GeometricExtents);
                    }
                    catch (System.Exception ex)
                    {
                        _log.Message(LogLevel.INFO, ex.Message, ex);
                    }
                    finally
                    {
                        ent.Entity.Dispose();
                    }
                }
                return compExts;
            };

            List<Extents3d> allExt = new List<Extents3d>();
            IEnumerable<IsoComponent> pipes = model.Components.Where(c => c.Model is PipeRunComponent &&
                !Util.IsReferenceDimensionStuff(c.Model) && !Util.IsPointComponent(c.Model));
            foreach (IsoComponent pipe in pipes)
            {
                allExt.Add(RepExtents(pipe));
            }
            foreach (IsoComponent refDimComp in model.Components.Where(c => c.Model is ReferenceDimensionComponent))
            {
                IsoComponent dummyPipe = model.FindRelated(RelationType.LOGICAL, refDimComp).FirstOrDefault();
                if (dummyPipe == null)
                    continue;

                Extents3d refDimExt = RepExtents(refDimComp);
                // rmax is 1.2 times the larger side of the dimension's extents and sets the shift
                // step; rmin is the larger side of the dummy pipe and is the unit of the final
                // scale.
                double rmax = Math.Max(Math.Abs(refDimExt.MaxPoint.X - refDimExt.MinPoint.X), Math.Abs(refDimExt.MaxPoint.Y - refDimExt.MinPoint.Y)) * 1.2;
                Extents3d dummyPipeExt = RepExtents(dummyPipe);
                double rmin = Math.Max(Math.Abs(dummyPipeExt.MaxPoint.X - dummyPipeExt.MinPoint.X), Math.Abs(dummyPipeExt.MaxPoint.Y - dummyPipeExt.MinPoint.Y));

                pipeScales.Add(dummyPipe, 1);

                const double MaxOverlapAreaPercentage = 0.1; // Do not allow reference pipes to overlap more than 10% with any other item
                double dOverlap = GetOverlapArea(allExt, refDimExt);
                // GetOverlapArea returns intersection over summed areas, so the 0.1 limit
                // corresponds to an intersection of a fifth of two equal boxes.
                if (dOverlap > MaxOverlapAreaPercentage)
                {
                    Component dummy = dummyPipe.Representation;
                    Vector3d vdummy = dummy.XAxis.GetNormal();
                    double deltadis = rmax / 5;
                    // pmidle is the dummy pipe connection point not at the dimension's start;
                    // shifts are measured from it. The code assumes such a point exists.
                    IsoPoint3d pmidle = dummy.ConnectionPoints.FirstOrDefault(c => c.Point != refDimComp.Representation.Start.Point);


                    // Holds the lowest overlap seen and its distance; if no shift improves, the
                    // distance stays rmin and the scale stays 1.
                    double[] minOverlap = new double[] { dOverlap, rmin };
                    int i = 2;
                    // Runs twice, with steps of rmax / 5 and then double that. A positive shift is
                    // kept only if it avoids no-draw areas; a negative one only if it stays more
                    // than rmin / 2 from pmidle.
                    while (i-- > 0)  //For Dims we move them in both directions to find if they are a better fit
                    {
                        IsoComponent comp = refDimComp.Clone();
                        Matrix3d mat = Matrix3d.Displacement(vdummy * deltadis);
                        comp.Representation.TransformBy(mat);
                        if (!OverlapsAnyNoDrawArea(model, new List<IsoComponent>() { comp }))
                        {
                            double d = comp.Representation.Start.Point.DistanceTo(pmidle.Point);
                            dOverlap = GetOverlapArea(allExt, RepExtents(comp));
                            if (dOverlap < MaxOverlapAreaPercentage)
                            {
                                minOverlap[1] = d;
                                break;
                            }
                            else if (!Util.FuzzyEqual(dOverlap, minOverlap[0]) && minOverlap[0] > dOverlap)
                            {
                                minOverlap[0] = dOverlap;
                                minOverlap[1] = d;
                            }
                        }
                        comp = refDimComp.Clone();
                        mat = Matrix3d.Displacement(-vdummy * deltadis);
                        comp.Representation.TransformBy(mat);
                        double d1 = comp.Representation.Start.Point.DistanceTo(pmidle.Point);
                        if (d1 > rmin / 2)
                        {
                            dOverlap = GetOverlapArea(allExt, RepExtents(comp));
                            if (dOverlap < MaxOverlapAreaPercentage)
                            {
                                minOverlap[1] = d1;
                                break;
                            }
                            else if (!Util.FuzzyEqual(dOverlap, minOverlap[0]) && minOverlap[0] > dOverlap)
                            {
                                minOverlap[0] = dOverlap;
                                minOverlap[1] = d1;
                            }
                        }
                        deltadis += deltadis;
                    }
                    // For example, with rmin 40 and a chosen distance of 50, the dummy pipe scale
                    // is 1.25.
                    pipeScales[dummyPipe] = minOverlap[1] / rmin;
                }
            }
            ResizePipes(fcm, pipeScales);
        }

        /// <summary>
        /// Returns the largest value of intersection area over the summed areas of both boxes, so
        /// two identical boxes score 0.5. For example, two 10 by 10 boxes overlapping 5 by 10 give
        /// 50 / 200 = 0.25.
        /// </summary>
        private double GetOverlapArea(List<Extents3d> allExt, Extents3d c)
        {
            double maxArea = 0.0;
            foreach (Extents3d d in allExt)
            {
                double maxXMin = Math.Max(d.MinPoint.X, c.MinPoint.X);
                double maxYMin = Math.Max(d.MinPoint.Y, c.MinPoint.Y);
                double minXMax = Math.Min(d.MaxPoint.X, c.MaxPoint.X);
                double minYMax = Math.Min(d.MaxPoint.Y, c.MaxPoint.Y);

                if (maxXMin <= minXMax && maxYMin <= minYMax)
                {
                    double Intersection = Math.Abs(minXMax - maxXMin) * Math.Abs(minYMax - maxYMin);
                    double area1 = Math.Abs(d.MaxPoint.X - d.MinPoint.X) * Math.Abs(d.MaxPoint.Y - d.MinPoint.Y);
                    double area2 = Math.Abs(c.MaxPoint.X - c.MinPoint.X) * Math.Abs(c.MaxPoint.Y - c.MinPoint.Y);
                    // Boxes that only touch pass the test with zero area and so score 0.
                    double procent = Intersection / (area1 + area2);
                    if (procent > maxArea)
                        maxArea = procent;
                }
            }
            return maxArea;
        }

        /// <summary>
        /// All changes are applied without evaluation and then evaluated once, so the status
        /// reflects the combined resize. An empty dictionary or all near-zero changes return
        /// Unchanged.
        /// </summary>
        private GeomStatus ResizePipes(FrustumConstraintManager fcm, Dictionary<IsoComponent, double> pipeScales)
        {
            if (pipeScales.Count < 1)
            {
                return GeomStatus.Unchanged;
            }

            bool pipeChanged = false;
            foreach (var pair in pipeScales)
            {
                // For example, scale 1.25 on a 40-long pipe gives +10, and scale 0.75 gives -10.
                double amount = pair.Value * pair.Key.Representation.Length - pair.Key.Representation.Length;

                if (!Util.FuzzyZero(amount))
                {
                    bool changed = ScalePipeWithoutEvaluation(fcm, pair.Key, amount);
                    if (!pipeChanged && changed)
                        pipeChanged = true;
                }
            }

            if (pipeChanged)
            {
                return fcm.Evaluate();
            }
            return GeomStatus.Unchanged;
        }

        private bool IsModelSmallerThanCanvas(Extents3d modelExt, Extents3d canvasExt)
        {
            double modelWidth = Math.Abs(modelExt.MaxPoint.X - modelExt.MinPoint.X);
            double modelHeight = Math.Abs(modelExt.MaxPoint.Y - modelExt.MinPoint.Y);

            double canvasWidth = Math.Abs(canvasExt.MaxPoint.X - canvasExt.MinPoint.X);
            double canvasHeight = Math.Abs(canvasExt.MaxPoint.Y - canvasExt.MinPoint.Y);

            // Width must not exceed the canvas; height may exceed it by at most 0.001.
            return modelWidth <= canvasWidth && (modelHeight < canvasHeight || Util.FuzzyZero(modelHeight - canvasHeight, 0.001));
        }

        private GeomStatus ResizePipes(FrustumConstraintManager fcm, bool bAllPipes, bool bProportionally, Dictionary<long, int> branchAnno, ref double dScaleX, ref double dScaleY, out bool bNeedsSplit)
        {
            bNeedsSplit = false;
            GeomStatus status = GeomStatus.Unchanged;

            // Scales of 1 on both axes mean the model already matches the canvas, so nothing is
            // computed.
            if (Util.FuzzyEqual(dScaleX, 1) && Util.FuzzyEqual(dScaleY, 1))
                return status;

            Dictionary<IsoComponent, double> pipeScales = GetPipeScales(fcm.Model, dScaleX, dScaleY, bAllPipes, bProportionally, branchAnno, out bNeedsSplit);
            // On a canvas overlap the resize is redone in steps clamped to 0.5 to 2, and the steps
            // taken are divided out of the remaining scales.
            if ((status = ResizePipes(fcm, pipeScales)) == GeomStatus.CanvasOverlap)
            {
                // For example, X 3 and Y 1.5 take one step of 2 and 1.5, leaving 1.5 and 1; the
                // loop stops because Y reached 1. A failed step also stops it.
                while (!Util.FuzzyEqual(dScaleX, 1) && !Util.FuzzyEqual(dScaleY, 1))
                {
                    double newScaleX = Math.Min(Math.Max(dScaleX, 0.5), 2.0);
                    double newScaleY = Math.Min(Math.Max(dScaleY, 0.5), 2.0);

                    pipeScales = GetPipeScales(fcm.Model, newScaleX, newScaleY, bAllPipes, bProportionally, branchAnno, out bNeedsSplit);
                    if ((status = ResizePipes(fcm, pipeScales)) != GeomStatus.Success)
                        break;

                    dScaleX = dScaleX / newScaleX;
                    dScaleY = dScaleY / newScaleY;
                }
            }
            return status;
        }

        /// <summary>
        /// Fits the model into the canvas. Annotation is regenerated first, and the quick path only
        /// records the fit if the model is already inside and clear of no-draw areas. Otherwise
        /// pipes are resized, the model is centred, no-draw overlaps are handled and
        /// reference-dimension loops are reconnected. The fit is recorded against the canvas minus
        /// the no-draw areas.
        /// </summary>
        private void FitModelInCanvas(FrustumConstraintManager fcm, bool bQuick, bool bAfterSolvedIntersections)
        {
            // Margins are 12 for metric coordinates and 0.5 otherwise; canvasExt is the reduced
            // area used for resizing and centring.
            double margin = (fcm.Model.Units.Coordinates.IsMetric ? 12.0 : 0.5);
            double hmargin = (fcm.Model.Units.Coordinates.IsMetric ? 12.0 : 0.5);
            Extents3d canvasExt = Util.GetDrawingAreaExtentsWithoutRestriction(fcm.Model.View, margin, hmargin);

            double width = Math.Abs(canvasExt.MaxPoint.X - canvasExt.MinPoint.X);
            double height = Math.Abs(canvasExt.MaxPoint.Y - canvasExt.MinPoint.Y);
            Point3d cC = canvasExt.MinPoint;

            // The full canvas with no margins is the area used for the fit flag.
            Extents3d canvasExt0 = Util.GetDrawingAreaExtentsWithoutRestriction(fcm.Model.View, 0, 0);

            _log.Message(LogLevel.INFO, string.Format("Fit in canvas {0}", fcm.Model.DrawingName));
            _log.Message(LogLevel.INFO, string.Format("With Margins: W={0}, H={1}, E={2}", width, height, canvasExt.ToString()));
            _log.Message(LogLevel.INFO, string.Format("Full:         W={0}, H={1}, E={2}", Math.Abs(canvasExt0.MaxPoint.X - canvasExt0.MinPoint.X), Math.Abs(canvasExt0.MaxPoint.Y - canvasExt0.MinPoint.Y), canvasExt0.ToString()));
            _log.Message(LogLevel.INFO, string.Format("Model ext:     {0}", fcm.Model.GetExtents(ModelType.LOGICAL)));

            //After resizing run skew so that the generators do check for crossings and other annoyances
            GenerateSkewsAndDimensions(fcm);

            // Count pipe annotations per branch, to know which pipes to scale
            Dictionary<long, int> branchAnno = GetAnnotationsPerBranch(fcm.Model);

            // Taken after skews and dimensions are regenerated, so the extents include fresh
            // annotation.
            Extents3d modelExt = fcm.Model.GetExtents(ModelType.LOGICAL);

            // Special evaluation for Drawings Dimension
            if (bQuick)
            {
                // The union equals the canvas only if the model lies wholly inside it, which makes
                // this an inclusion test.
                Extents3d checkCan = canvasExt;
                checkCan.AddExtents(modelExt);
                Point3d minPt = new Point3d(checkCan.MinPoint.X, checkCan.MinPoint.Y, 0.0);
                Point3d maxPt = new Point3d(checkCan.MaxPoint.X, checkCan.MaxPoint.Y, 0.0);

                // Make sure the canvas is not overrun or overlapped with nodrawing danger zones.
                if (minPt.IsEqualTo(cC) && maxPt.IsEqualTo(canvasExt.MaxPoint) && !OverlapsAnyNoDrawArea(fcm.Model))
                {
                    SetModelFitIntoCanvas(fcm.Model, canvasExt0);
                    return;
                }
            }

            // Try to fit the model within the extents.
            bool bNeedsSplit = false;
            // A failed forced fit is only logged; centring and the later steps still run.
            if (!ForceModelInCanvas(fcm, width, height, canvasExt, branchAnno, bAfterSolvedIntersections, ref bNeedsSplit))
            {
                _log.Message(LogLevel.INFO, string.Format("Failed to fit model {0} into canvas", fcm.Model.DrawingName));
                _log.Message(LogLevel.INFO, string.Format("Model ext:     {0}", fcm.Model.GetExtents(ModelType.LOGICAL)));
            }


            // Move the model to the extents's middle
            modelExt = fcm.Model.GetExtents(ModelType.LOGICAL);
            double mWidth = modelExt.MaxPoint.X - modelExt.MinPoint.X;
            double mHeight = modelExt.MaxPoint.Y - modelExt.MinPoint.Y;

            // Both centres are built in view-plane coordinates and mapped to world space, so the
            // displacement moves the model in 3D.
            Point3d mC = new Point3d(modelExt.MinPoint.X + mWidth / 2, modelExt.MinPoint.Y + mHeight / 2, 0.0);
            mC = mC.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));
            Point3d gC = new Point3d(width / 2 + cC.X, height / 2 + cC.Y, 0.0);
            gC = gC.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));

            if (!gC.IsEqualTo(mC))
            {
                Matrix3d xform = Matrix3d.Displacement(gC - mC);
                fcm.TransformModel(xform, false);
                modelExt.TransformBy(xform);
                mC = mC.TransformBy(xform);
            }

            // The following condition is true as far as the fitting of the model is enforced,
            // This code is here even if the non forcing resize is out of the current sequence of RAA
            // since the FrustumConstraintManager method FitDrawingModelsIn() uses this Solver in the forced mode
            if (!ProcessIntersections && bNeedsSplit)
            {
                // This path is taken only when intersection processing is off, so no no-draw
                // handling or reconnection happens before the flag is set.
                if (!string.IsNullOrEmpty(fcm.Model.DrawingName))
                {
                    _log.Message(LogLevel.INFO, string.Format("Resize defined that model {0} may need splitting", fcm.Model.DrawingName));
                }
                SetModelFitIntoCanvas(fcm.Model, canvasExt0);
                return;
            }

            // Starts as the full canvas; each overlapped no-draw area is subtracted from it.
            Extents3d canvasSubstratNoDraw = canvasExt0;
            HandleModelOverlapWithNoDrawArea(fcm, canvasExt0, ref canvasSubstratNoDraw, ref bNeedsSplit);

            // The fitting moves reference-dimension parts without regard to their connections, so
            // the loops are reconnected afterwards.
            ReconnectRefdimLoop(fcm.Model);

            // Flag that the model fits or not into canvas
            SetModelFitIntoCanvas(fcm.Model, canvasSubstratNoDraw);
        }

        /// <summary>
        /// Repeats at most once per no-draw area. In each pass, every overlapped area is cut out of
        /// the free canvas, the model is refitted proportionally into what remains and re-centred
        /// there. The loop stops at the first pass with no overlap.
        /// </summary>
        private void HandleModelOverlapWithNoDrawArea(FrustumConstraintManager fcm, Extents3d canvasExt, ref Extents3d canvasSubstratNoDraw, ref bool bNeedsSplit)
        {
            // save it in case for no dra area
            canvasSubstratNoDraw = canvasExt;
            var noDrawings = from a in fcm.Model.View.TitleBlockArea.DrawingAreas where AreaType.No_Draw == a.AreaType select a;

            // force it to fit with the drawing area
            for (int drawAreaId = 0; drawAreaId < noDrawings.Count(); drawAreaId++)
            {
                // bOverlaps is reset for each pass, so a pass that finds no overlap ends the loop.
                bool bOverlaps = false;
                foreach (var area in noDrawings)
                {
                    if (OverlapsNoDrawArea(fcm.Model, area))
                    {
                        Extents3d ext = fcm.Model.GetExtents(ModelType.LOGICAL);
                        _log.Message(LogLevel.INFO, string.Format("{0} Overlaps no draw area <({1},{2}),{3},{4}>", ext, area.Origin[0], area.Origin[1], area.Width, area.Height));
                        // fit exactly the biggest fit
                        canvasSubstratNoDraw = Util.SubtractExtents(canvasSubstratNoDraw, area);
                        // Width, height and corner come from the remaining area after all
                        // subtractions so far, so later areas shrink it further.
                        Point3d minPt = canvasSubstratNoDraw.MinPoint;
                        double cWidth = Math.Abs(canvasSubstratNoDraw.MaxPoint.X - canvasSubstratNoDraw.MinPoint.X);
                        double cHeight = Math.Abs(canvasSubstratNoDraw.MaxPoint.Y - canvasSubstratNoDraw.MinPoint.Y);

                        Dictionary<long, int> branchAnno = GetAnnotationsPerBranch(fcm.Model);

                        // since line length may not meet the condition(canvasSubstratNoDraw as criteria) at first time.
                        if (!ForceModelInCanvas(fcm, cWidth, cHeight, canvasSubstratNoDraw, branchAnno, true, ref bNeedsSplit))
                        {
                            // A failed fit is logged and the model is still centred in the
                            // remaining area.
                            _log.Message(LogLevel.INFO, string.Format("Failed to fit model {0} into canvas with no draw area", fcm.Model.DrawingName));
                        }
                        // get new Model extents
                        Extents3d modelExtsNow = fcm.Model.GetExtents(ModelType.LOGICAL);
                        Point3d mCexpanded = new Point3d(modelExtsNow.MinPoint.X + (modelExtsNow.MaxPoint.X - modelExtsNow.MinPoint.X) / 2,
                            modelExtsNow.MinPoint.Y + (modelExtsNow.MaxPoint.Y - modelExtsNow.MinPoint.Y) / 2, 0.0);
                        mCexpanded = mCexpanded.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));

                        Point3d cCexpanded = new Point3d(cWidth / 2 + minPt.X, cHeight / 2 + minPt.Y, 0.0);
                        cCexpanded = cCexpanded.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));
                        if (!cCexpanded.IsEqualTo(mCexpanded))
                        {
                            Matrix3d xform = Matrix3d.Displacement(cCexpanded - mCexpanded);
                            fcm.TransformModel(xform, false);
                            modelExtsNow.TransformBy(xform);
                            mCexpanded = mCexpanded.TransformBy(xform);
                        }
                        ext = fcm.Model.GetExtents(ModelType.LOGICAL);

                        _log.Message(LogLevel.INFO, string.Format("Extents after fit model {0} into canvas with no draw area", ext));

                        bOverlaps = true;
                    } // if(NoDarw area overlaps)
                }// foreach nodraw area
                // We're done (we went through and didn't stop because there were no no drawing areas overlaps found.
                if (!bOverlaps)
                {
                    break;
                } // If overlapped
            } // For each nodraw area
        }

        // connections in reference dimension stuff, when fitting it has no rule to follow and loops may break
        // so have reconnected loops
        private void ReconnectRefdimLoop(IsoModel model)
        {
            // For each reference-dimension connection with both endpoints known, every
            // reference-dimension part reachable from the source is moved by the source-to-target
            // vector. Any moved part with a connection joining reference-dimension and ordinary
            // components then has its start snapped to that connection's target point.
            IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> refDimGraph = model.GetGraph(RelationType.REFDIM_CONNECTION);
            foreach (Relation<IsoComponent> rel in refDimGraph.Edges)
            {
                Connection<IsoComponent> con = rel as Connection<IsoComponent>;
                if (con == null)
                    continue;
                IsoPoint3d? start = con.GetSourcePoint(ModelType.LOGICAL);
                IsoPoint3d? end = con.GetTargetPoint(ModelType.LOGICAL);
                if (start == null || end == null)
                    continue;
                Matrix3d conMat = Matrix3d.Displacement(start.Value.Point.GetVectorTo(end.Value.Point));
                List<IsoComponent> comps = new List<IsoComponent>();
                GetAllRefDimStuffs(model, rel.Source, ref comps);
                foreach (IsoComponent comp in comps)
                {
                    comp.Representation.TransformBy(conMat);
                    Connection<IsoComponent> conex = model.FindConnections(comp).FirstOrDefault(c => !(Util.IsReferenceDimensionStuff(c.Source.Model) == Util.IsReferenceDimensionStuff(c.Target.Model)));
                    if (conex != null)
                    {
                        IsoPoint3d? min = conex.GetTargetPoint(ModelType.LOGICAL);
                        comp.Representation.Start.Point = min.Value.Point;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk over logical relations limited to reference-dimension parts; the list
        /// doubles as the visited set, so cycles end. The start component is always added.
        /// </summary>
        private void GetAllRefDimStuffs(IsoModel model, IsoComponent comp, ref List<IsoComponent> list)
        {
            if (list.Contains(comp))
                return;
            list.Add(comp);
            IEnumerable<IsoComponent> finds = model.FindRelated(RelationType.LOGICAL, comp).Where(c => Util.IsReferenceDimensionStuff(c.Model));
            foreach (IsoComponent find in finds)
            {
                GetAllRefDimStuffs(model, find, ref list);
            }
        }

        /// <summary>
        /// Tries a forced fit without vent/drain pipes. If that fails and NoExclusionsIfFailed is
        /// set, it tries again with all pipes, starting from the state the first attempt left.
        /// </summary>
        private bool ForceModelInCanvas(FrustumConstraintManager fcm, double width, double height, Extents3d canvasExt0, Dictionary<long, int> branchAnno, bool bProportional, ref bool bNeedsSplit)
        {
            bool bFittedIntoCanvas = false;

            bFittedIntoCanvas = ForceModelInCanvas(fcm, width, height, canvasExt0, branchAnno, false, bProportional, ref bNeedsSplit);

            if (!bFittedIntoCanvas && NoExclusionsIfFailed)
            {
                // this is just unlocking the nodraw areas to effectively make it fit
                // somewhere it can fit
                bFittedIntoCanvas = ForceModelInCanvas(fcm, width, height, canvasExt0, branchAnno, true, bProportional, ref bNeedsSplit);
            }

            return bFittedIntoCanvas;
        }

        /// <summary>
        /// Iterative fit. Scales are canvas size over model size; for example, a 400-wide canvas
        /// and a 500-wide model give 0.8. Each iteration resizes pipes and scales the whole model
        /// uniformly on a canvas overlap. It then regenerates annotation and reference-dimension
        /// pipes and re-measures. Any break leaves i below NumberOfResizeAttemps and is reported as
        /// fitted.
        /// </summary>
        private bool ForceModelInCanvas(FrustumConstraintManager fcm, double width, double height, Extents3d canvasExt0, Dictionary<long, int> branchAnno, bool bAllPipes, bool bProportional, ref bool bNeedsSplit)
        {
            Extents3d modelExt = fcm.Model.GetExtents(ModelType.LOGICAL);
            double mWidth = Math.Abs(modelExt.MaxPoint.X - modelExt.MinPoint.X);
            double mHeight = Math.Abs(modelExt.MaxPoint.Y - modelExt.MinPoint.Y);
            Point3d mC = new Point3d(modelExt.MinPoint.X + mWidth / 2, modelExt.MinPoint.Y + mHeight / 2, 0.0);
            mC = mC.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));
            double xs = width / mWidth;
            double ys = height / mHeight;
            bNeedsSplit = false;
            int i = 0;
            for (; i < NumberOfResizeAttemps; i++)
            {
                _log.Message(LogLevel.INFO, string.Format("Iteration = {0}, Scale X = {1}, Scale Y = {2}; Model W = {3}, Model H = {4}", i, xs, ys, mWidth, mHeight));

                double tmpxs = xs;
                double tmpys = ys;

                // Calculate, create tags and resize pipes to fit.
                bool firstRun = i == 0 ? bProportional : true;
                // Only the first iteration honours bProportional; later iterations always use
                // proportional scales, since repeated subtraction-based scales can turn negative.
                GeomStatus status = ResizePipes(fcm, bAllPipes, firstRun, branchAnno, ref xs, ref ys, out bNeedsSplit);
                // A canvas overlap scales the whole model about its centre by the smaller of the
                // scales taken before the resize call.
                if (GeomStatus.CanvasOverlap == status)
                    fcm.TransformModel(Matrix3d.Scaling(Math.Min(tmpxs, tmpys), mC), true);
                else if (GeomStatus.Unchanged == status && !bProportional)
                {
                    // Model geometry was unable to adjust resizing pipes, scaling has no sense
                    _log.Message(LogLevel.INFO, string.Format("Geometry unchanged E: {0}", fcm.Model.GetExtents(ModelType.LOGICAL)));
                    break;
                }
                GenerateSkewsAndDimensions(fcm);
                UpdateRefDimDummyPipe(fcm);

                modelExt = fcm.Model.GetExtents(ModelType.LOGICAL);
                mWidth = Math.Abs(modelExt.MaxPoint.X - modelExt.MinPoint.X);
                mHeight = Math.Abs(modelExt.MaxPoint.Y - modelExt.MinPoint.Y);
                mC = new Point3d(modelExt.MinPoint.X + mWidth / 2, modelExt.MinPoint.Y + mHeight / 2, 0.0);
                mC = mC.TransformBy(Matrix3d.PlaneToWorld(fcm.Model.ViewPlane));

                // Use stop split need to exit the iterating when forcing is not allowed
                // in this case it means we need to split so dont wait
                if (bNeedsSplit && StopOnSplitNeed)
                {
                    // Stops at once when a split is needed and StopOnSplitNeed is set, since more
                    // resizing cannot remove the need.
                    _log.Message(LogLevel.INFO, string.Format("Break on split needed"));
                    break;
                }
                if (IsModelSmallerThanCanvas(modelExt, canvasExt0))
                {
                    _log.Message(LogLevel.INFO, string.Format("Smaller than canvas M={0},E={1}", modelExt, canvasExt0));
                    break;
                }

                xs = width / mWidth;
                ys = height / mHeight;
            }
            // True when some break ended the loop before all attempts were used.
            bool bFittedIntoCanvas = NumberOfResizeAttemps > i;
            return bFittedIntoCanvas;
        }

        /// <summary>
        /// Sums, per branch id, the annotation tags of each component's branch. When that branch
        /// holds no pipes, the same tags are also added to the first neighbouring branch, so
        /// vent/drain branches pass their tags to the run they hang from.
        /// </summary>
        private Dictionary<long, int> GetAnnotationsPerBranch(IsoModel model)
        {
            Dictionary<long, int> branchAnno = new Dictionary<long, int>();
            Dictionary<IsoComponent, List<IsoComponent>> tagsPerComp = AnnotationGenerator.GetComponentsAnnotations(Controller, model);
            foreach (KeyValuePair<IsoComponent, List<IsoComponent>> pair in tagsPerComp)
            {
                IsoComponent pipe = pair.Key;
                int tags = pair.Value.Count;
                IsoComponent branch = model.FindRelated(RelationType.CONTAINS_REVERSE, pipe).FirstOrDefault();
                if (branch != null)
                {
                    int anno = 0;
                    branchAnno.TryGetValue(branch.Id, out anno);
                    branchAnno[branch.Id] = anno + tags;
                    // It happens that pipes and annotations are in one branch and their
                    // orphan vent/drains in a different branch. Here sum all non-vent/drains
                    // tags to the branch where the vent/drain is.
                    int pipeCount = ((Branch)branch.Representation).Components.Count(a => a is Pipe);
                    // Pipes are counted in the branch representation's own components, not through
                    // model relations.
                    if (pipeCount == 0)
                    {
                        // BRANCH neighbours are listed before INLINE ones, so a branch neighbour
                        // wins when both exist.
                        var branchNeighbors = model.FindRelated(RelationType.BRANCH, branch).Union(model.FindRelated(RelationType.INLINE, branch));
                        IsoComponent vd = branchNeighbors.FirstOrDefault();
                        if (vd != null)
                        {
                            int anno2 = 0;
                            branchAnno.TryGetValue(vd.Id, out anno2);
                            branchAnno[vd.Id] = anno2 + tags;
                        }
                    }
                }
            }
            return branchAnno;
        }
    }
}
