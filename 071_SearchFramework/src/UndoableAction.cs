using System;

namespace Search.Framework
{
    /// <summary>
    /// Represents an action that can be "undone" after execution for use in algorithms
    /// that must backtrack.
    /// </summary>
    public abstract class UndoableAction<TState> : Action<TState>, IUndoableAction<TState>
        where TState : IState
    {
        /// <summary>
        /// Method to define "undo" operation after execution
        /// </summary>
        protected abstract TState UndoOverride();

        #region IUndoableAction<TState> Members

        /// <summary>
        /// Returns what UndoOverride returns; annealing uses it as the state to go back to after a
        /// rejected step.
        /// </summary>
        public TState Undo()
        {
            return UndoOverride();
        }

        #endregion
    }
}
