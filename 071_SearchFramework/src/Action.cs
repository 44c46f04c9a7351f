using System;

namespace Search.Framework
{
    /// <summary>
    /// Represents an action that transitions the search from one state to the next
    /// </summary>
    public abstract class Action<TState> : IAction<TState>
        where TState : IState
    {
        /// <summary>
        /// Holds the result of the most recent Execute only; a later call overwrites both fields,
        /// so concurrent use of one instance mixes them.
        /// </summary>
        private TState m_to = default(TState);
        private TState m_from = default(TState);

        /// <summary>
        /// Method that must be implemented to define the action
        /// 
        /// This method defines what is done when the action is executed
        /// and returns the new state created after the action is executed
        /// This new state is the starting point of the neighbour generator
        /// </summary>
        protected abstract TState ExecuteOverride(TState from);

        #region IAction<TState> Members

        /// <summary>
        /// Method used to execute a given action
        /// </summary>
        public TState Execute(TState from)
        {
            // Save input as from (for debugging purposes)
            m_from = from;

            // Call overriden method
            m_to = ExecuteOverride(m_from);

            // Return the generated state
            return m_to;
        }

        /// <summary>
        /// Get state prior to last execution (for debugging purposes)
        /// </summary>
        public TState From
        {
            // Returns default(TState) until Execute has run at least once.
            get
            {
                return m_from;
            }
        }

        /// <summary>
        /// Get state after to last execution (for debugging purposes)
        /// </summary>
        public TState To
        {
            // Returns default(TState) until Execute has run, and whatever ExecuteOverride returned
            // otherwise.
            get
            {
                return m_to;
            }
        }

        #endregion
    }
}
