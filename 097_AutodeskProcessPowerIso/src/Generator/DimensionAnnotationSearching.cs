/*
 * Runs a time- and depth-limited local search over per-branch distance scales, looking for a
 * dimension and annotation layout with lower severity. The iterator builds neighbour scale vectors
 * by stepping one branch's scale and scores each one with the action. The action re-runs the
 * dimension solver, the dimension generator and the annotation generator on a deep clone of the
 * starting model. Only neighbours that beat their parent are kept, best first, while the
 * heuristic's StateSolver remembers which vectors were already expanded. The static
 * DimensionBoundaryCheck and BestCombinedSeverity are shared by every action and goal test, and
 * the goal test's constructor seeds the best value before actions read it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Core;
using Search.Framework;
using Autodesk.ProcessPower.Iso.Solver;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// With StepScale 1, MinScale 1 and MaxScale 2, a scale that starts at 1 can only flip between
    /// 1 and 2, so each branch yields one neighbour per expansion.
    /// </summary>
    class DimensionAnnotationSearchingConstants
    {
        /// <summary>
        /// Initialize rejects states whose Depth exceeds this, and each successor is one level
        /// deeper than its parent.
        /// </summary>
        public static int MaxDepth = 3;
        /// <summary>
        /// Wall-clock limit in seconds, checked by DimensionAnnotationStopper from the moment it is
        /// constructed.
        /// </summary>
        public static int MaxSeconds = 300;
        public static double StepScale = 1;
        public static double MinScale = 1;
        public static double MaxScale = 2;
    }

    class ArrayFormater<T>
    {
        /// <summary>
        /// Writes the elements comma-separated without a trailing comma, e.g. {1, 2} gives "[1,2]";
        /// an empty array gives "[]" because neither the loop nor the final append runs.
        /// </summary>
        public static string Format(T[] arr)
        {
            StringBuilder str = new StringBuilder("[");
            int i = 0;
            for (i = 0; i < arr.Length - 1; i++)
                str.Append(arr[i] + ",");
            if (i < arr.Length)
                str.Append(arr[i]);
            str.Append("]");
            return str.ToString();
        }
    }

    /// <summary>
    /// Remembers scale vectors already expanded and states already executed; both lookups are
    /// linear scans with exact double comparison, which matches here because scales only change by
    /// whole steps.
    /// </summary>
    public class StateSolver
    {
        private List<double[]> expandedStates = new List<double[]>();
        private List<DimensionAnnotationState> executedStates = new List<DimensionAnnotationState>();

        /// <summary>
        /// A stored vector matches when its first state.Length values equal state's, e.g. [1,2]
        /// matches a stored [1,2].
        /// </summary>
        private bool IsStateExpanded(double[] state)
        {
            foreach (double[] es in expandedStates)
            {
                int i;
                for (i = 0; i < state.Count(); i++)
                {
                    if (state[i] != es[i])
                        break;
                }
                if (i == state.Count())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reduces the items to their Scale values so that only the scales, not the branches,
        /// decide whether a vector was seen.
        /// </summary>
        public bool IsExpandedState(ScaleBranchItem[] state)
        {
            double[] dStates = new double[state.Length];
            int i = 0;
            foreach (ScaleBranchItem item in state)
            {
                dStates[i] = item.Scale;
                i++;
            }

            return IsStateExpanded(dStates);
        }

        public void AddExpandedState(ScaleBranchItem[] state)
        {
            double[] dStates = new double[state.Length];
            int i = 0;
            foreach (ScaleBranchItem item in state)
            {
                dStates[i] = item.Scale;
                i++;
            }
            expandedStates.Add(dStates);
        }

        public void AddExecutedState(DimensionAnnotationState state)
        {
            executedStates.Add(state);
        }

        /// <summary>
        /// Returns the first executed state whose DistanceScales equal the given scales position by
        /// position, or null when none matches.
        /// </summary>
        public DimensionAnnotationState FindExecutedState(ScaleBranchItem[] state)
        {
            foreach (DimensionAnnotationState s in executedStates)
            {
                ScaleBranchItem[] dStates = s.DistanceScales;
                int i = 0;
                for (i = 0; i < state.Length; i++)
                {
                    if (state[i].Scale != dStates[i].Scale)
                        break;
                }
                if (state.Length == i)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Builds new items so that changing a Scale in the copy leaves the source array's items
        /// untouched, which the iterator relies on when it derives neighbours.
        /// </summary>
        public static ScaleBranchItem[] CloneScaleBranchsArray(ScaleBranchItem[] src)
        {
            ScaleBranchItem[] result = new ScaleBranchItem[src.Length];
            for (int i = 0; i < src.Length; i++)
            {
                result[i] = src[i].Clone();
            }
            return result;
        }

        public static double[] GetScaleValues(ScaleBranchItem[] items)
        {
            double[] result = new double[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = items[i].Scale;
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs a branch with the distance scale the dimension solver applies to it; a new item
    /// defaults to scale 1.
    /// </summary>
    public class ScaleBranchItem
    {
        public Branch Br;
        public double Scale;

        public ScaleBranchItem(Branch br) : this(br, 1) { }
        public ScaleBranchItem(Branch br, double scale)
        {
            Br = br;
            Scale = scale;
        }

        public ScaleBranchItem Clone()
        {
            return new ScaleBranchItem(Br, Scale);
        }
    }

    /// <summary>
    /// Model holds the starting model that every evaluation begins from, while ModelResult holds
    /// the processed output; Fitness is the annotation generator's mean severity and
    /// CombinedSeverity its overall severity, and lower is better for both.
    /// </summary>
    public class DimensionAnnotationState : IState
    {        
        #region Instances

        private IsoModel _model;
        private int _severity;
        private int _combinedSeverity;
        private Controller _controller;
        private ScaleBranchItem[] _distanceScales;
        private int _depth;

        /// <summary>
        /// When set, a false result for a dimensioned model makes the action record the state as
        /// failed.
        /// </summary>
        public static Func<IsoModel, bool> DimensionBoundaryCheck;

        public DimensionAnnotationState(IsoModel modelOrigin, IsoModel modelResult, int severity, int combinedSeverity, Controller controller, ScaleBranchItem[] distanceScales, int depth)
        {
            _model = modelOrigin;
            _severity = severity;
            _controller = controller;
            _combinedSeverity = combinedSeverity;
            ModelResult = modelResult;
            DistanceScales = distanceScales;
            _depth = depth;
        }

        public IsoModel Model
        {
            get { return _model; }
        }

        public IsoModel ModelResult { get; set; }

        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }
        public ScaleBranchItem[] DistanceScales
        {
            get { return _distanceScales; }
            set { _distanceScales = value; }
        }

        public Controller Controller
        {
            get { return _controller; }
        }

        public int Fitness
        {
            get { return _severity; }
        }

        public int CombinedSeverity
        {
            get { return _combinedSeverity; }
        }

        #endregion

        /// <summary>
        /// The copy shares the models and the DistanceScales array, so callers must assign a new
        /// array rather than edit this one in place, as the iterator does.
        /// </summary>
        public object Clone()
        {
            return new DimensionAnnotationState(_model, ModelResult, _severity, _combinedSeverity, _controller, DistanceScales, _depth);
        }

        /// <summary>
        /// Orders states by Fitness alone; obj must be a DimensionAnnotationState or the cast
        /// throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            var state = (DimensionAnnotationState)obj;
            return Fitness.CompareTo(state.Fitness);
        }
    }

    /// <summary>
    /// Besides scoring, it owns the StateSolver, so the expanded-state memory lasts as long as this
    /// heuristic instance.
    /// </summary>
    class DimensionAnnotationHeuristic : IHeuristic<DimensionAnnotationState>{
        readonly StateSolver _solver = new StateSolver();

        public double Compute(DimensionAnnotationState state)
        {
            return state.Fitness;
        }

        #region Execute State Infomation

        public void MarkExecuted(DimensionAnnotationState state)
        {
            _solver.AddExecutedState(state);
        }

        public DimensionAnnotationState GetExecutedState(ScaleBranchItem[] state)
        {
            return _solver.FindExecutedState(state);
        }

        #endregion

        #region Expanded State Infomation

        public void MarkExpanded(ScaleBranchItem[] state)
        {
            _solver.AddExpandedState(state);
        }

        public bool IsExpanded(ScaleBranchItem[] state)
        {
            return _solver.IsExpandedState(state);
        }

        #endregion
    }

    class DimensionAnnotationAction : IAction<DimensionAnnotationState>
    {
        public DimensionAnnotationState Result { get; set; }

        AnnotationGenerator _annotationGenerator;
        DimensionGenerator _dimensionGenerator;
        DimensionSolver _dimensionSolver;


        public DimensionAnnotationAction()
        {
        }

        /// <summary>
        /// Each call builds and initialises fresh generators from the state's controller and
        /// returns a new state that keeps from.Model as its origin, so neighbours are always
        /// evaluated from the same starting model rather than from their parent's result.
        /// </summary>
        public DimensionAnnotationState Execute(DimensionAnnotationState from)
        {
            var controller = from.Controller;

            _annotationGenerator = new AnnotationGenerator(controller);
            _dimensionGenerator = new DimensionGenerator(controller);
            _dimensionSolver = new DimensionSolver(controller);

            _annotationGenerator.Init();
            _dimensionGenerator.Init();
            _dimensionSolver.Init();

            // Works on a deep clone so the shared starting model stays unchanged for later
            // evaluations.
            IsoModel model = from.Model.DeepClone();
            _dimensionSolver.DistanceScales = from.DistanceScales;

            DimensionAnnotationState result = null;

            try
            {
                model = _dimensionSolver.ProcessIsoModel(model);
                model = _dimensionGenerator.ProcessIsoModel(model);

                // Throwing here sends a model that is out of bounds to the catch block, which
                // records it as a failed state.
                if (DimensionAnnotationState.DimensionBoundaryCheck != null
                    && !DimensionAnnotationState.DimensionBoundaryCheck(model))
                    throw new ArgumentOutOfRangeException(); 

                // Caps the annotation generator at the best combined severity seen so far, so it
                // can return null when it finds nothing better.
                _annotationGenerator.MaxTargetSeverity = DimensionAnnotationGoalTest.BestCombinedSeverity;
                IsoModel resultModel = _annotationGenerator.ProcessIsoModel(model, AnnotationGenerator.PreparedWsm);
                if (resultModel == null)
                {
                    if (controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                        controller.Log.GetLogger(GetType()).MessageFormat(LogLevel.Info,
                                             "[Heuristic Search Execute] Annotation generator didn't generate a better state that already exists ");
                    throw new ArgumentOutOfRangeException();
                }

                model = resultModel;
                // Raises the shared bar for later actions, e.g. a severity of 40 makes 40 the
                // target that the next evaluation must beat.
                DimensionAnnotationGoalTest.BestCombinedSeverity = _annotationGenerator.Severity;
                // MeanSeverity becomes Fitness, the value the search orders on, while Severity is
                // kept as the combined value.
                result = new DimensionAnnotationState(from.Model, model, _annotationGenerator.MeanSeverity, _annotationGenerator.Severity, controller, from.DistanceScales, from.Depth);
            }
            catch
            {
                // Any failure yields a severity of int.MaxValue, so the iterator's strictly-better
                // test always discards this state.
                result = new DimensionAnnotationState(from.Model, model, int.MaxValue, int.MaxValue, controller, from.DistanceScales, from.Depth);
            }

            Result = result;

            if (controller.Config.Settings.LayoutOptimization.AnnotationOptimization.LogDetails >= 1)
                controller.Log.GetLogger(GetType()).MessageFormat(LogLevel.Info,
                                     "[Heuristic Search Execute] State: {0},    Severity: {1}, Combined Severity: {2}",
                                     ArrayFormater<double>.Format(StateSolver.GetScaleValues(result.DistanceScales)), result.Fitness, result.CombinedSeverity);
            // Reached after both success and failure, because the catch swallows every exception.
            _dimensionSolver.Terminate();
            _dimensionSolver.Terminate();
            _dimensionGenerator.Terminate();

            return result;
        }
    }

    /// <summary>
    /// Stops the search once more than MaxSeconds have passed since this stopper was constructed.
    /// </summary>
    class DimensionAnnotationStopper : ISearchStopper
    {
        private DateTime m_start;

        public DimensionAnnotationStopper()
        {
            m_start = DateTime.Now;
        }

        public bool IsDone()
        {
            if ((DateTime.Now - m_start).TotalSeconds > DimensionAnnotationSearchingConstants.MaxSeconds)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Computes all improving successors eagerly in Initialize, then hands them out in order
    /// through MoveNext and Current.
    /// </summary>
    class DimensionAnnotationIterator : ISuccessorsIterator<DimensionAnnotationState>
    {
        private IHeuristic<DimensionAnnotationState> m_heuristic;
        private DimensionAnnotationState m_state;
        private int m_current;
        private List<Successor<DimensionAnnotationState>> m_successors;

        public DimensionAnnotationIterator()
        {
            m_heuristic = null;
            m_state = null;
            m_successors = new List<Successor<DimensionAnnotationState>>();
            m_current = -1;
        }

        private int CompareSuccessors(Successor<DimensionAnnotationState> x,
                                      Successor<DimensionAnnotationState> y)
        {
            double xh = m_heuristic.Compute(x.State);
            double yh = m_heuristic.Compute(y.State);

            return xh.CompareTo(yh);
        }

        /// <summary>
        /// The heuristic must be a DimensionAnnotationHeuristic, since its expanded-state memory is
        /// used; null means there is nothing to expand.
        /// </summary>
        public ISuccessorsIterator<DimensionAnnotationState> Initialize(DimensionAnnotationState state, IHeuristic<DimensionAnnotationState> heuristic)
        {
            DimensionAnnotationHeuristic daHeuristic = heuristic as DimensionAnnotationHeuristic;

            if (state.Depth > DimensionAnnotationSearchingConstants.MaxDepth)
                return null;

            // Marking before neighbours are generated stops this vector from being expanded again
            // through any other path.
            if (daHeuristic.IsExpanded(state.DistanceScales))
                return null;
            daHeuristic.MarkExpanded(state.DistanceScales);

            m_state = state;
            m_heuristic = heuristic;

            List<ScaleBranchItem[]> states = new List<ScaleBranchItem[]>();
            // For each branch, one neighbour steps its scale down if above MinScale and one steps
            // it up if below MaxScale, e.g. [1,2] yields [2,2] from the first branch and [1,1]
            // from the second.
            for (int i = 0; i < state.DistanceScales.Length; i++)
            {
                ScaleBranchItem item = state.DistanceScales[i];
                if (item.Scale > DimensionAnnotationSearchingConstants.MinScale)
                {
                    ScaleBranchItem[] s = StateSolver.CloneScaleBranchsArray(m_state.DistanceScales);                    
                    s[i].Scale = item.Scale - DimensionAnnotationSearchingConstants.StepScale;
                    states.Add(s);
                }
                if (item.Scale < DimensionAnnotationSearchingConstants.MaxScale)
                {
                    ScaleBranchItem[] s = StateSolver.CloneScaleBranchsArray(m_state.DistanceScales);                    
                    s[i].Scale = item.Scale + DimensionAnnotationSearchingConstants.StepScale;
                    states.Add(s);
                }
            }

            foreach (var successorState in states)
            {
                if (daHeuristic.IsExpanded(successorState))
                    continue;

                // Reuses a recorded result when one exists; otherwise it evaluates the neighbour
                // on a clone one level deeper that carries the new scales.
                DimensionAnnotationState es = daHeuristic.GetExecutedState(successorState);
                if (es == null)
                {
                    DimensionAnnotationAction action = new DimensionAnnotationAction();
                    DimensionAnnotationState from = (DimensionAnnotationState)m_state.Clone();                    
                    from.Depth = m_state.Depth + 1;
                    from.DistanceScales = successorState;
                    es = action.Execute(from);
                }

                // Keeps only strictly better neighbours, e.g. fitness 30 under a parent at 45; the
                // stored action already carries the evaluated result.
                if (es.Fitness < state.Fitness)
                {
                    DimensionAnnotationAction action = new DimensionAnnotationAction();
                    action.Result = es;
                    Successor<DimensionAnnotationState> s = new Successor<DimensionAnnotationState>(action, es);
                    m_successors.Add(s);
                }
            }            

            if (m_successors.Count > 0)
            {
                // Sorts ascending by heuristic, which is Fitness, so MoveNext yields the lowest
                // severity first.
                m_successors.Sort(CompareSuccessors);
                return this;
            }

            return null;
        }

        public IHeuristic<DimensionAnnotationState> Heuristic
        {
            get
            {
                return m_heuristic;
            }
            set
            {
                m_heuristic = value;
            }
        }

        /// <summary>
        /// MoveNext must succeed before this is read, because the index starts at -1.
        /// </summary>
        public Successor<DimensionAnnotationState> Current
        {
            get { return m_successors[m_current]; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (m_current < m_successors.Count - 1)
            {
                m_current++;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            m_current = -1;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Decides, for each state, whether to stop, keep searching, or stop exploring successors, and
    /// tracks the best severity seen.
    /// </summary>
    class DimensionAnnotationGoalTest : IGoalTest<DimensionAnnotationState>
    {
        private int _bestSeverity;
        private readonly int _minSeverity;
        private double _percentage;
        /// <summary>
        /// Static, so it is shared by every goal test and read and written by
        /// DimensionAnnotationAction; each constructor call overwrites it.
        /// </summary>
        private static int _bestCombinedSeverity = int.MaxValue;

        public DimensionAnnotationGoalTest(int minSeverity, int initSeverity, int bestInitialSeverity, double percentage)
        {
            _minSeverity = minSeverity;
            _bestSeverity = initSeverity;
            _bestCombinedSeverity = bestInitialSeverity;
            _percentage = percentage;
        }

        public GoalTestResult IsGoalState(DimensionAnnotationState state)
        {
            var result = GoalTestResult.Continue;

            // The tests use the best value from before this state is recorded: with best 100 and
            // percentage 0.2, fitness 79 gives 0.79 < 0.8 and reaches the goal; otherwise a
            // fitness of minSeverity or less also counts; a failed state at int.MaxValue exceeds
            // twice a best of 100, so its successors are cut off.
            if ((double)state.Fitness / _bestSeverity < (1 - _percentage))
                result = GoalTestResult.GoalAcheived;
            else if (state.Fitness <= _minSeverity)
                result = GoalTestResult.GoalAcheived;
            else if (state.Fitness > _bestSeverity * 2)
                result = GoalTestResult.TerminateSuccssors;

            // Only a strictly lower fitness replaces the best, and the combined severity follows
            // it.
            if (state.Fitness < _bestSeverity)
            {
                _bestSeverity = state.Fitness;
                _bestCombinedSeverity = state.CombinedSeverity;
            }

            return result;
        }

        public int BestSeverity
        {
            get { return _bestSeverity; }
        }

        public static void ResetBestCombinedSeverity()
        {
            _bestCombinedSeverity = int.MaxValue;
        }

        /// <summary>
        /// Read by the action as the annotation generator's target and updated after each
        /// successful evaluation.
        /// </summary>
        public static int BestCombinedSeverity
        {
            get { return _bestCombinedSeverity; }
            set{_bestCombinedSeverity = value;}
        }
    }

    class DimensionAnnotationStepCost : IStepCost<DimensionAnnotationState>
    {
        public double Compute(DimensionAnnotationState from, DimensionAnnotationState to, IAction<DimensionAnnotationState> action)
        {
            // Casting to double before subtracting avoids int overflow even for failed states at
            // int.MaxValue; improving steps give negative costs, e.g. 50 to 30 gives -20.
            return (double)to.Fitness - from.Fitness;
        }
    }
}
