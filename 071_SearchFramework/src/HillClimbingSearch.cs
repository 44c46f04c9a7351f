/*
 * Walks a single path from the initial state, looking only at the first successor each iterator
 * yields. A successor that is an optimal goal ends the search at once. One that is a plain goal
 * reached at a step cost of zero or less becomes the new position, and its own first successor is
 * tried next. Any other result ends the walk, as does the stopper. The last accepted goal is
 * returned.
 */
using System;
using System.Collections.Generic;

namespace Search.Framework
{
    public class HillClimbingSearch<TState> : Search<TState>
        where TState : IState
    {
        public HillClimbingSearch()
            : base()
        {
        }

        /// <summary>
        /// Defines the actual search algorithm
        /// The Problem object contains the initial state
        /// </summary>
        /// <param name="problem"></param>
        /// <param name="stopper"></param>
        /// <returns></returns>
        protected override List<IAction<TState>> ExecuteOverride(Problem<TState> problem, ISearchStopper stopper)
        {
            ISuccessorsIteratorFactory<TState> iter_fact = problem.SuccessorsFactory;
            IStepCost<TState> step_cost = problem.StepCost;

            Node<TState> current = null;
            Node<TState> best_from_iter = null;
            Node<TState> best_next = null;

            // Notify those listening that we are expanding the state
            Fire_OnExpand(problem.InitialState);
            ISuccessorsIterator<TState> iter = iter_fact.Create(problem.InitialState);
            // Each round reads just one successor; after it is handled the loop either breaks or
            // replaces iter with a new iterator.
            while (iter != null && iter.MoveNext() == true)
            {
                Successor<TState> nsuccessor = iter.Current;
                if (nsuccessor == null)
                {
                    // Can't finish search without an optimal solution
                    break;
                }

                TState prev_state = (best_next == null) ? problem.InitialState : best_next.State;
                double stepcost = step_cost.Compute(prev_state, nsuccessor.State, nsuccessor.Action);
                current = new Node<TState>(best_next, nsuccessor.State, nsuccessor.Action, stepcost);
                m_metrics.Visited++;

                bool expand_current = false;
                GoalTestResult result = problem.IsGoalState(current.State);
                switch (result)
                {
                    case GoalTestResult.YesOptimal:
                        return GetPath(current);

                    case GoalTestResult.Yes:
                        if (best_from_iter == null || current.PathCost < best_from_iter.PathCost)
                        {
                            best_from_iter = current;
                        }
                        // Only a Yes goal whose step did not add cost lets the climb move on; a
                        // positive cost or a No result stops it after this successor.
                        if (stepcost <= 0.0)
                        {
                            expand_current = true;
                        }
                        break;

                    case GoalTestResult.No:
                        break;
                }
                if (expand_current == true)
                {
                    // Once a step is taken, the newest node is kept as the result even if a
                    // cheaper Yes goal was recorded just above.
                    best_from_iter = current;
                    best_next = current;
                }

                // Continue to descend in a depth-first fashion
                if (expand_current == false || stopper.IsDone() == true)
                {
                    // Ending here returns the last accepted goal, or null when the first successor
                    // was not a goal.
                    break;
                }
                else
                {
                    // Notify those listening that we are expanding the state
                    Fire_OnExpand(best_from_iter.State);
                    // The climb continues from the accepted state, which also becomes the parent
                    // and step-cost origin of the next node.
                    iter = iter_fact.Create(best_from_iter.State);
                }

            }

            // It is null when no goal was ever kept, for example when the factory returns no
            // iterator.
            return GetPath(best_from_iter);
        }
    }
}
