/*
 * Builds successor iterators of one concrete type. Every iterator it creates shares the single
 * heuristic instance made when the factory is constructed.
 */
namespace Search.Framework
{
    public class SuccessorsIteratorFactory<TState, THeuristic, TIterator> : ISuccessorsIteratorFactory<TState>
        where TState : IState
        where THeuristic : IHeuristic<TState>, new()
        where TIterator : ISuccessorsIterator<TState>, new()
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every iterator from this factory
        /// receives the same heuristic object.
        /// </summary>
        readonly THeuristic m_heuristic;

        public SuccessorsIteratorFactory()
        {
            m_heuristic = new THeuristic();
        }

        #region ISuccessorsIteratorFactory<TState,THeuristics> Members

        public virtual ISuccessorsIterator<TState> Create(TState state)
        {
            // The iterator is given state.Clone() rather than the caller's instance, and Create
            // returns whatever Initialize returns.
            return new TIterator().Initialize((TState)state.Clone(), m_heuristic);
        }

        public THeuristic Heuristic
        {
            get { return m_heuristic; }
        }

        #endregion
    }
}
