/*
 * Carries the state that a search event reports: expansion, backtracking, acceptance or rejection.
 */
using System;

namespace Search.Framework
{
    public class SearchEventArgs<TState> : EventArgs
        where TState : IState
    {
        private TState m_state;

        /// <summary>
        /// This leaves State at its default until the setter is used.
        /// </summary>
        public SearchEventArgs() : base() { }

        public SearchEventArgs(TState state) : base()
        {
            m_state = state;
        }

        public TState State
        {
            get { return m_state; }
            set { m_state = value; }
        }
    }
}
