/*
 * Decides whether a piping isometric model is too congested for one sheet and, if so, splits it
 * into several smaller models. ProcessIsoModel strips skew and branch components, then
 * SplitIsoModel hands the model to DoSplit. DoSplit may first cut loops at potential loop split
 * points, then scores each piece with IsModelGood: a cloned model runs through data, symbol,
 * theme, resize/intersection and annotation solvers, and the result is compared with a target
 * derived from the congestion level. Pieces that miss the target are split again at prioritized
 * split points, either by a best-first search or by a plain recursive search bounded by the shared
 * stopwatch m_sw. Split point infos collect on the splitter, are copied onto each resulting state
 * and are finally written to a split point map beside the composite output.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Search.Framework;
using QuickGraph;

using System.Diagnostics;
using Autodesk.ProcessPower.Iso.Update;
using System.Reflection;
using Autodesk.ProcessPower.Iso.Entities;
using Autodesk.ProcessPower.Iso.Drawing;

#endregion

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Iso model filter that returns one or more models for each input. It writes some values into
    /// Controller.Config.Settings in place, namely CongestionLevel and the annotation and dimension
    /// optimization Enabled flags, and does not restore them.
    /// </summary>
    public class CongestionSplitSolver : IsoModelCacheFilter
    {
        #region Class Members

        /// <summary>
        /// Penalty added to fitness when the tables do not fit on the drawing. It is only applied
        /// when the model is within TABLE_OVERFLOW_SEVERITY of the target without exceeding it, so
        /// the penalty is exactly what pushes it over.
        /// </summary>
        private static double TABLE_OVERFLOW_SEVERITY = 20.0;
        /// <summary>
        /// Sentinel severity that marks a model as unacceptable: too many components, a loop across
        /// planes, intersection severity too close to the target, or a failed annotation pass. Any
        /// fitness carrying it exceeds the target, so a split is forced.
        /// </summary>
        private static double HUGE_SEVERITY = 100000.0;

        /// <summary>
        /// One clock for a whole recursive split of one model. SplitModelForCongestion resets it,
        /// and CheckTime pauses it, compares it with TimeLimit, and resumes it only while time
        /// remains.
        /// </summary>
        private Stopwatch m_sw = new Stopwatch();

        /// <summary>
        /// Outcome of handling one candidate split. eNormal means try the next point, eBreak means
        /// leave the current point group, and eBreakAndStopTrial ends the whole search loop in
        /// SplitModelPlainlyImp.
        /// </summary>
        private enum SplitResult { eNormal, eBreak, eBreakAndStopTrial, eError };

        #endregion


        #region Constructors

        public CongestionSplitSolver(Controller controller)
            : base(controller)
        {
        }
        #endregion


        #region Methods
        /// <summary>
        /// Returns the input alone when spool split is configured. Otherwise it returns the split
        /// models, each marked IsSplitModel when more than one model came out, and each solved for
        /// intersections if scoring had not already done so.
        /// </summary>
        public override IEnumerable<IsoModel> ProcessIsoModel(IsoModel isomodel)
        {
            using (new IsoTrace(Controller, MethodBase.GetCurrentMethod()))
            {
                if (null == isomodel)
                    throw new ArgumentNullException();

                // skip check when 'spool split' is specified
                if (Controller.Config.Settings.Split.Auto.SpoolSplit)
                    return new[] { isomodel };

                // Skew and branch components are stripped before any scoring or splitting. The
                // same removal repeats in IsModelGood and pretreatmentForBypassLoop and is
                // harmless when nothing is left to remove.
                RemoveSkewAndBranch(isomodel);

                // CongestionLevel 1.0 gives the loosest target in GetTargetFitness, 1.5 times
                // SheetTargetFitness. For example, 100 gives 150. Any later target computation
                // made with this Controller therefore uses that bound.
                if (Controller.Config.Settings.Split.Auto.DisableAutoSplit)
                    Controller.Config.Settings.Split.Auto.CongestionLevel = 1.0;

                // Times only the split phase; the final intersection solving below is not
                // included.
                var timer = new Stopwatch();
                timer.Start();
                var splitModelStates = SplitIsoModel(isomodel);
                var needAnnotationSolve = true;
                // One resulting state means no split happened. The annotation flag stays false and
                // the table last indices kept on Controller.Data are reset. Count() walks the
                // enumerable, which is a materialized list or array on every path shown.
                if (splitModelStates.Count() == 1)
                {
                    needAnnotationSolve = false;
                    Controller.Data.ResetTableLastIndices();
                }
                timer.Stop();

                var models = new List<IsoModel>();
                foreach (var modelState in splitModelStates)
                {
                    IsoModel outputModel = modelState.Model;
                    // States not scored by IsModelGood have Solved false. These include loop
                    // pieces, the disabled auto split path, and models rejected before scoring.
                    // They are solved here with five intersection attempts; when the solver
                    // returns a different object, the unsolved input is disposed.
                    if (!modelState.Solved)
                    {
                        outputModel = SolveModelIntersection(modelState.Model);
                        if (!ReferenceEquals(outputModel, modelState.Model))
                            modelState.Model.Dispose();
                        // Brings freshly solved output in line with states scored by IsModelGood,
                        // which already had dimensions and non-insulation annotations removed.
                        RemoveAnnotationsAndDimensions(outputModel);
                    }

                    // Registers the split point infos copied onto this state so
                    // SerializeSplitPointMap below can write them.
                    if (modelState.SplitPointInfos != null)
                    {
                        XMLFileMapUtil.AddSplitPointInfos(modelState.SplitPointInfos);
                    }

                    // A model already flagged IsSplitModel keeps the flag. Otherwise it is flagged
                    // only when the split produced more than one model.
                    outputModel.IsSplitModel = outputModel.IsSplitModel || needAnnotationSolve;
                    models.Add(outputModel);
                }

                // The fitness of each state is logged as a semicolon-separated list in output
                // order, for example "12.5;40;".
                if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.Message(LogLevel.INFO, "++++++++++++++++++++++++++++++++++++++++++");
                    _log.Message(LogLevel.INFO, string.Format("Split on congestion created {0} iso's in {1}.",
                        splitModelStates.Count(), timer.Elapsed));
                    string strFitness = string.Empty;
                    for (int s = 0; s < splitModelStates.Count(); ++s)
                    {
                        strFitness += splitModelStates.ElementAt(s).Fitness.ToString();
                        strFitness += ";";
                    }
                    _log.Message(LogLevel.INFO, string.Format("Fitness: {0}.", strFitness));
                    _log.Message(LogLevel.INFO, "++++++++++++++++++++++++++++++++++++++++++");
                }

                // The split point map is written only when the output is a CompositeFileWriter,
                // because its OutputPath is needed. A failure is logged and the models are still
                // returned.
                try
                {
                    CompositeFileWriter<IsoModel> compositeWriter = Controller.Output as CompositeFileWriter<IsoModel>;
                    if (compositeWriter != null)
                        XMLFileMapUtil.SerializeSplitPointMap(compositeWriter.OutputPath);
                }
                catch (Exception errorExp)
                {
                    _log.Message(LogLevel.ERROR, errorExp.Message);
                }

                return models;
            }
        }

        /// <summary>
        /// Entry point for the split decision. It returns either a single unsolved state, for spool
        /// split or disabled auto split, or the states produced by DoSplit after annotation removal
        /// and weld processing.
        /// </summary>
        public IEnumerable<SplitModelState> SplitIsoModel(IsoModel model)
        {
            if (Controller.Config.Settings.Split.Auto.SpoolSplit ||
                Controller.Config.Settings.Split.Auto.DisableAutoSplit)
            {
                // With auto split disabled the model gets one resize pass instead of a split.
                // StopOnSplitNeed is set and exclusions are not applied on failure. The result is
                // wrapped with fitness 0 and Solved false.
                if (Controller.Config.Settings.Split.Auto.DisableAutoSplit)
                {
                    ResizeSolver resizeSolver = new ResizeSolver(Controller);
                    resizeSolver.Init();
                    resizeSolver.NumberOfResizeAttemps = 1;
                    resizeSolver.NoExclusionsIfFailed = true;
                    resizeSolver.StopOnSplitNeed = true;
                    model = resizeSolver.ProcessIsoModel(model);
                    resizeSolver.Terminate();
                }

                return new[] { new SplitModelState(model, 0.0, false) };
            }

            // ToList materializes the states so the annotation and weld pass below works on the
            // same objects that are returned.
            var models = DoSplit(model).ToList();
            if (models == null)
            {
                models = new List<SplitModelState>();
                models.Add(new SplitModelState(model, 0.0, false));
                model.IsSplit = true;
            }

            // Every split result has dimensions and non-insulation annotations removed and its
            // welds processed through SplitterBase before returning.
            foreach (var splitModelState in models)
            {
                RemoveAnnotationsAndDimensions(splitModelState.Model);
                SplitterBase.ProcessWelds(splitModelState.Model);
            }

            return models;
        }

        /// <summary>
        /// Gets the split ratios.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        Dictionary<IEnumerable<Point3d>, SplitRatio> GetSplitRatios(IsoModel model, IEnumerable<Point3d> points, List<Point3d> otherSPs)
        {
            // Maps candidate points to their split ratios, one single-point key per accepted
            // point. otherSPs is passed through to GetSplitRatioWithGivenPoint, which is the only
            // call here that can add to it.
            Dictionary<IEnumerable<Point3d>, SplitRatio> split_infos =
                new Dictionary<IEnumerable<Point3d>, SplitRatio>();
            // Without a component graph no point can be tested, so an empty map is returned.
            BidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph = SplitterBase.GetGraph(model);
            if (graph == null)
                return split_infos;

            foreach (var p in points)
            {
                // A point must lie in the graph and must not already be part of any key. The keys
                // are List instances compared by reference, so this Any/Contains test is what
                // stops a repeated point from getting a second entry.
                if (SplitterBase.PointInGraph(graph, p) && 
                    !split_infos.Keys.Any(key => key.Contains(p)))
                {
                    var minComponents = Controller.Config.Settings.System.MinComponents;
                    SplitRatio result =
                        SplitterBase.GetSplitRatioWithGivenPoint(model, p, otherSPs, minComponents);
                    // A fuzzy-zero ratio means the point gives no usable split, so it is not
                    // ranked.
                    if (Util.FuzzyZero(result.Value))
                        continue;

                    List<Point3d> points2 = new List<Point3d>();
                    points2.Add(p);
                    split_infos.Add(points2, result);
                }
            }

            return split_infos;
        }

        /// <summary>
        /// Sorts ascending by SplitRatio.CompareTo, so after List.Sort the most favourable ratio is
        /// last.
        /// </summary>
        private int PriorityComparer(
            KeyValuePair<IEnumerable<Point3d>, SplitRatio> kvp1, 
            KeyValuePair<IEnumerable<Point3d>, SplitRatio> kvp2)
        {
            SplitRatio ratio1 = kvp1.Value;
            SplitRatio ratio2 = kvp2.Value;
            return ratio1.CompareTo(ratio2);
        }


        /// <summary>
        /// Returns point groups, each a single point or a combination, ordered from worst to best
        /// ratio. GetPrioritizedSplitPoints reverses this order. It returns null for null input,
        /// when no ratio qualifies, or when the best ratio is fuzzy zero.
        /// </summary>
        IEnumerable<IEnumerable<Point3d>> PrioritizePreferredSplitPoints(IsoModel model, IEnumerable<Point3d> points)
        {
            if (null == model || null == points)
                return null;

            List<Point3d> otherSPs = new List<Point3d>();
            Dictionary<IEnumerable<Point3d>, SplitRatio> split_infos = 
                GetSplitRatios(model, points, otherSPs);
            double noSplitRatio = Controller.Config.Settings.System.NoSplitRatio;
            var minComponents = Controller.Config.Settings.System.MinComponents;
            bool bGoodCombination = false;
            // Combinations of the extra split points are tried by increasing size, starting with
            // pairs. The loop stops after the first size that yields any combination at or above
            // NoSplitRatio. For example, with four extra points, if any pair qualifies, triples
            // and quadruples are never tried.
            if (otherSPs.Count() != 0)
            {
                for (int i = 2; i <= otherSPs.Count; ++i)
                {
                    IEnumerable<IEnumerable<Point3d>> point_combinations =
                        SplitterBase.GetSplitPointsCombinations(model, i, otherSPs);

                    // FindComponentsInLoops depends only on the model, so each pass of the size
                    // loop gets the same loop components.
                    HashSet<IsoComponent> components = null;
                    bool isModelInLoops = SplitterBase.FindComponentsInLoops(model, out components);

                    foreach (var points2 in point_combinations)
                    {
                        SplitRatio combinationRatio =
                            SplitterBase.GetSplitRatioWithCombinedPoints(
                                model, points2, isModelInLoops, components, minComponents);

                        // Combinations below NoSplitRatio are dropped. Accepted ones are ranked
                        // together with the single-point entries.
                        if (combinationRatio.Value >= noSplitRatio)
                        {
                            split_infos.Add(points2, combinationRatio);
                            bGoodCombination = true;
                        }
                    }

                    if (bGoodCombination) break;
                }
            }

            if (split_infos.Count == 0)
                return null;

            var list = new List<KeyValuePair<IEnumerable<Point3d>, SplitRatio>>();
            foreach (var pair in split_infos)
            {
                list.Add(pair);
            }
            // After this ascending sort, the last entry holds the largest ratio.
            list.Sort(PriorityComparer);

            // Because the list is ascending, checking the last entry is enough. If even the best
            // ratio is fuzzy zero, no group is worth offering.
            if (list.Count > 0)
            {
                var last_pair = list.Last();
                SplitRatio last_ratio = last_pair.Value;
                if (Util.FuzzyZero(last_ratio.Value))
                    return null;
            }
            else if (list.Count <= 0)
                return null;

            // Only the point groups are returned; their ratios are not needed once the order is
            // fixed.
            var prior_points = new List<IEnumerable<Point3d>>();
            foreach (var pair in list)
            {
                prior_points.Add(pair.Key);
            }

            return prior_points;
        }


        /// <summary>
        /// Calculate the fitness of a model. 
        /// A model's fitness is broken into four parts:
        /// 1. intersection fitness, depends on intersection solver. (must solve intersection)
        /// 2. severity fitness of annotation and dimension.
        /// 3. severity fitness of tables lengths.
        /// 4. model count. <- being sent in.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resModel"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private double GetModelFitness(IsoModel model, ref IsoModel resModel, double target)
        {
            Stopwatch timer = new Stopwatch();
            Stopwatch sw_timer = new Stopwatch();
            TimeSpan tSpanPrep = new TimeSpan();
            TimeSpan tSpanIntersection = new TimeSpan();
            TimeSpan tSpanOther = new TimeSpan();

            timer.Start();
            sw_timer.Start();

            // Scoring runs on a deep clone, so the solvers do not change the caller's model. The
            // solved clone comes back through resModel.
            IsoModel newModel = model.DeepClone();

            var fitness = 0.0;
            var configThemeSolver = new ConfigThemeSolver(Controller);
            configThemeSolver.Init();

            var isolver = new IntersectionSolver(Controller);
            isolver.Init();

            var datasolver = new DataSolver(Controller);
            datasolver.Init();

            var advAnnotationDimGen = new AdvancedAnnotationDimensionGenerator(Controller);
            advAnnotationDimGen.Init();
            // Annotation optimization is suppressed because the generator is used here only to
            // measure severity against a budget.
            advAnnotationDimGen.SupressOptimization = true;

            SymbolSolver symbolSolver = new SymbolSolver(Controller);
            symbolSolver.Init();

            // Generate some data for calculation.
            // Such as num_items_in_boxes.
            datasolver.AssignSpoolNumbers = false;
            // Continuous indexing is switched off and spool numbers are not assigned while the
            // data solver prepares the scoring copy. Both are restored afterwards. When
            // TurnOffContinuousIndexing returns null, there is nothing to restore.
            var originalDrawingContIndexPropertiesMapping =
            DrawAreaUtils.TurnOffContinuousIndexing(datasolver.Controller.Config.Settings);
            // Verify model consistency.
            var tmp_model = datasolver.ProcessIsoModel(newModel);
            datasolver.AssignSpoolNumbers = true;
            if (originalDrawingContIndexPropertiesMapping != null)
            {
                DrawAreaUtils.ResetContinuousIndexing(datasolver.Controller.Config.Settings,
                                                      originalDrawingContIndexPropertiesMapping);
            }

            // The solvers run in a fixed order: data, symbol, theme, then composite
            // resize/intersection. The intersection step needs the symbols and theme already
            // applied.
            newModel = symbolSolver.ProcessIsoModel(tmp_model);
            var tmp_model2 = configThemeSolver.ProcessIsoModel(newModel);

            sw_timer.Stop();
            tSpanPrep = sw_timer.Elapsed;
            sw_timer.Restart();

            newModel = SolveModelInstersectionCompositely(isolver, tmp_model2);
            sw_timer.Stop();
            tSpanIntersection = sw_timer.Elapsed;
            sw_timer.Restart();

            // Intersection severity is the base of the fitness. Annotation severity and table
            // penalty are added only while the running total stays within the target.
            fitness += isolver.Severity;
            // With target 150: intersection severity 160 skips annotation scoring. Severity 140 is
            // at least 135, so it becomes 100140, because under 10% of the budget would remain for
            // annotations. Severity 100 runs the annotation generator with a remaining budget of
            // 50.
            if(fitness <= target)
            {
                if (fitness >= target * 0.9)
                {
                    fitness += HUGE_SEVERITY;
                }
                else
                {
                    advAnnotationDimGen.TargetMeanSeverity = target - fitness;
                    IsoModel tmp_model3 = advAnnotationDimGen.ProcessIsoModel(newModel);
                    // A null result from the annotation generator counts as a failure.
                    // HUGE_SEVERITY is added and the previous model is kept.
                    if (null == tmp_model3)
                        fitness += HUGE_SEVERITY;
                    else
                    {
                        newModel = tmp_model3;
                        fitness += advAnnotationDimGen.ResultingSeverity;
                    }
                }
            }

            // Tables are generated only when fitness is within the target but less than 20 below
            // it. For example, with target 150, fitness 135 is checked and becomes 155 if the
            // tables overflow, while fitness 120 skips the costly table check because the penalty
            // could not exceed the target anyway.
            var tableOverflowPenalty = 0.0;
            if (fitness <= target &&
                fitness + TABLE_OVERFLOW_SEVERITY > target &&
                !VerifyTableCongestion(newModel))
                tableOverflowPenalty = TABLE_OVERFLOW_SEVERITY;

            fitness += tableOverflowPenalty;

            sw_timer.Stop();
            tSpanOther = sw_timer.Elapsed;

            timer.Stop();

            if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
            {
                _log.Message(
                     LogLevel.INFO, 
                     "*************************************************************************");
                _log.Message(LogLevel.INFO, String.Format(" Model Fitness:         {0}", fitness));
                _log.Message(
                    LogLevel.INFO, 
                    String.Format(
                    " Inter/Anno/Table:      {0}/{1}/{2}",isolver.Severity,advAnnotationDimGen.ResultingSeverity, tableOverflowPenalty));
                _log.Message(LogLevel.INFO, String.Format(" Prepare time:          {0}", tSpanPrep));
                _log.Message(LogLevel.INFO, String.Format(" Intersection time:     {0}", tSpanIntersection));
                _log.Message(LogLevel.INFO, String.Format(" Dim & Annotation time: {0}", tSpanOther));
                _log.Message(LogLevel.INFO, String.Format(" TOTAL time:            {0}", timer.Elapsed));
                _log.Message(
                    LogLevel.INFO, 
                    "*************************************************************************");
            }

            // All five solvers created here are terminated after scoring, whatever the fitness.
            advAnnotationDimGen.Terminate();
            isolver.Terminate();
            datasolver.Terminate();
            configThemeSolver.Terminate();
            symbolSolver.Terminate();

            // resModel receives the solved model even when the fitness is huge, so callers can
            // still use or split it.
            resModel = newModel;

            return fitness;
        }


        /// <summary>
        /// Solve intersection by using composite solver.
        /// </summary>
        /// <param name="isolver"></param>
        /// <param name="inputModel">input valid model showed without annotation and dims.</param>
        /// <returns></returns>
        private IsoModel SolveModelInstersectionCompositely(
            IntersectionSolver isolver, IsoModel inputModel)
        { 
            // Runs a resize pass and then the intersection solver. The caller owns isolver and
            // reads isolver.Severity after this returns. Only the local resize solver is
            // terminated here.
            IsoModel finalModel = inputModel;
            ResizeSolver resizeSolver = new ResizeSolver(Controller);
            resizeSolver.Init();

            // Models with a loop get two resize attempts and keep going when a split is needed.
            // Models without a loop get one attempt and stop as soon as a split is needed, leaving
            // splitting to this class.
            if (SplitUtilities.HasLoop(inputModel))
            {
                resizeSolver.NumberOfResizeAttemps = 2;
                resizeSolver.StopOnSplitNeed = false;
            }
            else
            {
                resizeSolver.NumberOfResizeAttemps = 1;
                resizeSolver.StopOnSplitNeed = true;
            }

            resizeSolver.NoExclusionsIfFailed = true;

            finalModel = resizeSolver.ProcessIsoModel(finalModel);

            // The intersection solver gets two attempts and does not stop for split needs, so
            // severity reflects its best layout.
            isolver.NumberOfResizeAttemps = 2;
            isolver.StopOnSplitNeed = false;
            isolver.NoExclusionsIfFailed = true;

            finalModel = isolver.ProcessIsoModel(finalModel);

            resizeSolver.Terminate();

            return finalModel;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="m">Input valid model showed w/o annotation and dims.</param>
        /// <returns></returns>
        private IsoModel SolveModelIntersection(IsoModel m)
        {
            // Produces the final layout of one output model. It uses the same preparation as
            // GetModelFitness but applies it to m directly with no clone, gives the intersection
            // solver five attempts, and runs the annotation generator without a severity budget.
            RemoveSkewAndBranch(m);

            Stopwatch timer = new Stopwatch();
            Stopwatch sw_timer = new Stopwatch();
            TimeSpan tSpanPrep = new TimeSpan();
            TimeSpan tSpanIntersection = new TimeSpan();
            TimeSpan tSpanOther = new TimeSpan();

            timer.Start();
            sw_timer.Start();

            // Create the solver
            var configThemeSolver = new ConfigThemeSolver(Controller);
            configThemeSolver.Init();

            var isolver = new IntersectionSolver(Controller);
            isolver.Init();

            var datasolver = new DataSolver(Controller);
            datasolver.Init();

            SymbolSolver symbolSolver = new SymbolSolver(Controller);
            symbolSolver.Init();

            var advAnnotationDimGen = new AdvancedAnnotationDimensionGenerator(Controller);
            advAnnotationDimGen.Init();
            advAnnotationDimGen.SupressOptimization = true;

            // Generate some data for calculation.
            // Such as num_items_in_boxes.
            datasolver.AssignSpoolNumbers = false;
            var originalDrawingContIndexPropertiesMapping =
            DrawAreaUtils.TurnOffContinuousIndexing(datasolver.Controller.Config.Settings);
            // Verify model consistency.
            var newModel = datasolver.ProcessIsoModel(m);
            datasolver.AssignSpoolNumbers = true;
            if (originalDrawingContIndexPropertiesMapping != null)
            {
                DrawAreaUtils.ResetContinuousIndexing(datasolver.Controller.Config.Settings,
                                                      originalDrawingContIndexPropertiesMapping);
            }

            newModel = symbolSolver.ProcessIsoModel(newModel);
            newModel = configThemeSolver.ProcessIsoModel(newModel);

            sw_timer.Stop();
            tSpanPrep = sw_timer.Elapsed;
            sw_timer.Restart();

            // Do interscetion
            isolver.NumberOfResizeAttemps = 5;
            isolver.StopOnSplitNeed = false;
            isolver.NoExclusionsIfFailed = true;
            newModel = isolver.ProcessIsoModel(newModel);

            sw_timer.Stop();
            tSpanIntersection = sw_timer.Elapsed;
            sw_timer.Restart();

            newModel = advAnnotationDimGen.ProcessIsoModel(newModel);

            sw_timer.Stop();
            tSpanOther = sw_timer.Elapsed;

            timer.Stop();

            // This timing block is logged on every call, unlike GetModelFitness, which logs only
            // when LogDetails is at least 1.
            _log.Message(
                LogLevel.INFO, 
                "*************************************************************************");
            _log.Message(LogLevel.INFO, String.Format(" Model Solved:          ", tSpanPrep));
            _log.Message(LogLevel.INFO, String.Format(" Prepare time:          {0}", tSpanPrep));
            _log.Message(LogLevel.INFO, String.Format(" Intersection time:     {0}", tSpanIntersection));
            _log.Message(LogLevel.INFO, String.Format(" Dim & Annotation time: {0}", tSpanOther));
            _log.Message(LogLevel.INFO, String.Format(" TOTAL time:            {0}", timer.Elapsed));
            _log.Message(
                LogLevel.INFO, 
                "*************************************************************************");

            isolver.Terminate();
            datasolver.Terminate();
            configThemeSolver.Terminate();
            symbolSolver.Terminate();
            advAnnotationDimGen.Terminate();

            return newModel;
        }

        /// <summary>
        /// Interpolates linearly between 1.5 and 0.5 times SheetTargetFitness as CongestionLevel
        /// goes from 1 to 3, then truncates to int. Example: SheetTargetFitness 100, level 2 gives
        /// 150 - 100 * 1 / 2 = 100. Levels outside 1..3 extrapolate beyond the bounds, since no
        /// clamping is done here.
        /// </summary>
        private int GetTargetFitness(Controller controller)
        {
            double targetFitness = controller.Config.Settings.LayoutOptimization.SplitOptimization.SheetTargetFitness;
            double lowBound = targetFitness * 0.5;
            double highBound = targetFitness * 1.5;

            var userSplitDegree = controller.Config.Settings.Split.Auto.CongestionLevel;

            int thisTargetFitness = (int)(highBound - (highBound - lowBound) * (userSplitDegree - 1) / (2.0));

            return thisTargetFitness;
        }

        /// <summary>
        /// This method considers max components and other fitness measures.
        /// This does not consider loops where a single split is effective to improve fitness of iso's eventually.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resModel"></param>
        /// <param name="fitness"></param>
        /// <param name="solved"></param>
        /// <returns></returns>
        internal bool IsModelGood(IsoModel model,
                                  ref IsoModel resModel,
                                  out double fitness,
                                  out bool solved)
        {
            // Removes skew and branch components from the caller's model before counting
            // components.
            RemoveSkewAndBranch(model);

            // Defaults returned by the early exits: the input model unchanged, fitness 0, and
            // Solved false.
            resModel = model;
            fitness = 0.0;
            solved = false;

            Int32 iMaxComponents = model.Controller.Config.Settings.LayoutOptimization.SplitOptimization.MaxComponents;
            Int32 iComponents = model.Components.Count();
            // Above 60% of MaxComponents, annotation and dimension optimization are switched off
            // in the shared settings. For example, with MaxComponents 100 this happens at 61. They
            // are not switched back on here.
            if (iComponents > iMaxComponents * 0.6)
            {
                Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = false;
                Controller.Config.Settings.LayoutOptimization.DimensionOptimization.Enabled = false;
            }           
            // Over MaxComponents the model is rejected with HUGE_SEVERITY without running any
            // solver.
            if (iComponents > iMaxComponents)
            {
                fitness = HUGE_SEVERITY;
                _log.Message
                    (LogLevel.INFO, 
                     String.Format
                        ("@@@@Model requires splitting since it has too many " +
                         "components {0} > {1}", iComponents, iMaxComponents));
                return false;
            }
            else
                _log.Message
                    (LogLevel.INFO, 
                     String.Format(
                        "@@@@Model has components {0} (< {1})", iComponents, iMaxComponents));

            // only check criteria of 'loop across planes' here
            if (SplitUtilities.HasLoopAcrossPlanes(model))
            {
                // A loop across planes forces a split without scoring, so solved stays false.
                fitness = HUGE_SEVERITY;
                _log.Message
                    (LogLevel.INFO, 
                     String.Format(
                        "@@@@Model requires splitting since it has loop across planes."));
                return false;
            }

            // Solved is set true whenever full scoring ran, even if the fitness is huge.
            // ProcessIsoModel then skips re-solving this model.
            int nTargetFitness = GetTargetFitness(model.Controller);
            fitness = GetModelFitness(model, ref resModel, nTargetFitness);
            solved = true;

            // The model is good when its fitness is at or below the integer target.
            if (fitness <= nTargetFitness)
            {
                _log.Message(LogLevel.INFO, String.Format("@@@@Split is NOT required."));
                return true;
            }
            else
            {
                _log.Message
                    (LogLevel.INFO, 
                     String.Format(
                        "@@@@Model requires splitting " +
                        "since its fitness ({0}) > {1}", 
                fitness, nTargetFitness));
            }

            return false;
        }


        /// <summary>
        /// verify if tables fit on a drawing
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool VerifyTableCongestion(IsoModel model)
        {
            // Tables are generated on a Clone, which is disposed in the finally block even if
            // generation or the height check throws. Source is copied from this filter to the
            // table generator before Init.
            if (null == model)
                throw new ArgumentNullException();

            IsoModel tmpModel = model.Clone();
            try
            {
                TableGenerator tableGenerator = new TableGenerator(tmpModel.Controller);
                tableGenerator.Source = Source;
                tableGenerator.Init();
                tmpModel = tableGenerator.ProcessIsoModel(tmpModel);
                tableGenerator.Terminate();

                ReportWriter reportWriter = new ReportWriter(tmpModel.Controller);
                // ReportWriter decides whether the generated tables fit; its bool is the result of
                // this method.
                return reportWriter.VerifyTableHeights(tmpModel, null);
            }
            finally
            {
                tmpModel.Dispose();
            }
        }


        /// <summary>
        /// splitting 
        /// </summary>
        /// <param name="model">
        /// The original model.
        /// </param>
        /// <param name="preferredPoints">
        /// The filter(s) to retrieve preferred split point.
        /// Start with preferred index to iterate on given index's to test
        /// preferred split points.
        /// </param>
        /// <param name="level">
        /// An 0-based number which differentiate the preferred split point
        /// filter to get the preferred split points.
        /// If given level is -1, it means do not call preferred split point
        /// filter.
        /// </param>
        /// <param name="bSplitLoop">
        /// A flag to tell if this split is intended to split a loop.
        /// </param>
        /// <returns></returns>
        IEnumerable<IEnumerable<Point3d>> GetPrioritizedSplitPoints(
            IsoModel model,
            IEnumerable<PreferredSplitPoint> preferredPoints,
            int level,
            bool bSplitLoop = false)
        {
            // Returns point groups ordered best first for one filter level, or null. A null result
            // makes CollectSplitPoints try the next level.
            if (null == model)
                throw new ArgumentNullException();

            List<Point3d> list_p1 = new List<Point3d>();
            if (level >= 0)
            {
                // Using Preferred Split Point config if not empty
                IEnumerable<Point3d> preferredPoints2 =
                    SplitterBase.GetPotentialSplitPoints(model, preferredPoints, level);
                // The filter's candidate points, minus those removed by
                // SplitterBase.ExceptSplitPoints.
                list_p1 = SplitterBase.ExceptSplitPoints(model, preferredPoints2).ToList();

                // When this level yields no candidates, the filter is logged and null returned.
                if (null == list_p1 ||
                    list_p1.Count() == 0)
                {
                    _log.MessageFormat(LogLevel.INFO,
                        "no good split point is found. Filter: {0}.",
                        preferredPoints.ElementAt(level).Filter);
                    return null;
                }
            }

            // For an ordinary split, points that lie on loops are dropped. When GetPointsInLoops
            // returns null, every candidate is kept. A loop split keeps all candidates.
            List<Point3d> p1 = new List<Point3d>();
            if (!bSplitLoop)
            {
                // this is not loop split, make sure do not split a loop by the points returned.
                IEnumerable<Point3d> loops_pts = SplitterBase.GetPointsInLoops(model);
                foreach (var pt in list_p1)
                {
                    if (null == loops_pts || !loops_pts.Contains(pt))
                        p1.Add(pt);
                }
            }
            else
            {
                p1 = new List<Point3d>(list_p1);
            }

            IEnumerable<IEnumerable<Point3d>> p2 =
                PrioritizePreferredSplitPoints(model, p1);
            if (null == p2 || p2.Count() == 0)
            {
                if (level < 0)
                    _log.Message(LogLevel.INFO,
                        "no good branch corner split point is found.");
                else if (level >= 0 && level < preferredPoints.Count())
                    _log.MessageFormat(LogLevel.INFO,
                        "no good split point is found. Filter: {0}.",
                        preferredPoints.ElementAt(level).Filter);
                else
                    _log.MessageFormat(LogLevel.INFO,
                        "no good split point is found with tricky reason. level: {0}.",
                        level.ToString());

                return null;
            }

            // PrioritizePreferredSplitPoints orders worst first, so reversing puts the highest
            // ratio group first.
            return p2.Reverse ();
        }


        /// <summary>
        /// A struct to record weld point and its plane number.
        /// </summary>
        struct ItemForCommonSupport
        {
            /// <summary>
            /// A weld point.
            /// </summary>
            public Point3d pt;
            /// <summary>
            /// THe plane number insider which join this weld point.
            /// </summary>
            public string planeNumber;
        }


        /// <summary>
        /// Walks the filter levels in order and stops at the first level that yields point groups.
        /// As a result, SplitPoints holds at most one entry: the ranked groups from that level. It
        /// is set even when empty.
        /// </summary>
        internal void CollectSplitPoints(
            SplitModelState model,       
            IEnumerable<PreferredSplitPoint> psps,
            bool bSplitLoops)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();

            List<IEnumerable<IEnumerable<Point3d>>> splitPoints =
                new List<IEnumerable<IEnumerable<Point3d>>>();
            for (int i = 0; i < psps.Count(); ++i)
            {
                Stopwatch sw2 = new Stopwatch();
                sw2.Start();
                IEnumerable<IEnumerable<Point3d>> sps =
                    GetPrioritizedSplitPoints(model.Model, psps, i, bSplitLoops);
                if (sps != null && sps.Count() > 0)
                    splitPoints.Add(sps);
                sw2.Stop();

                if (splitPoints.Count() > 0)
                    break;
            }

            model.SplitPoints = splitPoints;

            timer.Stop();

            _log.MessageFormat(
                LogLevel.INFO, 
                "Collected split points at {0}", timer.Elapsed);
        }

        /// <summary>
        /// Chooses between a best-first search and the plain recursive split, based on
        /// UseSearchFramework. With the search, the final state of the action path is compared with
        /// every recorded solution, and the one with the lowest CalculateFitness(false) wins.
        /// </summary>
        public List<SplitModelState> SplitModel(SplitModelState model, bool bSplitLoop, int depth)
        {
            bool useSearchFramework =
                model.Model.Controller.Config.Settings.LayoutOptimization.SplitOptimization.UseSearchFramework;
            if (useSearchFramework)
            {
                IEnumerable<PreferredSplitPoint> psps =
                    SplitterBase.GetAllPreferredSplitPointFilters(model.Model);

                SplitModelProblem problem = new SplitModelProblem(this, model, psps, bSplitLoop);
                BestFirstSearch<SplitModelSearchState> search = new BestFirstSearch<SplitModelSearchState>();
                List<IAction<SplitModelSearchState>> actions = search.Execute(problem, problem.Stopper);
                if (actions != null)
                {
                    SplitModelAction lastAction = (SplitModelAction)actions.Last();
                    SplitModelSearchState bestState = lastAction.To;
                    foreach (SplitModelSearchState solution in problem.Solutions)
                    {
                        if (solution.CalculateFitness(false) < bestState.CalculateFitness(false))
                            bestState = solution;
                    }

                    return bestState.ModelStates;
                }

                // When the search finds no action path, the model comes back alone with its
                // annotations and dimensions removed.
                RemoveAnnotationsAndDimensions(model.Model);
                List<SplitModelState> unsplit = new List<SplitModelState>();
                unsplit.Add(model);
                return unsplit;
            }

            return SplitModelPlainly(model, bSplitLoop, depth);
        }

        /// <summary>
        /// Collects split points, and if none fit, tries a loop split before giving up. Its result
        /// always has at least one state, the input itself when nothing could be split.
        /// </summary>
        private List<SplitModelState> SplitModelPlainly(SplitModelState model, bool bSplitLoop, int depth)
        {
            List<SplitModelState> res = new List<SplitModelState>();

            IEnumerable<PreferredSplitPoint>  psps =
                SplitterBase.GetAllPreferredSplitPointFilters(model.Model);

            CollectSplitPoints(model, psps, bSplitLoop);

            // none of preferred split point filter can be used to split current model.
            if (null == model.SplitPoints || model.SplitPoints.Count() == 0)
            {
                // Retrying with bSplitLoop true allows points inside loops. That second call
                // cannot come back here with bSplitLoop false, so the retry happens at most once.
                if (!bSplitLoop)
                {
                    List<List<IsoComponent>> components_loops = getComponentsOnLoops(model.Model);
                    if (components_loops != null &&
                        components_loops.Count > 0)
                        return SplitModel(model, true, 0);
                }

                RemoveAnnotationsAndDimensions(model.Model);
                res.Add(model);

                return res;
            }

            // An empty result from the implementation means no acceptable split was found, so the
            // unsplit model is returned.
            res = SplitModelPlainlyImp(model, bSplitLoop, depth);
            if (res.Count == 0)
            {
                RemoveAnnotationsAndDimensions(model.Model);
                res.Add(model);
            }

            return res;
        }

        private List<SplitModelState> SplitModelPlainlyImp(
            SplitModelState model, 
            bool bSplitLoop, 
            int depth)
        {
            // Tries each ranked point group, keeping in res the best set of models with the fewest
            // pieces. At depth 0 it looks for SplitOptimization.Depth solutions; deeper levels
            // stop after one. Every time check uses the shared m_sw against TimeLimit seconds.
            List<SplitModelState> res = new List<SplitModelState>();
            if (null == model.SplitPoints || 
                model.SplitPoints.Count() == 0)
                return res;

            // -- determine the minimum num of solutions to find at the current level 
            int nMinSolutions = (depth == 0) ?
                model.Model.Controller.Config.Settings.LayoutOptimization.SplitOptimization.Depth :
                1;
            int minComponents = model.Model.Controller.Config.Settings.LayoutOptimization
                                    .SplitOptimization.MinComponents;

            // TimeLimit is read as seconds.
            TimeSpan tmax = new TimeSpan(0, 0, 
                model.Model.Controller.Config.Settings.LayoutOptimization.SplitOptimization.TimeLimit);

            _log.MessageFormat(LogLevel.INFO,
                               String.Format("Looking for {0} solutions at depth {1}",
                               nMinSolutions, depth));

            // One splitter serves all attempts at this level. Its CongestionSplitPointInfos list
            // grows with each split and is trimmed when a split is rejected.
            BasicIsoModelSplitter splitter = new BasicIsoModelSplitter(model.Model.Controller);
            splitter.IsCongestionSplit = true;

            // Two passes. The first rejects splits whose halves fail the minimum-component rule.
            // If any were rejected and the search was not stopped, a second pass retries every
            // point without that rule. Otherwise the loop ends after one pass.
            bool bCheckMinCompCriteriaBeforeSplit = true;
            bool bGotSolutionsNotOK = false;

            int solutionsFound = 0;
            bool breakOutTimerExpired = false;

            while (!breakOutTimerExpired)
            {
                foreach (var mpsp in model.SplitPoints)
                {
                    if (null == mpsp || mpsp.Count() == 0)
                        continue;

                    if (solutionsFound >= nMinSolutions || breakOutTimerExpired)
                        break;

                    foreach (var psp in mpsp)
                    {
                        // CheckTime also resumes m_sw while time remains. Once time is up it keeps
                        // returning false.
                        if (!CheckTime(tmax))
                            break;

                        if (solutionsFound >= nMinSolutions || breakOutTimerExpired)
                            break;

                        IEnumerable<IsoModel> models = null;
                        models = splitter.Split(model.Model, psp);

                        // Only a split into exactly two models is handled; other results are
                        // skipped.
                        if (null == models || models.Count() != 2)
                        {
                            _log.Message(LogLevel.INFO, String.Format("No valid split {0}", models != null ? models.Count() : 0));
                            continue;
                        }

                        if (bCheckMinCompCriteriaBeforeSplit)
                        {
                            bool bPassMinCompCriteria =
                                CheckMinCompCriteriaAfterSplit(models, minComponents);

                            if (!bPassMinCompCriteria)
                            {
                                // Removes the info entries this rejected split added: the count
                                // minus (2 - 1). For example, 5 entries are cut back to 4.
                                bGotSolutionsNotOK = true;

                                // remove ineffective/unused split point infos.
                                int count = 
                                    (splitter.CongestionSplitPointInfos.Count() - 
                                     (models.Count() - 1));
                                splitter.CongestionSplitPointInfos =
                                    splitter.CongestionSplitPointInfos.Take(count).ToList();
                                continue;
                            }
                        }
                 
                        // Counts toward nMinSolutions even if the handler later discards this
                        // candidate.
                        ++solutionsFound;
                        SplitResult res_hdl = 
                            RecursiveCheckAndHandleSplitResult(
                                splitter, model, models, bSplitLoop, depth, ref res);

                        if (SplitResult.eBreak == res_hdl)
                            break;
                        else if (SplitResult.eBreakAndStopTrial == res_hdl)
                        {
                            breakOutTimerExpired = true;
                            break;
                        }
                    }
                }

                // After a full pass, the loop runs again only once, to drop the minimum-component
                // rule when it caused rejections.
                if (!breakOutTimerExpired)
                {
                    if (bGotSolutionsNotOK && bCheckMinCompCriteriaBeforeSplit)
                    {
                        bCheckMinCompCriteriaBeforeSplit = false;
                        bGotSolutionsNotOK = false;
                    }
                    else
                        breakOutTimerExpired = true;
                }
            }

            return res;
        }


        /// <summary>
        /// Counts only fittings and pipes that are not end connections in each half. The check
        /// needs exactly two models.
        /// </summary>
        public static bool CheckMinCompCriteriaAfterSplit(
            IEnumerable<IsoModel> models, int minComponents)
        {
            if (null == models ||
                models.Count() != 2)
                return false;

            int firstCount = models.ElementAt(0).Components.Count(
                a => (a.Representation is Fitting || a.Representation is Pipe) &&
                      !Util.IsEndConnection(a.Representation));
            int secondCount = models.ElementAt(1).Components.Count(
                a => (a.Representation is Fitting || a.Representation is Pipe) && 
                     !Util.IsEndConnection(a.Representation));
            if (firstCount < minComponents || secondCount < minComponents)
            {
                // One half may fall below minComponents only when the two halves together are
                // small. Example: minComponents 10 rejects the split when firstCount + secondCount > 22.
                if (firstCount + secondCount > 2 * minComponents * 1.1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Scores both halves, recursively splits bad halves, and keeps the candidate in res when
        /// it needs no more models than the current best. The return value tells the caller whether
        /// to move on or stop searching.
        /// </summary>
        private SplitResult RecursiveCheckAndHandleSplitResult(
             BasicIsoModelSplitter splitter, 
             SplitModelState modelState,
             IEnumerable<IsoModel> models,
             bool bSplitLoop,
             int depth,
             ref List<SplitModelState> res)
        {
            SplitResult sr = SplitResult.eNormal;
            TimeSpan tmax = 
                new TimeSpan(0,0, modelState.Model.Controller.Config.Settings.LayoutOptimization.SplitOptimization.TimeLimit);

            List<SplitModelState> tmp_res = new List<SplitModelState>();
            // Holds one state per half. Entries stay null for halves not reached before an early
            // break.
            SplitModelState[] mdl_states = new SplitModelState[models.Count()];
            int nCount = 0;

            for (int i = 0; i < models.Count(); ++i)
            {
                IsoModel model = models.ElementAt(i);

                IsoModel outputModel = null;
                double fitness = 0.0;
                bool solved = false;

                // IsModelGood scores the half and may return a solved copy in outputModel. It also
                // removes skew and branch components from the half.
                bool bGood = IsModelGood(model, ref outputModel, out fitness, out solved);

                RemoveAnnotationsAndDimensions(outputModel);

                mdl_states[i] = new SplitModelState(outputModel, fitness, solved, bGood);

                // The parent's split point infos are appended to the splitter's list. A snapshot
                // is copied into the state with ToArray, so later changes to the list do not reach
                // it.
                if (modelState.SplitPointInfos != null)
                    splitter.CongestionSplitPointInfos.AddRange(modelState.SplitPointInfos);
                mdl_states[i].SplitPointInfos = splitter.CongestionSplitPointInfos.ToArray();

                // Estimated model count: a good half counts 1, a bad half at least 2 because it
                // must split again. With a best of 3 models, two bad halves give 4, so scoring
                // stops early and the candidate is dropped.
                nCount += bGood ? 1 : 2;
                if (!CheckTime(tmax) || 
                    ((tmp_res.Count + nCount) >= res.Count && res.Count != 0))
                {
                    break;
                }
            }

            // if timer expires, pack up and get out.
            if (!CheckTime(tmax))
            {
                for (int i = 0; i < mdl_states.Length; ++i)
                    tmp_res.Add(mdl_states[i]);
                // When time runs out, this candidate is abandoned. tmp_res is local, so res keeps
                // the best found so far.
                sr = SplitResult.eBreak;

                return sr;
            }

            // The candidate cannot beat the current best, so it is discarded without recursion.
            if ((tmp_res.Count + nCount) >= res.Count && res.Count != 0)
            {
                tmp_res.Clear();
                sr = SplitResult.eBreak;

                return sr;
            }

            // if this solution is better than current one, keep on
            // checking. Otherwise, exit.
            //
            for (int i = 0; i < mdl_states.Length; ++i)
            {
                // Good halves are kept as they are. Bad halves are split again one level deeper,
                // and all their resulting states are added.
                if (mdl_states[i].Good)
                    tmp_res.Add(mdl_states[i]);
                else
                {
                    // Before recursing, adding at least 2 more models would already match the
                    // best, so this candidate is dropped.
                    if ((tmp_res.Count + 2) >= res.Count && res.Count != 0)
                    {
                        tmp_res.Clear();
                        break;
                    }

                    List<SplitModelState> tmp1 =
                        SplitModel(mdl_states[i], bSplitLoop, depth + 1);
                    foreach (SplitModelState smodel in tmp1)
                        tmp_res.Add(smodel);

                    // timer expires, pack up and get out.
                    if (!CheckTime(tmax))
                    {
                        // On timeout, the halves not yet processed are added unsplit. The index
                        // moves past the half just expanded.
                        ++i;
                        for (; i < mdl_states.Length; ++i)
                            tmp_res.Add(mdl_states[i]);
                        break;
                    }
                }
            }

            // if all intersection got solved and all fitnesses are less than target,
            // record this and exit. Otherwise, continue searching.
            if (tmp_res.Count == 2)
            {
                // Exactly two models, both solved and within target, is accepted at once, and the
                // whole search stops.
                bool bGot = true;
                foreach (var model1 in tmp_res)
                {
                    if (!model1.Solved ||
                        model1.Fitness > GetTargetFitness(modelState.Model.Controller))
                    {
                        bGot = false;
                        break;
                    }
                }

                if (bGot)
                {
                    res = tmp_res;
                    sr = SplitResult.eBreakAndStopTrial;
                    return sr;
                }
            }

            // Replaces res when nothing was recorded yet or when this candidate has no more
            // models. Ties go to the newer candidate. An empty candidate never replaces a recorded
            // one.
            if (res.Count == 0 ||
                (tmp_res.Count <= res.Count && tmp_res.Count != 0))
            {
                res = tmp_res;
            }

            // With six or more models in the best result, the search stops.
            if (res.Count >= 6)
            {
                sr = SplitResult.eBreakAndStopTrial;
                return sr;
            }


            return sr;
        }

        /// <summary>
        /// Stops m_sw to read Elapsed and restarts it only while within tmax. After expiry it stays
        /// stopped, so every later call also returns false until the next Reset.
        /// </summary>
        private bool CheckTime(TimeSpan tmax)
        {
            m_sw.Stop();
            if (m_sw.Elapsed > tmax)
            {
                if (Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.Message(LogLevel.INFO, "++++++++++++++++++++++++++++++++++++++++++");
                    _log.Message(LogLevel.INFO, string.Format("Split time {0} expired.",
                        m_sw.Elapsed));
                    _log.Message(LogLevel.INFO, "++++++++++++++++++++++++++++++++++++++++++");
                }

                return false;
            }
            m_sw.Start();
            return true;
        }

        /// <summary>
        /// Each piece from the loop pretreatment is scored and, if needed, split. The states are
        /// concatenated in the order of the pieces.
        /// </summary>
        private IEnumerable<SplitModelState> DoSplit(IsoModel isomodel)
        {
            if (null == isomodel)
                throw new ArgumentNullException();

            var models = new List<SplitModelState>();
            var raw_models = pretreatmentForBypassLoop(isomodel);
            foreach (var model in raw_models)
            {
                var modelStateStub = TryToDoSplit(model);
                models.AddRange(modelStateStub);
            }

            return models;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="inputModel"></param>
        /// <returns></returns>
        private List<SplitModelState> pretreatmentForBypassLoop(IsoModel inputModel)
        {
            // Returns the whole model as one unsolved state, unless loops are preserved and
            // potential loop split points exist. In that case it returns the pieces left after
            // cutting at those points.
            List<SplitModelState> outputModels = new List<SplitModelState>();

            // remove skew and branch components from model to avoid 
            // breaking up them from some components.
            RemoveSkewAndBranch(inputModel);

            // remove annotaions and dims from model
            RemoveAnnotationsAndDimensions(inputModel);

            SplitModelState normalModel = new SplitModelState(inputModel, 0.0, false);
            outputModels.Add(normalModel);

            // Has loop?
            bool isPreserveLoops = Controller.Config.Settings.LayoutOptimization.SplitOptimization.PreserveLoops;
            if (!isPreserveLoops)
            {
                return outputModels;
            }

            // Preserving loops is what requires cutting them first, so that congestion splitting
            // later works on loop-free pieces where possible.
            bool hasLoop = SplitUtilities.HasLoop(inputModel);
            if (!hasLoop)
            {
                return outputModels;
            }

            IEnumerable<Point3d> loopPSPs = SplitUtilities.GetPotentialLoopSplitPoints(inputModel);
            if (null == loopPSPs || loopPSPs.Count() == 0)
            {
                return outputModels;
            }
            // Yes, has loop.
            // Try to break the loop in a sequential way.
            List<IsoModel> workingModels = new List<IsoModel>();
            workingModels.Add(inputModel);

            BasicIsoModelSplitter splitter = new BasicIsoModelSplitter(inputModel.Controller);
            splitter.IsCongestionSplit = true;

            // Points are tried in the order given. Each accepted cut replaces the piece that holds
            // the point with its halves at the same position, so the pieces stay in order.
            foreach (Point3d splitPoint in loopPSPs)
            {
                IsoModel modelWithPoint = null;
                // Step 1: Find the model in  workingModels which contains the split point.
                bool success = FindModelContainTheSplitPoint(workingModels, splitPoint, out modelWithPoint);
                if (success)
                {
                    // Step 2: Split the model by point.
                    List<IsoModel> loopOutputModels;

                    // for loop spool split occurs.
                    List<string> currentSplitPointInfos = new List<string>();
                    // Snapshot of the infos so a rejected cut can undo the entries its Split call
                    // added.
                    if (splitter.CongestionSplitPointInfos != null)
                        currentSplitPointInfos.AddRange(splitter.CongestionSplitPointInfos);

                    bool isLoopSplitPoint = LoopSplitAtPoint(splitter, modelWithPoint, splitPoint, out loopOutputModels);

                    List<IsoModel> results = new List<IsoModel>();
                    if (isLoopSplitPoint)
                    {
                        results.AddRange(loopOutputModels);
                    }
                    else
                    {
                        // The cut was rejected, so the infos are restored and the model stays
                        // whole.
                        splitter.CongestionSplitPointInfos = currentSplitPointInfos;
                        results.Add(modelWithPoint);
                    }

                    // Step 3: Update workingModels, replace modelWithPoint with the result
                    int modelStartIndex = workingModels.IndexOf(modelWithPoint);
                    // modelWithPoint was taken from workingModels, so it is found here. The append
                    // branch only guards the index.
                    if (modelStartIndex >= 0)
                    {
                        workingModels.RemoveAt(modelStartIndex);
                    }
                    else
                    {
                        modelStartIndex = workingModels.Count;
                    }

                    foreach (var result in results)
                    {
                        workingModels.Insert(modelStartIndex++, result);
                    }
                }
            }

            // Step 4: Reset output model
            outputModels.Clear();

            // Every piece gets the same full snapshot of the infos collected over all cuts.
            foreach (IsoModel outModel in workingModels)
            {
                SplitModelState tmp = new SplitModelState(outModel, 0.0, false);
                tmp.SplitPointInfos = splitter.CongestionSplitPointInfos.ToArray();
                outputModels.Add(tmp);
            }

            return outputModels;
        }

        /// <summary>
        /// Returns the first model in list order that contains the point, or false with a null
        /// model.
        /// </summary>
        private bool FindModelContainTheSplitPoint(List<IsoModel> models, Point3d splitPoint,
                                                   out IsoModel modelWithPoint)
        {
            bool success = false;
            modelWithPoint = null;

            foreach (IsoModel model in models)
            {
                success = SplitUtilities.IsPointOnModel(splitPoint, model);
                if (success)
                {
                    modelWithPoint = model;
                    break;
                }
            }

            return success;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="input"></param>
        /// <param name="splitPoint"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        private bool LoopSplitAtPoint(
            BasicIsoModelSplitter splitter,
            IsoModel input,
            Point3d splitPoint,
            out List<IsoModel> output)
        {
            // The cut is accepted only if it yields exactly two models that pass
            // SplitUtilities.CheckMinCompCriteriaForLoopSplit. On rejection output stays empty,
            // and the caller rolls back the infos.
            output = new List<IsoModel>();

            IEnumerable<IsoModel> splitResults = splitter.Split(input, splitPoint);
            if (splitResults == null || splitResults.Count() != 2)
            {
                _log.Message(LogLevel.INFO, String.Format(
                    "Invalid split point.(fail to split apart)"));
                return false;
            }

            bool needCheckLoopSplitCriteria = true;
            if (needCheckLoopSplitCriteria)
            {
                bool isSplitPoint = SplitUtilities.CheckMinCompCriteriaForLoopSplit(splitResults);
                if (!isSplitPoint)
                {
                    _log.Message(LogLevel.INFO, 
                        String.Format("Invalid loop split point.(do not agree with Min Component Criteria)"));
                    return false;
                }
            }

            output.AddRange(splitResults);

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="rawModelState"></param>
        /// <returns></returns>
        private IEnumerable<SplitModelState> TryToDoSplit(SplitModelState rawModelState)
        {
            // Scores the raw state once. A good model is returned as a single state with its
            // fitness, solved flag and split point infos. Otherwise the scored model is split for
            // congestion.
            if (null == rawModelState)
                throw new ArgumentNullException();

            IsoModel outputModel = null;
            double fitness = 0.0;
            bool solved = false;
            bool bGoodModel = IsModelGood(rawModelState.Model, ref outputModel, out fitness, out solved);
            if (bGoodModel)
            {
                _log.Message(LogLevel.INFO, String.Format("@@@@ Split is not required "));
                // The solved copy loses its dimensions and non-insulation annotations, matching
                // the states produced by splitting.
                RemoveAnnotationsAndDimensions(outputModel);
                SplitModelState smodel = new SplitModelState(outputModel, fitness, solved);
                smodel.SplitPointInfos = rawModelState.SplitPointInfos;
                return new[] { smodel };
            }

            // outputModel is the solved clone when scoring ran, or the raw model when IsModelGood
            // rejected it early. The split starts from that model.
            SplitModelState tmpSMS = new SplitModelState(outputModel, fitness, solved);
            tmpSMS.SplitPointInfos = rawModelState.SplitPointInfos;
            IEnumerable<SplitModelState> models = SplitModelForCongestion(tmpSMS);          

            return models;
        }

        /// <summary>
        /// Splits the ISO model.
        /// </summary>
        /// <param name="model">iso model</param>
        /// <returns>the best list of first level of sub models to address
        /// congestion issue raised by given model in multi-threads mode.
        /// </returns>
        private IEnumerable<SplitModelState> SplitModelForCongestion(SplitModelState modelState)
        {
            // Zeroes m_sw before a fresh recursive split. Reset leaves it stopped, and the first
            // CheckTime call starts it.
            if (null == modelState)
                throw new ArgumentNullException();

            var mdlStates = new List<SplitModelState>();

            m_sw.Reset();
            // Passed as bSplitLoop, so the first attempt avoids points inside loops.
            bool doCheckMinComps = false;
            var res = SplitModel(modelState, doCheckMinComps, 0);
            m_sw.Stop();
            
            foreach (var item in res)
            {
                // Drops any state equal to one already kept, while keeping the first occurrence
                // and the order.
                if (!mdlStates.Contains(item))
                {
                    mdlStates.Add(item);
                }
            }

            return mdlStates;
        }

        /// <summary>
        /// Never returns null; a missing result from SplitUtilities becomes an empty list.
        /// </summary>
        internal List<List<IsoComponent>> getComponentsOnLoops(IsoModel model)
        {
            List<List<IsoComponent>> components_loops =
                SplitUtilities.GetComponentsOnLoops(model);
            if (null == components_loops)
                components_loops = new List<List<IsoComponent>>();
            return components_loops;
        }

        internal void RemoveSkewAndBranch(
            IsoModel isomodel)
        {
            // The Where query is copied to a list before removal, so the model's Components are
            // not changed while the query enumerates them.
            var skewAndBranch = isomodel.Components.Where(
                                                c =>
                                                c.Representation is Branch || c.Representation is Skew);

            List<IsoComponent> removeSkewAndBranch = new List<IsoComponent>();
            removeSkewAndBranch.AddRange(skewAndBranch);

            foreach (var ic in removeSkewAndBranch)
            {
                isomodel.Remove(ic);
            }

        }

        internal void RemoveAnnotationsAndDimensions(IsoModel isomodel)
        {
            // Removes every dimension and every annotation except those whose class name is
            // INSULATION-SYMBOL, which stay on the model.
            var anns = isomodel.Components.Where(c =>
                                                  c.Representation is Dimension ||
                                                  (c.Representation is Annotation && c.Model.ClassName != "INSULATION-SYMBOL"));

            List<IsoComponent> removeAnns = new List<IsoComponent>();
            removeAnns.AddRange(anns);

            foreach (var ic in removeAnns)
            {
                isomodel.Remove(ic);
            }
        }
        #endregion
    }
}
