/*
 * Explores the problem depth-first even though the class is named best-first. It keeps a stack
 * holding one successor iterator for each state on the current path, with the deepest state's
 * iterator on top. Each pass pulls one successor from the top iterator, goal-tests it and, unless
 * told to abandon it, pushes an iterator for its children. When an iterator runs dry it is popped
 * and the search backtracks one level. The cheapest plain goal seen is remembered and returned
 * unless an optimal goal ends the search first or the stopper asks to stop.
 */
using System;
using System.Collections.Generic;

namespace Search.Framework
{
    public class BestFirstSearch<TState> : Search<TState>
        where TState : IState
    {
        public event EventHandler<SearchEventArgs<TState>> OnBacktrack;

        /// <summary>
        /// The bottom entry is the initial state's iterator, and each entry above it expands the
        /// state of the Node pushed just before it; best_next always names the node whose iterator
        /// is on top.
        /// </summary>
        private Stack<ISuccessorsIterator<TState>> m_open;

        public BestFirstSearch()
            : base()
        {
            m_open = new Stack<ISuccessorsIterator<TState>>();
        }

        /// <summary>
        /// Defines the actual search algorithm
        /// The Problem object contains the initial state
        /// </summary>
        /// <param name="problem"></param>
        /// <returns>List of actions to get to closest goal node</returns>
        protected override List<IAction<TState>> ExecuteOverride(Problem<TState> problem, ISearchStopper stopper)
        {
            ISuccessorsIteratorFactory<TState> iter_fact = problem.SuccessorsFactory;
            IStepCost<TState> step_cost = problem.StepCost;

            // best_from_iter is the cheapest Yes goal found so far; best_next is the node being
            // expanded now, or null while the initial state is, since that state has no Node of
            // its own.
            Node<TState> best_from_iter = null;
            Node<TState> best_next = null;

            Fire_OnExpand(problem.InitialState);

            // The stack is a field, so it is cleared so that a second Execute does not resume a
            // previous run.
            m_open.Clear();
            Node<TState> current = null;
            ISuccessorsIterator<TState> iter = iter_fact.Create(problem.InitialState);
            // If the factory gives no iterator, the loop never runs and GetPath(null) returns
            // null.
            if (iter != null)
            {
                m_open.Push(iter);
            }

            while (m_open.Count > 0)
            {
                iter = m_open.Peek();
                Successor<TState> nsuccessor = (iter.MoveNext() == true) ? iter.Current : null;
                if (nsuccessor != null)
                {
                    // The step cost is measured from the state being expanded, which is the
                    // initial state at the top level.
                    TState prev_state = (best_next == null) ? problem.InitialState : best_next.State;
                    double stepcost = step_cost.Compute(prev_state, nsuccessor.State, nsuccessor.Action);
                    current = new Node<TState>(best_next, nsuccessor.State, nsuccessor.Action, stepcost);
                    m_metrics.Visited++;

                    bool expand_current = false;
                    // NoAbandon and any other result match no case, so expand_current stays false
                    // and that state's children are never generated.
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
                            expand_current = true;
                            break;

                        case GoalTestResult.No:
                            expand_current = true;
                            break;
                    }

                    // The stopper is asked once per visited successor and ends the search with the
                    // best goal kept, or null if there is none.
                    if (stopper.IsDone() == true)
                    {
                        return GetPath(best_from_iter);
                    }

                    // Continue to descend in a depth-first fashion
                    ISuccessorsIterator<TState> next_iter = null;
                    if (expand_current == true)
                    {
                        next_iter = iter_fact.Create(nsuccessor.State);
                    }
                    // Pushing makes the child the new top, so its successors are tried before its
                    // remaining siblings.
                    if (next_iter != null)
                    {
                        best_next = current;
                        // Notify those listening that we are expanding the state
                        Fire_OnExpand(nsuccessor.State);
                        m_open.Push(next_iter);
                    }
                    // else continue on with current state
                }
                else
                {
                    // The top iterator belongs to best_next's state, so that is the state reported
                    // as abandoned.
                    TState state = (best_next == null) ? problem.InitialState : best_next.State;
                    Fire_OnBacktrack(state);
                    m_open.Pop();
                    // After the initial state's iterator is popped the stack is empty and
                    // best_next may be null, so the parent step is skipped.
                    if (m_open.Count > 0)
                    {
                        best_next = best_next.Parent;
                    }
                }

            } // end while (m_open.Count > 0)


            // The stack emptied with no optimal goal, so the cheapest Yes goal is returned, or
            // null if none was found.
            return GetPath(best_from_iter);

        }

        protected virtual void Fire_OnBacktrack(TState state)
        {
            if (OnBacktrack != null)
            {
                OnBacktrack(this, new SearchEventArgs<TState>(state));
            }
        }
    }
}
