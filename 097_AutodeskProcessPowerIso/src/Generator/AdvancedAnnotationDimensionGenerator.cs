/*
 * Measures the layout severity of a model by running the dimension solver, the dimension generator
 * and the annotation generator on a clone of it. If that severity is at or above MinSeverity and
 * optimization is allowed, it runs a best-first search over per-branch dimension distance scales
 * to lower it. ProcessIsoModel drives the flow. It builds one ScaleBranchItem per branch that
 * matches the annotation generator's branch stats, and it lets PrepareSortedBranches probe
 * single-branch scale steps, which seeds the heuristic or ends the search early. Candidate layouts
 * are filtered by a boundary check set on the state type, which calls IsInsideCanvas to test
 * canvas extents and overlap with title-block areas. The shared configuration's annotation-enabled
 * flag is switched off while severity is measured and is restored in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Internal;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.View;
using Search.Framework;
using IAEntity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace Autodesk.ProcessPower.Iso.Generator
{
    internal class AdvancedAnnotationDimensionGenerator : IsoModelFilter
    {
        #region Member
        readonly AnnotationGenerator _annotationGenerator = null;

        readonly DimensionGenerator _dimensionGenerator = null;

        readonly Autodesk.ProcessPower.Iso.Solver.DimensionSolver _dimensionSolver = null;

        readonly Autodesk.ProcessPower.Iso.Core.Controller _controller = null;


        /// <summary>
        /// Set by PrepareSortedBranches when a single probe already beats the target percentage.
        /// ProcessIsoModel clears it before the probe and checks it afterwards, so it can skip the
        /// full search.
        /// </summary>
        private bool _foundBestState;

        /// <summary>
        /// Severity at or below which no search is run. The constructor replaces this default with
        /// the configured DesiredSeverity times 10, so a desired severity of 5 gives a threshold of
        /// 50.
        /// </summary>
        private int MinSeverity = 50; // Half fitness, 50 has benn used in the past

        /// <summary>
        /// Divisor that turns the integer severities into ResultingSeverity. For example, a
        /// severity of 37 is reported as 3.7, which reverses the factor of 10 applied to
        /// MinSeverity.
        /// </summary>
        private double FitnessFactor = 10.0;

        /// <summary>
        /// Distance by which the model extents may pass a canvas edge before IsInsideCanvas rejects
        /// the layout. For example, 0.005 past the top edge passes, but 0.02 fails.
        /// </summary>
        private double INSIDE_CANVAS_TOLERANCE = 0.01;

        public DimensionGenerator DimensionGenerator
        {
            get { return _dimensionGenerator; }
        }
        #endregion

        #region Constructor
        public AdvancedAnnotationDimensionGenerator(Autodesk.ProcessPower.Iso.Core.Controller controller)
            : base(controller)
        {
            _annotationGenerator = new AnnotationGenerator(controller);
            _dimensionGenerator = new DimensionGenerator(controller);
            _dimensionSolver = new Autodesk.ProcessPower.Iso.Solver.DimensionSolver(controller);
            _controller = controller;
            // The configured severity is multiplied by 10 so that it is on the same integer scale
            // as the MeanSeverity values that the annotation generator reports and that
            // ProcessIsoModel compares against it.
            this.MinSeverity = _controller.Config.Settings.LayoutOptimization.AnnotationOptimization.DesiredSeverity * 10;
            this.SupressOptimization = false;
        }

        /// <summary>
        /// Written by ProcessIsoModel as the chosen layout's integer severity divided by
        /// FitnessFactor.
        /// </summary>
        public double ResultingSeverity { get; set; }

        public bool SupressOptimization { get; set; }

        /// <summary>
        /// Passed to the annotation generator's MaxTargetMeanSeverity only when SupressOptimization
        /// is set and this value is positive.
        /// </summary>
        public double TargetMeanSeverity { get; set; }
        #endregion
        
        #region Methods
        /// <summary>
        /// evaluate result of annotation
        /// </summary>
        private IsoModel ProcessModelWithSeverity(IsoModel isoModel, out int severity, out int combinedSeverity)
        {
            // The solver pipeline runs on the result of DeepClone, not on the passed model.
            IsoModel result = isoModel.DeepClone();

            // Stages run in order: dimension solver, dimension generator, annotation generator. A
            // null result from any stage skips the later stages and returns null. Both out
            // severities are still read from the annotation generator's latest values.
            IsoModel temp = this._dimensionSolver.ProcessIsoModel(result);
            if (temp != null)
                temp = this._dimensionGenerator.ProcessIsoModel(temp);

            // Generate annotations w/o split optimization.
            if (temp != null)
            {
                // Caps the annotation run with the best combined severity the goal test has
                // recorded so far. ProcessIsoModel resets that static value at the start of each
                // run.
                _annotationGenerator.MaxTargetSeverity = DimensionAnnotationGoalTest.BestCombinedSeverity;
                // IsInitializeModel is on for this one call only and is switched back off right
                // after it.
                _annotationGenerator.IsInitializeModel = true;
                temp = _annotationGenerator.ProcessIsoModel(temp, (WhiteSpaceManager)null);
                _annotationGenerator.IsInitializeModel = false;
            }

            // Get best severity value.
            severity = _annotationGenerator.MeanSeverity;

            // Get combined severity value
            combinedSeverity = _annotationGenerator.Severity;

            return temp;
        }

        /// <summary>
        /// Maps the number of branches to how many improving probe states are kept. Fewer than 3
        /// keeps all of them (2 gives 2), 3 to 6 keeps 3, 7 to 9 keeps half rounded down (9 gives
        /// 4), and 10 or more keeps 5.
        /// </summary>
        private static int GetConsiderBranchSize(int allBranchSize)
        {
            int considerBranchSize = 5;
            if (allBranchSize < 3)
            {
                considerBranchSize = allBranchSize;
            }
            else if (allBranchSize <= 6)
            {
                considerBranchSize = 3;
            }
            else if (allBranchSize < 10)
            {
                considerBranchSize = allBranchSize/2;
            }

            return considerBranchSize;
        }

        /// <summary>
        /// Move branches dimension and get a better severity state.
        /// </summary>
        private void PrepareSortedBranches(List<DimensionAnnotationState> newStates, DimensionAnnotationState initState,
            DimensionAnnotationHeuristic heuristic)
        {
            // A list created here is not seen by the caller, which reads the probe results only
            // from the list it passes in.
            if (newStates == null)
            {
                newStates = new List<DimensionAnnotationState>();
            }

            // Modifies only distance of branch to the target model
            ScaleBranchItem[] scaleBranchItems = initState.DistanceScales;

            // There are cases where there's no room to place the hidden dimension leg, in this case we to ignore this branch.
            int numberOfFails = 0;
            int numberOfSuccess = 0;
            // Step the scale of each considered branch while decreasing the severity.
            for (int i = 0; i < scaleBranchItems.Length; i++)
            {
                ScaleBranchItem scBrItem = scaleBranchItems[i];
                // Each iteration probes one branch alone. It copies the scales, raises only branch
                // i by StepScale, and executes that on a clone of initState one level deeper.
                ScaleBranchItem[] newScBrItems = StateSolver.CloneScaleBranchsArray(scaleBranchItems);
                newScBrItems[i].Scale = scBrItem.Scale + DimensionAnnotationSearchingConstants.StepScale;

                DimensionAnnotationAction action = new DimensionAnnotationAction();

                DimensionAnnotationState newState = (DimensionAnnotationState) initState.Clone();
                newState.Depth = initState.Depth + 1;
                newState.DistanceScales = newScBrItems;
                DimensionAnnotationState resultState = action.Execute(newState);

                // The linebreak failed to find the best severity, skip this one.
                if (resultState.Fitness >= initState.Fitness)
                {
                    // A probe that does not lower fitness counts as a failure. Once failures reach
                    // MaxNumOfFails, probing of the remaining branches stops.
                    numberOfFails++;
                    // See if failed to many times. In that case, break the loop.
                    if (numberOfFails < _controller.Config.Settings.LayoutOptimization.DimensionOptimization.MaxNumOfFails) continue;
                    else break;
                }

                // Only probes that lowered the fitness are kept, so every state in the list is
                // better than initState.
                newStates.Add(resultState);
                numberOfSuccess++;

                double score = 1;
                // Score is the new fitness divided by the initial fitness. With TargetPercentage
                // 0.2 the threshold is 0.8, so a score of 0.7 qualifies. The method then returns
                // before sorting, which leaves the winning state last in newStates, where
                // ProcessIsoModel reads it.
                if ((score = ((double) resultState.Fitness)/(double) initState.Fitness)<(1 - _controller.Config.Settings.LayoutOptimization.DimensionOptimization.TargetPercentage))
                {
                    if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                        _log.MessageFormat(LogLevel.DEBUG, "+++ [Heuristic Search Terminate] Found best state during initialization; Actual severity down by {0:F3} +++", 1 - score);
                    _foundBestState = true;
                    return;
                }

                // If we succeeded enough no reason to keep trying, break.
                if (numberOfSuccess >= _controller.Config.Settings.LayoutOptimization.DimensionOptimization.MaxNumOfInitialStates)
                {
                    break;
                }
            }

            if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
            {
                _log.MessageFormat(LogLevel.DEBUG, "Heuristic init State**: Severity: {0}", initState.Fitness);
                foreach (DimensionAnnotationState state in newStates)
                {
                    _log.MessageFormat(LogLevel.DEBUG, "Heuristic init State: {0}, Severity: {1}",
                        ArrayFormater<double>.Format(StateSolver.GetScaleValues(state.DistanceScales)), state.Fitness);
                }
            }

            // Sort by score.
            newStates.Sort(delegate(DimensionAnnotationState x, DimensionAnnotationState y) { return x.Fitness - y.Fitness; });

            // Get considered branch size.
            int selectedBranchSize = GetConsiderBranchSize(scaleBranchItems.Length);
            // The list has been sorted ascending by fitness, so the best states come first. The
            // kept count is limited by both the branch-count rule and the number of states found.
            if (selectedBranchSize > newStates.Count())
                selectedBranchSize = newStates.Count();

            // Choose a few states that decreased the severity.
            int actualSelectedBranchSize = 0;
            // Scans back from the last kept index for a state better than initState. Every listed
            // state is better, so this yields selectedBranchSize, or 0 when the list is empty.
            for (int i = selectedBranchSize - 1; i >= 0; i--)
            {
                if (newStates[i].Fitness < initState.Fitness)
                {
                    actualSelectedBranchSize = i + 1;
                    break;
                }
            }

            // Builds one fresh ScaleBranchItem per selected state. Each uses the first branch in
            // that state's scales whose Scale is not 1.
            ScaleBranchItem[] newBranchItems = new ScaleBranchItem[actualSelectedBranchSize];

            for (int i = 0; i < actualSelectedBranchSize; i++)
            {
                ScaleBranchItem[] newScaleBranches = newStates[i].DistanceScales;
                foreach (ScaleBranchItem item in newScaleBranches)
                {
                    // Return a branch which is decreased its severity.
                    if (item.Scale != 1)
                    {
                        newBranchItems[i] = new ScaleBranchItem(item.Br);
                        break;
                    }
                }
            }

            // Update init state
            initState.DistanceScales = newBranchItems;
            // initState is narrowed to the selected branches and registered with the heuristic.
            // ProcessIsoModel treats an empty array here as meaning that no branch improved.
            heuristic.MarkExecuted(initState);

            // Prepare the states for search.
            // Set scale of the selected branch to value where it's greater than 1.0, but always maintains a good severity.
            for (int i = 0; i < actualSelectedBranchSize; i++)
            {
                // Each selected state gets the narrowed branch set with only its own branch at 1 +
                // StepScale and is registered via MarkExecuted. Its ModelResult and Fitness stay
                // as they were from its probe.
                ScaleBranchItem[] newChoosenBranchItems = StateSolver.CloneScaleBranchsArray(newBranchItems);
                newChoosenBranchItems[i].Scale = 1 + DimensionAnnotationSearchingConstants.StepScale;
                newStates[i].DistanceScales = newChoosenBranchItems;
                heuristic.MarkExecuted(newStates[i]);

                if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.MessageFormat(LogLevel.DEBUG, "Heuristic considered State: {0}, Severity: {1}",
                        ArrayFormater<double>.Format(StateSolver.GetScaleValues(newChoosenBranchItems)),
                        newStates[i].Fitness);
                }
            }
        }

        private void RemoveAnnotations(IsoModel isomodel)
        {
            // Selects every component represented as an Annotation except those whose model class
            // is INSULATION-SYMBOL.
            IEnumerable<IsoComponent> pannotationlist =
                from c in isomodel.Components
                where c.Representation is Autodesk.ProcessPower.Iso.Data.Annotation && c.Model.ClassName != "INSULATION-SYMBOL"
                select c;

            List<IsoComponent> removelist = new List<IsoComponent>();
            // The lazy query runs over isomodel.Components, so it is copied into a list first.
            // Removing components while enumerating that query would change its source
            // mid-iteration.
            removelist.AddRange(pannotationlist);

            foreach (IsoComponent comp in removelist)
            {
                isomodel.Remove(comp);
            }
        }

        private IsoModel RunAnnotationGenerator(IsoModel isomodel, bool bAnnoEnabled)
        {
            // reset anno enable.
            _annotationGenerator.Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = bAnnoEnabled;
            if (bAnnoEnabled == true)
            {
                RemoveAnnotations(isomodel);
                isomodel = _annotationGenerator.ProcessIsoModel(isomodel);
            }
            return isomodel;
        }

        public override IsoModel ProcessIsoModel(IsoModel isomodel)
        {
            // Clears the static best combined severity so that a value from an earlier run does
            // not cap this one.
            DimensionAnnotationGoalTest.ResetBestCombinedSeverity();
            this._annotationGenerator.SupressOptimization = this.SupressOptimization;
            if (this.SupressOptimization && this.TargetMeanSeverity >0)
            {
                _annotationGenerator.MaxTargetMeanSeverity = this.TargetMeanSeverity;
            }
            // Do not attempt to optimize models of above the desired complexity.
            int max = _controller.Config.Settings.LayoutOptimization.SplitOptimization.MaxComponents;
            // A model with a loop and more than half of MaxComponents (for example, 101 components
            // when the limit is 200) has both optimizations turned off in the shared
            // configuration. bAnnoEnabled is read afterwards, so the finally block restores the
            // turned-off value.
            if (SplitUtilities.HasLoop(isomodel) && isomodel.Components.Count() > max*.5)
            {
                _controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = false;
                _controller.Config.Settings.LayoutOptimization.DimensionOptimization.Enabled = false;
            }

            // This value is what every exit path and the finally block write back as the
            // annotation-enabled flag.
            Boolean bAnnoEnabled = _controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled;

            // start timer for dimensions
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                // Create components for search.
                int initSeverity;
                int initCombinedSeverity;

                // disable anno option for generating any-case file.
                _annotationGenerator.Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = false;
                // Annotation optimization was just switched off, so this run gives the baseline
                // severity that all later results are compared with.
                IsoModel initModel = ProcessModelWithSeverity(isomodel, out initSeverity, out initCombinedSeverity);

                // display initital severity.
                if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.MessageFormat(LogLevel.DEBUG, "Heuristic Initial Severity: {0}", initSeverity);
                }

                // The baseline is already good enough, so the measured model is returned without
                // any search.
                if (initSeverity < MinSeverity)
                {
                    this.ResultingSeverity = (((double)initSeverity) / FitnessFactor);
                    _annotationGenerator.Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = bAnnoEnabled;

                    return initModel;
                }

                // No search when optimization is suppressed or dimension optimization is off.
                // Annotations are regenerated only if annotation optimization is enabled and
                // optimization is not suppressed.
                if (SupressOptimization || _controller.Config.Settings.LayoutOptimization.DimensionOptimization.Enabled == false)
                {
                    this.ResultingSeverity = (((double)initSeverity) / FitnessFactor);
                    _annotationGenerator.Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = bAnnoEnabled;
                    if (bAnnoEnabled == true && !SupressOptimization)
                    {
                        this.RemoveAnnotations(initModel);
                        initModel = _annotationGenerator.ProcessIsoModel(initModel);   
                    }
                    
                    return initModel;
                }
                // Ensure that none of the dimension lines distance scales cause it to overlap another dim line, leg or contents
                Autodesk.AutoCAD.DatabaseServices.Extents3d canvasExt = Autodesk.ProcessPower.Iso.Core.Util.GetDrawingAreaExtents(isomodel.View, 0.0, 0.0);
                // The check is assigned on the state type, so every search state shares this
                // canvas. A scale change that pushes geometry off the canvas or onto a title block
                // fails the check.
                DimensionAnnotationState.DimensionBoundaryCheck = m => this.IsInsideCanvas(m, canvasExt);

                List<ScaleBranchItem> scaleBranches = new List<ScaleBranchItem>();              // List of the scale branches to optimize

                // List ALL Branches.
                Branch[] allBranches =
                    isomodel.Find(RelationType.HAS_REPRESENTATION).Select(b => b.Representation as Branch).ToArray();

                // Sort BranchStats by Severity.
                List<WSBranchStats> sortedBranchStats = new List<WSBranchStats>(_annotationGenerator.BranchStats);
                // Sorts by combined severity in descending order, so the worst branches are first
                // in scaleBranches. That is the order PrepareSortedBranches probes them in before
                // its failure and success limits cut in.
                sortedBranchStats.Sort(delegate(WSBranchStats x, WSBranchStats y)
                {
                    return y.CombinedSeverity - x.CombinedSeverity;
                });

                // Create a scaleBranch structure for each relevant branch
                foreach (WSBranchStats brStats in sortedBranchStats)
                {
                    // Branch stats come from the annotation generator's latest run. Stats without
                    // a branch having the same start and end are skipped.
                    Branch currBranch = allBranches.Where(b => b.Start == brStats.Start && b.End == brStats.End).FirstOrDefault();

                    if (currBranch == null)
                        continue;

                    // Add the branch scale object to the structure so we can move it.
                    ScaleBranchItem scItem = new ScaleBranchItem(currBranch);
                    scaleBranches.Add(scItem);
                }

                // The search limits are written into static constants that the search classes
                // read.
                DimensionAnnotationSearchingConstants.MaxSeconds = _controller.Config.Settings.LayoutOptimization.DimensionOptimization.TimeLimit;
                DimensionAnnotationSearchingConstants.MaxDepth = _controller.Config.Settings.LayoutOptimization.DimensionOptimization.DepthLimit;

                // The root state holds both the original model and the measured model, the
                // baseline severities, and every candidate branch at depth 0.
                DimensionAnnotationState state = new DimensionAnnotationState(isomodel, initModel, initSeverity,
                    initCombinedSeverity, _controller,
                    scaleBranches.ToArray(), 0);
                SuccessorsIteratorFactory<DimensionAnnotationState, DimensionAnnotationHeuristic, DimensionAnnotationIterator> successorsIteratorFactory
                    = new SuccessorsIteratorFactory<DimensionAnnotationState, DimensionAnnotationHeuristic, DimensionAnnotationIterator>();
                DimensionAnnotationStepCost stepCost = new DimensionAnnotationStepCost();
                DimensionAnnotationGoalTest goalTest
                    = new DimensionAnnotationGoalTest(MinSeverity, initSeverity, initCombinedSeverity, _controller.Config.Settings.LayoutOptimization.DimensionOptimization.TargetPercentage);
                DimensionAnnotationStopper stopper = new DimensionAnnotationStopper();

                List<DimensionAnnotationState> newStates = new List<DimensionAnnotationState>();
                // Cleared so that only the probe below can set it.
                _foundBestState = false;

                // Prepare search tree to have higher branching factor.
                PrepareSortedBranches(newStates, state, successorsIteratorFactory.Heuristic);

                // if there's no better branch, return initModel.
                if (state.DistanceScales.Length == 0)
                {
                    if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                    {
                        _log.MessageFormat(LogLevel.DEBUG, "Heuristic State Result: No branch is better than init state, Severity: {0}", initSeverity);
                    }
                    this.ResultingSeverity = (((double)initSeverity) / FitnessFactor);
                    return this.RunAnnotationGenerator(initModel, bAnnoEnabled);
                }

                // Wooohoo! We found a result that satisfied the searching in preprocessing.
                if (_foundBestState)
                {
                    // On the early-exit path the list was never sorted, so its last element is the
                    // state that met the target.
                    DimensionAnnotationState bestState = newStates.Last();

                    int severity = bestState.Fitness;
                    Debug.Assert(severity <= initSeverity);

                    this.ResultingSeverity = (((double)severity) / FitnessFactor);
                    return this.RunAnnotationGenerator(bestState.ModelResult, bAnnoEnabled);
                }


                // Otherwise keep going.
                Problem<DimensionAnnotationState> problem
                    = new Problem<DimensionAnnotationState>(state, successorsIteratorFactory, stepCost, goalTest);

                BestFirstSearch<DimensionAnnotationState> bestFirstSearch = new BestFirstSearch<DimensionAnnotationState>();
                // A null result means the search produced no action sequence, so the measured
                // model is used.
                List<IAction<DimensionAnnotationState>> actions = bestFirstSearch.Execute(problem, stopper);

                if (actions == null)
                {
                    if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                    {
                        _log.MessageFormat(LogLevel.DEBUG, "[Heuristic Search Result] - actions is null, return the init");
                    }
                    return this.RunAnnotationGenerator(initModel, bAnnoEnabled);
                }

                // get result
                DimensionAnnotationAction executedAction = (DimensionAnnotationAction) actions.Last();
                // The result of the last action is the final state the search reached.
                DimensionAnnotationState result = executedAction.Result;

                // The search result is used only if it is strictly better than the baseline.
                if (result.Fitness < initSeverity)
                {
                    if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                    {
                        _log.MessageFormat(LogLevel.DEBUG, "Heuristic State Result: {0},    Severity: {1}",
                            ArrayFormater<double>.Format(StateSolver.GetScaleValues(result.DistanceScales)), result.Fitness);
                    }
                    this.ResultingSeverity = (((double)result.Fitness) / FitnessFactor);
                    return this.RunAnnotationGenerator(result.ModelResult, bAnnoEnabled);
                }

                if (_controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                {
                    _log.MessageFormat(LogLevel.DEBUG, "[Heuristic Search Result] - Initialized Result is the best");
                }

                // Both branches record the goal test's best severity, and the measured model is
                // returned either way.
                if(goalTest.BestSeverity < MinSeverity){
                    this.ResultingSeverity = (((double)goalTest.BestSeverity) / FitnessFactor);
                    return this.RunAnnotationGenerator(initModel, bAnnoEnabled);
                }else{
                    this.ResultingSeverity = (((double)goalTest.BestSeverity) / FitnessFactor);
                }
                return RunAnnotationGenerator(initModel, bAnnoEnabled);

            }
            finally 
            {
                // Runs on every return and on exceptions. It restores the annotation flag that was
                // cleared before measurement and overwritten by RunAnnotationGenerator.
                stopWatch.Stop();

                // Restore the annotation enabled.
                _annotationGenerator.Controller.Config.Settings.LayoutOptimization.AnnotationOptimization.Enabled = bAnnoEnabled;

                _log.Message(LogLevel.DEBUG, "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                _log.Message(LogLevel.DEBUG, string.Format("Dimensions offset are set in {0}", stopWatch.Elapsed));
                _log.Message(LogLevel.DEBUG, "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }
        }

        private bool IsInsideCanvas(IsoModel model, Extents3d canvasExt)
        {
            // Each side of the 2D world extents is compared with the matching canvas side,
            // allowing up to INSIDE_CANVAS_TOLERANCE of overhang. Overlap with a title block is
            // tested only after all four sides pass.
            Extents3d modelExt = model.GetExtents(ModelType.WORLD_2D);
            if (modelExt.MaxPoint.Y - canvasExt.MaxPoint.Y > INSIDE_CANVAS_TOLERANCE)
            {
                return false;
            }
            if (modelExt.MaxPoint.X - canvasExt.MaxPoint.X > INSIDE_CANVAS_TOLERANCE)
            {
                return false;
            }
            if (modelExt.MinPoint.X - canvasExt.MinPoint.X < -INSIDE_CANVAS_TOLERANCE)
            {
                return false;
            }
            if (modelExt.MinPoint.Y - canvasExt.MinPoint.Y < -INSIDE_CANVAS_TOLERANCE)
            {
                return false;
            }

            if (QuickCheckOverlapsAnyNoDrawArea(model))
            {
                return false;
            }

            return true;
        }
        private bool QuickCheckOverlapsAnyNoDrawArea(IsoModel model)
        {
            // Only areas of type TITLEBLOCK are treated as places where nothing may be drawn. The
            // method returns true at the first overlapping area.
            var noDrawAreas = model.View.TitleBlockArea.DrawingAreas
                .Where(a => AreaType.TITLEBLOCK == a.AreaType);
            foreach (IsoTitleBlockArea area in noDrawAreas)
            {
                if (QuickCheckOverlapsNoDrawArea(model, area))
                {
                    return true;
                }
            }

            return false;
        }
        private bool QuickCheckOverlapsNoDrawArea(IsoModel model, IsoTitleBlockArea drawarea)
        {
            // "Core.Util.AreaManager.IsOverlappingArea(AutoCAD.DatabaseServices.Entity)" seems quite compute insentive, using intersection instead.
            if (null == drawarea)
            {
                return false;
            }
            // Builds a closed rectangle from the area's Origin, Width and Height, with corners in
            // counter-clockwise order from the minimum point.
            Polyline areaRect = new AutoCAD.DatabaseServices.Polyline();
            AutoCAD.Geometry.Point2d PointMin = new Point2d(drawarea.Origin);
            AutoCAD.Geometry.Point2d PointMax = new Point2d(drawarea.Origin[0] + drawarea.Width, drawarea.Origin[1] + drawarea.Height);
            areaRect.AddVertexAt(0, PointMin, 0, 0, 0);
            areaRect.AddVertexAt(1, new Point2d(PointMax.X, PointMin.Y), 0, 0, 0);
            areaRect.AddVertexAt(2, PointMax, 0, 0, 0);
            areaRect.AddVertexAt(3, new Point2d(PointMin.X, PointMax.Y), 0, 0, 0);
            areaRect.Closed = true;
            bool bOverlap = false;
            // Only note and annotation components are tested, using their 2D world entities.
            // Components without entities are skipped.
            foreach (IsoComponent comp in model.Find(RelationType.HAS_NOTE).Union(model.Find(RelationType.HAS_ANNOTATION)))
            {
                var entities = model.AsEntities(comp, ModelType.WORLD_2D);
                if (null == entities)
                {
                    continue;
                }

                var actualEntities = entities.Select(e => e.Entity);
                foreach (IAEntity iaEntity in actualEntities)
                {
                    // Angular dimensions are never tested for overlap.
                    if (iaEntity is Point3AngularDimension)
                    {
                        continue;
                    }
                    // TransformBy is throwing exception - AutoCAD.Runtime.Exception eInvalidInput
                    try
                    {
                        // Moves the entity into the view's space using the model's ViewTransform.
                        // If the transform throws, the failure is logged and the untransformed
                        // entity is still tested.
                        iaEntity.TransformBy(model.ViewTransform);
                    }
                    catch
                    {
                        _log.Message(LogLevel.DEBUG, "Degenerate geometry");
                    }
                    RotatedDimension rotatedDimension = iaEntity as RotatedDimension;
                    Polyline3d dimModel = null; ;
                    // A rotated dimension with its text fill on is tested as the polyline returned
                    // by ConvertDimensionToPolyline, which is disposed after the test.
                    if (null != rotatedDimension && !rotatedDimension.Dimtfill.IsOff)
                    {
                        dimModel = Core.Util.ConvertDimensionToPolyline(rotatedDimension);
                    }
                    Point3dCollection intersectPoints = new Point3dCollection();
                    // OnBothOperands reports only points where the geometry crosses the
                    // rectangle's outline. An entity lying wholly inside the rectangle without
                    // touching an edge yields no points.
                    areaRect.IntersectWith(null == dimModel ? iaEntity : dimModel, Intersect.OnBothOperands, new Plane(Point3d.Origin, Vector3d.ZAxis), intersectPoints, IntPtr.Zero, IntPtr.Zero);
                    if (null != intersectPoints && intersectPoints.Count > 0)
                    {
                        bOverlap = true;
                    }
                    if (null != dimModel)
                    {
                        dimModel.Dispose();
                        dimModel = null;
                    }
                }
                // Every entity of the component is disposed after testing. The outer loop then
                // stops at the first component that overlaps.
                foreach (IAEntity iaEntity in actualEntities)
                {
                    iaEntity.Dispose();
                }
                if (bOverlap)
                {
                    break;
                }
            }
            areaRect.Dispose();
            return bOverlap;
        }
        public override void Init()
        {
            // Starts the base first and then the three sub-generators this class uses.
            base.Init();
            _annotationGenerator.Init();
            _dimensionGenerator.Init();
            _dimensionSolver.Init();
        }

        public override void Terminate()
        {
            // Shuts down the sub-generators before the base.
            _annotationGenerator.Terminate();
            _dimensionSolver.Terminate();
            _dimensionGenerator.Terminate();
            base.Terminate();
        }
        #endregion
    }
}
