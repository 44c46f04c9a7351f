using System;
using System.Collections.Generic;

namespace Search.Framework
{
    #region class Search
    /// <summary>
    /// Represents a search class - provides common implemenation for all problems
    /// </summary>
    public abstract class Search<TState> : ISearch<TState>
        where TState : IState
    {
        /// <summary>
        /// Shared by every run of this instance, so concurrent Execute calls overwrite each other's
        /// timing and counts.
        /// </summary>
        protected Metrics m_metrics;

        public Search()
        {
            m_metrics = new Metrics();
        }

        #region ISearch<TState> Members

        /// <summary>
        /// Defines the actual search algorithm given the initial state contained
        /// within the problem object
        /// </summary>
        protected abstract List<IAction<TState>> ExecuteOverride(Problem<TState> problem, ISearchStopper stopper);

        public Metrics Instrumentation
        {
            get { return m_metrics; }
        }

        /// <summary>
        /// Executes the search and returs the list of actions to get to the goal state
        /// </summary>
        public List<IAction<TState>> Execute(Problem<TState> problem)
        {
            return Execute(problem, new DefaultSearchStopper());
        }

        public List<IAction<TState>> Execute(Problem<TState> problem, ISearchStopper stopper)
        {
            // Resets the counters and start time before each run, so Instrumentation describes
            // only the latest search.
            m_metrics.Reset();

            // The following call will call the polymorphic function defined
            List<IAction<TState>> path = ExecuteOverride(problem, stopper);

            // Update metrics to indicate the end time of the search
            m_metrics.EndTime = DateTime.Now;

            return path;
        }

        #endregion

        /// <summary>
        /// Returns null when no goal was kept. Actions run from first step to last; the walk stops
        /// at a node without an action (the annealing search's node of the initial state), so a
        /// path of that node alone is empty.
        /// </summary>
        internal List<IAction<TState>> GetPath(Node<TState> node)
        {
            if (node == null)
            {
                return null;
            }

            Node<TState> itr = node;
            List<IAction<TState>> path = new List<IAction<TState>>();
            while (itr != null && itr.Action != null)
            {
                // Inserting at index 0 reverses the walk up from the goal; cost grows with the
                // square of depth.
                path.Insert(0, itr.Action);
                itr = itr.Parent;
            }

            return path;
        }

        public event EventHandler<SearchEventArgs<TState>> OnExpand;

        /// <summary>
        /// Raised on the calling thread before each expansion; a handler that throws aborts the
        /// search.
        /// </summary>
        protected virtual void Fire_OnExpand(TState state)
        {
            if (OnExpand != null)
            {
                OnExpand(this, new SearchEventArgs<TState>(state));
            }
        }
    }
    #endregion
}
