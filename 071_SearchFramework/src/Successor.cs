/*
 * Pairs an action with the state it produced. Successor iterators yield these, and each search
 * reads both to price the step and build the next Node.
 */
using System;

namespace Search.Framework
{
    public class Successor<TState>
        where TState : IState
    {
        private IAction<TState> m_action;
        private TState m_state;

        public Successor()
        {
            m_action = null;
            m_state = default(TState);
        }

        /// <summary>
        /// Keeps both references exactly as passed.
        /// </summary>
        public Successor(IAction<TState> action, TState state)
        {
            m_action = action;
            m_state = state;
        }

        public IAction<TState> Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public TState State
        {
            get { return m_state; }
            set { m_state = value; }
        }
    }
}
