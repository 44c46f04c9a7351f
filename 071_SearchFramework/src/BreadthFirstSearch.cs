/*
 * Explores the problem breadth-first with a FIFO queue of items, each pairing a successor iterator
 * with the node whose state it expands. Each pass pulls one successor from the front item's
 * iterator, goal-tests it and, if its children can be generated, appends an item for them at the
 * back. A front item is dequeued only when its iterator is exhausted, so every successor of one
 * state is visited before any of its children. Goal handling, the stopper and the result follow
 * the same rules as the depth-first search.
 */
using System;
using System.Collections.Generic;

namespace Search.Framework
{
    public class BreadthFirstSearch<TState> : Search<TState>
        where TState : IState
    {
        /// <summary>
        /// Items are kept in the order their states were expanded, which is what gives the
        /// level-by-level order.
        /// </summary>
        private Queue<QueueItem<TState>> m_open;

        public BreadthFirstSearch()
            : base()
        {
            m_open = new Queue<QueueItem<TState>>();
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

            Node<TState> best_from_iter = null;
            Node<TState> current = null;

            Fire_OnExpand(problem.InitialState);

            ISuccessorsIterator<TState> iter;
            Node<TState> best_next = null;

            m_open.Clear();
            iter = iter_fact.Create(problem.InitialState);
            if (iter != null)
            {
                // The initial state's item carries a null node, so top-level nodes get no parent
                // and GetPath stops above them.
                m_open.Enqueue(new QueueItem<TState>(best_next, iter));
            }

            while (m_open.Count > 0)
            {
                // Peek, not Dequeue: the item stays at the front until its iterator yields nothing
                // more.
                QueueItem<TState> qitem = m_open.Peek();
                iter = qitem.Iterator;
                best_next = qitem.Node;
                Successor<TState> nsuccessor = (iter.MoveNext() == true) ? iter.Current : null;
                if (nsuccessor != null)
                {
                    TState prev_state = (best_next == null) ? problem.InitialState : best_next.State;
                    double stepcost = step_cost.Compute(prev_state, nsuccessor.State, nsuccessor.Action);
                    // The parent is the front item's node, not the last node created, so each path
                    // follows the real expansion tree.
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
                            expand_current = true;
                            break;

                        case GoalTestResult.No:
                            expand_current = true;
                            break;
                    }

                    if (stopper.IsDone() == true)
                    {
                        return GetPath(best_from_iter);
                    }

                    ISuccessorsIterator<TState> next_iter = null;
                    if (expand_current == true)
                    {
                        next_iter = iter_fact.Create(nsuccessor.State);
                    }
                    if (next_iter != null)
                    {
                        // Notify those listening that we are expanding the state
                        Fire_OnExpand(nsuccessor.State);
                        // Appended behind every waiting item, so with a root yielding A then B, B
                        // is visited before any of A's children.
                        m_open.Enqueue(new QueueItem<TState>(current, next_iter));
                    }
                    // else continue on with current state
                }
                else
                {
                    if (m_open.Count > 0)
                    {
                        // The exhausted front item is dropped and the next item's iterator is read
                        // on the next pass.
                        m_open.Dequeue();
                    }
                }

            } // end while (m_open.Count > 0)

            // Reached when the queue empties without an optimal goal; it returns the cheapest Yes
            // goal, or null.
            return GetPath(best_from_iter);

        }
    }
}
