/*
 * Runs a best-first search that breaks an isometric piping model into smaller models until each is
 * judged good or marked as unsplittable. SplitModelProblem wires the start state, successor
 * factory, step cost, goal test, stopper and solver together, and its constructor has to hand
 * itself back to the factory and goal test. Each search state holds a list of SplitModelState
 * entries. The iterator picks the first model that still needs work, tries the collected split
 * points through DoSplitModelAction, and evaluates the resulting models through the solver. Lower
 * Fitness is better. The goal test records acceptable states in Solutions and, through the shared
 * stopper, decides when the search may end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Search.Framework;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using System.Diagnostics;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Penalty weights that CalculateFitness adds per model, plus the starting value for the goal
    /// test's best model count.
    /// </summary>
    class SplitModelConstants
    {
        /// <summary>
        /// Starting value for the smallest model count seen in an acceptable state; it is far above
        /// any real count, so the first acceptable state always lowers it.
        /// </summary>
        public const int SMALLEST_MODEL_COUNT_FOR_ACCEPTABLE_STATE = 99999;
        /// <summary>
        /// Added once for every solved model, on top of its specific penalty. The other weights
        /// rank unsolved, bad, sparse and unsplittable models.
        /// </summary>
        public const int MODEL_FITNESS_MODIFIER = 200;
        public const int BAD_MODEL_FITNESS_MODIFIER = 1000;
        public const int UNSOLVED_MODEL_FITNESS_MODIFIER = 2000;
        public const int SPARSE_SPLIT_MODEL_FITNESS_MODIFIER = 4000;
        public const int CANT_SPLIT_MODEL_FITNESS_MODIFIER = 5000;
    }


    /// <summary>
    /// One node of the search: the current set of sub-models produced by splitting. It is ordered
    /// by Fitness, where a lower value is better.
    /// </summary>
    class SplitModelSearchState : IState, ICloneable, IComparable
    {
        /// <summary>
        /// The current partition of the model. Successor states may share SplitModelState objects
        /// with this list.
        /// </summary>
        private List<SplitModelState> m_model_states;
        public SplitModelSearchState()
        {
            m_model_states = new List<SplitModelState>();
        }
        /// <summary>
        /// Builds a start state with one model; the SplitLoops flag is written onto the passed
        /// model object itself.
        /// </summary>
        public SplitModelSearchState(SplitModelState model, bool bSplitLoops)
        {
            model.SplitLoops = bSplitLoops;
            m_model_states = new List<SplitModelState>();
            m_model_states.Add(model);
        }
        /// <summary>
        /// Fitness in split mode, so a good model's own fitness is subtracted; the heuristic, step
        /// cost and CompareTo all use this value.
        /// </summary>
        public double Fitness
        {
            get
            {
                return CalculateFitness(true);
            }
        }
        /// <summary>
        /// Sums a penalty per model and, for solved good non-sparse models, their signed fitness.
        /// Example with bForSplit true: a good model with fitness 5 gives -5 + 200, an unsolved
        /// model gives 2000, and a bad splittable model gives 1000 + 200, for a total of 3395. An
        /// empty list gives 0.
        /// </summary>
        public double CalculateFitness(bool bForSplit)
        {
            double totalModelFitness = 0;
            int totalFitnessModifier = 0;
            foreach (SplitModelState m in m_model_states)
            {
                // Unsolved models get no MODEL_FITNESS_MODIFIER, because that is only added in the
                // solved branch.
                if (!m.Solved)
                {
                    if (m.SparseSplit)
                    {
                        totalFitnessModifier += SplitModelConstants.SPARSE_SPLIT_MODEL_FITNESS_MODIFIER;
                    }
                    else
                    {
                        totalFitnessModifier += SplitModelConstants.UNSOLVED_MODEL_FITNESS_MODIFIER;
                    }
                }

                else
                {
                    if (m.Good)
                    {

                        // A sparse split is penalised the same whether or not the model has been
                        // evaluated, so it never earns the fitness credit.
                        if (m.SparseSplit)
                        {
                            totalFitnessModifier += SplitModelConstants.SPARSE_SPLIT_MODEL_FITNESS_MODIFIER;
                        }
                        else
                        {
                            // With bForSplit the sign is negative, so a higher model fitness
                            // lowers the total and that state sorts first.
                            int sign = (bForSplit ? -1 : 1); // to pick the largest model if no perfect

                            totalModelFitness += m.Fitness * sign;
                        }
                    }
                    else
                    {
                        // Bad models that are marked unsplittable cost more than bad ones that
                        // could still be split.
                        if (m.CannotSplit)
                        {
                            totalFitnessModifier += SplitModelConstants.CANT_SPLIT_MODEL_FITNESS_MODIFIER;
                        }
                        else
                        {
                            totalFitnessModifier += SplitModelConstants.BAD_MODEL_FITNESS_MODIFIER;
                        }
                    }
                    // Applied to every solved model regardless of outcome, so a state with more
                    // solved models costs more.
                    totalFitnessModifier += SplitModelConstants.MODEL_FITNESS_MODIFIER;
                }
            }

            return totalModelFitness + totalFitnessModifier;
        }
        /// <summary>
        /// True only when every model is solved, good and not sparse. An empty list is good.
        /// </summary>
        public bool IsGood
        {
            get
            {
                bool good = true;
                foreach (SplitModelState m in m_model_states)
                {
                    if ((!m.Good) || (!m.Solved) || (m.Good && m.SparseSplit))
                    {
                        good = false;
                        break;
                    }
                }
                return good;
            }
        }
        /// <summary>
        /// True when every model is solved and is either good or marked CannotSplit. Good sparse
        /// splits still pass here, unlike in IsGood. An empty list is acceptable.
        /// </summary>
        public bool IsAcceptable
        {
            get
            {

                bool acceptable = true;
                foreach (SplitModelState m in m_model_states)
                {
                    // This parses as (not good and not unsplittable) or unsolved.
                    if (!m.Good && !m.CannotSplit || !m.Solved)
                    {
                        acceptable = false;
                        break;
                    }
                }
                return acceptable;
            }
        }
        /// <summary>
        /// True when every model has been evaluated by IsModelGood; an empty list counts as solved.
        /// </summary>
        public bool IsSolved
        {
            get
            {
                bool solved = true;
                foreach (SplitModelState m in m_model_states)
                {
                    if (!m.Solved)
                    {
                        solved = false;
                        break;
                    }
                }
                return solved;
            }
        }
        /// <summary>
        /// The live list, not a copy; actions and Clone add to it directly.
        /// </summary>
        public List<SplitModelState> ModelStates
        {
            get
            {
                return m_model_states;
            }
        }




        #region ICloneable Members

        /// <summary>
        /// Copies the list and clones each SplitModelState, so the clone's entries are separate
        /// objects from this state's.
        /// </summary>
        public object Clone()
        {
            SplitModelSearchState theClone = new SplitModelSearchState();
            foreach (SplitModelState m in m_model_states)
            {
                theClone.ModelStates.Add((SplitModelState)m.Clone());
            }
            return theClone;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by Fitness ascending. The argument must be a SplitModelSearchState, or the cast
        /// throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SplitModelSearchState b = (SplitModelSearchState)obj;
            return this.Fitness.CompareTo(b.Fitness);
        }

        #endregion
    }

    /// <summary>
    /// Base for search actions; holds the problem so actions can read its configuration.
    /// </summary>
    abstract class SplitModelAction : Search.Framework.Action<SplitModelSearchState>
    {
        protected SplitModelProblem m_problem;
        public SplitModelAction(SplitModelProblem problem)
        {
            m_problem = problem;
        }
        private SplitModelAction() { }
    }

    /// <summary>
    /// Splits one model of a state at a given set of points, producing a state with that model
    /// replaced by the two halves.
    /// </summary>
    class DoSplitModelAction : SplitModelAction
    {
        private SplitModelState m_model_to_split;
        /// <summary>
        /// One candidate set of points passed to the splitter for a single split.
        /// </summary>
        private IEnumerable<Point3d> m_split_points;
        /// <summary>
        /// Set during ExecuteOverride when either half fails the minimum component check. The
        /// iterator reads it to skip eager evaluation of that successor.
        /// </summary>
        private bool m_sparse_split;
        private int m_component_count_left;
        private int m_component_count_right;

        public DoSplitModelAction(SplitModelProblem problem, SplitModelState modelState, IEnumerable<Point3d> split_points)
            : base(problem)
        {
            m_model_to_split = modelState;
            m_split_points = split_points;
            m_sparse_split = false;
        }
        public int LeftComponentCount
        {
            get
            {
                return m_component_count_left;
            }
            set
            {
                m_component_count_left = value;
            }
        }
        public int RightComponentCount
        {
            get
            {
                return m_component_count_right;
            }
            set
            {
                m_component_count_right = value;
            }
        }
        public bool SparseSplit
        {
            get
            {
                return m_sparse_split;
            }
            set
            {
                m_sparse_split = value;
            }
        }
        #region Action Members

        /// <summary>
        /// Returns null unless the splitter yields exactly two models. Otherwise it returns a new
        /// state with the target replaced by the two unsolved halves and all other entries carried
        /// over by reference.
        /// </summary>
        protected override SplitModelSearchState ExecuteOverride(SplitModelSearchState from)
        {
            BasicIsoModelSplitter isoModelSplitter =
                new BasicIsoModelSplitter(m_model_to_split.Model.Controller);
            isoModelSplitter.IsCongestionSplit = true;
            // Passes on the split point infos gathered by earlier splits of this model, so the
            // splitter continues from them.
            if(m_model_to_split.SplitPointInfos != null)
                isoModelSplitter.CongestionSplitPointInfos = m_model_to_split.SplitPointInfos.ToList(); // take previous splitpointinfos

            // Reference dimensions that form loops are taken off before splitting and put back
            // afterwards, on the halves if the split worked or on the original model if it failed.
            List<IsoComponent> removed_dim = new List<IsoComponent>();
            Util.BreakLoopOfRefDim(m_model_to_split.Model, removed_dim);
            IEnumerable<IsoModel> split_models =
                isoModelSplitter.Split(m_model_to_split.Model, m_split_points);

            // Any result other than two models is treated as a failed split, and the caller drops
            // this action.
            if (split_models == null || split_models.Count() != 2)
            {
                Util.RestoreRemovedRefDim(new IsoModel[] { m_model_to_split.Model }, removed_dim);
                return null;
            }
            Util.RestoreRemovedRefDim(split_models, removed_dim);

            // save count of pipes and fittings on both models
            int leftComponentCount = split_models.ElementAt(0).Components.Count(
                delegate(IsoComponent a)
                {
                    return
                        (a.Representation is Fitting || a.Representation is Pipe)
                        &&
                        !Util.IsEndConnection(a.Representation);
                });
            int rightComponentCount = split_models.ElementAt(1).Components.Count(
                delegate(IsoComponent a)
                {
                    return
                        (a.Representation is Fitting || a.Representation is Pipe)
                        &&
                        !Util.IsEndConnection(a.Representation);
                });
            // Counts of pipes and fittings in each half, excluding end connections, kept on the
            // action for callers to read.
            m_component_count_left = leftComponentCount;
            m_component_count_right = rightComponentCount;
            SplitModelSearchState theState = new SplitModelSearchState();

            int minComponents = m_problem.SplitOptimizationConfig.MinComponents;

            // If either half falls below the configured MinComponents, both new model states are
            // flagged as sparse and later penalised by CalculateFitness.
            bool split_meets_min_criteria = Autodesk.ProcessPower.Iso.Solver.CongestionSplitSolver.CheckMinCompCriteriaAfterSplit(split_models, minComponents);
            if (!split_meets_min_criteria)
                m_sparse_split = true;



            // Matching is by reference, so only the exact SplitModelState object given to the
            // constructor is replaced.
            foreach (SplitModelState m in from.ModelStates)
            {
                if (m == m_model_to_split)
                {
                    foreach (IsoModel newModel in split_models)
                    {
                        // New halves start unsolved with fitness 0; they get real values when
                        // IsModelGood runs on them.
                        SplitModelState newState = new SplitModelState(newModel, 0.0, false, false);
                        newState.SplitLoops = m_model_to_split.SplitLoops;
                        newState.SparseSplit = m_sparse_split;
                        // Each half gets its own array copy of the splitter's accumulated split
                        // point infos.
                        newState.SplitPointInfos = isoModelSplitter.CongestionSplitPointInfos.ToArray();
                        theState.ModelStates.Add(newState);
                    }
                    continue;
                }
                // For rest of the states, copy as is.
                theState.ModelStates.Add(m);
            }
            return theState;
        }
        #endregion
    }

    /// <summary>
    /// Fallback action used when no split of a model succeeds; it marks that model so the search
    /// stops trying to split it.
    /// </summary>
    class CantSplitModelAction : SplitModelAction
    {
        private SplitModelState m_model_to_split;
        public CantSplitModelAction(SplitModelProblem problem, SplitModelState modelState)
            : base(problem)
        {
            m_model_to_split = modelState;
        }
        #region Action Members

        /// <summary>
        /// The returned state holds the same SplitModelState objects as the source state. The
        /// CannotSplit flag is set on the shared object, so the source state sees it as well.
        /// </summary>
        protected override SplitModelSearchState ExecuteOverride(SplitModelSearchState from)
        {
            SplitModelSearchState theState = new SplitModelSearchState();
            foreach (SplitModelState m in from.ModelStates)
            {
                if (m == m_model_to_split)
                {
                    m.CannotSplit = true;
                }
                theState.ModelStates.Add(m);
            }
            return theState;
        }
        #endregion
    }



    /// <summary>
    /// The heuristic is the state's split-mode Fitness, which the iterator uses to sort successors.
    /// </summary>
    class SplitModelHeuristic : IHeuristic<SplitModelSearchState>
    {
        #region IHeuristic<SplitModelSearchState> Members

        public double Compute(SplitModelSearchState searchState)
        {

            return searchState.Fitness;
        }

        #endregion
    }
    /// <summary>
    /// Allows the search to end once the time limit has passed and a goal has been found, or at
    /// once when ForceStop is set.
    /// </summary>
    class SplitModelStopper : ISearchStopper
    {
        private TimeSpan m_tmax;
        private Stopwatch m_sw;
        private bool m_bForceStop;
        private bool m_bGoalReached;
        /// <summary>
        /// The timer starts here, so the time limit counts from construction of the problem. The
        /// model state is not used.
        /// </summary>
        public SplitModelStopper(SplitModelState modelState, int seconds)
        {
            m_tmax = new TimeSpan(0, 0, seconds);
            m_sw = new Stopwatch();
            m_sw.Start();

        }
        #region ISearchStopper Members

        /// <summary>
        /// Running out of time alone does not stop the search; it continues until some acceptable
        /// state sets GoalReached.
        /// </summary>
        public bool IsDone()
        {
            if (IsTimeExpired() && m_bGoalReached ||
                m_bForceStop)
            {
                return true;
            }

            return false;
        }

        #endregion
        /// <summary>
        /// Pauses the stopwatch to read the elapsed time. Once the limit is exceeded the stopwatch
        /// stays stopped, so later calls keep returning true.
        /// </summary>
        public bool IsTimeExpired()
        {
            m_sw.Stop();
            if (m_sw.Elapsed > m_tmax)
            {
                return true;
            }
            m_sw.Start();
            return false;
        }

        public bool ForceStop
        {
            get
            {
                return m_bForceStop;
            }
            set
            {
                m_bForceStop = value;
            }
        }
        public bool GoalReached
        {
            get
            {
                return m_bGoalReached;
            }
            set
            {
                m_bGoalReached = value;
            }
        }

    }
    /// <summary>
    /// Records every acceptable state as a solution and prunes states that already have more models
    /// than the best solution so far.
    /// </summary>
    class SplitModelGoalTest : IGoalTest<SplitModelSearchState>
    {
        private SplitModelProblem m_problem;

        /// <summary>
        /// Read by the iterator to prune expansion of states that cannot improve on the best
        /// solution.
        /// </summary>
        public int SmallestModelCountForAcceptableState
        {
            get
            {
                return m_smallest_model_count;
            }
        }
        #region IGoalTest<SplitModelSearchState> Members

        /// <summary>
        /// The order matters: pruning by model count happens before the acceptability check, so a
        /// larger acceptable state is never added to Solutions.
        /// </summary>
        public GoalTestResult IsGoalState(SplitModelSearchState state)
        {
            // Example: if the best solution so far has 3 models, a 4-model state returns
            // SIBLINGS_ARE_BETTER without further checks.
            if (state.ModelStates.Count > m_smallest_model_count)
            {
                return GoalTestResult.SIBLINGS_ARE_BETTER;
            }

            if (state.IsAcceptable)
            {
                m_problem.Solutions.Add(state);

                // Only a strictly smaller count replaces the record, so equal-sized solutions are
                // all kept.
                if (state.ModelStates.Count < m_smallest_model_count)
                {
                    m_smallest_model_count = state.ModelStates.Count;
                }
                // Lets the stopper end the search once the time limit also expires.
                m_problem.Stopper.GoalReached = true;
                // Once Depth solutions have been collected, the search is stopped at once
                // regardless of time.
                if (m_problem.Solutions.Count >= m_problem.SplitOptimizationConfig.Depth)
                {
                    m_problem.Stopper.ForceStop = true;
                }
                return GoalTestResult.FOUND_GOAL;
            }
            return GoalTestResult.NOT_GOAL;
        }

        #endregion

        private int m_smallest_model_count = SplitModelConstants.SMALLEST_MODEL_COUNT_FOR_ACCEPTABLE_STATE;

        public SplitModelProblem Problem
        {
            get
            {
                return m_problem;
            }
            set
            {
                m_problem = value;
            }
        }

    }
    /// <summary>
    /// Step cost equals the target state's Fitness, ignoring the source state and the action.
    /// </summary>
    class SplitModelStepCost : IStepCost<SplitModelSearchState>
    {
        #region IStepCost<SplitModelSearchState> Members

        public double Compute(SplitModelSearchState from, SplitModelSearchState to, IAction<SplitModelSearchState> action)
        {
            return to.Fitness;
        }

        #endregion
    }


    /// <summary>
    /// Generates and yields the successors of one state, sorted lowest Fitness first. Models are
    /// evaluated either eagerly in CreateSuccessors or lazily in MoveNext.
    /// </summary>
    class SplitModelIterator : ISuccessorsIterator<SplitModelSearchState>
    {
        private IHeuristic<SplitModelSearchState> m_heuristic;
        private SplitModelSearchState m_state;
        /// <summary>
        /// Index of the current successor; -1 before the first MoveNext.
        /// </summary>
        private int m_current;
        private List<Successor<SplitModelSearchState>> m_successors;
        private SplitModelProblem m_problem;




        public SplitModelIterator(SplitModelProblem problem)
        {
            m_problem = problem;
            m_heuristic = null;
            m_state = null;
            m_successors = new List<Successor<SplitModelSearchState>>();
        
            m_current = -1;
        }
        public SplitModelIterator()
        {
        }

        /// <summary>
        /// Sort comparison by heuristic value ascending; the heuristic is recomputed on every
        /// comparison.
        /// </summary>
        int CompareSuccessorsForBest(Successor<SplitModelSearchState> x, Successor<SplitModelSearchState> y)
        {
            double xScore = m_heuristic.Compute(x.State);
            double yScore = m_heuristic.Compute(y.State);

            return xScore.CompareTo(yScore);
        }
        #region ISuccessorsIterator<SplitModelSearchState> Members
        /// <summary>
        /// Returns null, meaning no successors, when the state is already acceptable, when it
        /// cannot beat the best solution's model count, or when no successor could be built.
        /// Otherwise it returns this iterator with its successors sorted.
        /// </summary>
        public ISuccessorsIterator<SplitModelSearchState> Initialize(SplitModelSearchState state, IHeuristic<SplitModelSearchState> heuristic)
        {
            m_state = state;
            m_heuristic = heuristic;
            if (state.IsAcceptable)
            {
                return null;
            }

            // The problem's goal test is assumed to be a SplitModelGoalTest; the cast throws
            // otherwise.
            SplitModelGoalTest goal_test = (SplitModelGoalTest)m_problem.GoalTest;
            if (state.ModelStates.Count >= goal_test.SmallestModelCountForAcceptableState)
            {
                // The state that will be produced by any state
                // will surely be less good than the best solution
                // so quit immediately.
                return null;
            }

            CreateSuccessors(state);

            if (m_successors.Count == 0)
            {
                return null;
            }
            m_successors.Sort(CompareSuccessorsForBest);
            return this;
        }

        /// <summary>
        /// Works on only the first model that is neither good nor unsplittable, because of the
        /// unconditional break at the end of the loop. Each later expansion then handles the next
        /// such model.
        /// </summary>
        private void CreateSuccessors(SplitModelSearchState state)
        {
            foreach (SplitModelState s in state.ModelStates)
            {
                if (s.Good || s.CannotSplit)
                    continue;

                // Loops of reference dimensions are removed while split points are collected and
                // restored right after.
                List<IsoComponent> removed_dim = new List<IsoComponent>();
                Util.BreakLoopOfRefDim(s.Model, removed_dim);

                // Runs at most twice. If no split points are found without loop splitting and the
                // model has loops, SplitLoops is turned on and collection is retried once.
                while (true)
                {
                    // Gets points from s and add them to s.SplitPoints
                    m_problem.Solver.CollectSplitPoints(s, m_problem.PreferredSplitPoints,s.SplitLoops );
                    // Leaves the loop if points were found or loop splitting is already on, so the
                    // retry cannot repeat.
                    if (s.SplitPoints.Count() != 0 || s.SplitLoops == true)
                        break;

                    List<List<IsoComponent>> theLoops = m_problem.Solver.getComponentsOnLoops(s.Model);
                    if (theLoops == null || (theLoops.Count <= 0))
                    {
                        break;
                    }
                    s.SplitLoops = true;
                }

                Util.RestoreRemovedRefDim(new IsoModel[] { s.Model }, removed_dim);


                // SplitPoints is a list of groups of candidate point sets. Groups are tried in
                // order and the first group that gives any successor is used.
                foreach (IEnumerable<IEnumerable<Point3d>> splitPoints in s.SplitPoints)
                {
                    if (splitPoints == null || splitPoints.Count() == 0)
                    {
                        continue;
                    }
                    foreach (IEnumerable<Point3d> splitPoint in splitPoints)
                    {
                        DoSplitModelAction action =
                            new DoSplitModelAction(m_problem, s, splitPoint);

                        // Each action runs against the whole current state, so every successor
                        // differs from it only in the split model.
                        SplitModelSearchState newState = action.Execute(m_state);
                        if (newState != null)
                        {
                            Successor<SplitModelSearchState> successor =
                                new Successor<SplitModelSearchState>(action, newState);
                            m_successors.Add(successor);
                        }
                    }

                    /// if a split is found within the splitpoints, use that.
                    if (m_successors.Count > 0)
                    {
                        break;
                    }
                }

                // Eagerly evaluates up to BranchLimit non-sparse successors so their fitness is
                // real before sorting. The rest are evaluated lazily in MoveNext.
                int good_successor_count = 0;
                int ok_successor_count = 0;
                foreach (Successor<SplitModelSearchState> successor in m_successors)
                {
                    int branchLimit = m_problem.SplitOptimizationConfig.BranchLimit;


                    // After the time limit, branchLimit becomes 1, so at most one successor is
                    // evaluated eagerly per expansion.
                    if (m_problem.Stopper.IsTimeExpired())
                    {
                        branchLimit = 1; // look for 1 split point at most if time is up
                    }
                    DoSplitModelAction occ = (DoSplitModelAction)successor.Action;
                    if (good_successor_count < branchLimit && !occ.SparseSplit)
                    {
                        IsModelGood(successor.State);
                        ++good_successor_count;
                    }

                    // Only evaluated successors can be acceptable, since any unsolved model makes
                    // IsAcceptable false.
                    if (successor.State.IsAcceptable)
                    {
                        ++ok_successor_count;
                    }

                    // Stops evaluating once known solutions plus acceptable successors reach
                    // Depth, the same count at which the goal test forces the search to stop.
                    int totalSoFar = m_problem.Solutions.Count + ok_successor_count;

                    if (totalSoFar >= m_problem.SplitOptimizationConfig.Depth)
                    {
                        break;
                    }
                }
                // If no split point worked, the only successor is this model marked CannotSplit,
                // which keeps the search moving.
                if (m_successors.Count == 0)
                {
                    CantSplitModelAction cantSplit = new CantSplitModelAction(m_problem, s);
                    SplitModelSearchState newState = cantSplit.Execute(m_state);
                    if (newState != null)
                    {
                        Successor<SplitModelSearchState> successor =
                            new Successor<SplitModelSearchState>(cantSplit, newState);
                        m_successors.Add(successor);
                    }
                }
                break;
            }
        }
        public IHeuristic<SplitModelSearchState> Heuristic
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

        #endregion
        public SplitModelProblem Problem
        {
            get
            {
                return m_problem;
            }
            set
            {
                m_problem = value;
            }
        }

        #region ISuccessorsIterator<SplitModelSearchState> Members

        /// <summary>
        /// Valid only after MoveNext has returned true.
        /// </summary>
        public Successor<SplitModelSearchState> Current
        {
            get { return m_successors[m_current]; }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Advances to the next sorted successor and evaluates any models in it that are still
        /// unsolved before returning it.
        /// </summary>
        public bool MoveNext()
        {
            if (m_current < (m_successors.Count - 1))
            {
                ++m_current;
                Successor<SplitModelSearchState> succ = m_successors[m_current];
                if (!succ.State.IsSolved)
                {
                    IsModelGood(succ.State);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// For each unsolved model, the solver decides whether it is good and computes its fitness.
        /// The model stored back is the one the solver returns, and it is marked solved so it is
        /// never evaluated twice.
        /// </summary>
        private void IsModelGood(SplitModelSearchState state)
        {
            foreach (SplitModelState m in state.ModelStates)
            {
                if (!m.Solved)
                {
                    IsoModel model = null;
                    double fitness = 0.0;
                    bool bSparseSplit = false;
                    // The solver may return a different model object through the ref argument.
                    // That object is the one kept from here on.
                    bool goodModel = m_problem.Solver.IsModelGood(m.Model, ref model, out fitness, out bSparseSplit); 

                    m_problem.Solver.RemoveAnnotationsAndDimensions(model);
                    m.Model = model; //m.Model will have annotations and dimensions removed
                    m.Fitness = fitness;
                    // Marking it solved makes CalculateFitness use the model's real fitness and
                    // penalties from now on.
                    m.Solved = true;
                    m.Good = goodModel;
                }
            }
        }

        public void Reset()
        {
            m_current = 0;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

    }

    /// <summary>
    /// Builds a fresh iterator bound to the problem for each state the search expands.
    /// </summary>
    class SplitModelSuccessorsIteratorFactory : SuccessorsIteratorFactory<SplitModelSearchState, SplitModelHeuristic, SplitModelIterator>
    {
        SplitModelProblem m_problem;
        #region ISuccessorsIteratorFactory<SplitModelSearchState> Members

        /// <summary>
        /// Returns the result of Initialize, which may be null when the state should not be
        /// expanded.
        /// </summary>
        public override ISuccessorsIterator<SplitModelSearchState> Create(SplitModelSearchState state)
        {
            SplitModelIterator iterator = new SplitModelIterator(m_problem);
            return iterator.Initialize(state, Heuristic);
        }

        #endregion
        public SplitModelProblem Problem
        {
            get
            {
                return m_problem;
            }
            set
            {
                m_problem = value;
            }
        }
    }

    /// <summary>
    /// Holds everything the search components share: the solver, preferred split points,
    /// configuration, stopper and collected solutions.
    /// </summary>
    class SplitModelProblem : Problem<SplitModelSearchState>
    {


        private IEnumerable<PreferredSplitPoint> m_psps;
        private SplitModelStopper m_stopper;
        private CongestionSplitSolver m_solver;
        IsoSplitOptimizationConfig m_config;
        /// <summary>
        /// Every acceptable state found by the goal test, in the order found. Its size is compared
        /// against the configured Depth.
        /// </summary>
        List<SplitModelSearchState> m_solutions;

        // for optimization, use this
        public SplitModelProblem(CongestionSplitSolver solver,
            SplitModelState model, IEnumerable<PreferredSplitPoint> psps,bool bSplitLoops) :
            base(new SplitModelSearchState(model,bSplitLoops), new SplitModelSuccessorsIteratorFactory(),
            new SplitModelStepCost(), new SplitModelGoalTest())
        {
            m_solver = solver;
            m_psps = psps;
            m_solutions = new List<SplitModelSearchState>();
            // The configuration comes from the start model's controller settings, and it supplies
            // TimeLimit, Depth, BranchLimit and MinComponents.
            m_config =
                model.Model.Controller.Config.Settings.LayoutOptimization.SplitOptimization;
            // The stopper is created here, so the time limit starts counting when the problem is
            // built.
            m_stopper =
                new SplitModelStopper(model, m_config.TimeLimit);
            // The factory and goal test are created before this object exists, so they must be
            // given the problem here. Without this their m_problem stays null and expansion or
            // goal testing fails.
            SplitModelSuccessorsIteratorFactory factory = (SplitModelSuccessorsIteratorFactory)this.SuccessorsFactory;
            factory.Problem = this;

            SplitModelGoalTest goalTest = (SplitModelGoalTest)this.GoalTest;
            goalTest.Problem = this;
        }

        /// <summary>
        /// These constructors set no solver, configuration, stopper or solutions, and do not link
        /// the factory or goal test to this problem.
        /// </summary>
        private SplitModelProblem(SplitModelSearchState state,
            ISuccessorsIteratorFactory<SplitModelSearchState> factory,
            IGoalTest<SplitModelSearchState> goalTest)
            : base(state, factory, goalTest)
        {
        }
        private SplitModelProblem(SplitModelSearchState state,
            ISuccessorsIteratorFactory<SplitModelSearchState> factory,
            IStepCost<SplitModelSearchState> stepCost,
            IGoalTest<SplitModelSearchState> goalTest)
            : base(state, factory, stepCost, goalTest)
        {
        }
        public SplitModelStopper Stopper
        {
            get
            {
                return m_stopper;
            }
            set
            {
                m_stopper = value;
            }
        }

        public IEnumerable<PreferredSplitPoint> PreferredSplitPoints
        {
            get
            {
                return m_psps;
            }
            set
            {
                m_psps = value;
            }
        }
        public CongestionSplitSolver Solver
        {
            get
            {
                return m_solver;
            }
            set
            {
                m_solver = value;
            }
        }
        public IsoSplitOptimizationConfig SplitOptimizationConfig
        {
            get
            {
                return m_config;
            }
            set
            {
                m_config = value;
            }
        }
        public List<SplitModelSearchState> Solutions
        {
            get
            {
                return m_solutions;
            }
            set
            {
                m_solutions = value;
            }
        }
    }
}
